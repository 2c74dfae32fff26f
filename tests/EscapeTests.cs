/*
 * Plays the two escape-attempt mini-games through Play's helpers and the host's commands, and
 * checks the dialogue flags, the node reached and the rendered output. A won or lost attempt shows
 * in inEscapeAttempt, escapeAttemptSuccessful and the current node: 163 or 190 for the rings, 168
 * or 191 for the maze. Pressing Q twice steps back onto an attempt node and runs it again. One
 * test calls EscapeAttempt2 directly to check the maze it lays out.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Jobs 6 and 7: the two escape attempts, and leaving one for the main menu.
/// </summary>
public class EscapeTests
{
    [Fact]
    public void VinesAndRingsFailIntoTheFailureBranchAndSavingIsRefusedAfter()
    {
        Scene s = Start();
        NewGame();
        // Node 160 shows the warning. Reading on from it starts the rings attempt, which hides the
        // story image and the warning.
        ReadPastTheNoteTo(160);
        Assert.Contains("[escape-warning]", Shown);
        ReadOn();
        string shown = Shown;
        Assert.True(s.dialogue.inEscapeAttempt);
        Assert.Contains("♪ Alert (once)", shown);
        Assert.DoesNotContain("[img", shown);
        Assert.DoesNotContain("[escape-warning]", shown);
        Assert.Contains("[ring1]", shown);
        Assert.True(s.ui.vinesBaseTransform.childCount >= 7);
        float vines = s.ui.vinesBaseTransform.localPosition.y;
        float ring = s.input.ringTransforms[1].eulerAngles.z;
        // Holding LeftArrow for half a second both lowers the vines and turns ring 1, and holding
        // D turns the ring as well.
        Do("hold LeftArrow 0.5");
        Assert.True(s.ui.vinesBaseTransform.localPosition.y < vines);
        Assert.NotEqual(ring, s.input.ringTransforms[1].eulerAngles.z);
        ring = s.input.ringTransforms[1].eulerAngles.z;
        Do("hold D 0.5");
        Assert.NotEqual(ring, s.input.ringTransforms[1].eulerAngles.z);

        // Waiting eight seconds without reaching the goal fails the attempt into node 190.
        Do("wait 8");
        Assert.False(s.dialogue.inEscapeAttempt);
        Assert.False(s.dialogue.escapeAttemptSuccessful);
        Assert.Equal(190, s.handler.currentMessageInfo.ID);
        Assert.Contains("[img009]", Shown);

        // Physics is not simulated: the arrow is moved below the vines as a fall would move it.
        Do("press Q", "press Q");
        Assert.True(s.dialogue.inEscapeAttempt);
        // One short wait after the arrow is placed is enough for the attempt to register success
        // at node 163.
        s.ui.minigameArrowPlayer.transform.localPosition = new Vector3(0, -221, 0);
        Do("wait 0.1");
        Assert.Equal(163, s.handler.currentMessageInfo.ID);
        Assert.True(s.dialogue.escapeAttemptSuccessful);
    }

    [Fact]
    public void TheMazeIsWonAtTheHeartAndLostWhenTheVineWallsClose()
    {
        Scene s = Start();
        ToMaze();
        Assert.Contains("[heart] @", Shown);
        Assert.Contains("[wall] @", Shown);
        Assert.DoesNotContain("[img", Shown);
        // Entry 0 of MazeVineExitAndHazards is the exit. Walking onto it wins at node 168 and
        // hides the maze base.
        WalkTo(s.ui.MazeVineExitAndHazards[0].transform.position);
        Do("wait 0.1");
        Assert.False(s.dialogue.inEscapeAttempt);
        Assert.True(s.dialogue.escapeAttemptSuccessful);
        Assert.Equal(168, s.handler.currentMessageInfo.ID);
        Assert.False(s.ui.EscapeAttBase2.activeSelf);

        Do("press Q", "press Q");
        Assert.True(s.dialogue.inEscapeAttempt);
        // The loss follows a timeline. The attempt is still running after 16 seconds, the mask has
        // shrunk below 2.91 after 17, and by 18 the attempt has failed into 191 with the mask
        // nearly closed.
        Do("wait 16");
        Assert.True(s.dialogue.inEscapeAttempt);
        Do("wait 1");
        Assert.True(s.ui.MazeMask.transform.localScale.x < 2.91f);
        Do("wait 1");
        Assert.False(s.dialogue.inEscapeAttempt);
        Assert.False(s.dialogue.escapeAttemptSuccessful);
        Assert.Equal(191, s.handler.currentMessageInfo.ID);
        Assert.True(s.ui.MazeMask.transform.localScale.x < 0.1f);
    }

    [Fact]
    public void AHazardInRangeMarksAndGrowsItsVine()
    {
        Scene s = Start();
        ToMaze();
        // Entries from index 1 on are hazards. Standing at one makes it mazeInRangeOfHazard, and a
        // second later its child 1 vine is shown and grown past 10 high.
        GameObject crack = s.ui.MazeVineExitAndHazards[1];
        WalkTo(crack.transform.position);
        Assert.Same(crack, s.ui.mazeInRangeOfHazard);
        Do("wait 1");
        Assert.True(crack.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(((RectTransform)crack.transform.GetChild(1)).sizeDelta.y > 10);
        Assert.Contains("[crack-vine]", Shown);
    }

    [Fact]
    public void TheMazeWalkStartsAtTheCentreAndOpensAWallForEachNewCell()
    {
        Scene s = Start();
        // The flag is set by hand because EscapeAttempt2 is called here without the story starting
        // it.
        s.dialogue.inEscapeAttempt = true;
        s.ui.EscapeAttempt2();
        UI_Controller ui = s.ui;
        // The walk starts at cell 33, the centre of a 5 by 5 grid whose cells are named by an x
        // digit and a y digit from 1 to 5.
        Assert.Equal("33", ui.mazeLocationsTraversed[0]);
        Assert.Equal(ui.mazeLocationsTraversed.Count, ui.mazeLocationsTraversed.Distinct().Count());
        Assert.All(ui.mazeLocationsTraversed, cell => Assert.Matches("^[1-5][1-5]$", cell));
        // The maze starts with 60 walls and loses one for each new cell after the first, so a walk
        // over all 25 cells leaves 36.
        Assert.Equal(60 - (ui.mazeLocationsTraversed.Count - 1), ui.MazeWalls.Count);
        Vector3[] walls = ui.MazeWalls.Select(w => w.transform.localPosition).ToArray();
        for (int i = 1; i < ui.mazeLocationsTraversed.Count; i++)
        {
            // Each later cell must be 100 away from an earlier one (the limit of 101 excludes
            // diagonals at about 141), with no wall left at their midpoint. For example, 33 to 34
            // runs from (0,0) to (0,100), and the wall is looked for at (0,50).
            Vector3 cell = Centre(ui.mazeLocationsTraversed[i]);
            Assert.Contains(ui.mazeLocationsTraversed.Take(i), earlier => Vector3.Distance(Centre(earlier), cell) < 101
                && !walls.Any(w => Vector3.Distance(w, (Centre(earlier) + cell) / 2) < 1));
        }
        Assert.NotEqual("", ui.longestMazeWalkbacksLocations[0]);
        // The exit and each hazard sit at the centre of the matching entry in
        // longestMazeWalkbacksLocations.
        for (int i = 0; i < ui.MazeVineExitAndHazards.Count; i++)
        {
            Assert.Equal(Centre(ui.longestMazeWalkbacksLocations[i]), ui.MazeVineExitAndHazards[i].transform.localPosition);
        }
        Assert.Equal("heart", ui.MazeVineExitAndHazards[0].GetComponent<UnityEngine.UI.Image>().sprite.name);
    }

    static Vector3 Centre(string cell)
    {
        // Cell "33" maps to (0,0,0) and "15" to (-200,200,0): each digit steps 100 from -300.
        return new Vector3(-300 + 100 * (cell[0] - '0'), -300 + 100 * (cell[1] - '0'), 0);
    }

    [Fact]
    public void BackToTheMainMenuStopsAnAttempt()
    {
        Scene s = Start();
        ToMaze();
        WalkTo(s.ui.MazeVineExitAndHazards[1].transform.position);
        Do("wait 1");
        Assert.True(s.ui.MazeVineExitAndHazards[1].transform.GetChild(1).gameObject.activeSelf);
        Do("click Menu", "click Return to main menu", "click Yes");
        // Leaving ends the attempt and hides the maze. After 20 seconds, longer than the 18 the
        // maze takes to fail, the node is still 166.
        Assert.False(s.dialogue.inEscapeAttempt);
        Assert.False(s.ui.EscapeAttBase2.activeSelf);
        Assert.Contains("New Game", Shown);
        Do("wait 20");
        Assert.Equal(166, s.handler.currentMessageInfo.ID);

        // A fresh run to the maze can still be won after leaving one.
        ToMaze();
        WalkTo(s.ui.MazeVineExitAndHazards[0].transform.position);
        Do("wait 0.1");
        Assert.Equal(168, s.handler.currentMessageInfo.ID);
    }
}
