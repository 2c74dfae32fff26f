/*
 * Reveals a TextMeshPro label one character at a time. ReadText caches the component and its text,
 * tints the whole label with the hidden colour, and starts WriteText. WriteText recolours each
 * character's four vertices in the visible colour, then waits 0.03 s, 0.3 s after . ! or ?, or
 * 0.15 s after a comma, with no longer pause on the last character. Setting writing to false from
 * outside ends the reveal on its next step and shows the whole label. The UI controller's dialogue
 * blinker is stopped at the start and restarted at the end.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TextOn : MonoBehaviour
{
    Color32 HiddenColor = new Color32(157, 161, 214, 255);
    Color32 unhiddenColor = new Color32(34, 49, 53, 255);

    float delay = 0;
    public string fullText;

    private TextMeshProUGUI myTMPUGUI;
    public bool writing = false;

    public UI_Controller ui_Controller;

    public void ReadText()
    {
        myTMPUGUI = gameObject.GetComponent<TextMeshProUGUI>();
        fullText = myTMPUGUI.text;
        myTMPUGUI.color = HiddenColor;
        StartCoroutine(WriteText());
    }

    IEnumerator WriteText()
    {
        writing = true;
        ui_Controller.StopDialogueBlinker();
        // Rebuilds the text now so that textInfo's character count and vertex arrays match the
        // current text before the loop reads them.
        myTMPUGUI.ForceMeshUpdate();

        for (int i = 0; i < myTMPUGUI.textInfo.characterCount; i++)
        {
            delay = 0.03f;
            var index = i;
            var materialIndex = myTMPUGUI.textInfo.characterInfo[index].materialReferenceIndex;
            var vertIndex = myTMPUGUI.textInfo.characterInfo[index].vertexIndex;

            var newVertexColors = myTMPUGUI.textInfo.meshInfo[materialIndex].colors32;
            newVertexColors[vertIndex] = unhiddenColor;
            newVertexColors[vertIndex + 1] = unhiddenColor;
            newVertexColors[vertIndex + 2] = unhiddenColor;
            newVertexColors[vertIndex + 3] = unhiddenColor;

            myTMPUGUI.UpdateGeometry(myTMPUGUI.mesh, 0);

            if (i != myTMPUGUI.textInfo.characterCount - 1)
            {
                if (fullText[i].Equals('.') || fullText[i].Equals('!') || fullText[i].Equals('?'))
                {
                    delay = 0.3f;
                }
                else if (fullText[i].Equals(',') && i != myTMPUGUI.textInfo.characterCount - 1)
                {
                    delay = 0.15f;
                }
            }
            myTMPUGUI.UpdateVertexData(TMP_VertexDataUpdateFlags.All);
            if (writing == true)
            {
                // The realtime wait keeps the reveal moving even when the time scale is zero.
                yield return new WaitForSecondsRealtime(delay);
            }
            else
            {
                myTMPUGUI.color = unhiddenColor; //end color
                break;
            }
        }
        writing = false;
        StartCoroutine(ui_Controller.StartDialogueBlinker());
    }
}
