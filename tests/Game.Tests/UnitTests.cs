using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// units in the gameplay scene, started as a new mission; the player plays with keys and the mouse.
public class UnitTests : GameTest
{
    // runs frames until the condition holds (at most some seconds); tells whether it held
    static bool Until(System.Func<bool> condition, float seconds = 5)
    {
        // 60 frames are counted per second, so the default 5 seconds is 300 frames. The condition
        // is checked once more after the last frame, so one that turns true at the very end still
        // counts.
        for (int i = 0; i < seconds * 60 && !condition(); i++) Frames(1);
        return condition();
    }

    static float Hp(UnitEnemy e) => e.unitStatsManager.health.Value;

    static void ChangeMind(UnitPlayer player, float delta) =>
        player.SetEffect(new EffectFactory { effectType = SpecialEffectType.ModifyStat, stat = UnitStat.Mind, value = delta, isInstant = true }.GetEffect(1), player.transform.position);

    // losing the mind darkens the screen (madness); at zero mind the player goes mad: the death screen waits for
    // the end of the death animation, and the "get crazy" achievement unlocks
    [Fact]
    public void MadnessKillsAfterTheDeathAnimation()
    {
        var player = PlayNewMission();
        ChangeMind(player, -60);
        Frames(2);
        // After losing 60 mind the madness target is 0.6, compared to three decimals.
        Assert.Equal(0.6f, UIMadnessController.Instance.TargetValue, 3);
        // The remaining 40 takes the mind to zero, so the player dies here.
        ChangeMind(player, -40);
        Frames(2);
        Assert.True(player.isDead);
        // He is dead at once, but the state stays Life until the death animation ends about a
        // second later.
        Assert.Equal(PlayerState.Life, GamePlayStateManager.Inst.getPlayerState);
        Seconds(1);
        Assert.Equal(PlayerState.Die, GamePlayStateManager.Inst.getPlayerState);
        Assert.True(Achievements.AchievementsController.achievements.getCrazy.IsUnlocked);
    }

    // the Professor's spell key summons his pet beside him for energy
    [Fact]
    public void ProfessorSummonsPet()
    {
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        float energy = professor.playerStatsManager.energy.Value;
        Press("Space");
        Assert.NotNull(professor.CurrentPet);
        // Energy may regain a little within the frame, so up to one point above the cost paid is
        // allowed.
        Assert.InRange(professor.playerStatsManager.energy.Value, energy - professor.petSummonEnergyCost, energy - professor.petSummonEnergyCost + 1);
        Assert.True(Vector3.Distance(professor.CurrentPet.transform.position, professor.transform.position) < 3);
    }

    // no pet without the energy for it, and one pet at a time
    [Fact]
    public void SummonRefusedWithoutEnergyOrWhilePetLives()
    {
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        var energy = professor.playerStatsManager.energy;
        // One point short of the cost must refuse the summon.
        professor.playerStatsManager.SetStatValue(UnitStat.Energy, professor.petSummonEnergyCost - 1);
        Press("Space");
        Assert.Null(professor.CurrentPet);
        professor.playerStatsManager.SetStatValue(UnitStat.Energy, 100);
        Press("Space");
        // The second press while the pet lives must neither summon another nor charge again; the
        // range below shows only one cost was paid.
        Press("Space");
        Assert.Single(Object.FindObjectsOfType<UnitPet>());
        Assert.InRange(energy.Value, 100 - professor.petSummonEnergyCost, 101 - professor.petSummonEnergyCost);
    }

    // a bullet shot with the mouse hits the enemy; the melee key strikes it
    [Fact]
    public void BulletAndMeleeDamageEnemy()
    {
        PlayNewMission(CharacterType.Professor);
        var enemy = ToHall().enemyList[0];
        // Waits until the enemy attacks in melee, so it is close enough for Q to strike it below.
        Assert.True(Until(() => enemy.currentState is CommonMeleeAttack));
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(enemy.transform.position + Vector3.up * 0.5f));
        Hold(KeyCode.Mouse0, 0.1f);
        Seconds(0.5f);
        Assert.Equal(22, Hp(enemy));
        Hold(KeyCode.Q, 0.1f);
        Seconds(0.5f);
        // The melee strike takes 10, from 22 to 12.
        Assert.Equal(12, Hp(enemy));
    }

    // the pet fights the Hall's Ghoul (its Cultist struck dead first) and then follows its owner
    [Fact]
    public void PetFightsAndFollows()
    {
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        var hall = ToHall();
        // The Cultist dies first, so the pet fights the Ghoul alone; Single fails if the Hall
        // holds another of either kind.
        Hit(hall.enemyList.OfType<CommonRangedEnemy>().Single(), 1000, DamageMethod.Ranged);
        var enemy = hall.enemyList.OfType<CommonMeleeEnemy>().Single();
        Press("Space");
        var pet = professor.CurrentPet;
        Assert.True(Until(() => enemy.isDead, 10));
        // Walking right for a second opens a gap that the pet must close to under 3 units.
        Hold(KeyCode.D, 1);
        Assert.True(Until(() => Vector2.Distance(pet.transform.position, professor.transform.position) < 3));
    }

    // the Medium raises a ghost from the Hall's dead Cultist; the ghost (with no spawn animation) fights the Ghoul
    [Fact]
    public void MediumGhostFights()
    {
        var medium = (MediumPC)PlayNewMission(CharacterType.Medium);
        var hall = ToHall();
        Hit(hall.enemyList.OfType<CommonRangedEnemy>().Single(), 1000, DamageMethod.Ranged);
        var enemy = hall.enemyList.OfType<CommonMeleeEnemy>().Single();
        Press(KeyCode.Mouse1);
        Assert.Equal(1, medium.PetCount);
        Assert.True(Until(() => enemy.isDead, 10));
    }

    // the player's skeleton plays the animation of his state, turned toward where he walks
    [Fact]
    public void SkeletonFollowsPlayerState()
    {
        var player = PlayNewMission();
        var skeleton = player.skeletAnim;
        Input.SetKey(KeyCode.A, true);
        Seconds(0.3f);
        Assert.Equal("Run", skeleton.GetCurrentAtTrack(0).Animation.Name);
        // A ScaleX of -1 mirrors the skeleton to face left while A is held.
        Assert.Equal(-1, skeleton.Skeleton.ScaleX);
        Input.SetKey(KeyCode.A, false);
        Frames(2);
        Assert.Equal("Idle", skeleton.GetCurrentAtTrack(0).Animation.Name);
    }
}
