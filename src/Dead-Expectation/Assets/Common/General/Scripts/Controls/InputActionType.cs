/*
 * Serializable input actions, 32 members numbered 0 to 31: four move and four shoot directions,
 * reload, use, weapon swap, three abilities, four belt slots, menus, map zoom, mouse inputs and
 * dodge.
 */
using System;

[Serializable]
public enum InputActionType
{
    LeftMove,
    UpMove,
    RightMove,
    DownMove,
    LeftShoot,
    UpShoot,
    RightShoot,
    DownShoot,
    Reload,
    Use,
    SwapWeapon,
    Ability1,
    Ability2,
    Ability3,
    Belt1,
    Belt2,
    Belt3,
    Belt4,
    Inventory,
    Quests,
    Escape,
    Help,
    Map,
    WorldMap,
    ZoomIn,
    ZoomOut,
    Mouse1,
    Mouse2,
    MouseScroll,
    Legend,
    HighlightPickable,
    Dodge
}
