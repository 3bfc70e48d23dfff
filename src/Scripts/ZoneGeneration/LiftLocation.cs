/*
 * Groups a lift with its room and the zone generator that owns it.
 */
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace ZoneGeneration {
public class LiftLocation {

	public Room            room;
	public ZoneGenerator   zoneGenerator;
	public ILift lift;

}

} // namespace ZoneGeneration
