/*
 * Gameplay event contract for deleting a GameObject.
 */
using UnityEngine;

namespace GamePlayEvents
{
    public interface IDeleteGameObject
    {
        void DeleteGameObject();
    }
}
