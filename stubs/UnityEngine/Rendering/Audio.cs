// Stand-in for Unity's AudioClip and AudioListener (UnityEngine): a clip is a named sound asset; the listener holds
// the global volume. Nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
        static AudioListener() { EngineLoop.AfterReset += () => volume = 1f; }

        public static float volume { get; set; } = 1f;
    }
}
