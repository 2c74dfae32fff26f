/*
 * Takes 1 divided by the unscaled frame time every 0.1 s (0.016 s gives about 62) and draws it
 * rounded as a GUI label.
 */
using System.Collections;
using UnityEngine;

public class Fps : MonoBehaviour
{
    float count;

    IEnumerator Start()
    {
        GUI.depth = 2;

        while (true)
        {
            count = 1f / Time.unscaledDeltaTime;
            yield return new WaitForSeconds(0.1f);
        }
    }

    void OnGUI()
    {
        GUI.Label(new Rect(5, 40, 100, 25), "FPS: " + Mathf.Round(count));
    }
}
