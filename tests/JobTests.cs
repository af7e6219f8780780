using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class JobTests : SceneTest
{
    /// <summary>
    /// Kept so that Dispose can put back the real console after RetriesWithBackOffUntilTheChatIsUp
    /// sends output to a StringWriter.
    /// </summary>
    private readonly TextWriter console = Console.Out;

    [Fact]
    public void ConnectsLogsInAndAnnounces()
    {
        StartWithChat();

        string[] lines = chatLines.ToArray();
        // The chat server prints its own connect note, then each line the game sent, in order:
        // login, join and the tags capability request, all before the two announcements.
        Assert.Equal(new[] { "# game connected", "PASS oauth:<OAUTH_TOKEN>", "NICK examplebot", "JOIN #examplechannel", "CAP REQ :twitch.tv/tags" }, lines.Take(5));
        Assert.StartsWith("PRIVMSG #examplechannel :Arvonta on alkamassa!", lines[5]);
        Assert.StartsWith("PRIVMSG #examplechannel :Raffle is starting!", lines[6]);
    }

    [Fact]
    public void RetriesWithBackOffUntilTheChatIsUp()
    {
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        Engine.Step();
        // A single Step with no chat server up; the game's retry messages name a 1-second wait and
        // then a 2-second one.
        Assert.True(Until(() => printed.ToString().Contains("UUDESTAAN 2 SEKUNNIN"), 3));
        Assert.Contains("UUDESTAAN 1 SEKUNNIN", printed.ToString());

        StartWithChat();
    }

    [Fact]
    public void JoinAddsOneCarPerViewerOnTheGrid()
    {
        StartWithChat();
        Assert.False(StartButton.enabledSelf);

        chat.Type("viewer1 #1E90FF !join");
        Assert.True(Until(() => Cars().Length == 1, 3));
        TextMeshPro first = Cars()[0];
        Assert.Equal("viewer1", first.text);
        Assert.Equal("#1E90FF", first.color.ToString());
        // Grid slots step by -3 in x and -11 in y: the first car is at (-155, 10), the second at
        // (-158, -1).
        Assert.Equal("(-155.0, 10.0)", first.transform.position.ToString());
        Assert.True(StartButton.enabledSelf);

        chat.Type("viewer2 - !join");
        Assert.True(Until(() => Cars().Length == 2, 3));
        TextMeshPro second = Cars()[1];
        // A viewer whose colour is "-" still gets an opaque colour.
        Assert.Equal(1f, second.color.a);
        Assert.Equal("(-158.0, -1.0)", second.transform.position.ToString());

        chat.Type("viewer1 #1E90FF !join");
        Frames(0.5);
        Assert.Equal(2, Cars().Length);
    }

    [Fact]
    public void RecoloursTheSendersOwnCar()
    {
        StartWithChat();
        chat.Type("viewer1 #1E90FF !join");
        Assert.True(Until(() => Cars().Length == 1, 3));
        // Indices follow GetComponentsInChildren's order: the car's own renderer is 0 and the
        // tyres are 1.
        Renderer[] parts = Cars()[0].gameObject.GetComponentsInChildren<Renderer>();

        chat.Type("viewer1 #1E90FF !helmet GOLD");
        // Colours are accepted as names or as hex in any case: GOLD gives #FFD700, and #00ff7f
        // gives #00FF7F.
        Assert.True(Until(() => parts[4].material.color.ToString() == "#FFD700", 3));
        chat.Type("viewer1 #1E90FF !body #00ff7f");
        Assert.True(Until(() => parts[2].material.color.ToString() == "#00FF7F", 3));
        chat.Type("viewer1 #1E90FF !wings red");
        Assert.True(Until(() => parts[3].material.color.ToString() == "#FF0000", 3));

        foreach (string line in new[] { "viewer1 #1E90FF !wings nocolour", "viewer1 #1E90FF !wings", "viewer2 - !wings blue" })
        {
            chat.Type(line);
            Frames(0.3);
        }
        // An unknown colour, a missing colour and a viewer with no car all leave the wings red.
        Assert.Equal("#FF0000", parts[3].material.color.ToString());
    }

    [Fact]
    public void JumpAddsATestPlayer()
    {
        Engine.Command("jump");
        // The press is seen on the first Step; the stub then moves it to released, so the second
        // Step sees it as button-up.
        Engine.Step();
        Engine.Step();

        TextMeshPro car = Assert.Single(Cars());
        Assert.StartsWith("nimimerkkitesti", car.text);
        Assert.Equal(1f, car.color.a);
        Assert.True(StartButton.enabledSelf);
    }

    [Fact]
    public void StartRacesTheCarsWithTheCameraAndClock()
    {
        StartWithChat();
        chat.Type("viewer1 #1E90FF !join");
        Assert.True(Until(() => Cars().Length == 1, 3));
        Rigidbody2D car = Cars()[0].gameObject.GetComponent<Rigidbody2D>();
        // Coasts in to a stop.
        Assert.True(Until(() => car.velocity.x == 0f && car.transform.position.x > 0f, 6));
        // Once the race starts, the camera must keep this x offset from the car, checked below to
        // 2 decimals.
        float offset = main.cam.transform.position.x - car.transform.position.x;

        Engine.Command("click start");
        Assert.False(StartButton.enabledSelf);
        // Start is both disabled and moved off screen to x -1000.
        Assert.Equal(-1000f, StartButton.transform.position.x);
        chat.Type("viewer2 - !join");
        Frames(1.5);

        Assert.Single(Cars());
        Assert.True(car.velocity.x > 0f);
        Assert.Equal(offset, main.cam.transform.position.x - car.transform.position.x, 2);
        string clock = string.Concat(main.kello.GetComponentsInChildren<SpriteRenderer>().Select(s => s.sprite.name));
        // The eight digit sprites read as a clock, for example "00:01.50" after about 1.5 s of
        // racing.
        Assert.Matches(@"^00:01\.\d\d$", clock);
    }

    [Fact]
    public void BushesAheadAndHiddenBehind()
    {
        Engine.Step();
        GameObject[] first = GameObject.FindObjectsOfType<Destroyer>().Select(d => d.gameObject).ToArray();
        Assert.NotEmpty(first);
        // With the camera at x 0 its view reaches about ±106.7 in x, so the first bushes all lie
        // in view.
        Assert.All(first, b => Assert.InRange(b.transform.position.x, -100f, 104f));

        Engine.Command("jump");
        Engine.Step();
        Engine.Step();
        Engine.Command("click start");
        Frames(6);

        // After 6 s of racing the first bushes have fallen behind the camera and are no longer
        // active, while new ones lie beyond x 300.
        Assert.All(first, b => Assert.False(b.activeSelf));
        Assert.Contains(GameObject.FindObjectsOfType<Destroyer>(), d => d.transform.position.x > 300f);
    }

    [Fact]
    public void FinishListsEachCarOnceAndNamesTheWinner()
    {
        StartWithChat();
        chat.Type("viewer1 #1E90FF !join");
        Assert.True(Until(() => Cars().Length == 1, 3));
        chat.Type("viewer2 #FF4500 !join");
        Assert.True(Until(() => Cars().Length == 2, 3));
        ScrollView scores = main.ui.rootVisualElement.Q<ScrollView>("scores");
        Assert.Equal(DisplayStyle.None, scores.style.display);

        // This seed gives the shortest race, 30 s.
        UnityEngine.Random.InitState(8);
        Engine.Command("click start");
        VisualElement names = scores.Q<VisualElement>("names"), times = scores.Q<VisualElement>("times");
        Assert.True(Until(() => names.childCount == 1, 60));
        float camX = main.cam.transform.position.x;
        // The camera x taken when the first car finishes must still hold after the second car
        // finishes.
        Assert.True(Until(() => names.childCount == 2, 60));
        Frames(0.5);

        Assert.Equal(DisplayStyle.Flex, scores.style.display);
        Label[] ranks = names.Children().Cast<Label>().ToArray(), gaps = times.Children().Cast<Label>().ToArray();
        Assert.Equal(2, ranks.Length);
        TextMeshPro winner = Cars().Single(c => ranks[0].text == "1.\t" + c.text);
        Assert.Equal(winner.color, ranks[0].style.color);
        // The winner's line shows its time padded with two spaces, and the next line shows its gap
        // behind the winner with a plus.
        Assert.Matches(@"^  00:3\d\.\d{3}$", gaps[0].text);
        Assert.Matches(@"^\+00:\d\d\.\d{3}$", gaps[1].text);
        Assert.Equal(camX, main.cam.transform.position.x);
        Assert.Contains("PRIVMSG #examplechannel :Voittaja on " + winner.text + "! The winner is " + winner.text + "!", chatLines);
    }

    [Fact]
    public void PingIsAnsweredWithPong()
    {
        StartWithChat();

        chat.Type("PING");
        Assert.True(Until(() => chatLines.Contains("PONG tmi.twitch.tv"), 3));

        // A PING that arrives together with another line is answered too.
        chat.Type("viewer1 #1E90FF !join");
        chat.Type("PING");
        Thread.Sleep(200);
        Assert.True(Until(() => chatLines.Count(l => l == "PONG tmi.twitch.tv") == 2, 3));
    }

    [Fact]
    public void QuitClosesTheChatConnection()
    {
        StartWithChat();

        // Quit sends OnApplicationQuit and clears the scene; the test then waits for the chat
        // server's disconnect note.
        Engine.Command("quit");

        Assert.True(Until(() => chatLines.Contains("# game disconnected"), 3));
    }

    public override void Dispose()
    {
        Console.SetOut(console);
        base.Dispose();
    }
}
