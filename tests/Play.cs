using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Starts the scene the host builds, in a save folder of its own, and drives it with the host's commands.
/// </summary>
public static class Play
{
    public static Scene Scene;

    public static Scene Start(string saveFolder = null)
    {
        Application.persistentDataPath = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Scene = Scene.Build();
        Engine.Frame();
        return Scene;
    }

    public static string SaveFile => Path.Combine(Application.persistentDataPath, "Greenhouse.es3");

    public static void Do(params string[] commands)
    {
        foreach (string command in commands) { Assert.Null(Program.Run(command)); }
    }

    public static string Shown => Engine.Render();

    /// <summary>
    /// New game through the notice, reminder and title screens to chapter 1's first message.
    /// </summary>
    public static void NewGame()
    {
        Do("click New Game", "wait 3", "click OK", "wait 3.5", "click OK", "wait 7");
    }

    /// <summary>
    /// Finishes the typing if it runs, then presses E to read on, as often as asked.
    /// </summary>
    public static void ReadOn(int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            if (Scene.dialogue.TextOn.writing) { Do("press E", "wait 0.5"); }
            Do("press E");
        }
    }

    /// <summary>
    /// Reads on until the current node is the one asked for, waiting out escape attempts.
    /// </summary>
    public static void ReadTo(int id)
    {
        for (int i = 0; i < 100 && Scene.handler.currentMessageInfo.ID != id; i++)
        {
            if (Scene.dialogue.inEscapeAttempt) { Do("wait 1"); }
            else { ReadOn(); }
        }
        Assert.Equal(id, Scene.handler.currentMessageInfo.ID);
    }

    /// <summary>
    /// Plays chapter 1 to its Chapter1B node, failing the first two escape attempts and winning the
    /// third (the rings by moving the arrow below the vines, as the physics would).
    /// </summary>
    public static void ToChapter1B()
    {
        ToMaze();
        ReadTo(172);
        if (Scene.ui.EscapeAttBase2.activeSelf) { WalkTo(Scene.ui.MazeVineExitAndHazards[0].transform.position); }
        else { Scene.ui.minigameArrowPlayer.transform.localPosition = new Vector3(0, -221, 0); }
        ReadTo(175);
        Assert.True(Scene.dialogue.escapeAttemptSuccessful);
    }

    /// <summary>
    /// From chapter 1's first message, reads to the choice, takes the knife's option, closes the
    /// note the story opens and reads on to the node asked for.
    /// </summary>
    public static void ReadPastTheNoteTo(int id)
    {
        ReadTo(26);
        Do("press Alpha2");
        ReadTo(37);
        Do("click Back");
        ReadTo(id);
    }

    /// <summary>
    /// Plays chapter 1 to the maze, failing the first escape attempt.
    /// </summary>
    public static void ToMaze()
    {
        NewGame();
        ReadPastTheNoteTo(48);
        Do("press Alpha1");
        ReadTo(166);
    }

    /// <summary>
    /// Holds the arrow keys that move the maze arrow to a point, first across, then up or down.
    /// </summary>
    public static void WalkTo(Vector3 point)
    {
        Vector3 arrow = Scene.ui.minigameArrowPlayer2.transform.position;
        float x = point.x - arrow.x, y = point.y - arrow.y;
        if (System.Math.Abs(x) > 1) { Do("hold " + (x < 0 ? "LeftArrow " : "RightArrow ") + (System.Math.Abs(x) / 40f).ToString(System.Globalization.CultureInfo.InvariantCulture)); }
        if (System.Math.Abs(y) > 1) { Do("hold " + (y < 0 ? "DownArrow " : "UpArrow ") + (System.Math.Abs(y) / 40f).ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }

    public static string[] Choices => Scene.dialogue.activeChoices.Select(c => c.text).ToArray();
}
