/*
 * Runs the level as a text-driven loop: seeds the random generator, registers Level.Scene under
 * "Level", loads it, then reads standard input until end of input or Application.Quit. Each
 * non-blank line goes through Run, which sets the buttons and axes, advances the frames and
 * returns the Status line for printing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Assets;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The start: builds the level, then reads lines such as "20 Horizontal=1 Fire1": holds the named
    /// buttons and sets the named axes for that many frames, then prints what it sees.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The print order of Status; tags not listed here, and listed tags with no objects, are
        /// left out.
        /// </summary>
        static readonly string[] tags =
        {
            "Level", "WebBlock", "Webbed", "Wall", "Trap", "WebbedTrap", "Spikes", "TopCrusher", "BottomCrusher", "Top", "Bottom",
            "Enemy", "EnemyTrigger", "Web", "Treasure", "Weapon", "5x5", "10x10",
        };

        static readonly string[] buttons = { "Jump", "Fire1", "Fire2", "Fire3", "Submit", "Cancel" };
        static readonly string[] axes = { "Horizontal", "Vertical" };

        /// <summary>
        /// Set by the quitting event and checked between lines and between frames.
        /// </summary>
        static bool quit;

        public static void Main(string[] args)
        {
            // A missing argument seeds 0; a non-numeric one throws.
            UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 0);
            quit = false;
            Application.quitting += () => quit = true;
            SceneManager.Register("Level", Level.Scene);
            Engine.Load("Level");
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    Console.WriteLine(Run(line));
                }
            }
        }

        /// <summary>Holds what the line names for its count of frames, runs them and returns the status line.</summary>
        public static string Run(string line)
        {
            // The frame-count word also lands in named but matches no button or axis.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            List<string> named = new List<string>(words);
            foreach (string button in buttons)
            {
                // Every known button is set on each line, so leaving one out releases it; naming
                // it on consecutive lines keeps it held, so GetButtonDown is true only in the
                // first frame of the first line.
                Input.SetButton(button, named.Contains(button));
            }
            foreach (string axis in axes)
            {
                string word = named.Find(w => w.StartsWith(axis + "="));
                // A word such as "Horizontal=0.5" is parsed with the invariant culture; an absent
                // axis is set to 0.
                Input.SetAxis(axis, word == null ? 0 : float.Parse(word.Substring(axis.Length + 1), CultureInfo.InvariantCulture));
            }
            // The first word must be the count; input is already applied if it fails to parse.
            int frames = int.Parse(words[0]);
            for (int i = 0; i < frames && !quit; i++)
            {
                Engine.Frame();
            }
            return Status();
        }

        /// <summary>The frame, the player's state and how many live objects carry each tag.</summary>
        public static string Status()
        {
            StringBuilder text = new StringBuilder($"frame {Engine.frameCount}: ");
            // Matches by name; prefabs are not seen by Find, and the Body child is named
            // differently though tagged Player.
            GameObject hero = GameObject.Find("Player");
            if (hero == null)
            {
                text.Append("player gone");
            }
            else
            {
                Controller c = hero.GetComponent<Controller>();
                text.Append($"player {(Vector2)hero.transform.position} velocity {hero.GetComponent<Rigidbody2D>().velocity} grounded {c.grounded} health {c.currentHealth} money {c.money}");
            }
            Dictionary<string, int> counts = new Dictionary<string, int>();
            // Counts live objects, active or not, and children separately, e.g. each dirt block
            // adds one Level and one WebBlock.
            foreach (GameObject obj in Engine.Live())
            {
                counts[obj.tag] = counts.GetValueOrDefault(obj.tag) + 1;
            }
            text.Append(" |");
            foreach (string tag in tags)
            {
                if (counts.ContainsKey(tag))
                {
                    text.Append($" {tag} {counts[tag]}");
                }
            }
            return text.ToString();
        }
    }
}
