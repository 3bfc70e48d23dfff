/*
 * Gameplay event contract: prefab hash plus activate and deactivate calls.
 */
using UnityEngine;

namespace GamePlayEvents
{
    public interface ICloneGameObject
    {
        string getPrefabHash { get;}

        void Activate();
        void Deactivate();
        
    }
}
