// Missing game type, written from its callers: base of the tutorials. A tutorial runs from its Start to Deactive, walking through
// its steps (TutorialInfos); the game tells it what happens through TutorialManager and asks it questions.
using UnityEngine;
using UnityEngine.UI;

public abstract class TutorialObject : MonoBehaviour
{
    public int tutorialId;
    public TutorialInfos infos;
    public Image fog;
    public RectTransform thisTransform;

    [System.NonSerialized]
    public TutorialInfos.Info currentInfo;

    private int _currentStep = -1;
    private Transform _isolated;
    private Transform _isolatedParent;
    private DialogueManager _dialogue;

    /// The ends of the dialogue's animations (animation events in Unity): the speaker shown, then the text is written; the dialogue closed.
    public class DialogueAnimationEvents : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (stateInfo.IsName("CloseDialogue"))
                animator.SendMessage("OnClosedDialogue");
            else if (stateInfo.IsName("ShowLeft") || stateInfo.IsName("ShowRight"))
            {
                animator.SendMessage("ChangeAvatar");
                animator.SendMessage("ChangeDialogueState", DialogueManager.DialogueState.Writing);
            }
        }
    }

    protected virtual void Start()
    {
        if (thisTransform == null)
            thisTransform = (RectTransform)transform;
        if (infos == null)
            infos = ScriptableObject.CreateInstance<TutorialInfos>();
        infos = infos.For(GetType().Name);

        TutorialManager.Register(this);
        if (GameManager.instance != null && GameManager.instance.tutorialTriggers.GetFromId(tutorialId) != null)
            GameManager.instance.tutorialTriggers.SetCurrent(tutorialId, true);

        SetStep(0, true);
    }

    public string CurrentStep()
    {
        return currentInfo != null ? currentInfo.stepName : string.Empty;
    }

    /// Something happened; by default the next step of this tutorial.
    public virtual void NextStep(string message)
    {
        SetStep(_currentStep + 1);
    }

    public virtual bool YesNoQuestion(string question)
    {
        return false;
    }

    public virtual object GetValue(string name)
    {
        return null;
    }

    /// Goes to a step; unless forced, only forward.
    public void SetStep(int id, bool force = false)
    {
        if (id < 0 || id >= infos.list.Count || (!force && id <= _currentStep))
            return;

        RestoreIsolated();
        _currentStep = id;
        currentInfo = infos.list[id];

        GameObject toIsolate = GetObjectToIsolate();
        if (fog != null)
            fog.enabled = toIsolate != null;
        if (toIsolate != null)
        {
            _isolated = toIsolate.transform;
            _isolatedParent = _isolated.parent;
            _isolated.SetParent(GetRightParent(), true);
        }

        Time.timeScale = currentInfo.pauseTime ? 0f : 1f;
        if (!string.IsNullOrEmpty(currentInfo.dialogue))
            ShowDialogue(Resources.Load<Dialogues>(currentInfo.dialogue));
    }

    /// The step's dialogue, in a new DialogueManager of the tutorial (in place of the last one).
    private void ShowDialogue(Dialogues dialogues)
    {
        if (_dialogue != null)
            Destroy(_dialogue.gameObject);
        _dialogue = Instantiate(Resources.Load<GameObject>("Tutorials/DialogueManager"), transform).GetComponent<DialogueManager>();
        _dialogue.dialogues = dialogues;
        _dialogue.gameObject.AddComponent<Animator>().AddBehaviour(ScriptableObject.CreateInstance<DialogueAnimationEvents>());
    }

    /// The object of the current step shown above the fog.
    protected virtual GameObject GetObjectToIsolate()
    {
        return string.IsNullOrEmpty(currentInfo.isolate) ? null : GameObject.Find(currentInfo.isolate);
    }

    /// Where the isolated object goes while isolated.
    protected virtual RectTransform GetRightParent()
    {
        return thisTransform;
    }

    private void RestoreIsolated()
    {
        if (_isolated != null)
            _isolated.SetParent(_isolatedParent, true);
        _isolated = null;
        _isolatedParent = null;
    }

    public void StartTime()
    {
        Time.timeScale = 1f;
    }

    /// Ends the tutorial: it is finished for the player.
    public void Deactive()
    {
        RestoreIsolated();
        StartTime();
        TutorialManager.Unregister(this);

        if (GameManager.instance != null)
        {
            TutorialTrigger trigger = GameManager.instance.tutorialTriggers.GetFromId(tutorialId);
            if (trigger != null)
            {
                GameManager.instance.tutorialTriggers.SetCurrent(tutorialId, false);
                if (!trigger.Finished)
                    GameManager.instance.tutorialTriggers.SetFinished(tutorialId, true);
            }
        }

        Destroy(gameObject);
    }

    protected virtual void OnDestroy()
    {
        TutorialManager.Unregister(this);
    }
}
