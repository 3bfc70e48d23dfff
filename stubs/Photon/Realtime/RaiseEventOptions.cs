// Stand-in for Photon.Realtime's RaiseEventOptions, ReceiverGroup and EventCaching: who an event raised in a room is
// delivered to (a receiver group, or the listed actors), and whether the room keeps it for players who join later.
namespace Photon.Realtime
{
	public enum ReceiverGroup : byte
	{
		Others = 0,
		All = 1,
		MasterClient = 2
	}

	public enum EventCaching : byte
	{
		DoNotCache = 0,
		AddToRoomCache = 4,
		AddToRoomCacheGlobal = 5,
		RemoveFromRoomCache = 6
	}

	public class RaiseEventOptions
	{
		public static readonly RaiseEventOptions Default = new RaiseEventOptions();

		public ReceiverGroup Receivers;
		public int[] TargetActors;
		public EventCaching CachingOption;
	}
}
