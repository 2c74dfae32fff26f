/*
 * Plays the story through the host's clicks, key presses and waits. It checks the slots in
 * Greenhouse.es3, the handler's node and history, the variable flags and the rendered screen. The
 * first tests cover the first start and the upgrade of a file with fewer slots to 50. Later ones
 * follow a new game through its opening screens, typing, image and sound codes, choices and the
 * nodes that set flags or change conversation. The last ones check the Game Over, Chapter 1B and
 * ending screens, and that a second new game resets the flags.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Jobs 1 to 5: start, new game, reading on and back, choices, story commands.
/// </summary>
public class StoryTests
{
    [Fact]
    public void FirstStartCreatesTheSlotsAndALaterStartLoadsThem()
    {
        Scene s = Start();
        // A first start writes 50 empty slots, volume 0 and an empty imagesSeen list, and makes
        // one load button and one save button per slot.
        for (int i = 0; i < 50; i++) { Assert.Equal(0, ES3.Load<File>("file" + i, "Greenhouse.es3").currentMessageInfo.ID); }
        Assert.Equal(0f, ES3.Load<float>("savedVolume", "Greenhouse.es3"));
        Assert.Empty(ES3.Load<List<string>>("imagesSeen", "Greenhouse.es3"));
        Assert.Equal(50, s.ui.loadSelectButtons.Count);
        Assert.Equal(50, s.ui.saveSelectButtons.Count);
        Assert.Contains("♪ RainInside", Shown);
        Do("click Load");
        // Slot 0 is listed as Autosave and the others by number, up to Save 49. An empty slot's
        // time shows as zeros.
        Assert.Contains("Autosave\n00 : 00 : 00", Shown);
        Assert.Contains("Save 49", Shown);

        // Writing -20 straight into the file and starting again on the same folder checks that a
        // later start reads the slots and volume instead of writing them afresh.
        ES3.Save("savedVolume", -20f, "Greenhouse.es3");
        s = Start(UnityEngine.Application.persistentDataPath);
        Assert.Equal(50, s.save.files.Count);
        Assert.Equal(-20f, s.ui.masterVolumeSlider.value);
    }

    /// <summary>
    /// Ten slots, or an upgrade stopped after slot 20 with a game saved in slot 15.
    /// </summary>
    [Theory]
    [InlineData(10)]
    [InlineData(21)]
    public void AnOldTenSlotFileIsUpgradedToFifty(int slots)
    {
        Start();
        string folder = Application.persistentDataPath;
        // The first start's file is deleted and replaced by one holding only the given number of
        // slots. Slot 15 holds node 2 when there are more than 15.
        System.IO.File.Delete(SaveFile);
        File saved = new File { currentMessageInfo = new SoldeRel.QuantumDialogue.QD_MessageInfo(2, 3, SoldeRel.QuantumDialogue.QD_NodeType.Message) };
        for (int i = 0; i < slots; i++) { ES3.Save("file" + i, i == 15 ? saved : new File(), "Greenhouse.es3"); }
        ES3.Save("savedVolume", 0f, "Greenhouse.es3");
        ES3.Save("imagesSeen", new List<string>(), "Greenhouse.es3");

        Scene s = Start(folder);
        // With 10 slots, slot 15 is added empty and reads 0. With 21 slots it was written before,
        // so it keeps node 2. In both cases the slots end at file49, file50 is absent, and the new
        // slots hold the scene's variable handler.
        Assert.Equal(50, s.save.files.Count);
        Assert.Same(s.variables, ES3.Load<File>("file49", "Greenhouse.es3").variableHandler);
        Assert.Throws<KeyNotFoundException>(() => ES3.Load<File>("file50", "Greenhouse.es3"));
        Assert.Equal(slots > 15 ? 2 : 0, ES3.Load<File>("file15", "Greenhouse.es3").currentMessageInfo.ID);
        Do("click Load");
        Assert.Contains("Save 49", Shown);
    }

    [Fact]
    public void NewGameShowsTheNoticeReminderAndTitleThenStartsChapterOneAndAutosaves()
    {
        Scene s = Start();
        // The opening screens follow a timeline: the notice after 3 seconds, the reminder 3.5
        // seconds after its OK, the title 3 seconds after the next OK, and chapter 1 four seconds
        // later.
        Do("click New Game", "wait 3");
        Assert.Contains("This game is meant for players aged 18 and over.", Shown);
        Do("click OK", "wait 3.5");
        Assert.DoesNotContain("This game is meant", Shown);
        Assert.Contains("Some scenes are escape attempts.", Shown);
        Do("click OK", "wait 3");
        Assert.Contains("[title]", Shown);
        Assert.Contains("Chapter 1", Shown);
        Do("wait 4");
        Assert.DoesNotContain("[title]", Shown);
        Assert.Contains("[img001]\nIt is", Shown);
        Assert.Equal(1, s.handler.currentMessageInfo.ID);
        // The autosave at node 1 refers to the same dialogue asset object as the handler.
        File autosave = ES3.Load<File>("file0", "Greenhouse.es3");
        Assert.Equal(1, autosave.currentMessageInfo.ID);
        Assert.Same(s.handler.dialogueList[0], autosave.dialogueList[0]);
    }

    [Fact]
    public void ReadingOnAndBackTypesTheTextAndFollowsTheImageCodes()
    {
        Scene s = Start();
        NewGame();
        Assert.True(s.dialogue.TextOn.writing);
        Assert.Matches("\nIt is raining.*\\.\\.\\.\n", Shown);
        // Pressing E while the text types finishes it but stays on node 1. A second E moves on.
        Do("press E", "wait 0.5");
        Assert.False(s.dialogue.TextOn.writing);
        Assert.Equal(1, s.handler.currentMessageInfo.ID);
        Assert.Contains("\nIt is raining again. The glass roof of the conservatory hums above you.\n", Shown);
        bool blinked = false;
        // The blinker flashes, so it is sampled over five waits of 0.4 seconds rather than once.
        for (int i = 0; i < 5; i++) { Do("wait 0.4"); blinked |= Shown.Contains("[blinker]"); }
        Assert.True(blinked);

        Do("press E");
        // Node 2 brings image img005, effect eff002 with its tint and the RainOutside sound. Node
        // 4 clears the effects.
        Assert.Contains("[img005]\n[eff002]\n", Shown);
        Assert.Contains("♪ RainOutside", Shown);
        Assert.Equal(new Color32(180, 173, 149, 90), (Color32)s.ui.Effects1.GetComponent<UnityEngine.UI.Image>().color);
        ReadOn();
        Assert.Contains("[img003]\n[eff001]\n[eff000]\n", Shown);
        Assert.Contains("♪ RainInside2x", Shown);
        ReadOn();
        Assert.Contains("[img002]\nT...", Shown);
        Assert.DoesNotContain("[eff", Shown);
        Assert.Contains("♪ RainInside", Shown);
        // Going back to node 3 shows its image, effects and sound again, so these follow the node
        // reached, not just forward reading.
        Do("press Q");
        Assert.Equal(3, s.handler.currentMessageInfo.ID);
        Assert.Contains("[img003]\n[eff001]\n[eff000]\n", Shown);
        Assert.Contains("♪ RainInside2x", Shown);
    }

    [Fact]
    public void ChoicesAreTakenByButtonOrKeyAndGreyedByTheFlags()
    {
        Scene s = Start();
        NewGame();
        ReadTo(26);
        Assert.Equal(new[] { "Search the shelves", "Cut the vines with the knife", "Wait for your head to clear", "Look for another page" }, Choices);
        // Options are laid out at (±180, ±22), and the last two are greyed.
        Assert.Contains("[choice]\nSearch the shelves\n[choice] @ (180, 22)\nCut the vines with the knife\n[choice-greyed] @ (-180, -22)\nWait for your head to clear\n[choice-greyed] @ (180, -22)\nLook for another page", Shown);
        Do("click Search the shelves");
        Assert.Equal(12, s.handler.currentMessageInfo.ID);
        Assert.Empty(Choices);
        Do("press Q");
        Assert.Equal(4, Choices.Length);
        // Alpha3 picks a greyed option and leaves the node at 26. Alpha2 takes the knife option
        // and ends at 35.
        Do("press Alpha3");
        Assert.Equal(26, s.handler.currentMessageInfo.ID);
        Do("press Alpha2");
        Assert.Contains("[img012]\n", Shown);
        Assert.Equal(35, s.handler.currentMessageInfo.ID);
    }

    [Fact]
    public void StoryCommandsActOnTheFlagsAndScreens()
    {
        Scene s = Start();
        NewGame();
        // The texts of nodes 2 and 3 are replaced and then shown exactly as written when those
        // nodes are read.
        s.handler.dialogue.Messages.Find(m => m.ID == 2).MessageText = "Take a break";
        s.handler.dialogue.Messages.Find(m => m.ID == 3).MessageText = "Rain, again.";
        ReadOn();
        Do("press E", "wait 0.5");
        Assert.Contains("\nTake a break\n", Shown);
        ReadOn();
        Do("press E", "wait 0.5");
        Assert.Contains("\nRain, again.\n", Shown);
        ReadTo(6);
        Assert.True(s.variables.itemVabiables[0]);
        ReadTo(10);
        Assert.True(s.variables.documentVabiables[0] && s.variables.conditionVabiables[0]);
        // Going back from 10 to 8 clears the condition flag again.
        Do("press Q");
        Assert.Equal(8, s.handler.currentMessageInfo.ID);
        Assert.False(s.variables.conditionVabiables[0]);
        ReadOn(3);
        Do("press Alpha2");
        // Node 34 is passed through and still recorded in the history, and the knife flag is set.
        Assert.Equal(new[] { 10, 11, 26, 34 }, s.handler.PrevIDs.Skip(s.handler.PrevIDs.Count - 4));
        Assert.True(s.variables.itemVabiables[1]);
        ReadTo(37);
        Assert.True(s.variables.documentVabiables[1]);
        Assert.Contains("Today's pass: 1169.", Shown);
        Do("click Back");
        ReadOn();
        // Closing the note and reading on once passes through 30, 31, 43 and 44 to reach 45.
        Assert.Equal(new[] { 37, 30, 31, 43, 44 }, s.handler.PrevIDs.Skip(s.handler.PrevIDs.Count - 5));
        Assert.Equal(45, s.handler.currentMessageInfo.ID);
        ReadOn(2);
        // Two more steps reach 40 or 41, and either is accepted.
        Assert.Contains(s.handler.currentMessageInfo.ID, new[] { 40, 41 });
        ReadOn();
        Assert.Equal("Tunnel", s.handler.currentConversation.Name);
        // Entering Tunnel appends it to PreviousConversations after Chapter1, and the node becomes
        // 159.
        Assert.Equal(new[] { "Chapter1", "Tunnel" }, s.dialogue.PreviousConversations);
        Assert.Equal(159, s.handler.currentMessageInfo.ID);

        ReadTo(48);
        Do("press Alpha2");
        ReadTo(176);
        Do("wait 3");
        // The Game Over screen shows three seconds after node 176. Clicking Main Menu and waiting
        // two seconds returns to the main menu.
        Assert.Contains("[red]\nGame Over\n[leaves]\nMain Menu\nQuit", Shown);
        Do("click Main Menu", "wait 2");
        Assert.Contains("New Game", Shown);
        Assert.DoesNotContain("Game Over", Shown);
    }

    [Fact]
    public void ChapterOneBShowsItsScreenAndTheEndShowsTheEndingScreen()
    {
        Scene s = Start();
        ToChapter1B();
        Do("wait 2");
        Assert.Contains("[black]\nChapter 1B\n[leaves]", Shown);
        Do("wait 4");
        // Chapter 1B restarts the story in dialogue index 1 at node 1, with PrevIDs emptied.
        Assert.Equal(1, s.handler.currentDialogueIndex);
        Assert.Equal(1, s.handler.currentMessageInfo.ID);
        Assert.Equal(new[] { "Chapter1B" }, s.dialogue.PreviousConversations);
        Assert.Empty(s.handler.PrevIDs);
        ReadTo(9);
        Do("press Alpha2");
        ReadTo(328);
        Do("wait 3");
        // Node 328 leads to The End screen after three seconds.
        Assert.Contains("[blue]\nThe End\n", Shown);
        Do("click Main Menu", "wait 2");
        Assert.Contains("New Game", Shown);
        Assert.DoesNotContain("The End", Shown);
    }

    [Fact]
    public void ANewGameAfterAnotherStartsWithTheStartingItemAlone()
    {
        Scene s = Start();
        NewGame();
        ReadTo(10);
        Do("click Menu", "click Return to main menu", "click Yes");
        NewGame();
        foreach (List<bool> flags in new[] { s.variables.itemVabiables, s.variables.conditionVabiables, s.variables.documentVabiables })
        {
            // Each flag list holds 100 entries. After the second new game only item 2 is set,
            // though the first game had set item 0, a document and a condition.
            Assert.Equal(100, flags.Count);
            Assert.Equal(flags == s.variables.itemVabiables ? 1 : 0, flags.Count(f => f));
        }
        Assert.True(s.variables.itemVabiables[2]);
    }
}
