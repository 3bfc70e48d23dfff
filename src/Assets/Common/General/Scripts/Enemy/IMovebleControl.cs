/*
 * Contract for objects that accept a four-way movement input command.
 */
using UnityEngine;

public interface IMovebleControl
{
    void InputMove(Direction4 direction);
}
