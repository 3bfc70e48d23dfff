// Stand-in for Unity's AnimationClip, RuntimeAnimatorController and AnimatorOverrideController (UnityEngine): a clip
// is a named asset with a length (a blank placeholder clip lasts 1 s); a controller lists its clips, each one being a
// state named after the clip; an override controller swaps clips of another controller while keeping its states.
// Transitions are from any state: a trigger of that name starts the state of that clip.
// A clip's events (time in seconds, in time order) are sent by the Animator playing it (see Animator.FireEvents).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public int intParameter { get; set; }
        public float floatParameter { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public class AnimationClip : Object
    {
        [SerializeField] float m_Length = 1f;
        [SerializeField] AnimationEvent[] m_Events = new AnimationEvent[0];

        public float length => m_Length;
        public AnimationEvent[] events { get => m_Events; set => m_Events = value ?? new AnimationEvent[0]; }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] clips = new AnimationClip[0];
        [SerializeField] TriggerTransition[] transitions = new TriggerTransition[0];

        [System.Serializable]
        class TriggerTransition
        {
            public string trigger;
            public AnimationClip clip;
        }

        internal virtual AnimationClip[] OriginalClips => clips ?? new AnimationClip[0];

        // The state a trigger leads to; null if none.
        internal virtual AnimationClip TransitionOn(int triggerHash)
        {
            foreach (var t in transitions ?? new TriggerTransition[0])
                if (t != null && t.clip != null && Animator.StringToHash(t.trigger) == triggerHash) return t.clip;
            return null;
        }

        // The clip played by a state (the state being named after its original clip).
        internal virtual AnimationClip ClipOf(AnimationClip original) => original;

        public AnimationClip[] animationClips
        {
            get
            {
                var orig = OriginalClips;
                var r = new AnimationClip[orig.Length];
                for (int i = 0; i < orig.Length; i++) r[i] = ClipOf(orig[i]);
                return r;
            }
        }

        // The state whose name hashes to `stateHash` (short name or "Base Layer."-prefixed path); null if none.
        internal AnimationClip FindState(int stateHash)
        {
            foreach (var c in OriginalClips)
                if (c != null && (Animator.StringToHash(c.name) == stateHash || Animator.StringToHash("Base Layer." + c.name) == stateHash))
                    return c;
            return null;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly RuntimeAnimatorController m_Base;
        readonly Dictionary<AnimationClip, AnimationClip> m_Overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { m_Base = controller; }

        internal override AnimationClip[] OriginalClips => m_Base != null ? m_Base.OriginalClips : new AnimationClip[0];

        internal override AnimationClip TransitionOn(int triggerHash) => m_Base != null ? m_Base.TransitionOn(triggerHash) : null;

        internal override AnimationClip ClipOf(AnimationClip original)
        {
            if (original != null && m_Overrides.TryGetValue(original, out var o) && o != null) return o;
            return m_Base != null ? m_Base.ClipOf(original) : original;
        }

        public int overridesCount => OriginalClips.Length;

        // Fills the list with (original clip, override clip or null) for every clip of the base controller.
        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (var c in OriginalClips)
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, c != null && m_Overrides.TryGetValue(c, out var o) ? o : null));
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (var kv in overrides)
            {
                if (kv.Key == null) continue;
                if (kv.Value == null) m_Overrides.Remove(kv.Key);
                else m_Overrides[kv.Key] = kv.Value;
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
