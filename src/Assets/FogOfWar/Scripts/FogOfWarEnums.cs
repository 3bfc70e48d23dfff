/*
 * Fog of war settings: blur filter, physics mode, projection plane, render type and shape, plus a
 * worker thread state.
 */
namespace FoW
{
    public enum FogOfWarBlurType
    {
        Gaussian3,
        Gaussian5,
        Antialias
    }

    public enum FogOfWarPhysics
    {
        None,
        Physics2D,
        Physics3D
    }

    public enum FogOfWarPlane
    {
        XY,
        YZ,
        XZ
    }

    public enum FogOfWarRenderType
    {
        Software,
        Hardware
    }

    public enum FogOfWarShapeType
    {
        Circle,
        Box
    }

    /// <summary>
    /// Internal, so code outside this assembly cannot see the thread state values.
    /// </summary>
    internal enum FogOfWarThreadState
    {
        Running,
        Stopping,
        Stopped
    }
}
