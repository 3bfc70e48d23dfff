/*
 * Tracks which enchanted clothing items each of six characters has crafted and unlocks when any
 * one character's full set is done. The constructor scans blueprint lists loaded from Resources to
 * build, per character, a flat array of id and flag pairs; MarkClothesItemAsCrafted sets flags as
 * items are made and saves, and UnlockIfAllCrafted checks the arrays and calls the base Unlock.
 * The arrays are serialized fields, so the flags travel with the saved achievement data.
 */
using System.Collections.Generic;
using Achievements;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// The achievement for crafting all enchanted clothing of 1 character.
    /// </summary>
    [System.Serializable]
    public class AchievementCraftAllEnchantedClothing : Achievement
    {
        /// <summary>
        /// Each character array holds pairs: an even slot is a clothes id and the next odd slot is
        /// "1" once crafted or an empty string before; e.g. two items A and B give [A, "", B, ""],
        /// and crafting B makes it [A, "", B, "1"].
        /// </summary>
        [SerializeField] private string[] detectiveClothes;
        [SerializeField] private string[] professorClothes;
        [SerializeField] private string[] witchClothes;
        [SerializeField] private string[] veteranClothes;
        [SerializeField] private string[] mediumClothes;
        [SerializeField] private string[] alienistClothes;
        public override string Id => "CRAFT_A_FULL_SET_OF_ENCHANTED_CLOTHING_ITEMS_FOR_AT_LEAST_ONE_CHARACTER";

        private readonly string[] blueprintListPaths = {
            "ZoneItems/LUS2/Act1/Prolog/Blueprints_Prolog",
            "ZoneItems/LUS2/Act1/Blueprints_Act1",
            "ZoneItems/LUS2/Act2/Blueprints_Act2",
            "ZoneItems/LUS2/Act3/Blueprints_Act3"
        };
        /// <summary>
        /// The six characters checked everywhere in this class; each must also have a case in the
        /// three switches, or its array is never set or read.
        /// </summary>
        readonly CharacterType[] characterTypes = {
            CharacterType.Detective,
            CharacterType.Professor,
            CharacterType.Witch,
            CharacterType.Veteran,
            CharacterType.Medium,
            CharacterType.Alienist
        };

        /// <summary>
        /// The constructor makes the list of all the clothes by its id names,
        /// and stores one of the names and an idicator of whether it was crafted already or not.
        /// </summary>
        public AchievementCraftAllEnchantedClothing()
        {
            // Collects ids per character first so duplicates found in several blueprint lists can
            // be dropped before the arrays are built.
            Dictionary<CharacterType, List<string>> clothesByCharacter = new Dictionary<CharacterType, List<string>>();
            foreach (CharacterType charType in characterTypes)
            {
                clothesByCharacter.Add(charType, new List<string>());
            }
            
            foreach (string listPath in blueprintListPaths)
            {
                ZoneItemsList list = Resources.Load<ZoneItemsList>(listPath);
                // A missing list is logged and skipped, so the arrays then hold only the clothes
                // from the lists that did load.
                if (list == null)
                {
                    Debug.LogError("Cannot load blueprint list: " + listPath);
                    continue;
                }
                foreach (LootListItem item in list.items)
                {
                    ItemBlueprint bp = item.item as ItemBlueprint;
                    if (bp == null)
                    {
                        Debug.LogError("Item is not a blueprint");
                        continue;
                    }
                    foreach (ItemValuePair resItem in bp.resultItems)
                    {
                        ClothesData clothes = resItem.item as ClothesData;
                        if (clothes == null)
                        {
                            continue;
                        }
                        string clothesId = clothes.Id;
                        // Only ids containing "Enchanted" or "enchanted" count; other casings such
                        // as "ENCHANTED" are not matched. The same test guards
                        // MarkClothesItemAsCrafted, so the two must stay in step.
                        if (!clothesId.Contains("Enchanted") && !clothesId.Contains("enchanted"))
                        {
                            continue;
                        }
                        foreach (CharacterType charType in characterTypes)
                        {
                            // An item wearable by several characters is added to each of their
                            // lists, once per character.
                            if (clothes.charactersMask.HasFlag(charType) && !clothesByCharacter[charType].Contains(clothesId))
                            {
                                clothesByCharacter[charType].Add(clothesId);
                            }
                        }
                    }
                }
            }
            
            foreach (KeyValuePair<CharacterType, List<string>> item in clothesByCharacter)
            {
                // Doubles the length to make room for the flag after each id; a character with no
                // enchanted clothes gets an empty array.
                string[] array = new string[item.Value.Count * 2];
                for (int i = 0; i < item.Value.Count; i++)
                {
                    array[i * 2] = item.Value[i];
                    array[i * 2 + 1] = "";
                }
                switch (item.Key)
                {
                    case CharacterType.Detective:
                        detectiveClothes = array;
                        break;
                    case CharacterType.Professor:
                        professorClothes = array;
                        break;
                    case CharacterType.Witch:
                        witchClothes = array;
                        break;
                    case CharacterType.Veteran:
                        veteranClothes = array;
                        break;
                    case CharacterType.Medium:
                        mediumClothes = array;
                        break;
                    case CharacterType.Alienist:
                        alienistClothes = array;
                        break;
                }
            }
        }

        /// <summary>
        /// Store the fact that a clothes item was crafted.
        /// </summary>
        public void MarkClothesItemAsCrafted(ClothesData item)
        {
            string id = item.Id;
            if (!id.Contains("Enchanted") && !id.Contains("enchanted"))
            {
                return;
            }
            
            // Every character flagged in the item's mask is updated, so one crafted item can count
            // toward several sets; the data is saved once per character whose array held the id.
            string[] arr = new string[0];
            foreach (CharacterType charType in characterTypes)
            {
                if (!item.charactersMask.HasFlag(charType))
                {
                    continue;
                }
                switch (charType)
                {
                    case CharacterType.Detective:
                        arr = detectiveClothes;
                        break;
                    case CharacterType.Professor:
                        arr = professorClothes;
                        break;
                    case CharacterType.Witch:
                        arr = witchClothes;
                        break;
                    case CharacterType.Veteran:
                        arr = veteranClothes;
                        break;
                    case CharacterType.Medium:
                        arr = mediumClothes;
                        break;
                    case CharacterType.Alienist:
                        arr = alienistClothes;
                        break;
                }
                
                // A null array, as when the field was never filled, is skipped for that character.
                if (arr == null) continue;
            
                // Stopping at Length - 1 keeps i + 1 inside the array; since ids are unique per
                // array, at most one pair matches.
                for (int i = 0; i < arr.Length - 1; i += 2)
                {
                    if (arr[i] != id) continue;
                    arr[i + 1] = "1";
                    SaveSystem.SaveAchievements(AchievementsController.achievements);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlocks the achievement if all clothes were crafted.
        /// </summary>
        public void UnlockIfAllCrafted()
        {
            string[] arr = new string[0];
            foreach (CharacterType charType in characterTypes)
            {
                switch (charType)
                {
                    case CharacterType.Detective:
                        arr = detectiveClothes;
                        break;
                    case CharacterType.Professor:
                        arr = professorClothes;
                        break;
                    case CharacterType.Witch:
                        arr = witchClothes;
                        break;
                    case CharacterType.Veteran:
                        arr = veteranClothes;
                        break;
                    case CharacterType.Medium:
                        arr = mediumClothes;
                        break;
                    case CharacterType.Alienist:
                        arr = alienistClothes;
                        break;
                }
                
                // Empty arrays are skipped, otherwise a character with no enchanted clothes would
                // pass the check with nothing crafted and unlock the achievement.
                if (arr == null || arr.Length == 0) continue;

                bool allFound = true;
                // Walks only the odd flag slots; a single unset flag ends this character's check
                // and moves on to the next one.
                for (int i = 1; i < arr.Length; i += 2)
                {
                    if (arr[i] == "1") continue;
                    allFound = false;
                    break;
                }
            
                if (!allFound) continue;
            
                // The first character whose set is complete unlocks it and the search stops, so
                // one full set is enough.
                Unlock();
                return;
            }
        }
    }
}
