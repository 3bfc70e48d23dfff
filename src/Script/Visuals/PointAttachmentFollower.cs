/*
 * Each frame moves every target to the player skeleton's named point attachment plus offset. If
 * the slot or attachment is missing, the targets go to the offset alone.
 */
using Spine.Unity;
using UnityEngine;

public class PointAttachmentFollower : MonoBehaviour
{
    public MultiSkeletonAnimationPlayer anim;
    public string slotName, attachName;
    public Vector3 offset;
    public Transform[] targets;

    private void Update()
    {
        Vector3 pos = anim.GetPointAttachmentPosition(slotName, attachName) + offset;

        foreach(var t in targets)
        {
            t.transform.position = pos;
        }
    }
}
