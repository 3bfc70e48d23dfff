/*
 * Serializable vibration settings: an intensity and a lifeTimeSc value.
 */
using System;

[Serializable]
public struct VibrationSetting
{
    public float intensity;
    public float lifeTimeSc;
}
