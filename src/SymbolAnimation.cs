/*
 * Plays a symbol's mood animations. Callers set state, and Update fires the Animator trigger named
 * after it whenever it differs from the last one fired, so trigger names must match the State
 * names. Each helper calls ResetLastState before setting state, so even a repeated state plays
 * again on the next frame.
 */
using UnityEngine;

public class SymbolAnimation : MonoBehaviour
{
    public enum State
    {
        Idle,
        Surprised,
        Sad,
        Excited,
        Energetic,
        Destabilize,
        Win,
        Loose,
        EqOk,
        AtkNok,
        DefOk,
        DefNok,
        EqNok,
        AtkOk,
        Mock,
        None

    }

    public State state;
    private State _lastState;
    public Symbol.SymbolType symbolType;

    public Animator anim;

    // Update is called once per frame
    public void Update()
    {
        if (_lastState != state)
        {
            anim.SetTrigger(state.ToString());
            _lastState = state;
        }
    }

    public void Cry()
    {
        ResetLastState();
        state = State.Sad;
    }

    public void Destabilize()
    {
        ResetLastState();
        state = State.Destabilize;
    }

    public void Surprised()
    {
        ResetLastState();
        state = State.Surprised;
    }

    public void Energetic()
    {
        ResetLastState();
        state = State.Energetic;
    }

    public void Excited()
    {
        ResetLastState();
        state = State.Excited;
    }

    public void Idle()
    {
        ResetLastState();
        state = State.Idle;
    }

    public void ResetLastState()
    {
        _lastState = State.None;
    }
}
