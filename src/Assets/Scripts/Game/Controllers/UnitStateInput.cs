/*
 * Builds a per-frame snapshot of player input from a PlayerActionKey: movement snapped to eight
 * directions, an aim direction with its vector and 16-way sector, and flags for use, long use,
 * reload, weapon swap, highlighting, the chosen spell and belt slot. Static fields keep the last
 * aiming device, the last keyboard or stick aim and the long-use timer between calls, so
 * GetStateInput is expected once per frame. Snapshots can be compared, copied and flattened to an
 * object array and back.
 */
using UnityEngine;
using InControl;

public class UnitStateInput
{
    public Direction8 move;
    public Vector2 moveVector;
    public Direction8 attack;
    /// <summary>
    /// -1 means no value for attackSector, spell and useBelt; IsSpell relies on this for spell.
    /// </summary>
    public int attackSector = -1;
    public int spell = -1;
    public bool isUse;
    public bool isLongUse;
    public bool isReload;
    public int useBelt = -1;
    public bool isSwapWeapon;
    public bool highlight;
    public Vector3 attackVector;
    private static Vector2 tempShootVector;
    /// <summary>
    /// Shared by all callers, it counts the seconds use has been held after its press frame and is
    /// zeroed on press and release.
    /// </summary>
    private static float longUseTimer;

    /// <summary>
    /// Тип устройства с которого было произведено последнюю стрельбу
    /// </summary>
    public enum LastShootingDeviceType { Mouse, Joystick, Keyboard }

    /// <summary>
    /// Both persist across frames, so aiming keeps pointing the last way when no attack input is
    /// given.
    /// </summary>
    private static LastShootingDeviceType lastShootingDeviceType;
    private static Vector3 lastJoystOrKeybAtckVect;

    private const float MIN_THRESHOLD_INPUT = 0.3f;

    public bool IsSame(UnitStateInput c)
    {
        if (c == null)
            return false;

        return this.move == c.move && this.moveVector == c.moveVector && this.attack == c.attack && this.attackSector == c.attackSector && this.spell == c.spell &&
            this.isUse == c.isUse && this.isLongUse == c.isLongUse && this.isReload == c.isReload && this.useBelt == c.useBelt && this.isSwapWeapon == c.isSwapWeapon && this.highlight == c.highlight && this.attackVector == c.attackVector;
    }

    public static UnitStateInput GetCopy(UnitStateInput c) => new UnitStateInput() { move = c.move, moveVector = c.moveVector, attack = c.attack, attackSector = c.attackSector, spell = c.spell, isUse = c.isUse, isLongUse = c.isLongUse, isReload = c.isReload, useBelt = c.useBelt, isSwapWeapon = c.isSwapWeapon, highlight = c.highlight, attackVector = c.attackVector };

    /// <summary>
    /// The element order here is the contract with FromObjs, which casts by position; adding,
    /// removing or reordering a field must change both, or the casts fail or values land in the
    /// wrong field.
    /// </summary>
    public object[] ToObjs() => new object[]
    {
        move,
        moveVector,
        attack,
        attackSector,
        spell,
        isUse,
        isLongUse,
        isReload,
        useBelt,
        isSwapWeapon,
        highlight,
        attackVector
    };

    public static UnitStateInput FromObjs(object[] objs)
    {
        UnitStateInput c = new UnitStateInput();
        int i = 0;
        c.move = (Direction8)objs[i++];
        c.moveVector = (Vector2)objs[i++];
        c.attack = (Direction8)objs[i++];
        c.attackSector = (int)objs[i++];
        c.spell = (int)objs[i++];
        c.isUse = (bool)objs[i++];
        c.isLongUse = (bool)objs[i++];
        c.isReload = (bool)objs[i++];
        c.useBelt = (int)objs[i++];
        c.isSwapWeapon = (bool)objs[i++];
        c.highlight = (bool)objs[i++];
        c.attackVector = (Vector3)objs[i++];
        return c;
    }

    public bool IsSpell => spell >= 0;

    public static UnitStateInput GetStateInput(PlayerActionKey input)
    {
        UnitStateInput result = new UnitStateInput();

        // Each move axis is snapped to -1, 0 or 1 with the 0.3 dead zone, e.g. X 0.5 and Y 0.2
        // become (1, 0); moveVector stores this snapped vector, not the raw one.
        Vector2 tempMoveContVect = new Vector2(AroundStickInput(input.move.X), AroundStickInput(input.move.Y));
        result.move = AngleHelper.Axes2Direction8(CheckMinThreshold(tempMoveContVect.x), CheckMinThreshold(tempMoveContVect.y));
        result.moveVector = tempMoveContVect;
        result.attack = Direction8.None;

        // Вектор прицеливания
        Vector3 vectorMouseAiming = PlayerManager.instancePlayer != null
            ? AngleHelper.OnShootingPlane(CameraManager.Instance.MousePointToWorldPoint()) - AngleHelper.OnShootingPlane(PlayerManager.instancePlayer.VisualCenter)
            : Vector3.zero;

        // Attack input is read only when the manager and player exist; otherwise attack stays None
        // and the fallback below picks the stored aim.
        if (PlayerManager.Inst != null && PlayerManager.Inst.gameObject != null && PlayerManager.instancePlayer != null)
        {
            // стреляние левой кнопкой мыши
            if (input.mouseClickLeft.IsPressed)
            {
                result.attack = AngleHelper.Axes2Direction8(vectorMouseAiming.x, vectorMouseAiming.y);
                result.attackVector = vectorMouseAiming;
                result.attackSector = AngleHelper.GetAngle16Sector(vectorMouseAiming);
                lastShootingDeviceType = LastShootingDeviceType.Mouse;
            }
            // стрельба джойстиком, клавишами клавиатуры или не назначенными клавишами (но удерживающимися кнопками не является кнопка мыши)
            else
            {
                // Offsetting the player's visual centre by the shoot vector and projecting both
                // points onto the shooting plane turns the stick or arrow input into a plane
                // direction from the player.
                Vector3 vectorShootingOnShootPlane = AngleHelper.OnShootingPlane((Vector3)input.shoot.Vector + PlayerManager.instancePlayer.VisualCenter) - AngleHelper.OnShootingPlane(PlayerManager.instancePlayer.VisualCenter);
                Direction8 attackDirection8 = AngleHelper.Axes2Direction8(CheckMinThreshold(input.shoot.Vector.x), CheckMinThreshold(input.shoot.Vector.y));
                bool isLeftTriggerPressed = InputManager.ActiveDevice.LeftTrigger.IsPressed;
                // A held left trigger forces an attack even when the shoot axes are under the 0.3
                // threshold, and in that case the raw, unthresholded axes choose the direction.
                if (attackDirection8 != Direction8.None || isLeftTriggerPressed)
                {
                    if (isLeftTriggerPressed)
                    {
                        result.attack = AngleHelper.Axes2Direction8(input.shoot.Vector.x, input.shoot.Vector.y);
                    }
                    else
                    {
                        result.attack = attackDirection8;
                    }
                    lastJoystOrKeybAtckVect = vectorShootingOnShootPlane;
                    result.attackVector = vectorShootingOnShootPlane;
                    result.attackSector = AngleHelper.GetAngle16Sector(vectorShootingOnShootPlane);
                    if (isLeftTriggerPressed)
                    {
                        lastShootingDeviceType = LastShootingDeviceType.Joystick;
                    }
                    else
                    {
                        // Without the trigger, the device is Keyboard when a key is held and no
                        // mouse button went down this frame, else Joystick.
                        lastShootingDeviceType = IsKeyboardKeyHeld() ? LastShootingDeviceType.Keyboard : LastShootingDeviceType.Joystick;
                    }
                }
            }
        }

        // With no attack this frame, mouse movement hands aiming back to the mouse; otherwise the
        // last keyboard or stick vector is reused, so the aim sector persists after release.
        if (result.attack == Direction8.None)
        {
            if (Input.GetAxis("mouse x") != 0 || Input.GetAxis("mouse y") != 0)
            {
                lastShootingDeviceType = LastShootingDeviceType.Mouse;
            }

            // стрельба в стороны ввода последних действий (клавиатура, джойстик) или курсор
            if (lastShootingDeviceType == LastShootingDeviceType.Mouse)
            {
                result.attackVector = vectorMouseAiming;
                result.attackSector = AngleHelper.GetAngle16Sector(vectorMouseAiming);
            }
            else
            {
                result.attackVector = lastJoystOrKeybAtckVect;
                result.attackSector = AngleHelper.GetAngle16Sector(lastJoystOrKeybAtckVect);
            }
        }

        result.isSwapWeapon = input.swapWeapon.WasPressed;
        // Either scroll wheel direction also counts as a weapon swap.
        if (result.isSwapWeapon is false)
            result.isSwapWeapon = input.mouseScroll.WasPressed;

        result.isUse = input.use.WasPressed;
        // With use held from its press frame, about 3 seconds of frame times are summed before
        // isLongUse turns true, and it stays true until release zeroes the timer.
        if (input.use.IsPressed && !input.use.WasPressed)
            longUseTimer += Time.deltaTime;
        
        if (input.use.WasPressed || input.use.WasReleased)
            longUseTimer = 0;
        
        result.isLongUse = longUseTimer >= 3;
        result.isReload = input.reload.WasPressed;
        result.highlight = input.highlightPickable.IsPressed;

        // Priority is spell1, spell2, spell3, dodge; spell1 also counts while held, the others
        // only on their press frame. Dodge uses UnitPlayer.DodgeSpell.
        if (input.spell1.WasPressed || input.spell1.IsPressed)
            result.spell = 0;
        else if (input.spell2.WasPressed)
            result.spell = 1;
        else if (input.spell3.WasPressed)
            result.spell = 2;
        else if (input.dodge.WasPressed)
            result.spell = UnitPlayer.DodgeSpell;

        if (input.belt1.WasPressed)
            result.useBelt = 0;
        else if (input.belt2.WasPressed)
            result.useBelt = 1;
        else if (input.belt3.WasPressed)
            result.useBelt = 2;
        else if (input.belt4.WasPressed)
            result.useBelt = 3;

        return result;
    }


    public static LastShootingDeviceType LastShootingDevice => lastShootingDeviceType;

    /// <summary>
    /// Если ли зажатая хотя бы одна клавиша на клавиатуре.
    /// </summary>
    private static bool IsKeyboardKeyHeld()
    {
        return Input.anyKey &&
            !Input.GetMouseButtonDown(0) &&
            !Input.GetMouseButtonDown(1) &&
            !Input.GetMouseButtonDown(2);
    }

    private static float AroundStickInput(float value)
    {
        return Mathf.Abs(value) > MIN_THRESHOLD_INPUT ? Mathf.Sign(value) : 0f;
    }

    private static float CheckMinThreshold(float value)
    {
        return Mathf.Abs(value) > MIN_THRESHOLD_INPUT ? value : 0;
    }
}
