using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LauncherHost
{
    /// <summary>
    /// The launcher's start, standing in for the Unity player: builds the scenes, runs frames in real time and turns
    /// each line of standard input into the user's hand.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The first argument is the config address; with none given, the local default is
            // used.
            Scenes.Start(args.Length > 0 ? args[0] : "http://127.0.0.1:8765/config.json");
            var lines = new ConcurrentQueue<string>();
            // ReadLine blocks, so input is read on its own thread and frames keep running.
            // IsBackground lets the process exit on "quit" without waiting for this thread.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
            }) { IsBackground = true }.Start();

            while (true)
            {
                // Every queued line is applied before the next frame, so several commands typed
                // together all land before one Step.
                while (lines.TryDequeue(out var line))
                {
                    if (line.Trim() == "quit")
                    {
                        Player.Quit();
                        return;
                    }

                    Input(line);
                }

                Player.Step();
                // About 15 ms between frames, plus the time Step takes.
                Thread.Sleep(15);
            }
        }

        /// <summary>click NAME, rightclick NAME, choose NAME INDEX, toggle NAME.</summary>
        public static void Input(string line)
        {
            // RemoveEmptyEntries makes repeated spaces harmless. Lines with fewer than two words
            // are ignored.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < 2) return;
            // GameObject.Find only returns active objects, so hidden panels cannot be targeted.
            var target = GameObject.Find(words[1]);
            if (target == null)
            {
                Console.WriteLine($"No active object named {words[1]}");
                return;
            }

            switch (words[0])
            {
                case "click":
                    Press(target, PointerEventData.InputButton.Left);
                    break;
                case "rightclick":
                    Press(target, PointerEventData.InputButton.Right);
                    break;
                // "choose" does nothing if the index is missing, is not an integer, or the target
                // has no TMP_Dropdown.
                case "choose" when words.Length > 2 && int.TryParse(words[2], out var index) && target.GetComponent<TMP_Dropdown>() is { } dropdown:
                    dropdown.value = index;
                    break;
                case "toggle" when target.GetComponent<Toggle>() is { } toggle:
                    toggle.isOn = !toggle.isOn;
                    break;
            }
        }

        /// <summary>
        /// Calls down, then up, then click, on the target's own components only. No raycast is done
        /// and nothing bubbles to parents.
        /// </summary>
        private static void Press(GameObject target, PointerEventData.InputButton button)
        {
            var data = new PointerEventData { button = button };
            var handlers = target.GetComponents<MonoBehaviour>();
            foreach (var down in handlers.OfType<IPointerDownHandler>()) down.OnPointerDown(data);
            foreach (var up in handlers.OfType<IPointerUpHandler>()) up.OnPointerUp(data);
            foreach (var click in handlers.OfType<IPointerClickHandler>()) click.OnPointerClick(data);
        }
    }
}
