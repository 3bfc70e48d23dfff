/// <summary>
/// Delegate type for a parameterless exit callback that returns nothing.
/// </summary>
public delegate void ExitCallback();
