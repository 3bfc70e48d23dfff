/*
 * Announces through onSurfaceChange the floor type of the SoundSurface-layer object, carrying a
 * FloorObjectSoundHelper, that this object's trigger is touching. FixedUpdate and OnTriggerStay
 * share lastFloorType, so only changes are announced.
 */
using System;
using UnityEngine;

    public class FloorSurfaceDetector : MonoBehaviour
    {
        public Action<FloorType> onSurfaceChange = (FloorType a) => { };

        private FloorType lastFloorType = FloorType.None;
        private int SurfaceLayer = 0;

        private void Awake()
        {
            SurfaceLayer = LayerMask.NameToLayer("SoundSurface");
        }

        private void FixedUpdate()
        {
            // Unity runs trigger callbacks after FixedUpdate, so each step resets to None first
            // and a surface still touched announces its type again. Leaving all surfaces leaves
            // None.
            if (lastFloorType != FloorType.None)
            {
                onSurfaceChange(FloorType.None);
                lastFloorType = FloorType.None;
            }
        }

        private void OnTriggerStay(Collider collider)
        {
            if (collider.gameObject.layer == SurfaceLayer)
            {
                var floorObjectHelper = collider.gameObject.GetComponent<FloorObjectSoundHelper>();

                if (null == floorObjectHelper)
                {
                    return;
                }

                if (lastFloorType == floorObjectHelper.floorType)
                {
                    return;
                }

                onSurfaceChange(floorObjectHelper.floorType);
                lastFloorType = floorObjectHelper.floorType;
            }
        }
    }
