/*
 * Attack state of the tentacle trap: loops the Attack animation and the chase sound, applies the
 * trap's effects to the player once on entry and then every damagePeriod seconds while isCanAttack
 * holds. When isCanAttack turns false, Update asks the owner for a state change, and Finish stops
 * the looping sound.
 */
using UnityEngine;

public class TentacleTrapAttack : UnitState
{
    private float lastDamageToPlayerTime;
    private TentacleTrap enemy;
    private Sounds.AudioSourceObject loopingSound;

    public override bool isCanTransition
    {
        // Attack may be entered, and continues, only while the player is inside and attack mode is
        // on.
        get
        {
            return enemy.isCanAttack;
        }
    }

    private bool playerDamageTimerStarted;

    public TentacleTrapAttack(TentacleTrap enemy)
    {
        this.enemy = enemy;
        changerState = enemy;
    }

    public override void Start()
    {
        // Reset on each entry so the first hit lands immediately.
        lastDamageToPlayerTime = 0;
        playerDamageTimerStarted = false;
        enemy.skAnim.AnimationState.SetAnimation(0, "Attack", true);

        StartPlayerDamageTimer();

        if (enemy.sfx != null)
        {
            loopingSound = enemy.sfx.PlaySound(Sounds.SoundClipType.Chase);
        }
    }

    public override void Update()
    {
        if (!isCanTransition)
        {
            CheckChangeState();
            return;
        }

        SetDamageToPlayerTimer();
    }

    public override void Finish()
    {
        if (enemy.sfx != null)
        {
            enemy.sfx.StopLoopingSound(loopingSound);
        }
    }

    private void StartPlayerDamageTimer()
    {
        if (playerDamageTimerStarted)
            return;

        SetDamageToPlayer();
        playerDamageTimerStarted = true;
    }

    private void SetDamageToPlayerTimer()
    {
        // Example: damagePeriod 1 and a last hit at 4.2 means the next hit comes at the first
        // Update with Time.time of 5.2 or more.
        if (!playerDamageTimerStarted || Time.time < lastDamageToPlayerTime + enemy.damagePeriod)
            return;

        SetDamageToPlayer();
    }

    private void SetDamageToPlayer()
    {
        // If the hit is blocked on entry, lastDamageToPlayerTime stays 0, so the first allowed
        // Update hits without waiting.
        if (!enemy.isCanAttack)
            return;

        UnitPlayer player = PlayerManager.instancePlayer;

        foreach (EffectContainer container in enemy.effects)
        {
            // One effect is taken from each container and applied from the trap's position.
            player.SetEffect(container.effectFactory.GetEffect(1), enemy.transform.position);
        }

        lastDamageToPlayerTime = Time.time;

        if (enemy.sfx != null)
        {
            enemy.sfx.PlaySound(Sounds.SoundClipType.Attack);
        }
    }
}
