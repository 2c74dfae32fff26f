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
    public static void Main()
    {
        Scene.Build();
        Engine.Frame();
        Console.WriteLine(Engine.Render());
        string line;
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
        string[] words = line.Split(' ');
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "press":
            case "hold":
                if (!Enum.TryParse(words[1], out KeyCode key)) { return "no key " + words[1]; }
                Input.SetKey(key, true);
                Frames(words[0] == "hold" ? Seconds(words[2]) : 1);
                Input.SetKey(key, false);
                Frames(1);
                return null;
            case "click":
                Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.enabled && b.gameObject.activeInHierarchy
                    && (b.gameObject.name == rest || b.GetComponentInChildren<TextMeshProUGUI>()?.text == rest));
                if (button == null) { return "no button " + rest; }
                button.onClick.Invoke();
                Frames(1);
                return null;
            case "set":
                string name = words[1], value = words[2];
                Slider slider = UnityEngine.Object.FindObjectsOfType<Slider>(true).FirstOrDefault(c => c.gameObject.name == name);
                Toggle toggle = UnityEngine.Object.FindObjectsOfType<Toggle>(true).FirstOrDefault(c => c.gameObject.name == name);
                TMP_Dropdown dropdown = UnityEngine.Object.FindObjectsOfType<TMP_Dropdown>(true).FirstOrDefault(c => c.gameObject.name == name);
                if (slider != null) { slider.value = float.Parse(value, CultureInfo.InvariantCulture); }
                else if (toggle != null) { toggle.isOn = bool.Parse(value); }
                else if (dropdown != null) { dropdown.value = int.Parse(value); }
                else { return "nothing named " + name; }
                Frames(1);
                return null;
            case "wait":
                Frames(Seconds(words[1]));
                return null;
            default:
                return "commands: press KEY, hold KEY SECONDS, click TEXT, set NAME VALUE, wait SECONDS, quit";
        }
    }

    static int Seconds(string seconds)
    {
        return (int)Math.Round(double.Parse(seconds, CultureInfo.InvariantCulture) * (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
    }

    static void Frames(int count)
    {
        for (int i = 0; i < count && !Application.quitRequested; i++) { Engine.Frame(); }
    }
}
