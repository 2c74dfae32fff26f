/*
 * Passes this button's stored choice index to the assigned DialogueController when selected.
 */
using UnityEngine;

namespace SoldeRel.QuantumDialogue.Demo
{
    public class myQD_ChoiceButton : MonoBehaviour
    {
        public int number;
        public DialogueController myController;
        public void Select()
        {
            myController.Choose(number);
        }
    }
}
