/*
 * Contract to drop a mine from a ground position toward a target position.
 */
using UnityEngine;

public interface IDropMine
{
  void DropMine(Vector2 groundHeroPos, Vector2 targetPos);
}
