// Stand-in for InControl's KeyCombo: one key or a chord of keys (e.g. Shift + A), pressed when all its keys are held.
using System;
using System.Linq;

namespace InControl
{
    public struct KeyCombo : IEquatable<KeyCombo>
    {
        Key[] keys;

        /// <summary>
        /// Any number of keys is accepted here, with None and duplicates dropped. InControl's
        /// KeyCombo packs its keys into one 64-bit value, so it holds at most eight.
        /// </summary>
        public KeyCombo(params Key[] keys)
        {
            this.keys = (keys ?? new Key[0]).Where(k => k != Key.None).Distinct().ToArray();
        }

        public int IncludeCount => keys?.Length ?? 0;

        public Key GetInclude(int index) => keys[index];

        public bool IsPressed
        {
            get
            {
                if (IncludeCount == 0) return false;
                foreach (var key in keys)
                    if (!KeyInfo.IsPressed(key)) return false;
                return true;
            }
        }

        // Modifiers first, then the other keys, as "Shift + A".
        public override string ToString()
        {
            if (IncludeCount == 0) return "None";
            return string.Join(" + ", keys.OrderBy(k => KeyInfo.IsModifier(k) ? 0 : 1).Select(KeyInfo.Name));
        }

        // "LeftShift+A": the text Save/Load use.
        internal string Serialize() => IncludeCount == 0 ? "None" : string.Join("+", keys.Select(k => k.ToString()));

        internal static KeyCombo Deserialize(string text) =>
            new KeyCombo(text.Split('+').Select(s => (Key)Enum.Parse(typeof(Key), s.Trim())).ToArray());

        public bool Equals(KeyCombo other)
        {
            if (IncludeCount != other.IncludeCount) return false;
            for (int i = 0; i < IncludeCount; i++)
                if (!other.keys.Contains(keys[i])) return false;
            return true;
        }

        public override bool Equals(object obj) => obj is KeyCombo other && Equals(other);

        public override int GetHashCode()
        {
            int hash = 0;
            if (keys != null)
                foreach (var key in keys) hash ^= (int)key * 397;
            return hash;
        }

        public static bool operator ==(KeyCombo a, KeyCombo b) => a.Equals(b);
        public static bool operator !=(KeyCombo a, KeyCombo b) => !a.Equals(b);
    }
}
