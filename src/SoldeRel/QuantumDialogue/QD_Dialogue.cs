using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoldeRel.QuantumDialogue
{
    /// <summary>
    /// A dialogue asset: its message and choice nodes, its conversations, and in Connections each
    /// node's ID with the IDs its outputs lead to (one per choice). IDs are unique within one dialogue.
    /// </summary>
    public class QD_Dialogue : ScriptableObject
    {
        public List<QD_Message> Messages = new List<QD_Message>();
        public List<QD_Choice> Choices = new List<QD_Choice>();
        public List<QD_Conversation> Conversations = new List<QD_Conversation>();
        public QD_KnobDictionary Connections = new QD_KnobDictionary();
    }

    [Serializable]
    public class QD_Message
    {
        public int ID;
        public string MessageText;

        public QD_Message(int id) { ID = id; }
    }

    [Serializable]
    public class QD_Choice
    {
        public int ID;
        /// <summary>
        /// The option texts; option i follows output i of the node.
        /// </summary>
        public List<string> Choices = new List<string>();

        public QD_Choice(int id) { ID = id; }
    }

    [Serializable]
    public class QD_Conversation
    {
        public int ID;
        public string Name;
        public int FirstMessage;

        public QD_Conversation(int id) { ID = id; }
    }
}
