/*
 * Tints every SpriteRenderer under the object, inactive ones included, and later puts back the
 * colours read at tint time. SetColor fills renderers and originalColors, RestoreColors reads then
 * clears them, and the coroutine or OnDisable triggers that restore.
 */
using System.Collections;
using UnityEngine;

// Tints the sprites of its object for a while (a locked chest flashes red)
public class SpriteHelper : MonoBehaviour
{
    private SpriteRenderer[] renderers;
    private Color[] originalColors;
    private Coroutine colorRoutine;

    public static SpriteHelper AttachTo(GameObject go)
    {
        SpriteHelper helper = go.GetComponent<SpriteHelper>();
        if (helper == null) helper = go.AddComponent<SpriteHelper>();
        return helper;
    }

    // Shows the sprites in the colour for time seconds, then gives them back their own colours
    public void SetColor(Color color, float time)
    {
        // Restoring before reading colours again keeps the earlier tint from being saved as an
        // original colour.
        if (colorRoutine != null)
        {
            StopCoroutine(colorRoutine);
            RestoreColors();
        }
        renderers = GetComponentsInChildren<SpriteRenderer>(true);
        originalColors = new Color[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            originalColors[i] = renderers[i].color;
            renderers[i].color = color;
        }
        // StartCoroutine needs an active object, so an inactive one is untinted at once.
        if (!gameObject.activeInHierarchy)
        {
            RestoreColors();
            return;
        }
        colorRoutine = StartCoroutine(RestoreAfter(time));
    }

    private IEnumerator RestoreAfter(float time)
    {
        yield return new WaitForSeconds(time);
        RestoreColors();
        colorRoutine = null;
    }

    private void RestoreColors()
    {
        if (renderers == null) return;
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i] != null) renderers[i].color = originalColors[i];
        }
        // Cleared so a second restore, such as OnDisable after the coroutine ended, does nothing.
        renderers = null;
    }

    /// <summary>
    /// Disabling stops coroutines, so the colours are restored here instead.
    /// </summary>
    private void OnDisable()
    {
        if (colorRoutine != null)
        {
            StopCoroutine(colorRoutine);
            colorRoutine = null;
        }
        RestoreColors();
    }
}
