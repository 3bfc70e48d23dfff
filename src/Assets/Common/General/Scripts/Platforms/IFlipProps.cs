using UnityEngine;

public interface IFlipProps
{
    float DistanceFlip { get; set; }
    float SpeedFleep { get; set; }
    float minTimeFlip { get; set; }
}
