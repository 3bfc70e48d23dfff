/*
 * Player life state: alive (Life) or dead (Die).
 */
using UnityEngine;

public enum PlayerState
{
    Life,
    Die
}
