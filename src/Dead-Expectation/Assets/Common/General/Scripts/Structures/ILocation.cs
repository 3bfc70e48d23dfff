/*
 * Shared contract for locations of either LocationType, room or corridor: centre, position, bounds
 * and camera size, containers for enemies, pickables, props, stains and shells, floor and wall
 * settings, show, hide and ambient light control, and completion state.
 */
using UnityEngine;

public interface ILocation
{
    LocationType LocationType { get; }
    Vector2 Center { get; }
    Transform EnemiesContainer { get; }
    FloorType FloorType { get; }
    Vector2 GlobalPos { get; }
    FloorTileSettings FloorTileSettings { get; }
    /// <summary>
    /// CheckComplete pairs with the read-only IsComplete result below.
    /// </summary>
    void CheckComplete();
    LocationBounds GetBoundsWC(float radius = 0f);
    bool AdjustCamera { get; }
    LocationBounds GetBoundsForCameraWC();
    Vector2 GetSizeForCameraWC();
    bool HasPlayer { get; set; }
    void Hide();
    bool IsComplete { get; }
    bool IsSame(ILocation loc);
    Vector2 LocalCenter { get; }
    Transform LocationTransform { get; }
    Rect MinRect { get; }
    PickableObjectsMap PickableMap { get; }
    string Name { get; }
    int Number { get; }
    Transform PcContainer { get; }
    Transform PickableItemsContainer { get; }
    Transform RoomPropsContainer { get; }
    ShellContainer ShellContainer { get; }
    void SetAmbientLight(Color c, float intensity);
    void Show();
    Transform StainsContainer { get; }
    float WallHeight { get; }
    float BackgroundHeight { get; }
}
