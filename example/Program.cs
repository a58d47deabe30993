/*
 * Plays the game from standard input. Main builds the scene, advances one frame and prints the
 * status, then reads one command per line until input ends. Each known command calls the handler a
 * touch, a button or the ad network would, and then one status line is printed.
 */
using System;
using UnityEngine;

/// <summary>
/// The host: builds the scene and plays it from commands typed one a line, printing what the
/// screen shows after each (and after each half second of a wait).
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;

    public static void Main() {
        Scene.Build();
        Engine.Tick(FrameTime);
        Console.WriteLine(Scene.Status());

        string line;
        while((line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if(words.Length == 0)
                continue;
            // Only wait is matched by its first word, since it carries a number. Other commands
            // are rejoined with single spaces, so "ad   on" still matches "ad on".
            switch(words[0] == "wait" ? "wait" : string.Join(" ", words)) {
                case "press": Game.Instance.onClick(true); break;
                case "release": Game.Instance.onClick(false); break;
                case "continue": UIProc.Instance.onContinueClick(); break;
                case "restart": UIProc.Instance.onRestartClick(); break;
                case "ad on": ADs._AdShown(false); break;
                case "ad off": ADs._AdHidden(false); break;
                case "wait":
                    // Seconds become whole frames. For wait 1 that is 60 frames: 59 are ticked in
                    // the loop with a status at the 30th, then the last one below, so the closing
                    // status after the switch is not printed twice for the same frame.
                    int frames = (int)Math.Round(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) / FrameTime);
                    for(int i = 1; i < frames; i++) {
                        Engine.Tick(FrameTime);
                        if(i % 30 == 0)
                            Console.WriteLine(Scene.Status());
                    }
                    if(frames > 0)
                        Engine.Tick(FrameTime);
                    break;
                default:
                    Console.WriteLine("unknown command: " + line + " (press, release, wait SECONDS, continue, restart, ad on, ad off)");
                    // Skips the status line, since nothing was played.
                    continue;
            }
            Console.WriteLine(Scene.Status());
        }
    }
}
