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
}
