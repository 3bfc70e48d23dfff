using UnityEngine;

public static class GameObjectHelper
{
    // The object of type T in the loaded scenes, active or not
    public static T FindAny<T>() where T : Object
    {
        T found = Object.FindObjectOfType<T>();
        if (found == null) found = Object.FindObjectOfType<T>(true);
        return found;
    }

    // The component T of the object with the given name in the loaded scenes, active or not
    public static T FindAny<T>(string name) where T : Component
    {
        foreach (T c in Object.FindObjectsOfType<T>(true))
        {
            if (c != null && c.gameObject.name == name) return c;
        }
        return null;
    }

    // Destroy at play time, at once in the editor
    public static void Destroy(GameObject go)
    {
        if (go == null) return;
        if (Application.isPlaying) Object.Destroy(go);
        else Object.DestroyImmediate(go);
    }

    public static void DestroyAll(GameObject[] gos)
    {
        if (gos == null) return;
        foreach (var go in gos) Destroy(go);
    }
}
