// Stand-in for Unity's player: the frame loop that sends the scripts their messages, and the
// console as keyboard, mouse and screen.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine.UIElements;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly Stopwatch clock = new Stopwatch();
        private static bool quit;

        /// <summary>
        /// Runs frames until `quit` is typed; each line typed into the console is a command.
        /// </summary>
        public static void Run()
        {
            ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    typed.Enqueue(line);
            }) { IsBackground = true }.Start();

            quit = false;
            while (!quit)
            {
                string line;
                while (!quit && typed.TryDequeue(out line))
                    Command(line);
                if (!quit)
                    Step();
                Thread.Sleep(15);
            }
        }

        public static void Step()
        {
            Time.deltaTime = clock.IsRunning ? (float)clock.Elapsed.TotalSeconds : 0f;
            clock.Restart();

            // Bodies move only by their velocity here, with no gravity, drag or collisions, unlike
            // Unity's 2D physics.
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
                body.transform.position += new Vector3(body.velocity.x * Time.deltaTime, body.velocity.y * Time.deltaTime, 0f);

            foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                // Awake is sent just before a behaviour's first Update, on the first frame it is
                // found active, and Start is never sent; Unity sends Awake when the object is
                // created and Start before the first Update.
                if (!behaviour.awake)
                {
                    behaviour.awake = true;
                    Send(behaviour, "Awake");
                }
                Send(behaviour, "Update");
            }

            Camera cam = Object.FindObjectsOfType<Camera>().FirstOrDefault();
            foreach (Renderer renderer in Object.FindObjectsOfType<Renderer>())
            {
                // Visibility here is the camera's box test on the renderer's position alone, not
                // on its bounds as in Unity.
                bool visible = cam != null && cam.InView(renderer.transform.position);
                if (renderer.visible && !visible)
                    foreach (MonoBehaviour behaviour in renderer.gameObject.components.OfType<MonoBehaviour>())
                        Send(behaviour, "OnBecameInvisible");
                renderer.visible = visible;
            }

            // A button pressed on this frame is released on the next.
            Input.up = Input.down;
            Input.down = null;
        }

        /// <summary>
        /// `jump`, `click NAME`, `show` or `quit`, as typed into the console.
        /// </summary>
        public static void Command(string line)
        {
            line = line.Trim();
            if (line == "jump")
                Input.down = "Jump";
            else if (line.StartsWith("click "))
            {
                foreach (UIDocument doc in Object.FindObjectsOfType<UIDocument>())
                {
                    Button button = doc.rootVisualElement.Q<Button>(line.Substring(6).Trim());
                    if (button != null && button.enabledSelf)
                        button.Click();
                }
            }
            else if (line == "show")
                Show();
            else if (line == "quit")
            {
                foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
                    Send(behaviour, "OnApplicationQuit");
                // The program ends, and its scene with it.
                GameObject.scene.Clear();
                clock.Reset();
                Input.down = Input.up = null;
                quit = true;
            }
        }

        // An exception from a message is printed and the loop goes on, as in Unity.
        private static void Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
            }
        }

        private static void Show()
        {
            Camera cam = Object.FindObjectsOfType<Camera>().FirstOrDefault();
            foreach (GameObject obj in GameObject.scene.Where(g => g.transform.parent == null && g.activeSelf).ToList())
            {
                if (cam == null || !cam.InView(obj.transform.position))
                    continue;
                string line = obj.name + " " + obj.transform.position;
                foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>())
                {
                    Sprite sprite = (renderer as SpriteRenderer)?.sprite;
                    line += ", " + renderer.gameObject.name + " " + renderer.material.color + (sprite != null ? " " + sprite.name : "");
                }
                foreach (TextMeshPro text in obj.GetComponentsInChildren<TextMeshPro>())
                    line += ", text \"" + text.text + "\" " + text.color;
                Console.WriteLine(line);
            }
            foreach (UIDocument doc in Object.FindObjectsOfType<UIDocument>())
                Show(doc.rootVisualElement, "ui ");
        }

        private static void Show(VisualElement element, string indent)
        {
            if (element.style.display == DisplayStyle.None)
                return;
            string text = element is TextElement ? " \"" + ((TextElement)element).text + "\"" : "";
            Console.WriteLine(indent + element.GetType().Name + " " + element.name + text + " " + element.style.color + " "
                + element.transform.position + (element.enabledSelf ? " enabled" : " disabled"));
            foreach (VisualElement child in element.Children())
                Show(child, indent + "  ");
        }
    }
}
