// Stand-ins that only make four Unity namespaces exist: src imports UnityEngine.Tilemaps,
// UnityEngine.Rendering.VirtualTexturing, UnityEngine.Accessibility and UnityEngine.Profiling with `using` lines but
// calls nothing in them, so each holds one empty type named after a real one of that namespace.
namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }
}

namespace UnityEngine.Rendering.VirtualTexturing
{
    public static class Streaming { }
}

namespace UnityEngine.Accessibility
{
    public static class VisionUtility { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}
