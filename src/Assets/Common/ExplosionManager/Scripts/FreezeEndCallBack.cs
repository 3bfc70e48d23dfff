/// <summary>
/// Parameterless delegate with no return value, named for the end of a freeze.
/// </summary>
public delegate void FreezeEndCallBack();
