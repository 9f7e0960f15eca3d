/*
 * Runs the tie-break mini-game. When the react panel opens and both players picked the same
 * symbol, it maps that symbol to a tap, slice or shape gesture, freezes time until the intro
 * animation ends, and counts hits into a completion total. On the panel's timeout it packs the
 * local total into a GestureResult, sends it over the network, and waits for the opponent's result
 * through OnReceiveGestureStatic. Once both results are in, the higher completion decides the
 * LockReact call and HideDisplay takes the UI down. A static instance lets recognizers, the
 * network layer and AI code reach the running round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DrawGameplayManager : MonoBehaviour
{
    /// <summary>
    /// Result of one player's round: completion is the hit count from _totalCompletionGesture,
    /// score is copied from completion in ProcessResult, and time is only filled for Shape (0 for
    /// the other gestures).
    /// </summary>
    [System.Serializable]
    public class GestureResult
    {
        public Player playerID;
        public float time;
        public float completion;
        public float score;
    }

    /// <summary>
    /// The numeric value doubles as the index into recognizerObjects (TapTap 0, Slice 1, Shape 2),
    /// so the inspector array must follow this order.
    /// </summary>
    public enum GesturesNames
    {
        TapTap,
        Slice,
        Shape,
        None
    }

    /// <summary>
    /// Invoked by StartGesture after the recognizer object is switched on; both delegates are
    /// cleared in OnDestroy.
    /// </summary>
    public delegate void OnGestureStart();
    public OnGestureStart OnGestureStartImpl;

    /// <summary>
    /// Invoked by StopGesture with the local result, before that result is sent to the network.
    /// </summary>
    public delegate void OnGestureEnd(GestureResult gestureResult);
    public OnGestureEnd OnGestureEndImpl;

    private ReactPanelAnimation reactPanel;
    private FightSystem fightSystem;

    [Header("Background")]
    public Animator backgroundAnimator;
    [Header("Resources")]
    public Sprite[] actionSprites = new Sprite[3];
    [Header("Objects Recognizer")]
    public DrawGameplayObject[] recognizerObjects = new DrawGameplayObject[0];
    [Header("Animation")]
    public GameObject holderUI;
    public Image actionImage;
    public UINumbers countActionText;
    public Image countActionHit;
    public RectTransform holderCountAction;
    public Animator symbolAnimator;
    public Animator instruction;
    public Animator timer;
    [Header("Versus")]
    public GameObject versusGO;
    public UINumbers blueNumbers;
    public RectTransform hitNumbersCanvas;
    public RectTransform hitSpriteRectT;

    [Header("Raycasting")]
    public GraphicRaycaster canvasP3;
    public GraphicRaycaster canvasUI;

    /// <summary>
    /// Hit count for the current round; each accepted tap, slice or traced lap adds 1.
    /// </summary>
    private float _totalCompletionGesture;
    private int _objectIDCurrentGesture;
    private GesturesNames _currentGestureName = GesturesNames.None;
    /// <summary>
    /// Stays null until StopGesture builds it, which is what CanDoAction checks to stop counting
    /// after the timeout.
    /// </summary>
    private GestureResult _localPlayerResult;
    private GestureResult _remotePlayerResult;
    /// <summary>
    /// Counts ProcessResult calls, one local and one remote per round; StartGesture and the
    /// resolved round both set it back to 0.
    /// </summary>
    private int _resultReceivedCount;
    
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; every static method goes through it, so the most
    /// recently awakened manager receives all static calls.
    /// </summary>
    private static DrawGameplayManager _instance = null;
    private void Awake()
    {
        _instance = this;
    }
    void OnDestroy()
    {
        _instance = null;
        reactPanel = null;
        OnGestureStartImpl = null;
        OnGestureEndImpl = null;
    }

	/// <summary>
	/// Hides all gesture UI and recognizers, then hooks OnReactPanelShow onto the react panel so
	/// each round starts from there.
	/// </summary>
	void Start()
    {
        // turn off all child
        if (backgroundAnimator != null)
            backgroundAnimator.gameObject.SetActive(false);
        symbolAnimator.gameObject.SetActive(false);
        countActionText.enabled = false;
        holderUI.SetActive(false);

		for (int i = 0; i < recognizerObjects.Length; ++i)
        {
            recognizerObjects[i].gameObject.SetActive(false);
        }

        fightSystem = FightSystem.instance;
        if (fightSystem == null)
        {
            Debug.LogError("DrawGameplayManager::Start : FightInstance is null");
        }

        if (FightSystemUI.instance == null)
        {
            Debug.LogError("DrawGameplayManager::Start : FightInstanceUI is null");
        }

        reactPanel = FightSystemUI.instance.reactPanelAnimation;
        if (reactPanel == null)
        {
            Debug.LogError("DrawGameplayManager::Start : React Panel Animation is null");
        }

        reactPanel.onPanelShow = OnReactPanelShow;

        // Moves this object to the end of its parent's children; in a UI hierarchy later siblings
        // draw on top.
        gameObject.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Only a tie (same symbol for both players) starts a round: Rock maps to Shape, Paper to Slice
    /// and Scissors to TapTap. The timeout handler is attached after StartGesture, so the panel's
    /// timeout is what ends the gesture.
    /// </summary>
    void OnReactPanelShow()
    {
        // Start react panel (gameplay)
        if (fightSystem.LastChoosenSymbolP1 == fightSystem.LastChoosenSymbolP2)
        {
            ShowBackground();

            SoundManager.PlayMusic(SoundManager.MusicSound.MiniGame, false, false);
            symbolAnimator.gameObject.SetActive(true);
            switch (fightSystem.LastChoosenSymbolP1)
            {
                case Symbol.SymbolType.Rock:
                    StartGesture(GesturesNames.Shape);
                    break;

                case Symbol.SymbolType.Paper:
                    StartGesture(GesturesNames.Slice);
                    break;

                case Symbol.SymbolType.Scissors:
                    StartGesture(GesturesNames.TapTap);
                    break;

                default:
                    break;
            }

            reactPanel.onTimedOut = OnReactPanelTimeOut;
        }
    }

    private void OnReactPanelTimeOut()
    {
        StopGesture();
    }

    /// <summary>
    /// Resets all per-round state and freezes scaled time with timeScale 0; CanDoAction refuses
    /// input until OnEndDrawAnim restores it. It then prepares the matching recognizer and shows
    /// the intro animation.
    /// </summary>
    private void StartGesture(GesturesNames gestureName)
    {
        _currentGestureName = gestureName;

        Time.timeScale = 0f;

        _remotePlayerResult = null;
        _localPlayerResult = null;
        _resultReceivedCount = 0;

        _totalCompletionGesture = 0f;
        // The enum value picks the recognizer, and the Init methods cast that entry to its
        // concrete type, so a mismatched array entry fails the cast.
        _objectIDCurrentGesture = (int)gestureName;

        switch (gestureName)
        {
            case GesturesNames.TapTap:
                InitSimpleTab();
                symbolAnimator.SetTrigger("Scissors");
                TutorialManager.TutorialNextStep("ScissorsDrawAppear");
                break;

            case GesturesNames.Shape:
                symbolAnimator.SetTrigger("Rock");
                InitShapeTrace();
                TutorialManager.TutorialNextStep("RockDrawAppear");
                break;

            case GesturesNames.Slice:
                symbolAnimator.SetTrigger("Paper");
                InitSlice();
                TutorialManager.TutorialNextStep("PaperDrawAppear");
                break;

            case GesturesNames.None:
            default:
                Debug.LogError("DrawGameplayManager::StartGesture : Invalid Gesture Name\n" + System.Environment.StackTrace);
                break;
        }

        recognizerObjects[_objectIDCurrentGesture].gameObject.SetActive(true);

        if (OnGestureStartImpl != null)
            OnGestureStartImpl();

        ShowBackground();
        StartDrawAnim();
        // Pointer raycasts on these two canvases are off for the gesture so they don't take the
        // input; StopGesture turns them back on.
        canvasP3.enabled = false;
        canvasUI.enabled = false;
    }

    /// <summary>
    /// Called from the react panel's timeout. The local result is always labelled Player1; it is
    /// raised locally, sent over the network, then counted by ProcessResult.
    /// </summary>
    private void StopGesture()
    {
        _localPlayerResult = new GestureResult();
        _localPlayerResult.playerID = Player.Player1;
		if (_currentGestureName == GesturesNames.Shape)
        {
            // Only Shape reports a time, the panel's CurrentActionTime scaled by ReactTime;
            // GetIATimeRange matches this by giving 0..0 for the other gestures.
            _localPlayerResult.time = reactPanel.CurrentActionTime * reactPanel.ReactTime;
        }
        else
        {
            _localPlayerResult.time = 0f;
        }
        _localPlayerResult.completion = _totalCompletionGesture;

        timer.SetTrigger("Waiting");

        if (OnGestureEndImpl != null)
            OnGestureEndImpl(_localPlayerResult);

        PhotonGameNetwork.instance.SendDrawGameplayGesture(_localPlayerResult, false);
        ProcessResult();

		canvasP3.enabled = true;
        canvasUI.enabled = true;
    }

    /// <summary>
    /// Takes the opponent's result from OnReceiveGestureStatic and relabels it Player2, since
    /// StopGesture labels every locally built result Player1.
    /// </summary>
    private void OnReceiveGesture(GestureResult gestureResult)
    {
        _remotePlayerResult = gestureResult;
        _remotePlayerResult.playerID = Player.Player2;

        ProcessResult();
    }

    /// <summary>
    /// Resolves the round once both sides have reported, in either order. The local player wins
    /// only on a strictly higher score: completions 12 vs 9 lock Inaction with 0, while 9 vs 9 or 8
    /// vs 9 lock Attack with 0.5. Only the remote score is drawn in blueNumbers.
    /// </summary>
    private void ProcessResult()
    {
        ++_resultReceivedCount;

        if (_resultReceivedCount >= 2 && _localPlayerResult != null && _remotePlayerResult != null)
        {
            _localPlayerResult.score = _localPlayerResult.completion;
            _remotePlayerResult.score = _remotePlayerResult.completion;

            blueNumbers.DisplayNumbers((int)_remotePlayerResult.score, hitNumbersCanvas);

            versusGO.SetActive(true);

            if (_localPlayerResult.score > _remotePlayerResult.score)
            {
                reactPanel.LockReact(SymbolFight.ActionType.Inaction, 0f);
            }
            else
            {
                reactPanel.LockReact(SymbolFight.ActionType.Attack, 0.5f);
            }

            _resultReceivedCount = 0;
            // HideDisplay reads the children of hitNumbersCanvas, the same parent passed to
            // DisplayNumbers above, so it starts only after that call.
            StartCoroutine(HideDisplay());

            recognizerObjects[_objectIDCurrentGesture].gameObject.SetActive(false);

            TutorialManager.TutorialNextStep("EndDrawGame");
        }
    }
    
    /// <summary>
    /// Each Init method casts the current recognizer to its concrete type and resets it, then sets
    /// the action sprite and counter for a fresh round.
    /// </summary>
    private void InitSimpleTab()
    {
        DrawGameplayTapFullscreen tapFullscreen = (DrawGameplayTapFullscreen)recognizerObjects[_objectIDCurrentGesture];
        tapFullscreen.Reset();

        actionImage.sprite = actionSprites[0];
        countActionText.enabled = true;
        DisplayCompletion(0);
    }

    private void InitShapeTrace()
    {
        DrawGameplayShape shape = (DrawGameplayShape)recognizerObjects[_objectIDCurrentGesture];
        // The shape recognizer calls back into CanDoAction and OnShapeTraced through this
        // reference.
        shape.manager = this;
        shape.Reset();

        actionImage.sprite = actionSprites[1];
        // Unlike tap and slice, the counter is only cleared here; the hit image stays off until
        // DisplayCompletion gets a nonzero count.
        countActionHit.enabled = false;
        countActionText.Reset();
    }

    private void InitSlice()
    {
        DrawGameplaySlice slice = (DrawGameplaySlice)recognizerObjects[_objectIDCurrentGesture];
        slice.Reset();

        actionImage.sprite = actionSprites[2];
        countActionText.enabled = true;
        DisplayCompletion(0);
    }

    private void ShowBackground()
    {
        backgroundAnimator.gameObject.SetActive(true);
    }

    private void HideBackground()
    {
        backgroundAnimator.SetTrigger("Hide");
    }

    private void StartDrawAnim()
    {
        actionImage.enabled = true;
        holderUI.SetActive(true);
    }

    /// <summary>
    /// Called by DrawGameplayTieAnimation.OnEndAnimation at the end of the intro. Setting timeScale
    /// back to 1 is what lets CanDoAction accept input; a tutorial answering StopTime keeps time
    /// frozen.
    /// </summary>
    public void OnEndDrawAnim()
    {
        actionImage.enabled = false;

        if (TutorialManager.IsPresent)
        {
            Time.timeScale = (TutorialManager.TutorialQuestion("StopTime") ? 0f : 1f);
        }
        else
        {
            Time.timeScale = 1f;
        }

        // Shows the gesture hint; DeactiveHand sets Idle back to true on the first hit unless the
        // tutorial answers ShowHand.
        instruction.SetBool("Idle", false);
        switch (_currentGestureName)
        {
            case GesturesNames.TapTap:
                instruction.SetTrigger("Tap");
                break;

            case GesturesNames.Slice:
                instruction.SetTrigger("Slice");
                break;

            case GesturesNames.Shape:
                instruction.SetTrigger("Trace");
                break;
        }
    }

    /// <summary>
    /// Waits briefly before reading hitNumbersCanvas, then keeps the result on screen for one more
    /// second before hiding everything and returning to the fight music. WaitForSeconds uses scaled
    /// time, so it only advances while timeScale is above 0.
    /// </summary>
    public IEnumerator HideDisplay()
    {
        yield return new WaitForSeconds(0.05f);

        Transform newParent = null;
        for (int i = 0; i < hitNumbersCanvas.childCount; ++i)
        {
            Transform child = hitNumbersCanvas.GetChild(i);

            // Picks the active child with the largest local x, or null if no child is active; an
            // inactive child never replaces the current pick, even if it lies further right.
            if (newParent == null || child.localPosition.x > newParent.localPosition.x)
            {
                if (child.gameObject.activeSelf)
                    newParent = child;
            }
        }

        hitSpriteRectT.parent = newParent;
        hitSpriteRectT.localScale = Vector3.one;
        // Set after reparenting, so the offset is in the chosen child's space.
        hitSpriteRectT.anchoredPosition = new Vector2(100, -70);
		
		yield return new WaitForSeconds(1f);

        instruction.SetBool("Idle", true);
		symbolAnimator.SetTrigger("Empty");
        symbolAnimator.gameObject.SetActive(false);
        
        HideBackground();
        holderUI.SetActive(false);

        SoundManager.PlayMusic(SoundManager.MusicSound.Fight, true, false);

        blueNumbers.Reset();
        versusGO.SetActive(false);
    }

    /// <summary>
    /// The hit image appears only for a nonzero count, so a fresh round shows a bare 0.
    /// </summary>
    private void DisplayCompletion(int number)
    {
        countActionHit.enabled = (number != 0);
        countActionText.Reset();
        countActionText.DisplayNumbers(number, holderCountAction);
    }

    /// <summary>
    /// True only for the running gesture, after OnEndDrawAnim has set timeScale to 1 and before
    /// StopGesture has built the local result, so input during the intro or after the timeout is
    /// ignored.
    /// </summary>
    public bool CanDoAction(GesturesNames name)
    {
        return (name == _currentGestureName && Time.timeScale >= 1f && _localPlayerResult == null);
    }

    /// <summary>
    /// Static entry for recognizers; it dispatches on the current gesture and needs a live
    /// instance, since _instance is not checked here. shapePercent is only used by Shape, and only
    /// OnShapeTraced checks CanDoAction; OnTap and OnSlice count every call.
    /// </summary>
    public static void IncrementCompletionGesture(float shapePercent)
    {
        switch (_instance._currentGestureName)
        {
            case GesturesNames.TapTap:
                _instance.OnTap();
                break;

            case GesturesNames.Slice:
                _instance.OnSlice();
                break;

            case GesturesNames.Shape:
                _instance.OnShapeTraced(shapePercent);
                break;
        }
    }

    public void OnTap()
    {
        DeactiveHand();

        _totalCompletionGesture++;
        DisplayCompletion((int)_totalCompletionGesture);
        symbolAnimator.SetTrigger("ScissorsHit");

        // Random.Range with ints excludes the upper bound, so this picks FX value 18, 19 or 20.
        int rndSound = Random.Range(18, 21);
        SoundManager.PlayFX((SoundManager.FXSound)rndSound, false, false, false);
    }

    public void OnShapeTraced(float averageDistance)
    {
        if (!CanDoAction(GesturesNames.Shape))
            return;

        // averageDistance is a lap's mean closeness ratio, from 0 to 1. A lap averaging below 0.2
        // is dropped: four relays scoring 0.3, 0.2, 0.1 and 0.1 average 0.175 and earn nothing.
        if (averageDistance < 0.2f)
            return;

        DeactiveHand();
        symbolAnimator.SetTrigger("RockHit");

        _totalCompletionGesture++;
        DisplayCompletion((int)_totalCompletionGesture);

        // Picks 21 or 22.
        int rndSound = Random.Range(21, 23);
        SoundManager.PlayFX((SoundManager.FXSound)rndSound, false, false, false);
    }

    public void OnSlice()
    {
        _totalCompletionGesture++;
        DisplayCompletion((int)_totalCompletionGesture);
        symbolAnimator.SetTrigger("PaperHit");

        // Picks 23, 24, 25 or 26.
        int rndSound = Random.Range(23, 27);
        SoundManager.PlayFX((SoundManager.FXSound)rndSound, false, false, false);
    }

    public void DeactiveHand()
    {
        if (TutorialManager.TutorialQuestion("ShowHand") == false)
        {
            instruction.SetBool("Idle", true);
        }
    }

    /// <summary>
    /// Entry point for incoming network results; false tells the caller that no manager was alive
    /// to take the result.
    /// </summary>
    public static bool OnReceiveGestureStatic(GestureResult gestureResult)
    {
        if (_instance == null)
            return false;

        _instance.OnReceiveGesture(gestureResult);

        return true;
    }

    public static GestureResult GetRemoteGestureResult()
    {
        if (_instance == null)
            return null;
        
        return _instance._remotePlayerResult;
    }

    public static GestureResult GetLocalGestureResult()
    {
        if (_instance == null)
            return null;

        return _instance._localPlayerResult;
    }

    /// <summary>
    /// Gives the AI a min/max pair for its completion, with RangeAttribute as a plain holder. Min
    /// is twice the difficulty index; max is (index + 1) * 2 plus the local player's count so far.
    /// With index 1 and 5 local hits, the range is 2..9. All three gestures use the same formula,
    /// and None gives null.
    /// </summary>
    public static RangeAttribute GetIACompletionRange(IALogic.IABase.IADifficulty difficulty)
    {
        if (_instance == null)
            return null;

        int ID_Diff = (int)difficulty;

        float minCompletion = ID_Diff * 2;

        switch (_instance._currentGestureName)
        {
            case GesturesNames.TapTap:
                return new RangeAttribute(minCompletion, (ID_Diff + 1) * 2 + _instance._totalCompletionGesture);

            case GesturesNames.Shape:
                return new RangeAttribute(minCompletion, (ID_Diff + 1) * 2 + _instance._totalCompletionGesture);

            case GesturesNames.Slice:
                return new RangeAttribute(minCompletion, (ID_Diff + 1) * 2 + _instance._totalCompletionGesture);

            default:
                return null;
        }
    }

    /// <summary>
    /// Returns one random completion rather than a range, with a different spread per gesture.
    /// Random.Range excludes the top, so index 0 gives 5..101 for TapTap, 5..16 for Shape and 5..61
    /// for Slice. _instance is not checked here.
    /// </summary>
    public static int GetMainBotCompletionRange(IALogic.IABase.IADifficulty difficulty)
    {
        int ID_Diff = (int)difficulty;
        switch (_instance._currentGestureName)
        {
            case GesturesNames.TapTap:
                return (int)((ID_Diff + 1) * 2 + Random.Range(3, 100));

            case GesturesNames.Shape:
                return (int)((ID_Diff + 1) * 2 + Random.Range(3, 15));

            case GesturesNames.Slice:
                return (int)((ID_Diff + 1) * 2 + Random.Range(3, 60));

            default:
                return 0;
        }
    }
    /// <summary>
    /// Mirrors StopGesture: only Shape reports a time, bounded by the panel's ReactTime, while the
    /// other gestures are fixed at 0.
    /// </summary>
    public static RangeAttribute GetIATimeRange(IALogic.IABase.IADifficulty difficulty)
    {
        if (_instance == null)
            return null;

        switch (_instance._currentGestureName)
        {
            case GesturesNames.TapTap:
                return new RangeAttribute(0, 0);
            case GesturesNames.Shape:
                return new RangeAttribute(0, _instance.reactPanel.ReactTime);

            case GesturesNames.Slice:
                return new RangeAttribute(0, 0);

            default:
                return null;
        }
    }

}
