// Stand-in for the Unity engine's components, not the engine: they store what is set and do no
// physics, audio, animation blending or drawing. The Animator holds bools, an update mode, a current
// state whose normalized time runs 1 a second, and the controller's state behaviours.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        string state;
        float time;
        public AnimatorUpdateMode updateMode;
        // Stand-in only: the StateMachineBehaviour that the controller puts on a state, by state name.
        public readonly Dictionary<string, StateMachineBehaviour> behaviours = new Dictionary<string, StateMachineBehaviour>();

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void Play(string stateName)
        {
            state = stateName;
            time = 0;
            if (behaviours.TryGetValue(stateName, out StateMachineBehaviour b)) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }
        // A stateNameHash of 0 sets the current state's time.
        public void Play(int stateNameHash, int layer, float normalizedTime) => time = normalizedTime;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state, time);

        void Update() => time += updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        public float normalizedTime { get; }
        internal AnimatorStateInfo(string state, float normalizedTime) { this.state = state; this.normalizedTime = normalizedTime; }
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
    }

    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool ignoreListenerPause;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
    }

    public class Collider2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
    }

    public class CircleCollider2D : Collider2D { }

    public class Collision2D
    {
        public Vector2 relativeVelocity;
        public GameObject gameObject;
    }

    public class AreaEffector2D : Behaviour
    {
        public float forceAngle, forceMagnitude;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    public class Toggle : Behaviour
    {
        bool on;
        public bool interactable = true;
        public ToggleEvent onValueChanged = new ToggleEvent();
        // Setting a new value raises onValueChanged.
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(value);
            }
        }
        public class ToggleEvent : Events.UnityEvent<bool> { }
    }

    public class LayoutElement : Behaviour { }
    public class VerticalLayoutGroup : Behaviour { }
    public class HorizontalLayoutGroup : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventTrigger : Behaviour { }
}
