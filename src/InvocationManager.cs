/*
 * Runs the invocation cutscene. Launch stores the fighter, stops the fight camera from following,
 * turns off the limits and the main camera, and shows the invocation object at the origin. When
 * the IO event "Invocation" enters, the invocation object is hidden and the outro is started with
 * this manager. The outro calls EndInvocation at its end, which restores the main camera and the
 * fighter's place. Launch must run before that event, because the event handler uses _invocationGo
 * and fighterz, which Launch sets.
 */
using UnityEngine;

public class InvocationManager : MonoBehaviour
{
    public static InvocationManager instance;

    public GameObject MainCam;
    public GameObject outroPref;

    public GameObject invocation;
    private GameObject _invocationGo;

    public GameObject limits;

    public Fighterz fighterz;

	private void Awake ()
    {
        // Set without any check, so the most recent instance to wake replaces the previous one.
        instance = this;
    }

    private void Start()
    {
        IOEventBehaviour.OnIOEvent += IOEventBehaviour_OnIOEvent;
    }

    private void IOEventBehaviour_OnIOEvent(StateBehaviour state, string actionName)
    {
        if (state == StateBehaviour.Enter && actionName == "Invocation")
        {
            _invocationGo.SetActive(false);

            outroPref.SetActive(true);

            // Abs first, so the mirror below always starts from a positive scale and repeated runs
            // never flip it twice.
            outroPref.transform.localScale = outroPref.transform.localScale.Abs();

            // An even player value, such as 2, mirrors the object on X; an odd value keeps it as
            // it is.
            if ((int)fighterz.player % 2 == 0)
            {
                outroPref.transform.localScale = outroPref.transform.localScale.Reverse(VectorExtension.Axe.X);
            }

            outroPref.GetComponent<InvocationOutro>().Init(fighterz, this);
        }
    }

    public void Launch(Fighterz fighterz)
    {
        this.fighterz = fighterz;

        FightCamera.instance.following = false;

        limits.SetActive(false);

        MainCam.SetActive(false);

        _invocationGo = invocation;
        _invocationGo.transform.position = Vector3.zero;

        _invocationGo.SetActive(true);

        _invocationGo.transform.localScale = _invocationGo.transform.localScale.Abs();

        if ((int)fighterz.player % 2 == 0)
        {
            _invocationGo.transform.localScale = new Vector3(_invocationGo.transform.localScale.x * -1f, _invocationGo.transform.localScale.y, _invocationGo.transform.localScale.z);
        }
    }

    public void EndInvocation()
    {
        Debug.Log("<color=red>End invocation</color>");

        // Undoes the outro's reparenting of the fighter under its mover.
        fighterz.transform.SetParent(this.transform.parent);

        // Puts the opponent at the fighter's height.
        fighterz.opponent.transform.position = new Vector3(fighterz.opponent.transform.position.x, fighterz.transform.position.y, fighterz.opponent.transform.position.z);

        MainCam.SetActive(true);

        fighterz.animator.SetBool("Chain", false);

        FaderIO.instance.Fade(FaderIO.FadeType.Out, Color.white, 0.5f);

        // With no KO animation the fighter dashes back under its own movement flags; otherwise it
        // snaps to the x of its ownMark.
        if (fighterz.animKO == null)
        {
            fighterz.animator.SetTrigger("Dash");
            fighterz.returnAfterInvoke = true;
            fighterz.startMove = true;
        }
        else
        {
            fighterz.transform.position = new Vector3(fighterz.ownMark.position.x, fighterz.transform.position.y, fighterz.transform.position.z);
        }
    }

    private void OnDestroy()
    {
        // The event is static, so without this unsubscription it would keep calling a destroyed
        // manager.
        IOEventBehaviour.OnIOEvent -= IOEventBehaviour_OnIOEvent;
        instance = null;
        MainCam = null;
        outroPref = null;
        invocation = null;
        _invocationGo = null;
        limits = null;
        fighterz = null;
    }
}
