/*
 * Respawn hook taking a flip flag, run before respawning.
 */
using UnityEngine;

public interface IRespawnable
{
    void BeforeRespawn(bool flip);
}
