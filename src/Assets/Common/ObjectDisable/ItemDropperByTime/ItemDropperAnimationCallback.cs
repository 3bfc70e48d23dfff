/*
 * Callback type that receives the GameObject that was dropped.
 */
using UnityEngine;

public delegate void ItemDropperAnimationCallback(GameObject droppedObject);
