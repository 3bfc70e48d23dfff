/*
 * When a collider tagged Player enters the trigger, fades to black and then completes the zone
 * with shipZone as the specified next zone.
 */
using Sounds;
using UnityEngine;

public class TestShipPortal : MonoBehaviour
{
    public ZoneConfigResource shipZone;

    void OnTriggerEnter(Collider col) {
        if(!col.CompareTag("Player")) {
            return;
        }

        UIFade.Instance.FadeOut(Color.black, () => GamePlayStateManager.Inst.ZoneCompleted(NextZoneType.Specified, shipZone), 0.45f, false);
    }   
}
