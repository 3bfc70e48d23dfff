// Stand-in for Unity's Canvas (UnityEngine): its settings held as data; a root canvas keeps its RectTransform
// fitted to the screen (Screen.width x Screen.height, centred, scale 1), so screen points and UI world positions
// coincide (Unity's screen-space overlay mapping; no camera is involved). Nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        static Material s_DefaultMaterial;

        public bool overrideSorting { get; set; }
        public bool pixelPerfect { get; set; }

        internal bool isRootCanvas
        {
            get
            {
                var p = transform.parent;
                return p == null || p.GetComponentInParent<Canvas>() == null;
            }
        }

        public static Material GetDefaultCanvasMaterial()
        {
            if (s_DefaultMaterial == null) s_DefaultMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" };
            return s_DefaultMaterial;
        }

        void OnEnable() => FitToScreen();
        void LateUpdate() => FitToScreen();

        void FitToScreen()
        {
            if (!isRootCanvas || !(transform is RectTransform rt)) return;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.anchoredPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            if (rt.localScale != Vector3.one) rt.localScale = Vector3.one;
            if (rt.localRotation != Quaternion.identity) rt.localRotation = Quaternion.identity;
        }
    }
}
