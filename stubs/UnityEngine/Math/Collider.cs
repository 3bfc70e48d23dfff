// Stand-in for Unity's 3D colliders (UnityEngine): Collider, BoxCollider, SphereCollider, CapsuleCollider as simple
// world-space shapes (from the Transform's position, rotation and lossy scale) that Physics queries and contacts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component, IShapeCollider
    {
        internal static readonly List<Collider> s_All = new List<Collider>();

        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        protected Collider() { s_All.Add(this); Physics.Hook(); }

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => m_GameObject != null ? (Rigidbody)m_GameObject.GetComponentInParent(typeof(Rigidbody), true) : null;
        /// <summary>
        /// Worked out from the shape even when the collider is disabled or its object inactive,
        /// unlike Unity, which gives an empty box then.
        /// </summary>
        public Bounds bounds => Shape().bounds;

        // Enabled, on a live object, not destroyed.
        internal bool IsActive => m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.IsLive;

        internal abstract PhysicsShape Shape();

        bool IShapeCollider.IsActive => IsActive;
        bool IShapeCollider.IsTriggerShape => m_IsTrigger;
        PhysicsShape IShapeCollider.WorldShape() => Shape();
        IPhysicsBody IShapeCollider.Body => attachedRigidbody;
        GameObject IShapeCollider.GameObject => m_GameObject;

        public Vector3 ClosestPoint(Vector3 position) => Shape().ClosestPoint(position);

        internal static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));
        internal static Vector3 Abs(Vector3 v) => new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override PhysicsShape Shape()
        {
            var t = transform;
            return PhysicsShape.Box(t.TransformPoint(m_Center), t.rotation, Vector3.Scale(m_Size * 0.5f, Abs(t.lossyScale)));
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override PhysicsShape Shape()
        {
            var t = transform;
            return PhysicsShape.Sphere(t.TransformPoint(m_Center), m_Radius * MaxAbs(t.lossyScale));
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;
        [SerializeField] float m_Height = 2f;
        [SerializeField] int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        /// 0 = X, 1 = Y, 2 = Z axis (local)
        public int direction { get => m_Direction; set => m_Direction = value; }

        internal override PhysicsShape Shape()
        {
            var t = transform;
            Vector3 s = Abs(t.lossyScale);
            int d = Mathf.Clamp(m_Direction, 0, 2);
            float axisScale = s[d];
            float otherScale = d == 0 ? Math.Max(s.y, s.z) : d == 1 ? Math.Max(s.x, s.z) : Math.Max(s.x, s.y);
            float r = m_Radius * otherScale;
            float halfLine = Math.Max(0f, m_Height * axisScale * 0.5f - r);
            Vector3 axis = Vector3.zero; axis[d] = 1f;
            Vector3 c = t.TransformPoint(m_Center);
            Vector3 w = t.rotation * axis * halfLine;
            return PhysicsShape.Capsule(c - w, c + w, r);
        }
    }
}
