/*
 * Turns a movement input direction into Rigidbody motion on each fixed update. It sets the
 * velocity outright when speed or direction changes, and otherwise pushes with a scaled impulse.
 */
using UnityEngine;

public class PlayerMoveHandler {
    private Rigidbody body;
    private UnitPlayer player;

    private Vector2 directionMove;
    private Vector2 lastDir;
    private float lastSpeed;
    private const float speed2ForceTick = 4;

    public bool canControlVelocity = true;

    public PlayerMoveHandler(UnitPlayer player, Rigidbody body) {
        this.player = player;
        this.body   = body;
        player.OnFixedUpdate += FixedUpdate;
    }

    public void SetVelocity(Vector2 direction) {
        // Inputs longer than 1 are normalized: (1, 1) becomes about (0.71, 0.71), so diagonal
        // input is not faster.
        if (direction.magnitude > 1) directionMove = direction / direction.magnitude;
        else directionMove = direction;
    }

    private void FixedUpdate() {
        if (!canControlVelocity) {
            // Clearing lastDir makes the next controlled tick set velocity directly, unless the
            // input is also zero.
            lastDir = Vector2.zero;
            return;
        }

        bool applyVelocityImmediately = false;

        float speed = player.playerStatsManager.movementSpeed.Value
                    * player.playerStatsManager.movementSpeedCoefficient.Value;
        // Slowdown applies while shooting, or while moving when AngleHelper.IsNearby with
        // tolerance 2 is false for the facing against the move direction.
        if (player.IsShooting
         || lastDir                                                        != Vector2.zero
         && !AngleHelper.IsNearby(player.FaceDirection, player.MoveDirection, 2)) {
            speed *= player.playerStatsManager.slowdownCoefficient.Value;
        }

        if (speed != lastSpeed) {
            applyVelocityImmediately = true;
        }

        lastSpeed = speed;

        Vector3 move = AngleHelper.Rotate60x(directionMove * speed);

        if (directionMove != lastDir)
            applyVelocityImmediately = true;
        lastDir = directionMove;
        if (applyVelocityImmediately)
            body.velocity = move;
        else
            body.AddForce(move    * speed2ForceTick, ForceMode.Impulse);
    }
}
