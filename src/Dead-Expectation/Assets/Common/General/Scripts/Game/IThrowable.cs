/*
 * Contract to throw an object along a direction for a distance.
 */
using UnityEngine;

public interface IThrowable
{
    void Throw(Vector3 direction, float distance);
}
