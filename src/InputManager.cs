/*
 * Reads player input every frame for whichever of three modes is showing: a three-ring minigame,
 * the maze arrow, or dialogue navigation. The rings take priority whenever the first ring is
 * active, then the maze when the UI controller's EscapeAttBase2 is active; otherwise keys step
 * dialogue or pick choices. Update only records input, and FixedUpdate turns it into rotation and
 * Rigidbody movement at the physics rate. ResetMinigameValues must run before the rings show,
 * since FixedUpdate reads ringBaseSpeeds[0] to [2].
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class InputManager : MonoBehaviour
{
    #region Minigame
    List<float> ringBaseSpeeds = new List<float>();
    public List<Transform> ringTransforms = new List<Transform>();
    /// <summary>
    /// Signed spin input that decays each frame. Holding left adds 3 and then divides by 1.1, so it
    /// settles at 30, where (30 + 3) / 1.1 = 30.
    /// </summary>
    float ringAcceleration = 0;

    public UI_Controller ui_Controller;
    #endregion
    #region Epilogue
    public GameObject playerArrow2;
    public Transform playerArrow2ImageTransform;
    public Rigidbody2D playerArrow2RB;
    Vector2 arrow2Movement;
    #endregion

    public PlayerInput playerInput;
    public DialogueController dialogueController;

    public void ResetMinigameValues()
    {
        ringBaseSpeeds.Clear();
        for (int i = 0; i < 3; i++)
        {
            ringBaseSpeeds.Add(Random.Range(0.8f, 0.9f));
            // Random.Range with int arguments gives a whole-degree start angle from 0 to 359.
            ringTransforms[i].eulerAngles = new Vector3(0, 0, Random.Range(0, 360));
        }
    }

    void Update()
    {
        #region Minigame
        if (ringTransforms[0].gameObject.activeInHierarchy)
        {
            // Left (arrow key, A or stick x below zero) is tested first, so it wins when both
            // directions are held.
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) || playerInput.actions["Move"].ReadValue<Vector2>().x < 0)
            {
                ringAcceleration += 3;
            }
            else if ((Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) && !(Input.GetKey(KeyCode.LeftArrow)) || playerInput.actions["Move"].ReadValue<Vector2>().x > 0)
            {
                ringAcceleration -= 3;
            }
            // Values inside ±0.1 snap to 0 so FixedUpdate can skip rotating. After release from
            // 30, dividing by 1.1 per frame drops below 0.1 in about 60 frames.
            if (ringAcceleration < 0.1f && ringAcceleration > -0.1f)
            {
                ringAcceleration = 0;
            }
            else
            {
                ringAcceleration /= 1.1f;
            }
        }
        #endregion
        #region Epilogue
        else if (ui_Controller.EscapeAttBase2.activeSelf)
        {
            // On Android the Input System's Move action supplies the direction; elsewhere the
            // legacy raw axes are read.
            if (Application.platform == RuntimePlatform.Android)
            {
                arrow2Movement.x = playerInput.actions["Move"].ReadValue<Vector2>().x;
                arrow2Movement.y = playerInput.actions["Move"].ReadValue<Vector2>().y;
            }
            else
            {
                arrow2Movement.x = Input.GetAxisRaw("Horizontal");
                arrow2Movement.y = Input.GetAxisRaw("Vertical");
            }
        }
        #endregion
        #region Dialogue
        else if (Input.GetKeyUp(KeyCode.Q))
        {
            dialogueController.Previous();
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            dialogueController.Next(-1);
        }
        else if (dialogueController.activeChoices.Count > 0)
        {
            // Each number key selects its choice only when that many choices exist and the
            // choice's parent has a Button.
            if (Input.GetKeyUp(KeyCode.Alpha1) && dialogueController.activeChoices[0].transform.parent.GetComponent<Button>() != null)
            {
                dialogueController.Next(0);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha2) && dialogueController.activeChoices.Count > 1 && dialogueController.activeChoices[1].transform.parent.GetComponent<Button>() != null)
            {
                dialogueController.Next(1);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha3) && dialogueController.activeChoices.Count > 2 && dialogueController.activeChoices[2].transform.parent.GetComponent<Button>() != null)
            {
                dialogueController.Next(2);
            }
            else if (Input.GetKeyUp(KeyCode.Alpha4) && dialogueController.activeChoices.Count > 3 && dialogueController.activeChoices[3].transform.parent.GetComponent<Button>() != null)
            {
                dialogueController.Next(3);
            }
        }
        #endregion
    }

    private void FixedUpdate()
    {
        #region Minigame
        if (ringTransforms[0].gameObject.activeInHierarchy)
        {
            if (ringAcceleration != 0)
            {
                // Ring 1 turns twice as fast in the opposite direction and ring 2 at a fifth. With
                // base speeds of 0.85, acceleration 30 and a 0.02 s step, the rings turn 0.51°,
                // -1.02° and 0.102° per step.
                ringTransforms[0].Rotate(new Vector3(0, 0, ringBaseSpeeds[0] * ringAcceleration * Time.fixedDeltaTime));
                ringTransforms[1].Rotate(new Vector3(0, 0, -2 * ringBaseSpeeds[1] * ringAcceleration * Time.fixedDeltaTime));
                ringTransforms[2].Rotate(new Vector3(0, 0, 0.2f * ringBaseSpeeds[2] * ringAcceleration * Time.fixedDeltaTime));
            }
        }
        #endregion
        #region Epilogue
        else
        {
            if (playerArrow2.activeInHierarchy)
            {
                // The arrow stops responding while the UI controller reports it caught in a vine.
                if (ui_Controller.mazeCaughtInVine == false)
                {
                    // Full input moves 40 units per second, so input (1, 0) at a 0.02 s step moves
                    // 0.8 units.
                    playerArrow2RB.MovePosition(playerArrow2RB.position + arrow2Movement * 40f * Time.fixedDeltaTime);
                    if (arrow2Movement != Vector2.zero)
                    {
                        // The target rotation points the image's up axis along the movement. At a
                        // 0.02 s step the 200° limit covers any turn in one step.
                        Quaternion requiredQ = Quaternion.LookRotation(Vector3.forward, arrow2Movement);
                        playerArrow2ImageTransform.rotation = Quaternion.RotateTowards(transform.rotation, requiredQ, 10000f * Time.fixedDeltaTime);
                    }
                }
            }
        }
        #endregion
    }
}
