using UnityEngine;

/// <summary>
/// Where a teleport (or a flip) along a direction ends in a room: as far as the wanted distance allows,
/// on a walkable point of the room and not inside an obstacle. A flip stops at the first obstacle on its way;
/// a teleport passes over obstacles and only needs a free point to land on.
/// </summary>
public class TeleportCalculator
{
    private readonly Room room;
    private readonly Vector3 startPoint;
    private readonly Vector3 direction;
    private readonly float distance;
    private readonly float radius;
    private readonly LayerMask obstaclesMask;
    private readonly TeleportMode mode;
    private readonly Vector3 up;
    private readonly bool debug;

    private const float Step = 0.1f;

    public TeleportCalculator(Room room, Vector3 startPoint, Vector3 direction, float distance, float radius,
        LayerMask obstaclesMask, TeleportMode mode, Vector3 up, bool debug = false)
    {
        this.room = room;
        this.startPoint = startPoint;
        this.direction = direction.sqrMagnitude > 0 ? direction.normalized : Vector3.zero;
        this.distance = Mathf.Max(0f, distance);
        this.radius = Mathf.Max(0.01f, radius);
        this.obstaclesMask = obstaclesMask;
        this.mode = mode;
        this.up = up;
        this.debug = debug;
    }

    public Vector3 CalculateFinishPoint(out float finalDistance)
    {
        float maxDistance = distance;
        if (direction == Vector3.zero)
        {
            finalDistance = 0;
            return startPoint;
        }

        if (mode == TeleportMode.Flip)
        {
            RaycastHit[] hits = Physics.SphereCastAll(startPoint + up, radius, direction, maxDistance, obstaclesMask,
                QueryTriggerInteraction.Ignore);
            foreach (var hit in hits)
            {
                if (hit.collider == null || hit.distance <= 0f) continue;
                if (hit.distance - Step < maxDistance)
                {
                    maxDistance = Mathf.Max(0f, hit.distance - Step);
                    if (debug) Debug.DrawLine(startPoint, hit.point, Color.red, 20);
                }
            }
        }

        for (float d = maxDistance; d > 0f; d -= Step)
        {
            Vector3 point = startPoint + direction * d;
            if (IsFree(point))
            {
                finalDistance = d;
                return point;
            }
            if (debug) Debug.DrawLine(point, point + up, Color.yellow, 20);
        }

        finalDistance = 0;
        return startPoint;
    }

    private bool IsFree(Vector3 point)
    {
        if (Physics.OverlapSphere(point + up, radius, obstaclesMask, QueryTriggerInteraction.Ignore).Length > 0)
        {
            return false;
        }

        if (room == null)
        {
            return true;
        }

        return room.IsPointWithinRoomWC(point) && room.IsPointWalkableFC(point, 0.5f);
    }
}
