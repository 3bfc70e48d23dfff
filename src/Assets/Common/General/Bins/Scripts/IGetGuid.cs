/*
 * Internal contract for receiving a GUID string once a label is attached.
 */
using UnityEngine;

internal interface IGetGuid
{
    void OnGuidLabelAttached(string guid);
}
