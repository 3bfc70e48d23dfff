/*
 * Overrides the grenade's explosion hooks to leave a pooled fire area and a soot decal, both
 * oriented by the last throw direction.
 */
using UnityEngine;

public class MolotovExplosive : GrenadeProp
{
    protected override void PlaceExplosionPrefab()
    {
        if (explosionPrefab != null)
        {
            FireAreaVFX fireAreaVFX = ZoneManager.Instance.ZoneObjectPool.GetObject(explosionPrefab).GetComponent<FireAreaVFX>();
            fireAreaVFX.transform.position = transform.position;
            fireAreaVFX.Direction = lastThrowDirection;
            var destroyHandler = fireAreaVFX.GetComponent<IGameObjectDestroy>();
            if (destroyHandler != null)
                destroyHandler.Destroy(ttlAfterExplosion);
        }
    }
    protected override void PlaceExplosionSootPrefab()
    {
        if (explosionSoot != null)
        {
            var throwDir = lastThrowDirection;
            var rotationAngle = AngleHelper.Vector2EulerZIsometric(throwDir);
            // Soot is tilted 60 degrees on X and turned on Z by the isometric angle of the throw
            // direction, then parented to the location's stains container.
            var eulerAngles = new Vector3(60, 0, rotationAngle);
            var soot = Instantiate(explosionSoot, transform.position, Quaternion.Euler(eulerAngles));
            soot.transform.parent = ZoneManager.Instance.actualLocation.StainsContainer;
        }
    }
}
