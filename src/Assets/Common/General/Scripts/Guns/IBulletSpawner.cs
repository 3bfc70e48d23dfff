/*
 * Contract for objects that create bullets and return them as an array.
 */
using UnityEngine;

public interface IBulletSpawner
{
    Bullet[] SpawnBullets();
}
