using System.Linq;
using UnityEngine;
using Xunit;

// Fights in the combat zone (the test zone's Hall: a Ghoul and a Cultist, a needle, a fire and a summoning trap), played
// with the Professor, who shoots; the co-op zone's last room.
public class FightTests : GameTest
{
    // runs frames until the condition holds (at most some seconds); tells whether it held
    static bool Until(System.Func<bool> condition, float seconds)
    {
        // Assumes 60 frames a second, so 3 s allows up to 180 frames; the last check decides when
        // the frames run out.
        for (int i = 0; i < seconds * 60 && !condition(); i++) Frames(1);
        return condition();
    }

    // the player aims the mouse at the enemy and shoots until it dies (a few shots, a reload)
    static void ShootDead(UnitEnemy enemy)
    {
        // At most 30 rounds of 0.5 s (0.1 s held, 0.4 s waited), 15 s in all; the caller checks
        // the death.
        for (int i = 0; i < 30 && !enemy.isDead; i++)
        {
            // The mouse aims half a unit above the enemy's position, in screen coordinates.
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(enemy.transform.position + Vector3.up * 0.5f));
            Hold(KeyCode.Mouse0, 0.1f);
            Seconds(0.4f);
        }
    }

    // the Hall's Ghoul notices the player, chases and strikes him; its Cultist takes a place and shoots at him;
    // both die to his shots
    [Fact]
    public void TwoEnemyKindsFightThroughTheirStatesAndDieToShots()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToHall();
        var ghoul = hall.enemyList.OfType<CommonMeleeEnemy>().Single();
        var cultist = hall.enemyList.OfType<CommonRangedEnemy>().Single();
        Assert.IsType<CommonIdleState>(ghoul.currentState);
        Assert.IsType<CommonIdleState>(cultist.currentState);
        float health = Health;
        // Each step gets its own time and waits for the one before, so the four take at most 12 s.
        Assert.True(Until(() => ghoul.currentState is CommonMeleeChase, 1));
        Assert.True(Until(() => cultist.currentState is RandomSequenceRangedAttack, 3));
        Assert.True(Until(() => ghoul.currentState is CommonMeleeAttack, 5));
        Assert.True(Until(() => Health < health, 3));

        ShootDead(ghoul);
        ShootDead(cultist);
        Seconds(1);
        Assert.IsType<CommonDeath>(ghoul.currentState);
        Assert.IsType<CommonDeath>(cultist.currentState);
        Assert.True(hall.IsComplete);
    }

    // the Cultist's bolts drive the player's mind down until madness sets in: the screen darkens and the madness
    // whispers play
    [Fact]
    public void CultistDrivesTheMindDownToMadness()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToHall();
        // The Ghoul is killed first so the Cultist's bolts are the only attack.
        Hit(hall.enemyList.OfType<CommonMeleeEnemy>().Single(), 1000, DamageMethod.Ranged);
        var mind = Player.playerStatsManager.mind;
        bool Mad() => Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && (s.clip.name == "Whispers" || s.clip.name == "Screams"));
        Assert.False(Mad());
        Assert.True(Until(Mad, 15), "mind " + mind.Value);
        // The mind is low but not at 0 once madness has set in.
        Assert.InRange(mind.Value, 0.1f, 20);
        Assert.True(UIMadnessController.Instance.TargetValue >= 0.8f);
        Assert.False(Player.isDead);
    }

    static float Health => Player.playerStatsManager.health.Value;

    // the player in the Hall with its monsters dead, at its middle
    static Room ToClearedHall()
    {
        var hall = ToHall();
        // A copy, so the loop holds even if a death changes enemyList.
        foreach (var enemy in hall.enemyList.ToArray()) Hit(enemy, 1000, DamageMethod.Ranged);
        Seconds(1.5f);
        Player.transform.position = hall.transform.position;
        Frames(2);
        return hall;
    }

    /// <summary>
    /// Arrives when within 0.2 units of the trap's centre.
    /// </summary>
    static void WalkOnto(Component trap) => WalkTo(trap.transform.position, () => Vector2.Distance(Player.transform.position, trap.transform.position) < 0.2f, 600);

    // the Hall's needle trap (which also slows) and fire trap hurt the player who steps on them
    [Fact]
    public void TwoTrapKindsHurtThePlayer()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToClearedHall();
        float health = Health, speed = Player.playerStatsManager.movementSpeed.Value;
        WalkOnto(hall.GetComponentInChildren<NeedleTrap>());
        Frames(2);
        // The needle takes 15 health and 2 speed.
        Assert.Equal(health - 15, Health);
        Assert.Equal(speed - 2, Player.playerStatsManager.movementSpeed.Value);
        WalkOnto(hall.GetComponentInChildren<FireTrap>());
        Frames(2);
        // The fire only has to take more than the needle did.
        Assert.True(Health < health - 15, "health " + Health);
    }

    // the Hall's summoning trap, stepped on, summons a Ghoul into the cleared room, which locks again and hunts him
    [Fact]
    public void SummonerTrapSummonsAGhoul()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToClearedHall();
        Assert.True(hall.IsComplete);
        WalkOnto(hall.GetComponentInChildren<EnemySpawnerTrap>());
        Seconds(1);
        // Single throws unless exactly one monster is alive, the summoned Ghoul.
        var ghoul = hall.enemyList.Single(e => !e.isDead);
        Assert.False(hall.IsComplete);
        Assert.True(ghoul.currentState is CommonMeleeChase || ghoul.currentState is CommonMeleeAttack);
    }

    // monsters shot at once on entering, before the co-op game hands them to their owner, throw nothing
    static void ClearRoom(string name)
    {
        var room = ZoneManager.Instance.roomCatalog.First(r => r.RoomName == name);
        ZoneManager.Instance.JumpToRoom(room);
        // Printed collects the log of the steps; no exception may be logged while the monsters
        // change owner.
        Assert.DoesNotContain("Exception", Printed(() =>
        {
            Frames(1);
            foreach (var enemy in room.enemyList.ToArray()) Hit(enemy, 1, DamageMethod.Ranged);
            Seconds(3); // the co-op game hands the room's monsters to their owner
        }));
        // 1000 damage kills every monster left.
        foreach (var enemy in room.enemyList.ToArray()) Hit(enemy, 1000, DamageMethod.Ranged);
        Seconds(1.5f);
        Assert.True(room.IsComplete);
    }

    // in a co-op game, clearing the Hall wins nothing; the Ghoul its summoning trap calls up hunts the player and
    // dies to his shots, and the Hall is cleared again; clearing the co-op zone's last room shows the multiplayer win
    // screen
    [Fact]
    public void LastCoopRoomClearedShowsTheMultiplayerWin()
    {
        ToLobby();
        Assert.Null(Run("click Play"));
        CreateCoopGame();
        Assert.Equal("CoopZone", MissionController.currentMission.zoneList.CurrentZone.name);
        ClearRoom("Hall");
        Assert.NotEqual(UIScreenName.MultiplayerWin, GameplayUIManager.Inst.currentScreenName);
        // ClearRoom left the player in the Hall.
        var hall = (Room)ZoneManager.Instance.actualLocation;
        Player.transform.position = hall.transform.position;
        Frames(2);
        WalkOnto(hall.GetComponentInChildren<EnemySpawnerTrap>());
        var ghoul = hall.enemyList.Single(e => !e.isDead);
        Assert.True(Until(() => ghoul.currentState is CommonMeleeChase || ghoul.currentState is CommonMeleeAttack, 3));
        ShootDead(ghoul);
        Seconds(1);
        Assert.True(hall.IsComplete);
        ClearRoom("CoopExit");
        Assert.Equal(UIScreenName.MultiplayerWin, GameplayUIManager.Inst.currentScreenName);
    }
}
