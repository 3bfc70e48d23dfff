/*
 * Chooses whether shooting height comes from config or from an override value.
 */
using System;

[Serializable]
public enum ShootingHeightUsage
{
    Config,
    Override
}
