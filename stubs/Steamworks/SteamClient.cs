// Stand-in for Facepunch.Steamworks' SteamClient (namespace Steamworks): the Steam client connection. Steam is a store
// service, not rebuilt: Init starts the in-memory client.
namespace Steamworks
{
	public static class SteamClient
	{
		public static bool IsValid { get; private set; }

		public static void Init(uint appid, bool asyncCallbacks = true)
		{
			IsValid = true;
		}
	}
}
