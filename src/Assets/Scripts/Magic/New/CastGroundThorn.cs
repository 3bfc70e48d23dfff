/*
 * Spell that, when isPlayerSpell is unset, spawns a thorn from thornsPrefab half a unit below the
 * player, hands it the damage list and atackSpeed, and plays a cast sound if sfx is assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class CastGroundNeedle : NewSpell
{
    [SerializeField] private GroundThorn thornsPrefab;
    [SerializeField] private float atackSpeed;
    [SerializeField] private bool isPlayerSpell; // для него запускается анимация, так как этот спелл запускает внутренний объект и есть вероятность во время этого убиться
    [SerializeField] private AudioClip[] castSound;
    [SerializeField] private UnitSFX sfx;

    [SerializeField]
    [Header("Настройки урона")]
    public List<Damage> allDamage = new List<Damage>();

    public override void Execute(Vector3 castPosition)
    {
        if (isPlayerSpell == false)
        {
            // castPosition is not used, and converting to Vector2 drops the player's z, so the
            // thorn is placed at z 0.
            Vector2 thornsPosition = (Vector2)PlayerManager.instancePlayer.transform.position + Vector2.down * 0.5f;

            GroundThorn thorn = Object.Instantiate(thornsPrefab.gameObject).GetComponent<GroundThorn>();
            thorn.transform.position = thornsPosition;
            thorn.Initialize(allDamage, atackSpeed);

            if (null != sfx)
                sfx.PlaySound(castSound, Sounds.PlaybackType.Single);
        }
    }
}
