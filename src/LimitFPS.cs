/*
 * When the object starts, caps the application's target frame rate at 60.
 */
using UnityEngine;

public class LimitFPS : MonoBehaviour
{
    private void Start()
    {
        Application.targetFrameRate = 60;
    }
}
