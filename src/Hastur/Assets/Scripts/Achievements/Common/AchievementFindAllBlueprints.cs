using System.Collections.Generic;

namespace Achievements
{
    /// <summary>
    /// The achievement for finding all blueprints.
    /// </summary>
    [System.Serializable]
    public class AchievementFindAllBlueprints : Achievement
    {
        /// <summary>
        /// Id and flag pairs built from the blueprint lists: even slots hold ids, odd slots hold ""
        /// or "1".
        /// </summary>
        [UnityEngine.SerializeField] private string[] blueprints;
        public override string Id => "FIND_EVERY_BLUEPRINT";

        private readonly string[] blueprintListPaths = new string[]
        {
            "ZoneItems/LUS2/Act1/Prolog/Blueprints_Prolog",
            "ZoneItems/LUS2/Act1/Blueprints_Act1",
            "ZoneItems/LUS2/Act2/Blueprints_Act2",
            "ZoneItems/LUS2/Act3/Blueprints_Act3"
        };
        
        /// <summary>
        /// The constructor makes the list of all the blueprints by their ids,
        /// and stores one of the names and an idicator of whether it was found already or not.
        /// </summary>
        public AchievementFindAllBlueprints()
        {
            List<string> blueprintList = new List<string>();
            

            // A list that fails to load is logged and skipped, so its blueprints are not required.
            foreach (string listPath in blueprintListPaths)
            {
                ZoneItemsList list = UnityEngine.Resources.Load<ZoneItemsList>(listPath);
                if (list == null)
                {
                    UnityEngine.Debug.LogError("Cannot load blueprint list: " + listPath);
                    continue;
                }
                foreach (LootListItem item in list.items)
                {
                    // Every list entry counts, whatever its item type. An id that appears in
                    // several lists is kept once.
                    string id = item.item.Id;
                    if (!blueprintList.Contains(id))
                        blueprintList.Add(id);
                }
            }

            // Example: 30 distinct ids give 60 slots.
            blueprints = new string[blueprintList.Count * 2];
            for (int i = 0; i < blueprintList.Count; i++)
            {
                blueprints[i * 2] = blueprintList[i];
                blueprints[i * 2 + 1] = "";
            }
        }

        /// <summary>
        /// Store the fact that a blueprint was found
        /// </summary>
        public void MarkBlueprintAsFound(string id)
        {
            // Unknown ids are ignored and nothing is saved.
            for (int i = 0; i < blueprints.Length - 1; i += 2)
            {
                if (blueprints[i] != id)
                    continue;
                blueprints[i + 1] = "1";
                SaveSystem.SaveAchievements(AchievementsController.achievements);
                return;
            }
        }

        /// <summary>
        /// Unlocks the achievement if all blueprints were found.
        /// </summary>
        public void UnlockIfAllFound()
        {
            // An empty array passes this loop, so the achievement unlocks when no blueprint was
            // loaded.
            for (int i = 1; i < blueprints.Length; i += 2)
            {
                if (blueprints[i] != "1")
                    return;
            }
        
            Unlock();
        }
    }
}
