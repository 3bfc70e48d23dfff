using InControl;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// B1-B6, V2, X1: units in the gameplay scene, started as a new mission; the player plays with keys and the mouse.
public class UnitTests : GameTest
{
    // runs frames until the condition holds (at most some seconds); tells whether it held
    static bool Until(System.Func<bool> condition, float seconds = 5)
    {
        for (int i = 0; i < seconds * 60 && !condition(); i++) Frames(1);
        return condition();
    }

    static float Hp(UnitEnemy e) => e.unitStatsManager.health.Value;

    // B1, N1: the player walks with the keys, loses health to a hit and dies at zero health (death screen); the death
    // rumbles the pad in use (0.8) for half a second
    [Fact]
    public void PlayerWalksAndDiesAtZeroHealth()
    {
        var player = PlayNewMission();
        var start = player.transform.position;
        Hold(KeyCode.D, 0.5f);
        Assert.True(player.transform.position.x > start.x + 1, "moved to " + player.transform.position);
        Assert.IsType<MovePlayer>(player.currentState);
        Frames(2);
        Assert.IsType<IdlePlayer>(player.currentState);

        float health = player.playerStatsManager.health.Value;
        Hit(player, 10);
        Frames(2);
        Assert.Equal(health - 10, player.playerStatsManager.health.Value);
        var pad = InputManager.SimulateGamepad();
        pad.Press(InputControlType.Action4); Frames(1); pad.Release(InputControlType.Action4); Frames(1);
        Hit(player, 1000);
        Frames(2);
        Assert.Equal(0.8f, pad.LeftMotor);
        Seconds(0.6f);
        Assert.Equal(0f, pad.LeftMotor);
        Seconds(2.4f);
        Assert.True(player.isDead);
        Assert.Equal("Die", GameplayUIManager.Inst.currentActiveelement);
    }

    static void ChangeMind(UnitPlayer player, float delta) =>
        player.SetEffect(new EffectFactory { effectType = SpecialEffectType.ModifyStat, stat = UnitStat.Mind, value = delta, isInstant = true }.GetEffect(1), player.transform.position);

    // B1: losing the mind darkens the screen (madness); at zero mind the player goes mad: the death screen waits for
    // the end of the death animation, and the "get crazy" achievement unlocks
    [Fact]
    public void MadnessKillsAfterTheDeathAnimation()
    {
        var player = PlayNewMission();
        ChangeMind(player, -60);
        Frames(2);
        Assert.Equal(0.6f, UIMadnessController.Instance.TargetValue, 3);
        ChangeMind(player, -40);
        Frames(2);
        Assert.True(player.isDead);
        Assert.Equal(PlayerState.Life, GamePlayStateManager.Inst.getPlayerState);
        Seconds(1);
        Assert.Equal(PlayerState.Die, GamePlayStateManager.Inst.getPlayerState);
        Assert.True(Achievements.AchievementsController.achievements.getCrazy.IsUnlocked);
    }

    // B2: the Professor's spell key summons his pet beside him for energy
    [Fact]
    public void ProfessorSummonsPet()
    {
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        float energy = professor.playerStatsManager.energy.Value;
        Press("Space");
        Assert.NotNull(professor.CurrentPet);
        Assert.InRange(professor.playerStatsManager.energy.Value, energy - professor.petSummonEnergyCost, energy - professor.petSummonEnergyCost + 1);
        Assert.True(Vector3.Distance(professor.CurrentPet.transform.position, professor.transform.position) < 3);
    }

    // B2: no pet without the energy for it, and one pet at a time
    [Fact]
    public void SummonRefusedWithoutEnergyOrWhilePetLives()
    {
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        var energy = professor.playerStatsManager.energy;
        professor.playerStatsManager.SetStatValue(UnitStat.Energy, professor.petSummonEnergyCost - 1);
        Press("Space");
        Assert.Null(professor.CurrentPet);
        professor.playerStatsManager.SetStatValue(UnitStat.Energy, 100);
        Press("Space");
        Press("Space");
        Assert.Single(Object.FindObjectsOfType<UnitPet>());
        Assert.InRange(energy.Value, 100 - professor.petSummonEnergyCost, 101 - professor.petSummonEnergyCost);
    }

    // B3: a bullet shot with the mouse hits the enemy; the melee key strikes it
    [Fact]
    public void BulletAndMeleeDamageEnemy()
    {
        PlayNewMission(CharacterType.Professor);
        var enemy = ToHall().enemyList[0];
        Assert.True(Until(() => enemy.currentState is CommonMeleeAttack));
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(enemy.transform.position + Vector3.up * 0.5f));
        Hold(KeyCode.Mouse0, 0.1f);
        Seconds(0.5f);
        Assert.Equal(22, Hp(enemy));
        Hold(KeyCode.Q, 0.1f);
        Seconds(0.5f);
        Assert.Equal(12, Hp(enemy));
    }

    // B4: the enemy of the hall idles, chases the player, strikes him and dies
    [Fact]
    public void EnemyChasesStrikesAndDies()
    {
        var player = PlayNewMission();
        var enemy = ToHall().enemyList[0];
        Assert.IsType<CommonIdleState>(enemy.currentState);
        Seconds(0.5f);
        Assert.IsType<CommonMeleeChase>(enemy.currentState);
        float health = player.playerStatsManager.health.Value;
        Assert.True(Until(() => enemy.currentState is CommonMeleeAttack));
        Assert.True(Until(() => player.playerStatsManager.health.Value < health));
        Hit(enemy, 1000);
        Seconds(1);
        Assert.True(enemy.isDead);
        Assert.IsType<CommonDeath>(enemy.currentState);
    }

    // B5: the pet fights the enemy and then follows its owner
    [Fact]
    public void PetFightsAndFollows()
    {
        var professor = (Professor)PlayNewMission(CharacterType.Professor);
        var enemy = ToHall().enemyList[0];
        Press("Space");
        var pet = professor.CurrentPet;
        Assert.True(Until(() => enemy.isDead));
        Hold(KeyCode.D, 1);
        Seconds(2);
        Assert.True(Vector2.Distance(pet.transform.position, professor.transform.position) < 3);
    }

    // B6: a needle trap hurts the player who steps on it
    [Fact]
    public void TrapHurtsPlayerSteppingOnIt()
    {
        var player = PlayNewMission();
        Object.Instantiate(Resources.Load<GameObject>("Units/Traps/NeedleTrap"), player.transform.position + Vector3.right * 2, Quaternion.identity, player.transform.parent);
        float health = player.playerStatsManager.health.Value;
        Frames(2);
        Assert.Equal(health, player.playerStatsManager.health.Value);
        Hold(KeyCode.D, 0.5f);
        Frames(2);
        Assert.Equal(health - 15, player.playerStatsManager.health.Value);
    }

    // V2: the player's skeleton plays the animation of his state, turned toward where he walks
    [Fact]
    public void SkeletonFollowsPlayerState()
    {
        var player = PlayNewMission();
        var skeleton = player.skeletAnim;
        Input.SetKey(KeyCode.A, true);
        Seconds(0.3f);
        Assert.Equal("Run", skeleton.GetCurrentAtTrack(0).Animation.Name);
        Assert.Equal(-1, skeleton.Skeleton.ScaleX);
        Input.SetKey(KeyCode.A, false);
        Frames(2);
        Assert.Equal("Idle", skeleton.GetCurrentAtTrack(0).Animation.Name);
    }
}
