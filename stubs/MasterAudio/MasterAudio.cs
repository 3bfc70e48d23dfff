// Stand-in for Dark Tonic's MasterAudio (namespace DarkTonic.MasterAudio), an audio engine that is not rebuilt.
// src/ only imports the namespace (UICraftingWindow's `using DarkTonic.MasterAudio;`) and calls none of its members,
// so the stand-in is just the engine's main type, giving the namespace something to hold.
namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// Empty and not a MonoBehaviour, unlike the real MasterAudio component.
	/// </summary>
	public class MasterAudio
	{
	}
}
