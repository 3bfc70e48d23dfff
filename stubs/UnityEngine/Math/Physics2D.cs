// Stand-in for Unity's Physics2D, Rigidbody2D, RigidbodyType2D, ForceMode2D, Collision2D (UnityEngine): 2D bodies
// moved by their velocity each fixed step, pushed out of solid 2D colliders, and OnTrigger*2D / OnCollision*2D
// messages, run from EngineLoop.AfterFixedUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    /// What one side of a 2D contact learns about the other.
    public class Collision2D
    {
        internal Collision2D(Collider2D collider, Collider2D otherCollider) { this.collider = collider; this.otherCollider = otherCollider; }
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public class Rigidbody2D : Component, IPhysicsBody
    {
        internal static readonly List<Rigidbody2D> s_All = new List<Rigidbody2D>();

        [SerializeField] RigidbodyType2D m_BodyType;
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_GravityScale = 1f;
        [SerializeField] float m_Drag;
        Vector2 m_Velocity;

        public Rigidbody2D() { s_All.Add(this); Physics2D.Hook(); }

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }

        internal bool IsActive => !m_Destroyed && m_GameObject != null && m_GameObject.IsLive;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            m_Velocity += mode == ForceMode2D.Impulse ? force / m_Mass : force * Time.fixedDeltaTime / m_Mass;
        }

        internal void Step(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static) return;
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                m_Velocity += Physics2D.gravity * m_GravityScale * dt;
                // Drag here multiplies velocity by 1 - drag*dt, floored at 0. Unity's 2D physics
                // (Box2D) divides by 1 + drag*dt instead, so results drift apart as drag*dt grows.
                if (m_Drag > 0f) m_Velocity *= Math.Max(0f, 1f - m_Drag * dt);
            }
            if (m_Velocity != Vector2.zero) transform.position += (Vector3)(m_Velocity * dt);
        }

        bool IPhysicsBody.IsDynamic => m_BodyType == RigidbodyType2D.Dynamic;
        Vector3 IPhysicsBody.Velocity => m_Velocity;
        GameObject IPhysicsBody.GameObject => m_GameObject;
        /// <summary>
        /// Contact response here only moves the body out along the push and removes the velocity
        /// component pointing into the surface. There is no friction, bounce or spin as in Unity's
        /// 2D physics.
        /// </summary>
        void IPhysicsBody.Depenetrate(Vector3 move, Vector3 normal)
        {
            transform.position += new Vector3(move.x, move.y, 0f);
            Vector2 n = normal;
            float into = Vector2.Dot(m_Velocity, n);
            if (into < 0f) m_Velocity -= n * into;
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        static bool s_Hooked;
        static readonly ContactWorld s_World = new ContactWorld("2D", (self, other) => new Collision2D((Collider2D)other, (Collider2D)self));

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AfterFixedUpdate += Simulate;
            EngineLoop.AfterReset += () => { s_World.Clear(); gravity = new Vector2(0f, -9.81f); };
        }

        static IEnumerable<IShapeCollider> Colliders()
        {
            Collider2D.s_All.RemoveAll(c => c.m_Destroyed);
            foreach (var c in Collider2D.s_All.ToArray()) yield return c;
        }

        internal static void Simulate()
        {
            Rigidbody2D.s_All.RemoveAll(b => b.m_Destroyed);
            float dt = Time.fixedDeltaTime;
            foreach (var b in Rigidbody2D.s_All.ToArray()) if (b.IsActive) b.Step(dt);
            s_World.Resolve(Colliders());
            s_World.UpdateContacts(Colliders());
        }
    }
}
