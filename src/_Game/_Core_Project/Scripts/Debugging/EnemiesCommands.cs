/*
 * Registers console commands that list and regenerate the possible enemies of the current zone.
 * The static flag limits registration to once per session, even when Start runs on several
 * instances or in several scenes.
 */
using UnityEngine;

namespace Console
{
    public class EnemiesCommands : MonoBehaviour
    {
        private static bool isInit = false;

        void Start()
        {
            if(isInit)
            {
                return;
            }
            isInit = true;
            Console.GConsole.AddCommand("show_enemies_list", "Show current enemies list in this stage", ShowEnemiesList);
            Console.GConsole.AddCommand("reroll_enemies_list", "Reroll current enemies list in this stage", RerollEnemiesList);
        }

        /// <summary>
        /// Outside the gameplay scene this returns a notice; otherwise it returns one name per
        /// line, with "null" for empty entries.
        /// </summary>
        private string ShowEnemiesList(string param)
        {
            string result = "This command work in GamePlay scene.";

            if(ZoneGeneration.ZoneGenerationManager.Instance != null)
            {
                result = "enemies: \n";
                foreach (var enemy in ZoneGeneration.ZoneGenerationManager.Instance.possibleEnemies)
                {
                    if(enemy != null)
                    {
                        result += enemy.name + " \n";
                    }
                    else
                    {
                        result += "null \n";
                    }
                }
                return result;
            }

            return result;
        }

        /// <summary>
        /// Regenerates the list, then returns the new listing.
        /// </summary>
        private string RerollEnemiesList(string param)
        {
            ZoneGeneration.ZoneGenerationManager.Instance.GenerateZoneMonsterList();
            return ShowEnemiesList(param);
        }
    }

}
