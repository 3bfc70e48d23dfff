/*
 * Contract for usable items: position, active flag, outline, input hint, and Use.
 */
using UnityEngine;

public interface IInteractiveItem
{
    Vector3 position { get; }
    bool isActivate { get; }
    void ShowOutline(bool isShow);
    void ShowInputHint(bool isShow);
    void Use(UnitPlayer player);
}
