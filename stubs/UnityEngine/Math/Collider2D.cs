// Stand-in for Unity's 2D colliders (UnityEngine): Collider2D, BoxCollider2D, CapsuleCollider2D as flat shapes in the
// XY plane (from the Transform's position, Z rotation and scale) that the 2D contact world uses.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public abstract class Collider2D : Behaviour, IShapeCollider
    {
        internal static readonly List<Collider2D> s_All = new List<Collider2D>();

        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        protected Collider2D() { s_All.Add(this); Physics2D.Hook(); }

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
        public Rigidbody2D attachedRigidbody => m_GameObject != null ? (Rigidbody2D)m_GameObject.GetComponentInParent(typeof(Rigidbody2D), true) : null;
        public Bounds bounds => Shape().bounds;

        internal bool IsActive => enabled && !m_Destroyed && m_GameObject != null && m_GameObject.IsLive;
        internal abstract PhysicsShape Shape();

        // world center of the offset, the Z angle and the XY scale
        internal void Frame(out Vector3 center, out Quaternion rot, out Vector2 scale)
        {
            var t = transform;
            Vector3 p = t.TransformPoint(m_Offset);
            center = new Vector3(p.x, p.y, 0f);
            rot = Quaternion.Euler(0f, 0f, t.eulerAngles.z);
            Vector3 s = t.lossyScale;
            scale = new Vector2(Math.Abs(s.x), Math.Abs(s.y));
        }

        bool IShapeCollider.IsActive => IsActive;
        bool IShapeCollider.IsTriggerShape => m_IsTrigger;
        PhysicsShape IShapeCollider.WorldShape() => Shape();
        IPhysicsBody IShapeCollider.Body => attachedRigidbody;
        GameObject IShapeCollider.GameObject => m_GameObject;
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override PhysicsShape Shape()
        {
            Frame(out Vector3 c, out Quaternion r, out Vector2 s);
            return PhysicsShape.Box(c, r, new Vector3(m_Size.x * s.x * 0.5f, m_Size.y * s.y * 0.5f, 0f));
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField] CapsuleDirection2D m_Direction;
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public CapsuleDirection2D direction { get => m_Direction; set => m_Direction = value; }

        internal override PhysicsShape Shape()
        {
            Frame(out Vector3 c, out Quaternion r, out Vector2 s);
            float w = m_Size.x * s.x, h = m_Size.y * s.y;
            bool vertical = m_Direction == CapsuleDirection2D.Vertical;
            float radius = (vertical ? w : h) * 0.5f;
            float halfLine = Math.Max(0f, (vertical ? h : w) * 0.5f - radius);
            Vector3 axis = r * (vertical ? Vector3.up : Vector3.right) * halfLine;
            return PhysicsShape.Capsule(c - axis, c + axis, radius);
        }
    }
}
