/*
 * Runs the game's menus, cinematic screens and two escape minigames from one MonoBehaviour that
 * switches scene objects on and off. Which panel is showing is read back from the objects' active
 * flags. The selected save slot is whichever entry of SelectButtonColorsLoad or
 * SelectButtonColorsSave equals buttonSelectedColor, so most handlers check both before acting,
 * and slot indexes line up with save.files. Saving, loading and dialogue progress are passed to
 * Save, Load, QD_DialogueHandler and DialogueController, while the opening, chapter, end and
 * game-over screens are coroutines that run FadeImage and FadeText and then start the next step.
 * EscapeAttempt1 and EscapeAttempt2 set up a vine race and a generated maze whose loops restart
 * themselves while dialogueController.inEscapeAttempt stays true, and both report their result
 * through FinishedEscapeAttempt.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SoldeRel.QuantumDialogue;
using UnityEngine.Audio;
using System.IO;
using TMPro;
using UnityEngine.SceneManagement;



public class UI_Controller : MonoBehaviour
{

	#region GameStart
	public GameObject loadUISelectButtonParent;
	public GameObject loadUIButtonPrefab;
	public GameObject saveUISelectButtonParent;
	public GameObject saveUIButtonPrefab;

	/// <summary>
	/// One instantiated button per load slot, built by MenuLoadedSoSetUi; the list index is the
	/// slot index into save.files, so index 0 is the autosave slot, and the order must match
	/// SelectButtonColorsLoad entry for entry.
	/// </summary>
	public List<GameObject> loadSelectButtons = new List<GameObject>();
	public List<GameObject> saveSelectButtons = new List<GameObject>();

	public Scrollbar loadScrollbar;
	public Scrollbar saveScrollbar;

	public GameObject DialogueBlinker;
	private bool dialogueBlinkerOn;
	#endregion


	#region Minigame
	#region Constants
	public Transform vinesBaseTransform;

	public GameObject animateVine1;
	public GameObject animateVine2;
	public GameObject animateVine3;
	public GameObject animateVine4;

	public GameObject minigameArrowPlayer;
	public GameObject minigameArrowPlayer2;

	/// <summary>
	/// The selected colour doubles as the selection marker: the entry of SelectButtonColorsLoad or
	/// SelectButtonColorsSave that equals it is the chosen slot, found with IndexOf. It has to stay
	/// different from buttonUnSelectedColor, or a selected slot could no longer be told apart from
	/// the rest.
	/// </summary>
	public Color32 buttonSelectedColor = new Color32(198, 200, 231, 255);
	public Color32 buttonUnSelectedColor = new Color32(157, 161, 214, 255);

	/// <summary>
	/// Tints for vines spawned by EscapeAttempt1. Medium vines are spawned first and close vines
	/// after; SpawnAVine moves each new vine to sibling index 0, so the close vines, spawned last,
	/// are drawn behind the medium ones.
	/// </summary>
	Color32 vineCloseColor = new Color32(142, 181, 118, 255);
	Color32 vineMediumColor = new Color32(102, 135, 81, 255);
	#endregion

	#region Maze_Minigame

	/// <summary>
	/// Number of steps walked back in a row while generating the maze; compared against
	/// longestMazeWalkbacks and reset to 0 when a walk-back is ranked or a new cell is reached
	/// through the other-direction search.
	/// </summary>
	private int mazeWalkbackCounter;

	public GameObject MazeWallImage;
	public Transform MazeEscapeAttemptBaseTransform;
	public RectTransform MazeEscapeAttemptBaseRectTransform;

	public List<GameObject> MazeWalls = new List<GameObject>();
	public List<GameObject> MazeVineExitAndHazards = new List<GameObject>();

	public GameObject MazeCrack;
	public GameObject MazeHeart;

	/// <summary>
	/// Horizontal walls: six boundary rows, index 0 at the bottom edge and 5 at the top, by five
	/// columns; true means a wall is drawn. DestroyMazeWall clears entries as the generator carves
	/// a path, and BuildMaze draws whatever is still true.
	/// </summary>
	private List<bool[]> mazeValuesX = new List<bool[]>();
	/// <summary>
	/// Vertical walls: six boundary columns, index 0 at the left edge and 5 at the right, by five
	/// rows, with the same rule that true means a wall is drawn.
	/// </summary>
	private List<bool[]> mazeValuesY = new List<bool[]>();
	/// <summary>
	/// Cells visited by the generator in the order first reached, as two-digit strings "xy" with x
	/// and y from 1 to 5. A cell is only added while it is absent from the list, so IndexOf finds
	/// its single entry when walking back.
	/// </summary>
	public List<string> mazeLocationsTraversed = new List<string>();
	/// <summary>
	/// Current generator cell as "xy"; "33" is the centre of the 5x5 grid, the starting cell and
	/// the only cell where a blocked pick ends generation.
	/// </summary>
	public string mazeCurrentlocation = "";
	/// <summary>
	/// Top three walk-back lengths, largest first, with the cell where each walk-back began kept at
	/// the same index in longestMazeWalkbacksLocations. Slot 0 becomes the exit and slots 1 and 2
	/// become hazards in PlaceHazardsAndExit; an empty location string marks a slot that was never
	/// filled.
	/// </summary>
	public List<string> longestMazeWalkbacksLocations = new List<string>();
	public List<int> longestMazeWalkbacks = new List<int>();
	/// <summary>
	/// Cell where the current walk-back began; set on the first backward step and cleared back to
	/// "" when that walk-back is ranked.
	/// </summary>
	private string locationWhenStartedWalkingBack = "";

	/// <summary>
	/// Hazard currently tracking the player in MazeEventController, or null; its child 0 is the
	/// idle image and child 1 the reaching part that grows and turns toward the player.
	/// </summary>
	public GameObject mazeInRangeOfHazard;
	/// <summary>
	/// Set by MazeCaughtByVine; switches MazeEventController from watching hazards to pulling the
	/// player into mazeInRangeOfHazard.
	/// </summary>
	public bool mazeCaughtInVine;

	public GameObject MazeMask;

	public GameObject EscapeAttBase2;
	public GameObject MazeVineWall1;
	public GameObject MazeVineWall2;
	public GameObject MazeVineWall3;
	public GameObject MazeVineWall4;

	#endregion
	#endregion


	public List<GameObject> EscapeAttObjects;

	public GameObject speechBase;
	public GameObject storyImageBase;

	public InputManager inputManager;

	public DialogueController dialogueController;

	public GameObject EscapeAttWarning;

	public GameObject Effects1;
	public GameObject Effects2;

	public QD_DialogueHandler handler;

	public List<GameObject> galleryFolders = new List<GameObject>();

	public GameObject mainMenuBase;
	public GameObject loadMenuBase;
	public GameObject saveMenuBase;
	public GameObject preferencesMenuBase;
	public GameObject inventoryMenuBase;
	public List<GameObject> inventoryMenuItems = new List<GameObject>();
	public GameObject documentsMenuBase;
	public GameObject msgBoxBase;
	public GameObject galleryBase;

	public Load load;
	public QD_DialogueHandler dialogueHandler;
	public VariableHandler variableHandler;

	/// <summary>
	/// Play-time counters zeroed by NewGame; the load and save lists display the matching values
	/// stored in each save.files entry.
	/// </summary>
	public int fileTimeHours;
	public int fileTimeMinutes;
	public int fileTimeSeconds;
	public Save save;

	public TextMeshProUGUI msgBoxText;
	public Button nsgBoxConfirmButton;

	public GameObject inGameMenuBase;
	public GameObject inGameMenuButton;
	public TextMeshProUGUI inventoryMenuTitle;
	public TextMeshProUGUI inventoryMenuDesc;
	public Scrollbar inventoryScrollbar;
	public Scrollbar documentsScrollbar1;
	public Scrollbar documentsScrollbar2;
	public List<GameObject> DocumentsMenuButtons = new List<GameObject>();
	public TextMeshProUGUI documentMenuText;
	public AudioManager audioManager;
	public Toggle settingsMenuToggle;
	public Scrollbar preferencesScrollbar;

	/// <summary>
	/// Value copied into masterVolumeSlider by RefreshPreferences each time the preferences panel
	/// opens.
	/// </summary>
	public float savedVolume;
	public Slider masterVolumeSlider;

	/// <summary>
	/// Parallel to saveSelectButtons and loadSelectButtons: each entry mirrors its button's image
	/// colour and is seeded from the prefab colour. At most one entry should equal
	/// buttonSelectedColor, and its index is the selected slot, so every selection change updates
	/// the button image and the list entry together.
	/// </summary>
	public List<Color32> SelectButtonColorsSave = new List<Color32>();
	public List<Color32> SelectButtonColorsLoad = new List<Color32>();

	public GameObject fadeToBlackImage;
	public GameObject title;
	public GameObject titleLeaves;
	public GameObject titleChapterText;

	public GameObject screen18Text;
	public GameObject screen18Image;
	public GameObject screen18ButtonOk;
	public GameObject screen18ButtonQuit;

	public GameObject EscAttReminderScreenImage1;
	public GameObject EscAttReminderScreenText1;
	public GameObject EscAttReminderScreenText2;
	public GameObject EscAttReminderScreenImage2;
	public GameObject EscAttReminderScreenImage3;
	public GameObject EscAttReminderScreenButtonOk;

	public GameObject gameOverRedBG;
	public GameObject gameOverText;
	public GameObject gameOverLeaves;
	public GameObject gameOverMenuButton;
	public GameObject gameOverQuitButton;

	public GameObject chaperScreenText;
	public GameObject chaperScreenLeaves;

	public GameObject endBlueBG;
	public GameObject endText1;
	public GameObject endText2;
	public GameObject endInputfield;
	public GameObject endText3;
	public GameObject endQuitButton;
	public GameObject endMenuButton;

	public GameObject androidJoystick;
	/// <summary>
	/// True while a gallery replay is playing; set and cleared in OpenCloseGalleryScene.
	/// </summary>
	public bool inGalleryScene;
	public GameObject inventoryButton;
	public GameObject gallerySceneBackButton;






	/// <summary>
	/// Resets dialogue and variable state and clears the conversation history. It marks the escape
	/// attempt as successful so SaveGame allows saving, restarts the autosave timer and zeroes play
	/// time, then begins the opening screens. Opening18Screen only fades its own screen in; the
	/// sequence continues in OpeningEscAttReminderScreen and OpeningTitle, which ends in
	/// StartChapter(1).
	/// </summary>
	public void NewGame()
	{
		dialogueHandler.StartNewGame();
		variableHandler.StartNewGame();
		dialogueController.PreviousConversations = new List<string>();

		dialogueController.escapeAttemptSuccessful = true;

		dialogueController.StartAutoSaveTimer();

		fileTimeHours = 0;
		fileTimeMinutes = 0;
		fileTimeSeconds = 0;

		StartCoroutine(Opening18Screen());
	}

	/// <summary>
	/// Only chapter 1 is handled; any other number does nothing. The game UI is shown before the
	/// conversation starts, and slot 0, the one RefreshLoadList labels Autosave, is passed to
	/// save.SaveGame straight after.
	/// </summary>
	public void StartChapter(int whichChapter)
	{
		if (whichChapter == 1)
		{
			speechBase.SetActive(true);
			inGameMenuButton.SetActive(true);
			storyImageBase.SetActive(true);

			dialogueController.StartConversation("Chapter1", true);
            save.SaveGame(0);
        }
	}

	/// <summary>
	/// Game-over sequence: marks a cinematic, closes the in-game menu if it is open, records seen
	/// images, then fades the red background in over 1.5 s. One second later the text, leaves and
	/// buttons start their own 1.5 s fades with the buttons disabled, so they become clickable 2.5
	/// s after the start; only then are the dialogue box, menu button and story image hidden.
	/// inCinematic stays true until GameOverMainMenuButtonFadeOut clears it.
	/// </summary>
	public IEnumerator GameOver()
    {
		dialogueController.inCinematic = true;

		if (inGameMenuBase.activeSelf)
		{
			OpenCloseInGameMenu();
		}

        //record all previously seen cgs into this file.
        save.SaveImagesSeen();

		// Starting the fade before activating the object sets its alpha to 0 immediately, since a
		// coroutine runs up to its first yield inside StartCoroutine, so the background does not
		// flash at full opacity on its first frame.
		StartCoroutine(FadeImage(false, 1.5f, gameOverRedBG.GetComponent<Image>()));
		gameOverRedBG.SetActive(true);

		yield return new WaitForSeconds(1f);

		gameOverMenuButton.GetComponent<Button>().enabled = false;
		gameOverQuitButton.GetComponent<Button>().enabled = false;


		StartCoroutine(FadeText(false, 1.5f, gameOverText.GetComponent<TextMeshProUGUI>()));
		gameOverText.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, gameOverLeaves.GetComponent<Image>()));
		gameOverLeaves.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, gameOverMenuButton.GetComponent<Image>()));
		gameOverMenuButton.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, gameOverQuitButton.GetComponent<Image>()));
		gameOverQuitButton.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, gameOverMenuButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
		gameOverMenuButton.transform.GetChild(0).gameObject.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, gameOverQuitButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
		gameOverQuitButton.transform.GetChild(0).gameObject.SetActive(true);

		yield return new WaitForSeconds(1.5f);

		gameOverMenuButton.GetComponent<Button>().enabled = true;
		gameOverQuitButton.GetComponent<Button>().enabled = true;

		speechBase.SetActive(false);
		inGameMenuButton.SetActive(false);
		storyImageBase.SetActive(false);
	}

	/// <summary>
	/// Same timing as GameOver, using the blue end screen: background at 0 s, texts, input field
	/// and buttons at 1 s, buttons clickable again at 2.5 s. The input field's child indices used
	/// below depend on that field's own child layout.
	/// </summary>
	public IEnumerator EndChapter1()
	{
		dialogueController.inCinematic = true;

		if (inGameMenuBase.activeSelf)
		{
			OpenCloseInGameMenu();
		}

        //record all previously seen cgs into this file.
        save.SaveImagesSeen();

        StartCoroutine(FadeImage(false, 1.5f, endBlueBG.GetComponent<Image>()));
		endBlueBG.SetActive(true);

		yield return new WaitForSeconds(1f);

		endMenuButton.GetComponent<Button>().enabled = false;
		endQuitButton.GetComponent<Button>().enabled = false;


		StartCoroutine(FadeText(false, 1.5f, endText1.GetComponent<TextMeshProUGUI>()));
		endText1.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, endText2.GetComponent<TextMeshProUGUI>()));
		endText2.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, endInputfield.GetComponent<Image>()));
		endInputfield.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, endText3.GetComponent<TextMeshProUGUI>()));
		endText3.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, endMenuButton.GetComponent<Image>()));
		endMenuButton.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, endQuitButton.GetComponent<Image>()));
		endQuitButton.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, endInputfield.transform.GetChild(0).GetChild(2).GetComponent<TextMeshProUGUI>()));
		endInputfield.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, endMenuButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
		endMenuButton.transform.GetChild(0).gameObject.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, endQuitButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
		endQuitButton.transform.GetChild(0).gameObject.SetActive(true);

		yield return new WaitForSeconds(1.5f);

		endMenuButton.GetComponent<Button>().enabled = true;
		endQuitButton.GetComponent<Button>().enabled = true;

		speechBase.SetActive(false);
		inGameMenuButton.SetActive(false);
		storyImageBase.SetActive(false);
	}

	public void EndMainMenuButton()
    {
		StartCoroutine(EndMainMenuButtonFadeOut());
    }

	/// <summary>
	/// The buttons are disabled first so a second click can't start another fade-out.
	/// BackToMainMenu runs straight away, so the main menu is already active under the fading end
	/// screen. After the 1.5 s fades the end-screen objects are deactivated, which also hides the
	/// small alpha that FadeImage and FadeText leave behind, and the cinematic flag is cleared.
	/// </summary>
	public IEnumerator EndMainMenuButtonFadeOut()
	{
		endMenuButton.GetComponent<Button>().enabled = false;
		endQuitButton.GetComponent<Button>().enabled = false;

		StartCoroutine(FadeImage(true, 1.5f, endBlueBG.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, endText1.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeText(true, 1.5f, endText2.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeImage(true, 1.5f, endInputfield.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, endText3.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeImage(true, 1.5f, endMenuButton.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, endQuitButton.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, endInputfield.transform.GetChild(0).GetChild(2).GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeText(true, 1.5f, endMenuButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeText(true, 1.5f, endQuitButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));

		BackToMainMenu();

		yield return new WaitForSeconds(1.5f);

		endBlueBG.SetActive(false);
		endText1.SetActive(false);
		endText2.SetActive(false);
		endInputfield.SetActive(false);
		endText3.SetActive(false);
		endMenuButton.SetActive(false);
		endQuitButton.SetActive(false);
		endInputfield.transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
		endMenuButton.transform.GetChild(0).gameObject.SetActive(false);
		endQuitButton.transform.GetChild(0).gameObject.SetActive(false);

		dialogueController.inCinematic = false;
	}

	public void GameOverMainMenuButton()
	{
		StartCoroutine(GameOverMainMenuButtonFadeOut());
	}

	/// <summary>
	/// Game-over counterpart of EndMainMenuButtonFadeOut: locks both buttons, fades the seven
	/// pieces out over 1.5 s while BackToMainMenu shows the menu underneath, then deactivates them
	/// and clears inCinematic.
	/// </summary>
	public IEnumerator GameOverMainMenuButtonFadeOut()
	{
		gameOverMenuButton.GetComponent<Button>().enabled = false;
		gameOverQuitButton.GetComponent<Button>().enabled = false;

		StartCoroutine(FadeImage(true, 1.5f, gameOverRedBG.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, gameOverText.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeImage(true, 1.5f, gameOverLeaves.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, gameOverMenuButton.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, gameOverQuitButton.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, gameOverMenuButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeText(true, 1.5f, gameOverQuitButton.transform.GetChild(0).GetComponent<TextMeshProUGUI>()));

		BackToMainMenu();

		yield return new WaitForSeconds(1.5f);

		gameOverText.SetActive(false);
		gameOverLeaves.SetActive(false);
		gameOverMenuButton.SetActive(false);
		gameOverQuitButton.SetActive(false);
		gameOverRedBG.SetActive(false);
		gameOverMenuButton.transform.GetChild(0).gameObject.SetActive(false);
		gameOverQuitButton.transform.GetChild(0).gameObject.SetActive(false);

		dialogueController.inCinematic = false;
	}

	/// <summary>
	/// inMenuOrInGame picks the list whose selection is used: true for the load list, false for the
	/// save list. A slot whose currentMessageInfo.ID is 0 counts as already empty and is left
	/// alone. Otherwise the entry is replaced by a new File that gets the live handler, controller
	/// and UI references back, is stored under its own key, and both lists are redrawn; only the
	/// load-list branch also stores the whole "files" list.
	/// </summary>
	public void DeleteFile(bool inMenuOrInGame)
	{
		if (inMenuOrInGame)
		{
			if (SelectButtonColorsLoad.Contains(buttonSelectedColor))
			{
				if (save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].currentMessageInfo.ID != 0)
				{
					// IndexOf is recomputed on each line and returns the same slot each time,
					// because nothing here changes the colour list.
					save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)] = new File();
					save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].variableHandler = variableHandler;
					save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].dialogueHandler = dialogueHandler;
					save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].dialogueController = dialogueController;
					save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].uI_Controller = this;

					// The key is "file" plus the slot number, for example "file7" for slot 7.
					ES3.Save<File>("file" + SelectButtonColorsLoad.IndexOf(buttonSelectedColor).ToString(), save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)], "Greenhouse.es3");
					ES3.Save<List<File>>("files", save.files, "Greenhouse.es3");

					RefreshLoadList();
					RefreshSaveList();
				}
			}
		}
		else
		{
			if (SelectButtonColorsSave.Contains(buttonSelectedColor))
			{
				if (save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].currentMessageInfo.ID != 0)
				{
					save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)] = new File();
					save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].variableHandler = variableHandler;
					save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].dialogueHandler = dialogueHandler;
					save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].dialogueController = dialogueController;
					save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].uI_Controller = this;

					ES3.Save<File>("file" + SelectButtonColorsSave.IndexOf(buttonSelectedColor).ToString(), save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)], "Greenhouse.es3");

					RefreshLoadList();
					RefreshSaveList();
				}
			}
		}
	}

	/// <summary>
	/// Loads the slot selected in the load list and hides the main menu. An empty slot (message ID
	/// 0) starts a new game instead and closes the load and main menus; with no slot selected
	/// nothing happens.
	/// </summary>
	public void LoadGame()
	{
		if (SelectButtonColorsLoad.Contains(buttonSelectedColor))
		{
			if (save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].currentMessageInfo.ID != 0)
			{
				load.LoadGame(SelectButtonColorsLoad.IndexOf(buttonSelectedColor));
				mainMenuBase.SetActive(false);
			}
			else
			{
				NewGame();
				if (loadMenuBase.activeSelf)
				{
					loadMenuBase.SetActive(false);
				}
				mainMenuBase.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Clearing inEscapeAttempt first is what ends the minigame loops: VinesMoveDown,
	/// MazeCloseVines and MazeEventController test it on a later pass and stop restarting. The
	/// joystick is only shown on Android, so only there is it hidden again. The rest hides gameplay
	/// objects and effect overlays, shows the main menu and plays sound 2.
	/// </summary>
	public void BackToMainMenu()
	{
		dialogueController.inEscapeAttempt = false;
		if(Application.platform == RuntimePlatform.Android)
        {
			androidJoystick.SetActive(false);
        }
		EscapeAttObjects[0].SetActive(false);
		EscapeAttBase2.SetActive(false);

		speechBase.SetActive(false);
		inGameMenuBase.SetActive(false);
		inGameMenuButton.SetActive(false);
		storyImageBase.SetActive(false);

		Effects1.SetActive(false);
		Effects2.SetActive(false);

		mainMenuBase.SetActive(true);
		audioManager.PlaySound(2);


	}

	#region MsgBox
	/// <summary>
	/// Acts on whatever the box currently says, so each text compared here must match the string
	/// set in MessageBox exactly; changing the wording in one place and not the other leaves the
	/// confirm button doing nothing.
	/// </summary>
	public void MessageBoxConfirm()
	{
		if (msgBoxText.text == "Unsaved data will be lost, continue?")
		{
			// Confirming loads from the slot selected in the save list, or starts a new game when
			// that slot is empty, closing the save menu and hiding the dialogue box.
			if (save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].currentMessageInfo.ID != 0)
			{
				load.LoadGame(SelectButtonColorsSave.IndexOf(buttonSelectedColor));
				msgBoxBase.SetActive(false);
			}
			else
			{
				NewGame();


				saveMenuBase.SetActive(false);
				speechBase.SetActive(false);
				msgBoxBase.SetActive(false);

			}
		}
		else if (msgBoxText.text == "Delete file?")
		{
			// The list used for deletion follows from which menu is open at the moment of
			// confirming.
			if (loadMenuBase.activeSelf)
			{
				DeleteFile(true);
				msgBoxBase.SetActive(false);
			}
			else
			{
				DeleteFile(false);
				msgBoxBase.SetActive(false);
			}
		}
        else if(msgBoxText.text == "Return to main menu? Unsaved data will be lost.")
        {
			BackToMainMenu();
			msgBoxBase.SetActive(false);
		}
		else if (msgBoxText.text == "Clearing save data will delete all save files and exit the game, continue?")
		{
			save.ClearAllSaveData();
			Quit();
		}
	}

	/// <summary>
	/// Removes the runtime confirm listeners and closes the box; MessageBox adds a fresh listener
	/// each time it opens.
	/// </summary>
	public void MessageBoxDeny()
	{
		nsgBoxConfirmButton.onClick.RemoveAllListeners();
		msgBoxBase.SetActive(false);
	}

	/// <summary>
	/// Opens the box for messages 0 to 6; any other number, or a call while the box is already
	/// open, does nothing. Cases 0 and 1 open only when a slot is selected, and case 1 also needs
	/// that slot to hold data. Messages that need a decision route the confirm button to
	/// MessageBoxConfirm; messages 2, 3 and 6 route it to MessageBoxDeny, so it just closes.
	/// RemoveAllListeners before AddListener keeps a single runtime listener attached.
	/// </summary>
	public void MessageBox(int whatMessage)
	{
		if (!msgBoxBase.activeSelf)
		{
			switch (whatMessage)
			{
				case 0: //Save game
					{
						if (SelectButtonColorsSave.Contains(buttonSelectedColor))
						{
							msgBoxText.SetText("Unsaved data will be lost, continue?");
							nsgBoxConfirmButton.onClick.RemoveAllListeners();
							nsgBoxConfirmButton.onClick.AddListener(MessageBoxConfirm);
							msgBoxBase.SetActive(true);
						}
						break;
					}
				// The list is chosen by whether the load menu is open, the same test
				// MessageBoxConfirm uses when it calls DeleteFile.
				case 1: //Delete game
					{
						if (loadMenuBase.activeSelf)
						{
							if (SelectButtonColorsLoad.Contains(buttonSelectedColor))
							{
								if (save.files[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].currentMessageInfo.ID != 0)
								{
									msgBoxText.SetText("Delete file?");
									nsgBoxConfirmButton.onClick.RemoveAllListeners();
									nsgBoxConfirmButton.onClick.AddListener(MessageBoxConfirm);
									msgBoxBase.SetActive(true);
								}
							}
						}
						else
						{
							if (SelectButtonColorsSave.Contains(buttonSelectedColor))
							{
								if (save.files[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].currentMessageInfo.ID != 0)
								{
									msgBoxText.SetText("Delete file?");
									nsgBoxConfirmButton.onClick.RemoveAllListeners();
									nsgBoxConfirmButton.onClick.AddListener(MessageBoxConfirm);
									msgBoxBase.SetActive(true);
								}
							}
						}
						break;
					}
				case 2: //Cant save during esc attempt
					{
						msgBoxText.SetText("You can't save while in an escape attempt.");
						nsgBoxConfirmButton.onClick.RemoveAllListeners();
						nsgBoxConfirmButton.onClick.AddListener(MessageBoxDeny);
						msgBoxBase.SetActive(true);
						break;
					}
				case 3: //Messasge no file selected
					{
						msgBoxText.SetText("No file selected.");
						nsgBoxConfirmButton.onClick.RemoveAllListeners();
						nsgBoxConfirmButton.onClick.AddListener(MessageBoxDeny);
						msgBoxBase.SetActive(true);
						break;
					}
				case 4: //Messasge to return to main menu
					{
						msgBoxText.SetText("Return to main menu? Unsaved data will be lost.");
						nsgBoxConfirmButton.onClick.RemoveAllListeners();
						nsgBoxConfirmButton.onClick.AddListener(MessageBoxConfirm);
						msgBoxBase.SetActive(true);
						break;
					}
				case 5: //Messasge to clear game data
					{
						msgBoxText.SetText("Clearing save data will delete all save files and exit the game, continue?");
						nsgBoxConfirmButton.onClick.RemoveAllListeners();
						nsgBoxConfirmButton.onClick.AddListener(MessageBoxConfirm);
						msgBoxBase.SetActive(true);
						break;
					}
                case 6: //Messasge cant save after a failed escape attempt
                    {
                        msgBoxText.SetText("You can't save after a failed escape attempt. (You can use autosave to go back to before the failure)");
                        nsgBoxConfirmButton.onClick.RemoveAllListeners();
                        nsgBoxConfirmButton.onClick.AddListener(MessageBoxDeny);
                        msgBoxBase.SetActive(true);
                        break;
                    }
                default:
					{
						break;
					}
			}

		}
	}
	#endregion

	/// <summary>
	/// Checks run in order: a failed escape attempt shows message 6, no selected save slot shows
	/// message 3, and an open message box blocks without a message. Slot 0, the autosave slot, is
	/// never saved from here; any other selected slot is passed to save.SaveGame.
	/// </summary>
	public void SaveGame()
	{
        //Only save if you didnt fail your escape attempt
        if (dialogueController.escapeAttemptSuccessful)
        {
            if (SelectButtonColorsSave.Contains(buttonSelectedColor))
            {
                if (!msgBoxBase.activeSelf)
                {
                    if (SelectButtonColorsSave.IndexOf(buttonSelectedColor) != 0)
                    {
                        save.SaveGame(SelectButtonColorsSave.IndexOf(buttonSelectedColor));
                    }
                }
            }
            else
            {
                MessageBox(3);
            }
        }
        else
        {
            MessageBox(6);
        }
		
	}

	/// <summary>
	/// Resumes play after a load: restarts the autosave timer, records the slot from the list whose
	/// menu is open, closes that menu, shows the game UI, then resumes the current conversation and
	/// redraws its text. fileLoaded has to be read before OpenCloseLoad or OpenCloseSave runs,
	/// because closing repaints the selected entry with the unselected colour and IndexOf would
	/// then return -1.
	/// </summary>
	public void LoadedNowPlay()
	{
		dialogueController.StartAutoSaveTimer();

		if (loadMenuBase.activeSelf)
		{
			variableHandler.fileLoaded = SelectButtonColorsLoad.IndexOf(buttonSelectedColor);
			OpenCloseLoad();
		}
		else
		{
			variableHandler.fileLoaded = SelectButtonColorsSave.IndexOf(buttonSelectedColor);
			OpenCloseSave();
		}

		mainMenuBase.SetActive(false);
		speechBase.SetActive(true);
		inGameMenuButton.SetActive(true);
		storyImageBase.SetActive(true);

		dialogueHandler.ResumeConversation(dialogueHandler.currentConversation.Name);
		dialogueController.SetText();
	}

	/// <summary>
	/// Scrollbars by number: 0 load, 1 save, 2 inventory, 3 both document bars, 4 preferences;
	/// other values do nothing. Each case waits for the end of the frame before setting the value
	/// to 1, so the change lands after the panel activated this frame has been laid out.
	/// </summary>
	public IEnumerator ResetScrollValue(int whichUI)
	{
		switch (whichUI)
		{
			case 0:
				{
					yield return new WaitForEndOfFrame();
					loadScrollbar.value = 1;
					break;
				}
			case 1:
				{
					yield return new WaitForEndOfFrame();
					saveScrollbar.value = 1;
					break;
				}
			case 2:
				{
					yield return new WaitForEndOfFrame();
					inventoryScrollbar.value = 1;
					break;
				}
			case 3:
				{
					yield return new WaitForEndOfFrame();
					documentsScrollbar1.value = 1;
					documentsScrollbar2.value = 1;
					break;
				}
            case 4:
                {
                    yield return new WaitForEndOfFrame();
                    preferencesScrollbar.value = 1;
                    break;
                }
            default:
				{
					break;
				}
		}
	}

	/// <summary>
	/// Toggles the load panel. Opening hides the main menu and resets the list's scrollbar; closing
	/// repaints the selected slot in both the button image and SelectButtonColorsLoad and shows the
	/// main menu again, so each visit starts with nothing selected.
	/// </summary>
	public void OpenCloseLoad()
	{
		if (!loadMenuBase.activeSelf)
		{
			if (mainMenuBase.activeSelf)
			{
				mainMenuBase.SetActive(false);
			}

			loadMenuBase.SetActive(true);
			StartCoroutine(ResetScrollValue(0));
		}
		else
		{
			loadMenuBase.SetActive(false);

			if (SelectButtonColorsLoad.Contains(buttonSelectedColor))
			{
				loadSelectButtons[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].gameObject.GetComponent<Image>().color = buttonUnSelectedColor;
				SelectButtonColorsLoad[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)] = buttonUnSelectedColor;
			}

			mainMenuBase.SetActive(true);
		}
	}

	/// <summary>
	/// Toggles the save panel. Opening is refused during an escape attempt with message 2 and
	/// otherwise replaces the in-game menu; closing clears the selected slot the same way
	/// OpenCloseLoad does. The main menu is not touched here.
	/// </summary>
	public void OpenCloseSave()
	{
		if (!saveMenuBase.activeSelf)
		{
			if (!dialogueController.inEscapeAttempt)
			{
				if (inGameMenuBase.activeSelf)
				{
					inGameMenuBase.SetActive(false);
				}
				saveMenuBase.SetActive(true);
				StartCoroutine(ResetScrollValue(1));
			}
			else
			{
				MessageBox(2);
			}
		}
		else
		{
			saveMenuBase.SetActive(false);

			if (SelectButtonColorsSave.Contains(buttonSelectedColor))
			{
				saveSelectButtons[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].gameObject.GetComponent<Image>().color = buttonUnSelectedColor;
				SelectButtonColorsSave[SelectButtonColorsSave.IndexOf(buttonSelectedColor)] = buttonUnSelectedColor;
			}
		}
	}

    /// <summary>
    /// Opening refreshes the folder locks before showing the gallery. Closing while folder 0 is
    /// active returns to the main menu; folder 0 is hidden while a replay runs, so in that case the
    /// call ends the replay through OpenCloseGalleryScene instead.
    /// </summary>
    public void OpenCloseGallery()
    {
        if (!galleryBase.activeSelf)
        {
            RefreshGallery();

            if (mainMenuBase.activeSelf)
            {
                mainMenuBase.SetActive(false);
            }

            galleryBase.SetActive(true);
        }
        else
        {
			if (galleryFolders[0].activeSelf)
			{
				galleryBase.SetActive(false);

				mainMenuBase.SetActive(true);
			}
			else
			{
				OpenCloseGalleryScene(-1);
			}
            
            
        }
    }

	/// <summary>
	/// During an escape attempt opening does nothing and shows no message. The main menu is hidden
	/// only when speechBase is inactive, that is when not in play, and the other in-game panels are
	/// closed first. Closing shows the main menu under the same condition, then saves the volume
	/// change and reloads it through Load.
	/// </summary>
	public void OpenClosePreferences()
	{
		if (!preferencesMenuBase.activeSelf)
		{
			if (!dialogueController.inEscapeAttempt)
			{
				if (mainMenuBase.activeSelf && !speechBase.activeSelf)
				{
					mainMenuBase.SetActive(false);
				}
				if (inGameMenuBase.activeSelf)
				{
					inGameMenuBase.SetActive(false);
				}
				if (inventoryMenuBase.activeSelf)
				{
					inventoryMenuBase.SetActive(false);
				}
				if (documentsMenuBase.activeSelf)
				{
					documentsMenuBase.SetActive(false);
				}
				preferencesMenuBase.SetActive(true);

				RefreshPreferences();
				StartCoroutine(ResetScrollValue(4));

			}
		}
		else
		{
			preferencesMenuBase.SetActive(false);
			if(!speechBase.activeSelf)
            {
				mainMenuBase.SetActive(true);

			}

			save.SaveVolumeChange();
			load.LoadVolume();
		}
	}

	/// <summary>
	/// Opening closes the inventory, documents, preferences and save panels first; the save panel
	/// goes through OpenCloseSave so its selected slot is cleared as well.
	/// </summary>
	public void OpenCloseInGameMenu()
	{
		if (!inGameMenuBase.activeSelf)
		{
			if (inventoryMenuBase.activeSelf)
			{
				inventoryMenuBase.SetActive(false);
			}
			if (documentsMenuBase.activeSelf)
			{
				documentsMenuBase.SetActive(false);
			}
			if (preferencesMenuBase.activeSelf)
			{
				preferencesMenuBase.SetActive(false);
			}
			if (saveMenuBase.activeSelf)
			{
				OpenCloseSave();
			}
			inGameMenuBase.SetActive(true);

		}
		else
		{
			inGameMenuBase.SetActive(false);
		}
	}

	/// <summary>
	/// Opening is refused without a message during an escape attempt; otherwise it closes the other
	/// in-game panels, including the save panel through OpenCloseSave, rebuilds the item list and
	/// resets scrollbar 2.
	/// </summary>
	public void OpenCloseInventory()
	{
		if (!inventoryMenuBase.activeSelf)
		{
			if (!dialogueController.inEscapeAttempt)
			{
				if (inGameMenuBase.activeSelf)
				{
					inGameMenuBase.SetActive(false);
				}
				if (documentsMenuBase.activeSelf)
				{
					documentsMenuBase.SetActive(false);
				}
				if (preferencesMenuBase.activeSelf)
				{
					preferencesMenuBase.SetActive(false);
				}
				if (saveMenuBase.activeSelf)
				{
					OpenCloseSave();
				}
				inventoryMenuBase.SetActive(true);
				RefreshInventory();
				StartCoroutine(ResetScrollValue(2));
			}
		}
		else
		{
			inventoryMenuBase.SetActive(false);
		}
	}

	/// <summary>
	/// Opening closes the in-game, inventory and preferences panels, rebuilds the document buttons
	/// and resets both document scrollbars; closing empties the text pane so an old document is not
	/// shown on the next open.
	/// </summary>
	public void OpenCloseDocuments()
	{
		if (!documentsMenuBase.activeSelf)
		{
			if (!dialogueController.inEscapeAttempt)
			{
				if (inGameMenuBase.activeSelf)
				{
					inGameMenuBase.SetActive(false);
				}
				if (inventoryMenuBase.activeSelf)
				{
					inventoryMenuBase.SetActive(false);
				}
				if (preferencesMenuBase.activeSelf)
				{
					preferencesMenuBase.SetActive(false);
				}
				documentsMenuBase.SetActive(true);
				RefreshDocuments();
				StartCoroutine(ResetScrollValue(3));

			}
		}
		else
		{
			documentMenuText.SetText("");
			documentsMenuBase.SetActive(false);
		}
	}

	/// <summary>
	/// Loads the text asset at Resources path "Documents/doc00" plus the number: 3 gives
	/// "Documents/doc003", while a two-digit number such as 12 gives "doc0012". ForceUpdateCanvases
	/// rebuilds the layout with the new text before both document scrollbars are reset a frame
	/// later.
	/// </summary>
	public void ClickDocument(int whichDocument)
    {
		TextAsset document = Resources.Load<TextAsset>("Documents/doc00" + whichDocument);
		documentMenuText.SetText(document.text);
		Canvas.ForceUpdateCanvases();
		StartCoroutine(ResetScrollValue(3));
	}

	/// <summary>
	/// Only waitforWhat 0 is handled: after the frame ends it opens document useIfNeeded, running
	/// ClickDocument twice in a row. Any other value finishes without doing anything.
	/// </summary>
	public IEnumerator UIWait(int waitforWhat, int useIfNeeded)
    {
		if(waitforWhat == 0)
        {
			yield return new WaitForEndOfFrame();

			ClickDocument(useIfNeeded);

			ClickDocument(useIfNeeded);
		}
    }

	/// <summary>
	/// Fills the detail pane for inventory slots 1 to 3; any other value leaves the current title
	/// and description as they are.
	/// </summary>
	public void ClickInventoryItem(int whichSlot)
    {
		switch(whichSlot)
        {
			case 1:
                {
					inventoryMenuTitle.SetText("Flashlight");
					inventoryMenuDesc.SetText("Ol' reliable.");
					break;
                }
			case 2:
                {
					inventoryMenuTitle.SetText("Pocket Knife");
					inventoryMenuDesc.SetText("You never know when you'll need one.");
					break;
                }
			case 3:
                {
					inventoryMenuTitle.SetText("Crumpled Note");
					inventoryMenuDesc.SetText("Note you found in the southern complex substation building. It reads: \"Today's pass: 1169\".");
					break;
                }
		}
    }

	/// <summary>
	/// Plays sound 1, then asks the application to quit; in the Unity editor Application.Quit has
	/// no effect.
	/// </summary>
	public void Quit()
	{
		audioManager.PlaySound(1);
		
		Application.Quit();
	}

	/// <summary>
	/// Menu start-up: hides the blinker, builds 50 load buttons and 50 save buttons, seeds each
	/// colour list from the buttons' starting image colours, fills both lists and sets both
	/// scrollbars to 1. save.files needs at least as many entries as there are buttons, since both
	/// refresh methods index it by button number, and a second call would append another 50 buttons
	/// and colours.
	/// </summary>
	public void MenuLoadedSoSetUi()
	{
		DialogueBlinker.SetActive(false);

		// Buttons are added in instantiation order, which is also the slot order used by every
		// lookup into save.files.
		for (int saveButtons = 0; saveButtons < 50; saveButtons++)
		{
			//create the 50 file buttons
			loadSelectButtons.Add(Instantiate(loadUIButtonPrefab, loadUISelectButtonParent.transform));
			loadSelectButtons[saveButtons].SetActive(true);
		}

		for (int setColors = 0; setColors < loadSelectButtons.Count; setColors++)
		{
			SelectButtonColorsLoad.Add(loadSelectButtons[setColors].gameObject.GetComponent<Image>().color);
		}
		RefreshLoadList();


		for (int saveButtons = 0; saveButtons < 50; saveButtons++)
		{
			//create the 50 file buttons
			saveSelectButtons.Add(Instantiate(saveUIButtonPrefab, saveUISelectButtonParent.transform));
			saveSelectButtons[saveButtons].SetActive(true);
		}

		for (int setColors = 0; setColors < saveSelectButtons.Count; setColors++)
		{
			SelectButtonColorsSave.Add(saveSelectButtons[setColors].gameObject.GetComponent<Image>().color);
		}
		RefreshSaveList();


		loadScrollbar.value = 1;
		saveScrollbar.value = 1;
		
		audioManager.PlaySound(0);
	}

	/// <summary>
	/// Rewrites each load button: child 1 gets the label ("Autosave" for slot 0, "Save n"
	/// otherwise), the image three levels under child 0 gets the slot's thumbnail from StoryImages,
	/// and child 2 gets its play time. A slot counts as filled when its currentMessageInfo.ID is
	/// not 0.
	/// </summary>
	public void RefreshLoadList()
	{
		for (int loadIndex = 0; loadIndex < loadSelectButtons.Count; loadIndex++)
		{
			if (loadIndex == 0)
			{
				loadSelectButtons[loadIndex].transform.GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Autosave");
			}
			else
			{
				loadSelectButtons[loadIndex].transform.GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Save " + loadIndex.ToString());
			}

			if (save.files[loadIndex].currentMessageInfo.ID != 0)
			{
				loadSelectButtons[loadIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("StoryImages/img" + save.files[loadIndex].mostRecentImage);
                loadSelectButtons[loadIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().color = Color.white;
                // Numbers are not zero-padded: 1 hour, 5 minutes and 9 seconds shows as "1 : 5 :
                // 9".
                loadSelectButtons[loadIndex].transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(save.files[loadIndex].fileTimeHours.ToString() + " : "+ save.files[loadIndex].fileTimeMinutes.ToString() + " : "+ save.files[loadIndex].fileTimeSeconds.ToString());
			}
			else
			{
				// An empty slot drops the sprite and tints the image with the same RGBA as the
				// default buttonUnSelectedColor.
				loadSelectButtons[loadIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = null;
                loadSelectButtons[loadIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().color = new Color32(157,161,214,255);
                loadSelectButtons[loadIndex].transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText("00 : 00 : 00");
			}
		}
	}

	/// <summary>
	/// Same layout and rules as RefreshLoadList, applied to the save buttons, with slot 0 again
	/// labelled Autosave.
	/// </summary>
	public void RefreshSaveList()
	{
		for (int saveIndex = 0; saveIndex < saveSelectButtons.Count; saveIndex++)
		{
			if (saveIndex == 0)
			{
				saveSelectButtons[saveIndex].transform.GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Autosave");
			}
			else
			{
				saveSelectButtons[saveIndex].transform.GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Save " + saveIndex.ToString());
			}

			if (save.files[saveIndex].currentMessageInfo.ID != 0)
			{
                saveSelectButtons[saveIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = Resources.Load<Sprite>("StoryImages/img" + save.files[saveIndex].mostRecentImage);
                saveSelectButtons[saveIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().color = Color.white;
                saveSelectButtons[saveIndex].transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText(save.files[saveIndex].fileTimeHours.ToString() + " : " + save.files[saveIndex].fileTimeMinutes.ToString() + " : " + save.files[saveIndex].fileTimeSeconds.ToString());
			}
			else
			{
				saveSelectButtons[saveIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().sprite = null;
				saveSelectButtons[saveIndex].transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Image>().color = new Color32(157, 161, 214, 255);
				saveSelectButtons[saveIndex].transform.GetChild(2).GetComponent<TextMeshProUGUI>().SetText("00 : 00 : 00");
			}
		}
	}

	#region Inventory_Documents
	/// <summary>
	/// Clears the detail pane, disables every item button and hides its child 0, then re-enables
	/// slots whose flag is set.
	/// </summary>
	public void RefreshInventory()
    {
		inventoryMenuTitle.SetText("");
		inventoryMenuDesc.SetText("");

		for (int itemIndex = 0; itemIndex < inventoryMenuItems.Count; itemIndex++)
        {
			inventoryMenuItems[itemIndex].GetComponent<Button>().enabled = false;
			inventoryMenuItems[itemIndex].transform.GetChild(0).gameObject.SetActive(false);

		}
		
		// Slot 0 unlocks once any document flag is true; slots 1, 2 and 3 read itemVabiables
		// indices 2, 0 and 1 in that order, so the on-screen order and the flag order differ.
		if (variableHandler.documentVabiables.Contains(true))
        {
			inventoryMenuItems[0].GetComponent<Button>().enabled = true;
			inventoryMenuItems[0].transform.GetChild(0).gameObject.SetActive(true);
		}

		if (variableHandler.itemVabiables[2])
		{
			inventoryMenuItems[1].GetComponent<Button>().enabled = true;
			inventoryMenuItems[1].transform.GetChild(0).gameObject.SetActive(true);
		}

		if (variableHandler.itemVabiables[0])
		{
			inventoryMenuItems[2].GetComponent<Button>().enabled = true;
			inventoryMenuItems[2].transform.GetChild(0).gameObject.SetActive(true);
		}

		if (variableHandler.itemVabiables[1])
		{
			inventoryMenuItems[3].GetComponent<Button>().enabled = true;
			inventoryMenuItems[3].transform.GetChild(0).gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Three passes: clear every button's label and disable it, put the "?????????" placeholder on
	/// the first four, then enable and label "Document n" (1-based, so index 0 shows Document 1)
	/// each button whose documentVabiables flag is set. The first four therefore always show either
	/// the placeholder or a name, while buttons past four stay blank until found. documentVabiables
	/// needs an entry per button, and the list needs at least four buttons.
	/// </summary>
	public void RefreshDocuments()
    {
		documentMenuText.SetText("");

		for (int documentIndex = 0; documentIndex < DocumentsMenuButtons.Count ; documentIndex++)
        {
			DocumentsMenuButtons[documentIndex].GetComponent<Button>().enabled = false;
			DocumentsMenuButtons[documentIndex].transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText("");

		}

		for (int documentIndex = 0; documentIndex < 4; documentIndex++)
		{
			DocumentsMenuButtons[documentIndex].transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText("?????????");

		}

		for (int documentIndex = 0; documentIndex < DocumentsMenuButtons.Count; documentIndex++)
        {
			if (variableHandler.documentVabiables[documentIndex])
			{
				DocumentsMenuButtons[documentIndex].GetComponent<Button>().enabled = true;
				DocumentsMenuButtons[documentIndex].transform.GetChild(0).GetComponent<TextMeshProUGUI>().SetText("Document " + (documentIndex+1));

			}
		}
	}
	#endregion

	/// <summary>
	/// Reads the exposed "MasterVolume" parameter from the Save component's mixer;
	/// AudioMixer.GetFloat returns false when no such exposed parameter exists, and 0 is returned
	/// in that case.
	/// </summary>
	public float GetMasterLevel()
	{
		float vol;

		bool result = save.masterAudioMixer.GetFloat("MasterVolume", out vol);

		if (result)
		{
			return vol;
		}
		else
		{
			return 0f;
		}
	}

	#region Preferences
	/// <summary>
	/// Syncs the controls to the stored volume and the current fullscreen state each time the panel
	/// opens.
	/// </summary>
	public void RefreshPreferences()
    {
		masterVolumeSlider.value = savedVolume;

		settingsMenuToggle.isOn = Screen.fullScreen;



	}
	#endregion

	#region Gallery menu
	public void GalleryNextOrPrevPage(bool forwardOrBack)
    {
		if(galleryFolders[0].activeSelf)
        {
        }
    }
	
	/// <summary>
	/// Works as a toggle keyed on galleryFolders[0]: visible folders mean the gallery grid is
	/// showing, so a replay starts; hidden folders mean a replay is running, so it ends. Starting
	/// hides the gallery, shows the dialogue UI and back button, then picks a dialogue and starting
	/// message by folder number and shows its text. Folders 0 and 1 start in dialogue 0 at IDs 33
	/// and 159; folders 2 to 5 start in dialogue 1 at 24, 120, 409 and 326.
	/// </summary>
	public void OpenCloseGalleryScene(int whichFolder)
	{
		if (galleryFolders[0].activeSelf)
		{
			inGalleryScene = true;

			galleryBase.SetActive(false);
			inventoryButton.SetActive(false);
			speechBase.SetActive(true);
			storyImageBase.SetActive(true);
			gallerySceneBackButton.SetActive(true);

			//1. take the folder you cliced on and play its scene in the chapter starting at a specific ID.
			handler.currentConversationIndex = -1;
			// Resetting the handler to an empty conversation at index -1, with a fresh message and
			// no previous IDs, clears state left over from play or an earlier replay before the
			// chosen start point is set.
			handler.currentConversation = new QD_Conversation(0);
			handler.currentMessageInfo = new QD_MessageInfo();
			handler.PrevIDs = new List<int>();

			dialogueController.PreviousConversations.Clear();
			switch (whichFolder)
            {
				case 0:
                    {
						handler.dialogue = handler.dialogueList[0];
						handler.currentDialogueIndex = 0;
						handler.currentMessageInfo = new QD_MessageInfo(33, handler.GetNextID(33), QD_NodeType.Message);
						handler.SetConversation("Chapter1", false);
						break;
                    }
				case 1:
                    {
						handler.dialogue = handler.dialogueList[0];
						handler.currentDialogueIndex = 0;
						handler.currentMessageInfo = new QD_MessageInfo(159, handler.GetNextID(159), QD_NodeType.Message);
						handler.SetConversation("Chapter1", false);
						break;
                    }
				case 2:
                    {
						handler.dialogue = handler.dialogueList[1];
						handler.currentDialogueIndex = 1;
						handler.currentMessageInfo = new QD_MessageInfo(24, handler.GetNextID(24), QD_NodeType.Message);
						handler.SetConversation("Chapter1B", false);
						break;
                    }
				case 3:
                    {
						handler.dialogue = handler.dialogueList[1];
						handler.currentDialogueIndex = 1;
						handler.currentMessageInfo = new QD_MessageInfo(120, handler.GetNextID(120), QD_NodeType.Message);
						handler.SetConversation("Chapter1B", false);
						break;
                    }
				case 4:
                    {
						handler.dialogue = handler.dialogueList[1];
						handler.currentDialogueIndex = 1;
						handler.currentMessageInfo = new QD_MessageInfo(409, handler.GetNextID(409), QD_NodeType.Message);
						handler.SetConversation("Chapter1B", false);
						break;
                    }
				case 5:
                    {
						handler.dialogue = handler.dialogueList[1];
						handler.currentDialogueIndex = 1;
						handler.currentMessageInfo = new QD_MessageInfo(326, handler.GetNextID(326), QD_NodeType.Message);
						handler.SetConversation("Chapter1B", false);
						break;
					}
				default:
					break;
			}

			// The history was cleared above, so this single placeholder entry is all
			// PreviousConversations holds during a replay.
			dialogueController.PreviousConversations.Add("GALLERYPLACEHOLDER");
			dialogueController.SetText();

			for (int folder = 0; folder < galleryFolders.Count; folder++)
			{
				galleryFolders[folder].SetActive(false);
			}
		}
        else
        {
			// Ending a replay restores the gallery and inventory button, hides the dialogue UI and
			// any effect overlay still on, plays sound 2 and shows the folders again, which also
			// flips the toggle back for the next call.
			galleryBase.SetActive(true);
			inventoryButton.SetActive(true);
			speechBase.SetActive(false);
			storyImageBase.SetActive(false);
			gallerySceneBackButton.SetActive(false);

			if (Effects1.activeSelf || Effects2.activeSelf)
            {
				Effects1.SetActive(false);
				Effects2.SetActive(false);
			}

			audioManager.PlaySound(2);
			inGalleryScene = false;

			for (int folder = 0; folder < galleryFolders.Count; folder++)
			{
				galleryFolders[folder].SetActive(true);
			}


		}
	}
	#endregion

	/// <summary>
	/// First locks every folder: image and button disabled, lock child shown, "???" as the name and
	/// an overlay at alpha 179 of 255. Then each folder whose image key is in
	/// dialogueController.imagesSeen is unlocked with a name and a lighter overlay at alpha 70.
	/// Folder index and image key are paired by hand, so adding a folder needs a new block here and
	/// a case in OpenCloseGalleryScene.
	/// </summary>
	public void RefreshGallery()
    {
		for (int child = 0; child <= galleryFolders.Count - 1; child++)
		{
			//Set all images not visible to the player
			galleryFolders[child].transform.GetComponent<Image>().enabled = false;
			galleryFolders[child].transform.GetComponent<Button>().enabled = false;
			galleryFolders[child].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
			galleryFolders[child].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("???");

			galleryFolders[child].transform.GetChild(0).GetComponent<Image>().color = new Color32(114, 126, 144, 179);

		}
		
		#region Image Found checks
		if (dialogueController.imagesSeen.Contains("038"))
        {
			galleryFolders[0].transform.GetComponent<Button>().enabled = true;
			galleryFolders[0].transform.GetComponent<Image>().enabled = true;
			galleryFolders[0].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			galleryFolders[0].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Gas Mask");

			galleryFolders[0].transform.GetChild(0).GetComponent<Image>().color = new Color32(114,126,144,70);

		}

		if (dialogueController.imagesSeen.Contains("061"))
		{
			galleryFolders[1].transform.GetComponent<Button>().enabled = true;
			galleryFolders[1].transform.GetComponent<Image>().enabled = true;
			galleryFolders[1].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			galleryFolders[1].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Tunnel");
			galleryFolders[1].transform.GetChild(0).GetComponent<Image>().color = new Color32(114, 126, 144, 70);
		}

		if (dialogueController.imagesSeen.Contains("078"))
		{
			galleryFolders[2].transform.GetComponent<Button>().enabled = true;
			galleryFolders[2].transform.GetComponent<Image>().enabled = true;
			galleryFolders[2].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			galleryFolders[2].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Forest Flower");
			galleryFolders[2].transform.GetChild(0).GetComponent<Image>().color = new Color32(114, 126, 144, 70);
		}

		if (dialogueController.imagesSeen.Contains("081"))
		{
			galleryFolders[3].transform.GetComponent<Button>().enabled = true;
			galleryFolders[3].transform.GetComponent<Image>().enabled = true;
			galleryFolders[3].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			galleryFolders[3].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Mount");
			galleryFolders[3].transform.GetChild(0).GetComponent<Image>().color = new Color32(114, 126, 144, 70);
		}

		if (dialogueController.imagesSeen.Contains("018"))
		{
			galleryFolders[4].transform.GetComponent<Button>().enabled = true;
			galleryFolders[4].transform.GetComponent<Image>().enabled = true;
			galleryFolders[4].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			galleryFolders[4].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Tendrils");
			galleryFolders[4].transform.GetChild(0).GetComponent<Image>().color = new Color32(114, 126, 144, 70);
		}

		if (dialogueController.imagesSeen.Contains("071"))
		{
			galleryFolders[5].transform.GetComponent<Button>().enabled = true;
			galleryFolders[5].transform.GetComponent<Image>().enabled = true;
			galleryFolders[5].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
			galleryFolders[5].transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().SetText("Electric Flower");
			galleryFolders[5].transform.GetChild(0).GetComponent<Image>().color = new Color32(114, 126, 144, 70);
		}
		#endregion

	}

	/// <summary>
	/// Highlights the clicked load button. Any existing selection is first painted back to the
	/// unselected colour in both the image and the list, so at most one entry holds
	/// buttonSelectedColor afterwards.
	/// </summary>
	public void SelectButtonLoad(GameObject button)
	{
		int whichButton = loadSelectButtons.IndexOf(button);

		if (SelectButtonColorsLoad.Contains(buttonSelectedColor))
		{
			loadSelectButtons[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)].gameObject.GetComponent<Image>().color = buttonUnSelectedColor;
			SelectButtonColorsLoad[SelectButtonColorsLoad.IndexOf(buttonSelectedColor)] = buttonUnSelectedColor;

			loadSelectButtons[whichButton].gameObject.GetComponent<Image>().color = buttonSelectedColor;
			SelectButtonColorsLoad[whichButton] = buttonSelectedColor;
		}
		else
		{
			loadSelectButtons[whichButton].gameObject.GetComponent<Image>().color = buttonSelectedColor;
			SelectButtonColorsLoad[whichButton] = buttonSelectedColor;



		}
	}

	/// <summary>
	/// Save-list counterpart of SelectButtonLoad with the same one-selection rule; it also logs the
	/// clicked button's name and index.
	/// </summary>
	public void SelectButtonSave(GameObject button)
	{
		Debug.Log(button.name);

		int whichButton = saveSelectButtons.IndexOf(button);

		Debug.Log(whichButton);

		if (SelectButtonColorsSave.Contains(buttonSelectedColor))
		{
			saveSelectButtons[SelectButtonColorsSave.IndexOf(buttonSelectedColor)].gameObject.GetComponent<Image>().color = buttonUnSelectedColor;
			SelectButtonColorsSave[SelectButtonColorsSave.IndexOf(buttonSelectedColor)] = buttonUnSelectedColor;

			saveSelectButtons[whichButton].gameObject.GetComponent<Image>().color = buttonSelectedColor;
			SelectButtonColorsSave[whichButton] = buttonSelectedColor;
		}
		else
		{
			saveSelectButtons[whichButton].gameObject.GetComponent<Image>().color = buttonSelectedColor;
			SelectButtonColorsSave[whichButton] = buttonSelectedColor;

			
		}
	}

	#region Other functions
	/// <summary>
	/// Toggles the blinker every 0.8 s of real time, unaffected by Time.timeScale, until
	/// StopDialogueBlinker clears the flag.
	/// </summary>
	public IEnumerator StartDialogueBlinker()
	{
		dialogueBlinkerOn = true;
		float delay = 0.8f;

		while (dialogueBlinkerOn)
		{
			if (DialogueBlinker.activeSelf)
			{
				DialogueBlinker.SetActive(false);
			}
			else
			{
				DialogueBlinker.SetActive(true);
			}

			yield return new WaitForSecondsRealtime(delay);
		}
	}

	/// <summary>
	/// The loop wakes, sees the cleared flag and exits without toggling again, so hiding the
	/// blinker here leaves it off whichever phase it was in.
	/// </summary>
	public void StopDialogueBlinker()
	{
		dialogueBlinkerOn = false;
		DialogueBlinker.SetActive(false);
	}

    #region Escape Attempt
    /// <summary>
    /// Starts the first escape minigame: shows the Android joystick, plays sound 5, resets input
    /// values and hides the dialogue UI. The vine layer goes to y 50 and the arrow to the origin
    /// turned 180 degrees, then vines are spawned and VinesMoveDown starts.
    /// </summary>
    public void EscapeAttempt1()
	{
		if (Application.platform == RuntimePlatform.Android)
        {
			androidJoystick.SetActive(true);
		}

		audioManager.PlaySound(5);

		inputManager.ResetMinigameValues();

		speechBase.SetActive(false);
		storyImageBase.SetActive(false);

		vinesBaseTransform.localPosition = new Vector3(0f, 50f, 0f);
		minigameArrowPlayer.transform.localPosition = new Vector3(0f, 0f, 0f);
		minigameArrowPlayer.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
		EscapeAttObjects[0].SetActive(true);

		// Random.Range is drawn again on every loop test, so the loop ends at the first test whose
		// new draw is no more than the counter. Since the smallest draw is 3, at least 3 medium
		// vines spawn and at most 7; the close vines follow the same rule with 4 to 9.
		for (int meds = 0; meds < Random.Range(3, 8); meds++)
		{
			SpawnAVine(vineMediumColor);
		}
		for (int close = 0; close < Random.Range(4, 10); close++)
		{
			SpawnAVine(vineCloseColor);
		}


		StartCoroutine(VinesMoveDown());
	}

	/// <summary>
	/// One pass per frame: lowers the vine layer 0.6 units, then decides. Failure is tested first,
	/// so if both conditions hold in the same frame the attempt fails. With the arrow held at y 0
	/// the layer passes -220 after (50 + 220) / 0.6 = 450 frames, so the player must get the arrow
	/// below y -220 sooner. When inEscapeAttempt turns false the loop ends; otherwise it waits for
	/// the frame end and starts a new copy of itself, so vine speed depends on frame rate.
	/// </summary>
	private IEnumerator VinesMoveDown()
	{
		vinesBaseTransform.localPosition = new Vector3(0f, vinesBaseTransform.localPosition.y - 0.6f, 0f);

		if (vinesBaseTransform.transform.localPosition.y < minigameArrowPlayer.transform.localPosition.y - 220f)
		{
			Debug.Log("GO");
			speechBase.SetActive(true);
			storyImageBase.SetActive(true);
			
			dialogueController.FinishedEscapeAttempt(false);

			if(Application.platform == RuntimePlatform.Android)
            {
				androidJoystick.SetActive(false);
			}
			EscapeAttObjects[0].SetActive(false);
		}
		else if (minigameArrowPlayer.transform.localPosition.y < -220f)
		{
			Debug.Log("Success");
			speechBase.SetActive(true);
			storyImageBase.SetActive(true);
			
            dialogueController.FinishedEscapeAttempt(true);

            if (Application.platform == RuntimePlatform.Android)
            {
				androidJoystick.SetActive(false);
            }
            EscapeAttObjects[0].SetActive(false);
		}
		else if(!dialogueController.inEscapeAttempt)
        {
			if (Application.platform == RuntimePlatform.Android)
			{
				androidJoystick.SetActive(false);
			}
			yield break;
        }
		else
		{
			yield return new WaitForEndOfFrame();
			StartCoroutine(VinesMoveDown());
		}
	}

	/// <summary>
	/// Runs only while MazeVineWall1 is active in the hierarchy. Each frame moves the four vine
	/// walls 0.06 units further from their starting side along their own axis. Wall 1 starts at y
	/// -40 and passes -100 after (100 - 40) / 0.06 = 1000 frames, about 16.7 s at 60 frames per
	/// second, which starts MazeFailure; the loop is not restarted after that.
	/// </summary>
	private IEnumerator MazeCloseVines()
    {
        if (MazeVineWall1.activeInHierarchy)
        {
			MazeVineWall1.transform.localPosition = new Vector3(0f, MazeVineWall1.transform.localPosition.y - 0.06f, 0f);
			MazeVineWall2.transform.localPosition = new Vector3(MazeVineWall2.transform.localPosition.x - 0.06f, 0f, 0f);
			MazeVineWall3.transform.localPosition = new Vector3(0f, MazeVineWall3.transform.localPosition.y + 0.06f, 0f);
			MazeVineWall4.transform.localPosition = new Vector3(MazeVineWall4.transform.localPosition.x + 0.06f, 0f, 0f);

			if (MazeVineWall1.transform.localPosition.y < -100f)
			{
				StartCoroutine(MazeFailure());
			}
			else if (!dialogueController.inEscapeAttempt)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					androidJoystick.SetActive(false);
				}
				yield break;
			}
			else
			{
				yield return new WaitForEndOfFrame();
				StartCoroutine(MazeCloseVines());
			}
		}
        else
        {
			yield break;
        }
    }

	/// <summary>
	/// Picks one of four vine prefabs (the int overload of Random.Range(1, 5) returns 1 to 4, so
	/// the default case is never taken), places it at a random x within that prefab's range and a
	/// fixed y, scales it uniformly by 1 to 2, sets its animation speed to 0.5 to 1.1, tints it and
	/// moves it to sibling index 0.
	/// </summary>
	public void SpawnAVine(Color32 vineColor)
	{
		float newScale;

		switch (Random.Range(1, 5))
		{
			case 1:
				{
					GameObject newVine1 = Instantiate(animateVine1, vinesBaseTransform);

					newVine1.transform.localPosition = new Vector3(Random.Range(-178, 178), 188.42f, 0f);

					newScale = Random.Range(1f, 2f);

					newVine1.transform.localScale = new Vector3(newScale, newScale, 1f);

					newVine1.GetComponent<Animator>().speed = Random.Range(0.5f, 1.1f);
					newVine1.GetComponent<Image>().color = vineColor;

					newVine1.transform.SetSiblingIndex(0);
					newVine1.SetActive(true);
					break;
				}
			case 2:
				{
					GameObject newVine2 = Instantiate(animateVine2, vinesBaseTransform);

					newVine2.transform.localPosition = new Vector3(Random.Range(-165, 165), 181.4f, 0f);

					newScale = Random.Range(1f, 2f);

					newVine2.transform.localScale = new Vector3(newScale, newScale, 1f);

					newVine2.GetComponent<Animator>().speed = Random.Range(0.5f, 1.1f);
					newVine2.GetComponent<Image>().color = vineColor;

					newVine2.transform.SetSiblingIndex(0);
					newVine2.SetActive(true);
					break;
				}
			case 3:
				{
					GameObject newVine3 = Instantiate(animateVine3, vinesBaseTransform);

					newVine3.transform.localPosition = new Vector3(Random.Range(-190, 190), 191.7f, 0f);

					newScale = Random.Range(1f, 2f);

					newVine3.transform.localScale = new Vector3(newScale, newScale, 1f);

					newVine3.GetComponent<Animator>().speed = Random.Range(0.5f, 1.1f);
					newVine3.GetComponent<Image>().color = vineColor;

					newVine3.transform.SetSiblingIndex(0);
					newVine3.SetActive(true);
					break;
				}
			case 4:
				{
					GameObject newVine4 = Instantiate(animateVine4, vinesBaseTransform);

					newVine4.transform.localPosition = new Vector3(Random.Range(-167, 167), 174.2f, 0f);

					newScale = Random.Range(1f, 2f);

					newVine4.transform.localScale = new Vector3(newScale, newScale, 1f);

					newVine4.GetComponent<Animator>().speed = Random.Range(0.5f, 1.1f);
					newVine4.GetComponent<Image>().color = vineColor;

					newVine4.transform.SetSiblingIndex(0);
					newVine4.SetActive(true);
					break;
				}
			default:
				{
					break;
				}
		}
	}

	/// <summary>
	/// Starts the maze minigame: resets generator state, player, mask and vine walls, fills two
	/// wall grids with every wall present, and carves a random path outward from the centre cell
	/// "33". It then draws the maze, centres the player and starts the hazard watcher and the
	/// vine-wall loop.
	/// </summary>
	public void EscapeAttempt2()
	{
		if (Application.platform == RuntimePlatform.Android)
        {
			androidJoystick.SetActive(true);
        }

		audioManager.PlaySound(5);

		inputManager.ResetMinigameValues();

		speechBase.SetActive(false);
		storyImageBase.SetActive(false);

		EscapeAttObjects[1].SetActive(true);

		mazeValuesX.Clear();
		mazeValuesY.Clear();
		mazeLocationsTraversed.Clear();
		longestMazeWalkbacks.Clear();
		longestMazeWalkbacksLocations.Clear();
		mazeCurrentlocation = "33";
		mazeWalkbackCounter = 0;
		locationWhenStartedWalkingBack = "";

		mazeInRangeOfHazard = null;
		mazeCaughtInVine = false;

		// Puts the player's reaching child back at the player and re-enables the collider that
		// MazeEventController or MazeFailure switched off in an earlier run.
		minigameArrowPlayer2.transform.GetChild(0).GetChild(1).transform.localPosition = new Vector3(0f, 0f, 0f);
		minigameArrowPlayer2.GetComponentInChildren<PolygonCollider2D>().enabled = true;
		MazeMask.transform.localScale = new Vector2(2.91f, 2.91f);

		// No gravity and frozen rotation undo what MazeFailure sets for its tumble.
		minigameArrowPlayer2.GetComponent<Rigidbody2D>().gravityScale = 0f;
		minigameArrowPlayer2.GetComponent<Rigidbody2D>().freezeRotation = true;

		// The vine walls start 40 units out on each side; MazeCloseVines moves them from here.
		MazeVineWall1.transform.localPosition = new Vector3(0f, -40f, 0f);
		MazeVineWall2.transform.localPosition = new Vector3(-40f, 0f, 0f);
		MazeVineWall3.transform.localPosition = new Vector3(0f, 40f, 0f);
		MazeVineWall4.transform.localPosition = new Vector3(40f, 0f, 0f);

		MazeVineWall1.SetActive(true);
		MazeVineWall2.SetActive(true);
		MazeVineWall3.SetActive(true);
		MazeVineWall4.SetActive(true);

		// Three walk-back slots start at length 0 and location "", which PlaceHazardsAndExit reads
		// as unfilled.
		for (int mazeinit = 0; mazeinit < 3; mazeinit++)
		{
			longestMazeWalkbacks.Add(0);
		}

		for (int mazeinit = 0; mazeinit < 3; mazeinit++)
		{
			longestMazeWalkbacksLocations.Add("");
		}

		//Generate 5x5 maze using bool lists.
		for (int mazeinit = 0; mazeinit < 6; mazeinit++)
		{
			// Six boundaries by five cells in each list; all true means every cell starts fully
			// walled in.
			mazeValuesX.Add(new bool[] { true, true, true, true, true });
		}
		for (int mazeinit = 0; mazeinit < 6; mazeinit++)
		{
			mazeValuesY.Add(new bool[] { true, true, true, true, true });
		}

		// The centre is the first traversed cell, so the generator never re-enters it and a
		// walk-back can end there.
		mazeLocationsTraversed.Add("33");
		//Generate valid route through maze

		for (int loops = 0; loops < 100; loops++)
		{
			// Up to 100 steps. Direction 1 adds 1 to y, 2 adds 1 to x, 3 subtracts 1 from y and 4
			// subtracts 1 from x. Repeating FindNewMazeDirection with the same direction returns
			// the same answer and clears the same wall again, which changes nothing further.
			int whichDirection = Random.Range(1, 5);

			if (FindNewMazeDirection(whichDirection) != "fail" && FindNewMazeDirection(whichDirection) != "fail-wall")
			{
				mazeLocationsTraversed.Add(mazeCurrentlocation = FindNewMazeDirection(whichDirection));
			}
			else
			{

				// A blocked random pick at the centre ends generation at once; anywhere else the
				// other three directions are tried in order from 1 to 4.
				if (mazeCurrentlocation == "33")
				{
					break;
				}
				else
				{
					Debug.Log("Trying other directions");

					for (int otherDirections = 1; otherDirections < 5; otherDirections++)
					{
						if (otherDirections != whichDirection)
						{
							Debug.Log(otherDirections);

							if (FindNewMazeDirection(otherDirections) != "fail" && FindNewMazeDirection(otherDirections) != "fail-wall")
							{
								mazeLocationsTraversed.Add(mazeCurrentlocation = FindNewMazeDirection(otherDirections));

								// A new cell was reached through the other-direction search, so
								// the walk-back that led here is ranked into the top three.
								// Lengths [5, 3, 0] and a walk-back of 4 skip slot 0, shift slot 1
								// down to [5, 3, 3] and store 4 for [5, 4, 3]; a walk-back of 6
								// shifts both for [6, 5, 3]. A count of 0 ranks nowhere because
								// the test is strictly greater.
								for (int longestIndex = 0; longestIndex < 3; longestIndex++)
								{
									if (mazeWalkbackCounter > longestMazeWalkbacks[longestIndex])
									{
										if (longestIndex != 2)
										{
											if (longestMazeWalkbacks[longestIndex + 1] <= longestMazeWalkbacks[longestIndex])
											{
												if (longestIndex == 0 && longestMazeWalkbacks[longestIndex + 2] <= longestMazeWalkbacks[longestIndex + 1])
												{
													longestMazeWalkbacks[longestIndex + 2] = longestMazeWalkbacks[longestIndex + 1];
													longestMazeWalkbacksLocations[longestIndex + 2] = longestMazeWalkbacksLocations[longestIndex + 1];
												}
												longestMazeWalkbacks[longestIndex + 1] = longestMazeWalkbacks[longestIndex];
												longestMazeWalkbacksLocations[longestIndex + 1] = longestMazeWalkbacksLocations[longestIndex];
											}
											else
											{
												longestMazeWalkbacks[longestIndex + 1] = longestMazeWalkbacks[longestIndex];
												longestMazeWalkbacksLocations[longestIndex + 1] = longestMazeWalkbacksLocations[longestIndex];
											}
										}

										longestMazeWalkbacks[longestIndex] = mazeWalkbackCounter;
										longestMazeWalkbacksLocations[longestIndex] = locationWhenStartedWalkingBack;
										locationWhenStartedWalkingBack = "";
										mazeWalkbackCounter = 0;
										break;
									}
								}
								// The counter is cleared even when the walk-back did not reach the
								// top three.
								mazeWalkbackCounter = 0;

								break;
							}
						}

						//Check if there any next locations, if not...
						if (otherDirections == 4)
						{
							// Reached on the last pass only when no open direction was found: the
							// generator steps back one entry, counting the step and remembering
							// where the walk-back began.
							Debug.Log("Walking back..");

							mazeWalkbackCounter++;

							if (locationWhenStartedWalkingBack == "")
							{
								locationWhenStartedWalkingBack = mazeCurrentlocation;
							}

							// Stepping back onto the centre ranks the walk-back here with the same
							// top-three insertion as above; from the centre, the other-direction
							// search that also ranks is never tried, so without this a walk-back
							// ending at "33" would not be recorded.
							if (mazeLocationsTraversed[mazeLocationsTraversed.IndexOf(mazeCurrentlocation) - 1] == "33")
							{
								for (int longestIndex = 0; longestIndex < 3; longestIndex++)
								{
									if (mazeWalkbackCounter > longestMazeWalkbacks[longestIndex])
									{
										if (longestIndex != 2)
										{
											if (longestMazeWalkbacks[longestIndex + 1] <= longestMazeWalkbacks[longestIndex])
											{
												if (longestIndex == 0 && longestMazeWalkbacks[longestIndex + 2] <= longestMazeWalkbacks[longestIndex + 1])
												{
													longestMazeWalkbacks[longestIndex + 2] = longestMazeWalkbacks[longestIndex + 1];
													longestMazeWalkbacksLocations[longestIndex + 2] = longestMazeWalkbacksLocations[longestIndex + 1];
												}
												longestMazeWalkbacks[longestIndex + 1] = longestMazeWalkbacks[longestIndex];
												longestMazeWalkbacksLocations[longestIndex + 1] = longestMazeWalkbacksLocations[longestIndex];
											}
											else
											{
												longestMazeWalkbacks[longestIndex + 1] = longestMazeWalkbacks[longestIndex];
												longestMazeWalkbacksLocations[longestIndex + 1] = longestMazeWalkbacksLocations[longestIndex];
											}
										}

										longestMazeWalkbacks[longestIndex] = mazeWalkbackCounter;
										longestMazeWalkbacksLocations[longestIndex] = locationWhenStartedWalkingBack;
										locationWhenStartedWalkingBack = "";
										mazeWalkbackCounter = 0;
										break;
									}
								}
							}

							// Moves to the entry listed just before the current cell in
							// mazeLocationsTraversed.
							mazeCurrentlocation = mazeLocationsTraversed[mazeLocationsTraversed.IndexOf(mazeCurrentlocation) - 1];
						}
					}
				}
			}


		}
		// The walls still true after carving are drawn, followed by the exit and hazards; the
		// player and maze base are then centred and the two loops started.
		BuildMaze();

		minigameArrowPlayer2.transform.localPosition = new Vector3(0f, 0f, 0f);
		MazeEscapeAttemptBaseTransform.localPosition = new Vector3(0f, 0f, 0f);

		minigameArrowPlayer2.SetActive(true);

		StartCoroutine(MazeEventController());
		StartCoroutine(MazeCloseVines());
	}

	/// <summary>
	/// Returns the neighbouring cell in the given direction as a new "xy" string and clears the
	/// wall between, or a failure string, "fail" or "fail-wall", when the step would leave the grid
	/// or the neighbour is already in mazeLocationsTraversed; the caller treats both failure
	/// strings alike. It reads mazeCurrentlocation but never changes it. From "33", direction 1
	/// gives '3' + "4" = "34" and clears mazeValuesX[3][2].
	/// </summary>
	public string FindNewMazeDirection(int direction)
    {
        switch (direction)
        {
			case 1:
				{
					// Direction 1 is refused in row 5; each direction checks the one edge digit it
					// would cross, so the outer boundary walls are never cleared.
					if (mazeCurrentlocation.ToCharArray()[1] != '5')
					{
						switch (mazeCurrentlocation.ToCharArray()[1])
						{
							case '1':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "2"))
									{
										DestroyMazeWall(1);
										return mazeCurrentlocation.ToCharArray()[0] + "2";
									}
									else
									{
										return "fail-wall";
									}
								}
							case '2':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "3"))
									{
										DestroyMazeWall(1);
										return mazeCurrentlocation.ToCharArray()[0] + "3";
									}
									else
									{
										return "fail-wall";
									}
								}
							case '3':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "4"))
									{
										DestroyMazeWall(1);
										return mazeCurrentlocation.ToCharArray()[0] + "4";
									}
									else
									{
										return "fail-wall";
									}
								}
							case '4':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "5"))
									{
										DestroyMazeWall(1);
										return mazeCurrentlocation.ToCharArray()[0] + "5";
									}
									else
									{
										return "fail-wall";
									}
								}
						}
					}
					return "fail";
				}
			case 2:
				{
					if (mazeCurrentlocation.ToCharArray()[0] != '5')
					{
						switch (mazeCurrentlocation.ToCharArray()[0])
						{
							case '1':
								{
									if (!mazeLocationsTraversed.Contains("2" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(2);
										return "2" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";

									}
								}
							case '2':
								{
									if (!mazeLocationsTraversed.Contains("3" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(2);
										return "3" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
							case '3':
								{
									if (!mazeLocationsTraversed.Contains("4" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(2);
										return "4" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
							case '4':
								{
									if (!mazeLocationsTraversed.Contains("5" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(2);
										return "5" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
						}

					}
					return "fail";
				}
			case 3:
				{
					if (mazeCurrentlocation.ToCharArray()[1] != '1')
					{
						switch (mazeCurrentlocation.ToCharArray()[1])
						{
							case '2':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "1"))
									{
										DestroyMazeWall(3);
										return mazeCurrentlocation.ToCharArray()[0] + "1";
									}
									else
									{
										return "fail-wall";
									}
								}
							case '3':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "2"))
									{
										DestroyMazeWall(3);
										return mazeCurrentlocation.ToCharArray()[0] + "2";
									}
									else
									{
										break;
									}
								}
							case '4':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "3"))
									{
										DestroyMazeWall(3);
										return mazeCurrentlocation.ToCharArray()[0] + "3";
									}
									else
									{
										return "fail-wall";
									}
								}
							case '5':
								{
									if (!mazeLocationsTraversed.Contains(mazeCurrentlocation.ToCharArray()[0] + "4"))
									{
										DestroyMazeWall(3);
										return mazeCurrentlocation.ToCharArray()[0] + "4";
									}
									else
									{
										return "fail-wall";
									}
								}
						}
					}
					return "fail";
				}
			case 4:
				{
					if (mazeCurrentlocation.ToCharArray()[0] != '1')
					{
						switch (mazeCurrentlocation.ToCharArray()[0])
						{
							case '2':
								{
									if (!mazeLocationsTraversed.Contains("1" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(4);
										return "1" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
							case '3':
								{
									if (!mazeLocationsTraversed.Contains("2" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(4);
										return "2" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
							case '4':
								{
									if (!mazeLocationsTraversed.Contains("3" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(4);
										return "3" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
							case '5':
								{
									if (!mazeLocationsTraversed.Contains("4" + mazeCurrentlocation.ToCharArray()[1]))
									{
										DestroyMazeWall(4);
										return "4" + mazeCurrentlocation.ToCharArray()[1];
									}
									else
									{
										return "fail-wall";
									}
								}
						}
					}
					return "fail";
				}
			default:
				return "fail";
		}
	}

	/// <summary>
	/// Clears the wall between mazeCurrentlocation and its neighbour, converting the 1-based digits
	/// to 0-based indexes. For "23" (x 1, y 2): direction 1 clears mazeValuesX[3][1], 3 clears
	/// mazeValuesX[2][1], 2 clears mazeValuesY[2][2] and 4 clears mazeValuesY[1][2]. It must run
	/// while mazeCurrentlocation still names the cell being left, which is why FindNewMazeDirection
	/// calls it before the caller stores the new cell.
	/// </summary>
	public void DestroyMazeWall(int direction)
    {
        #region Find Characters
		int firstCharacter = int.Parse(mazeCurrentlocation.Substring(0,1)) - 1;
		int secondCharacter = int.Parse(mazeCurrentlocation.Substring(1, 1)) - 1;
		#endregion

		switch (direction)
		{
			case 1:
				{
					mazeValuesX[secondCharacter + 1][firstCharacter] = false;
					break;
				}
			case 2:
				{
					mazeValuesY[firstCharacter+1][secondCharacter] = false;
					break;
				}
			case 3:
				{
					mazeValuesX[secondCharacter][firstCharacter] = false;
					break;
				}
			case 4:
				{
					mazeValuesY[firstCharacter][secondCharacter] = false;
					break;
				}
			default:
				{
					break;
				}
		}
	}

	/// <summary>
	/// Redraws the maze from the grids, sizing everything from the square base's width; walls from
	/// an earlier attempt are destroyed first, since MazeWalls persists between attempts. With a
	/// base width of 500, cells are 100 wide, boundary i sits at -250 + 100i and cell j's centre at
	/// -200 + 100j; vertical walls are 25 by 100 and horizontal ones 100 by 25, with matching
	/// colliders.
	/// </summary>
	public void BuildMaze()
    {
		float baseSize = MazeEscapeAttemptBaseRectTransform.sizeDelta.x;

		//Destroy any maze images on the main object - replay scenes
		if (MazeWalls.Count > 0)
        {
            for (int mazeIndex = 0; mazeIndex < MazeWalls.Count; mazeIndex++)
            {
				Destroy(MazeWalls[mazeIndex]);
            }
			MazeWalls.Clear();
        }

		//Place vertical images..
        for (int mazeY = 0; mazeY < mazeValuesY.Count; mazeY++)
        {
            // Here mazeY is the boundary column and mazeX the row, so each vertical wall sits on
            // its boundary's x at the centre y of its cell.
            for (int mazeX = 0; mazeX < mazeValuesY[mazeY].Length; mazeX++)
            {
                if (mazeValuesY[mazeY][mazeX])
                {
                    //1st is to the left, 5th is to the right
                    MazeWalls.Add(Instantiate(MazeWallImage,new Vector3(), new Quaternion(), MazeEscapeAttemptBaseTransform));

					MazeWalls[MazeWalls.Count-1].transform.localPosition = new Vector3((((float)mazeY * (baseSize / 5)) - (baseSize/2)), (((float)mazeX * (baseSize/5)) - (baseSize/2)) + (baseSize/10), 0);
					MazeWalls[MazeWalls.Count - 1].GetComponent<RectTransform>().sizeDelta = new Vector3(baseSize / 20, baseSize / 5);
					MazeWalls[MazeWalls.Count - 1].GetComponent<BoxCollider2D>().size = new Vector3(baseSize / 20, baseSize / 5);
					MazeWalls[MazeWalls.Count - 1].SetActive(true);
				}
            }
        }

		//Place horizontal images..
		
		for (int mazeY = 0; mazeY < mazeValuesX.Count; mazeY++)
        {
            // Here mazeY is the boundary row and mazeX the column, so each horizontal wall sits at
            // its cell's centre x on the boundary's y.
            for (int mazeX = 0; mazeX < mazeValuesX[mazeY].Length; mazeX++)
            {
                if (mazeValuesX[mazeY][mazeX])
                {
					MazeWalls.Add(Instantiate(MazeWallImage, new Vector3(), new Quaternion(), MazeEscapeAttemptBaseTransform));
					//BaseSize / Max Vall List Units
					MazeWalls[MazeWalls.Count - 1].transform.localPosition = new Vector3((((float)mazeX * (baseSize / 5)) - (baseSize / 2)) + (baseSize / 10), (((float)mazeY * (baseSize / 5)) - (baseSize / 2)), 0);
					MazeWalls[MazeWalls.Count - 1].GetComponent<RectTransform>().sizeDelta = new Vector3(baseSize/5, baseSize/20);
					MazeWalls[MazeWalls.Count - 1].GetComponent<BoxCollider2D>().size = new Vector3(baseSize / 5, baseSize / 20);
					MazeWalls[MazeWalls.Count - 1].SetActive(true);
				}
            }
        }

		PlaceHazardsAndExit();

	}

	/// <summary>
	/// Destroys markers from an earlier attempt, counts the filled walk-back slots and places one
	/// marker per count at the centre of the recorded starting cell: the heart for slot 0, which is
	/// the exit, and a crack for later slots, which MazeEventController treats as hazards. The
	/// placing loop reads the first count slots in order.
	/// </summary>
	public void PlaceHazardsAndExit()
    {
		float baseSize = MazeEscapeAttemptBaseRectTransform.sizeDelta.x;

		//Destroy any maze images on the main object - replay scenes
		if (MazeVineExitAndHazards.Count > 0)
		{
			for (int hazardsExitIndex = 0; hazardsExitIndex < MazeVineExitAndHazards.Count; hazardsExitIndex++)
			{
				Destroy(MazeVineExitAndHazards[hazardsExitIndex]);
			}
			MazeVineExitAndHazards.Clear();
		}


		int count = 0;

		for (int count2 = 0; count2 < 3; count2++)
        {
            if (longestMazeWalkbacksLocations[count2] != "")
            {
				count++;
			}
        }

		for (int finds = 0; finds < count; finds++)
        {
			int firstCharacter = int.Parse(longestMazeWalkbacksLocations[finds].Substring(0, 1));
			int secondCharacter = int.Parse(longestMazeWalkbacksLocations[finds].Substring(1, 1));

			if (finds == 0) 
			{
				//Longest walkback is the exit, X area [0], Y area [1]
				MazeVineExitAndHazards.Add(Instantiate(MazeHeart, new Vector3(), new Quaternion(), MazeEscapeAttemptBaseTransform));
				// The digits are 1-based, so -base/2 - base/10 + digit * base/5 lands on the cell
				// centre: with base 500, digit 1 gives -250 - 50 + 100 = -200 and digit 3 gives 0,
				// the middle.
				MazeVineExitAndHazards[MazeVineExitAndHazards.Count - 1].transform.localPosition = new Vector3(-baseSize / 2f - baseSize / 10f + (firstCharacter * (baseSize / 5f)),
					-baseSize / 2f - baseSize / 10f + (secondCharacter * (baseSize / 5f)), 0f);

				MazeVineExitAndHazards[MazeVineExitAndHazards.Count - 1].SetActive(true);
			}
			else
            {
				MazeVineExitAndHazards.Add(Instantiate(MazeCrack, new Vector3(), new Quaternion(), MazeEscapeAttemptBaseTransform));
				MazeVineExitAndHazards[MazeVineExitAndHazards.Count - 1].transform.localPosition = new Vector3(-baseSize / 2f - baseSize / 10f + (firstCharacter * (baseSize / 5f)),
					-baseSize / 2f - baseSize / 10f + (secondCharacter * (baseSize / 5f)), 0f);

				MazeVineExitAndHazards[MazeVineExitAndHazards.Count - 1].SetActive(true);
			}

        }
        
    }

	/// <summary>
	/// Hazard and exit watcher, one pass per physics step, restarting itself each time. When
	/// caught, it drags the player's child 1 toward the tracking hazard, stretches the hazard's
	/// reaching child to the remaining distance and disables the player's collider. Otherwise it
	/// looks for a nearby hazard to track, attack or release, then checks the exit. Index 0 of
	/// MazeVineExitAndHazards is the heart, so the hazard loop starts at 1.
	/// </summary>
	private IEnumerator MazeEventController()
    {
        if (mazeCaughtInVine)
        {
			// MoveTowards moves at most 5 units per pass: from 40 units away the child reaches the
			// hazard on the 8th pass, where the under-2 test starts MazeFailure.
			minigameArrowPlayer2.transform.GetChild(0).GetChild(1).transform.position = Vector2.MoveTowards(minigameArrowPlayer2.transform.GetChild(0).GetChild(1).transform.position, mazeInRangeOfHazard.transform.position, 5f);
			mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta.x,
				Vector3.Distance(minigameArrowPlayer2.transform.GetChild(0).GetChild(1).transform.position, mazeInRangeOfHazard.transform.position));
			if (minigameArrowPlayer2.GetComponentInChildren<PolygonCollider2D>().enabled)
            {
				minigameArrowPlayer2.GetComponentInChildren<PolygonCollider2D>().enabled = false;
			}

            // Once MazeFailure starts, the watcher is not restarted.
            if (Vector3.Distance(minigameArrowPlayer2.transform.GetChild(0).GetChild(1).transform.position, mazeInRangeOfHazard.transform.position) < 2f)
            {
				StartCoroutine(MazeFailure());
            }
			else if (!dialogueController.inEscapeAttempt)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					androidJoystick.SetActive(false);
				}
				yield break;
			}
			else
			{
				yield return new WaitForFixedUpdate();
				StartCoroutine(MazeEventController());
			}
        }
        else
        {
			// Leaving the attempt stops the watcher before it touches any marker.
			if (!dialogueController.inEscapeAttempt)
			{
				yield break;
			}
            for (int vineAtk = 1; vineAtk < MazeVineExitAndHazards.Count; vineAtk++)
			{
				// A hazard only reacts when the player is within 20 units of it and farther than
				// sizeDelta.x / 40 from the maze base's position, 12.5 units for a 500-wide base,
				// so the player is left alone while still at the start.
				if (Vector3.Distance(minigameArrowPlayer2.transform.position, MazeVineExitAndHazards[vineAtk].transform.position) < 20f
					&& Vector3.Distance(minigameArrowPlayer2.transform.position, MazeEscapeAttemptBaseRectTransform.transform.position) > MazeEscapeAttemptBaseRectTransform.sizeDelta.x / 40f)
                {
					Debug.LogWarning(mazeInRangeOfHazard);
                    // The first pass in range only stores the hazard and waits half a second;
                    // later passes attack. The attack acts on mazeInRangeOfHazard, which can
                    // differ from the hazard just found in range.
                    if (mazeInRangeOfHazard != null)
                    {
						mazeInRangeOfHazard.transform.GetChild(0).gameObject.SetActive(false);
						mazeInRangeOfHazard.transform.GetChild(1).gameObject.SetActive(true);
						Debug.LogWarning("Attack");

						// The reaching child's height grows 3 units per physics step while the
						// player stays in range.
						mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector2(mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta.x, mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta.y + 3f);
							mazeInRangeOfHazard.transform.GetChild(1).GetComponent<BoxCollider2D>().size = new Vector2(mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta.x, mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta.y + 3f);


						// Atan2 gives the direction from the reaching child to the player; adding
						// 90 degrees turns the child's local down axis toward the player, so a
						// player straight to the right (atan2 of 0) gives a z rotation of 90.
						float AngleRad = Mathf.Atan2(minigameArrowPlayer2.transform.position.y - mazeInRangeOfHazard.transform.GetChild(1).transform.position.y, minigameArrowPlayer2.transform.position.x - mazeInRangeOfHazard.transform.GetChild(1).transform.position.x);
						float AngleDeg = (180 / Mathf.PI) * AngleRad;

						mazeInRangeOfHazard.transform.GetChild(1).transform.rotation = Quaternion.Euler(0, 0, AngleDeg + 90);

						yield return new WaitForFixedUpdate();
						StartCoroutine(MazeEventController());
						yield break;
					}
                    else
                    {
						Debug.LogWarning("I see you..");

						mazeInRangeOfHazard = MazeVineExitAndHazards[vineAtk];
						yield return new WaitForSeconds(.5f);
						StartCoroutine(MazeEventController());
						yield break;
					}
					
				}
				//If not in range of any vine
				else if (mazeInRangeOfHazard != null && vineAtk == MazeVineExitAndHazards.Count - 1)
				{
					// Release happens only on the last index: the hazard returns to its idle
					// image, its reaching child shrinks to 5 by 1 and loses its rotation, and the
					// watcher restarts at once instead of waiting for a physics step.
					Debug.LogWarning("Reset");
					mazeInRangeOfHazard.transform.GetChild(1).gameObject.SetActive(false);
					mazeInRangeOfHazard.transform.GetChild(0).gameObject.SetActive(true);
					mazeInRangeOfHazard.transform.GetChild(1).GetComponent<RectTransform>().sizeDelta = new Vector3(5, 1);
					mazeInRangeOfHazard.transform.GetChild(1).transform.eulerAngles = new Vector3(0, 0, 0);
					mazeInRangeOfHazard = null;
					StartCoroutine(MazeEventController());
					yield break;
				}
			}

			// The exit counts only within 5 units and while the player's collider is enabled, so a
			// player already caught or failing cannot also succeed.
			if(Vector3.Distance(minigameArrowPlayer2.transform.position, MazeVineExitAndHazards[0].transform.position) < 5f && minigameArrowPlayer2.GetComponentInChildren<PolygonCollider2D>().enabled)
            {
				Debug.LogWarning("Success");

				speechBase.SetActive(true);
				storyImageBase.SetActive(true);

				dialogueController.FinishedEscapeAttempt(true);

				if (Application.platform == RuntimePlatform.Android)
				{
					androidJoystick.SetActive(false);
				}
				EscapeAttObjects[1].SetActive(false);
				yield break;
			}
			else
			{
				yield return new WaitForFixedUpdate();
				StartCoroutine(MazeEventController());
			}
        }

	}

	/// <summary>
	/// Only sets the flag; the pull in MazeEventController takes mazeInRangeOfHazard as its target.
	/// </summary>
	public void MazeCaughtByVine()
    {
		mazeCaughtInVine = true;
    }

	/// <summary>
	/// Failure sequence: disables the collider, gives the player gravity, a random push and spin,
	/// then shrinks MazeMask from 2.91 toward 0 over 40 physics steps. The last step uses t =
	/// 39/40, so the mask ends at about 0.073 rather than exactly 0. Afterwards the vine walls are
	/// hidden, the dialogue UI returns and the failure is reported.
	/// </summary>
	public IEnumerator MazeFailure()
	{
		minigameArrowPlayer2.GetComponentInChildren<PolygonCollider2D>().enabled = false;

		minigameArrowPlayer2.GetComponent<Rigidbody2D>().gravityScale = 5f;
		minigameArrowPlayer2.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(-2000, 2000), Random.Range(1000, 3000)));
		minigameArrowPlayer2.GetComponent<Rigidbody2D>().freezeRotation = false;
		minigameArrowPlayer2.GetComponent<Rigidbody2D>().AddTorque(Random.Range(-150, 150));


		for (int timessoshoulddo = 0; timessoshoulddo < 40; timessoshoulddo++)
		{
			Debug.Log(timessoshoulddo);

			MazeMask.transform.localScale = Vector3.Lerp(new Vector3(2.91f, 2.91f, 1.259741f), new Vector3(0, 0, 1.259741f), (float)timessoshoulddo/40f);

			yield return new WaitForFixedUpdate();
		}

		MazeVineWall1.SetActive(false);
		MazeVineWall2.SetActive(false);
		MazeVineWall3.SetActive(false);
		MazeVineWall4.SetActive(false);

		speechBase.SetActive(true);
		storyImageBase.SetActive(true);
		if (Application.platform == RuntimePlatform.Android)
		{
			androidJoystick.SetActive(false);
		}

		dialogueController.FinishedEscapeAttempt(false);
		EscapeAttObjects[1].SetActive(false);
	}


	#endregion

	/// <summary>
	/// Shows or hides the first overlay. For types 0 to 3 the sprite and tint are fixed per type,
	/// and the alpha comes from characters 10 to 12 of the current message text: "128" there gives
	/// alpha 128 of 255. byte.Parse needs those characters to form a number from 0 to 255; other
	/// type values only activate the overlay.
	/// </summary>
	public void ScreenEffects1(bool onOrOff, int type)
	{
		if (onOrOff)
		{
			QD_Message dialogue = handler.GetMessage();

			Effects1.SetActive(true);
			switch (type)
			{
				case 0:
					{
						Effects1.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff002");
						//180,173,149 anger color
						Effects1.GetComponent<Image>().color = new Color32(180, 173, 149, byte.Parse(dialogue.MessageText.Substring(10, 3)));
						break;
					}
				case 1:
					{
						Effects1.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff001");
						Effects1.GetComponent<Image>().color = new Color32(180, 173, 149, byte.Parse(dialogue.MessageText.Substring(10, 3)));
						break;
					}
				case 2:
					{
						Effects1.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff000");
						Effects1.GetComponent<Image>().color = new Color32(52, 144, 52, byte.Parse(dialogue.MessageText.Substring(10, 3)));
						break;
					}
				case 3:
					{
						Effects1.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff000");
						Effects1.GetComponent<Image>().color = new Color32(135, 60, 60, byte.Parse(dialogue.MessageText.Substring(10, 3)));
						break;
					}
				default:
					{
						break;
					}
			}
		}
		else
		{
			Effects1.SetActive(false);
		}
	}

	/// <summary>
	/// Same as ScreenEffects1 for the second overlay, reading its alpha from characters 17 to 19 of
	/// the current message text, so the two alphas come from different parts of the same message.
	/// </summary>
	public void ScreenEffects2(bool onOrOff, int type)
	{
		if (onOrOff)
		{
			QD_Message dialogue = handler.GetMessage();

			Effects2.SetActive(true);
			switch (type)
			{
				case 0:
					{
						Effects2.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff002");
						Effects2.GetComponent<Image>().color = new Color32(180, 173, 149, byte.Parse(dialogue.MessageText.Substring(17, 3)));
						break;
					}
				case 1:
					{
						Effects2.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff001");
						Effects2.GetComponent<Image>().color = new Color32(180, 173, 149, byte.Parse(dialogue.MessageText.Substring(17, 3)));
						break;
					}
				case 2:
					{
						Effects2.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff000");
						Effects2.GetComponent<Image>().color = new Color32(52, 144, 52, byte.Parse(dialogue.MessageText.Substring(17, 3)));
						break;
					}
				case 3:
					{
						Effects2.GetComponent<Image>().sprite = Resources.Load<Sprite>("Effects/eff000");
						Effects2.GetComponent<Image>().color = new Color32(135, 60, 60, byte.Parse(dialogue.MessageText.Substring(17, 3)));
						break;
					}
				default:
					{
						break;
					}
			}
		}
		else
		{
			Effects2.SetActive(false);
		}
	}

	public void EscAttAlert(bool onOrOff)
    {
        if (onOrOff)
        {
			EscapeAttWarning.SetActive(true);
		}
		else
		{
			EscapeAttWarning.SetActive(false);
		}
    }

	/// <summary>
	/// First opening screen: fades the black image in over 1.5 s, then after 1 s fades in the
	/// screen's text, image and two buttons with the buttons disabled, enabling them once those
	/// fades finish, 2.5 s after the start.
	/// </summary>
	public IEnumerator Opening18Screen()
    {
		StartCoroutine(FadeImage(false, 1.5f, fadeToBlackImage.GetComponent<Image>()));
		fadeToBlackImage.SetActive(true);

		yield return new WaitForSeconds(1f);

		screen18ButtonQuit.GetComponent<Button>().enabled = false;
		screen18ButtonOk.GetComponent<Button>().enabled = false;


		StartCoroutine(FadeText(false, 1.5f, screen18Text.GetComponent<TextMeshProUGUI>()));
		screen18Text.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, screen18Image.GetComponent<Image>()));
		screen18Image.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, screen18ButtonOk.GetComponent<Image>()));
		screen18ButtonOk.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, screen18ButtonQuit.GetComponent<Image>()));
		screen18ButtonQuit.SetActive(true);

		yield return new WaitForSeconds(1.5f);

		screen18ButtonQuit.GetComponent<Button>().enabled = true;
		screen18ButtonOk.GetComponent<Button>().enabled = true;
	}

	public void OpeningEscAttReminderScreenButton()
    {
		StartCoroutine(OpeningEscAttReminderScreen());
    }

	/// <summary>
	/// Locks the first screen's buttons, fades its four pieces out over 1.5 s and deactivates them,
	/// then fades in the reminder screen with its OK button disabled until that 1.5 s fade
	/// completes. The black image from Opening18Screen stays up underneath.
	/// </summary>
	public IEnumerator OpeningEscAttReminderScreen()
    {
		screen18ButtonQuit.GetComponent<Button>().enabled = false;
		screen18ButtonOk.GetComponent<Button>().enabled = false;


		StartCoroutine(FadeText(true, 1.5f, screen18Text.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeImage(true, 1.5f, screen18Image.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, screen18ButtonOk.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, screen18ButtonQuit.GetComponent<Image>()));

		yield return new WaitForSeconds(1.5f);

		screen18Text.SetActive(false);
		screen18Image.SetActive(false);
		screen18ButtonOk.SetActive(false);
		screen18ButtonQuit.SetActive(false);

		EscAttReminderScreenButtonOk.GetComponent<Button>().enabled = false;

		StartCoroutine(FadeImage(false, 1.5f, EscAttReminderScreenImage1.GetComponent<Image>()));
		EscAttReminderScreenImage1.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, EscAttReminderScreenText1.GetComponent<TextMeshProUGUI>()));
		EscAttReminderScreenText1.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, EscAttReminderScreenText2.GetComponent<TextMeshProUGUI>()));
		EscAttReminderScreenText2.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, EscAttReminderScreenImage2.GetComponent<Image>()));
		EscAttReminderScreenImage2.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, EscAttReminderScreenImage3.GetComponent<Image>()));
		EscAttReminderScreenImage3.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, EscAttReminderScreenButtonOk.GetComponent<Image>()));
		EscAttReminderScreenButtonOk.SetActive(true);

		yield return new WaitForSeconds(1.5f);

		EscAttReminderScreenButtonOk.GetComponent<Button>().enabled = true;
	}

	public void OpeningTitleButton()
    {
		StartCoroutine(OpeningTitle());
	}

	/// <summary>
	/// Fades the reminder out, shows the title over the black image and hides the main menu, adds
	/// leaves and chapter text after 1 s and fades all three out 2 s later. Black starts fading
	/// 0.75 s after that over 2 s; FadeImage starts its alpha at 2, so the screen stays fully dark
	/// for the first second and StartChapter(1), 0.75 s in, runs while covered. The black image is
	/// deactivated 2 s later, after its fade has ended.
	/// </summary>
	public IEnumerator OpeningTitle()
    {
		EscAttReminderScreenButtonOk.GetComponent<Button>().enabled = false;

		StartCoroutine(FadeImage(true, 1.5f, EscAttReminderScreenImage1.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, EscAttReminderScreenText1.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeText(true, 1.5f, EscAttReminderScreenText2.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeImage(true, 1.5f, EscAttReminderScreenImage2.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, EscAttReminderScreenImage3.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, EscAttReminderScreenButtonOk.GetComponent<Image>()));

		yield return new WaitForSeconds(1.5f);

		EscAttReminderScreenImage1.SetActive(false);
		EscAttReminderScreenText1.SetActive(false);
		EscAttReminderScreenText2.SetActive(false);
		EscAttReminderScreenImage2.SetActive(false);
		EscAttReminderScreenImage3.SetActive(false);
		EscAttReminderScreenButtonOk.SetActive(false);

		StartCoroutine(FadeImage(false, 1.5f, title.GetComponent<Image>()));
		title.SetActive(true);

		mainMenuBase.SetActive(false);

		yield return new WaitForSeconds(1f);

		StartCoroutine(FadeImage(false, 1.5f, titleLeaves.GetComponent<Image>()));
		titleLeaves.SetActive(true);
		StartCoroutine(FadeText(false, 1.5f, titleChapterText.GetComponent<TextMeshProUGUI>()));
		titleChapterText.SetActive(true);

		yield return new WaitForSeconds(2f);

		StartCoroutine(FadeImage(true, 1.5f, title.GetComponent<Image>()));
		StartCoroutine(FadeImage(true, 1.5f, titleLeaves.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, titleChapterText.GetComponent<TextMeshProUGUI>()));

		yield return new WaitForSeconds(.75f);

		StartCoroutine(FadeImage(true, 2f, fadeToBlackImage.GetComponent<Image>()));

		yield return new WaitForSeconds(.75f);

		title.SetActive(false);
		titleLeaves.SetActive(false);
		titleChapterText.SetActive(false);

		StartChapter(1);

		yield return new WaitForSeconds(2f);

		fadeToBlackImage.SetActive(false);
	}

	/// <summary>
	/// Chapter-change cinematic: fades black, chapter text and leaves in, holds 2 s, fades them out
	/// and calls dialogueController.Chapter1B one second into the 1.5 s fade-out, when the black
	/// image's alpha has dropped to about 0.5. Everything is deactivated once the fades end and
	/// inCinematic is cleared.
	/// </summary>
	public IEnumerator Chapter1bScreen()
    {
		dialogueController.inCinematic = true;

		StartCoroutine(FadeImage(false, 1.5f, fadeToBlackImage.GetComponent<Image>()));
		fadeToBlackImage.SetActive(true);

		yield return new WaitForSeconds(1f);

		StartCoroutine(FadeText(false, 1.5f, chaperScreenText.GetComponent<TextMeshProUGUI>()));
		chaperScreenText.SetActive(true);
		StartCoroutine(FadeImage(false, 1.5f, chaperScreenLeaves.GetComponent<Image>()));
		chaperScreenLeaves.SetActive(true);

		yield return new WaitForSeconds(2f);

		StartCoroutine(FadeImage(true, 1.5f, fadeToBlackImage.GetComponent<Image>()));
		StartCoroutine(FadeText(true, 1.5f, chaperScreenText.GetComponent<TextMeshProUGUI>()));
		StartCoroutine(FadeImage(true, 1.5f, chaperScreenLeaves.GetComponent<Image>()));

		yield return new WaitForSeconds(1f);

		dialogueController.Chapter1B();

		yield return new WaitForSeconds(1.5f);

		fadeToBlackImage.SetActive(false);
		chaperScreenText.SetActive(false);
		chaperScreenLeaves.SetActive(false);

		dialogueController.inCinematic = false;
	}

	/// <summary>
	/// Steps an image's alpha by Time.deltaTime once per frame, keeping its RGB. Fading in counts
	/// from 0 up to time and fading out from time down to 0; UI colours are clamped at 1, so with
	/// time 1.5 the visible change takes one second. The last alpha set lies within one frame's
	/// deltaTime of the end rather than exactly on it, which is why callers deactivate objects
	/// after fading them out.
	/// </summary>
	private IEnumerator FadeImage(bool fadeAway, float time, Image img)
	{
		if (fadeAway)
		{
			for (float i = time; i >= 0; i -= Time.deltaTime)
			{
				// set color with i as alpha
				img.color = new Color(img.color.r, img.color.g, img.color.b, i);
				yield return null;
			}
		}
		else
		{
			for (float i = 0; i <= time; i += Time.deltaTime)
			{
				// set color with i as alpha
				img.color = new Color(img.color.r, img.color.g, img.color.b, i);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Text counterpart of FadeImage with the same alpha ramp and the same small leftover alpha
	/// after fading out.
	/// </summary>
	private IEnumerator FadeText(bool fadeAway, float time, TextMeshProUGUI tmp)
	{
		if (fadeAway)
		{
			for (float i = time; i >= 0; i -= Time.deltaTime)
			{
				// set color with i as alpha
				tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, i);
				yield return null;
			}
		}
		else
		{
			for (float i = 0; i <= time; i += Time.deltaTime)
			{
				// set color with i as alpha
				tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, i);
				yield return null;
			}
		}
	}
	#endregion
}
