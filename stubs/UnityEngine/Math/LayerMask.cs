// Stand-in for Unity's LayerMask (UnityEngine): a 32-bit layer mask plus the project's layer name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        // The project's layers: Unity's built-in ones and the user layers that src/ names.
        static readonly string[] s_Names = BuildNames();
        /// <summary>
        /// The layer names here are a fixed table built once. Unity reads them from the project's
        /// tag and layer settings. User layers start at index 8.
        /// </summary>
        static string[] BuildNames()
        {
            var n = new string[32];
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            string[] user = { "Player", "Enemy", "Wall", "Border", "Item", "Chest", "FloorCollider", "SoundSurface", "BallisticBullets" };
            for (int i = 0; i < user.Length; i++) n[8 + i] = user[i];
            return n;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++) if (s_Names[i] != null && s_Names[i] == layerName) return i;
            return -1;
        }
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l != -1) mask |= 1 << l; }
            return mask;
        }
    }
}
