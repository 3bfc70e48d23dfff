// Stand-in for Photon.Realtime's TypedLobby and LobbyType: a named lobby whose room list a client can follow.
namespace Photon.Realtime
{
	public enum LobbyType : byte
	{
		Default = 0,
		SqlLobby = 2,
		AsyncRandomLobby = 3
	}

	public class TypedLobby
	{
		public static readonly TypedLobby Default = new TypedLobby(null, LobbyType.Default);

		public string Name;
		public LobbyType Type;

		public TypedLobby(string name, LobbyType type)
		{
			Name = name;
			Type = type;
		}

		internal bool SameAs(TypedLobby other)
		{
			other ??= Default;
			return (Name ?? "") == (other.Name ?? "") && Type == other.Type;
		}
	}
}
