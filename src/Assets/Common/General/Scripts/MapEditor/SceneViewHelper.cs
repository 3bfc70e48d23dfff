/// <summary>
/// Static helper holding a private integer constant camSize of 15.
/// </summary>
public static class SceneViewHelper
{
    private const int camSize = 15;
}
