using System.Linq;
using UnityEngine;
using Xunit;

// Fights in the combat zone (the test zone's Hall: a Ghoul and a Cultist, two traps), played from the start with the
// Professor, who shoots.
public class FightTests : GameTest
{
    // Z4: the Hall's doors, spell-locked while its monsters live, keep the player in when he walks into them; when the
    // monsters are dead he walks out through a door
    [Fact]
    public void LockedRoomKeepsThePlayerInUntilItsMonstersDie()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToHall();
        var door = hall.Doors[0];
        Player.transform.position = hall.transform.position;
        Frames(2);
        WalkTo(door.exitTrigger.bounds.center, () => Player.currentRoom != hall, 240);
        Assert.Same(hall, Player.currentRoom);
        Assert.True(Vector3.Distance(Player.transform.position, door.exitTrigger.bounds.center) > 0.5f, "at " + Player.transform.position);

        foreach (var enemy in hall.enemyList.ToArray()) Hit(enemy, 1000, DamageMethod.Ranged);
        Seconds(1.5f);
        Player.transform.position = hall.transform.position;
        Frames(2);
        WalkTo(door.exitTrigger.bounds.center, () => Player.currentRoom != hall, 240);
        Seconds(1);
        Assert.Same(door.ConnectedRoom, Player.currentRoom);
    }

    static float Health => Player.playerStatsManager.health.Value;

    // the player in the Hall with its monsters dead, at its middle
    static Room ToClearedHall()
    {
        var hall = ToHall();
        foreach (var enemy in hall.enemyList.ToArray()) Hit(enemy, 1000, DamageMethod.Ranged);
        Seconds(1.5f);
        Player.transform.position = hall.transform.position;
        Frames(2);
        return hall;
    }

    static void WalkOnto(Component trap) => WalkTo(trap.transform.position, () => Vector2.Distance(Player.transform.position, trap.transform.position) < 0.2f, 600);

    // B6: the Hall's needle trap and fire trap hurt the player who steps on them
    [Fact]
    public void TwoTrapKindsHurtThePlayer()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToClearedHall();
        float health = Health;
        WalkOnto(hall.GetComponentInChildren<NeedleTrap>());
        Frames(2);
        Assert.Equal(health - 15, Health);
        WalkOnto(hall.GetComponentInChildren<FireTrap>());
        Frames(2);
        Assert.True(Health < health - 15, "health " + Health);
    }

    // E1: the needle trap slows the player for three seconds, then his speed comes back
    [Fact]
    public void TimedEffectChangesSpeedThenEnds()
    {
        PlayNewMission(CharacterType.Professor);
        var hall = ToClearedHall();
        var speed = Player.playerStatsManager.movementSpeed;
        float normal = speed.Value;
        WalkOnto(hall.GetComponentInChildren<NeedleTrap>());
        Frames(2);
        Assert.Equal(normal - 2, speed.Value);
        Seconds(3.5f);
        Assert.Equal(normal, speed.Value);
    }

    // C6: the altar's curse lowers the health limit, and the player still bears it in the next zone (the save room)
    [Fact]
    public void AltarCurseIsKeptInTheNextZone()
    {
        var player = PlayNewMission(CharacterType.Professor);
        float limit = player.playerStatsManager.healthLimit.Value;
        var altar = Object.FindObjectOfType<Altar>();
        WalkTo(altar.transform.position, () => Vector2.Distance(Player.transform.position, altar.transform.position) <= 0.2f, 300);
        Press("E");
        Frames(2);
        Assert.Equal(limit - 25, player.playerStatsManager.healthLimit.Value);

        Assert.Equal("", Run("zone_completed"));
        CloseLoadingScreen();
        Assert.Equal("Zones/SaveRoom/SaveRoom", ZoneManager.Instance.ZoneConfig.path);
        Assert.True(Player.GetEffectManager().IsGlobalEffect(GlobalEffectName.CthulhuCurse));
        Assert.Equal(limit - 25, Player.playerStatsManager.healthLimit.Value);
    }

    static void ClearRoom(string name)
    {
        var room = ZoneManager.Instance.roomCatalog.First(r => r.RoomName == name);
        ZoneManager.Instance.JumpToRoom(room);
        Seconds(3); // the co-op game hands the room's monsters to their owner
        foreach (var enemy in room.enemyList.ToArray()) Hit(enemy, 1000, DamageMethod.Ranged);
        Seconds(1.5f);
        Assert.True(room.IsComplete);
    }

    // K1: in a co-op game, clearing the Hall wins nothing; clearing the co-op zone's last room shows the multiplayer
    // win screen
    [Fact]
    public void LastCoopRoomClearedShowsTheMultiplayerWin()
    {
        ToLobby();
        Assert.Null(Run("click Play"));
        CreateCoopGame();
        Assert.Equal("CoopZone", MissionController.currentMission.zoneList.CurrentZone.name);
        ClearRoom("Hall");
        Assert.NotEqual(UIScreenName.MultiplayerWin, GameplayUIManager.Inst.currentScreenName);
        ClearRoom("CoopExit");
        Assert.Equal(UIScreenName.MultiplayerWin, GameplayUIManager.Inst.currentScreenName);
    }
}
