// Stand-in for Unity's Shader (UnityEngine): a named object found by name (one object per name), plus the global
// shader property table that Shader.SetGlobal* writes. Nothing is compiled or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_ByName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, float> s_GlobalFloats = new Dictionary<string, float>();
        static readonly Dictionary<string, Vector4> s_GlobalVectors = new Dictionary<string, Vector4>();

        static Shader() { EngineLoop.AfterReset += () => { s_GlobalFloats.Clear(); s_GlobalVectors.Clear(); }; }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            if (!s_ByName.TryGetValue(name, out var s) || s == null)
                s_ByName[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalFloat(string name, float value) => s_GlobalFloats[name] = value;
        public static void SetGlobalVector(string name, Vector4 value) => s_GlobalVectors[name] = value;
    }
}
