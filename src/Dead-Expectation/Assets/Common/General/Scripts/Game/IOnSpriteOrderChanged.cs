/*
 * Hook for objects that update their sprite order on request.
 */
using UnityEngine;

public interface IOnUpdateSpriteOrder
{
    void OnUpdateSpriteOrder();
}
