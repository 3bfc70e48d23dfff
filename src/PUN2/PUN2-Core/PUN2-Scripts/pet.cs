/*
 * Packs a pet's state into an object array for sending over the network, and rebuilds it on
 * receipt.
 */
using Photon.Pun;
using UnityEngine;

public class PetStateData
{
    public string guid;
    public Vector3 startPos;

    public string stateName;
    public int stateSeed;

    public double timeStamp;

    public object[] ToObjs()
    {
        return new object[] { guid, startPos, stateName, stateSeed, timeStamp };
    }
    public static PetStateData FromObjs(object[] objs)
    {
        // Fields are read by position, so FromObjs must keep exactly the order used in ToObjs.
        int i = 0;
        return new PetStateData()
        {
            guid = (string)objs[i++],
            startPos = (Vector3)objs[i++],
            stateName = (string)objs[i++],
            stateSeed = (int)objs[i++],
            timeStamp = (double)objs[i++],
        };
    }
}
