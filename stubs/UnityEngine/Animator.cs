// Stand-in for Unity's Animator, AnimatorStateInfo and StateMachineBehaviour: a plain state machine whose states the scene layout adds.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo { }

    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AnimatorState
    {
        public string name, next;
        public float length;
        public StateMachineBehaviour[] behaviours;
        public string EventMethod; // sent by name (SendMessage) to the animator's GameObject when the state is entered
        public Vector3? Pose;      // local position the animated object takes when the state is entered
    }

    public class Animator : Behaviour
    {
        class Transition { public string trigger, param, to, from; public bool value; }

        readonly List<AnimatorState> states = new List<AnimatorState>();
        readonly List<Transition> transitions = new List<Transition>();
        readonly List<string> triggers = new List<string>(), changedBools = new List<string>();
        readonly List<KeyValuePair<string, bool>> bools = new List<KeyValuePair<string, bool>>();
        AnimatorState current;
        float timeInState;

        // The first state added is the default state, entered on the first Update. After `length` seconds a state moves to `next` (if any).
        public AnimatorState AddState(string name, float length = 0, string next = null, params StateMachineBehaviour[] behaviours)
        {
            var s = new AnimatorState { name = name, length = length, next = next, behaviours = behaviours };
            states.Add(s);
            return s;
        }

        // SetTrigger(trigger) moves to toState from any state (or only from fromState); the trigger waits until a transition uses it.
        public void AddTrigger(string trigger, string toState, string fromState = null)
        {
            transitions.Add(new Transition { trigger = trigger, to = toState, from = fromState });
        }

        // SetBool(param, value) moves to toState from any state (or only from fromState), once per SetBool call.
        public void AddBool(string param, bool value, string toState, string fromState = null)
        {
            transitions.Add(new Transition { param = param, value = value, to = toState, from = fromState });
        }

        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }

        public void SetBool(string name, bool value)
        {
            bools.RemoveAll(b => b.Key == name);
            bools.Add(new KeyValuePair<string, bool>(name, value));
            changedBools.Add(name);
        }

        void Update()
        {
            if (current == null)
            {
                if (states.Count > 0) Enter(states[0]);
                return;
            }
            timeInState += Time.deltaTime;
            string to = null;
            foreach (Transition t in transitions)
            {
                if (t.from != null && t.from != current.name) continue;
                if (t.trigger != null ? !triggers.Remove(t.trigger) : !changedBools.Contains(t.param) || !bools.Contains(new KeyValuePair<string, bool>(t.param, t.value))) continue;
                to = t.to;
                break;
            }
            changedBools.Clear();
            if (to == null && current.next != null && timeInState >= current.length) to = current.next;
            if (to != null) Enter(states.Find(s => s.name == to));
        }

        void Enter(AnimatorState state)
        {
            if (current != null) foreach (StateMachineBehaviour b in current.behaviours) b.OnStateExit(this, new AnimatorStateInfo(), 0);
            current = state;
            timeInState = 0;
            if (state.Pose.HasValue) transform.localPosition = state.Pose.Value;
            foreach (StateMachineBehaviour b in state.behaviours) b.OnStateEnter(this, new AnimatorStateInfo(), 0);
            if (state.EventMethod != null) gameObject.SendMessage(state.EventMethod);
        }
    }
}
