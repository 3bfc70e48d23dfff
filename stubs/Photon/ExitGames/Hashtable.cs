// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's client library): the key/value table of custom properties
// and event contents. Reading a missing key gives null, as Photon's own table does.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get => TryGetValue(key, out var value) ? value : null;
			set => base[key] = value;
		}
	}
}
