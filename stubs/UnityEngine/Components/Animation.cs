// Engine stand-in: the animation types (Animator and its controllers, state info, AnimationClip,
// AnimationEvent, AnimationCurve). Nothing is animated: the Animator keeps the parameters the game
// sets and the state that Play puts it in. A controller's graph is plain: each of its triggers
// leads to the state of its name, which the Animator enters at its next update (a later frame, as
// in the engine). Clips are blank art, so a state has no length; its clip has no marks (animation
// events) unless the controller gives it some, sent to the object's behaviours as its time passes them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class AnimationClip : Object
    {
    }

    public class Avatar : Object
    {
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    /// <summary>A mark in a clip: at time, the clip calls functionName on the object's behaviours with stringParameter.</summary>
    public class AnimationEvent
    {
        public string functionName;
        public string stringParameter;
        public float time;
    }

    /// <summary>A state of a controller and its clip's marks.</summary>
    [Serializable]
    internal class AnimatorState
    {
        [SerializeField] internal string m_Name;
        [SerializeField] internal AnimationEvent[] m_Events = new AnimationEvent[0];
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimatorControllerParameter[] m_Parameters = new AnimatorControllerParameter[0];
        [SerializeField] private AnimatorState[] m_States = new AnimatorState[0];

        internal AnimatorControllerParameter[] Parameters => m_Parameters;

        /// <summary>The state of that name; one the controller says nothing of has a blank clip.</summary>
        internal AnimatorState State(string name) => Array.Find(m_States, s => s.m_Name == name) ?? new AnimatorState { m_Name = name };
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }

    public struct AnimatorClipInfo
    {
        private AnimationClip m_Clip;

        public AnimationClip clip => m_Clip;
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;

        internal AnimatorStateInfo(string name)
        {
            m_Name = name;
        }

        /// <summary>The state's clip length in seconds; a state's clip is blank art, so 0.</summary>
        public float length => 0f;

        public bool loop => false;

        public int shortNameHash => Hash(m_Name);

        /// <summary>Whether this is the state of that name, or of that "Layer.State" path.</summary>
        public bool IsName(string name) => m_Name != null && (name == m_Name || name.EndsWith("." + m_Name, StringComparison.Ordinal));

        /// <summary>Whether the state carries that tag; states are blank here and carry none.</summary>
        public bool IsTag(string tag) => false;

        static int Hash(string s)
        {
            if (string.IsNullOrEmpty(s)) return 0;
            uint h = 2166136261;
            foreach (char c in s) h = (h ^ c) * 16777619;
            return (int)h;
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The animators with a trigger to take or marks still to send.</summary>
        static readonly List<Animator> s_Running = new List<Animator>();

        private RuntimeAnimatorController m_Controller;
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();
        private Dictionary<int, string> m_States = new Dictionary<int, string>();
        [NonSerialized] private float m_StateTime;
        [NonSerialized] private int m_Sent;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                // A new controller starts from its own defaults, as the engine rebinds on a change.
                if (value != m_Controller) Rebind();
                m_Controller = value;
            }
        }

        public Avatar avatar { get; set; }
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }

        public int layerCount => m_Controller != null ? 1 : 0;

        public AnimatorControllerParameter[] parameters => m_Controller != null ? (AnimatorControllerParameter[])m_Controller.Parameters.Clone() : new AnimatorControllerParameter[0];

        /// <summary>Sets the trigger; one of the controller's takes the first layer to its state at the next update.</summary>
        public void SetTrigger(string name)
        {
            m_Values[name] = true;
            if (Trigger(name) != null && !s_Running.Contains(this)) s_Running.Add(this);
        }

        AnimatorControllerParameter Trigger(string name) => m_Controller == null ? null
            : Array.Find(m_Controller.Parameters, p => p.type == AnimatorControllerParameterType.Trigger && (name == null ? GetBool(p.name) : p.name == name));

        public void ResetTrigger(string name) => m_Values[name] = false;

        public void SetBool(string name, bool value) => m_Values[name] = value;

        public bool GetBool(string name) => m_Values.TryGetValue(name, out object v) && v is bool b && b;

        public void SetFloat(string name, float value) => m_Values[name] = value;

        public float GetFloat(string name) => m_Values.TryGetValue(name, out object v) && v is float f ? f : 0f;

        public void SetInteger(string name, int value) => m_Values[name] = value;

        public int GetInteger(string name) => m_Values.TryGetValue(name, out object v) && v is int i ? i : 0;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        /// <summary>Puts the layer (-1: the first) in the named state at once; its clip's marks are not sent.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_States[layer < 0 ? 0 : layer] = stateName;
            if (layer <= 0) m_Sent = int.MaxValue;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            m_States.TryGetValue(layerIndex, out string state);
            return new AnimatorStateInfo(state);
        }

        /// <summary>The state a transition leads to; a trigger's state is entered at once at the update, so there is none.</summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(null);

        public bool IsInTransition(int layerIndex) => false;

        /// <summary>The clips playing in the layer's state; clips are blank art, so none.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        /// <summary>Evaluates the animator; there is no pose to work out here.</summary>
        public void Update(float deltaTime)
        {
        }

        /// <summary>
        /// The engine's update of the animators, once a frame after the coroutines: an enabled one
        /// takes a trigger set into its state, or plays its state's clip on, sending the marks it passes.
        /// </summary>
        internal static void UpdateAll(float deltaTime)
        {
            foreach (Animator animator in s_Running.ToArray())
            {
                if (IsNull(animator) || animator.m_Controller == null) s_Running.Remove(animator);
                else if (animator.isActiveAndEnabled && !animator.Advance(animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : deltaTime)) s_Running.Remove(animator);
            }
        }

        /// <summary>Forgets the running animators, as the engine does when it starts again.</summary>
        internal static void Reset() => s_Running.Clear();

        /// <summary>One update; answers whether the state still has marks to send.</summary>
        bool Advance(float deltaTime)
        {
            AnimatorControllerParameter trigger = Trigger(null);
            if (trigger != null)
            {
                m_Values[trigger.name] = false;
                m_States[0] = trigger.name;
                m_StateTime = 0f;
                m_Sent = 0;
            }
            else
            {
                m_StateTime += deltaTime;
            }
            m_States.TryGetValue(0, out string name);
            AnimationEvent[] events = name == null ? new AnimationEvent[0] : m_Controller.State(name).m_Events;
            while (m_Sent < events.Length && events[m_Sent].time <= m_StateTime && isActiveAndEnabled)
            {
                AnimationEvent mark = events[m_Sent++];
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>()) Messages.Send(mb, mark.functionName, mark.stringParameter);
            }
            return m_Sent < events.Length || Trigger(null) != null;
        }

        /// <summary>Back to the default state with the parameters at their defaults.</summary>
        public void Rebind()
        {
            m_Values.Clear();
            m_States.Clear();
        }
    }

    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InSlope;
        [SerializeField] private float m_OutSlope;

        internal Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InSlope = inTangent;
            m_OutSlope = outTangent;
        }

        public float time => m_Time;

        public float value => m_Value;
        internal float inTangent => m_InSlope;
        internal float outTangent => m_OutSlope;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve = new Keyframe[0];

        public int length => m_Curve.Length;

        public Keyframe this[int index] => m_Curve[index];

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve
            {
                m_Curve = new[] { new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f) },
            };
        }

        /// <summary>The curve's value at time: Hermite between the keys around it, held flat past the ends.</summary>
        public float Evaluate(float time)
        {
            if (m_Curve.Length == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            for (int i = 1; i < m_Curve.Length; i++)
            {
                Keyframe a = m_Curve[i - 1];
                Keyframe b = m_Curve[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float s = (time - a.time) / dt;
                float s2 = s * s;
                float s3 = s2 * s;
                return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                    + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return m_Curve[m_Curve.Length - 1].value;
        }
    }
}
