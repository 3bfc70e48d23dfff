/*
 * Serializable blueprint records for guns and items, each with a name and an isNew flag that
 * starts true by both initializer and constructor.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class BlueprintsData
{
    public BlueprintSaveData[] guns = new BlueprintSaveData[0];
    public BlueprintSaveData[] items = new BlueprintSaveData[0];
}

[Serializable]
public class BlueprintSaveData
{
    public string name;
    public bool isNew = true;
    
    public BlueprintSaveData(string name)
    {
        this.name = name;
        isNew = true;
    }
}
