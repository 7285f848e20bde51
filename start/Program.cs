// The host's part: boots the engine stand-in on scene Splash and reads typed commands, one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // Any argument other than --notify and its value replaces the data folder, so the last one
        // given wins. With none, a folder named data under the current directory is used.
        string dataFolder = "data";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--notify" && i + 1 < args.Length)
            {
                // As a phone does when a notification launches the game (a video-like one with its level).
                var extras = AndroidSdk.UnityPlayer.currentActivity.intent.extras;
                // The pre-increment moves past the value, so the loop does not read it again as a
                // data folder.
                extras["notify_type"] = args[++i];
                if (args[i].StartsWith("video_like:"))
                {
                    // For example, --notify video_like:12 stores notify_type as video_like:12 and
                    // display_level as 12.
                    extras["display_level"] = args[i].Substring("video_like:".Length);
                }
            }
            else
            {
                dataFolder = args[i];
            }
        }
        // Load the game's assembly so the engine finds its components by name.
        typeof(SplashController).Assembly.GetTypes();
        // Resources is looked up beside the executable, while the data folder is made absolute
        // against the current directory before boot.
        Host.Boot(Path.Combine(AppContext.BaseDirectory, "Resources"), Path.GetFullPath(dataFolder), "Splash");

        string line;
        // Reading stops at end of input, or as soon as a command has made the host quit.
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped without being
            // echoed.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            // Each command is echoed after "> " so that its output can be matched to it.
            Console.WriteLine("> " + line.Trim());
            string result = Run(words);
            if (result != null)
            {
                Console.WriteLine(result);
            }
        }
        // Reaching end of input without a quit command still shuts the host down, and only once.
        if (!Host.HasQuit)
        {
            Host.Quit();
        }
        return 0;
    }

    /// <summary>
    /// Returns the text to print, or null to print nothing. For click, call and contact, a null
    /// answer from Host becomes a short confirmation word, and any other answer is printed as it
    /// is.
    /// </summary>
    private static string Run(string[] w)
    {
        float x, y;
        int n;
        switch (w[0])
        {
            case "frames":
                if (w.Length < 2 || !int.TryParse(w[1], out n))
                {
                    return "usage: frames N";
                }
                Host.RunFrames(n);
                return null;
            case "click":
                // Rest rejoins the words after the command with single spaces, so "click Play
                // Button" targets "Play Button".
                return w.Length < 2 ? "usage: click OBJECT" : Host.Click(Rest(w, 1)) ?? "clicked";
            case "call":
                return w.Length < 3 ? "usage: call OBJECT METHOD [ARG]"
                    : Host.Send(w[1], w[2], w.Length > 3 ? Rest(w, 3) : null) ?? "sent";
            case "touch":
                TouchPhase phase;
                if (w.Length < 4 || !float.TryParse(w[2], out x) || !float.TryParse(w[3], out y)
                    || !TryPhase(w[1], out phase))
                {
                    return "usage: touch down|move|up X Y";
                }
                Host.Touch(phase, x, y);
                return null;
            case "back":
                Host.PressKey(KeyCode.Escape);
                return null;
            case "contact":
                return w.Length < 3 ? "usage: contact A B" : Host.Contact(w[1], w[2]) ?? "contact";
            case "scene":
                return Host.ActiveSceneName;
            case "tree":
                return Host.Tree(w.Length > 1 ? Rest(w, 1) : null);
            case "quit":
                Host.Quit();
                return null;
            default:
                return "unknown command: " + w[0] + " (frames, click, call, touch, back, contact, scene, tree, quit)";
        }
    }

    private static string Rest(string[] w, int from)
    {
        return string.Join(" ", w, from, w.Length - from);
    }

    /// <summary>
    /// An unknown word still sets phase to Ended but returns false, so the touch command rejects it
    /// and prints its usage line.
    /// </summary>
    private static bool TryPhase(string word, out TouchPhase phase)
    {
        phase = word == "down" ? TouchPhase.Began : word == "move" ? TouchPhase.Moved : TouchPhase.Ended;
        return word == "down" || word == "move" || word == "up";
    }
}
