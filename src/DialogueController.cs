/*
 * Drives a Unity story screen from a QD_DialogueHandler: each step reads the handler's current
 * node and either shows its text, turns a tagged message into an action, or builds choice buttons.
 * Next, Previous and Choose move the handler and then call SetText, which parses prefixes such as
 * img, Conversation, VarCheck, Random, Take, ReadDocument and EscapeAttempt. Several of those
 * branches call Next or Previous again, so one player step can pass through many nodes before
 * anything is shown. Story flags live in variableHandler's item, condition and document arrays;
 * SetText sets or clears them and GenerateChoices reads them to gray out options. The fields
 * ended, inEscapeAttempt, startingEscapeAttempt and inCinematic, together with ui_Controller's
 * open menus, decide whether Next and Previous act at all.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SoldeRel.QuantumDialogue;
using SoldeRel.QuantumDialogue.Demo;
using System.Linq;
using UnityEngine.UI;
using System;

public class DialogueController : MonoBehaviour
{
    /// <summary>
    /// Source of every node SetText renders; Next, Previous, StartConversation and Chapter1B all
    /// move it, and SetText reads currentMessageInfo from it after each move.
    /// </summary>
    public QD_DialogueHandler handler;

    /// <summary>
    /// Component whose ReadText is called each time new message text is placed in messageText.
    /// </summary>
    public TextOn messageTextScript;
    /// <summary>
    /// Label for message nodes; SetText hides and empties it first and shows it again only for
    /// nodes that display text.
    /// </summary>
    public TextMeshProUGUI messageText;

    /// <summary>
    /// Parent transform for the choice buttons GenerateChoices instantiates; their localPosition
    /// values are relative to it.
    /// </summary>
    public Transform choices;

    /// <summary>
    /// Copied for each selectable choice; each copy gets its number set on myQD_ChoiceButton.
    /// </summary>
    public GameObject choiceTemplate;

    /// <summary>
    /// Copied for a choice whose flag test fails; unlike choiceTemplate copies, its number is never
    /// set here.
    /// </summary>
    public GameObject grayedChoiceTemplate;

    /// <summary>
    /// Its writing flag is read and cleared by Next and Previous, so a press while text is still
    /// being written stops writing instead of moving on.
    /// </summary>
    public TextOn TextOn;

    public UI_Controller ui_Controller;

    /// <summary>
    /// Story sprite, replaced by img tags in SetText and by the table in
    /// SetStoryImageBasedOnChoiceID.
    /// </summary>
    public UnityEngine.UI.Image mainStoryImage;

    /// <summary>
    /// Labels of the buttons currently shown; ClearChoices destroys each label's parent, so the
    /// list must hold labels, not buttons.
    /// </summary>
    public List<TextMeshProUGUI> activeChoices = new List<TextMeshProUGUI>();

    /// <summary>
    /// Set by Next once the handler reports a negative node ID; after that SetText, Next, Previous
    /// and Choose all return early.
    /// </summary>
    bool ended;

    /// <summary>
    /// Set by SetText for an EscapeAttempt number other than 0, 1 or 2; the next Next clears it and
    /// skips SetText for that one step.
    /// </summary>
    public bool startingEscapeAttempt;

    /// <summary>
    /// True while an escape scene runs; Next and Previous refuse to move until
    /// FinishedEscapeAttempt clears it.
    /// </summary>
    public bool inEscapeAttempt;

    /// <summary>
    /// Starts true so autosave is allowed from the first img message; a failed escape sets it false
    /// and blocks autosave until a later success.
    /// </summary>
    public bool escapeAttemptSuccessful = true;

    /// <summary>
    /// Names of conversations entered forwards, appended by StartConversation and emptied by
    /// Chapter1B.
    /// </summary>
    public List<string> PreviousConversations = new List<string>();

    /// <summary>
    /// Holds the itemVabiables, conditionVabiables and documentVabiables arrays, indexed by the
    /// three-digit number in each tag.
    /// </summary>
    public VariableHandler variableHandler;

    /// <summary>
    /// Left at default(DateTime) until StartAutoSaveTimer runs, so the 30-second check in SetText
    /// passes on the first img message if the timer was never started.
    /// </summary>
    System.DateTime timeAtLastAutoSave;

    public Save save;

    /// <summary>
    /// Three-character image IDs from img tags, each added once; not initialized in this class.
    /// </summary>
    public List<string> imagesSeen;

    /// <summary>
    /// While true, Next and Previous do nothing.
    /// </summary>
    public bool inCinematic;

    /// <summary>
    /// Three-character image IDs compared with the ID taken from an img tag; ChangeAudioIfNeeded
    /// checks this list first, then the indoor list, then the 2x list.
    /// </summary>
    List<string> imagesThatUseSoundOutdoorRain = new List<string> {
        "005",
        "009",
        "024",
        "025",
        "026",
        "028",
        "029",
        "030",
        "040",
        "041",
        "042",
        "043",
        "046",
        "063",
        "064",
        "065",
        "066",
        "068",
        "070",
        "071",
        "073",
        "074",
        "075",
        "076",
        "079",
        "082",
        "083",
    };


    /// <summary>
    /// Image IDs checked second by ChangeAudioIfNeeded; an ID here is ignored if it also appears in
    /// the outdoor list.
    /// </summary>
    List<string> imagesThatUseSoundIndoorRain = new List<string> {
        "001",
        "002",
        "006",
        "007",
        "008",
        "010",
        "011",
        "012",
        "013",
        "014",
        "019",
        "020",
        "021",
        "022",
        "023",
        "027",
        "031",
        "033",
        "034",
        "035",
        "036",
        "037",
        "038",
        "039",
        "044",
        "051",
        "052",
        "053",
        "054",
        "055",
        "056",
        "057",
        "059",
        "069",
        "072",
        "077",
        "078",
        "081"
    };

    /// <summary>
    /// Image IDs checked last; IDs in none of the three lists leave the current audio as it is.
    /// </summary>
    List<string> imagesThatUseSoundIndoorRain2x = new List<string> {
        "045",
        "047",
        "048",
        "049",
        "050",
        "058",
        "060",
        "061",
        "062",
        "080",
        "016",
        "017",
        "018",
        "003",
        "032",
        "004"
    };

    public AudioManager audioManager;

    /// <summary>
    /// Last image ID taken from an img tag; choice-node images from SetStoryImageBasedOnChoiceID do
    /// not change it.
    /// </summary>
    public string mostRecentImage;

    /// <summary>
    /// Switches the handler to the named conversation and renders its first node. Only forward
    /// moves are recorded in PreviousConversations, so stepping back into a conversation does not
    /// add a duplicate entry.
    /// </summary>
    public void StartConversation(string whichConversation, bool ForwardsOrBackwards)
    {

        if (ForwardsOrBackwards)
        {
            this.PreviousConversations.Add(whichConversation);
            this.handler.SetConversation(whichConversation, true);
        }
        else { this.handler.SetConversation(whichConversation, false); }

        // SetText runs in both directions, so the new conversation's first node is processed like
        // any other, including tags that move on at once.
        SetText();
    }

    /// <summary>
    /// Resets the reference time the autosave check in SetText compares against; SetText calls it
    /// after each autosave.
    /// </summary>
    public void StartAutoSaveTimer()
    {
        timeAtLastAutoSave = System.DateTime.Now;
    }

    /// <summary>
    /// Picks the rain clip for an image ID. A switch happens only when the clip now playing is
    /// named as one of the other two rain clips, so a clip that already matches keeps playing
    /// without restarting and a clip with any other name is left alone.
    /// </summary>
    public void ChangeAudioIfNeeded(string whichImage)
    {

        // Trying to play outside rain
        if (imagesThatUseSoundOutdoorRain.Contains(whichImage) == true)
        {
            // currently playing indoors or indoors2x - change to outdoors
            if (audioManager.audioSource.clip.name == "RainInside" || audioManager.audioSource.clip.name == "RainInside2x")
            {
                audioManager.PlaySound(1);
            }
        }
        // Trying to play inside rain
        else if (imagesThatUseSoundIndoorRain.Contains(whichImage) == true)
        {
            // currently playing outdoors or indoors2x - change to indoors
            if (audioManager.audioSource.clip.name == "RainOutside" || audioManager.audioSource.clip.name == "RainInside2x")
            {
                audioManager.PlaySound(2);
            }
        }
        else if (imagesThatUseSoundIndoorRain2x.Contains(whichImage) == true)
        {
            // currently outdoors or indoors - change to indoors2x
            if (audioManager.audioSource.clip.name == "RainOutside" || audioManager.audioSource.clip.name == "RainInside")
            {
                audioManager.PlaySound(3);
            }
        }
    }

    /// <summary>
    /// Renders whatever node the handler is on. It always hides the message label, empties it and
    /// destroys old choice buttons first, then stops if the story has ended. Message nodes are
    /// matched against tag prefixes in order; the first match decides the action and untagged text
    /// is simply shown. Choice nodes get an image and buttons.
    /// </summary>
    public void SetText()
    {
        messageText.gameObject.SetActive(false);
        this.messageText.text = "";

        this.ClearChoices();

        // Clearing happens before this check so an ended story leaves an empty screen rather than
        // the last text.
        if (ended) { return; }

        if (handler.currentMessageInfo.Type == QD_NodeType.Message)
        {
            // Each tag branch checks Length before Substring, and each Length bound is one less
            // than the prefix length, so a shorter text falls through to later branches instead of
            // throwing.
            QD_Message currentMessage = handler.GetMessage();

            // Set image to AniBG retrieved ID
            if (currentMessage.MessageText.Length > 2 && currentMessage.MessageText.Substring(0, 3) == "img")
            {

                // Characters 3 to 5 are the image ID; "img007Some text" gives "007" and the text
                // starts at index 6.
                mostRecentImage = currentMessage.MessageText.Substring(3, 3);

                // No autosave happens in the gallery scene, or within 30 seconds of the last one,
                // or after a failed escape attempt.
                if (ui_Controller.inGalleryScene == false)
                {
                    if ((System.DateTime.Now - timeAtLastAutoSave).TotalSeconds > 30 && this.escapeAttemptSuccessful == true)
                    {
                        this.save.SaveGame(0);
                        this.StartAutoSaveTimer();
                    }
                }

                ChangeAudioIfNeeded(currentMessage.MessageText.Substring(3, 3));

                int messageCharacterStart = 0;

                // Loads from a Resources folder by the path StoryImages/img plus the ID, so the ID
                // must match a sprite file name.
                this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img" + currentMessage.MessageText.Substring(3, 3));
                if (imagesSeen.Contains(currentMessage.MessageText.Substring(3, 3)) == false)
                {
                    imagesSeen.Add(currentMessage.MessageText.Substring(3, 3));
                }

                // An optional effect tag follows the ID: "eff" at 6 to 8 and a letter at 9, where
                // c, s, g and h select effect 0, 1, 2 and 3. The text then starts at 13, skipping
                // characters 10 to 12. For "img007effg123Go on", ScreenEffects1(true, 2) runs and
                // "Go on" is shown. An unknown letter leaves the start at 6.
                messageCharacterStart = 6;

                //check if there is screen effect 1
                if (currentMessage.MessageText.Length > 8 && currentMessage.MessageText.Substring(6, 3) == "eff")
                {
                    if (currentMessage.MessageText.Length > 9 && currentMessage.MessageText.Substring(9, 1) == "c")
                    {
                        ui_Controller.ScreenEffects1(true, 0);
                        messageCharacterStart = 13;
                    }
                    else if (currentMessage.MessageText.Length > 9 && currentMessage.MessageText.Substring(9, 1) == "s")
                    {
                        ui_Controller.ScreenEffects1(true, 1);
                        messageCharacterStart = 13;
                    }
                    else if (currentMessage.MessageText.Length > 9 && currentMessage.MessageText.Substring(9, 1) == "g")
                    {
                        ui_Controller.ScreenEffects1(true, 2);
                        messageCharacterStart = 13;
                    }
                    else if (currentMessage.MessageText.Length > 9 && currentMessage.MessageText.Substring(9, 1) == "h")
                    {
                        ui_Controller.ScreenEffects1(true, 3);
                        messageCharacterStart = 13;
                    }

                    // if there is second effect
                    if (currentMessage.MessageText.Length > 15 && currentMessage.MessageText.Substring(13, 3) == "eff")
                    {
                        // A second tag "eff" at 13 to 15 with its letter at 16 drives
                        // ScreenEffects2 the same way and moves the text start to 20.
                        if (currentMessage.MessageText.Length > 16 && currentMessage.MessageText.Substring(16, 1) == "c")
                        {
                            ui_Controller.ScreenEffects2(true, 0);
                            messageCharacterStart = 20;
                        }
                        else if (currentMessage.MessageText.Length > 16 && currentMessage.MessageText.Substring(16, 1) == "s")
                        {
                            ui_Controller.ScreenEffects2(true, 1);
                            messageCharacterStart = 20;
                        }
                        else if (currentMessage.MessageText.Length > 16 && currentMessage.MessageText.Substring(16, 1) == "g")
                        {
                            ui_Controller.ScreenEffects2(true, 2);
                            messageCharacterStart = 20;
                        }
                        else if (currentMessage.MessageText.Length > 16 && currentMessage.MessageText.Substring(16, 1) == "h")
                        {
                            ui_Controller.ScreenEffects2(true, 3);
                            messageCharacterStart = 20;
                        }
                    }
                    else
                    {
                        // With one effect tag only, a second effect left from an earlier image is
                        // turned off; the first effect is replaced by the ScreenEffects1 call
                        // above.
                        if (ui_Controller.Effects2.activeSelf == true) { ui_Controller.ScreenEffects2(false, -1); }
                    }
                }
                else
                {
                    // With no effect tag, both effects are turned off if either is showing.
                    if (ui_Controller.Effects1.activeSelf == true || ui_Controller.Effects2.activeSelf == true)
                    {
                        ui_Controller.ScreenEffects1(false, -1);
                        ui_Controller.ScreenEffects2(false, -1);
                    }
                }

                // Everything after the tags is the shown text; with start 13 and a 30-character
                // message, 17 characters remain.
                this.messageText.text = currentMessage.MessageText.Substring(messageCharacterStart, currentMessage.MessageText.Length - messageCharacterStart);
                // The warning is tied to six exact story lines, one with a trailing space, so any
                // change to those lines in the dialogue data stops the warning for that line.
                if ((messageText.text == "You decide to continue walking normally. Without warning you feel something whip around your midsection, nearly knocking the air out of you!" || messageText.text == "As your body is increasingly affected, your mind is beginning to operate instinctually instead of your usual logical process." || messageText.text == "The bud opens up, exposing its inner workings and releasing a new dense cloud of fragrance.  How easy it would be to take a deep breath and surrender to lust.." || messageText.text == "You do the best you can without the knife.." || messageText.text == "It begins to lift you off the ground as it tightens its grip." || messageText.text == "You gasp in shock, flying back and dropping your flashlight in the process. Yet again the ground beneath you shakes harshly, this time originating from directly behind you. ") && ui_Controller.inGalleryScene == false)
                {
                    ui_Controller.EscAttAlert(true);
                }
                else
                {
                    // The warning is hidden again on the next img message that isn't one of those
                    // lines.
                    if (ui_Controller.EscapeAttWarning.activeSelf == true) { ui_Controller.EscAttAlert(false); }
                }
                this.messageText.gameObject.SetActive(true);
                // ReadText runs only after the label is active and its text set.
                this.messageTextScript.ReadText();

            }
            //Check if message is a conversation start
            else if (currentMessage.MessageText.Length > 11 && currentMessage.MessageText.Substring(0, 12) == "Conversation")
            {
                // The handler first moves past this node, then the named conversation starts;
                // "ConversationX" starts "X" and records it as a forward move.
                handler.NextMessage(-1);
                this.StartConversation(currentMessage.MessageText.Substring(12, currentMessage.MessageText.Length - 12), true);
            }
            //Check if message starts new Chapter
            else if (currentMessage.MessageText.Length > 6 && currentMessage.MessageText.Substring(0, 7) == "Chapter")
            {
                // Only "1B" right after "Chapter" starts a screen; any other chapter tag shows
                // nothing and waits for input.
                if (currentMessage.MessageText.Substring(7, 2) == "1B")
                {
                    StartCoroutine(ui_Controller.Chapter1bScreen());
                }
            }
            //Check if message is a variable check
            else if (currentMessage.MessageText.Length > 7 && currentMessage.MessageText.Substring(0, 8) == "VarCheck")
            {
                //Check for item
                if (currentMessage.MessageText.Length > 11 && currentMessage.MessageText.Substring(8, 4) == "Item")
                {
                    // Next(-1) steps off this message node, then Next(0) or Next(1) picks that
                    // output of the node reached, 0 when the flag at the three-digit index is set
                    // and 1 otherwise. Those calls obey the same guards as player input.
                    if (variableHandler.itemVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))])
                    { Next(-1); Next(0); }
                    else { Next(-1); Next(1); }
                }
                else if (currentMessage.MessageText.Length > 16 && currentMessage.MessageText.Substring(8, 9) == "Condition")
                {
                    Debug.Log("Condition");
                    // Same branching for conditions; the index sits at 17 to 19 after
                    // "VarCheckCondition".
                    if (variableHandler.conditionVabiables[Int32.Parse(currentMessage.MessageText.Substring(17, 3))])
                    { Next(-1); Next(0); }
                    else { Next(-1); Next(1); }
                }

            }
            //Check if message has a random chance to go
            else if (currentMessage.MessageText.Length > 5 && currentMessage.MessageText.Substring(0, 6) == "Random")
            {
                // Range with int arguments excludes the maximum, so "Random003" gives 0, 1 or 2,
                // and that output is taken after stepping off this node.
                int rand = UnityEngine.Random.Range(0, Int32.Parse(currentMessage.MessageText.Substring(6, 3)));
                Next(-1);
                Next(rand);
            }
            //Check if message gives player a document or item
            else if (currentMessage.MessageText.Length > 3 && currentMessage.MessageText.Substring(0, 4) == "Take")
            {
                // Take tags work as a toggle so stepping back through them undoes them: moving
                // forward onto an unset flag sets it and continues, while arriving at an already
                // set flag clears it and steps back again. "TakeDocument012" uses index 12.
                if (currentMessage.MessageText.Length > 11 && currentMessage.MessageText.Substring(4, 8) == "Document")
                {
                    if (variableHandler.documentVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))])
                    {
                        variableHandler.documentVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))] = false;
                        Previous();
                    }
                    else
                    {
                        variableHandler.documentVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))] = true;
                        Next(-1);
                    }
                }
                else if (currentMessage.MessageText.Length > 7 && currentMessage.MessageText.Substring(4, 4) == "Item")
                {
                    // Same toggle for items; the index follows "TakeItem" at 8 to 10.
                    if (variableHandler.itemVabiables[Int32.Parse(currentMessage.MessageText.Substring(8, 3))])
                    {
                        variableHandler.itemVabiables[Int32.Parse(currentMessage.MessageText.Substring(8, 3))] = false;
                        Previous();
                    }
                    else
                    {
                        variableHandler.itemVabiables[Int32.Parse(currentMessage.MessageText.Substring(8, 3))] = true;
                        Next(-1);
                    }
                }
                else if (currentMessage.MessageText.Length > 12 && currentMessage.MessageText.Substring(4, 9) == "Condition")
                {
                    // Same toggle for conditions; the index follows "TakeCondition" at 13 to 15.
                    if (variableHandler.conditionVabiables[Int32.Parse(currentMessage.MessageText.Substring(13, 3))])
                    {
                        variableHandler.conditionVabiables[Int32.Parse(currentMessage.MessageText.Substring(13, 3))] = false;
                        Previous();
                    }
                    else
                    {
                        variableHandler.conditionVabiables[Int32.Parse(currentMessage.MessageText.Substring(13, 3))] = true;
                        Next(-1);
                    }
                }
                else
                {
                    // "Take" with no known kind after it is shown as plain text, prefix included.
                    this.messageText.text = currentMessage.MessageText;
                    this.messageText.gameObject.SetActive(true);
                    this.messageTextScript.ReadText();
                }
            }
            //Check if message wants document to open
            else if (currentMessage.MessageText.Length > 11 && currentMessage.MessageText.Substring(0, 12) == "ReadDocument")
            {
                // Uses the same document flags and toggle as TakeDocument, so going back over this
                // node clears the flag and keeps stepping back.
                if (variableHandler.documentVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))])
                {
                    variableHandler.documentVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))] = false;
                    Previous();
                }
                else
                {
                    variableHandler.documentVabiables[Int32.Parse(currentMessage.MessageText.Substring(12, 3))] = true;
                    // Next runs before the documents menu opens because Next returns early while
                    // documentsMenuBase is active.
                    Next(-1);
                    ui_Controller.OpenCloseDocuments();
                    // The same three-digit document index is passed on to UIWait together with 0.
                    StartCoroutine(ui_Controller.UIWait(0, Int32.Parse(currentMessage.MessageText.Substring(12, 3))));
                }
            }
            //Check if message starts an escape attempt
            else if (currentMessage.MessageText.Length > 12 && currentMessage.MessageText.Substring(0, 13) == "EscapeAttempt")
            {
                // In the gallery no escape scene runs; Next(-1) then Next(1) takes output 1, the
                // one FinishedEscapeAttempt uses for a failed attempt.
                if (ui_Controller.inGalleryScene == false)
                {
                    Debug.Log("EscAtt");
                    // The three digits after "EscapeAttempt" choose the scene: 1 and 2 pick a
                    // fixed scene, 0 picks one at random.
                    int escapeAttemptNum = Int32.Parse(currentMessage.MessageText.Substring(13, 3));
                    switch (escapeAttemptNum)
                    {
                        case 0:
                            // Range(0, 2) returns 0 or 1, so each scene is equally likely.
                            int whichEscapeSceneToPlay = UnityEngine.Random.Range(0, 2);
                            switch (whichEscapeSceneToPlay)
                            {
                                case 0:
                                    inEscapeAttempt = true;
                                    ui_Controller.EscapeAttempt1();
                                    ui_Controller.EscAttAlert(false);
                                    break;
                                case 1:
                                    inEscapeAttempt = true;
                                    ui_Controller.EscapeAttempt2();
                                    ui_Controller.EscAttAlert(false);
                                    break;
                            }
                            break;
                        case 1:
                            inEscapeAttempt = true;
                            ui_Controller.EscapeAttempt1();
                            ui_Controller.EscAttAlert(false);
                            break;
                        case 2:
                            inEscapeAttempt = true;
                            ui_Controller.EscapeAttempt2();
                            ui_Controller.EscAttAlert(false);
                            break;
                        default:
                            // Any other number only sets the flag that makes the next Next skip
                            // rendering once.
                            startingEscapeAttempt = true;
                            break;
                    }
                }
                else
                {
                    Next(-1);
                    Next(1);
                }
            }
            //Check if message is a choice
            else if (currentMessage.MessageText == "What will you do?")
            {
                // This exact text is never shown; the story moves straight to the next node, where
                // the options appear.
                Next(-1);
            }
            //Check if message ends the chapter
            else if (currentMessage.MessageText == "End")
            {
                // Only the exact text "End" matches; the chapter-end coroutine runs and nothing is
                // rendered.
                StartCoroutine(ui_Controller.EndChapter1());
            }
            //Check if message is a game over
            else if (currentMessage.MessageText == "Game Over")
            {
                // Outside the gallery a game over starts; inside it the story steps back one node
                // instead.
                if (ui_Controller.inGalleryScene == false)
                { 
                    StartCoroutine(ui_Controller.GameOver());
                }
                else
                {
                    Previous();
                }
            }
            else
            {
                // Untagged text, or text too short for any tag, is shown as written.
                this.messageText.text = currentMessage.MessageText;
                this.messageText.gameObject.SetActive(true);
                this.messageTextScript.ReadText();
            }
        }
        else if (handler.currentMessageInfo.Type == QD_NodeType.Choice)
        {
            Debug.Log(handler.currentMessageInfo.ID);
            // Choice nodes carry no img tag, so their image comes from a table keyed by node ID.
            SetStoryImageBasedOnChoiceID();
            this.GenerateChoices();
        }
    }

    /// <summary>
    /// Sets the story sprite for certain choice nodes, keyed by handler.currentDialogueIndex and
    /// the node ID; an ID missing from the table keeps the sprite already shown. Only the sprite
    /// changes here; mostRecentImage, imagesSeen and the rain audio keep their values.
    /// </summary>
    public void SetStoryImageBasedOnChoiceID()
    {
        if (handler.currentDialogueIndex == 0)
        {
            switch (handler.currentMessageInfo.ID)
            {
                case 26:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img001");
                    break;
                case 48:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img033");
                    break;
                case 125:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img026");
                    break;
                case 145:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img044");
                    break;
                default:
                    break;
            }
        }
        else if (handler.currentDialogueIndex == 1)
        {
            // Node IDs from the second dialogue, the one Chapter1B selects by setting
            // currentDialogueIndex to 1.
            switch (handler.currentMessageInfo.ID)
            {
                case 9:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img025");
                    break;
                case 293:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img010");
                    break;
                case 381:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img010");
                    break;
                case 311:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img010");
                    break;
                case 324:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img046");
                    break;
                case 264:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img041");
                    break;
                case 22:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img042");
                    break;
                case 77:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img006");
                    break;
                case 88:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img021");
                    break;
                case 154:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img023");
                    break;
                case 165:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img023");
                    break;
                case 111:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img051");
                    break;
                case 116:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img052");
                    break;
                case 202:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img011");
                    break;
                case 213:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img011");
                    break;
                case 216:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img012");
                    break;
                case 221:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img013");
                    break;
                case 180:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img008");
                    break;
                case 190:
                    this.mainStoryImage.sprite = Resources.Load<Sprite>("StoryImages/img008");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Moves the handler to the second dialogue and starts it at the conversation named Chapter1B.
    /// </summary>
    public void Chapter1B()
    {
        // The dialogue and index are set together because SetStoryImageBasedOnChoiceID reads the
        // index to pick images.
        handler.dialogue = handler.dialogueList[1];
        handler.currentDialogueIndex = 1;
        // Back history is wiped so Previous cannot step from the new dialogue into the old one;
        // with PrevIDs empty, Previous does nothing until new steps are made.
        handler.PrevIDs.Clear();
        PreviousConversations.Clear();
        StartConversation("Chapter1B", true);
    }

    /// <summary>
    /// Destroys the button object of every shown choice and empties the list, so each label must
    /// sit directly under the root object of its button.
    /// </summary>
    private void ClearChoices()
    {
        for (int i = 0; i < activeChoices.Count; i++)
        {
            Destroy(activeChoices[i].transform.parent.gameObject);
        }
        // Unity destroys the objects at the end of the frame, but the list is emptied now so new
        // buttons can be added straight away.
        activeChoices.Clear();
    }

    /// <summary>
    /// Builds one button per option of the current choice node. Options may carry a flag test
    /// prefix; when the test fails the option is shown grayed, when it passes it gets a normal
    /// button with the prefix and three-digit index cut off. The first four options go into a
    /// two-by-two layout by index.
    /// </summary>
    private void GenerateChoices()
    {
        Debug.Log("Generating choices");
        // Guards against direct calls while on a message node; SetText only calls it for choice
        // nodes.
        if (handler.currentMessageInfo.Type != QD_NodeType.Choice) { return; }

        this.ClearChoices();

        QD_Choice currentChoice = handler.GetChoice();
        // i is the option's index in Choices, and that value is written to each normal button's
        // number, so grayed options do not shift the numbers of the others.
        for (int i = 0; i < currentChoice.Choices.Count; i++)
        {
            //Check Item boolean
            if (currentChoice.Choices[i].Length > 7 && currentChoice.Choices[i].Substring(0, 8) == "VarCheck")
            {
                // "VarCheckItem004Use the key" tests item 4: a set flag gives a normal "Use the
                // key" button, an unset one a grayed copy. The label starts at 15.
                if (currentChoice.Choices[i].Length > 11 && currentChoice.Choices[i].Substring(8, 4) == "Item")
                {
                    if (variableHandler.itemVabiables[Int32.Parse(currentChoice.Choices[i].Substring(12, 3))] == false)
                    {
                        // Grayed copies show the text but never get a choice number from this
                        // code.
                        GameObject d = Instantiate(grayedChoiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(15, currentChoice.Choices[i].Length - 15);
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        // Index 0 keeps the template's position, 1 to 3 take the other corners of
                        // a 2x2 grid, and any index above 3 also keeps the template's position.
                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                    else
                    {
                        if (variableHandler.itemVabiables[Int32.Parse(currentChoice.Choices[i].Substring(12, 3))] == false)
                        {
                            continue;
                        }
                        GameObject d = Instantiate(choiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(15, currentChoice.Choices[i].Length - 15);
                        // Tells the button which option index it stands for.
                        d.GetComponent<myQD_ChoiceButton>().number = i;
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                }
                else if (currentChoice.Choices[i].Length > 16 && currentChoice.Choices[i].Substring(8, 9) == "Condition")
                {
                    // Same test for conditions; index at 17 to 19, label from 20.
                    if (variableHandler.conditionVabiables[Int32.Parse(currentChoice.Choices[i].Substring(17, 3))] == false)
                    {
                        GameObject d = Instantiate(grayedChoiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(20, currentChoice.Choices[i].Length - 20);
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                    else
                    {
                        if (variableHandler.conditionVabiables[Int32.Parse(currentChoice.Choices[i].Substring(17, 3))] == false)
                        {
                            continue;
                        }
                        GameObject d = Instantiate(choiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(20, currentChoice.Choices[i].Length - 20);
                        d.GetComponent<myQD_ChoiceButton>().number = i;
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                }
            }
            //Check !Item boolean
            if (currentChoice.Choices[i].Length > 8 && currentChoice.Choices[i].Substring(0, 9) == "!VarCheck")
            {
                // The "!VarCheck" forms invert the test: a set flag grays the option and an unset
                // flag allows it. "!VarCheckItem004Leave" tests item 4, label from 16.
                if (currentChoice.Choices[i].Length > 15 && currentChoice.Choices[i].Substring(9, 4) == "Item")
                {
                    if (variableHandler.itemVabiables[Int32.Parse(currentChoice.Choices[i].Substring(13, 3))] == true)
                    {
                        GameObject d = Instantiate(grayedChoiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(16, currentChoice.Choices[i].Length - 16);
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                    else
                    {
                        if (variableHandler.itemVabiables[Int32.Parse(currentChoice.Choices[i].Substring(13, 3))] == true)
                        {
                            continue;
                        }
                        GameObject d = Instantiate(choiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(16, currentChoice.Choices[i].Length - 16);
                        d.GetComponent<myQD_ChoiceButton>().number = i;
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                }
                else if (currentChoice.Choices[i].Length > 16 && currentChoice.Choices[i].Substring(9, 9) == "Condition")
                {
                    // Inverted condition test; index at 18 to 20, label from 21.
                    if (variableHandler.conditionVabiables[Int32.Parse(currentChoice.Choices[i].Substring(18, 3))] == true)
                    {
                        GameObject d = Instantiate(grayedChoiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(21, currentChoice.Choices[i].Length - 21);
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                    else
                    {
                        if (variableHandler.conditionVabiables[Int32.Parse(currentChoice.Choices[i].Substring(18, 3))] == true)
                        {
                            continue;
                        }
                        GameObject d = Instantiate(choiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(21, currentChoice.Choices[i].Length - 21);
                        d.GetComponent<myQD_ChoiceButton>().number = i;
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                }
                else if (currentChoice.Choices[i].Length > 16 && currentChoice.Choices[i].Substring(9, 8) == "Document")
                {
                    // Only the inverted form supports documents; index at 17 to 19, label from 20.
                    if (variableHandler.documentVabiables[Int32.Parse(currentChoice.Choices[i].Substring(17, 3))] == true)
                    {
                        GameObject d = Instantiate(grayedChoiceTemplate, choices);
                        TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                        choiceTMPro.text = currentChoice.Choices[i].Substring(20, currentChoice.Choices[i].Length - 20);
                        d.gameObject.SetActive(true);
                        this.activeChoices.Add(choiceTMPro);

                        switch (i)
                        {
                            case 1:
                                d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                break;
                            case 2:
                                d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                break;
                            case 3:
                                d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                break;
                            default:
                                break;
                        }

                        continue;
                    }
                    else
                    {
                        if (variableHandler.documentVabiables[Int32.Parse(currentChoice.Choices[i].Substring(17, 3))] == false)
                        {
                            GameObject d = Instantiate(choiceTemplate, choices);
                            TextMeshProUGUI choiceTMPro = d.GetComponentInChildren<TextMeshProUGUI>();
                            choiceTMPro.text = currentChoice.Choices[i].Substring(20, currentChoice.Choices[i].Length - 20);
                            d.GetComponent<myQD_ChoiceButton>().number = i;
                            d.gameObject.SetActive(true);
                            this.activeChoices.Add(choiceTMPro);

                            switch (i)
                            {
                                case 1:
                                    d.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                                    break;
                                case 2:
                                    d.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                                    break;
                                case 3:
                                    d.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                                    break;
                                default:
                                    break;
                            }

                            continue;
                        }
                    }
                }
            }

            // Options with no recognised prefix reach here and become normal buttons showing their
            // full text.
            GameObject c = Instantiate(choiceTemplate, choices);
            TextMeshProUGUI tmpro = c.GetComponentInChildren<TextMeshProUGUI>();
            tmpro.text = currentChoice.Choices[i];
            c.GetComponent<myQD_ChoiceButton>().number = i;
            c.gameObject.SetActive(true);
            this.activeChoices.Add(tmpro);

            switch (i)
            {
                case 1:
                    c.gameObject.transform.localPosition = new Vector3(180, 22.5f, 0);
                    break;
                case 2:
                    c.gameObject.transform.localPosition = new Vector3(-180, -22.5f, 0);
                    break;
                case 3:
                    c.gameObject.transform.localPosition = new Vector3(180, -22.5f, 0);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Advances the story by one node, or by the given output on a choice node, then renders it.
    /// Many tag branches in SetText call it as well, so the same guards apply to both player input
    /// and automatic steps.
    /// </summary>
    public void Next(int choice = -1)
    {
        // Nothing happens when the story has ended, during an escape attempt, while any listed
        // menu is open, during a cinematic, when the speech panel is hidden, or on a choice node
        // without a chosen option.
        if (ended || inEscapeAttempt || (handler.currentMessageInfo.Type == QD_NodeType.Choice && choice == -1) || ui_Controller.inventoryMenuBase.activeSelf == true || ui_Controller.documentsMenuBase.activeSelf == true || ui_Controller.saveMenuBase.activeSelf == true || ui_Controller.preferencesMenuBase.activeSelf == true || inCinematic == true || ui_Controller.speechBase.activeSelf == false) { return; }
        // A press while text is still being written only stops the writing; a second press is
        // needed to advance.
        if (TextOn.writing == true)
        {
            TextOn.writing = false;
            return;
        }                   //If we're writing, stop!
        // The handler moves before rendering, so SetText always reads the new node.
        handler.NextMessage(choice);
        ui_Controller.StopDialogueBlinker();
        // Set by an EscapeAttempt tag with an unknown number; this step then moves the handler but
        // skips rendering once and clears the flag.
        if (startingEscapeAttempt == false)
        {
            this.SetText();
        }
        else
        {
            startingEscapeAttempt = false;
        }
        // ended is set after SetText, so the node with a negative ID is still rendered once before
        // every later call stops.
        if (handler.currentMessageInfo.ID < 0)
        {
            ended = true;
        } //Check if it's the end
    }

    /// <summary>
    /// Steps the handler back one node and renders it. Unlike Next, stopping the text writer does
    /// not use up the press, and nothing happens when there is no back history.
    /// </summary>
    public void Previous()
    {
        if (ended || handler.PrevIDs.Count == 0 || inEscapeAttempt || ui_Controller.inventoryMenuBase.activeSelf == true || ui_Controller.documentsMenuBase.activeSelf == true || ui_Controller.saveMenuBase.activeSelf == true || ui_Controller.preferencesMenuBase.activeSelf == true || inCinematic == true || ui_Controller.speechBase.activeSelf == false) { return; }
        // At the first message of the Chapter1 or Chapter1B conversation the step is refused;
        // other conversations can be left backwards from their first message.
        if (handler.currentMessageInfo.ID == handler.currentConversation.FirstMessage)
        {
            if (handler.currentConversation.Name == "Chapter1" || handler.currentConversation.Name == "Chapter1B")
            {
                return;
            }
        } //Can't go back before the first message of a chapter.
        if (TextOn.writing == true)
        {
            TextOn.writing = false;
        }
        // SetText runs on the node reached, so Take and ReadDocument nodes there clear their flag
        // and keep stepping back.
        handler.PreviousMessage();
        ui_Controller.StopDialogueBlinker();
        this.SetText();
    }

    /// <summary>
    /// Entry point for a picked option; the number is passed to Next as the output to follow.
    /// </summary>
    public void Choose(int choice)
    {
        if (ended) { return; }
        Next(choice);
    }

    /// <summary>
    /// Ends an escape attempt and takes output 0 of the following node on success or output 1 on
    /// failure, after stepping off the current node.
    /// </summary>
    public void FinishedEscapeAttempt(bool escapeAttemptSuccess)
    {
        if (escapeAttemptSuccess == true)
        {
            //escape attempt was successful
            escapeAttemptSuccessful = true;
            // Cleared before calling Next, since Next returns at once while inEscapeAttempt is
            // true.
            inEscapeAttempt = false;
            //go tot the Escape Attempt Sucessful option
            Next(-1); Next(0);
        }
        else
        {
            //failure
            escapeAttemptSuccessful = false;
            // A failure also blocks autosave until a later successful attempt sets
            // escapeAttemptSuccessful back to true.
            inEscapeAttempt = false;
            //go tot the Escape Attempt Failure option
            Next(-1); Next(1);
        }
    }

}
