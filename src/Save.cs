using SoldeRel.QuantumDialogue;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

/// <summary>
/// Saves game from player and scene.
/// </summary>
public class Save : MonoBehaviour
{
    public VariableHandler variableHandler;
    public QD_DialogueHandler dialogueHandler;
    public DialogueController dialogueController;
    public UI_Controller uI_Controller;
    public AudioMixer masterAudioMixer;

    [SerializeField]
    public List<File> files = new List<File>();

    /// <summary>
    /// Convert save data from 0.1 to 0.11.
    /// </summary>
    public void ConvertData0Point1To0Point11()
    {
        Debug.Log("Adding 40 more files..");
        #region ConvertData
        // Appends the slots up to 49 that were not loaded, so the list ends at slot 49.
        for (int i = files.Count; i < 40+10; i++)
        {
            files.Add(new File());
        }
        //always adding all variables instead of only changed working probably not serialized. not changing variables thus.
        #region VariableHandler
        for (int i = 10; i < 50; i++)
        {
            // Each new slot needs these handler references because SaveFile copies from them.
            files[i].variableHandler = variableHandler;
        }
        #endregion
        #region DialogueHandler
        for (int i = 10; i < 50; i++)
        {
            files[i].dialogueHandler = dialogueHandler;
        }
        #endregion
        #region DialogueController
        for (int i = 10; i < 50; i++)
        {
            files[i].dialogueController = dialogueController;
        }
        #endregion
        #region UI
        for (int i = 10; i < 50; i++)
        {
            files[i].uI_Controller = uI_Controller;
        }
        #endregion
        //always adding all variables instead of only changed working.
        for (int i = 10; i < files.Count; i++)
        {
            ES3.Save("file" + i, files[i], "Greenhouse.es3");
        }
        Debug.Log("Done");
        #endregion
        #region mostRecentImage
        Debug.Log("Creating list of images seen from all old files");
        // Merges art seen across every slot into one shared list, skipping duplicates and slots
        // whose message ID is still 0.
        List<string> imagesSeen0Point1And0Point2And0Point3 = new List<string>();
        for (int i = 0; i < files.Count; i++)
        {
            // Slots with message ID 0 are taken to be unused and are skipped.
            if (files[i].currentMessageInfo.ID != 0 && files[i].imagesSeen.Count > 0)
            {
                for (int j = 0; j < files[i].imagesSeen.Count; j++)
                {
                    if (imagesSeen0Point1And0Point2And0Point3.Contains(files[i].imagesSeen[j]) == false)
                    {
                        imagesSeen0Point1And0Point2And0Point3.Add(files[i].imagesSeen[j]);
                    }
                }
            }
        }
        // Overwrites any stored shared list with this merged one.
        ES3.Save("imagesSeen", imagesSeen0Point1And0Point2And0Point3, "Greenhouse.es3");
        Debug.Log("Done");
        Debug.Log("Updating file icons");
        for (int i = 0; i < files.Count; i++)
        {
            if (files[i].currentMessageInfo.ID != 0)
            {
                if (files[i].currentDialogueIndex == 0)
                {
                    // Sets a slot icon from its dialogue index: index 0 gets "027", any other
                    // index gets "040".
                    files[i].mostRecentImage = "027";
                }
                else
                {
                    files[i].mostRecentImage = "040";
                }
            }
        }
        //save all files again with the new variables.
        for (int i = 0; i < 10; i++)
        {
            ES3.Save("file" + i, files[i], "Greenhouse.es3");
        }
        #endregion
        Debug.Log("Done");
    }

    /// <summary>
    /// Creates a file list to store ES3.Files(which needs to be used as a settings up)
    /// </summary>
    public void CreateFileList()
    {
        //create a file list
        if (files.Count == 0)
        {
            Debug.Log("Createing file list..");
            //add 50 new files to a list of files.
            for (int i = 0; i < 50; i++)
            {
                files.Add(new File());
            }
            //fill the list of files with all files that will be in the game
            #region ConvertData
            //always adding all variables instead of only changed working probably not serialized. not changing variables thus.
            #region VariableHandler
            for (int i = 0; i < 50; i++)
            {
                files[i].variableHandler = variableHandler;
            }
            #endregion
            #region DialogueHandler
            for (int i = 0; i < 50; i++)
            {
                files[i].dialogueHandler = dialogueHandler;
            }
            #endregion
            #region DialogueController
            for (int i = 0; i < 50; i++)
            {
                files[i].dialogueController = dialogueController;
            }
            #endregion
            #region UI
            for (int i = 0; i < 50; i++)
            {
                files[i].uI_Controller = uI_Controller;
            }
            #endregion
            //save all files and add it to my files list
            for (int i = 0; i < files.Count; i++)
            {
                ES3.Save("file" + i, files[i], "Greenhouse.es3");
            }
            // Writes the default volume and art-seen entries so that LoadVolume and LoadImagesSeen
            // find their keys.
            ES3.Save("savedVolume", uI_Controller.GetMasterLevel(), "Greenhouse.es3");
            ES3.Save("imagesSeen", dialogueController.imagesSeen, "Greenhouse.es3");
            #endregion
            Debug.Log("Done");
        }
    }

    /// <summary>
    /// Save any new arts seen.
    /// </summary>
    public void SaveImagesSeen()
    {
        // Throws KeyNotFoundException if "imagesSeen" was never written, which aborts SaveGame
        // before any slot is saved.
        List<string> imagesSeenFromFile = ES3.Load<List<string>>("imagesSeen", "Greenhouse.es3");
        List<string> combinedList = new List<string>();
        combinedList.AddRange(imagesSeenFromFile);
        for (int i = 0; i < dialogueController.imagesSeen.Count; i++)
        {
            if (imagesSeenFromFile.Contains(dialogueController.imagesSeen[i]) == false)
            {
                combinedList.Add(dialogueController.imagesSeen[i]);
            }
        }
        ES3.Save("imagesSeen", combinedList, "Greenhouse.es3");
    }

    /// <summary>
    /// Save master volume change.
    /// </summary>
    public void SaveVolumeChange()
    {
        ES3.Save("savedVolume", uI_Controller.GetMasterLevel(), "Greenhouse.es3");
    }

    /// <summary>
    /// Save the game
    /// </summary>
    /// <param name="whichfile">The file to save to.</param>
    public void SaveGame(int whichfile)
    {
        // Stamped into the UI controller first so that SaveFile copies the new time into the slot.
        uI_Controller.fileTimeHours = System.DateTime.Now.Hour;
        uI_Controller.fileTimeMinutes = System.DateTime.Now.Minute;
        uI_Controller.fileTimeSeconds = System.DateTime.Now.Second;
        SaveImagesSeen();
        // Slot 0 is the autosave and does not change fileLoaded; the other slots set it to the
        // slot saved.
        if (whichfile == 0)
        {
            Debug.Log("Saving to autosave...");
            try
            {
                files[0].SaveFile();
            }
            catch (System.ArgumentOutOfRangeException)
            {
                Debug.LogError("Tried to save to a slot that doesn't exist. --> " + 0);
            }
            ES3.Save("file" + 0, files[0], "Greenhouse.es3");
            Debug.Log("Done.");
        }
        else
        {
            Debug.Log("Saving to file " + whichfile + "...");
            try
            {
                files[whichfile].SaveFile();
                variableHandler.fileLoaded = whichfile;
            }
            catch (System.ArgumentOutOfRangeException)
            {
                Debug.LogError("Tried to save to a slot that doesn't exist. --> " + whichfile);
            }
            // A bad index is logged in the catch but then throws again here, since
            // files[whichfile] is read outside the try.
            ES3.Save("file" + whichfile, files[whichfile], "Greenhouse.es3");
            Debug.Log("Done.");
        }

        uI_Controller.RefreshLoadList();
        uI_Controller.RefreshSaveList();
    }

    /// <summary>
    /// Clears all save data. Reset everything.
    /// </summary>
    public void ClearAllSaveData()
    {
        // Deletes every slot, the volume and the shared art list together, since all share one
        // file.
        ES3.DeleteFile("Greenhouse.es3");
    }
}
