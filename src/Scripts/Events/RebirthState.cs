/*
 * Unit state that plays the enemy's Special animation and, when that track completes, replaces the
 * enemy: it instantiates the new prefab at the same position under the same parent, registers it
 * with the room, then destroys the old unit. If an effect is set, a pooled copy appears at the
 * enemy's position when the state starts.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

//Plays the special animation, then replaces the unit with a new enemy
public class RebirthState : UnitState
{
    private readonly UnitEnemy enemy;
    private readonly Animator effect;
    private readonly UnitEnemy enemyPrefab;

    public RebirthState(UnitEnemy enemy, Animator effect, UnitEnemy newEnemyPrefab)
    {
        this.enemy = enemy;
        this.effect = effect;
        this.enemyPrefab = newEnemyPrefab;
    }

    public override bool isCanTransition => true;

    // Add on complete function, start animation
    public override void Start()
    {
        var track = enemy.SetAnimationState(AnimationStateName.Special, true, -2);
        // If SetAnimationState returns no track, no completion handler is attached and the
        // replacement never happens.
        if (track != null) { track.Complete += OnAnimationEnd; }
        if (effect != null) { ZoneManager.Instance.ZoneObjectPool.GetObject(effect.gameObject).transform.position = enemy.transform.position; }
    }

    //Call, when end animation
    void OnAnimationEnd(TrackEntry trackEntry)
    {
        var newEnemy = MonoBehaviour.Instantiate(enemyPrefab, enemy.transform.position, Quaternion.identity, enemy.transform.parent);
        enemy.ParentRoom.AddGuidLabel(newEnemy.gameObject, enemy.stateRandom.SeededGuid().ToString(), true);
        enemy.ParentRoom.AddEnemy(newEnemy);
        enemy.DestroyDie();
    }
}
