// Stand-in for Tazman-Audio's Fabric audio engine (namespace Fabric), not rebuilt. src/ only imports the namespace
// (UIGunBenchTV's `using Fabric;`) and calls none of its members, so the stand-in is just the engine's event entry type,
// giving the namespace something to hold.
namespace Fabric
{
	public class EventManager
	{
	}
}
