// Stand-in for Unity's RenderSettings (UnityEngine): the scene's ambient light colours it holds. Nothing is lit.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static readonly Color s_DefaultAmbient = new Color(0.212f, 0.227f, 0.259f, 1f);

        static RenderSettings() { EngineLoop.AfterReset += () => { ambientLight = s_DefaultAmbient; ambientSkyColor = s_DefaultAmbient; }; }

        public static Color ambientLight { get; set; } = s_DefaultAmbient;
        public static Color ambientSkyColor { get; set; } = s_DefaultAmbient;
    }
}
