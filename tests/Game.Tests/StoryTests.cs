using System.Linq;
using UnityEngine;
using Xunit;

// The story as a player plays it: the prologue Mummy walks the first zone out to the save room; in co-op every
// investigator plays with his ability and dodges.
public class StoryTests : GameTest
{
    // a new story from the menu: the Mummy stands up in the prologue's first room, walks (WASD) through the doors
    // to the room with the exit portal (the main story starts there) and into it; the mission goes on to the save room
    [Fact]
    public void MummyWalksThePrologueToTheSaveRoom()
    {
        PlayNewStoryFromMenu();
        Assert.Equal("Zones/Prologue/Prologue", ZoneManager.Instance.ZoneConfig.path);
        Assert.IsType<MummyPC>(Player);
        Assert.All(ZoneManager.Instance.roomCatalog, r => Assert.Empty(r.enemyList));
        // At most five rooms are crossed. The loop stops as soon as the current room holds the
        // exit portal, so a longer path fails the Exit check below.
        for (int i = 0; i < 5 && Player.currentRoom.GetComponentInChildren<PortalExit>() == null; i++)
        {
            var from = Player.currentRoom;
            // The door must lead on, not back to the first room and not into the room itself, so
            // the walk never turns back toward the start.
            var door = from.GetComponentsInChildren<Door>().First(d => d.ConnectedRoom != null && d.ConnectedRoom.RoomType != RoomType.First && d.ConnectedRoom != from);
            // The walk stops once the player's room changes, or after 600 frames.
            WalkTo(door.exitTrigger.bounds.center, () => Player.currentRoom != from, 600);
            Seconds(1);
        }
        Assert.Equal("Exit", Player.currentRoom.RoomName);
        var portal = Player.currentRoom.GetComponentInChildren<PortalExit>().GetComponent<BoxCollider>().bounds.center;
        // The player's renderer going off marks his entering the portal.
        WalkTo(portal, () => !Player.Renderer.enabled, 600);
        Seconds(1.5f);
        CloseLoadingScreen();
        Assert.Equal("Zones/SaveRoom/SaveRoom", ZoneManager.Instance.ZoneConfig.path);
        Assert.Equal("Ship", Player.currentRoom.RoomName);
        Assert.True(PlayerProfileController.IsEventActive("MainStory", "FindTheArchive")); // the world map leads on
    }

    // each investigator picked on the multiplayer screen starts the created game's zone as his own class; walked to the
    // room's middle, the dodge key (left Shift) rolls him a few units, and his ability key (Space) spends his energy on it
    [Fact]
    public void EachCoopInvestigatorUsesHisAbilityAndDodges()
    {
        var names = new SelectableCharacterList().Select(c => c.type.ToString()).ToArray();
        for (int i = 0; i < names.Length; i++)
        {
            // Every investigator but the first starts from a restarted game, so the previous pick
            // does not carry over.
            if (i > 0) Restart();
            ToLobby();
            Run("click Character");
            // Run returns null when the click found its target; the item is named by its index and
            // class.
            Assert.Null(Run($"click Item {i}: {names[i]}"));
            Run("click Play");
            CreateCoopGame();
            var player = Player;
            Assert.Equal(names[i], player.charType.ToString());

            Vector3 middle = player.currentRoom.Center.OnFloor(); // a start by a wall would stop the roll toward it
            WalkTo(middle, () => Vector2.Distance(player.transform.position, middle) < 0.5f, 300);
            Frames(2); // standing again
            var start = player.transform.position;
            Press(KeyCode.LeftShift);
            Seconds(0.5f);
            // Over 2 units in half a second counts as the roll; the message names the investigator
            // that failed.
            Assert.True(Vector3.Distance(start, player.transform.position) > 2, names[i] + " rolled to " + player.transform.position);

            float energy = player.playerStatsManager.energy.Value;
            Press(KeyCode.Space);
            Seconds(0.5f);
            // The drop must exceed 10, so a small change within half a second does not pass as the
            // ability.
            Assert.True(player.playerStatsManager.energy.Value < energy - 10, names[i] + " spent no energy");
        }
    }

    // the roll shields the investigator from harm while it lasts; the next one waits for the dodge cooldown
    [Fact]
    public void RollShieldsAndWaitsForItsCooldown()
    {
        var player = PlayNewMission(CharacterType.Professor);
        float health = player.playerStatsManager.health.Value;
        Press(KeyCode.LeftShift);
        // The roll state is checked at once, before the hit lands.
        Assert.IsType<SpellFlipPlayer>(player.currentState);
        Hit(player, 10);
        Frames(2);
        Assert.Equal(health, player.playerStatsManager.health.Value);
        Seconds(0.4f);
        // 0.4 s after the roll the dodge is still cooling down, so this press starts no roll.
        Press(KeyCode.LeftShift);
        Assert.IsNotType<SpellFlipPlayer>(player.currentState);
        Seconds(1);
        // A second later the cooldown is over and the roll starts again.
        Press(KeyCode.LeftShift);
        Assert.IsType<SpellFlipPlayer>(player.currentState);
    }

    // the Detective's grenades are the items of his special slot: a throw spends one; with none left, none is thrown
    [Fact]
    public void DetectiveThrowsHisGrenadesUntilNoneIsLeft()
    {
        var detective = PlayNewMission(CharacterType.Detective);
        var grenades = detective.inventory.Equip.SpecialSlot;
        Assert.Equal(("Grenade", 5), (grenades.Item.data.name, grenades.Item.amount));
        Press(KeyCode.Space);
        Seconds(1);
        Assert.Equal(4, grenades.Item.amount);

        grenades.RemoveItemInSlot();
        float energy = detective.playerStatsManager.energy.Value;
        Press(KeyCode.Space);
        Seconds(1);
        // With the slot emptied, energy at least as high as before shows that nothing was thrown.
        Assert.True(detective.playerStatsManager.energy.Value >= energy);
    }
}
