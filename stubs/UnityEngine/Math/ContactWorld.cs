// Stand-in helper for Unity's physics simulation (UnityEngine, internal): one world of colliders (3D or 2D) that,
// once per fixed step, moves rigidbodies, pushes dynamic bodies out of solid colliders, and sends
// OnTriggerEnter/Stay/Exit and OnCollisionEnter/Stay/Exit (with the world's suffix, e.g. "2D") by SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal interface IShapeCollider
    {
        bool IsActive { get; }
        bool IsTriggerShape { get; }
        PhysicsShape WorldShape();
        IPhysicsBody Body { get; }
        GameObject GameObject { get; }
    }

    internal interface IPhysicsBody
    {
        bool IsDynamic { get; }
        Vector3 Velocity { get; }
        GameObject GameObject { get; }
        void Depenetrate(Vector3 move, Vector3 normal);
    }

    internal sealed class ContactWorld
    {
        readonly string m_Suffix;
        readonly Func<IShapeCollider, IShapeCollider, object> m_MakeCollision;
        readonly Dictionary<(IShapeCollider, IShapeCollider), bool> m_Pairs = new Dictionary<(IShapeCollider, IShapeCollider), bool>();

        public ContactWorld(string suffix, Func<IShapeCollider, IShapeCollider, object> makeCollision)
        {
            m_Suffix = suffix; m_MakeCollision = makeCollision;
        }

        static (IShapeCollider, IShapeCollider) Key(IShapeCollider a, IShapeCollider b)
            => RuntimeHelpersHash(a) <= RuntimeHelpersHash(b) ? (a, b) : (b, a);
        static int RuntimeHelpersHash(object o) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);

        // the layer collision matrix (Unity's Physics settings): pairs of layers that neither collide nor trigger
        readonly bool[] m_IgnoredLayers = new bool[32 * 32];
        public void IgnoreLayers(int a, int b, bool ignore) { m_IgnoredLayers[a * 32 + b] = ignore; m_IgnoredLayers[b * 32 + a] = ignore; }
        public bool AreLayersIgnored(int a, int b) => m_IgnoredLayers[a * 32 + b];
        bool Ignored(Entry a, Entry b) => m_IgnoredLayers[a.col.GameObject.layer * 32 + b.col.GameObject.layer];

        public void Clear() { m_Pairs.Clear(); Array.Clear(m_IgnoredLayers, 0, m_IgnoredLayers.Length); }

        struct Entry { public IShapeCollider col; public PhysicsShape shape; public Bounds bounds; public IPhysicsBody body; }

        static List<Entry> Snapshot(IEnumerable<IShapeCollider> colliders)
        {
            var list = new List<Entry>();
            foreach (var c in colliders)
            {
                if (!c.IsActive) continue;
                var s = c.WorldShape();
                list.Add(new Entry { col = c, shape = s, bounds = s.bounds, body = c.Body });
            }
            return list;
        }

        // Push dynamic bodies out of solid (non-trigger) colliders and cancel their velocity into the surface.
        public void Resolve(IEnumerable<IShapeCollider> colliders)
        {
            var all = Snapshot(colliders);
            foreach (var e in all)
            {
                if (e.body == null || !e.body.IsDynamic || e.col.IsTriggerShape) continue;
                var shape = e.col.WorldShape();
                foreach (var o in all)
                {
                    if (o.col == e.col || o.col.IsTriggerShape || o.body == e.body || Ignored(e, o)) continue;
                    if (!shape.bounds.Intersects(o.bounds)) continue;
                    if (!PhysicsShape.Overlap(shape, o.shape, out Vector3 n, out float depth, out _) || depth <= 1e-4f) continue;
                    bool bothDynamic = o.body != null && o.body.IsDynamic;
                    // Two dynamic bodies each take half the overlap depth whatever their masses,
                    // and the other body takes its own half when its turn in the loop comes.
                    // Unity's solver instead shares the separation between the bodies by their
                    // masses.
                    e.body.Depenetrate(n * (bothDynamic ? depth * 0.5f : depth), n);
                    shape = e.col.WorldShape();
                }
            }
        }

        // Compare this step's touching pairs with the last step's and send the messages.
        public void UpdateContacts(IEnumerable<IShapeCollider> colliders)
        {
            var all = Snapshot(colliders);
            var now = new Dictionary<(IShapeCollider, IShapeCollider), bool>();
            for (int i = 0; i < all.Count; i++)
            {
                var e = all[i];
                if (e.body == null) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    var o = all[j];
                    if (i == j || o.body == e.body || Ignored(e, o)) continue;
                    if (o.body != null && j < i) continue;      // body-body pairs once
                    bool trigger = e.col.IsTriggerShape || o.col.IsTriggerShape;
                    if (!trigger && !e.body.IsDynamic && (o.body == null || !o.body.IsDynamic)) continue;
                    if (!e.bounds.Intersects(o.bounds)) continue;
                    if (!PhysicsShape.Overlap(e.shape, o.shape)) continue;
                    now[Key(e.col, o.col)] = trigger;
                }
            }
            var events = new List<(string msg, IShapeCollider a, IShapeCollider b)>();
            foreach (var kv in now)
            {
                bool had = m_Pairs.TryGetValue(kv.Key, out bool wasTrigger) && wasTrigger == kv.Value;
                string kind = kv.Value ? "OnTrigger" : "OnCollision";
                events.Add((kind + (had ? "Stay" : "Enter"), kv.Key.Item1, kv.Key.Item2));
            }
            foreach (var kv in m_Pairs)
            {
                if (now.TryGetValue(kv.Key, out bool cur) && cur == kv.Value) continue;
                var (a, b) = kv.Key;
                if (!a.IsActive || !b.IsActive) continue;     // as in Unity: no Exit for disabled or destroyed colliders
                events.Add(((kv.Value ? "OnTrigger" : "OnCollision") + "Exit", a, b));
            }
            m_Pairs.Clear();
            foreach (var kv in now) m_Pairs[kv.Key] = kv.Value;

            foreach (var ev in events)
            {
                bool trigger = ev.msg.StartsWith("OnTrigger", StringComparison.Ordinal);
                Send(ev.msg, ev.a, ev.b, trigger ? ev.b : m_MakeCollision(ev.a, ev.b));
                Send(ev.msg, ev.b, ev.a, trigger ? ev.a : m_MakeCollision(ev.b, ev.a));
            }
        }

        // Message to the collider's object and, if different, its rigidbody's object.
        void Send(string msg, IShapeCollider self, IShapeCollider other, object arg)
        {
            var go = self.GameObject;
            if (go == null || !go.IsLive) return;
            go.SendMessage(msg + m_Suffix, arg, SendMessageOptions.DontRequireReceiver);
            var bgo = self.Body?.GameObject;
            if (bgo != null && bgo != go && bgo.IsLive) bgo.SendMessage(msg + m_Suffix, arg, SendMessageOptions.DontRequireReceiver);
        }
    }
}
