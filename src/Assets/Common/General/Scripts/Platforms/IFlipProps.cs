/*
 * Contract for read-write flip settings: distance, speed and minimum flip time.
 */
using UnityEngine;

public interface IFlipProps
{
    float DistanceFlip { get; set; }
    float SpeedFlip { get; set; }
    float minTimeFlip { get; set; }
}
