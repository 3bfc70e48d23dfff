using UnityEngine;

/// <summary>
/// Frames per second on screen, switched on and off by the debug command.
/// </summary>
public class UIFrameRate : MonoBehaviour
{
    public static UIFrameRate Inst { get; private set; }

    public GameObject view;
    public UIText text;
    public float updateInterval = 0.5f;

    private int frames;
    private float time;

    void Awake()
    {
        Inst = this;
        if (view != null)
        {
            view.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (Inst == this)
        {
            Inst = null;
        }
    }

    /// <summary> Shows the frame rate, or hides it when shown </summary>
    public void SetActiveFrameView()
    {
        if (view != null)
        {
            view.SetActive(!view.activeSelf);
        }
        frames = 0;
        time = 0;
    }

    void Update()
    {
        if (view == null || !view.activeSelf)
        {
            return;
        }

        frames++;
        time += Time.unscaledDeltaTime;
        if (time >= updateInterval)
        {
            if (text != null)
            {
                text.SetText(Mathf.RoundToInt(frames / time) + " FPS");
            }
            frames = 0;
            time = 0;
        }
    }
}
