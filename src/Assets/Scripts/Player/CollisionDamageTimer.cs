/*
 * A single cooldown shared by all callers: calls at 2.5 s, 3.0 s and 3.6 s return true, false and
 * true.
 */
using UnityEngine;

public static class CollisionDamageTimer
{
    private const float DelayTime = 1f;

    private static float lastDamageTime;
    
    public static bool IsCanAttack()
    {
        if (Time.time > lastDamageTime + DelayTime)
        {
            lastDamageTime = Time.time;

            return true;
        }

        return false;
    }
}
