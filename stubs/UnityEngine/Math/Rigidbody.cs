// Stand-in for Unity's Rigidbody, ForceMode and RigidbodyConstraints (UnityEngine): a body whose velocity (with
// gravity and drag) moves its object each fixed step; forces change the velocity by mass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component, IPhysicsBody
    {
        internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] float m_AngularDrag = 0.05f;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        Vector3 m_Velocity, m_AngularVelocity;

        public Rigidbody() { s_All.Add(this); Physics.Hook(); }

        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        /// <summary>
        /// Angular velocity is never clamped in this stub. Unity limits it to maxAngularVelocity,
        /// which is 7 rad/s by default.
        /// </summary>
        public Vector3 angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = value; }
        public float mass { get => m_Mass; set => m_Mass = Math.Max(1e-7f, value); }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }

        internal bool IsActive => !m_Destroyed && m_GameObject != null && m_GameObject.IsLive;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: m_Velocity += force * dt / m_Mass; break;
                case ForceMode.Acceleration: m_Velocity += force * dt; break;
                case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
                case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }

        bool IPhysicsBody.IsDynamic => !m_IsKinematic;
        Vector3 IPhysicsBody.Velocity => m_Velocity;
        GameObject IPhysicsBody.GameObject => m_GameObject;
        /// <summary>
        /// As in the 2D stub, contact only pushes the body out and cancels its inward velocity,
        /// with no friction or bounce.
        /// </summary>
        void IPhysicsBody.Depenetrate(Vector3 move, Vector3 normal)
        {
            transform.position += move;
            float into = Vector3.Dot(m_Velocity, normal);
            if (into < 0f) m_Velocity -= normal * into;
        }

        // One fixed step of motion.
        internal void Step(float dt)
        {
            if (m_IsKinematic) return;
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;
            if (m_Drag > 0f) m_Velocity *= Math.Max(0f, 1f - m_Drag * dt);
            if (m_AngularDrag > 0f) m_AngularVelocity *= Math.Max(0f, 1f - m_AngularDrag * dt);
            var t = transform;
            if (m_Velocity != Vector3.zero) t.position += m_Velocity * dt;
            if (m_AngularVelocity.sqrMagnitude > 1e-12f)
                t.rotation = Quaternion.AngleAxis(m_AngularVelocity.magnitude * dt * Mathf.Rad2Deg, m_AngularVelocity.normalized) * t.rotation;
        }
    }
}
