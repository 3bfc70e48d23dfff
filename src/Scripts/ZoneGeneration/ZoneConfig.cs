using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings of one zone: the rooms it is planned from, how many of them, the corridors between them,
/// and what the zone holds (monsters, loot, music, comics, effects).
/// </summary>
[CreateAssetMenu(menuName = "Zone/Zone Config")]
public class ZoneConfig : ScriptableObject {
	[Header("Название и описание")]
	public int localizationZoneName;
	public int descriptionZone;
	[Tooltip("Путь к конфигу в Resources")]
	public string resourcePath;
	[Tooltip("Миниатюра зоны (журнал квестов)")]
	public Sprite mapMiniature;

	[Header("Комнаты")]
	public RoomConfig[] rooms = new RoomConfig[0];
	[Tooltip("Число комнат основного пути (без первой и последней)")]
	public RangedInt pathRooms = new RangedInt(1, 1);
	[Tooltip("Число дополнительных комнат")]
	public RangedInt extraRooms;
	[Tooltip("Число секретных комнат")]
	public RangedInt secretRooms;
	[Tooltip("Число комнат нулевого слоя")]
	public int zeroLayerRooms;

	[Header("Коридоры")]
	public CorridorType corridorType = CorridorType.Bridge;
	public BridgeStyle bridgeStyle;
	public int minHorzCorridorLength = 3;
	public int minVertCorridorLength = 3;
	public int minHorzElbowLength = 6;
	public int minVertElbowLength = 6;

	[Header("Содержимое")]
	public ZoneMonstersList[] zonePossibleMonsters;
	public ZoneItemsList[] zoneItems;
	[Tooltip("Предметы магазина, доступные в любой зоне")]
	public ZoneItemsList[] shopItems;
	public RarityProbability[] zoneChestsProbability;
	public LootProbability[] commonChestLootWeights = new LootProbability[0];
	public Vector2Int moneyAmount;
	public Vector2Int intelligenceAmount;
	public ZoneEffectSettings effectSettings;

	[Header("Музыка и комиксы")]
	public AudioClip[] songs;
	public Comics zoneIntroComics;
	public bool showFirstVisitMessage;

	[Header("Правила зоны")]
	public bool isSaveZone;
	public bool allowToReturnToBase = true;
	public bool allowLeaveToShipFromPause = true;

	public int RandPathRoomsCount(ThreadRandom random) {
		return random.Between(pathRooms);
	}

	public int RandExtraRoomsCount(ThreadRandom random) {
		return random.Between(extraRooms);
	}

	public int RandSecretRoomsCount(ThreadRandom random) {
		return random.Between(secretRooms);
	}

	/// <summary> Shortest corridor along that axis </summary>
	public int GetMinCorridorLength(LineDir corridorDir) {
		return corridorDir == LineDir.Horizontal ? minHorzCorridorLength : minVertCorridorLength;
	}

	public AudioClip RandSong {
		get {
			if (songs == null || songs.Length == 0)
				return null;
			return songs[Random.Range(0, songs.Length)];
		}
	}

	/// <summary> What the shops of the zone may sell: the zone's items and the items of every shop </summary>
	public List<LootListItem> GetAllShopItems() {
		var items = new List<LootListItem>();
		AddItems(items, zoneItems);
		AddItems(items, shopItems);
		return items;
	}

	private static void AddItems(List<LootListItem> items, ZoneItemsList[] lists) {
		if (lists == null)
			return;
		foreach (ZoneItemsList list in lists) {
			if (list != null && list.items != null)
				items.AddRange(list.items);
		}
	}
}

/// <summary> Global effects a zone may switch on in its rooms (Room.SetEffectActive) </summary>
[CreateAssetMenu(menuName = "Zone/Zone Effect Settings")]
public class ZoneEffectSettings : ScriptableObject {
	public List<GlobalEffectsContainer> globalEffects = new List<GlobalEffectsContainer>();
}
