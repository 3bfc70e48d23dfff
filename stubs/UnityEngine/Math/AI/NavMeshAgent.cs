// Stand-in for Unity's NavMeshAgent (UnityEngine.AI): walks in a straight line toward its destination at its speed
// each frame (straight over anything, not kept to the nav mesh), turning toward its motion when updateRotation is on.
using System;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_AngularSpeed = 120f;
        [SerializeField] int m_AvoidancePriority = 50;
        bool m_HasPath;
        Vector3 m_Destination;
        Vector3 m_Velocity;

        public float speed { get => m_Speed; set => m_Speed = value; }
        public int avoidancePriority { get => m_AvoidancePriority; set => m_AvoidancePriority = value; }
        public bool isStopped { get; set; }
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity => m_Velocity;
        /// <summary>
        /// True for any enabled, live agent, unlike Unity, which also needs the agent placed on a
        /// NavMesh.
        /// </summary>
        public bool isOnNavMesh => enabled && m_GameObject != null && m_GameObject.IsLive && !m_Destroyed;

        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : transform.position;
            set => SetDestination(value);
        }

        /// The path is found at once here, so it is never pending.
        public bool pathPending => false;

        /// Straight-line distance left to the destination (0 with no path).
        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        void Update()
        {
            m_Velocity = Vector3.zero;
            if (!m_HasPath || isStopped) return;
            var t = transform;
            Vector3 pos = t.position;
            float dt = Time.deltaTime;
            // Moves at full speed from the first frame, unlike Unity's agent, which accelerates.
            Vector3 next = Vector3.MoveTowards(pos, m_Destination, m_Speed * dt);
            if (dt > 0f) m_Velocity = (next - pos) / dt;
            t.position = next;
            if (next == m_Destination) { m_HasPath = false; m_Velocity = Vector3.zero; }
            if (updateRotation && m_Velocity.sqrMagnitude > 1e-8f)
                t.rotation = Quaternion.RotateTowards(t.rotation, Quaternion.LookRotation(m_Velocity), m_AngularSpeed * dt);
        }
    }
}
