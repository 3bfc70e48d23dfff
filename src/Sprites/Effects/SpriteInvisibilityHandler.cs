/*
 * Begin halves the sprite's alpha, so repeated calls keep dimming it; End resets the color to
 * opaque white, dropping any earlier tint.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteInvisibilityHandler : MonoBehaviour
{
    public void BeginInvisibility()
    {
        Color color = GetComponent<SpriteRenderer>().color;
        color.a /= 2f;
        GetComponent<SpriteRenderer>().color = color;
    }

    public void EndInvisibility()
    {
        GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
    }
}
