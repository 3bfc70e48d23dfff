// Stand-in for URP's volume framework (UnityEngine.Rendering): a Volume holds a profile; a profile holds volume
// components (post-processing overrides) found by type with TryGet; parameters hold values that SetValue copies
// from another parameter. Nothing is post-processed.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class Volume : Behaviour
    {
        VolumeProfile m_Profile;

        public VolumeProfile sharedProfile;

        // As in URP: the profile this volume uses (its shared one; a new empty one when it has none).
        public VolumeProfile profile
        {
            get
            {
                if (m_Profile == null) m_Profile = sharedProfile != null ? sharedProfile : ScriptableObject.CreateInstance<VolumeProfile>();
                return m_Profile;
            }
            set => m_Profile = value;
        }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (var c in components)
                if (c is T t) { component = t; return true; }
            component = null;
            return false;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    public abstract class VolumeParameter
    {
        public bool overrideState;
        public abstract void SetValue(VolumeParameter parameter);
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        public VolumeParameter(T value, bool overrideState) { m_Value = value; this.overrideState = overrideState; }

        public virtual T value { get => m_Value; set => m_Value = value; }

        // Copies the other parameter's value as is (no clamping), as URP does.
        public override void SetValue(VolumeParameter parameter) => m_Value = ((VolumeParameter<T>)parameter).m_Value;
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        readonly float min, max;

        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState)
        {
            this.min = min; this.max = max;
        }

        public override float value { get => m_Value; set => m_Value = Mathf.Clamp(value, min, max); }
    }

    public class NoInterpMinFloatParameter : VolumeParameter<float>
    {
        readonly float min;

        public NoInterpMinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { this.min = min; }

        public override float value { get => m_Value; set => m_Value = Mathf.Max(value, min); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    // URP's colour-adjustments override; contrast and saturation run from -100 to 100.
    public class ColorAdjustments : VolumeComponent
    {
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }
}
