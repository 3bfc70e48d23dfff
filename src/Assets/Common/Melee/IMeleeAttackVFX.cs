/*
 * Contract to play a melee attack effect over time, angle, distance and direction.
 */
using UnityEngine;

public interface IMeleeAttackVFX
{
    void Play(float time, Direction8 median, float angle, float distance, bool clockwise);
}
