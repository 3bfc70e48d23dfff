using UnityEngine;

/// <summary>
/// The small map of the battle screen. It shows the contents the minimap draws (MiniMap moves them here when it
/// closes and back when it opens), at its own scale and colors.
/// </summary>
public class MicroMap : MonoBehaviour
{
    [Tooltip("Окно микрокарты (по умолчанию - сам объект)")]
    public RectTransform viewport;
    [Tooltip("Масштаб содержимого карты")]
    public float scale = 0.5f;

    [Header("Цвета")]
    public Color baseRoomColor = Color.black;
    public Color visitedRoomColor = Color.grey;
    public Color secretRoomColor = Color.red;
    public Color bossRoomColor = Color.yellow;
    public Color symbolColor = Color.red;
    public Color localPlayerColor = Color.white;
    public Color remotePlayerColor = Color.white;
    public Color questMarkColor = Color.red;
    [Tooltip("Прибавка к яркости для текущей комнаты")]
    public int curRoomVInc = 20;
    [Tooltip("Вычитание из насыщенности для посещенной секретной комнаты")]
    public int visSecSDec = 70;

    private static MicroMap instance;
    private Transform contents;

    public static MicroMap Instance
    {
        get
        {
            if (instance == null)
                instance = GameObjectHelper.FindAny<MicroMap>();
            return instance;
        }
    }

    public Vector2 ViewportSize
    {
        get
        {
            RectTransform rt = Viewport;
            return rt != null ? rt.rect.size : Vector2.zero;
        }
    }

    private RectTransform Viewport
    {
        get { return viewport != null ? viewport : transform as RectTransform; }
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary> Takes the map contents the minimap has drawn </summary>
    public void Init(Transform mapContents)
    {
        contents = mapContents;
        TakeContents();
    }

    public void ShowHide(bool state)
    {
        if (state)
            TakeContents();
        gameObject.SetActive(state);
    }

    private void TakeContents()
    {
        if (contents == null)
            return;
        Transform vp = viewport != null ? viewport : transform;
        if (contents.parent != vp)
            contents.SetParent(vp, false);
        contents.localScale = new Vector3(scale, scale, 1f);
    }
}
