/*
 * Exposes one read-only Vector3 hit position for implementing objects to report.
 */
using UnityEngine;

public interface IHitPosition
{
    Vector3 HitPosition { get; }
}
