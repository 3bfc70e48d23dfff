using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// The achievement for driving every character crazy.
    /// </summary>
    [System.Serializable]
    public class AchievementDriveCrazyEveryCharacter : Achievement
    {
        /// <summary>
        /// One flag per character, set by MarkCharacterAsCrazy. UnlockIfAllGotCrazy requires all
        /// six to be true.
        /// </summary>
        [SerializeField] private bool detective;
        [SerializeField] private bool professor;
        [SerializeField] private bool witch;
        [SerializeField] private bool veteran;
        [SerializeField] private bool medium;
        [SerializeField] private bool alienist;
        public override string Id => "DRIVE_EVERY_CHARACTER_CRAZY_AT_LEAST_ONCE";

        /// <summary>
        /// Store the fact that the player has driven a certain character insane.
        /// Also call it for the Mummy to pass the check.
        /// </summary>
        /// <param name="characterType">The character that has got crazy.</param>
        public void MarkCharacterAsCrazy(CharacterType characterType)
        {
            // don't count Mummy Prologue
            if (characterType == CharacterType.MummyPrologue) return;
            // Types other than the six below and MummyPrologue are logged, and they still trigger
            // a save.
            switch (characterType)
            {
                case CharacterType.Detective:
                    detective = true;
                    break;
                case CharacterType.Professor:
                    professor = true;
                    break;
                case CharacterType.Witch:
                    witch = true;
                    break;
                case CharacterType.Veteran:
                    veteran = true;
                    break;
                case CharacterType.Medium:
                    medium = true;
                    break;
                case CharacterType.Alienist:
                    alienist = true;
                    break;
                default:
                    Debug.LogError("Unknown character type");
                    break;
            }
            
            // Saves on every call, even when the flag was already set.
            SaveSystem.SaveAchievements(AchievementsController.achievements);
        }

        /// <summary>
        /// Unlocks the achievement if every character was crazed.
        /// </summary>
        public void UnlockIfAllGotCrazy()
        {
            if (!detective || !professor || !witch || !veteran || !medium || !alienist) return;
            Unlock();
        }
        
        public override void Unlock()
        {
            // Every flag is set before base.Unlock, whose save then stores them. This keeps the
            // data in agreement with UnlockIfAllGotCrazy however the unlock happened.
            detective = true;
            professor = true;
            witch = true;
            veteran = true;
            medium = true;
            alienist = true;
            base.Unlock();
        }
    }
}
