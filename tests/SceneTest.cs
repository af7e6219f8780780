using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TMPro;
using TwitchChat;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

// The engine's scene is one for the whole program, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene as the example builds it, driven a frame at a time, and quit after each test.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly MainBehaviour main = Scene.Build();
    protected readonly ConcurrentQueue<string> chatLines = new ConcurrentQueue<string>();
    protected ChatServer chat;

    protected Button StartButton { get { return main.ui.rootVisualElement.Q<Button>("start"); } }

    protected TextMeshPro[] Cars()
    {
        return GameObject.FindObjectsOfType<TextMeshPro>();
    }

    // Starts the chat stand-in and the game, which connects to it.
    protected void StartWithChat()
    {
        chat = new ChatServer(chatLines.Enqueue);
        chat.Start();
        Engine.Step();
        Assert.True(Until(() => chatLines.Any(l => l.StartsWith("PRIVMSG #examplechannel :Raffle")), 5));
    }

    protected bool Until(Func<bool> done, double seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done() && DateTime.Now < end)
        {
            Engine.Step();
            Thread.Sleep(5);
        }
        return done();
    }

    protected void Frames(double seconds)
    {
        Until(() => false, seconds);
    }

    public virtual void Dispose()
    {
        Engine.Command("quit");
        chat?.Stop();
    }
}
