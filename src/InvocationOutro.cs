/*
 * Plays the outro of the invocation. Init chooses the start trigger and a camera x of -50 or 50
 * from the player's parity, chains the fighter under mover, starts the opponent's damage coroutine
 * and schedules a white fade-in after 1.28 seconds. When "InvokeOutro" exits, the handler
 * unsubscribes, calls EndInvocation and deactivates the outro.
 */
using UnityEngine;

public class InvocationOutro : MonoBehaviour {

    public GameObject cam;
    public Animator anim;

    public Transform mover;

    public GameObject particle;

    private InvocationManager _manager;

    public void Init(Fighterz fighterz, InvocationManager manager)
    {
        _manager = manager;

        int pos = 0;

        if ((int)fighterz.player % 2 == 0)
        {
            pos = -50;
            anim.SetTrigger("StartP2");
        }
        else
        {
            pos = 50;
            anim.SetTrigger("StartP1");
        }

        // A handler is added on every Init and removed only when it fires, so calling Init twice
        // before the exit would run EndInvocation twice.
        IOEventBehaviour.OnIOEvent += IOEventBehaviour_OnIOEvent;

        fighterz.animator.SetBool("Chain", true);
        fighterz.animator.SetTrigger("SuperHurt");
        cam.transform.position = new Vector3(pos, cam.transform.position.y, cam.transform.position.z);

        fighterz.transform.SetParent(mover);
        // The fighter's world y is used as its local y under mover.
        fighterz.transform.localPosition = new Vector3(0, fighterz.transform.position.y, 10f);

        StartCoroutine(fighterz.opponent.SetDamage(1.1f));

        Invoke("FadeIn", 1.28f);
    }

    private void FadeIn ()
    {
		FaderIO.instance.Fade(FaderIO.FadeType.In, Color.white, 0.64f);
	}

    private void IOEventBehaviour_OnIOEvent(StateBehaviour state, string actionName)
    {
        if (state == StateBehaviour.Exit && actionName == "InvokeOutro")
        {
            IOEventBehaviour.OnIOEvent -= IOEventBehaviour_OnIOEvent;
            _manager.EndInvocation();
            this.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        _manager = null;
        cam = null;
        particle = null;
        anim = null;
        mover = null;
    }
}
