using System;
using UnityEngine;

/// <summary>
/// A slot of the player's skeleton that shows damage decals of a skin; its alpha follows the lost health.
/// </summary>
[Serializable]
public class SpineSlotAttachSkin
{
    [Tooltip("Слот скелета")]
    public string slot;
    [Tooltip("Скин, из которого берётся вложение слота")]
    public string skin;
}
