// The start: builds in code the scene that the engine would load from the scene file, with every
// object the scripts' public fields name, their children, and the buttons wired to the menus.
using System.Collections.Generic;
using SoldeRel.QuantumDialogue;
using SoldeRel.QuantumDialogue.Demo;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Holds the main components built by Build for any caller that needs them. Program ignores the
/// returned instance.
/// </summary>
public class Scene
{
    public UI_Controller ui;
    public DialogueController dialogue;
    public QD_DialogueHandler handler;
    public VariableHandler variables;
    public Save save;
    public InputManager input;
    public AudioMixer mixer;

    /// <summary>
    /// Forgets the previous world and builds the scene; its components start on the first frame.
    /// </summary>
    public static Scene Build()
    {
        // Clears the previous world, so Build can run again for a fresh game.
        Engine.Reset();
        Scene s = new Scene();
        GameObject camera = new GameObject("Main Camera");
        // The UI controller lives on the camera object. The game-logic components on the next
        // lines share one manager object.
        UI_Controller ui = s.ui = camera.AddComponent<UI_Controller>();
        GameObject manager = new GameObject("GameManager");
        DialogueController dc = s.dialogue = manager.AddComponent<DialogueController>();
        QD_DialogueHandler handler = s.handler = manager.AddComponent<QD_DialogueHandler>();
        VariableHandler variables = s.variables = manager.AddComponent<VariableHandler>();
        Save save = s.save = manager.AddComponent<Save>();
        Load load = manager.AddComponent<Load>();
        InputManager input = s.input = manager.AddComponent<InputManager>();
        SettingsMenu settings = manager.AddComponent<SettingsMenu>();
        manager.AddComponent<LimitFPS>();
        new GameObject("FPS").AddComponent<Fps>();
        AudioManager audio = new GameObject("Audio").AddComponent<AudioManager>();
        // Two separate sources are used, named Rain and Sounds.
        audio.audioSource = new GameObject("Rain").AddComponent<AudioSource>();
        audio.audioSource2 = new GameObject("Sounds").AddComponent<AudioSource>();
        // One mixer exposes MasterVolume at 0. That value lies inside the volume slider's range of
        // -80 to 20 set below.
        AudioMixer mixer = s.mixer = ScriptableObject.CreateInstance<AudioMixer>();
        mixer.name = "Master";
        mixer.Expose("MasterVolume", 0);

        // Index 0 is Chapter1. Each path is loaded from files under the Resources root, and a path
        // with no file gives a null entry.
        handler.dialogueList = new List<QD_Dialogue> { Resources.Load<QD_Dialogue>("Dialogue/Chapter1"), Resources.Load<QD_Dialogue>("Dialogue/Chapter1B") };

        // The canvas has no parent, so it sits at the root and is the ancestor of every UI object
        // built after it.
        Transform canvas = Ui("Canvas", null).transform;

        // Story
        ui.storyImageBase = Ui("StoryImage", canvas, false);
        // The story image sits inside StoryImage, so it shows only once that base is activated.
        dc.mainStoryImage = Img("MainStoryImage", ui.storyImageBase.transform, null);
        ui.Effects1 = Img("Effects1", canvas, null, false).gameObject;
        ui.Effects2 = Img("Effects2", canvas, null, false).gameObject;
        ui.speechBase = Ui("SpeechBase", canvas, false);
        dc.messageText = Text("MessageText", ui.speechBase.transform, "");
        // TextOn and messageTextScript are the same component on the message text.
        dc.TextOn = dc.messageTextScript = dc.messageText.gameObject.AddComponent<TextOn>();
        dc.TextOn.ui_Controller = ui;
        ui.DialogueBlinker = Img("DialogueBlinker", ui.speechBase.transform, "blinker").gameObject;
        dc.choices = Ui("Choices", ui.speechBase.transform).transform;
        // The choice template starts inactive and uses the choice sprite. Its click calls Select
        // on its own myQD_ChoiceButton, which points back to the dialogue controller.
        dc.choiceTemplate = Btn("ChoiceTemplate", dc.choices, "", null, false, "choice");
        myQD_ChoiceButton choiceButton = dc.choiceTemplate.AddComponent<myQD_ChoiceButton>();
        choiceButton.myController = dc;
        dc.choiceTemplate.GetComponent<Button>().onClick.AddPersistentListener(choiceButton.Select);
        // The greyed template is an image with a Label child and no Button component, so it cannot
        // be clicked.
        dc.grayedChoiceTemplate = Img("GrayedChoiceTemplate", dc.choices, "choice-greyed", false).gameObject;
        Text("Label", dc.grayedChoiceTemplate.transform, "");
        ui.inventoryButton = Btn("InventoryButton", ui.speechBase.transform, "Inventory", ui.OpenCloseInventory);
        ui.EscapeAttWarning = Img("EscapeAttWarning", canvas, "escape-warning", false).gameObject;
        ui.inGameMenuButton = Btn("InGameMenuButton", canvas, "Menu", ui.OpenCloseInGameMenu, false);
        // The back button passes -1, while the gallery folders pass 0 to 5.
        ui.gallerySceneBackButton = Btn("GallerySceneBack", canvas, "Back", () => ui.OpenCloseGalleryScene(-1), false);

        // Menus
        ui.inGameMenuBase = Ui("InGameMenu", canvas, false);
        Btn("InGameSave", ui.inGameMenuBase.transform, "Save", ui.OpenCloseSave);
        Btn("InGameInventory", ui.inGameMenuBase.transform, "Inventory", ui.OpenCloseInventory);
        Btn("InGamePreferences", ui.inGameMenuBase.transform, "Preferences", ui.OpenClosePreferences);
        // Each of these buttons passes its own MessageBox code: 4 here, 5 to clear data, 1 to
        // delete, 0 to load from the save menu.
        Btn("InGameMainMenu", ui.inGameMenuBase.transform, "Return to main menu", () => ui.MessageBox(4));
        Btn("InGameClose", ui.inGameMenuBase.transform, "Close", ui.OpenCloseInGameMenu);

        // MainMenu is the only canvas child created active, so it is the first screen shown.
        ui.mainMenuBase = Ui("MainMenu", canvas);
        Btn("NewGame", ui.mainMenuBase.transform, "New Game", ui.NewGame);
        Btn("MainLoad", ui.mainMenuBase.transform, "Load", ui.OpenCloseLoad);
        Btn("MainGallery", ui.mainMenuBase.transform, "Gallery", ui.OpenCloseGallery);
        Btn("MainPreferences", ui.mainMenuBase.transform, "Preferences", ui.OpenClosePreferences);
        Btn("ClearSaveData", ui.mainMenuBase.transform, "Clear Save Data", () => ui.MessageBox(5));
        Btn("MainQuit", ui.mainMenuBase.transform, "Quit", ui.Quit);

        ui.loadMenuBase = Ui("LoadMenu", canvas, false);
        // The scrollbar is added to the menu object itself, not to a child.
        ui.loadScrollbar = ui.loadMenuBase.AddComponent<Scrollbar>();
        ui.loadUISelectButtonParent = Ui("LoadList", ui.loadMenuBase.transform);
        // The slot template is an inactive child of the menu, separate from LoadList, the parent
        // the list buttons go under.
        ui.loadUIButtonPrefab = Slot("LoadSlot", ui.loadMenuBase.transform, ui.SelectButtonLoad);
        Btn("LoadMenuLoad", ui.loadMenuBase.transform, "Load", ui.LoadGame);
        Btn("LoadMenuDelete", ui.loadMenuBase.transform, "Delete", () => ui.MessageBox(1));
        Btn("LoadMenuBack", ui.loadMenuBase.transform, "Back", ui.OpenCloseLoad);

        ui.saveMenuBase = Ui("SaveMenu", canvas, false);
        ui.saveScrollbar = ui.saveMenuBase.AddComponent<Scrollbar>();
        ui.saveUISelectButtonParent = Ui("SaveList", ui.saveMenuBase.transform);
        ui.saveUIButtonPrefab = Slot("SaveSlot", ui.saveMenuBase.transform, ui.SelectButtonSave);
        Btn("SaveMenuSave", ui.saveMenuBase.transform, "Save", ui.SaveGame);
        Btn("SaveMenuLoad", ui.saveMenuBase.transform, "Load", () => ui.MessageBox(0));
        Btn("SaveMenuDelete", ui.saveMenuBase.transform, "Delete", () => ui.MessageBox(1));
        Btn("SaveMenuBack", ui.saveMenuBase.transform, "Back", ui.OpenCloseSave);

        ui.galleryBase = Ui("Gallery", canvas, false);
        // Creates six gallery folders.
        for (int i = 0; i < 6; i++)
        {
            // Copying i gives each lambda its own index. Without the copy, every folder would see
            // the shared loop variable and pass 6.
            int folder = i;
            GameObject f = Btn("Folder" + i, ui.galleryBase.transform, null, () => ui.OpenCloseGalleryScene(folder), true, "folder");
            // The cover carries a lock image and a "???" title. The folder has no label, so Cover
            // becomes its child 0.
            Transform cover = Img("Cover", f.transform, null).transform;
            Img("Lock", cover, "lock");
            Text("Title", cover, "???");
            ui.galleryFolders.Add(f);
        }
        Btn("GalleryBack", ui.galleryBase.transform, "Back", ui.OpenCloseGallery);

        ui.preferencesMenuBase = Ui("Preferences", canvas, false);
        ui.preferencesScrollbar = ui.preferencesMenuBase.AddComponent<Scrollbar>();
        Text("VolumeLabel", ui.preferencesMenuBase.transform, "Volume");
        // The slider runs from -80 to 20, and its changes go to settings.SetVolume.
        ui.masterVolumeSlider = Ui("MasterVolume", ui.preferencesMenuBase.transform).AddComponent<Slider>();
        ui.masterVolumeSlider.minValue = -80;
        ui.masterVolumeSlider.maxValue = 20;
        ui.masterVolumeSlider.onValueChanged.AddPersistentListener(settings.SetVolume);
        Text("FullScreenLabel", ui.preferencesMenuBase.transform, "Full screen");
        ui.settingsMenuToggle = Ui("FullScreen", ui.preferencesMenuBase.transform).AddComponent<Toggle>();
        ui.settingsMenuToggle.onValueChanged.AddPersistentListener(settings.SetFullscreen);
        Text("ResolutionLabel", ui.preferencesMenuBase.transform, "Resolution");
        settings.resolutionDropdown = Ui("Resolution", ui.preferencesMenuBase.transform).AddComponent<TMP_Dropdown>();
        settings.resolutionDropdown.onValueChanged.AddPersistentListener(settings.SetResolution);
        // There are eight entries. The first is the word "Resolution", not a size.
        settings.DropdownResolutions = new List<string> { "Resolution", "1920 x 1080", "1600 x 900", "1366 x 768", "1280 x 720", "960 x 540", "854 x 480", "640 x 360" };
        // Settings and Save share the one mixer created above.
        settings.audioMixer = save.masterAudioMixer = mixer;
        Btn("PreferencesBack", ui.preferencesMenuBase.transform, "Back", ui.OpenClosePreferences);

        ui.inventoryMenuBase = Ui("Inventory", canvas, false);
        ui.inventoryScrollbar = ui.inventoryMenuBase.AddComponent<Scrollbar>();
        string[] items = { "Documents", "Flashlight", "Pocket Knife", "Crumpled Note" };
        for (int i = 0; i < items.Length; i++)
        {
            int slot = i;
            // Item 0 opens the documents menu, and the others call ClickInventoryItem with their
            // slot. The cast gives the conditional a common type for a method group and a lambda.
            ui.inventoryMenuItems.Add(Btn("InventoryItem" + i, ui.inventoryMenuBase.transform, items[i], i == 0 ? (UnityAction)ui.OpenCloseDocuments : () => ui.ClickInventoryItem(slot)));
        }
        ui.inventoryMenuTitle = Text("InventoryTitle", ui.inventoryMenuBase.transform, "");
        ui.inventoryMenuDesc = Text("InventoryDescription", ui.inventoryMenuBase.transform, "");
        Btn("InventoryBack", ui.inventoryMenuBase.transform, "Back", ui.OpenCloseInventory);

        ui.documentsMenuBase = Ui("Documents", canvas, false);
        ui.documentsScrollbar1 = ui.documentsMenuBase.AddComponent<Scrollbar>();
        ui.documentsScrollbar2 = Ui("DocumentTextScroll", ui.documentsMenuBase.transform).AddComponent<Scrollbar>();
        for (int i = 0; i < 4; i++)
        {
            // This is the same per-iteration copy as in the folder loop, so document i passes i.
            int document = i;
            ui.DocumentsMenuButtons.Add(Btn("Document" + i, ui.documentsMenuBase.transform, "", () => ui.ClickDocument(document)));
        }
        ui.documentMenuText = Text("DocumentText", ui.documentsMenuBase.transform, "");
        Btn("DocumentsBack", ui.documentsMenuBase.transform, "Back", ui.OpenCloseDocuments);

        ui.msgBoxBase = Ui("MessageBox", canvas, false);
        ui.msgBoxText = Text("MessageBoxText", ui.msgBoxBase.transform, "");
        // The Yes button is built with no listener, because Btn skips a null action.
        ui.nsgBoxConfirmButton = Btn("MessageBoxYes", ui.msgBoxBase.transform, "Yes", null).GetComponent<Button>();
        Btn("MessageBoxNo", ui.msgBoxBase.transform, "No", ui.MessageBoxDeny);

        // Full-screen sequences
        ui.fadeToBlackImage = Img("FadeToBlack", canvas, "black", false).gameObject;
        ui.title = Img("Title", canvas, "title", false).gameObject;
        ui.titleLeaves = Img("TitleLeaves", canvas, "leaves", false).gameObject;
        ui.titleChapterText = Text("TitleChapterText", canvas, "Chapter 1", false).gameObject;
        ui.screen18Image = Img("NoticeImage", canvas, "notice", false).gameObject;
        ui.screen18Text = Text("NoticeText", canvas, "This game is meant for players aged 18 and over.", false).gameObject;
        ui.screen18ButtonOk = Btn("NoticeOk", canvas, "OK", ui.OpeningEscAttReminderScreenButton, false);
        ui.screen18ButtonQuit = Btn("NoticeQuit", canvas, "Quit", ui.Quit, false);
        ui.EscAttReminderScreenImage1 = Img("ReminderImage1", canvas, "reminder", false).gameObject;
        ui.EscAttReminderScreenText1 = Text("ReminderText1", canvas, "Escape attempts", false).gameObject;
        ui.EscAttReminderScreenText2 = Text("ReminderText2", canvas, "Some scenes are escape attempts. Fail one and you cannot save until the next autosave.", false).gameObject;
        ui.EscAttReminderScreenImage2 = Img("ReminderImage2", canvas, "reminder-rings", false).gameObject;
        ui.EscAttReminderScreenImage3 = Img("ReminderImage3", canvas, "reminder-maze", false).gameObject;
        ui.EscAttReminderScreenButtonOk = Btn("ReminderOk", canvas, "OK", ui.OpeningTitleButton, false);
        ui.gameOverRedBG = Img("GameOverBackground", canvas, "red", false).gameObject;
        ui.gameOverText = Text("GameOverText", canvas, "Game Over", false).gameObject;
        ui.gameOverLeaves = Img("GameOverLeaves", canvas, "leaves", false).gameObject;
        ui.gameOverMenuButton = Btn("GameOverMenu", canvas, "Main Menu", ui.GameOverMainMenuButton, false);
        ui.gameOverQuitButton = Btn("GameOverQuit", canvas, "Quit", ui.Quit, false);
        ui.chaperScreenText = Text("ChapterText", canvas, "Chapter 1B", false).gameObject;
        ui.chaperScreenLeaves = Img("ChapterLeaves", canvas, "leaves", false).gameObject;
        ui.endBlueBG = Img("EndBackground", canvas, "blue", false).gameObject;
        ui.endText1 = Text("EndText1", canvas, "The End", false).gameObject;
        ui.endText2 = Text("EndText2", canvas, "Thank you for playing chapter 1.", false).gameObject;
        ui.endInputfield = Img("EndInputField", canvas, "field", false).gameObject;
        // The end input field holds a TextArea with a Caret, an inactive Placeholder and a Text
        // child, in that order.
        Transform area = Ui("TextArea", ui.endInputfield.transform).transform;
        Ui("Caret", area);
        Text("Placeholder", area, "", false);
        Text("Text", area, "");
        ui.endText3 = Text("EndText3", canvas, "", false).gameObject;
        ui.endQuitButton = Btn("EndQuit", canvas, "Quit", ui.Quit, false);
        ui.endMenuButton = Btn("EndMenu", canvas, "Main Menu", ui.EndMainMenuButton, false);
        ui.androidJoystick = Ui("AndroidJoystick", canvas, false);

        // Escape attempt 1: rings and vines
        GameObject attempt1 = Ui("EscapeAttempt1", canvas, false);
        // Rings 1 to 3 are active, but they stay hidden until EscapeAttempt1 is activated.
        for (int i = 1; i <= 3; i++) { input.ringTransforms.Add(Img("Ring" + i, attempt1.transform, "ring" + i).transform); }
        ui.vinesBaseTransform = Ui("Vines", attempt1.transform).transform;
        ui.minigameArrowPlayer = Img("Arrow", attempt1.transform, "arrow").gameObject;
        GameObject[] vines = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Each vine starts inactive with its own Animator. They are stored in order as
            // animateVine1 to animateVine4.
            vines[i] = Img("Vine" + (i + 1), attempt1.transform, "vine", false).gameObject;
            vines[i].AddComponent<Animator>();
        }
        ui.animateVine1 = vines[0];
        ui.animateVine2 = vines[1];
        ui.animateVine3 = vines[2];
        ui.animateVine4 = vines[3];

        // Escape attempt 2: the maze
        GameObject attempt2 = ui.EscapeAttBase2 = Ui("EscapeAttempt2", canvas, false);
        // The cast holds because Ui always creates a RectTransform. The maze is 500 by 500.
        RectTransform maze = (RectTransform)Ui("Maze", attempt2.transform).transform;
        maze.sizeDelta = new Vector2(500, 500);
        ui.MazeEscapeAttemptBaseTransform = maze;
        // Both maze fields receive the same RectTransform.
        ui.MazeEscapeAttemptBaseRectTransform = maze;
        // One inactive object serves as both the UI's second arrow and the input manager's player
        // arrow.
        GameObject arrow = ui.minigameArrowPlayer2 = input.playerArrow2 = Ui("Arrow2", maze, false);
        input.playerArrow2RB = arrow.AddComponent<Rigidbody2D>();
        // The arrow gets a Rigidbody2D and an EscapeAtt2Arrow component that is given the camera
        // object.
        arrow.AddComponent<EscapeAtt2Arrow>().gamecamera = camera;
        Transform arrowBase = Ui("Arrow2Base", arrow.transform).transform;
        Image arrowImage = Img("Arrow2Image", arrowBase, "arrow");
        // The collider sits on the arrow image, a grandchild of the moving arrow.
        arrowImage.gameObject.AddComponent<PolygonCollider2D>();
        input.playerArrow2ImageTransform = arrowImage.transform;
        Ui("Arrow2Marker", arrowBase);
        ui.MazeWallImage = Img("MazeWall", maze, "wall", false).gameObject;
        // The maze wall gets a BoxCollider2D of its own.
        ui.MazeWallImage.AddComponent<BoxCollider2D>();
        ui.MazeHeart = Img("MazeHeart", maze, "heart", false).gameObject;
        ui.MazeCrack = Ui("MazeCrack", maze, false);
        Img("Crack", ui.MazeCrack.transform, "crack");
        Image crackVine = Img("CrackVine", ui.MazeCrack.transform, "crack-vine", false);
        ((RectTransform)crackVine.transform).sizeDelta = new Vector2(5, 1);
        crackVine.gameObject.AddComponent<BoxCollider2D>();
        // EA2Vine is the only tag set anywhere in this scene.
        crackVine.gameObject.tag = "EA2Vine";
        ui.MazeMask = Img("MazeMask", attempt2.transform, "mask").gameObject;
        ui.MazeVineWall1 = Img("VineWall1", attempt2.transform, "vine-wall").gameObject;
        ui.MazeVineWall2 = Img("VineWall2", attempt2.transform, "vine-wall").gameObject;
        ui.MazeVineWall3 = Img("VineWall3", attempt2.transform, "vine-wall").gameObject;
        ui.MazeVineWall4 = Img("VineWall4", attempt2.transform, "vine-wall").gameObject;
        // The list order is attempt 1, then attempt 2.
        ui.EscapeAttObjects = new List<GameObject> { attempt1, attempt2 };

        // References between the scripts
        ui.inputManager = input;
        ui.dialogueController = dc;
        // handler and dialogueHandler point to the same component.
        ui.handler = ui.dialogueHandler = handler;
        ui.load = load;
        ui.variableHandler = variables;
        ui.save = save;
        ui.audioManager = audio;
        dc.handler = handler;
        dc.ui_Controller = ui;
        dc.variableHandler = variables;
        dc.save = save;
        dc.audioManager = audio;
        input.ui_Controller = ui;
        input.dialogueController = dc;
        // PlayerInput is added last, on the same manager object as the rest of the game logic.
        input.playerInput = manager.AddComponent<PlayerInput>();
        // The chained assignments give Load and Save the same variable, dialogue, controller and
        // UI references.
        load.variableHandler = save.variableHandler = variables;
        load.dialogueHandler = save.dialogueHandler = handler;
        load.dialogueController = save.dialogueController = dc;
        load.save = save;
        load.uI_Controller = save.uI_Controller = ui;
        return s;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        // Passing typeof(RectTransform) makes the transform a RectTransform, which the casts and
        // sizeDelta writes rely on.
        GameObject go = new GameObject(name, typeof(RectTransform));
        if (parent != null) { go.transform.SetParent(parent); }
        // Activation is set after parenting. An inactive parent still hides active children.
        go.SetActive(active);
        return go;
    }

    static Image Img(string name, Transform parent, string sprite, bool active = true)
    {
        Image image = Ui(name, parent, active).AddComponent<Image>();
        // The sprite is a fresh Sprite that carries only a name. A null name leaves the image with
        // no sprite.
        if (sprite != null) { image.sprite = new Sprite { name = sprite }; }
        return image;
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text, bool active = true)
    {
        TextMeshProUGUI tmp = Ui(name, parent, active).AddComponent<TextMeshProUGUI>();
        tmp.text = text;
        return tmp;
    }

    /// <summary>
    /// A button: an image, the Button, and its label as child 0.
    /// </summary>
    static GameObject Btn(string name, Transform parent, string label, UnityAction onClick, bool active = true, string sprite = null)
    {
        // Btn creates the image first, then the Button, then an optional Label. That order makes
        // the label child 0 whenever one exists.
        GameObject go = Img(name, parent, sprite, active).gameObject;
        Button button = go.AddComponent<Button>();
        if (onClick != null) { button.onClick.AddPersistentListener(onClick); }
        if (label != null) { Text("Label", go.transform, label); }
        return go;
    }

    /// <summary>
    /// A save-slot button: child 0/0/0 the thumbnail, child 1 the slot name, child 2 the time.
    /// Clicking it selects itself in its list.
    /// </summary>
    static GameObject Slot(string name, Transform parent, UnityAction<GameObject> select)
    {
        // Slots start inactive and are tinted with Color32(157, 161, 214, 255).
        GameObject go = Img(name, parent, null, false).gameObject;
        go.GetComponent<Image>().color = new Color32(157, 161, 214, 255);
        // The listener passes the slot object itself to select, so a click selects that slot in
        // its list.
        go.AddComponent<Button>().onClick.AddPersistentListener(select, go);
        // Frame, Mask and Thumbnail are nested so the thumbnail is child 0/0/0. SlotName and
        // SlotTime, added next, become children 1 and 2.
        Img("Thumbnail", Ui("Mask", Ui("Frame", go.transform).transform).transform, null);
        Text("SlotName", go.transform, "");
        Text("SlotTime", go.transform, "");
        return go;
    }
}
