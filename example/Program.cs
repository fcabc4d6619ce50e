// The host: plays Unity's part for the project's scenes in a console. It loads the scene named on the
// command line, runs frames at 60 a second of game time and reads commands from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    private const string Help = "commands: run [N] | press X Y | move X Y | release [X Y] | show | quit";

    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "Landing";
        Engine.StrictErrors = false;
        // Reset comes before Scenes.Register and LoadScene, the same order AudioTests keeps when
        // it restarts the engine.
        Engine.Reset(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "KJArchery"),
            System.Environment.TickCount);
        Scenes.Register();
        Engine.LoadScene(scene);
        Console.WriteLine("Scene " + scene + " loaded. " + Help);

        string line;
        // ReadLine gives null at the end of input, which ends the loop and returns 0, just as
        // "quit" does.
        while((line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries lets several spaces separate words, and a blank line gives no
            // words, so it is skipped without printing help.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if(words.Length == 0)
                continue;
            try
            {
                switch(words[0])
                {
                    case "run":
                        // A bare "run" advances one frame. "run x" throws FormatException, which
                        // the catch below turns into the help text.
                        Engine.RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
                        break;
                    case "press":
                    case "move":
                        // "press" and "move" behave alike: the pointer is held down at X Y for one
                        // frame. A missing coordinate throws IndexOutOfRangeException and prints
                        // help.
                        Engine.SetMouse(Number(words[1]), Number(words[2]), true);
                        Engine.RunFrames(1);
                        break;
                    case "release":
                        // With coordinates, the pointer is first moved there while still held. The
                        // release itself always reuses Input.mousePosition.
                        if(words.Length > 2)
                            Engine.SetMouse(Number(words[1]), Number(words[2]), true);
                        Engine.SetMouse(Input.mousePosition.x, Input.mousePosition.y, false);
                        Engine.RunFrames(1);
                        break;
                    case "show":
                        Console.Write(Engine.Hierarchy());
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine(Help);
                        break;
                }
            }
            catch(Exception e) when(e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Help);
            }
        }
        return 0;
    }

    private static float Number(string word)
    {
        // The invariant culture makes "1.5" parse the same under every system locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
