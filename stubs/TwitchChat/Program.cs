// Stand-in for Twitch's chat server, which is not rebuilt here: listens on localhost port 6667,
// takes the game's connection and any PASS, prints what the game sends, and sends each typed line
// `NAME COLOR TEXT` to the game as Twitch sends chat with the tags capability.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TwitchChat;

ChatServer server = new ChatServer(Console.WriteLine);
server.Start();
Console.WriteLine("# listening on localhost port 6667; type NAME COLOR TEXT (COLOR #rrggbb or -), or PING");
string typed;
while ((typed = Console.ReadLine()) != null)
    server.Type(typed);
Thread.Sleep(Timeout.Infinite);

namespace TwitchChat
{
    public class ChatServer
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 6667);
        private readonly Action<string> print;
        private StreamWriter writer;        // To the connected game, if any
        private string channel = "";        // The channel the game joined

        public ChatServer(Action<string> print)
        {
            this.print = print;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        // One game connection at a time, a new one each time the game reconnects.
        private void Listen()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;                             // Stopped
                }
                print("# game connected");
                StreamReader reader = new StreamReader(client.GetStream());
                writer = new StreamWriter(client.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        print(line);
                        if (line.StartsWith("JOIN #"))
                            channel = line.Substring(6);
                    }
                }
                catch (IOException)
                {
                }
                writer = null;
                client.Close();
                print("# game disconnected");
            }
        }

        /// <summary>
        /// `NAME COLOR TEXT` goes to the game as that viewer's chat line; `PING` as the server's ping.
        /// </summary>
        public void Type(string line)
        {
            StreamWriter game = writer;
            string[] words = line.Trim().Split(' ', 3);
            if (game == null)
                print("# no game connected");
            else if (line.Trim() == "PING")
                game.WriteLine("PING :tmi.twitch.tv");
            else if (words.Length < 3)
                print("# type NAME COLOR TEXT (COLOR #rrggbb or -), or PING");
            else
            {
                string login = words[0].ToLower();
                string color = words[1] == "-" ? "" : words[1].ToUpper();
                game.WriteLine(string.Format("@badge-info=;badges=;color={0};display-name={1};emotes=;first-msg=0;flags=;id={2};mod=0;"
                    + "subscriber=0;tmi-sent-ts={3};turbo=0;user-type= :{4}!{4}@{4}.tmi.twitch.tv PRIVMSG #{5} :{6}",
                    color, words[0], Guid.NewGuid(), DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), login, channel, words[2]));
            }
        }
    }
}
