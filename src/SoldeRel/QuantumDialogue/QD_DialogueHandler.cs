using System.Collections.Generic;
using UnityEngine;

namespace SoldeRel.QuantumDialogue
{
    /// <summary>
    /// Walks a dialogue: the current node, the conversation it belongs to and the IDs passed on the way.
    /// </summary>
    public class QD_DialogueHandler : MonoBehaviour
    {
        public QD_Dialogue dialogue;
        public List<QD_Dialogue> dialogueList = new List<QD_Dialogue>();
        public int currentDialogueIndex;
        public int currentConversationIndex = -1;
        public QD_Conversation currentConversation = new QD_Conversation(0);
        public QD_MessageInfo currentMessageInfo;
        public List<int> PrevIDs = new List<int>();

        /// <summary>
        /// First dialogue, no conversation, empty history. New lists, since a save slot may hold the old ones.
        /// </summary>
        public void StartNewGame()
        {
            currentDialogueIndex = 0;
            dialogue = dialogueList[0];
            currentConversationIndex = -1;
            currentConversation = new QD_Conversation(0);
            currentMessageInfo = new QD_MessageInfo();
            PrevIDs = new List<int>();
        }

        /// <summary>
        /// Selects the conversation by name; fromStart moves to its first message, else the current message stays.
        /// </summary>
        public void SetConversation(string name, bool fromStart)
        {
            currentConversationIndex = dialogue.Conversations.FindIndex(c => c.Name == name);
            currentConversation = dialogue.Conversations[currentConversationIndex];
            if (fromStart) { currentMessageInfo = GetMessageInfo(currentConversation.FirstMessage); }
        }

        public void ResumeConversation(string name)
        {
            SetConversation(name, false);
        }

        public QD_Message GetMessage()
        {
            return dialogue.Messages.Find(m => m.ID == currentMessageInfo.ID);
        }

        public QD_Choice GetChoice()
        {
            return dialogue.Choices.Find(c => c.ID == currentMessageInfo.ID);
        }

        /// <summary>
        /// The first output of a node, -1 where there is none.
        /// </summary>
        public int GetNextID(int id)
        {
            if (dialogue.Connections.ContainsKey(id) && dialogue.Connections.Get(id).Count > 0) { return dialogue.Connections.Get(id)[0]; }
            return -1;
        }

        /// <summary>
        /// Records the current ID and follows output `choice` (0 for -1). Past the last node the ID is -1.
        /// </summary>
        public void NextMessage(int choice)
        {
            PrevIDs.Add(currentMessageInfo.ID);
            int output = choice == -1 ? 0 : choice;
            List<int> outputs = dialogue.Connections.ContainsKey(currentMessageInfo.ID) ? dialogue.Connections.Get(currentMessageInfo.ID) : new List<int>();
            currentMessageInfo = GetMessageInfo(output < outputs.Count ? outputs[output] : -1);
        }

        public void PreviousMessage()
        {
            int id = PrevIDs[PrevIDs.Count - 1];
            PrevIDs.RemoveAt(PrevIDs.Count - 1);
            currentMessageInfo = GetMessageInfo(id);
        }

        private QD_MessageInfo GetMessageInfo(int id)
        {
            QD_NodeType type = QD_NodeType.None;
            if (dialogue.Messages.Exists(m => m.ID == id)) { type = QD_NodeType.Message; }
            else if (dialogue.Choices.Exists(c => c.ID == id)) { type = QD_NodeType.Choice; }
            return new QD_MessageInfo(id, GetNextID(id), type);
        }
    }
}
