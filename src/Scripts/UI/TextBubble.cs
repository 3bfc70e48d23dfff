/*
 * Floats a coloured text above a world point: each scaled-time frame the point rises by riseSpeed
 * and is projected to screen through the camera, and the text's alpha falls linearly until
 * lifeTime, when the object switches off.
 */
using UnityEngine;

/// <summary>
/// Text over a point of the world (damage numbers, short remarks): follows the point on screen, rises, fades and
/// switches itself off.
/// </summary>
public class TextBubble : MonoBehaviour
{
    public UIText text;
    public float lifeTime = 1.2f;
    public float riseSpeed = 0.5f;

    private Vector3 worldPos;
    private Camera cam;
    private Color color;
    private float timer;

    public void Init(string message, Vector3 worldPos, Camera cam, Color color)
    {
        this.worldPos = worldPos;
        this.cam = cam != null ? cam : Camera.main;
        this.color = color;
        timer = 0;

        if (text != null)
        {
            text.SetText(message);
            text.color = color;
        }
        Place();
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= lifeTime)
        {
            gameObject.SetActive(false);
            return;
        }

        worldPos += Vector3.up * riseSpeed * Time.deltaTime;
        Place();

        if (text != null)
        {
            var c = color;
            // Alpha goes from the given colour's alpha down to zero; for example, with lifeTime
            // 1.2 at timer 0.6 it is half.
            c.a = color.a * (1f - timer / lifeTime);
            text.color = c;
        }
    }

    private void Place()
    {
        if (cam != null)
        {
            transform.position = cam.WorldToScreenPoint(worldPos);
        }
    }
}
