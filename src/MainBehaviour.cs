using System;
using System.Collections.Generic;
using System.IO;              // for StreamReader/Writer
using System.Linq;
using System.Net.Sockets;     // for TcpClient
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class MainBehaviour : MonoBehaviour
{
    #region Parameters

    /// <summary>
    /// Index in this list also sets each car's starting grid slot, passed as pos to the FormulaCar
    /// constructor.
    /// </summary>
    List<FormulaCar> formulas = new List<FormulaCar>();      // List of formulas in the scene
    [SerializeField] private EdgeCollider2D maali_viiva;       // Finish line
    public Camera cam;                                         // Camera
    public GameObject prefab;                                  // Prefab for all formulas
    public GameObject ruoho_prefab;                            // Prefab for bushes
    public UIDocument ui;                                      // UI Document component
    public GameObject maali_prefab;                            // Prefab for finish line
    public GameObject kello;                                   // Clock object containing all numbers which is switched by changing sprites
    public Sprite Digit0Sprite;
    public Sprite Digit1Sprite;                                // All the clock numbers
    public Sprite Digit2Sprite;
    public Sprite Digit3Sprite;
    public Sprite Digit4Sprite;
    public Sprite Digit5Sprite;
    public Sprite Digit6Sprite;
    public Sprite Digit7Sprite;
    public Sprite Digit8Sprite;
    public Sprite Digit9Sprite;
    public Sprite colon;                                       // Sprite for colon
    public Sprite period;                                      // Sprite for period

    private const string BOTNAME = "examplebot";               // Name of the Twitch bot
    private const string OAUTH_TOKEN = "oauth:<OAUTH_TOKEN>";  // OAuth token for Twitch bot
    private const string CHANNEL = "examplechannel";           // Channel name
    public string URL = "irc.chat.twitch.tv";                  // Twitch chat url
    private const int PORT = 6667;                             // Twitch chat port



    /// <summary>
    /// Seconds between velocity updates; the shared time counter is reset only after every car has
    /// been stepped.
    /// </summary>
    private double interval = 0.2;

    /// <summary>
    /// Winner's finish time; later finishers are shown as the gap behind this value.
    /// </summary>
    private TimeSpan first = new TimeSpan(0);
    /// <summary>
    /// Two spaces for the winner's row, swapped to "+" after the first finish so later times read
    /// as gaps.
    /// </summary>
    private string pad = "  ";

    private TcpClient irc_client;       // TCP-client (Transmission Control Protocol) for Twitch chat irc
    private StreamReader reader;        // Stream reader for irc socket stream
    private System.Threading.Tasks.Task<string> next_line;    // Pending read of the next chat line
    private StreamWriter writer;        // Stream writer for irc socket stream
    private bool ignoreCommands = false;            // Determines if we can continue accepting commands regarding raffle

    private DateTime attempt_time;  // Time of TCP connection attempt
    private double retry_seconds;   // Retry interval in seconds
    private int connection_attempts = 0;            // Counter for connection attempts

    private double time = 0.0;          // Time counter for updating velocity
    private bool camFollow = false;         // Camera follows
    private float cam_offset = 0.0f;        // Camera x-offset from first formula
    private Button start_btn;               // Button in UI

    private float distance = 0.0f;          // Image makes distance if beyond camera view

    private bool goalAdded = false;         // Has the goal been added
    private DateTime start_time;            // Race start time
    private TimeSpan race_time;             // For how long the race should go
    private bool race_started = false;      // Has the race been started
    private bool down = false;              // Has the jump button been pressed
    #endregion
    private void Awake()
    {
        // Scenery is pre-filled from x = -100 to 100 units past the camera, in 4-unit columns.
        distance = cam.transform.position.x + 100f;

        float x = -100f;
        while (x < distance)
        {
            AddGrass(x);
            x += 4.0f;
        }
        // distance ends on the first column at or past the target, so later grass continues from
        // there without gaps.
        distance = x;

        start_btn = ui.rootVisualElement.Q<Button>("start");
        start_btn.SetEnabled(false);
        start_btn.clicked += StartRaffle;
        // Both handlers run on one click; this one moves the button off screen and disables it so
        // the race can't be started twice.
        start_btn.clicked += () =>
        {
            start_btn.transform.position = new Vector3(-1000, 0, 10);
            start_btn.SetEnabled(false);
        };
        ConnectToTwitch();
    }
    private void StartRaffle()
    {
        // From here chat join and colour commands are ignored, so the field is fixed once the race
        // starts.
        ignoreCommands = true;
        camFollow = true;

        float max_x = float.MinValue;

        formulas.ForEach(f =>
        {
            // create and apply splines randomly
            f.applyVelSpline(CtRmSpline.RandomVelocitySpline(50), 0.0f, 0.05f);
            // Only the leading car's x is kept, so the camera keeps the same offset from whichever
            // car leads.
            max_x = Math.Max(f.getX(), max_x);
        });

        cam_offset = cam.transform.position.x - max_x;
        // Random 0–1 minutes plus 0–59 seconds, then raised to at least 30 s; for example 0:12
        // becomes 0:30 and 1:45 stays.
        race_time = new TimeSpan(0, UnityEngine.Random.Range(0, 2), UnityEngine.Random.Range(0, 60));
        if (race_time.TotalSeconds < 30.0)
            race_time = new TimeSpan(0, 0, 30);
        race_started = true;
        start_time = DateTime.Now;
    }
    private void AddGoal()                                  // After given minimum time has passed add goal object
    {
        if (goalAdded)
            return;

        GameObject goal = Instantiate(maali_prefab);
        Vector3 position = goal.transform.position;
        // Finish line sits 400 units past the next grass column, so it appears ahead of the
        // leading car.
        goal.transform.position = new Vector3(distance + 400, position.y, position.z);

        goalAdded = true;

        // Finish line collider is taken from the spawned object; scoring tests cars against it.
        maali_viiva = goal.GetComponent<EdgeCollider2D>();
    }
    private void AddGrass(float left)
    {
        float[] y_vals = { 18f, 22f, -49.2f };

        for (int row = 0; row < y_vals.Length; row++)
        {
            // Each of the three rows gets a bush about one time in ten per column.
            if (UnityEngine.Random.Range(0f, 10f) > 9f)
            {
                GameObject ruoho = Instantiate(ruoho_prefab);
                ruoho.transform.position = new Vector3(left + 2, y_vals[row], ruoho.transform.position.z);
            }
        }
    }
    void Update()
    {
        if (Input.GetButtonDown("Jump"))                         // DEBUG: If jump button is pressed, remember it
        {
            down = true;
        }
        if(down && Input.GetButtonUp("Jump"))                         // DEBUG: If jump button is released add player
        {
            // Random suffix gives every test player a unique name, so the duplicate check never
            // drops one; an empty colour means a random colour is used.
            AddPlayer("nimimerkkitesti" + UnityEngine.Random.value.ToString(), "");
            down = false;
        }



        time += Time.deltaTime;             // Measure time

        if (race_started)
        {
            TimeSpan span = DateTime.Now - start_time;
            // Format "mm:ss.ff" is 8 characters, so the clock object needs at least 8 child sprite
            // renderers in display order.
            string time_str = span.ToString("mm\\:ss\\.ff");                                 // DEBUG: Update clock

            SpriteRenderer[] renderers = kello.GetComponentsInChildren<SpriteRenderer>();   // Change sprites based on number
            for (int i = 0; i < time_str.Length; i++)                                       // Obviously better way of doing this, but no time
            {                                                                               // to either setup proper art or do it properly.
                switch (time_str[i])
                {
                    case '0':
                        renderers[i].sprite = Digit0Sprite;
                        break;
                    case '1':
                        renderers[i].sprite = Digit1Sprite;
                        break;
                    case '2':
                        renderers[i].sprite = Digit2Sprite;
                        break;
                    case '3':
                        renderers[i].sprite = Digit3Sprite;
                        break;
                    case '4':
                        renderers[i].sprite = Digit4Sprite;
                        break;
                    case '5':
                        renderers[i].sprite = Digit5Sprite;
                        break;
                    case '6':
                        renderers[i].sprite = Digit6Sprite;
                        break;
                    case '7':
                        renderers[i].sprite = Digit7Sprite;
                        break;
                    case '8':
                        renderers[i].sprite = Digit8Sprite;
                        break;
                    case '9':
                        renderers[i].sprite = Digit9Sprite;
                        break;
                    case ':':
                        renderers[i].sprite = colon;
                        break;
                    default:
                        // Any other character, here only the decimal point, uses the period
                        // sprite.
                        renderers[i].sprite = period;
                        break;
                }
            }

            // goalAdded is checked first so the finish line is spawned once.
            if (!goalAdded && span > race_time)     // Add goal after reaching time
            {
                AddGoal();
            }
        }



        float max_x = float.MinValue;
        formulas.ForEach(f =>
        {
            // Return if car has finished the race
            if (f.finished)
                return;

            // Update velocities every interval-seconds if applicable
            if (time > interval)
            {
                // Velocity steps only when the timer passes interval; each step advances the car's
                // spline parameter by its td.
                f.updateVelocity();
            }

            // Find the furthest car immediately after updating velocity
            // This'll be the position for the camera to follow.
            max_x = Math.Max(max_x, f.getX());

            // If goal has been added and car is touching it, save finishing time and position
            if (goalAdded && maali_viiva.IsTouching(f.getColl()))
            {
                // Every car touching the line on the same frame is scored in list order, so ties
                // go to the earlier joiner.
                ScoreBoard(f);
            }
        });

        // Reset time after timestep
        if (time > interval)
            time = 0f;

        // Move camera to furthest car
        if (camFollow)
        {
            Vector3 ppos = cam.transform.position;
            Vector3 campos = new Vector3(max_x + cam_offset, ppos.y, ppos.z);
            cam.transform.position = campos;

            float wid = campos.x + 100;
            // Grass is added only once the view edge is more than one column past the next grass
            // column, keeping about 4-unit spacing.
            if (wid - distance > 4.0f)
            {
                for (float x = distance; x < wid; x += 4.0f)
                {
                    AddGrass(x);
                    distance = x + 4.0f;
                }
            }
        }

        // Reconnect to Twitch if connection has dropped.
        double total_seconds = (DateTime.Now - attempt_time).TotalSeconds;
        // Reconnects only after the back-off delay since the last failed attempt has passed.
        if ((irc_client == null || !irc_client.Connected) && total_seconds > retry_seconds)
            ConnectToTwitch();

        // Read chat messages.
        string message;
        // At most one line is read per frame, so a chat burst is drained over several frames. The
        // read waits on the reader, not the socket, as the reader may already hold the next lines.
        if (irc_client != null && (next_line ??= reader.ReadLineAsync()).IsCompleted
            && (message = next_line.Result) != null)
        {
            next_line = null;
            int message_end = message.Length - 1;
            int idx = -1;

            print(message);

            // Keep socket open.
            if (message.StartsWith("PING"))
            {
                // The server drops the connection if PING is not answered.
                writer.WriteLine("PONG tmi.twitch.tv\r\n");
                writer.Flush();
                print("# PONG LÄHETETTY");
            }
            else if (!ignoreCommands)
            {
                // Tagged lines begin with '@', while untagged server lines begin with ':' and are
                // skipped.
                if (message.StartsWith(":") == false)
                {
                    // If message ends in '!join'
                    if (message.EndsWith("!join"))
                    {
                        // The name colour is taken from the color= tag and the name from the tag
                        // value after the next 'd' plus 13 characters, so this depends on the tag
                        // order in Twitch's tagged messages.
                        int color_start = message.IndexOf("color=") + 6;
                        int color_end = message.IndexOf(';', color_start);
                        int name_start = message.IndexOf('d', color_end) + 13;
                        int name_end = message.IndexOf(';', name_start);

                        string name = message.Substring(name_start, name_end - name_start);
                        string name_color = message.Substring(color_start, color_end - color_start);

                        AddPlayer(name, name_color);
                    }
                    else if ((idx = message.LastIndexOf("!body", message_end)) > -1 ||
                            (idx = message.LastIndexOf("!helmet", message_end)) > -1 ||
                            (idx = message.LastIndexOf("!wings", message_end)) > -1)
                    {
                        // find the message sender
                        int name_start = message.IndexOf("display-name") + 13;
                        int name_end = message.IndexOf(';', name_start);
                        string name = message.Substring(name_start, name_end - name_start);
                        // Only viewers who have already joined may recolour; matching is by exact
                        // display name.
                        FormulaCar fcar = formulas.Find(f => f.Name.Equals(name));
                        // if we can't find corresponding player from the list, return
                        if (fcar == null)
                            return;


                        int space_idx = message.IndexOf(' ', idx);
                        // A space as the final character would leave an empty colour, so that case
                        // is skipped.
                        if (space_idx > -1 && space_idx < message_end)
                        {
                            string part = message.Substring(idx, space_idx - idx);
                            Color newcolor = MyColors.parseColor(message.Substring(space_idx + 1));
                            fcar.setColor(part, newcolor);
                        }
                    }
                }
            }
        }
    }

    private void ScoreBoard(FormulaCar fcar)
    {
        // Guards against a car touching the line on later frames and being listed again.
        if (fcar.finished)
            return;

        // Enable scorebox and add name-element containing name and time-element containing time
        ui.rootVisualElement.Q<ScrollView>("scores").style.display = DisplayStyle.Flex;

        VisualElement ve = ui.rootVisualElement.Q<VisualElement>("names");
        // Rank comes from how many name rows already exist, so the first finisher is "1.".
        Label label = new Label(string.Format("{0}.\t{1}", ve.childCount + 1, fcar.Name));
        label.style.color = fcar.name_color;
        ve.Add(label);

        ve = ui.rootVisualElement.Q<VisualElement>("times");
        // For the winner first is still zero, so this gives the absolute time; later rows show the
        // gap behind the winner.
        TimeSpan span = (DateTime.Now - start_time) - first;

        label = new Label(pad + span.ToString("mm\\:ss\\.fff"));
        label.style.color = Color.white;
        ve.Add(label);

        fcar.finished = true;


        // race_started is true only for the first finisher, so only one winner is announced and
        // the camera stops there.
        if (race_started)
        {
            first = span;
            pad = "+";
            camFollow = false;
            race_started = false;
            if (irc_client != null && irc_client.Connected)
            {
                writer.WriteLine("PRIVMSG #" + CHANNEL + " :Voittaja on " + fcar.Name + "! The winner is " + fcar.Name + "!");
                writer.Flush();
            }
        }
    }

    private void AddPlayer(string display_name, string name_color_hex)
    {
        if (isAdded(display_name))      // Don't add duplicates
            return;

        Color name_color = MyColors.parseHexToRGB(name_color_hex);

        // An invalid or empty chat colour parses to alpha 0 and is replaced with a random colour.
        if (Mathf.Approximately(name_color.a, 0f))
            name_color = MyColors.RandomColor();

        GameObject car = Instantiate(prefab);
        formulas.Add(new FormulaCar(display_name, name_color, car, formulas.Count));

        // The start button is enabled after the first join.
        if (formulas.Count > 0)
            start_btn.SetEnabled(true);
    }
    private void OnApplicationQuit()
    {
        DisconnectTwitch();
    }
    private bool isAdded(string display_name)
    {
        return formulas.Exists(f => f.Name.Equals(display_name));
    }
    private void DisconnectTwitch()
    {
        if (irc_client == null)
            return;

        if (writer != null)
            writer.Close();

        if (reader != null)
            reader.Close();

        // The stream is closed only while connected; the client is closed either way.
        if (irc_client.Connected)
        {
            NetworkStream stream = irc_client.GetStream();
            if (stream != null)
                stream.Close();
        }

        irc_client.Close();
    }

    private void ConnectToTwitch()
    {
        print("# YHDISTETÄÄN BOTTI CHATTIIN.");

        // A dropped connection is closed before a new one is made.
        DisconnectTwitch();
        irc_client = null;

        // Connect with TCP protocol
        try
        {
            irc_client = new TcpClient(URL, PORT);
        }
        catch (SocketException e)
        {
            print("# SOCKETEXCEPTION: " + e);
            attempt_time = DateTime.Now;
            connection_attempts++;
            // Back-off doubles after each failure starting at 1 s: 1, 2, 4, 8 seconds and so on.
            retry_seconds = retry_seconds < 1.0 ? 1.0 : retry_seconds * 2.0;
            print(string.Format("# TCP-YHTEYDEN MUODOSTUS EPÄONNISTUI. " +
                            "YRITETÄÄN UUDESTAAN {0} SEKUNNIN KULUTTUA.", retry_seconds));
            return;
        }


        // If TCP connection works, let's try connecting to irc
        if (irc_client.Connected)
        {
            print("# TCP-YHTEYS MUODOSTETTU.");
            connection_attempts = 0;                    // Reset variables
            retry_seconds = 0.0;

            reader = new StreamReader(irc_client.GetStream());
            next_line = null;
            writer = new StreamWriter(irc_client.GetStream());

            writer.WriteLine("PASS " + OAUTH_TOKEN);                    // Log in
            writer.WriteLine("NICK " + BOTNAME.ToLower());              // Bot username
            writer.WriteLine("JOIN #" + CHANNEL.ToLower());             // Channel
            // Tags are needed because the join and colour handlers read color= and display-name
            // from the message prefix.
            writer.WriteLine("CAP REQ :twitch.tv/tags");                // Respond with capability

            writer.WriteLine("PRIVMSG #" + CHANNEL + " :Arvonta on alkamassa! Osallistu kirjoittamalla chattiin !join. Vaihda hahmon väriä komennoilla: !helmet, !body, !wings. Esimerkiksi: !helmet red, tai värikoodilla: !body #ffaa00");
            writer.Flush();
            // Pause between the two announcements so the server doesn't drop the second; this
            // blocks the main thread.
            Thread.Sleep(1500);
            writer.WriteLine("PRIVMSG #" + CHANNEL + " :Raffle is starting! Write !join to the chat to participate. Change character's color by using commands: !helmet, !body, !wings. For example: !helmet red, or with color code: !body #ffaa00");
            writer.Flush();
            print("# ARVONTAAN OSALLISTUMINEN AVATTU");
        }
        else
        {
            attempt_time = DateTime.Now;
            connection_attempts++;
            retry_seconds = retry_seconds < 1.0 ? 1.0 : retry_seconds * 2.0;
            print(string.Format("# TCP-YHTEYDEN MUODOSTUS EPÄONNISTUI. " +
                            "YRITETÄÄN UUDESTAAN {0} SEKUNNIN KULUTTUA.", retry_seconds));
        }
    }
}
