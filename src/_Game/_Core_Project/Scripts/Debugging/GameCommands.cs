/*
 * Registers general debug console commands: scene reload, exit, frame rate display and cap,
 * achievement reset, and quest commands that choose quests by index. The static isInit flag limits
 * registration to the first Start in a session. Update adds the F6 key for reloading the scene
 * while the debug config flag is on. Each command returns the text shown in the console.
 */
using Console;
using StorePlatfroms;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Console
{
    public class GameCommands : MonoBehaviour
    {
        private static bool isInit = false;

        void Start()
        {
            if(isInit)
            {
                return;
            }
            isInit = true;
            GConsole.AddCommand("reload_current_scene", "Reload game ", Reload_Game);
            GConsole.AddCommand("exit_game", "Exit game", ExitGame);
            GConsole.AddCommand("show_frame_rate", "Show FPS", ShowFrameRate);
            GConsole.AddCommand("set_frame_rate", "Set target frame rate", SetFrameRate);
            GConsole.AddCommand("reset_achivement", "Reset achivement progress", ResetAchievementProgress);

            GConsole.AddCommand("quest_add", "Adds active quest by indecies. First number is group index, second is quest index. Example: \"quest_add 3 2\"", AddActiveQuest);
            GConsole.AddCommand("quest_complete", "Completes active quest by indecies. First number is group index, second is quest index. Example: \"quest_complete 3 2\"", CompleteQuest);
            GConsole.AddCommand("quest_add_group", "Adds all quests from group given by index as active. Example: \"quest_add_group 3\"", AddAllQuestsOfGroup);
        }



        /// <summary>
        /// Example: "3 2" takes the fourth quest line name and the third event in that line, then
        /// adds that event as active. A word count other than two, or a word that is not an
        /// integer, returns an error text before any lookup.
        /// </summary>
        private string AddActiveQuest(string arg)
        {
            var words = arg.Split(' ');
            if(words.Length != 2)
            {
                return "Not enough indecies";
            }

            var success1 = int.TryParse(words[0], out var groupIndex);
            var success2 = int.TryParse(words[1], out var questIndex);

            if(!success1 || !success2)
            {
                return "Wrong indecies";
            }

            var prefQuestName = QuestDatabase.Inst.GetAllQuestLinesNames()[groupIndex];

            var questName = QuestDatabase.Inst.GetLineSettingsByName(prefQuestName).events[questIndex].name;
            PlayerProfileController.AddActiveEvent(prefQuestName, questName, true);

            return $"Sucessfully add quest {questName}";
        }

        /// <summary>
        /// Parses its input the same way as AddActiveQuest, but marks the event as completed.
        /// </summary>
        private string CompleteQuest(string arg)
        {
            var words = arg.Split(' ');
            if(words.Length != 2)
            {
                return "Not enough indecies";
            }

            var success1 = int.TryParse(words[0], out var groupIndex);
            var success2 = int.TryParse(words[1], out var questIndex);

            if(!success1 || !success2)
            {
                return "Wrong indecies";
            }

            var prefQuestName = QuestDatabase.Inst.GetAllQuestLinesNames()[groupIndex];

            var questName = QuestDatabase.Inst.GetLineSettingsByName(prefQuestName).events[questIndex].name;
            PlayerProfileController.AddCompletedEvent(prefQuestName, questName, true);

            return $"Sucessfully completed quest {questName}";
        }

        /// <summary>
        /// Marks every event of the chosen quest line as active, in the line's order.
        /// </summary>
        private string AddAllQuestsOfGroup(string arg)
        {
            var success = int.TryParse(arg, out var groupIndex);

            if(!success)
            {
                return "Unable to read index as number";
            }

            var prefQuestName = QuestDatabase.Inst.GetAllQuestLinesNames()[groupIndex];

            var settings = QuestDatabase.Inst.GetLineSettingsByName(prefQuestName);
            foreach(var questEvent in settings.events)
            {
                PlayerProfileController.AddActiveEvent(prefQuestName, questEvent.name, true);
            }

            return $"Sucessfully added all quests of group {prefQuestName}";
        }

        /// <summary>
        /// Reloads the active scene by its build index.
        /// </summary>
        private string Reload_Game(string param)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
            return "Reload scene successful";
        }

        private string ExitGame(string param)
        {
            Game.Exit();
            return "exit successful";
        }

        /// <summary>
        /// F6 reload is checked only while the debug config flag is set.
        /// </summary>
        private void Update()
        {
            if (!Config.debug.debug)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                Reload_Game(null);
            }
        }

        private string ShowFrameRate(string param)
        {
            UIFrameRate.Inst.SetActiveFrameView();
            return "";
        }

        /// <summary>
        /// Example: "60" sets targetFrameRate to 60; "-1" or "60fps" fails IsNumber and returns the
        /// hint text.
        /// </summary>
        private string SetFrameRate(string param)
        {
            string result = "Press number in command.";
            if(!IsNumber(param))
            {
                return result;
            }
            
            int number = int.Parse(param);
            Application.targetFrameRate = number;
            return ""; 
        }

        /// <summary>
        /// True only for a non-empty string made entirely of digit characters, so signs, spaces and
        /// decimal points are rejected.
        /// </summary>
        public bool IsNumber(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (!char.IsDigit(c)) return false;
            return true;
        }

        private string ResetAchievementProgress(string param)
        {
            StorePlatformManager.ResetAchivement();
            return "";
        }
    }

}
