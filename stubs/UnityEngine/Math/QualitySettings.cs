// Stand-in for Unity's QualitySettings (UnityEngine): the settings src writes, held as data.
namespace UnityEngine
{
    public static class QualitySettings
    {
        /// <summary>
        /// Only stored here. In Unity, setting it changes vertical sync.
        /// </summary>
        public static int vSyncCount { get; set; } = 1;
    }
}
