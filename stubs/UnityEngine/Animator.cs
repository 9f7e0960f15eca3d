// Stand-in for UnityEngine's Animator and state machine types (Unity is not on this machine). No pixels: a trigger, a bool
// set to true or Play(name) enters the state of that name on the next animator update; after Engine.AnimationStateLength
// (scaled by speed) the state is left for "Idle". Attached StateMachineBehaviours get OnStateEnter/OnStateExit.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;

namespace UnityEngine
{
    /// Not Unity API inside: what a controller asset holds. Each state: the StateMachineBehaviours on it, its clip's events
    /// (a method of the animator's object called at a time in seconds), a bool parameter that replays it while true, and the
    /// state it goes on to when it ends (else Idle). With states, only triggers and Play naming one of them change the state.
    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string name, loop, then;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            public List<AnimationEvent> events = new List<AnimationEvent>();
        }
        public List<State> states = new List<State>();
        public string defaultState;   // entered whenever the animator's object becomes active
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }
    public class AnimationClip : Object { public float length = 0.5f; }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        public int fullPathHash { get { return Animator.StringToHash(stateName); } }
        public int shortNameHash { get { return fullPathHash; } }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) { return name == stateName; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public const string IdleState = "Idle";
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        public float speed = 1f;
        public AnimatorUpdateMode updateMode;
        public RuntimeAnimatorController runtimeAnimatorController;
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] List<KeyValuePair<string, StateMachineBehaviour>> behaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        [NonSerialized] readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] string state = IdleState, next;
        [NonSerialized] float stateTime;
        [NonSerialized] RuntimeAnimatorController attached;
        [NonSerialized] int eventsFired, lastTick = -2;

        // The controller's states, its behaviours attached to this animator as copies (Unity makes one set per animator).
        RuntimeAnimatorController.State StateOf(string name)
        {
            if (runtimeAnimatorController == null || runtimeAnimatorController.states.Count == 0) return null;
            if (attached != runtimeAnimatorController)
            {
                attached = runtimeAnimatorController;
                foreach (RuntimeAnimatorController.State s in attached.states)
                    foreach (StateMachineBehaviour b in s.behaviours) AddBehaviour((StateMachineBehaviour)b.ShallowCopy(), s.name);
            }
            return attached.states.FirstOrDefault(s => s.name == name);
        }
        bool HasStates { get { return runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0; } }

        public static int StringToHash(string name)
        {
            int h = 17;
            foreach (char c in name ?? "") h = unchecked(h * 31 + c);
            hashNames[h] = name;
            return h;
        }

        public void SetTrigger(string name) { triggers.Add(name); if (!HasStates || StateOf(name) != null) next = name; }
        public void ResetTrigger(string name) { triggers.Remove(name); if (next == name) next = null; }
        public void SetBool(string name, bool value)
        {
            if (value && !GetBool(name) && !HasStates) next = name;
            parameters[name] = value;
        }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) && v is int i ? i : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out object v) && v is float f ? f : 0f; }

        public void Play(string stateName) { Play(stateName, -1, 0f); }
        public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == state) stateTime = normalizedTime * Engine.AnimationStateLength;
            else next = stateName;
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime = 0f)
        {
            Play(hashNames.TryGetValue(stateNameHash, out string n) ? n : stateNameHash.ToString(), layer, normalizedTime);
        }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return Info(state); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }

        /// Unity returns the behaviours of the controller; here one is made and attached to every state on first request.
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return GetBehaviours<T>()[0]; }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            T[] found = behaviours.Select(p => p.Value).OfType<T>().Distinct().ToArray();
            if (found.Length > 0) return found;
            T made = ScriptableObject.CreateInstance<T>();
            AddBehaviour(made);
            return new[] { made };
        }

        /// Not Unity API: what an animator controller asset would hold. A behaviour attached with no state name runs on every
        /// state but Idle; with a name, only on that state.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            behaviours.Add(new KeyValuePair<string, StateMachineBehaviour>(stateName, behaviour));
        }

        AnimatorStateInfo Info(string name)
        {
            float length = Engine.AnimationStateLength;
            return new AnimatorStateInfo { stateName = name, length = length, normalizedTime = length > 0f ? stateTime / length : 1f };
        }

        void Fire(string name, bool enter)
        {
            AnimatorStateInfo info = Info(name);
            foreach (KeyValuePair<string, StateMachineBehaviour> p in behaviours.ToList())
            {
                if (p.Key == null ? name == IdleState : p.Key != name) continue;
                try
                {
                    if (enter) p.Value.OnStateEnter(this, info, 0);
                    else p.Value.OnStateExit(this, info, 0);
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        /// Called by the engine once per frame after Update.
        internal void Tick(float dt)
        {
            if (lastTick != Engine.frameCount - 1 && state == IdleState && next == null && HasStates) next = runtimeAnimatorController.defaultState;
            lastTick = Engine.frameCount;
            if (next != null)
            {
                string entering = next;
                next = null;
                if (state != IdleState) { string old = state; state = IdleState; Fire(old, false); }
                triggers.Remove(entering);
                state = entering;
                stateTime = 0f;
                eventsFired = 0;
                StateOf(entering);
                Fire(entering, true);
                return;
            }
            if (state == IdleState) return;
            stateTime += dt * speed;
            RuntimeAnimatorController.State current = StateOf(state);
            for (; current != null && eventsFired < current.events.Count && current.events[eventsFired].time <= stateTime; eventsFired++)
                gameObject.SendMessage(current.events[eventsFired].functionName, current.events[eventsFired].intParameter, SendMessageOptions.DontRequireReceiver);
            if (stateTime < Engine.AnimationStateLength) return;
            string done = state;
            state = IdleState;
            stateTime = 0f;
            Fire(done, false);
            if (next == null && current != null) next = current.loop != null && GetBool(current.loop) ? done : current.then;
            if (next == null) Fire(IdleState, true);
        }

        internal override void AfterClone(Component source)
        {
            attached = ((Animator)source).attached;
            behaviours = ((Animator)source).behaviours.Select(p => new KeyValuePair<string, StateMachineBehaviour>(p.Key, (StateMachineBehaviour)p.Value.ShallowCopy())).ToList();
        }
    }
}
