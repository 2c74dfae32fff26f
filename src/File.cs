/*
 * Holds one save slot's snapshot: item, document and condition flags, dialogue position and
 * history, images seen and the time of saving. SaveFile fills the fields by reading four live
 * objects the slot points to, and Save then writes the whole object with ES3 under the key "file"
 * plus the slot number. Load reads it back and pushes the fields into the same objects.
 */
using System.Collections.Generic;
using SoldeRel.QuantumDialogue;
using UnityEngine;

public class File
{
    #region Variables

    //variables
    public List<bool> itemVabiables = new List<bool>();
    public List<bool> documentVabiables = new List<bool>();
    public List<bool> conditionVabiables = new List<bool>();

    /// <summary>
    /// These four references are the sources SaveFile reads, so they must be assigned before it is
    /// called, as Save does when it builds the slot list.
    /// </summary>
    public VariableHandler variableHandler;
    #endregion

    #region DialogueHandler
    public QD_Conversation currentConversation = new QD_Conversation(0);
    public List<int> PrevIDs = new List<int>();
    public List<QD_Dialogue> dialogueList = new List<QD_Dialogue>();

    public QD_DialogueHandler dialogueHandler;
    #endregion

    #region DialogueController
    public List<string> PreviousConversations = new List<string>();
    public bool escapeAttemptSuccessful = true;
    public List<string> imagesSeen = new List<string>();
    public string mostRecentImage = "";

    public DialogueController dialogueController;
    #endregion

    #region UI
    /// <summary>
    /// Wall-clock time of the last save: SaveGame writes DateTime.Now into the UI controller first,
    /// and SaveFile copies it here.
    /// </summary>
    public int fileTimeHours;
    public int fileTimeMinutes;
    public int fileTimeSeconds;
    public UI_Controller uI_Controller;
    #endregion

    public int currentConversationIndex;
    public QD_MessageInfo currentMessageInfo;
    /// <summary>
    /// Load uses this index to pick the entry of dialogueList that becomes the active dialogue.
    /// </summary>
    public int currentDialogueIndex;

    /// <summary>
    /// Create an ES3 file of all the needed variables so it can be saved and loaded as a file individually.
    /// </summary>
    public void SaveFile()
    {
        #region VariableHandler
        itemVabiables = variableHandler.itemVabiables;
        documentVabiables = variableHandler.documentVabiables;
        conditionVabiables = variableHandler.conditionVabiables;
        #endregion
        #region DialogueHandler
        currentConversationIndex = dialogueHandler.currentConversationIndex;
        currentConversation = dialogueHandler.currentConversation;
        currentMessageInfo = dialogueHandler.currentMessageInfo;
        PrevIDs = dialogueHandler.PrevIDs;
        // If the handler's dialogueList is empty, this index throws ArgumentOutOfRangeException,
        // which SaveGame catches, leaving the fields below unchanged.
        Debug.Log(dialogueHandler.dialogueList[0]);
        dialogueList = dialogueHandler.dialogueList;
        Debug.Log(dialogueList[0]);
        currentDialogueIndex = dialogueHandler.currentDialogueIndex;
        #endregion
        #region DialogueController
        PreviousConversations = dialogueController.PreviousConversations;
        escapeAttemptSuccessful = dialogueController.escapeAttemptSuccessful;
        imagesSeen = dialogueController.imagesSeen;
        mostRecentImage = dialogueController.mostRecentImage;
        #endregion
        #region UI
        fileTimeHours = uI_Controller.fileTimeHours;
        fileTimeMinutes = uI_Controller.fileTimeMinutes;
        fileTimeSeconds = uI_Controller.fileTimeSeconds;
        #endregion
    }
}
