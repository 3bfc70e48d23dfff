using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class EditorTile : MonoBehaviour
{
    public TileContentType type;

    /// <summary>
    /// Уровневая координата тайла по оси X
    /// </summary>
    public int x;

    /// <summary>
    /// Уровневая координата тайла по оси Y
    /// </summary>
    public int y;

    private bool isInitialized;
    private Transform trans;
    private Vector3 localPosition;
    private Quaternion localRotation;
    private SpriteRenderer sr;

    private void Update()
    {
        if (!isInitialized)
        {
            Init();
        }
        trans.localPosition = localPosition;
        trans.localRotation = localRotation;
        trans.localScale = Vector3.one;
    }

    private void Init()
    {
        trans = transform;
        localPosition = trans.localPosition;
        localRotation = trans.localRotation;

        if (type == TileContentType.Floor)
        {
            sr = GetComponent<SpriteRenderer>();
            if (sr.sortingLayerName != "Floor")
            {
                sr.sortingLayerName = "Floor";
            }
        }

        isInitialized = true;
    }

    public Sprite sprite
    {
        get
        {
            if (sr == null) sr = GetComponent<SpriteRenderer>();
            return sr.sprite;
        }
        set
        {
            if (sr == null) sr = GetComponent<SpriteRenderer>();
            sr.sprite = value;
        }
    }

    public Material material
    {
        get
        {
            if (sr == null) sr = GetComponent<SpriteRenderer>();
            return sr.material;
        }
        set
        {
            if (sr == null) sr = GetComponent<SpriteRenderer>();
            sr.material = value;
        }
    }

    public Vector2 baseTilePosition => new Vector2(x, y);
}
