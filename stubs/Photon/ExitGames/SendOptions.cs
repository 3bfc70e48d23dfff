// Stand-in for ExitGames.Client.Photon.SendOptions and DeliveryMode: how an event is sent (reliable or not, channel).
// There is no wire here: one local peer gets its own events whatever the delivery mode.
namespace ExitGames.Client.Photon
{
	public enum DeliveryMode
	{
		Unreliable,
		Reliable,
		UnreliableUnsequenced,
		ReliableUnsequenced
	}

	public struct SendOptions
	{
		public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
		public static readonly SendOptions SendUnreliable = new SendOptions { Reliability = false };

		public DeliveryMode DeliveryMode;
		public byte Channel;

		public bool Reliability
		{
			get => DeliveryMode == DeliveryMode.Reliable;
			set => DeliveryMode = value ? DeliveryMode.Reliable : DeliveryMode.Unreliable;
		}
	}
}
