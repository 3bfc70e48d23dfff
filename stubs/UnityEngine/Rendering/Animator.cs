// Stand-in for Unity's Animator (UnityEngine): a parameter table (bools, triggers, ints, floats by name hash), the
// current state of the base layer (set by Play; at start the controller's first clip) whose normalized time moves
// with the frame loop by speed / clip length (1 s when the state has no clip), and the controller it runs. The only
// transitions are the controller's trigger ones (from any state); otherwise parameters are held for the game to read
// and states change through Play.
// The current clip's events are sent (SendMessage to the Animator's GameObject) as its time passes them, each loop.
// Disabling resets state and parameters, as Unity does. Nothing is animated.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        internal int m_ShortNameHash, m_FullPathHash;
        internal float m_NormalizedTime, m_Length;

        public int shortNameHash => m_ShortNameHash;
        public int fullPathHash => m_FullPathHash;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_ShortNameHash || h == m_FullPathHash;
        }
    }

    public class Animator : Behaviour
    {
        // Unity's hash: CRC-32 of the UTF-8 name.
        static uint[] s_Crc;
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint i = 0; i < 256; i++)
                {
                    uint c = i;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[i] = c;
                }
                s_Crc = t;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
                crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        [SerializeField] RuntimeAnimatorController m_Controller;

        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();

        bool m_HasState;
        int m_StateHash, m_StatePathHash;
        AnimationClip m_StateClip;
        float m_NormalizedTime;

        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                m_Controller = value;
                m_HasState = false;
            }
        }

        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => m_Bools.TryGetValue(StringToHash(name), out bool value) && value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            m_Bools[id] = true;
            var to = m_Controller != null ? m_Controller.TransitionOn(id) : null;
            if (to == null) return;
            // the transition takes the trigger
            m_Bools.Remove(id);
            EnsureState();
            EnterState(StringToHash(to.name));
            m_NormalizedTime = 0f;
        }
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;

        public void Play(string stateName) => Play(StringToHash(stateName), -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(StringToHash(stateName), layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);

        // Hash 0 keeps the current state (only its time changes); without a time, a new state starts at 0 and the
        // current one keeps going.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // The layer argument is ignored in this stub, so every call acts on the one base-layer
            // state; Unity plays the state on the given layer.
            EnsureState();
            bool same = stateNameHash == 0 || stateNameHash == m_StateHash || stateNameHash == m_StatePathHash;
            // A hash with no matching state still becomes the current state here, with no clip;
            // Unity warns that the state could not be found and keeps the current one.
            if (!same) EnterState(stateNameHash);
            if (!float.IsNegativeInfinity(normalizedTime)) m_NormalizedTime = normalizedTime;
            else if (!same) m_NormalizedTime = 0f;
        }

        // Leaves recorder playback mode; there is no recorder here, so the animator keeps running, as in Unity.
        public void StopPlayback() { }

        /// <summary>
        /// In this stub every layerIndex gets the base-layer state, unlike Unity, which reports the
        /// state of the layer asked for.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return new AnimatorStateInfo
            {
                m_ShortNameHash = m_StateHash,
                m_FullPathHash = m_StatePathHash,
                m_NormalizedTime = m_NormalizedTime,
                m_Length = StateLength,
            };
        }

        float StateLength
        {
            get
            {
                var clip = m_StateClip != null && m_Controller != null ? m_Controller.ClipOf(m_StateClip) : null;
                return clip != null && clip.length > 0f ? clip.length : 1f;
            }
        }

        void EnterState(int hash)
        {
            m_StateClip = m_Controller != null ? m_Controller.FindState(hash) : null;
            if (m_StateClip != null)
            {
                m_StateHash = StringToHash(m_StateClip.name);
                m_StatePathHash = StringToHash("Base Layer." + m_StateClip.name);
            }
            else
            {
                m_StateHash = hash;
                m_StatePathHash = hash;
            }
            m_HasState = true;
        }

        // The default state: the controller's first clip.
        void EnsureState()
        {
            if (m_HasState) return;
            var clips = m_Controller != null ? m_Controller.OriginalClips : null;
            var first = clips != null && clips.Length > 0 ? clips[0] : null;
            m_StateClip = first;
            m_StateHash = first != null ? StringToHash(first.name) : 0;
            m_StatePathHash = first != null ? StringToHash("Base Layer." + first.name) : 0;
            m_NormalizedTime = 0f;
            m_HasState = true;
        }

        void Update()
        {
            if (m_Controller == null) return;
            EnsureState();
            float dt = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            float from = m_NormalizedTime;
            m_NormalizedTime += dt * speed / StateLength;
            FireEvents(from, m_NormalizedTime);
        }

        // Events whose time (in any loop) lies in (from, to] - time 0 too when the state starts - in time order; the
        // argument is the parameter the event sets (object, string, float or int, in that order). A callback that
        // changes the state or disables the animator stops the rest.
        void FireEvents(float from, float to)
        {
            var state = m_StateClip;
            var clip = state != null ? m_Controller.ClipOf(state) : null;
            if (clip == null || clip.events.Length == 0 || to <= from) return;
            float len = StateLength;
            for (int loop = Mathf.Max(0, Mathf.FloorToInt(from)); loop <= Mathf.FloorToInt(to); loop++)
                foreach (var e in clip.events)
                {
                    float n = loop + e.time / len;
                    if (!(n > from || n == 0f && from == 0f) || n > to) continue;
                    if (!m_HasState || m_StateClip != state) return;
                    object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter
                        : !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter
                        : e.floatParameter != 0f ? e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : null;
                    gameObject.SendMessage(e.functionName, arg);
                }
        }

        void OnDisable()
        {
            m_Bools.Clear(); m_Ints.Clear(); m_Floats.Clear();
            m_HasState = false;
        }
    }
}
