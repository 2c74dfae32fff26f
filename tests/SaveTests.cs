/*
 * Saves, loads and deletes slots through the in-game save menu and the main menu's load list, then
 * reads the slots back from Greenhouse.es3 with Slot. Slot 0 is the autosave, written on a timer
 * kept in DialogueController's private timeAtLastAutoSave, which a test sets back by reflection to
 * make it due. Refusals and confirmations appear as message boxes answered with Yes. A restart on
 * the same folder checks that loading a slot restores the dialogue asset it was saved in.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Jobs 8 to 12: save, load, delete, clear all, the in-game menu.
/// </summary>
public class SaveTests
{
    /// <summary>
    /// Reads slot n under the key "file" plus n. An unused slot reads back with node ID 0.
    /// </summary>
    static File Slot(int slot) => ES3.Load<File>("file" + slot, "Greenhouse.es3");

    [Fact]
    public void SavingToASlotListsItsTimeAndImageAndTheAutosaveRunsEveryThirtySeconds()
    {
        Scene s = Start();
        NewGame();
        ReadOn();
        // Slot 3 records node 2 and becomes fileLoaded. Its list entry shows the node's image, the
        // slot name and a time as three colon-separated numbers.
        Do("click Menu", "click Save", "click Save 3", "click Save");
        Assert.Equal(2, Slot(3).currentMessageInfo.ID);
        Assert.Equal(3, s.variables.fileLoaded);
        Assert.Matches("\\[img005\\]\nSave 3\n\\d+ : \\d+ : \\d+\n", Shown);

        Do("click Back");
        // Reading on to node 3 leaves the autosave at 1, since 30 seconds have not passed. After
        // the timer is set back 31 seconds, reading on to 4 autosaves 4, and reading on to 5 does
        // not, because the timer restarted.
        ReadOn();
        Assert.Equal(1, Slot(0).currentMessageInfo.ID);
        typeof(DialogueController).GetField("timeAtLastAutoSave", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(s.dialogue, System.DateTime.Now.AddSeconds(-31));
        ReadOn();
        Assert.Equal(4, Slot(0).currentMessageInfo.ID);
        ReadOn();
        Assert.Equal(4, Slot(0).currentMessageInfo.ID);
    }

    [Fact]
    public void SavingIsRefusedWithoutASlotDuringAnAttemptAndAfterAFailedOne()
    {
        Scene s = Start();
        NewGame();
        // Saving with no slot picked is refused with a message box.
        Do("click Menu", "click Save", "click Save");
        Assert.Contains("No file selected.", Shown);
        Do("click Yes", "click Back");
        // At 161 an attempt is running, so Save is refused before the save menu opens. After
        // closing and waiting 8 seconds the attempt has failed, saving is still refused, and slot
        // 1 stays at 0.
        ReadPastTheNoteTo(161);
        Do("click Menu", "click Save");
        Assert.Contains("You can't save while in an escape attempt.", Shown);
        Assert.False(s.ui.saveMenuBase.activeSelf);
        Do("click Yes", "click Close", "wait 8");
        Do("click Menu", "click Save", "click Save 1", "click Save");
        Assert.Contains("You can't save after a failed escape attempt.", Shown);
        Assert.Equal(0, Slot(1).currentMessageInfo.ID);
    }

    [Fact]
    public void ASlotLoadsFromTheLoadListOrTheSaveMenuAndAnEmptyOneStartsANewGame()
    {
        Scene s = Start();
        NewGame();
        ReadTo(10);
        Do("click Menu", "click Save", "click Save 2", "click Save", "click Back");
        ReadOn(2);
        // Loading slot 2 after two further nodes restores node 10 with its image, the three flags,
        // the path 1 to 9 and the Chapter1 conversation.
        Do("click Menu", "click Return to main menu", "click Yes", "click Load", "click Save 2", "click Load");
        Assert.Equal(10, s.handler.currentMessageInfo.ID);
        Assert.Contains("[img008]\nT", Shown);
        Assert.True(s.variables.itemVabiables[0] && s.variables.documentVabiables[0] && s.variables.conditionVabiables[0]);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, s.handler.PrevIDs);
        Assert.Equal("Chapter1", s.handler.currentConversation.Name);

        ReadOn(2);
        // Loading from the in-game save menu asks for confirmation first, then returns to 10 and
        // closes the save menu.
        Do("click Menu", "click Save", "click Save 2", "click Load");
        Assert.Contains("Unsaved data will be lost, continue?", Shown);
        Do("click Yes");
        Assert.Equal(10, s.handler.currentMessageInfo.ID);
        Assert.False(s.ui.saveMenuBase.activeSelf);

        // Loading empty slot 7 from the load list starts a new game at the age notice.
        Do("click Menu", "click Return to main menu", "click Yes", "click Load", "click Save 7", "click Load", "wait 3");
        Assert.Contains("This game is meant for players aged 18 and over.", Shown);
    }

    [Fact]
    public void AnEmptySlotLoadedInGameStartsANewGameThatIgnoresEOnItsOpeningScreens()
    {
        Scene s = Start();
        NewGame();
        ReadOn();
        // Pressing E on the notice does nothing. Both OK clicks and the waits are still needed to
        // reach node 1.
        Do("click Menu", "click Save", "click Save 7", "click Load", "click Yes", "wait 3", "press E");
        Assert.Contains("This game is meant for players aged 18 and over.", Shown);
        Do("click OK", "wait 3.5", "click OK", "wait 7");
        Assert.Equal(1, s.handler.currentMessageInfo.ID);
        Assert.Contains("[img001]\nIt is", Shown);
    }

    [Fact]
    public void ALoadedSlotKeepsItsDialogueSoTheNextSaveRecordsIt()
    {
        Scene s = Start();
        ToChapter1B();
        // After the chapter screen the game is in Chapter1B, and node 9 there offers a choice.
        Do("wait 6");
        ReadTo(9);
        Do("click Menu", "click Save", "click Save 1", "click Save");

        s = Start(Application.persistentDataPath);
        Do("click Load", "click Save 1", "click Load");
        // After a restart, loading slot 1 restores dialogue index 1. Saving that to slot 2 records
        // the index, and loading it makes handler.dialogue the second list entry.
        Assert.Equal(1, s.handler.currentDialogueIndex);
        Assert.Contains("[img025]\n[choice]\nWade in", Shown);
        Do("click Menu", "click Save", "click Save 2", "click Save");
        Assert.Equal(1, Slot(2).currentDialogueIndex);
        Do("click Load", "click Yes");
        Assert.Same(s.handler.dialogueList[1], s.handler.dialogue);
        Assert.Equal(new[] { "Wade in", "Wait for the water to fall" }, Choices);
    }

    [Fact]
    public void ASavedSlotIsDeletedFromEitherListAndAnEmptyOneIsNotOffered()
    {
        Scene s = Start();
        NewGame();
        Do("click Menu", "click Save", "click Save 1", "click Save", "click Save 2", "click Save");
        // Save 5 is empty, so Delete opens no message box.
        Do("click Save 5", "click Delete");
        Assert.False(s.ui.msgBoxBase.activeSelf);
        Do("click Save 1", "click Delete");
        Assert.Contains("Delete file?", Shown);
        Do("click Yes");
        // A deleted slot reads back as ID 0 and lists its time as zeros.
        Assert.Equal(0, Slot(1).currentMessageInfo.ID);
        Assert.Contains("Save 1\n00 : 00 : 00", Shown);

        Do("click Back", "click Menu", "click Return to main menu", "click Yes", "click Load", "click Save 2", "click Delete", "click Yes");
        Assert.Equal(0, Slot(2).currentMessageInfo.ID);
        Assert.Contains("Save 2\n00 : 00 : 00", Shown);
        // Deleting slots 1 and 2 leaves the autosave at node 1.
        Assert.Equal(1, Slot(0).currentMessageInfo.ID);
    }

    [Fact]
    public void ClearingAllSaveDataDeletesTheFileAndQuits()
    {
        Start();
        Do("click Clear Save Data");
        Assert.Contains("Clearing save data will delete all save files and exit the game, continue?", Shown);
        Do("click Yes");
        // Clearing removes the save file and quits. The next start writes the slots again, up to
        // file49.
        Assert.False(System.IO.File.Exists(SaveFile));
        Assert.True(Application.quitRequested);
        Start(Application.persistentDataPath);
        Assert.Equal(0, Slot(49).currentMessageInfo.ID);
    }

    [Fact]
    public void TheInGameMenuOpensClosesAndReturnsToTheMainMenu()
    {
        Scene s = Start();
        NewGame();
        Do("click Menu");
        Assert.Contains("Return to main menu", Shown);
        Do("click Close");
        Assert.DoesNotContain("Return to main menu", Shown);
        // Return to main menu asks for confirmation first. After Yes, the story image and text are
        // gone.
        Do("click Menu", "click Return to main menu");
        Assert.Contains("Return to main menu? Unsaved data will be lost.", Shown);
        Do("click Yes");
        Assert.DoesNotContain("[img", Shown);
        Assert.DoesNotContain("It is raining", Shown);
        Assert.Contains("New Game", Shown);
    }
}
