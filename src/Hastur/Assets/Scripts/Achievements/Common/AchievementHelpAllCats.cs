namespace Achievements
{
    /// <summary>
    /// The achievement for helping every cat.
    /// </summary>
    [System.Serializable]
    public class AchievementHelpAllCats : Achievement
    {
        /// <summary>
        /// Id and flag pairs: even slots hold the ids in comicsObjIds, odd slots hold "" or "1".
        /// Six cats give twelve slots.
        /// </summary>
        [UnityEngine.SerializeField] private string[] helpedCats;
        public override string Id => "HELP_EVERY_CAT_YOU_FIND";
        
        /// <summary>
        /// Ids are matched exactly and case-sensitively, so the mixed capitalisation here must
        /// match what callers pass.
        /// </summary>
        protected string[] comicsObjIds =
            {
                "Event_object_Cat_in_a_grave",
                "Event_object_cat_in_sewer_pipe",
                "Event_object_cat_in_trap",
                "Event_object_Cat_on_a_stump",
                "Event_object_cats_captured",
                "Event_object_Drowning_cat",
            };
        

        /// <summary>
        /// The constructor makes the array with cat ids by comicsObjIds,
        /// and stores one of them and an idicator of whether it was helped already or not. 
        /// </summary>
        public AchievementHelpAllCats()
        {
            helpedCats = new string[comicsObjIds.Length * 2];
            for (int i = 0; i < comicsObjIds.Length; i++)
            {
                helpedCats[i * 2] = comicsObjIds[i];
                helpedCats[i * 2 + 1] = "";
            }
        }

        /// <summary>
        /// Store the fact that a cat was helped
        /// </summary>
        public void MarkCatAsHelped(string id)
        {
            // Unknown ids are ignored and nothing is saved.
            for (int i = 0; i < helpedCats.Length - 1; i += 2)
            {
                if (helpedCats[i] != id)
                    continue;
                helpedCats[i + 1] = "1";
                SaveSystem.SaveAchievements(AchievementsController.achievements);
                return;
            }
        }

        /// <summary>
        /// Unlocks the achievement if all cats were helped.
        /// </summary>
        public void UnlockIfAllHelped()
        {
            // Unlocks only when every cat's flag is "1".
            for (int i = 1; i < helpedCats.Length; i += 2)
            {
                if (helpedCats[i] != "1")
                    return;
            }
        
            Unlock();
        }
    }
}
