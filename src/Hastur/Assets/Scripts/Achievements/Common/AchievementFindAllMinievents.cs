namespace Achievements
{
    /// <summary>
    /// The achievement for finding all minievents.
    /// </summary>
    [System.Serializable]
    public class AchievementFindAllMinievents : Achievement
    {
        /// <summary>
        /// Id and flag pairs keyed by minievent asset names: even slots hold names, odd slots hold
        /// "" or "1".
        /// </summary>
        [UnityEngine.SerializeField] private string[] minievents;
        public override string Id => "FIND_EVERY_MINIEVENT";
        
        private const string MiniEventListPath = "Achievements/AchievementMinieventList";

        /// <summary>
        /// The constructor makes the array with minievent ids by loading the list of minievents
        /// and stores one of them and an idicator of whether it was found already or not. 
        /// </summary>
        public AchievementFindAllMinievents()
        {
            AchievementMinieventList list = UnityEngine.Resources.Load<AchievementMinieventList>(MiniEventListPath);
            // On a failed load the array is left unassigned and only an error is logged.
            if (list == null)
            {
                UnityEngine.Debug.LogError("Unable to load minievent list");
                return;
            }

            minievents = new string[list.minievents.Length * 2];
            for (int i = 0; i < list.minievents.Length; i++)
            {
                // Uses the asset name, so MarkMinieventAsFound must receive that same name.
                minievents[i * 2] = list.minievents[i].name;
                minievents[i * 2 + 1] = "";
            }
        }

        /// <summary>
        /// Store the fact that a minievent was found
        /// </summary>
        public void MarkMinieventAsFound(string id)
        {
            for (int i = 0; i < minievents.Length - 1; i += 2)
            {
                if (minievents[i] != id)
                    continue;
                minievents[i + 1] = "1";
                SaveSystem.SaveAchievements(AchievementsController.achievements);
                return;
            }
        }

        /// <summary>
        /// Unlocks the achievement if all minievents were found.
        /// </summary>
        public void UnlockIfAllFound()
        {
            // Every odd slot must be "1". An empty array unlocks at once.
            for (int i = 1; i < minievents.Length; i += 2)
            {
                if (minievents[i] != "1")
                    return;
            }
        
            Unlock();
        }
    }
}
