/*
 * Base for components that supply a room's music clip through getMusicClip.
 */
using UnityEngine;

public abstract class RoomSongs : MonoBehaviour
{
    public abstract AudioClip getMusicClip { get; }
}
