/*
 * Shared base for corridor builders. It holds the scene containers that Corridor exposes through
 * its properties, the batch names used with the Instantiator, and the corridor and transform that
 * the subclass sets in its constructor. Build is the one abstract step, and CreateContainer needs
 * _transform to be set before it is called.
 */
using System;
using UnityEngine;

/// <summary>
/// Класс, содержащий общие функции построения корридоров
/// </summary>
public abstract class CorridorBuilder
{
    public Transform floorContainer;
    public Transform backWallsContainer;
    public Transform frontWallsContainer;
    public Transform colliderContainer;
    public Transform borderContainer;

    public Transform pcContainer;
    public Transform pickableItemsContainer;
    public Transform stainsContainer;

    public Transform emptyContainer;
    public ShellContainer shellContainer;

    public FloorTileSettings floorTileSettings;
    public FloorType floorType;

    protected Corridor cor;
    protected Transform _transform;
    protected GameObject colliderPrefab;

    protected const string BuildFloorBatchName = "Floor";
    protected const string BuildBackWallsBatchName = "BackWalls";
    protected const string BuildFrontWallsBatchName = "FrontWalls";
    protected const string BuildCollidersBatchName = "Colliders";
    protected const string BuildBordersBatchName = "Borders";
    protected const string BuildCornersBatchName = "Corners";

    #region Абстрактные методы

    public abstract void Build(Action onFinish);

    #endregion

    #region Общие методы

    protected Transform CreateContainer(string contName)
    {
        var go = new GameObject(contName);

        var t = go.transform;
        // Setting the parent first and then zeroing localPosition puts each container exactly on
        // the corridor's origin.
        t.parent = _transform;
        t.localPosition = Vector2.zero;

        return t;
    }


    #endregion
}
