/*
 * Serializable record of a prefab name, a directory and a 2D placement (position, scale,
 * rotation), fixed by the constructor and exposed through read-only properties.
 */
using UnityEngine;

[System.Serializable]
public class ObjectAsset
{
    [SerializeField]
    private string prefabName;

    [SerializeField]
    private string directory;

    [SerializeField]
    private Vector2 position;

    [SerializeField]
    private Vector2 scale;

    [SerializeField]
    private float rotation;

    /// <summary>
    /// The parameter order is position, rotation, scale, unlike the field order, so callers must
    /// pass rotation before scale.
    /// </summary>
    public ObjectAsset(string pname, string pdir, Vector2 pposition, float protation, Vector2 pscale)
    {
        prefabName = pname;
        directory = pdir;
        scale = pscale;
        position = pposition;
        rotation = protation;
    }
    public float Rotation { get { return rotation; } }
    public string PrefabName { get { return prefabName; } }
    public string Directory { get { return directory; } }
    public Vector2 Position { get { return position; } }
    public Vector2 Scale { get { return scale; } }
}
