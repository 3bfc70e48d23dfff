/*
 * Holds the loaded player profile in a static field and reads or writes its characters,
 * blueprints, quest progress, viewed comics, visited zones, money and language. Initialize or
 * SwitchMode loads Profile through SaveSystem. Most members dereference Profile without a check,
 * so it must be loaded or set first. Quest progress is kept per line as QuestSaveData, while
 * QuestDatabase.Inst supplies the event definitions. Quest, dialog and zone changes are announced
 * through public static Action fields.
 */
using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;

public static class PlayerProfileController
{
    public static PlayerProfileData Profile;
    public static Action<string> OnDialogCompleted;
    public static Action<string, string> OnQuestCompleted;
    public static Action<string, string> OnQuestStarted;
    public static Action<QuestEventData> OnQuestTracked;
    public static Action<string> OnZoneVisitedEvent;

    public static bool Initialized => Profile != null;

    /// <summary>
    /// Starts as SinglePlayer, so SwitchMode(SinglePlayer) does nothing at startup. InitSaveSystem
    /// has to be called directly for that case.
    /// </summary>
    public static ProfileMode profileMode = ProfileMode.SinglePlayer;

    /// <summary>
    /// Returns early when the mode is unchanged. Otherwise the save system is replaced before the
    /// profile is reloaded, so the load reads from the store for the new mode. The old Profile is
    /// dropped here without being saved.
    /// </summary>
    public static void SwitchMode(ProfileMode newMode)
    {
        if (profileMode == newMode)
        {
            return;
        }

        profileMode = newMode;

        if (profileMode == ProfileMode.SinglePlayer)
        {
            InitSaveSystem();
        }
        else
        {
            InitSaveSystemForMultiplayer();
        }

        Profile = SaveSystem.LoadUserCurrentProfile();
    }

    public static void InitSaveSystem()
    {
        DebugHelper.Yellow("PlayerProfileController: initializing save system for single player mode");
        SaveSystem.saveSystem = new GenericFileSaveSystem();
    }

    public static void InitSaveSystemForMultiplayer()
    {
        DebugHelper.Orange("PlayerProfileController: initializing save system for multiplayer mode");
        SaveSystem.saveSystem = new GenericFileSaveSystem(GenericFileSaveSystem.InitMode.Multiplayer);
    }

    public static void Initialize()
    {
        Debug.Log("Initializing player profile controller");
        Profile = SaveSystem.LoadUserCurrentProfile();
    }

    public static void SetUserProfile(PlayerProfileData playerProfileData)
    {
        Profile = playerProfileData;
    }

    /// <summary>
    /// Packs the three main stats into the current character's entry as x = Health, y = Energy, z =
    /// Mind. That lookup can create a default character entry.
    /// </summary>
    public static void SetCurrentPlayerStatsToUserProfile()
    {
        PlayerStatsManager manager = PlayerManager.instancePlayer.playerStatsManager;

        float health = manager.GetStatMainValue(UnitStat.Health);
        float energy = manager.GetStatMainValue(UnitStat.Energy);
        float mind = manager.GetStatMainValue(UnitStat.Mind);

        CurrentCharacterData.mainStatsValues = new Vector3(health, energy, mind);
    }

    /// <summary>
    /// Copies the live money and intelligence into Profile. GetResources builds a new
    /// PlayerResources object from those two fields in the other direction.
    /// </summary>
    public static void SetCurrentUserResourcesToUserProfile()
    {
        PlayerResources currentPlayerResources = PlayerManager.instancePlayer.resources;

        Profile.money = currentPlayerResources.Money;
        Profile.intelligence = currentPlayerResources.Intelligence;
    }

    public static void SetLanguageToUserProfile(GameLanguage language)
    {
        Profile.language = language;
    }

    public static CharacterType CurrentCharacter
    {
        get
        {
            ZoneManager zoneManager = ZoneManager.Instance;

            if (zoneManager != null)
            {
                // In the three test load modes, the character chosen on the ZoneManager overrides
                // the profile, provided a ZoneManager instance exists.
                if (ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Test
                    || ZoneManager.sceneLoadMode == GameplaySceneLoadMode.TestMultiplayer
                    || ZoneManager.sceneLoadMode == GameplaySceneLoadMode.TestRoom)
                {
                    return (CharacterType)zoneManager.testCharacter;
                }
            }

            // When Profile is null, the nullable result has no value and .Value throws.
            return (Profile?.profileSettings.characterSelected).Value;
        }
        set
        {
            Profile.profileSettings.characterSelected = value;
            Profile.profileSettings.isCharacterSelected = true;
        }
    }

    public static bool IsMultiplayerMode => profileMode == ProfileMode.Multiplayer;

    /// <summary>
    /// Linear search by name in the gun list or the item list, chosen by type. Any other ItemType
    /// returns false.
    /// </summary>
    public static bool HasBlueprint(string compare, ItemType type)
    {
        if (type == ItemType.WeaponBlueprint)
        {
            foreach (var bp in Profile.blueprints.guns)
            {
                if (bp.name == compare)
                {
                    return true;
                }
            }
        }

        if (type == ItemType.ItemBlueprint)
        {
            foreach (var bp in Profile.blueprints.items)
            {
                if (bp.name == compare)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Duplicates are skipped. ArrayHelper.Add's result is assigned back to the array field, and
    /// item types other than the two blueprint kinds are ignored.
    /// </summary>
    public static void AddBlueprint(string name, ItemType type)
    {
        if (HasBlueprint(name, type))
        {
            return;
        }

        if (type == ItemType.WeaponBlueprint)
        {
            Profile.blueprints.guns = ArrayHelper.Add(Profile.blueprints.guns, new BlueprintSaveData(name));
            return;
        }

        if (type == ItemType.ItemBlueprint)
        {
            Profile.blueprints.items = ArrayHelper.Add(Profile.blueprints.items, new BlueprintSaveData(name));
        }
    }

    /// <summary>
    /// Same lookup as HasBlueprint but returns the entry. It returns null when there is no match or
    /// the type is neither blueprint kind.
    /// </summary>
    public static BlueprintSaveData GetBlueprintData(string name, ItemType type)
    {
        if (type == ItemType.WeaponBlueprint)
        {
            foreach (var bp in Profile.blueprints.guns)
            {
                if (bp.name == name)
                {
                    return bp;
                }
            }
        }

        if (type == ItemType.ItemBlueprint)
        {
            foreach (var bp in Profile.blueprints.items)
            {
                if (bp.name == name)
                {
                    return bp;
                }
            }
        }

        return null;
    }

    #region Quests

    /// <summary>
    /// Passing null clears tracking, and the event is still raised with null.
    /// </summary>
    public static void TrackQuest(QuestEventData questToTrack)
    {
        Profile.trackedQuest = questToTrack;
        OnQuestTracked?.Invoke(questToTrack);
    }

    /// <summary>
    /// Matches on the line name. It returns null for a null or empty quest array as well as when no
    /// line matches.
    /// </summary>
    public static QuestSaveData GetQuestLineByName(string name)
    {
        if (Profile.quests == null || Profile.quests.Length < 1)
        {
            return null;
        }
            
        for (int i = 0; i < Profile.quests.Length; i++)
        {
            if (Profile.quests[i].line == name)
            {
                return Profile.quests[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Does not check for an existing line with the same name. Callers look the line up first and
    /// only add it when the lookup returns null.
    /// </summary>
    public static QuestSaveData AddQuestLine(string name)
    {
        QuestSaveData newQuest = new QuestSaveData(name);

        Profile.quests = ArrayHelper.Add(Profile.quests, newQuest);
            
        return newQuest;
    }
        
    public static void AddCompletedEvent(string lineName, string eventName, bool ignoreActiveState = true)
    {
        var questLine = GetQuestLineByName(lineName);
            
        // With ignoreActiveState false, an event is completed only if it is currently active. The
        // default true completes it from any state.
        if (!ignoreActiveState && !IsEventActive(lineName, eventName))
        {
            return;
        }
            
        if (questLine == null)
        {
            questLine = AddQuestLine(lineName);
        }

        // The database's complete actions, untracking and OnQuestCompleted all run only when
        // SetCompleted returns true.
        if (questLine.SetCompleted(eventName))
        {
            QuestEventData completedEvent = QuestDatabase.Inst.GetQuestDataByName(lineName, eventName);

            QuestDatabase.Inst.RunCompleteEvents(lineName, eventName);

            // Tracking is cleared only if the tracked quest is the one just completed.
            if (Profile.trackedQuest == completedEvent)
            {
                TrackQuest(null);   
            }
                
            OnQuestCompleted?.Invoke(lineName, eventName);
        }
    }
        
    /// <summary>
    /// Hides the map marker before the completion attempt, even when the completion is skipped by
    /// the active check.
    /// </summary>
    public static void AddCompletedEvent(QuestProperty prop, bool ignoreActiveState = true)
    {
        ZoneManager.Instance.SwitchMapQuestMarker(prop,false);
        AddCompletedEvent(prop.questLine, prop.questName, ignoreActiveState);
    }

    public static bool IsEventCompleted(string lineName, string eventName)
    {
        var questLine = GetQuestLineByName(lineName);
        
        if (questLine == null)
        {
            return false;
        }
        
        return questLine.IsCompleted(eventName);
    }

    public static bool IsEventCompleted(QuestProperty prop)
    {
        return IsEventCompleted(prop.questLine, prop.questName);
    }

    public static void AddActiveEvent(string lineName, string eventName, bool ignoreActiveState = true)
    {
        var questLine = GetQuestLineByName(lineName);
        
        // The guard is the reverse of AddCompletedEvent's: with ignoreActiveState false, an event
        // that is already active is not started again.
        if (!ignoreActiveState && IsEventActive(lineName, eventName))
        {
            return;
        }
        
        if (questLine == null)
        {
            questLine = AddQuestLine(lineName);
        }

        questLine.SetActive(eventName);
        
        OnQuestStarted?.Invoke(lineName, eventName);
        
        
        // The database must contain this event, because its definition is used without a null
        // check. Main plot quests become tracked, and any other quest shows a localized bubble at
        // the player.
        QuestEventData firstQuest = QuestDatabase.Inst.GetQuestDataByName(lineName, eventName);

        if (firstQuest.isMainPlotQuest)
        {
            TrackQuest(firstQuest);
        }
        else
        {
            GameUIMessages.DisplayBubbleText(LocalizationManager.GetText(875), PlayerManager.instancePlayer.VisualCenter);
        }
    }
        
    public static void AddActiveEvent(QuestProperty prop, bool ignoreActiveState = true)
    {
        // Shows the map marker before the activation, which may still be skipped.
        ZoneManager.Instance.SwitchMapQuestMarker(prop,true);
        AddActiveEvent(prop.questLine, prop.questName, ignoreActiveState);
    }
    
    /// <summary>
    /// An event that counts as both active and completed is reported as Active, because the active
    /// check runs first.
    /// </summary>
    public static QuestStatus GetEventState(QuestProperty prop)
    {
        if (IsEventActive(prop))
            return QuestStatus.Active;
        
        if (IsEventCompleted(prop))
            return QuestStatus.Completed;
        
        return QuestStatus.Inactive;
    }

    public static bool IsEventActive(string lineName, string eventName)
    {
        var questLine = GetQuestLineByName(lineName);
        
        if (questLine == null)
        {
            return false;
        }
        
        return questLine.IsActive(eventName);
    }
    
    public static bool IsEventActive(QuestProperty prop)
    {
        return IsEventActive(prop.questLine, prop.questName);
    }
        
    public static void RemoveEvent(string lineName, string eventName)
    {
        var questLine = GetQuestLineByName(lineName);
        
        if (questLine == null)
        {
            return;
        }
        // A missing line leaves nothing to remove, so the method returns quietly.
        questLine.Remove(eventName);
    }
        
    public static void RemoveEvent(QuestProperty prop)
    {
        ZoneManager.Instance.SwitchMapQuestMarker(prop,false);
        
        RemoveEvent(prop.questLine, prop.questName);
    }

    /// <summary>
    /// A line counts only if both its database definition and its saved progress exist. Example:
    /// lines "A" and "B", where A defines e1 and e2 with e2 active and B has no save data.
    /// activeQuests becomes [e2] and the result is true. activeQuests is never null.
    /// </summary>
    public static bool HasAnyActiveInLines(out List<QuestEventData> activeQuests, params string[] lines)
    {
        activeQuests = new List<QuestEventData>();
        bool res = false;
        foreach (string lineName in lines)
        {
            QuestLine questLine = QuestDatabase.Inst.GetLineSettingsByName(lineName);

            if (questLine != null)
            {
                QuestSaveData userLine = GetQuestLineByName(lineName);

                if (userLine != null)
                {
                    foreach (QuestEventData eventData in questLine.events)
                    {
                        if (userLine.IsActive(eventData.name))
                        {
                            res = true;
                            activeQuests.Add(eventData);
                        }
                    }
                }
            }
        }

        return res;
    }

    #endregion

    #region Comics

    /// <summary>
    /// The list is created on first use and each ID is stored once. OnDialogCompleted is raised on
    /// every call, including repeat views.
    /// </summary>
    public static void AddComicsViewed(string comicsID)
    {
        if (Profile.comicsesViewed == null)
        {
            Profile.comicsesViewed = new List<string>();
        }
            
        if (!Profile.comicsesViewed.Contains(comicsID))
        {
            Profile.comicsesViewed.Add(comicsID);
        }

        OnDialogCompleted?.Invoke(comicsID);
    }
    
    public static bool IsComicsViewed(string comicsID)
    {
        if (Profile.comicsesViewed == null)
        {
            return false;
        }
        
        return Profile.comicsesViewed.Contains(comicsID);
    }

    #endregion

    #region Getters

    /// <summary>
    /// Reading this can add an entry to Profile.characters through GetCharacterData.
    /// </summary>
    public static CharacterSaveData CurrentCharacterData => GetCharacterData(CurrentCharacter);

    /// <summary>
    /// Returns the stored entry for the character. If none exists, it creates a default entry, adds
    /// it to Profile.characters and returns it, so later calls get the same object.
    /// </summary>
    public static CharacterSaveData GetCharacterData(CharacterType character)
    {
        foreach (CharacterSaveData charc in Profile.characters)
        {
            if (charc.character == character)
            {
                return charc;
            }
        }

        CharacterSaveData res = CharacterSaveData.GetDefault(character);

        Profile.characters.Add(res);
        
        return res;
    }

    public static InventoryData GetInventory(CharacterType character)
    {
        return GetCharacterData(character).inventory;
    }

    public static PlayerResources GetResources()
    {
        return new PlayerResources
        {
            Intelligence = Profile.intelligence,
            Money = Profile.money
        };
    }

    public static GameLanguage GetLanguage()
    {
        return Profile.language;
    }

    #endregion

    /// <summary>
    /// Registers a zone path once. OnZoneVisitedEvent fires only when the path is added for the
    /// first time.
    /// </summary>
    public static ZoneVisitedData AddVisitedZone(string zonePath)
    {
        var data = Profile.zonesVisited.Find(x => x.path == zonePath);
        if (data == null)
        {
            data = new ZoneVisitedData(zonePath);
            Profile.zonesVisited.Add(data);
            OnZoneVisitedEvent?.Invoke(zonePath);
        }

        return data;
    }

    /// <summary>
    /// Unlike most members, this tolerates a null Profile and reports the zone as not visited.
    /// </summary>
    public static bool IsZoneVisited(string zonePath)
    {
        if (Profile == null)
        {
            return false;
        }
        return Profile.zonesVisited.Find(x => x.path == zonePath) != null;
    }

    /// <summary>
    /// Adds the zone if it is missing, so calling this marks the zone visited. The result is the
    /// stored isNew flag, not whether the entry was just created.
    /// </summary>
    public static bool IsZoneNew(string zonePath, out ZoneVisitedData zoneData)
    {
        zoneData = Profile.zonesVisited.Find(x => x.path == zonePath);
        if (zoneData == null)
        {
            zoneData = AddVisitedZone(zonePath);
        }

        return zoneData.isNew;
    }

    public enum ProfileMode
    {
        SinglePlayer,
        Multiplayer
    }
}
