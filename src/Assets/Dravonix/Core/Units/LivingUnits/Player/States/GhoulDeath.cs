/*
 * Runs the ghoul's death. It enables the dead collider, then raises the player's death events
 * either at once or later. The timing depends on the death reason and on whether the player is
 * resurrecting. A transformation-end animation event instead starts a coroutine on the player; it
 * runs the body away in a random direction before raising the events.
 */
using System.Collections;
using UnityEngine;

public class GhoulDeath : UnitState
{
    private UnitPlayer player;
    private DeathReasons reasonDeath;

    private const float RunAwayTime = 3;
    private const float RunAwayDistance = 20;
    private const float RunAwaySpeed = 5;

    public GhoulDeath(UnitPlayer player)
    {
        this.player = player;
    }

    public override void Start()
    {
        reasonDeath = player.GetEffectManager().unitStatsManager.reasonDeath.reason;
        player.deadCollider.SetActive(true);

        if (!IsDelayedDeathScreen())
            player.InvokeOnDieEvents();
    }

    public override void SetAnimEvent(string eventName)
    {
        if (eventName == "OnDieEnd")
        {
            player.body.velocity = Vector2.zero;
            if (IsDelayedDeathScreen())
            {
                // For parasite deaths the events are passed as a callback and run when the escape
                // sequence finishes. Mental deaths and resurrections raise them as soon as the
                // death animation ends.
                if (reasonDeath == DeathReasons.Parasite)
                    player.ShowParasitesEscapingOnDeath(player.InvokeOnDieEvents);
                else
                    player.InvokeOnDieEvents();
            }
        }
        else if (eventName == "OnTransformationEnd")
        {
            player.StartCoroutine(RunAway());
        }

        IEnumerator RunAway()
        {
            player.body.velocity = Vector2.zero;
            player.capsule.enabled = false;
            // At 5 units per second for 3 seconds the run covers about 15 units, so the body
            // usually stops short of the 20-unit end point when the events fire. The capsule is
            // off, so the body is not stopped by collisions.
            var angle = Random.Range(0f, 360f);
            Vector2 endPoint = AngleHelper.GetPos(player.Center, angle, RunAwayDistance);
            FlipLeftOrRight(angle);

            CameraManager.Instance.StopFollow();

            float time = 0;

            while (true)
            {
                player.transform.position = Vector3.MoveTowards(player.transform.position, endPoint, RunAwaySpeed * Time.deltaTime);

                time += Time.deltaTime;
                if (time >= RunAwayTime)
                    break;

                yield return null;
            }

            player.InvokeOnDieEvents();
        }
    }

    private void FlipLeftOrRight(float angle)
    {
        var d = AngleHelper.Angle2Direction2(angle);
        if (d == Direction2.Left)
            player.skeletAnim.Skeleton.ScaleX = -1f;
        else
            player.skeletAnim.Skeleton.ScaleX = 1f;
    }

    private bool IsDelayedDeathScreen()
    {
        return reasonDeath == DeathReasons.Parasite || reasonDeath == DeathReasons.Mental || player.IsResurrecting;
    }
}
