/*
 * Registers debug console commands that finish the current zone, read and write gameplay
 * achievement values, and save zone progress. The static flag limits registration to once per
 * session. The zone commands return a notice when no GamePlayStateManager exists.
 */
using Console;
using UnityEngine;

namespace Console
{
    public class MissionCommands: MonoBehaviour
    {
        private static bool isInit = false;

        void Start()
        {
            if (isInit)
            {
                return;
            }
            isInit = true;
            GConsole.AddCommand("zone_completed", "Zone completed ", ZoneCompleted);
            GConsole.AddCommand("mission_completed", "Mission completed ", MissionCompleted);
            GConsole.AddCommand("gachivement_set", "Set data to gameplay achivement", SetGameplayAchievement);
            GConsole.AddCommand("gachivement_get", "Get data to gameplay achivement", GetGameplayAchievement);
            GConsole.AddCommand("save_zone_progress", "Save current zone progress", SaveProgressZone);
        }

        /// <summary>
        /// Finishes the zone with SafeZone as the next zone type and null as the second argument;
        /// returns an empty string on success.
        /// </summary>
        private string ZoneCompleted(string param)
        {
            string result = "This command work in GamePlay scene.";
            if (GamePlayStateManager.Inst != null)
            {
                GamePlayStateManager.Inst.ZoneCompleted(NextZoneType.SafeZone, null);
                return "";
            }
            return result;
        }

        /// <summary>
        /// Makes the same ZoneCompleted call as zone_completed, with the same arguments.
        /// </summary>
        private string MissionCompleted(string param)
        {
            string result = "This command work in GamePlay scene.";
            if (GamePlayStateManager.Inst != null)
            {
                GamePlayStateManager.Inst.ZoneCompleted(NextZoneType.SafeZone, null);
                return "";
            }
            return result;
        }

        /// <summary>
        /// Expects "key,value" with exactly one comma, so a value containing a comma is rejected.
        /// It also fails when achievement data is not loaded.
        /// </summary>
        private string SetGameplayAchievement(string param)
        {
            string result = "failed";
            string[] strings = param.Split(',');
            
            if (strings.Length == 2 && GameAchievemntsController.data != null)
            {
                GameAchievemntsController.data.SetStringValue(strings[0], strings[1]);
                return "successful";
            }

            return result;
        }

        /// <summary>
        /// The whole parameter is used as the key, and the result is prefixed with "result :".
        /// </summary>
        private string GetGameplayAchievement(string param)
        {
            string result = "failed";
            if (GameAchievemntsController.data != null)
            {
                return "result :" + GameAchievemntsController.data.GetStringValue(param);
            }

            return result;
        }

        private string SaveProgressZone(string param)
        {
            string result = "This command work in GamePlay scene.";
            if (GamePlayStateManager.Inst != null)
            {
                GamePlayStateManager.Inst.SaveCurrentZoneProgress();

                return "";
            }
            return result;
        }
    }
}
