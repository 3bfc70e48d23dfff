/*
 * Contract with a read-write flag for moving backwards.
 */
using UnityEngine;

public interface IBackwardsMove
{
    bool isBackwardsMove { get; set; }
}
