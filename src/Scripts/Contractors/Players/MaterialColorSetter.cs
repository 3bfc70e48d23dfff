using UnityEngine;

/// <summary>
/// Colours the materials of a part of a character (e.g. the alienist's weapon, by the kind of its ranged attack).
/// </summary>
public class MaterialColorSetter : MonoBehaviour
{
    [SerializeField] private Renderer[] renderers = new Renderer[0];

    public void SetColor(Color color)
    {
        if (renderers == null || renderers.Length == 0)
        {
            renderers = GetComponentsInChildren<Renderer>(true);
        }
        foreach (Renderer target in renderers)
        {
            if (target != null)
            {
                target.material.color = color;
            }
        }
    }
}
