/// <summary>
/// Three start-up modes for an exit: visible, not visible, or activated.
/// </summary>
public enum ExitType
{
    VisibleOnStart,
    NonVisibleOnStart,
    ActivateOnStart
}
