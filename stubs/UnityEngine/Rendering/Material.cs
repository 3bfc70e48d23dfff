// Stand-in for Unity's Material (UnityEngine): a shader and a table of named properties (floats, colours, vectors,
// vector arrays, textures) the game writes, copied by `new Material(other)`; nothing is drawn. `color` is the
// "_Color" property (white until set).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        readonly Dictionary<string, Vector4[]> m_VectorArrays = new Dictionary<string, Vector4[]>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        // The renderer this material was instanced for by Renderer.material (null for a shared material).
        internal Renderer m_Owner;

        // Blank placeholder material (what Resources hands out for a missing path).
        Material() { shader = Shader.Find("Sprites/Default"); }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Floats) m_Floats[kv.Key] = kv.Value;
            foreach (var kv in source.m_Colors) m_Colors[kv.Key] = kv.Value;
            foreach (var kv in source.m_Vectors) m_Vectors[kv.Key] = kv.Value;
            foreach (var kv in source.m_VectorArrays) m_VectorArrays[kv.Key] = (Vector4[])kv.Value.Clone();
            foreach (var kv in source.m_Textures) m_Textures[kv.Key] = kv.Value;
        }

        // The material a SpriteRenderer starts with (Unity's "Sprites-Default").
        static Material s_SpritesDefault;
        internal static Material SpritesDefault => s_SpritesDefault ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };

        public Shader shader { get; set; }

        public Color color
        {
            get => m_Colors.TryGetValue("_Color", out var c) ? c : Color.white;
            set => m_Colors["_Color"] = value;
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;
        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;
        public void SetVectorArray(string name, Vector4[] values) => m_VectorArrays[name] = (Vector4[])values.Clone();
        public void SetTexture(string name, Texture value) => m_Textures[name] = value;
    }
}
