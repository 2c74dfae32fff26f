// The start: builds the scene, runs the frame loop and plays the commands typed on standard input,
// one a line, printing the screen after each. Saves go to SAVE_DIR (default ./saves).
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Runs one frame before the first render, because the components that Scene.Build creates only
    /// start on the first frame. Blank lines are skipped without an echo or a redraw. Every other
    /// line is echoed, played, and followed by the screen.
    /// </summary>
    public static void Main()
    {
        Scene.Build();
        Engine.Frame();
        Console.WriteLine(Engine.Render());
        string line;
        // The loop ends at the end of input, on a line that trims to "quit", or once a frame has
        // asked the application to quit.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim() == "") { continue; }
            Console.WriteLine("> " + line);
            string error = Run(line.Trim());
            if (error != null) { Console.WriteLine(error); }
            Console.WriteLine(Engine.Render());
        }
    }

    /// <summary>
    /// Plays one command; returns why it could not, or null.
    /// </summary>
    public static string Run(string line)
    {
        // Split breaks on single spaces, so a double space yields an empty word. words[0] always
        // exists. rest keeps everything after the first word, inner spaces included, so a button
        // label such as "New Game" can be clicked.
        string[] words = line.Split(' ');
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "press":
            case "hold":
                // A press lasts one frame. A hold converts its seconds to frames: "hold Space 0.5"
                // at 60 fps holds the key for 30 frames. A missing or non-numeric time gives -1,
                // which falls through to the usage text.
                int held = words[0] == "hold" ? Seconds(words, 2) : 1;
                if (words.Length < 2 || held < 0) { break; }
                // The key must be a KeyCode member name, and case matters.
                if (!Enum.TryParse(words[1], out KeyCode key)) { return "no key " + words[1]; }
                Input.SetKey(key, true);
                Frames(held);
                // After the key is released, one more frame runs so the game sees the key go up.
                Input.SetKey(key, false);
                Frames(1);
                return null;
            case "click":
                // Takes the first button found that is enabled and whose object is active in the
                // hierarchy. It must match either the object's name or its label text exactly.
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.enabled && b.gameObject.activeInHierarchy
                    && (b.gameObject.name == rest || b.GetComponentInChildren<TextMeshProUGUI>()?.text == rest));
                if (button == null) { return "no button " + rest; }
                button.onClick.Invoke();
                Frames(1);
                return null;
            case "set":
                if (words.Length < 3) { break; }
                string name = words[1], value = words[2];
                // Passing true also searches inactive objects, unlike the button search. A control
                // can therefore be set while its menu is closed.
                Slider slider = UnityEngine.Object.FindObjectsOfType<Slider>(true).FirstOrDefault(c => c.gameObject.name == name);
                Toggle toggle = UnityEngine.Object.FindObjectsOfType<Toggle>(true).FirstOrDefault(c => c.gameObject.name == name);
                TMP_Dropdown dropdown = UnityEngine.Object.FindObjectsOfType<TMP_Dropdown>(true).FirstOrDefault(c => c.gameObject.name == name);
                if (slider == null && toggle == null && dropdown == null) { return "nothing named " + name; }
                // The slider is tried first. If the same name matches several kinds of control,
                // the first kind whose value parses wins. For example, "set MasterVolume -20"
                // parses as an invariant-culture float. A value that fits none of the matching
                // controls falls through to the usage text.
                if (slider != null && float.TryParse(value, CultureInfo.InvariantCulture, out float number)) { slider.value = number; }
                else if (toggle != null && bool.TryParse(value, out bool flag)) { toggle.isOn = flag; }
                else if (dropdown != null && int.TryParse(value, out int index)) { dropdown.value = index; }
                else { break; }
                // One frame runs so that the change listeners' effects show in the next render.
                Frames(1);
                return null;
            case "wait":
                int waited = Seconds(words, 1);
                if (waited < 0) { break; }
                Frames(waited);
                return null;
        }
        // Reached for unknown commands and for every break on bad arguments.
        return "commands: press KEY, hold KEY SECONDS, click TEXT, set NAME VALUE, wait SECONDS, quit";
    }

    /// <summary>
    /// The frames in the seconds that words[index] gives; -1 where it is missing or no number.
    /// </summary>
    static int Seconds(string[] words, int index)
    {
        // Invariant culture makes "1.5" parse the same way in every locale.
        if (words.Length <= index || !double.TryParse(words[index], CultureInfo.InvariantCulture, out double value)) { return -1; }
        // Falls back to 60 fps when no target rate is set. For example, 1.5 s at 30 fps gives 45
        // frames. Negative seconds give negative frames, and callers reject those like -1.
        return (int)Math.Round(value * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
    }

    static void Frames(int count)
    {
        // Stops early when a frame requests quitting.
        for (int i = 0; i < count && !Application.quitRequested; i++) { Engine.Frame(); }
    }
}
