/*
 * When this trigger touches a collider tagged "EA2Vine", tells the camera's UI controller that the
 * maze arrow was caught.
 */
using UnityEngine;

public class EscapeAtt2Arrow : MonoBehaviour
{
    public GameObject gamecamera;
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "EA2Vine")
        {
            gamecamera.GetComponent<UI_Controller>().MazeCaughtByVine();
        }
    }
}
