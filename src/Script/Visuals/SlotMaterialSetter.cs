/*
 * At startup, assigns each override's material to every named slot of the attached
 * SkeletonRenderer through CustomSlotMaterials. Unknown slot names are skipped.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SkeletonRenderer))]
public class SlotMaterialSetter : MonoBehaviour
{
    public List<SlotMaterialProperty> overrides = new List<SlotMaterialProperty>();

    private void Start()
    {
        SkeletonRenderer sr = GetComponent<SkeletonRenderer>();

        if (sr == null) return;

        foreach (var o in overrides)
        {
            foreach (var s in o.slots)
            {
                Slot slot = sr.Skeleton.FindSlot(s);
                if (slot != null)
                {
                    // A slot named in several overrides keeps the material from the last one.
                    sr.CustomSlotMaterials[slot] = o.materialOverride;
                }
            }
        }
    }
}

[Serializable]
public class SlotMaterialProperty
{
    public string[] slots;
    public Material materialOverride;
}
