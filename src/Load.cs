using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Load : MonoBehaviour
{
    public VariableHandler variableHandler;
    public SoldeRel.QuantumDialogue.QD_DialogueHandler dialogueHandler;
    public DialogueController dialogueController;
    public Save save;
    public UI_Controller uI_Controller;

    private void Start()
    {
        // Order matters: slots must exist before the menu UI lists them, and LoadVolume throws if
        // the settings file keys are missing.
        LoadGameFiles();
        uI_Controller.MenuLoadedSoSetUi();
        LoadVolume();
        LoadImagesSeen();
    }

    /// <summary>
    /// Load masterVolume.
    /// </summary>
    public void LoadVolume()
    {
        uI_Controller.savedVolume = ES3.Load<float>("savedVolume", "Greenhouse.es3");
        uI_Controller.masterVolumeSlider.value = uI_Controller.savedVolume;
    }

    /// <summary>
    /// Load image art seen.
    /// </summary>
    public void LoadImagesSeen()
    {
        dialogueController.imagesSeen = ES3.Load<List<string>>("imagesSeen", "Greenhouse.es3");
    }

    /// <summary>
    /// Load the game from all files saved.
    /// </summary>
    public void LoadGameFiles()
    {
        try
        {
            #region Normal
            save.files.Clear();
            // Loads slots 0–9 first; slots 10–49 are added by CheckForOutdatedVersion or created
            // by conversion.
            for (int i = 0; i < 10; i++)
            {
                save.files.Add(ES3.Load<File>("file" + i, "Greenhouse.es3"));
            }
            #endregion
            CheckForOutdatedVersion();
            //load images seen data
            LoadImagesSeen();
            Debug.Log("Loaded.");
        }
        catch (System.Exception error)
        {
            // Any exception, not only a missing file or key, falls through to CreateFileList,
            // which does nothing if some slots were already added.
            if (error is System.IO.FileNotFoundException || error is System.Collections.Generic.KeyNotFoundException)
            {
                Debug.LogWarning("No file found.");
                //if there are no files to load, create a file list.
            }
            save.CreateFileList();
        }
    }

    /// <summary>
    /// Check for outdated version of my save data.
    /// </summary>
    public void CheckForOutdatedVersion()
    {
        try
        {
            #region 0.1
            // "file11" is only a marker that the 50-slot layout exists; the loaded value is
            // unused.
            File check = ES3.Load<File>("file11", "Greenhouse.es3");
            // A failure partway leaves some of slots 10–49 added, and the conversion then appends
            // the rest.
            for (int i = 10; i < 50; i++)
            {
                save.files.Add(ES3.Load<File>("file" + i, "Greenhouse.es3"));
            }
            #endregion
        }
        catch (System.Exception error)
        {
            if (error is System.IO.FileNotFoundException || error is System.Collections.Generic.KeyNotFoundException)
            {
                Debug.LogWarning("Old file. Upgrading..");
            }

            //convert save data
            save.ConvertData0Point1To0Point11();
        }
    }

    /// <summary>
    /// Loads dialogue and variable data from a selected file and save it into a list of ES3.Files.
    /// </summary>
    /// <param name="whichFile">The slot of the file loaded.</param>
    public void LoadGame(int whichFile)
    {
        LoadGameFiles();
       
        //load the selected file
        try
        {
            // An out-of-range slot, or a currentDialogueIndex past the saved dialogue list, ends
            // loading here before any state is changed.
            dialogueHandler.dialogue = save.files[whichFile].dialogueList[save.files[whichFile].currentDialogueIndex];
            dialogueHandler.currentDialogueIndex = save.files[whichFile].currentDialogueIndex;
        }
        catch (System.ArgumentOutOfRangeException)
        {
            Debug.LogError("No file found in this slot.");
            return;
        }

        variableHandler.itemVabiables = save.files[whichFile].itemVabiables;
        variableHandler.documentVabiables = save.files[whichFile].documentVabiables;
        variableHandler.conditionVabiables = save.files[whichFile].conditionVabiables;
        #region Epilogue
        dialogueHandler.currentConversationIndex = save.files[whichFile].currentConversationIndex;
        dialogueHandler.currentConversation = save.files[whichFile].currentConversation;
        dialogueHandler.currentMessageInfo = save.files[whichFile].currentMessageInfo;
        // Cleared and refilled rather than reassigned, so the handler keeps its own list and later
        // play does not change the saved slot.
        dialogueHandler.PrevIDs.Clear();
        dialogueHandler.PrevIDs.AddRange(save.files[whichFile].PrevIDs);
        // Unlike PrevIDs, this assigns the slot's list itself, so both share one list.
        dialogueHandler.dialogueList = save.files[whichFile].dialogueList;
        #endregion
        #region DialogueController
        dialogueController.PreviousConversations.Clear();
        dialogueController.PreviousConversations.AddRange(save.files[whichFile].PreviousConversations);
        dialogueController.escapeAttemptSuccessful = save.files[whichFile].escapeAttemptSuccessful;
        #endregion
        dialogueController.mostRecentImage = save.files[whichFile].mostRecentImage;
        #region UI
        uI_Controller.fileTimeHours = save.files[whichFile].fileTimeHours;
        uI_Controller.fileTimeMinutes = save.files[whichFile].fileTimeMinutes;
        uI_Controller.fileTimeSeconds = save.files[whichFile].fileTimeSeconds;
        uI_Controller.LoadedNowPlay();
        #endregion
    }
}
