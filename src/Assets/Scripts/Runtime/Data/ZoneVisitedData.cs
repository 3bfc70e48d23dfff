using System;
using UnityEngine;

// Холдер данных о посещенных сейвитемах
[Serializable]
public class ZoneVisitedData
{
    // сейвпоинт
    public string path;
    // новый ли
    public bool isNew = true;
    
    /// <summary>
    /// New entries always start flagged as new.
    /// </summary>
    public ZoneVisitedData(string path)
    {
        this.path = path;
        isNew = true;
    }
}
