/*
 * Fires one pooled bullet from the cast position toward the player, tilted for the isometric view
 * and carrying the asset's speed and effects. It plays the cast sound if the caster has a sound
 * source.
 */
using UnityEngine;

public class ProjectileCast : NewSpell
{
    private UnitEnemy     enemy;
    private ProjectileCastData  data;

    public ProjectileCast(UnitEnemy enemy, SpellData data)
    {
        this.enemy     = enemy;
        this.data      = data as ProjectileCastData;
    }

    public override void Execute( Vector3 castPosition )
    {
        Bullet bullet = ZoneManager.Instance.ZoneObjectPool.GetObject<Bullet>( data.projectilePrefab );

        // Изометрический поворот
        float angle = AngleHelper.Vector2EulerZIsometric( PlayerManager.instancePlayer.Center - enemy.Center );

        // The angle runs from the caster's center to the player's center, not from the cast
        // position; the sprite is flipped by that angle before placement.
        bullet.FlipSprite( angle );

        Vector3 pos     = AngleHelper.OnShootingPlane( castPosition );
        Quaternion dir  = Quaternion.Euler( 60, 0, angle );

        bullet.transform.SetPositionAndRotation( pos, dir );
        bullet.Clear();
        bullet.Initialize( data.projectileSpeed, 100f, null, data.specialEffects, false, 1 );

        if ( null != enemy.sfx )
        {
            enemy.sfx.PlaySound( data.castSound, Sounds.PlaybackType.Single, Sounds.AudioType.SFX );
        }
    }
}
