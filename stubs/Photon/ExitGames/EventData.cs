// Stand-in for ExitGames.Client.Photon.EventData: one event received from the room (its code, contents and the actor
// number of the player who raised it).
namespace ExitGames.Client.Photon
{
	public class EventData
	{
		public byte Code;
		public object CustomData;
		public int Sender;
	}
}
