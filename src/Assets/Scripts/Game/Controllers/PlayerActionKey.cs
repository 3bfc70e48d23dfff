/*
 * Defines each player input action as an InControl action set, each named after its
 * InputActionType member, with default keyboard, mouse and controller bindings set in the
 * constructor. Movement and shooting are also combined into two-axis actions from their four
 * directional actions. For rebinding, the class reports actions that lack keyboard or mouse
 * bindings and clears other actions that hold the same mouse binding, skipping escape,
 * mouseClickLeft and mouseScroll. Update must run each frame to raise OnMap and OnInventory, and
 * two lookup methods map enum values to actions, returning null for unlisted values.
 */
using InControl;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerActionKey : PlayerActionSet
{
    public PlayerTwoAxisAction move;
    public PlayerTwoAxisAction shoot;
    public PlayerAction up;
    public PlayerAction left;
    public PlayerAction down;
    public PlayerAction right;
    public PlayerAction shootLeft;
    public PlayerAction shootRight;
    public PlayerAction shootUp;
    public PlayerAction shootDown;
    public PlayerAction reload;
    public PlayerAction use;
    public PlayerAction swapWeapon;
    public PlayerAction highlightPickable;
    public PlayerAction spell1;
    public PlayerAction spell2;
    public PlayerAction spell3;
    public PlayerAction dodge;
    public PlayerAction belt1;
    public PlayerAction belt2;
    public PlayerAction belt3;
    public PlayerAction belt4;
    public PlayerAction inventory;
    public PlayerAction quests;
    public PlayerAction map;
    public PlayerAction worldMap;
    public PlayerAction legend;
    public PlayerAction escape;
    public PlayerAction help;
    public PlayerAction zoomIn;
    public PlayerAction zoomOut;
    public PlayerAction mouseClickLeft;
    public PlayerAction mouseScroll;

    /// <summary>
    /// Проверяет есть ли неназначенные клавиши
    /// </summary>
    public bool HasUnbindedKey
    {
        get
        {
            foreach (var item in Actions)
            {
                // Controller bindings do not count here. For example, if reload's R key is
                // cleared, reload is left with only its Action2 controller binding, so the
                // property returns true at that action. Escape, mouseScroll and mouseClickLeft are
                // skipped.
                if (!IsActionIgnoredBinding(item) && !item.Bindings.Any(b => b.BindingSourceType == BindingSourceType.KeyBindingSource ||
                                                                         b.BindingSourceType == BindingSourceType.MouseBindingSource))
                {
                    return true;
                }
            }
            return false;
        }
    }

    // Обработчик событий для ScreenCameraController
    public System.Action OnMap;

    // Обработчик событий для PlayerPanels
    public System.Action OnInventory;

    public PlayerActionKey()
    {
        // Each action's name is the ToString of its InputActionType member, so renaming an enum
        // member renames the action.
        up = CreatePlayerAction(InputActionType.UpMove.ToString());
        left = CreatePlayerAction(InputActionType.LeftMove.ToString());
        down = CreatePlayerAction(InputActionType.DownMove.ToString());
        right = CreatePlayerAction(InputActionType.RightMove.ToString());
        // The four directional actions must exist before this call, which takes them as negative
        // X, positive X, negative Y, positive Y, so left and down give the negative ends.
        move = CreateTwoAxisPlayerAction(left, right, down, up);

        shootLeft = CreatePlayerAction(InputActionType.LeftShoot.ToString());
        shootRight = CreatePlayerAction(InputActionType.RightShoot.ToString());
        shootUp = CreatePlayerAction(InputActionType.UpShoot.ToString());
        shootDown = CreatePlayerAction(InputActionType.DownShoot.ToString());
        // The same ordering applies to shooting, so arrow keys or the right stick yield the 2D
        // vector that UnitStateInput reads as shoot.Vector.
        shoot = CreateTwoAxisPlayerAction(shootLeft, shootRight, shootDown, shootUp);

        reload = CreatePlayerAction(InputActionType.Reload.ToString());
        use = CreatePlayerAction(InputActionType.Use.ToString());

        swapWeapon = CreatePlayerAction(InputActionType.SwapWeapon.ToString());
        highlightPickable = CreatePlayerAction(InputActionType.HighlightPickable.ToString());

        spell1 = CreatePlayerAction(InputActionType.Ability1.ToString());
        spell2 = CreatePlayerAction(InputActionType.Ability2.ToString());
        spell3 = CreatePlayerAction(InputActionType.Ability3.ToString());
        dodge = CreatePlayerAction(InputActionType.Dodge.ToString());

        belt1 = CreatePlayerAction(InputActionType.Belt1.ToString());
        belt2 = CreatePlayerAction(InputActionType.Belt2.ToString());
        belt3 = CreatePlayerAction(InputActionType.Belt3.ToString());
        belt4 = CreatePlayerAction(InputActionType.Belt4.ToString());
        inventory = CreatePlayerAction(InputActionType.Inventory.ToString());

        quests = CreatePlayerAction(InputActionType.Quests.ToString());

        escape = CreatePlayerAction(InputActionType.Escape.ToString());
        help = CreatePlayerAction(InputActionType.Help.ToString());
        map = CreatePlayerAction(InputActionType.Map.ToString());
        worldMap = CreatePlayerAction(InputActionType.WorldMap.ToString());

        legend = CreatePlayerAction(InputActionType.Legend.ToString());

        zoomIn = CreatePlayerAction(InputActionType.ZoomIn.ToString());
        zoomOut = CreatePlayerAction(InputActionType.ZoomOut.ToString());

        mouseClickLeft = CreatePlayerAction(InputActionType.Mouse1.ToString());
        mouseScroll = CreatePlayerAction(InputActionType.MouseScroll.ToString());

        // default keys
        left.AddDefaultBinding(Key.A);
        right.AddDefaultBinding(Key.D);
        up.AddDefaultBinding(Key.W);
        down.AddDefaultBinding(Key.S);

        shootLeft.AddDefaultBinding(Key.LeftArrow); // Left
        shootRight.AddDefaultBinding(Key.RightArrow); // Right
        shootUp.AddDefaultBinding(Key.UpArrow); // Up
        shootDown.AddDefaultBinding(Key.DownArrow); // Down

        reload.AddDefaultBinding(Key.R);
        swapWeapon.AddDefaultBinding(Key.G);
        use.AddDefaultBinding(Key.E);

        highlightPickable.AddDefaultBinding(Key.V);

        spell1.AddDefaultBinding(Key.Q);
        spell2.AddDefaultBinding(Key.Space);
        // spell3 defaults to the right mouse button, which makes it a mouse binding that
        // GetMouseActions and ResetOtherMouseActions act on.
        spell3.AddDefaultBinding(Mouse.RightButton);
        dodge.AddDefaultBinding(Key.LeftShift);

        belt1.AddDefaultBinding(Key.Key1);
        belt2.AddDefaultBinding(Key.Key2);
        belt3.AddDefaultBinding(Key.Key3);
        belt4.AddDefaultBinding(Key.Key4);

        inventory.AddDefaultBinding(Key.I);

        quests.AddDefaultBinding(Key.J);

        escape.AddDefaultBinding(Key.Escape);
        help.AddDefaultBinding(Key.F1);

        map.AddDefaultBinding(Key.Tab);
        worldMap.AddDefaultBinding(Key.M);

        legend.AddDefaultBinding(Key.L);

        zoomIn.AddDefaultBinding(Key.Equals);
        zoomIn.AddDefaultBinding(Key.PadPlus);
        // zoomIn and zoomOut each take one wheel direction while mouseScroll holds both, so one
        // wheel tick can trigger a zoom and also mouseScroll, which UnitStateInput reads as a
        // weapon swap.
        zoomIn.AddDefaultBinding(Mouse.PositiveScrollWheel);

        zoomOut.AddDefaultBinding(Key.Minus);
        zoomOut.AddDefaultBinding(Key.PadMinus);
        zoomOut.AddDefaultBinding(Mouse.NegativeScrollWheel);

        mouseClickLeft.AddDefaultBinding(Mouse.LeftButton);
        mouseScroll.AddDefaultBinding(Mouse.PositiveScrollWheel);
        mouseScroll.AddDefaultBinding(Mouse.NegativeScrollWheel);

        // joystick keys
        left.AddDefaultBinding(InputControlType.LeftStickLeft);
        // Controller defaults are added to the same actions, so an action can hold keyboard or
        // mouse bindings and controller bindings at once; HasUnbindedKey ignores the controller
        // ones.
        right.AddDefaultBinding(InputControlType.LeftStickRight);
        up.AddDefaultBinding(InputControlType.LeftStickUp);
        down.AddDefaultBinding(InputControlType.LeftStickDown);

        shootLeft.AddDefaultBinding(InputControlType.RightStickLeft);
        shootRight.AddDefaultBinding(InputControlType.RightStickRight);
        shootUp.AddDefaultBinding(InputControlType.RightStickUp);
        shootDown.AddDefaultBinding(InputControlType.RightStickDown);

        // Several controller buttons are shared between actions: Action3 by swapWeapon and zoomIn,
        // Action1 by use and legend, Action4 by zoomOut and inventory, LeftBumper by spell3 and
        // help.
        reload.AddDefaultBinding(InputControlType.Action2);
        use.AddDefaultBinding(InputControlType.Action1);
        swapWeapon.AddDefaultBinding(InputControlType.Action3);

        spell1.AddDefaultBinding(InputControlType.LeftTrigger);
        spell2.AddDefaultBinding(InputControlType.RightTrigger);
        spell3.AddDefaultBinding(InputControlType.LeftBumper);
        dodge.AddDefaultBinding(InputControlType.RightStickButton);
        belt1.AddDefaultBinding(InputControlType.DPadUp);
        belt2.AddDefaultBinding(InputControlType.DPadRight);
        belt3.AddDefaultBinding(InputControlType.DPadDown);
        belt4.AddDefaultBinding(InputControlType.DPadLeft);

        map.AddDefaultBinding(InputControlType.RightBumper);
        zoomIn.AddDefaultBinding(InputControlType.Action3);
        zoomOut.AddDefaultBinding(InputControlType.Action4);
        legend.AddDefaultBinding(InputControlType.Action1);

        inventory.AddDefaultBinding(InputControlType.Action4);

        escape.AddDefaultBinding(InputControlType.Start);
        escape.AddDefaultBinding(InputControlType.Back);
        help.AddDefaultBinding(InputControlType.LeftBumper);
    }

    /// <summary>
    /// Collects the action's mouse bindings, for example Mouse.RightButton for spell3 by default.
    /// The ignored-action check depends only on action, so escape, mouseScroll and mouseClickLeft
    /// always give an empty array, and no match also gives an empty array rather than null.
    /// </summary>
    public BindingSource[] GetMouseActions(PlayerAction action)
    {
        List<BindingSource> mouseBindings = new List<BindingSource>();
        foreach (var item in action.Bindings)
        {
            if (item.BindingSourceType == BindingSourceType.MouseBindingSource && !IsActionIgnoredBinding(action))
            {
                mouseBindings.Add(item);
            }
        }
        return mouseBindings.ToArray();
    }

    /// <summary>
    /// Takes mouse bindings such as those from GetMouseActions and clears every other non-ignored
    /// action that holds any one of them; null or empty input returns at once. Example: if spell1
    /// is rebound to Mouse.RightButton while spell3 still has it, spell3 loses all its bindings,
    /// keyboard and controller included, not just the mouse one.
    /// </summary>
    public void ResetOtherMouseActions(PlayerAction newlyRebindedAction, BindingSource[] mouseBindings)
    {
        if (mouseBindings == null || mouseBindings.Length == 0)
        {
            return;
        }

        foreach (var action in Actions)
        {
            if (action == newlyRebindedAction)
                continue;

            foreach (var item in action.Bindings)
            {
                if (item.BindingSourceType == BindingSourceType.MouseBindingSource && !IsActionIgnoredBinding(action))
                {
                    bool anyMouseMatch = false;
                    foreach (var mouseBinding in mouseBindings)
                    {
                        if (mouseBinding == item)
                        {
                            // ClearBindings removes every binding of the action; the flag then
                            // breaks out of the binding loop so the cleared collection is not read
                            // further.
                            action.ClearBindings();
                            anyMouseMatch = true;
                            break;
                        }
                    }
                    if (anyMouseMatch)
                        break;
                }
            }
        }
    }

    /// <summary>
    /// These three actions are left out of the unbound-key check and both mouse-binding helpers, so
    /// their bindings are never reported or cleared there.
    /// </summary>
    public bool IsActionIgnoredBinding(PlayerAction action)
    {
        return action == escape || action == mouseScroll || action == mouseClickLeft;
    }

    /// <summary>
    /// WasPressed is true only on the frame of the press, so calling this once per frame raises
    /// each event once per press; with no subscribers nothing happens.
    /// </summary>
    public void Update()
    {
        if (map.WasPressed)
        {
            OnMap?.Invoke();
        }

        if (inventory.WasPressed)
        {
            OnInventory?.Invoke();
        }
    }

    /// <summary>
    /// Only the left-facing move and fire actions are reachable here, and any value not listed
    /// returns null.
    /// </summary>
    public PlayerAction GetPlayerActionOfType(ActionDescriptionInputType key)
    {
        switch (key)
        {
            case ActionDescriptionInputType.Spell1: return spell1;
            case ActionDescriptionInputType.Spell2: return spell2;
            case ActionDescriptionInputType.Spell3: return spell3;
            case ActionDescriptionInputType.MoveLeft: return left;
            case ActionDescriptionInputType.FireLeft: return shootLeft;
            case ActionDescriptionInputType.Reload: return reload;
            case ActionDescriptionInputType.UseItem: return use;
            case ActionDescriptionInputType.Inventory: return inventory;
            case ActionDescriptionInputType.Quests: return quests;
            case ActionDescriptionInputType.Map: return map;
            case ActionDescriptionInputType.WorldMap: return worldMap;
            case ActionDescriptionInputType.Help: return help;
            case ActionDescriptionInputType.ZoomIn: return zoomIn;
            case ActionDescriptionInputType.ZoomOut: return zoomOut;
            case ActionDescriptionInputType.Legend: return legend;
        }
        return null;
    }

    /// <summary>
    /// Covers belts, abilities, movement, use and reload; any other type, for example Map or Dodge,
    /// logs an error and returns null, so callers must handle null.
    /// </summary>
    public PlayerAction GetPlayerAction(InputActionType type)
    {
        switch (type)
        {
            case InputActionType.Belt1: return belt1;
            case InputActionType.Belt2: return belt2;
            case InputActionType.Belt3: return belt3;
            case InputActionType.Belt4: return belt4;

            case InputActionType.Ability1: return spell1;
            case InputActionType.Ability2: return spell2;
            case InputActionType.Ability3: return spell3;

            case InputActionType.UpMove: return up;
            case InputActionType.LeftMove: return left;
            case InputActionType.RightMove: return right;
            case InputActionType.DownMove: return down;

            case InputActionType.Use: return use;
            case InputActionType.Reload: return reload;
        }

        Debug.LogError($"Попытка использовать ненастроенный action [{type}].");
        return null;
    }
}
