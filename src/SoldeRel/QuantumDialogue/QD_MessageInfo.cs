using System;

namespace SoldeRel.QuantumDialogue
{
    /// <summary>
    /// The default value has ID 0 and the type None, which is neither a message nor a choice.
    /// </summary>
    [Serializable]
    public struct QD_MessageInfo
    {
        public int ID;
        public int NextID;
        public QD_NodeType Type;

        public QD_MessageInfo(int id, int nextId, QD_NodeType type) { ID = id; NextID = nextId; Type = type; }
    }

    public enum QD_NodeType { None, Message, Choice }

    public enum QD_KnobType { Input, Output }
}
