/*
 * FloorVertex pairs a point with a corner flag and a Guid that each constructor makes anew.
 * FloorVertsList holds the serialized vertex list, found lazily as one scene instance, with a
 * transaction mode: StartTransaction copies the list, verts then returns the copy,
 * CommitTransaction copies it back, and ResetTransaction goes back to the untouched original.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct FloorVertex
{
    public Vector2 point;
    public bool isCorner;
    /// <summary>
    /// Since each constructor makes a new Guid, replacing a vertex with an equal point still gives
    /// it a different identity.
    /// </summary>
    public Guid guid;

    public FloorVertex(Vector2 point)
    {
        this.point = point;
        isCorner = false;
        guid = System.Guid.NewGuid();
    }

    public FloorVertex(Vector2 point, bool isCorner)
    {
        this.point = point;
        this.isCorner = isCorner;
        guid = System.Guid.NewGuid();
    }
}

public class FloorVertsList : MonoBehaviour
{
    private static FloorVertsList instance;
    [SerializeField]
    private List<FloorVertex> _verts = new List<FloorVertex>();
    private List<FloorVertex> tempVerts;
    private bool transactionStarted = false;

    public static FloorVertsList Instance
    {
        get
        {
            // The search runs again whenever the cached instance compares as null, including after
            // the object is destroyed.
            if (instance == null)
                instance = GameObjectHelper.FindAny<FloorVertsList>();
            return instance;
        }
    }

    public List<FloorVertex> verts
    {
        get => transactionStarted ? tempVerts : _verts;
    }

    /// <summary>
    /// Начинает транзакцию, работая дальше с копией списка вершин
    /// </summary>
    public void StartTransaction()
    {
        tempVerts = new List<FloorVertex>(_verts);
        transactionStarted = true;
    }

    /// <summary>
    /// Откатывает транзакцию, отбрасывая сделанные в ней изменения
    /// </summary>
    public void ResetTransaction()
    {
        transactionStarted = false;
    }

    /// <summary>
    /// Фиксирует изменения, сделанные в транзакции
    /// </summary>
    public void CommitTransaction()
    {
        _verts = new List<FloorVertex>(tempVerts);
        transactionStarted = false;
    }

    public void Clear()
    {
        _verts = new List<FloorVertex>();
        transactionStarted = false;
    }

    public void SaveForUndo()
    {
    }
}
