/*
 * Holds a speaker's ID, name and icon as Unity-serializable data; the constructor sets only the
 * ID.
 */
using System;
using UnityEngine;

namespace SoldeRel.QuantumDialogue
{
    [Serializable]
    public class QD_Speaker
    {
        public int ID;
        public string Name;
        public Sprite Icon;

        public QD_Speaker(int id) { ID = id; }

        /// <summary>
        /// Takes the dialogue, the other node's type and ID, and knob IDs and types; the body is
        /// empty, so calling it changes nothing.
        /// </summary>
        public void OnConnect(QD_Dialogue dialogue, QD_NodeType connectionType, int connectionID, int connectionKnobID, int knobID, QD_KnobType knobType) { }
        public void OnDisconnect(QD_Dialogue dialogue, QD_NodeType connectionType, int connectionID) { }
        public void OnDisconnect(QD_Dialogue dialogue, QD_NodeType connectionType, int connectionID, int knobID, QD_KnobType knobType) { }
        public void OnDisconnect(QD_Dialogue dialogue, QD_NodeType connectionType, int connectionID, int connectionKnobID, int knobID, QD_KnobType knobType) { }
    }
}
