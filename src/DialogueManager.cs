/*
 * Drives a paged, letter-by-letter dialogue box from a Dialogues asset through a small state
 * machine with StartWriting, Writing and FinishWriting phases. Update feeds an unscaled timer and
 * runs the current state's update step every frame. ChangeDialogueState runs the old state's exit
 * step, swaps the state, then runs the new state's enter step. Each step refetches the current
 * Dialogue from _dialogueStep, so moving the step and then changing state shows another line.
 * Touch input, the public step methods and Animator bools move the portraits, bubble and text, and
 * closing ends in OnClosedDialogue destroying or hiding the object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Alternate speech bubble; while its object is active in the hierarchy, the text helpers write
    /// into its spitchText instead of the main one.
    /// </summary>
    [Serializable]
    public struct Bubble
    {
        public Text spitchText;
        public Image thereIsMoreImage;
        public GameObject gameObject;
    }

    /// <summary>
    /// Phases of one line of dialogue; for None the switch in UpdateDialogueStateMachine runs no
    /// step.
    /// </summary>
    public enum DialogueState
    {
        StartWriting,
        Writing,
        FinishWriting,
        None
    }

    /// <summary>
    /// Which callback of the current DialogueState UpdateDialogueStateMachine should run.
    /// </summary>
    public enum State
    {
        OnEnter,
        OnUpdate,
        OnExit
    }

    /// <summary>
    /// What OnClosedDialogue does with this GameObject; None leaves it active.
    /// </summary>
    public enum OnCloseAction
    {
        Destroy,
        Deactive,
        None
    }

    /// <summary>
    /// UI parts of one portrait slot; there is a left and a right one, and ChangeAvatar fills only
    /// the speaking side.
    /// </summary>
    [Serializable]
    public struct Speaker
    {
        public Image speakerImage;
        public Text speakerName;
        public Image speakerNameBackground;
        public RectTransform speakerExpressionTR;
        public Image speakerExpression;
    }

    /// <summary>
    /// Ordered lines; GetFromStep maps _dialogueStep to one line, and list.Count bounds the valid
    /// steps.
    /// </summary>
    [Header("Resources")]
    public Dialogues dialogues;

    [Header("Speakers")]
    public Speaker speakerLeft;
    public Speaker speakerRight;

    [Header("Main Spitch")]
    public Text spitchText;
    public Image spitchBackground;
    public Image thereIsMoreImage;
    private Animator _animator;

    [Header("Bubble Spitch")]
    public Bubble bubble;

    //Variable for the script
    private int _dialogueStep = 0;
    /// <summary>
    /// Starts at None so the first ChangeDialogueState runs no exit step.
    /// </summary>
    private DialogueState _dialogueState = DialogueState.None;

    [Header("Flow")]
    public Button dialogueButton;
    public Image dialogueImageButton;
    /// <summary>
    /// _indexLetter is the next character of the current page to type. Once Writing has exited,
    /// _indexPage is one past the page on screen, which is why FinishWritingEnter reads _indexPage
    /// - 1.
    /// </summary>
    private int _indexLetter = 0;
    private int _indexPage = 0;
    /// <summary>
    /// Seconds since the last typed letter, counted in unscaled time so typing still runs when
    /// Time.timeScale is 0.
    /// </summary>
    private float _letterTimer = 0;

    /// <summary>
    /// Set once WritingExit moves past the last page; it tells OnTouch whether the next touch
    /// starts the next step or the next page.
    /// </summary>
    private bool _spitchFinished = false;
    /// <summary>
    /// Line shown by the previous StartWriting phase, recorded when that phase exits.
    /// StartWritingEnter compares it with the new line to pick the portrait animation, and
    /// CloseDialogue uses its side.
    /// </summary>
    private Dialogue _oldDialogue = null;
    private Dialogue _currentDialogue = null;
    private bool _isPaused = false;

    public bool initOnStart = true;
    /// <summary>
    /// Seconds between typed letters; at 0.05 and 60 frames per second, a letter appears about
    /// every third frame.
    /// </summary>
    public float timePerLetter = 0.05f;
    public int maxLetterCount = 150;

    /// <summary>
    /// Pages of the current line's text, rebuilt by FillSpitchPage each time StartWriting is
    /// entered.
    /// </summary>
    List<string> spitchPages = new List<string>();
    public OnCloseAction onCloseAction = OnCloseAction.Destroy;

    /// <summary>
    /// When false, state changes never re-enable dialogueButton; set by ActiveDialogueButton and
    /// DeactiveDialogueButton.
    /// </summary>
    private bool _buttonIsActive = true;
    /// <summary>
    /// When true, running past the last step or getting no line for a step calls CloseDialogue.
    /// </summary>
    public bool autoClose = true;

    /// <summary>
    /// Optional raycaster; every use checks it for null, and it is switched on and off along with
    /// the button to allow or block input.
    /// </summary>
    [Header("Optional")]
    public GraphicRaycaster dialogueRaycaster;

    // Lancement des dialogues
    void Start()
    {
        if (initOnStart)
        {
            Init();
        }
    }

    //Fonction servant à initier le guide de dialogue
    public void Init()
    {
        // Both portraits are cleared and hidden before the first line picks a side.
        speakerLeft.speakerImage.sprite = null;
        SetActiveSpaker(true, false);
        speakerLeft.speakerName.text = string.Empty;

        speakerRight.speakerImage.sprite = null;
        SetActiveSpaker(false, false);
        speakerRight.speakerName.text = string.Empty;

        // The Animator is looked up only once, and every animation method below depends on it.
        if (_animator == null)
        {
            _animator = GetComponent<Animator>();
        }

        ResetAnimationBools();
        _oldDialogue = null;
        _currentDialogue = null;
        _dialogueStep = 0;
        _indexLetter = 0;
        _indexPage = 0;
        _letterTimer = 0;
        // State is forced to None first, so the change below runs no exit step for the previous
        // state and enters StartWriting at step 0.
        _dialogueState = DialogueState.None;
        ChangeDialogueState(DialogueState.StartWriting);
    }

    void Update()
    {
        // The timer keeps growing while paused, so the first letter after Play may appear at once.
        _letterTimer += Time.unscaledDeltaTime;

        // Pause blocks only the per-frame update; touches and the public step methods still change
        // state.
        if (!_isPaused)
        {
            UpdateDialogueStateMachine(State.OnUpdate);
        }
    }

    /// <summary>
    /// Exit of the old state, then the swap, then enter of the new one. An enter step may call this
    /// again, nesting a second full change inside the first.
    /// </summary>
    private void ChangeDialogueState(DialogueState _DialogueStep)
    {
        UpdateDialogueStateMachine(State.OnExit);
        _dialogueState = _DialogueStep;
        UpdateDialogueStateMachine(State.OnEnter);
    }

    private void UpdateDialogueStateMachine(State _State)
    {
        // A step outside the list means the dialogue is over. State is set to None so the close
        // runs only once, and later frames just return.
        if (_dialogueStep < 0 || _dialogueStep >= dialogues.list.Count)
        {
            if (autoClose && _dialogueState != DialogueState.None)
            {
                CloseDialogue();
                _dialogueState = DialogueState.None;
            }
            return;
        }

        // The current line is refetched on every call, so changing _dialogueStep before a state
        // change is enough to show another line.
        _currentDialogue = dialogues.GetFromStep(_dialogueStep);

        if (_currentDialogue == null)
        {
            if (autoClose)
            {
                CloseDialogue();
            }
            return;
        }

        // Bubble or main panel is chosen per line on every call, before the state step runs, so
        // the text helpers write to the right target.
        if (_currentDialogue.useBubble)
        {
            ActiveBubble();
        }
        else
        {
            DeactiveBubble();
        }

        switch (_dialogueState)
        {
            case DialogueState.StartWriting:
                if (_State == State.OnUpdate)
                {
                    StartWritingUpdate();
                }
                else if (_State == State.OnEnter)
                {
                    StartWritingEnter();
                }
                else if (_State == State.OnExit)
                {
                    StartWritingExit();
                }
                break;
            case DialogueState.Writing:
                if (_State == State.OnUpdate)
                {
                    WritingUpdate();
                }
                else if (_State == State.OnEnter)
                {
                    WritingEnter();
                }
                else if (_State == State.OnExit)
                {
                    WritingExit();
                }
                break;
            case DialogueState.FinishWriting:
                if (_State == State.OnUpdate)
                {
                    FinishWritingUpdate();
                }
                else if (_State == State.OnEnter)
                {
                    FinishWritingEnter();
                }
                else if (_State == State.OnExit)
                {
                    FinishWritingExit();
                }
                break;
            case DialogueState.None:
            default:
                break;
        }
    }

    /// <summary>
    /// Touch input. While typing, a touch skips to the full page; once a page is shown, a touch
    /// types the next page or, after the last page, advances a step. For a two-page line: page 0 is
    /// typed, a touch types page 1, and the next touch moves to the next step.
    /// </summary>
    public void OnTouch()
    {
        if (_dialogueState == DialogueState.Writing)
        {
            ChangeDialogueState(DialogueState.FinishWriting);
        }
        else if (_dialogueState == DialogueState.FinishWriting)
        {
            if (_spitchFinished)
            {
                _dialogueStep++;
                ChangeDialogueState(DialogueState.StartWriting);
            }
            else
            {
                ChangeDialogueState(DialogueState.Writing);
            }
        }
    }

    /// <summary>
    /// Shows only the speaking side's portrait and name, and only if the speaker has a skin sprite,
    /// then applies the expression and clears both Hide bools.
    /// </summary>
    public void ChangeAvatar()
    {
        if (_currentDialogue == null)
        {
            return;
        }

        // Both sides are hidden and unnamed first, so the other speaker's portrait does not stay
        // on screen.
        SetActiveSpaker(true, false);
        speakerLeft.speakerName.text = string.Empty;

        SetActiveSpaker(false, false);
        speakerRight.speakerName.text = string.Empty;

        if (_currentDialogue.isLeft)
        {

            speakerLeft.speakerImage.sprite = _currentDialogue.speaker.speakerSkin;
            if (speakerLeft.speakerImage.sprite != null)
            {
                SetActiveSpaker(true, true);
                speakerLeft.speakerName.text = _currentDialogue.speaker.speakerName;
            }
        }
        else
        {
            speakerRight.speakerImage.sprite = _currentDialogue.speaker.speakerSkin;
            if (speakerRight.speakerImage.sprite != null)
            {
                SetActiveSpaker(false, true);
                speakerRight.speakerName.text = _currentDialogue.speaker.speakerName;
            }
        }
        ChangeExpression();
        _animator.SetBool("HideLeft", false);
        _animator.SetBool("HideRight", false);
    }

    /// <summary>
    /// These four helpers only set Animator bools; ResetAnimationBools clears them again when
    /// StartWriting exits.
    /// </summary>
    private void ShowLeft()
    {
        _animator.SetBool("HideRight", true);
        _animator.SetBool("ShowLeft", true);
    }

    private void ShowRight()
    {
        _animator.SetBool("HideLeft", true);
        _animator.SetBool("ShowRight", true);
    }

    private void SwitchLeft()
    {
        _animator.SetBool("HideLeft", true);
        _animator.SetBool("ShowLeft", true);
    }

    private void SwitchRight()
    {
        _animator.SetBool("HideRight", true);
        _animator.SetBool("ShowRight", true);
    }

    // Lancement du texte
    private void StartWritingEnter()
    {
        // Input is re-enabled here because FinishWritingEnter turns it off after the last page of
        // a non-interactive line.
        if(dialogueRaycaster != null)
        {
            dialogueRaycaster.enabled = true;
        }
        dialogueImageButton.raycastTarget = true;

        _indexPage = 0;
        SetActiveEndingText(false);

        SetText(string.Empty);

        // Pages are rebuilt before any typing, since Writing and FinishWriting index into
        // spitchPages.
        FillSpitchPage();

        // The first line, or a change of side, plays Show on the new side; the same side with
        // another speaker name plays Switch. In those cases the state stays StartWriting, whose
        // update step is empty. The same side with the same speaker goes straight to Writing.
        if (_oldDialogue != null)
        {
            if (_oldDialogue.isLeft != _currentDialogue.isLeft)
            {
                if (_currentDialogue.isLeft)
                {
                    ShowLeft();
                }
                else
                {
                    ShowRight();
                }
            }
            else if (_oldDialogue.speaker.speakerName != _currentDialogue.speaker.speakerName)
            {
                if (_currentDialogue.isLeft)
                {
                    SwitchLeft();
                }
                else
                {
                    SwitchRight();
                }
            }
            else
            {
                // This nested change runs StartWritingExit, which sets _oldDialogue and resets the
                // Animator bools, before WritingEnter clears the text.
                ChangeDialogueState(DialogueState.Writing);
                ChangeExpression();
            }
        }
        else
        {
            if (_currentDialogue.isLeft)
            {
                ShowLeft();
            }
            else
            {
                ShowRight();
            }
        }
    }

    private void StartWritingUpdate()
    {
    }

    private void StartWritingExit()
    {
        // Recorded here so the next StartWritingEnter and CloseDialogue see the line that was just
        // shown.
        _oldDialogue = _currentDialogue;
        ResetAnimationBools();
    }

    // Ecriture en cours
    private void WritingEnter()
    {
        _indexLetter = 0;
        _spitchFinished = false;
        SetActiveEndingText(false);

        SetText(string.Empty);

        if (_buttonIsActive)
        {
            dialogueButton.interactable = true;
        }
    }

    private void WritingUpdate()
    {
        // Lines without letter timing jump straight to FinishWriting, which shows the whole page
        // at once.
        if (!_currentDialogue.useLetterTime)
        {
            ChangeDialogueState(DialogueState.FinishWriting);
        }
        else
        {
            // At most one letter is typed per frame. The timer is reset to 0 rather than reduced,
            // so leftover time is dropped and frames slower than timePerLetter type more slowly.
            if (_letterTimer >= timePerLetter)
            {
                _letterTimer = 0;

                if (_indexLetter >= 0 && _indexLetter < spitchPages[_indexPage].Length)
                {
                    AddCharacter(spitchPages[_indexPage][_indexLetter]);
                    ++_indexLetter;
                }

                // An empty page has length 0 and finishes on the first timer tick.
                if (_indexLetter >= spitchPages[_indexPage].Length)
                {
                    ChangeDialogueState(DialogueState.FinishWriting);
                }
            }
        }
    }

    private void WritingExit()
    {
        if (_buttonIsActive)
        {
            dialogueButton.interactable = false;
        }
        // Advancing the page index on exit means it already points at the next page; reaching the
        // page count marks the whole line as finished.
        ++_indexPage;

        if (_indexPage >= spitchPages.Count)
        {
            _spitchFinished = true;
        }
    }

    // Ecriture finie
    private void FinishWritingEnter()
    {
        if (_buttonIsActive)
        {
            dialogueButton.interactable = true;
        }
        // Shows the full page, which also completes it when OnTouch skipped the typing.
        SetText(spitchPages[_indexPage - 1]);
        
        if (_currentDialogue.isInteractive)
        {
            SetActiveEndingText(true);
        }
        // When more pages follow, an ellipsis is appended. On the last page of a non-interactive
        // line, the raycaster, button and button image stop taking input.
        if (!_spitchFinished)
        {
            AddString("...");
        }
        else if (!_currentDialogue.isInteractive)
        {
            if (dialogueRaycaster != null)
            {
                dialogueRaycaster.enabled = false;
            }
            dialogueButton.interactable = false;
            dialogueImageButton.raycastTarget = false;
        }
    }

    private void FinishWritingUpdate()
    {
    }

    private void FinishWritingExit()
    {
        if (_buttonIsActive)
        {
            dialogueButton.interactable = false;
        }

        // After the last page, a tutorial-skipping line advances the tutorial with its skip
        // message; _oldDialogue is the line just finished, set when its StartWriting phase exited.
        if (_spitchFinished)
        {
            if (_oldDialogue != null && _oldDialogue.isTutorialSkipper)
            {
                TutorialManager.TutorialNextStep(_oldDialogue.skipMessage);
            }
        }
    }

    public void Pause()
    {
        _isPaused = true;
    }

    public void Play()
    {
        _isPaused = false;
    }

    public void Replay()
    {
        // Restarts from the first step. _oldDialogue is kept, so the first replayed line may use
        // Switch or no animation instead of Show.
        _dialogueStep = 0;

        // If CloseDialogue had set its bool, that bool is cleared and ShowDialogue is set through
        // OpenDialogue.
        if (_animator.GetBool("CloseDialogue"))
        {
            _animator.SetBool("CloseDialogue", false);
            OpenDialogue();
        }

        ChangeDialogueState(DialogueState.StartWriting);
    }

    public void ActiveDialogueButton()
    {
        // The flag lets later state changes re-enable the button as well.
        _buttonIsActive = true;
        dialogueButton.interactable = true;
        if (dialogueRaycaster != null)
        {
            dialogueRaycaster.enabled = true;
        }
    }

    public void DeactiveDialogueButton()
    {
        _buttonIsActive = false;
        dialogueButton.interactable = false;
        if (dialogueRaycaster != null)
        {
            dialogueRaycaster.enabled = false;
        }
    }

    public void NextDialogue()
    {
        _dialogueStep++;
        ChangeDialogueState(DialogueState.StartWriting);
    }

    public void PreviousDialogue()
    {
        // Stepping back from 0 gives -1, which UpdateDialogueStateMachine treats as the end.
        _dialogueStep--;
        ChangeDialogueState(DialogueState.StartWriting);
    }

    public void CloseDialogue()
    {
        // Hides the portrait on the side of the last shown line; if no line has been shown, only
        // the close bool is set.
        if (_oldDialogue != null && _oldDialogue.isLeft)
        {
            _animator.SetBool("HideLeft", true);
        }
        if (_oldDialogue != null && !_oldDialogue.isLeft)
        {
            _animator.SetBool("HideRight", true);
        }
        _animator.SetBool("CloseDialogue", true);
        if (dialogueRaycaster != null)
        {
            dialogueRaycaster.enabled = false;
        }
    }

    public void OpenDialogue()
    {
        _animator.SetBool("ShowDialogue", true);
    }

    /// <summary>
    /// Resets the Animator bools, including CloseDialogue, advances the tutorial for a
    /// tutorial-skipping last line, then applies onCloseAction.
    /// </summary>
    public void OnClosedDialogue()
    {
        ResetAnimationBools();
        _animator.SetBool("CloseDialogue", false);

        if (_oldDialogue != null && _oldDialogue.isTutorialSkipper)
        {
            TutorialManager.TutorialNextStep(_oldDialogue.skipMessage);
        }

        if (onCloseAction == OnCloseAction.Destroy)
        {
            Destroy(gameObject);
        }
        else if (onCloseAction == OnCloseAction.Deactive)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// ShowDialogue is cleared here too; CloseDialogue is not, and only Replay and OnClosedDialogue
    /// clear it.
    /// </summary>
    private void ResetAnimationBools()
    {
        _animator.SetBool("HideLeft", false);
        _animator.SetBool("ShowRight", false);
        _animator.SetBool("HideRight", false);
        _animator.SetBool("ShowLeft", false);
        _animator.SetBool("SwitchRight", false);
        _animator.SetBool("SwitchLeft", false);
        _animator.SetBool("ShowDialogue", false);
    }

    public bool IsInteractable()
    {
        if (_currentDialogue == null)
        {
            return false;
        }

        return _currentDialogue.isInteractive;
    }

    /// <summary>
    /// A line must have been fetched first; _currentDialogue keeps the last line after the end,
    /// because the out-of-range branch returns before refetching.
    /// </summary>
    public bool IsFinished()
    {
        if (_currentDialogue == null)
        {
            return false;
        }

        return _dialogueStep < 0 || _dialogueStep >= dialogues.list.Count;
    }

    public bool IsSpitchFinished()
    {
        if (_currentDialogue == null)
        {
            return false;
        }
        return _spitchFinished;
    }

    /// <summary>
    /// Hides the main text, both portraits and names, and the optional background, then shows the
    /// bubble and moves it to this line's bubblePosition on every call.
    /// </summary>
    public void ActiveBubble()
    {
        spitchText.enabled = false;
        speakerLeft.speakerImage.enabled = false;
        speakerLeft.speakerNameBackground.enabled = false;
        speakerLeft.speakerName.enabled = false;
        speakerRight.speakerImage.enabled = false;
        speakerRight.speakerNameBackground.enabled = false;
        speakerRight.speakerName.enabled = false;
        if (spitchBackground != null)
        {
            spitchBackground.enabled = false;
        }

        if (bubble.gameObject != null)
        {
            if (!bubble.gameObject.activeInHierarchy)
            {
                bubble.gameObject.SetActive(true);
            }
            bubble.gameObject.GetComponent<RectTransform>().anchoredPosition = _currentDialogue.bubblePosition;
        }
    }

    /// <summary>
    /// Reverse of ActiveBubble: it turns those components back on but does not reactivate portrait
    /// objects that SetActiveSpaker hid.
    /// </summary>
    public void DeactiveBubble()
    {
        spitchText.enabled = true;
        speakerLeft.speakerImage.enabled = true;
        speakerLeft.speakerNameBackground.enabled = true;
        speakerLeft.speakerName.enabled = true;
        speakerRight.speakerImage.enabled = true;
        speakerRight.speakerNameBackground.enabled = true;
        speakerRight.speakerName.enabled = true;
        if (spitchBackground != null)
        {
            spitchBackground.enabled = true;
        }

        if (bubble.gameObject != null && bubble.gameObject.activeInHierarchy)
        {
            bubble.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The three text helpers write to the bubble only while its object is active in the hierarchy,
    /// so they follow ActiveBubble and DeactiveBubble.
    /// </summary>
    public void AddString(string message)
    {
        if (bubble.gameObject != null && bubble.gameObject.activeInHierarchy)
        {
            bubble.spitchText.text += message;
        }
        else
        {
            spitchText.text += message;
        }
    }

    public void AddCharacter(char character)
    {
        if (bubble.gameObject != null && bubble.gameObject.activeInHierarchy)
        {
            bubble.spitchText.text += character;
        }
        else
        {
            spitchText.text += character;
        }
    }

    public void SetText(string message)
    {
        if (bubble.gameObject != null && bubble.gameObject.activeInHierarchy)
        {
            bubble.spitchText.text = message;
        }
        else
        {
            spitchText.text = message;
        }
    }

    /// <summary>
    /// Both indicators are toggled together; the bubble's indicator is toggled only when a bubble
    /// object is assigned.
    /// </summary>
    public void SetActiveEndingText(bool active)
    {
        if (bubble.gameObject != null)
        {
            bubble.thereIsMoreImage.gameObject.SetActive(active);
        }

        thereIsMoreImage.gameObject.SetActive(active);
    }

    /// <summary>
    /// Hides both expression overlays, then shows one on the speaking side only when the speaker
    /// exists, expressionID is within its expressions array and that entry has a sprite.
    /// </summary>
    public void ChangeExpression()
    {
        if (_currentDialogue == null)
        {
            return;
        }

        if (_currentDialogue.speaker == null)
        {
            SetActiveExpression(false);
            return;
        }

        if (_currentDialogue.expressionID < 0)
        {
            SetActiveExpression(false);
            return;
        }


        if (_currentDialogue.expressionID >= _currentDialogue.speaker.expressions.Length)
        {
            SetActiveExpression(false);
            return;
        }
        SetActiveExpression(false);

        DialogueSpeaker.Expression e = _currentDialogue.speaker.expressions[_currentDialogue.expressionID];
        if (e == null || e.expression == null)
        {
            return;
        }
        SetupExpression(_currentDialogue.isLeft, e);
    }

    private void SetActiveExpression(bool active)
    {
        speakerLeft.speakerExpression.enabled = active;
        speakerRight.speakerExpression.enabled = active;
    }

    private void SetupExpression(bool isLeft, DialogueSpeaker.Expression expression)
    {
        if (isLeft)
        {
            speakerLeft.speakerExpression.enabled = true;
            speakerLeft.speakerExpression.sprite = expression.expression;
            // Size and anchored position come from the expression; the angle sets the world Z
            // rotation in degrees.
            speakerLeft.speakerExpressionTR.sizeDelta = expression.size;
            speakerLeft.speakerExpressionTR.anchoredPosition = expression.position;
            speakerLeft.speakerExpressionTR.eulerAngles = new Vector3(0, 0, expression.angle);
        }
        else
        {
            speakerRight.speakerExpression.enabled = true;
            speakerRight.speakerExpression.sprite = expression.expression;
            speakerRight.speakerExpressionTR.sizeDelta = expression.size;
            speakerRight.speakerExpressionTR.anchoredPosition = expression.position;
            speakerRight.speakerExpressionTR.eulerAngles = new Vector3(0, 0, expression.angle);
        }
    }

    /// <summary>
    /// Toggles one side's portrait image and name background objects; callers clear the name Text
    /// separately.
    /// </summary>
    private void SetActiveSpaker(bool left, bool active)
    {
        if (left)
        {
            speakerLeft.speakerImage.gameObject.SetActive(active);
            speakerLeft.speakerNameBackground.gameObject.SetActive(active);
        }
        else
        {
            speakerRight.speakerImage.gameObject.SetActive(active);
            speakerRight.speakerNameBackground.gameObject.SetActive(active);
        }
    }

    // Séparation du string des dialogues par la variable actuelle et prise en compte des retour à la ligne
    void FillSpitchPage()
    {
        // Pages are split at the last separator before a 150-character limit; "' " matches an
        // apostrophe followed by a space.
        spitchPages.Clear();
        string[] separators = {",", ".", "!", "' ", " ", Environment.NewLine, "?", "\t"};

        PackPage(_currentDialogue.GetTranslatedSpitch(), separators);
    }

    void PackPage(string _String, string[] _Separators)
    {
        // Text under 150 characters becomes a single page as is, so empty text gives one empty
        // page.
        int maxCaract = (_String.Length < 150) ? _String.Length : 150;

        if (maxCaract < 150)
        {
            spitchPages.Add(_String);

        }
        else
        {
            string currentString = _String.Substring(0, maxCaract);
            int indexLastSeparator = -1;

            // Keeps the rightmost position of any separator within the first 150 characters.
            for (int i = 0; i < _Separators.Length; ++i)
            {
                int index = currentString.LastIndexOf(_Separators[i]);
                if (index > indexLastSeparator)
                {
                    indexLastSeparator = index;
                }
            }

            // The separator itself starts the next page. For example, 200 characters with the last
            // space at index 140 give a page of characters 0 to 139 and a 60-character remainder,
            // which becomes the next page.
            if (indexLastSeparator > 0)
            {
                var subString = currentString.Substring(0, indexLastSeparator);
                spitchPages.Add(subString);
                PackPage(_String.Substring(indexLastSeparator, _String.Length - indexLastSeparator), _Separators);
            }
            else
            {
                // With no separator after position 0, the text is cut at exactly 150 characters.
                spitchPages.Add(currentString);
                PackPage(_String.Substring(maxCaract, _String.Length - maxCaract), _Separators);
            }
        }
    }
}
