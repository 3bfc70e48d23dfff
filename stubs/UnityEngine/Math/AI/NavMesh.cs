// Stand-in for Unity's NavMesh and NavMeshHit (UnityEngine.AI): the whole world counts as walkable nav mesh, so a
// sampled position is answered with itself.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Unity's built-in areas: 0 Walkable, 1 Not Walkable, 2 Jump.
        public static int GetAreaFromName(string areaName) => areaName switch
        {
            "Walkable" => 0,
            "Not Walkable" => 1,
            "Jump" => 2,
            _ => -1
        };

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            bool walkable = (areaMask & 1) != 0;     // only the Walkable area exists
            hit = walkable
                ? new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = 1, hit = true }
                : new NavMeshHit { position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity), distance = float.PositiveInfinity };
            return walkable;
        }
    }
}
