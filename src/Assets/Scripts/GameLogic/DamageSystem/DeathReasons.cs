/*
 * Holds a death reason; a DamageType converts by a direct numeric cast.
 */
using System;

[Serializable]
public struct ReasonDeath
{
    public DeathReasons reason;

    public ReasonDeath(DeathReasons reason)
    {
        this.reason = reason;
    }

    public ReasonDeath(DamageType damageType)
    {
        reason = (DeathReasons)damageType;
    }

}
