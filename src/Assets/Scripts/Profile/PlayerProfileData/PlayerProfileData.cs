/*
 * Serializable root of a player's saved profile, covering money, storage, characters, quests,
 * perks, visited zones and flags. GetDefault builds a fresh profile from each part's own default
 * factory. GetZonesWithActiveQuests reads quest progress against the quest database to find zones
 * that active quest events link to.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class PlayerProfileData
{
    public int money;
    
    public int intelligence;

    public PlayerProfileSettingsData profileSettings;

    public InventorySystem.StorageData storage;
    public InventorySystem.StorageData questStorage;

    public PlayerProfileMission mission;
    
    public string gameName;
    
    public SpaceMapData spaceMap;

    public BlueprintsData blueprints;

    public List<CharacterSaveData> characters = new List<CharacterSaveData>();
    
    public QuestSaveData[] quests;
    
    public QuestEventData trackedQuest;

    public List<string> comicsesViewed;
    
    public List<ItemData> itemsOncePickedUp = new List<ItemData>();

    public List<GamePlayEvents.GamePlayEvent> notRerunnableButOnceRunEvents = new List<GamePlayEvents.GamePlayEvent>();
    
    public PerksSaveData perksSaveData;
    
    public List<ZoneVisitedData> zonesVisited = new List<ZoneVisitedData>();
    
    public SpecificVariablesTools.SpecificVariables specificVariables;
    
    /// <summary>
    /// gameName, mission and language are not set here, so they keep their type defaults, and
    /// zonesVisited keeps its field initializer. The default character list comes from
    /// CharacterSaveData with its single MummyPrologue entry.
    /// </summary>
    public static PlayerProfileData GetDefault()
    {
        return new PlayerProfileData
        {
            money = 0,
            intelligence = 0,
            profileSettings = PlayerProfileSettingsData.GetDefaultUserProfileData(),
            characters = CharacterSaveData.GetDefault(),
            storage = InventorySystem.StorageData.GetDefault(),
            questStorage = new InventorySystem.StorageData(),
            spaceMap = SpaceMapData.GetDefault(),
            blueprints = new BlueprintsData(),
            quests = new QuestSaveData[0],
            trackedQuest = null,
            comicsesViewed = new List<string>(),
            itemsOncePickedUp = new List<ItemData>(),
            notRerunnableButOnceRunEvents = new List<GamePlayEvents.GamePlayEvent>(),
            perksSaveData = new PerksSaveData(),
            specificVariables = new SpecificVariablesTools.SpecificVariables()
        };
    }

    /// <summary>
    /// For each quest line, each active event name is resolved through QuestDatabase.Inst, and the
    /// event's custom zone resource path is collected when it is present and not blank. Duplicates
    /// are kept and order follows quests then events. This expects quests to be non-null, which
    /// GetDefault ensures with an empty array.
    /// </summary>
    public List<string> GetZonesWithActiveQuests()
    {
        List<string> result = new List<string>();
        foreach (var quest in quests)
        {
            foreach (var questEvent in quest.activeEvents)
            {
                QuestEventData questEventData = QuestDatabase.Inst.GetQuestDataByName(quest.line, questEvent);
                if (questEventData != null && questEventData.customZoneLink != null &&
                    !string.IsNullOrWhiteSpace(questEventData.customZoneLink.resourcePath))
                {
                    result.Add(questEventData.customZoneLink.resourcePath);
                }
            }
        }

        return result;
    }
    
    public Localization.GameLanguage language;
}
