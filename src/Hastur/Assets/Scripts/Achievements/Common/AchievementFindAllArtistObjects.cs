namespace Achievements
{
    /// <summary>
    /// The achievement for finding 4 objects specific to the Artist.
    /// </summary>
    [System.Serializable]
    public class AchievementFindAllArtistObjects : Achievement
    {
        /// <summary>
        /// Id and flag pairs: even slots hold the ids from objIds, odd slots hold "" or "1". Four
        /// objects give eight slots.
        /// </summary>
        [UnityEngine.SerializeField] private string[] foundArtistObjs;
        public override string Id => "FIND_EVERY_OBJECT_THAT_BELONGED_TO_THE_ARTIST";

        /// <summary>
        /// Ids must match what callers pass to MarkObjectAsFound exactly, quotes and apostrophes
        /// included.
        /// </summary>
        protected string[] objIds =
            {
                "Locket Engraved 'AB'",
                "A Gold Frame Signed 'AB'",
                "Ardois-Bonnot's Own Pigment",
                "Ardois-Bonnot's Own Brush"
    };
        
        /// <summary>
        /// The constructor makes the array with artist object ids
        /// the player has to find and stores one of them and an idicator
        /// of whether it was found already or not. 
        /// </summary>
        public AchievementFindAllArtistObjects()
        {
            foundArtistObjs = new string[objIds.Length * 2];
            for (int i = 0; i < objIds.Length; i++)
            {
                foundArtistObjs[i * 2] = objIds[i];
                foundArtistObjs[i * 2 + 1] = "";
            }
        }

        /// <summary>
        /// Store the fact that an artist object was found
        /// </summary>
        public void MarkObjectAsFound(string id)
        {
            // Unknown ids are ignored and nothing is saved.
            for (int i = 0; i < foundArtistObjs.Length - 1; i += 2)
            {
                if (foundArtistObjs[i] != id)
                    continue;
                foundArtistObjs[i + 1] = "1";
                SaveSystem.SaveAchievements(AchievementsController.achievements);
                return;
            }
        }

        /// <summary>
        /// Unlocks the achievement if all artist objects were found.
        /// </summary>
        public void UnlockIfAllFound()
        {
            // Checks odd slots only, and every one must be "1".
            for (int i = 1; i < foundArtistObjs.Length; i += 2)
            {
                if (foundArtistObjs[i] != "1")
                    return;
            }
        
            Unlock();
        }
    }
}
