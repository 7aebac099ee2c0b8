/*
 * Runs the example as a console loop. It builds the scene, lets half a second of frames run,
 * prints the command list and then turns each input line into one Player action. Reading ends at
 * end of input or once Host reports a quit request, and in both cases Application.Quit is called
 * at the end.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

namespace DorreMex.DontLetItFall.Example
{
    /// <summary>
    /// The start: loads the scene, as Unity would, and runs frames while it reads the player's
    /// commands from standard input, one a line.
    /// </summary>
    public static class Program
    {
        private const string c_Help = "commands: swipe left|right, wait SECONDS, tap NAME, popup INDEX, back, pause, show, quit";

        public static void Main()
        {
            Debug.Verbose = false;
            Scene scene = Scene.Load();
            Player player = new Player(scene);
            player.Wait(0.5f);
            Console.WriteLine(c_Help);

            string line;
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                // Splits the line into the command word and the rest, so "tap Square/Unlock" gives
                // ["tap", "Square/Unlock"]. A blank line gives no words and is skipped.
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
                switch (words[0])
                {
                    // A case whose when clause fails falls through to default, so "swipe up" or
                    // "wait soon" prints the help.
                    case "swipe" when argument == "left" || argument == "right":
                        player.Swipe(argument == "left" ? Sides.Left : Sides.Right);
                        break;
                    // Invariant culture makes "0.5" parse the same whatever the machine's locale.
                    case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                        player.Wait(seconds);
                        break;
                    case "tap":
                        if (!player.Tap(argument))
                        {
                            Console.WriteLine("no button " + argument + " to tap");
                        }
                        break;
                    case "popup" when int.TryParse(argument, out int index):
                        if (!player.Popup(index))
                        {
                            Console.WriteLine("no popup button " + index);
                        }
                        break;
                    case "back":
                        player.Back();
                        break;
                    case "pause":
                        player.Pause();
                        break;
                    case "show":
                        Console.Write(player.Show());
                        break;
                    case "quit":
                        // The loop condition checks Host.QuitRequested before another line is
                        // read.
                        Application.Quit();
                        break;
                    default:
                        Console.WriteLine(c_Help);
                        break;
                }
            }
            // Reached both after the quit command and at end of input.
            Application.Quit();
        }
    }
}
