using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameplayTests : GameTest
{
    static void L(string s) => System.Console.WriteLine("=== " + s);
    [Fact]
    public void Explore()
    {
        var w = new StreamWriter("/tmp/explore.log") { AutoFlush = true };
        System.Console.SetOut(w);
        SceneManager.LoadScene("MainMenu");
        Seconds(1);
        var profile = PlayerProfileData.GetDefault();
        profile.mission = new PlayerProfileMission(new ZoneList(UIMainMenuManager.Inst.startZone));
        L("StartNewMission");
        MissionController.StartNewMission(profile);
        Seconds(3);
        Run("key Return");
        Seconds(3);
        var pl = PlayerManager.instancePlayer;
        var rooms = ZoneManager.Instance.roomCatalog;
        var hall = rooms[1];
        L("hall enemies " + hall.enemyList.Count + " " + string.Join(",", hall.enemyList.Select(e => e.name + " " + e.currentState + " " + e.transform.position)));
        var door = rooms[0].GetComponentsInChildren<Door>(true)[0];
        L("door " + door.name + " state " + door.state + " at " + door.transform.position + " player " + pl.transform.position);
        ZoneManager.Instance.JumpToRoom(hall);
        Seconds(2);
        L("in " + pl.currentRoom.Name + " complete " + hall.IsComplete + " doors " + string.Join(",", hall.GetComponentsInChildren<Door>(true).Select(d => d.name + ":" + d.state)));
        var e0 = hall.enemyList[0];
        for (int i = 0; i < 10; i++) { Seconds(0.5f); L("enemy " + e0.currentState + " " + e0.transform.position + " player " + pl.transform.position + " hp " + pl.playerStatsManager.health.Value + " t " + Time.time + " ts " + Time.timeScale + " seen " + e0.IsPlayerSeen()); }
        e0.TestDamage();
        Seconds(2);
        L("enemy dead " + e0.isDead + " complete " + hall.IsComplete + " doors " + string.Join(",", hall.GetComponentsInChildren<Door>(true).Select(d => d.name + ":" + d.state)));
        Seconds(8);
        L("doors " + string.Join(",", hall.GetComponentsInChildren<Door>(true).Select(d => d.name + ":" + d.state)));
        L(Run("show_enemies_list"));
    }
}
