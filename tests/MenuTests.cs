/*
 * Exercises the menus reached from the main menu and the in-game Menu button by clicking their
 * labels and reading the rendered text. The inventory and document lists grow with what the story
 * grants by node 8 and after the knife option. Preferences and gallery unlocks are checked across
 * a restart on the same save folder, so what they wrote to Greenhouse.es3 is read back by a new
 * scene. The last tests cover the frame-rate cap, the FPS label and quitting.
 */
using System.Reflection;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Jobs 13 to 18: inventory, documents, preferences, gallery, FPS, quit.
/// </summary>
public class MenuTests
{
    [Fact]
    public void TheInventoryShowsTheItemsTakenAndDescribesTheOneClicked()
    {
        Scene s = Start();
        // A new game holds the flashlight alone, so Pocket Knife and the Documents entry are not
        // listed.
        NewGame();
        Do("click Inventory");
        Assert.Contains("Flashlight", Shown);
        Assert.DoesNotContain("Pocket Knife", Shown);
        Assert.DoesNotContain("Documents", Shown);
        Do("click Flashlight");
        Assert.Contains("Flashlight\nOl' reliable.", Shown);
        Do("click Back");
        // By node 8 the knife and a document have been taken. The clicked item's name and
        // description follow the list.
        ReadTo(8);
        Do("click Inventory", "click Pocket Knife");
        Assert.Contains("Documents\nFlashlight\nPocket Knife\nPocket Knife\nYou never know when you'll need one.", Shown);
    }

    [Fact]
    public void DocumentsFoundAreListedAndShowTheirText()
    {
        Scene s = Start();
        NewGame();
        ReadTo(8);
        Do("click Inventory", "click Documents");
        // Documents not yet found are listed as question marks, four entries in all.
        Assert.Contains("Document 1\n?????????\n?????????\n?????????\n", Shown);
        Do("click Document 1");
        Assert.Contains("The vines grew another metre overnight.", Shown);
        Do("click Back");
        ReadTo(26);
        // Option 2 at node 26 leads on to the second document, and by node 37 the documents menu
        // has opened by itself.
        Do("press Alpha2");
        ReadTo(37);
        Assert.True(s.ui.documentsMenuBase.activeSelf);
        Assert.Contains("Document 1\nDocument 2\n?????????\n?????????\nToday's pass: 1169.", Shown);
    }

    [Fact]
    public void PreferencesSetTheVolumeKeptInTheSaveFileAndTheScreen()
    {
        Scene s = Start();
        Do("click Preferences", "set MasterVolume -30");
        Assert.True(s.mixer.GetFloat("MasterVolume", out float volume) && volume == -30);
        Do("set FullScreen true", "set Resolution 4");
        // Full screen with resolution 4 gives a 1280x720 full-screen mode line at the top of the
        // output.
        Assert.StartsWith("-- screen 1280x720 full screen --", Shown);
        Do("click Back");
        // The volume is written to the save file on leaving preferences. A new scene on the same
        // folder restores it to both the mixer and the slider.
        Assert.Equal(-30f, ES3.Load<float>("savedVolume", "Greenhouse.es3"));
        Assert.Contains("New Game", Shown);

        s = Start(Application.persistentDataPath);
        Assert.True(s.mixer.GetFloat("MasterVolume", out volume) && volume == -30);
        Assert.Equal(-30f, s.ui.masterVolumeSlider.value);
    }

    [Fact]
    public void GalleryFoldersUnlockByImagesSeenInAnyRunAndReplayTheirScene()
    {
        Scene s = Start();
        Do("click Gallery");
        // All six folders start locked.
        Assert.Equal(6, System.Text.RegularExpressions.Regex.Matches(Shown, "\\[lock\\]\n\\?\\?\\?").Count);
        Do("click Back");
        NewGame();
        ReadPastTheNoteTo(159);
        Do("click Menu", "click Save", "click Save 1", "click Save");

        s = Start(Application.persistentDataPath);
        Do("click Gallery");
        // Images seen in the earlier run unlock Gas Mask and Tunnel after the restart, though that
        // run only reached node 159.
        Assert.Contains("[folder]\nGas Mask\n[folder]\nTunnel\n[lock]\n???", Shown);
        int autosaved = ES3.Load<File>("file0", "Greenhouse.es3").currentMessageInfo.ID;
        Do("click Tunnel");
        Assert.True(s.ui.inGalleryScene);
        Assert.Contains("[img061]\nT", Shown);
        // Backdating the last autosave by 31 seconds would make the next step autosave in normal
        // play. The comparison with autosaved at the end shows that the replay leaves slot 0
        // unchanged.
        typeof(DialogueController).GetField("timeAtLastAutoSave", BindingFlags.NonPublic | BindingFlags.Instance)
            .SetValue(s.dialogue, System.DateTime.Now.AddSeconds(-31));
        ReadOn();
        // The replay skips the warning and goes straight to 190 without running the attempt.
        Assert.DoesNotContain("[escape-warning]", Shown);
        ReadOn();
        Assert.False(s.dialogue.inEscapeAttempt);
        Assert.Equal(190, s.handler.currentMessageInfo.ID);
        ReadTo(48);
        Do("press Alpha1");
        ReadTo(192);
        ReadOn();
        // The replay stops at 192: reading on neither moves the node nor shows Game Over or the
        // next chapter.
        Assert.Equal(192, s.handler.currentMessageInfo.ID);
        Assert.DoesNotContain("Game Over", Shown);
        Assert.DoesNotContain("Chapter 1B", Shown);
        Assert.Equal(autosaved, ES3.Load<File>("file0", "Greenhouse.es3").currentMessageInfo.ID);

        Do("click Back");
        Assert.Contains("Gas Mask", Shown);
        Assert.DoesNotContain("[img", Shown);
        Do("click Back", "click Gallery");
        Assert.Contains("[folder]\nGas Mask\n[folder]\nTunnel\n[lock]", Shown);
    }

    [Fact]
    public void TheFpsLabelIsDrawnAndTheFrameRateLimited()
    {
        Start();
        Assert.Equal(60, Application.targetFrameRate);
        Do("wait 0.5");
        Assert.EndsWith("\nFPS: 60", Shown);
        // A hold with no duration is not accepted: Run returns text starting with "commands:"
        // instead of the null that Do expects.
        Assert.StartsWith("commands:", Program.Run("hold RightArrow"));
    }

    [Fact]
    public void QuitEndsTheGameFromTheMainMenuAndTheNoticeScreen()
    {
        Start();
        Do("click Quit");
        Assert.True(Application.quitRequested);
        Start();
        Do("click New Game", "wait 3", "click NoticeQuit");
        Assert.True(Application.quitRequested);
    }
}
