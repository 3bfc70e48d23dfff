/*
 * Spreads loot over the chests of the zone held by ZoneManager, in two passes that run separately.
 * GenerateLoot gathers chests from every room in the room catalog. It first rolls a rarity for
 * each random chest from the zone's chest probabilities, then fills chest slots from the merged
 * zone item lists or from each chest's own special list. GenerateZoneMoneyAndIntelligence rolls
 * zone totals for money and intelligence and splits their sum across chest rarities by fixed
 * shares. A combined delegate then hands each share to the money and intelligence fillers in
 * proportion. The rarity cache and the dropped-unique list are cleared after each item fill, so an
 * item is unique only within one fill.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace ZoneGeneration
{
    public class LootManager
    {
        /// <summary>
        /// A single random source used for every roll in both passes.
        /// </summary>
        ThreadRandom random;
        /// <summary>
        /// Keyed by a slot's whole rarity mask, so Common|Rare is a separate entry from Common. It
        /// is built lazily from the item list passed to one fill, so it is cleared when that fill
        /// ends.
        /// </summary>
        private Dictionary<RarityType, List<LootListItem>> cachedItems = new Dictionary<RarityType, List<LootListItem>>();
        /// <summary>
        /// Ids of unique items already placed in the current fill. Both slot pickers check and add
        /// to it.
        /// </summary>
        private List<string> droppedUniqueItems = new List<string>();
        /// <summary>
        /// Summed amount per item id, used only to build the debug log text.
        /// </summary>
        private Dictionary<string, int> debugItemsDroppedCounter = new Dictionary<string, int>();
        /// <summary>
        /// Share of the zone's combined money and intelligence for each chest rarity. It is filled
        /// once by InitializeChestTypeDictionary.
        /// </summary>
        private Dictionary<RarityType, float> chestTypeWeight = new Dictionary<RarityType, float>();
        /// <summary>
        /// Holds both the money and the intelligence filler, so one invocation spreads both.
        /// </summary>
        private ChestProps moneyAndIntelligence;

        public LootManager()
        {
            random = new ThreadRandom();
        }

        public void GenerateLoot()
        {
            var randomChests = new List<RandomChest>();
            var allChests = new List<Chest>();

            var zoneMan = ZoneManager.Instance;

            RarityProbability[] chestProbability = zoneMan.ZoneConfig.zoneConfig.zoneChestsProbability;

            foreach (var room in zoneMan.roomCatalog)
            {
                randomChests.AddRange(room.GetAllRandomChests());
                allChests.AddRange(room.GetAllChests());
            }

            if (randomChests.Count > 0)
            {
                for (int i = 0; i < randomChests.Count; i++)
                {
                    // Each random chest gets its own rarity roll. The chest returned by Initialize
                    // is the one added for filling.
                    RarityType rarity = random.GetRandomRarity(chestProbability);
                    Chest chest = randomChests[i].Initialize(rarity, random);

                    allChests.Add(chest);
                }
            }

            FillChests(allChests);
        }

        private void FillChests(List<Chest> allChests)
        {
            ZoneConfig zoneConfig = ZoneManager.Instance.ZoneConfig.zoneConfig;
            ZoneItemsList[] itemLists = zoneConfig.zoneItems;

            // With no item lists the method returns before any chest is filled, so special-list
            // slots stay empty too.
            if (itemLists == null || itemLists.Length < 1)
                return;

            List<LootListItem> items = new List<LootListItem>();


            // Null lists are skipped and the rest are merged into one pool. An item listed twice
            // gets two entries and so two chances.
            foreach (var list in itemLists)
            {
                if (list == null)
                    continue;

                items.AddRange(list.items);

            }

            // Passed to RandomizeAmountLoot as the amount multiplier. A value of 1 leaves amounts
            // as the item rolls them.
            float zoneMultiplier = 1f;

            FillChestsWithItems(allChests, items, zoneMultiplier, out var debugZoneLoots);
            Debug.Log("Generated loot for zone " + zoneConfig.name + ": \n" + debugZoneLoots);
        }

        private void FillChestsWithItems(List<Chest> chests, List<LootListItem> items, float multiplier, out string debugDroppedItems)
        {
            debugDroppedItems = string.Empty;

            debugItemsDroppedCounter.Clear();


            foreach (var chest in chests)
            {
                // Called once per chest before any of its slots are rolled.
                chest.InitThreadRandom();

                for (int i = 0; i < chest.slots.Length; i++)
                {
                    ChestItemSlot chestItemSlot = chest.slots[i];

                    // When the chest has dropSpecialRegardless set, its special-list slots are
                    // left alone in this pass.
                    if (chestItemSlot.source == ChestSlotItemSourceType.SpecialList && chest.dropSpecialRegardless) //has drop regardless
                        continue;

                    // A slot is filled only if its own probability roll passes. Otherwise it stays
                    // empty.
                    if (!random.Dice(chestItemSlot.probability))
                        continue;

                    LootListItem lootListItem = null;

                    switch (chestItemSlot.source)
                    {
                        case ChestSlotItemSourceType.Zone:
                            lootListItem = GetRandomItemForSlot(chestItemSlot.rarityMask, chest.lootMask, items);
                            break;

                        case ChestSlotItemSourceType.SpecialList:
                            lootListItem = GetRandomSpecialItemForSlot(chestItemSlot.rarityMask, chest);
                            break;
                    }

                    // Null means no candidate matched or every candidate failed its roll, and the
                    // slot stays empty.
                    if (lootListItem == null || lootListItem.item == null)
                        continue;

                    lootListItem.RandomizeAmountLoot(multiplier, random);

                    // The slot index is stored with the item so the chest knows which slot it
                    // fills.
                    var itemData = new ChestItemData(lootListItem.item.Id, lootListItem.amount, i);

                    chest.AddZoneItem(itemData, lootListItem.item.IsStackable);

                    if (debugItemsDroppedCounter.ContainsKey(itemData.id))
                    {
                        debugItemsDroppedCounter[itemData.id] += itemData.amount;
                    }
                    else
                    {
                        debugItemsDroppedCounter.Add(itemData.id, itemData.amount);
                    }
                }
            }

            // Cleared only after every chest is done, so uniques cannot repeat across chests
            // within this fill.
            cachedItems.Clear();
            droppedUniqueItems.Clear();

            foreach (var kvp in debugItemsDroppedCounter)
            {
                debugDroppedItems += kvp.Key + " " + kvp.Value + "\n";
            }
        }

        /// <summary>
        /// The rarity filter is cached per mask, but the loot-type filter is redone on every call
        /// because lootMask differs per chest. The candidates are shuffled, then each gets one roll
        /// in turn, and the first to pass is returned. An item's chance therefore depends on its
        /// own probability and on the items shuffled ahead of it.
        /// </summary>
        private LootListItem GetRandomItemForSlot(RarityType rarityMask, LootType lootMask, List<LootListItem> allItems)
        {

            if (!cachedItems.ContainsKey(rarityMask))
            {
                var cache = allItems.FindAll(x => x.item != null && rarityMask.HasFlag(x.item.rarity));
                cachedItems.Add(rarityMask, cache);
            }

            var itemsByRarity = cachedItems[rarityMask];


            List<LootListItem> availableItems = itemsByRarity.FindAll(x => lootMask.HasFlag(x.item.lootType));

            // No item fits both masks, so the slot gets nothing.
            if (availableItems == null || availableItems.Count < 1)
            {
                return null;
            }

            availableItems.Shuffle(random);

            for (int i = 0; i < availableItems.Count; i++)
            {
                // A unique item already dropped is passed over without using a roll.
                if (availableItems[i].unique && droppedUniqueItems.Contains(availableItems[i].item.Id))
                {
                    continue;
                }


                if (random.Dice(availableItems[i].probability))
                {
                    // The unique item is recorded before it is returned, so no later slot in this
                    // fill can get it.
                    if (availableItems[i].unique)
                        droppedUniqueItems.Add(availableItems[i].item.Id);

                    return availableItems[i];
                }
            }


            return null;

        }

        /// <summary>
        /// Uses the same shuffle-and-roll selection as the zone picker, but the pool is the chest's
        /// own special items. That pool is filtered only by rarity, never by lootMask, and is not
        /// cached because it differs per chest. It shares droppedUniqueItems with zone picks.
        /// </summary>
        private LootListItem GetRandomSpecialItemForSlot(RarityType rarityMask, Chest chest)
        {
            List<LootListItem> allItems = chest.GetAllSpecialItems();

            if (allItems == null || allItems.Count < 1)
            {
                return null;
            }

            var itemsByRarity = allItems.FindAll(x => x.item != null && rarityMask.HasFlag(x.item.rarity));

            if (itemsByRarity == null || itemsByRarity.Count < 1)
            {
                return null;
            }

            itemsByRarity.Shuffle(random);

            for (int i = 0; i < itemsByRarity.Count; i++)
            {
                if (itemsByRarity[i].unique && droppedUniqueItems.Contains(itemsByRarity[i].item.Id))
                {
                    continue;
                }


                if (random.Dice(itemsByRarity[i].probability))
                {
                    if (itemsByRarity[i].unique)
                        droppedUniqueItems.Add(itemsByRarity[i].item.Id);

                    return itemsByRarity[i];
                }
            }


            return null;

        }

        public void GenerateZoneMoneyAndIntelligence()
        {
            InitializeChestTypeDictionary();
            ZoneConfig zoneConfig = ZoneManager.Instance.ZoneConfig.zoneConfig;

            Vector2Int zoneMoneyRange = zoneConfig.moneyAmount;
            Vector2Int zoneIntelligenceRange = zoneConfig.intelligenceAmount;

            // The pass is skipped only when both upper bounds are zero or below.
            if (zoneMoneyRange.y <= 0 && zoneIntelligenceRange.y <= 0)
            {
                return;
            }
            List<LootProbability> list = new List<LootProbability>(zoneConfig.commonChestLootWeights);

            // The Jewelry entry's probability becomes the roll chance for chests whose lootMask
            // includes Common. A missing entry falls back to 100.
            LootProbability lootWeightMoney = list.Find(x => x.loot == LootType.Jewelry);
            int weight = lootWeightMoney == null ? 100 : lootWeightMoney.probability;

            int totalMoney = Mathf.FloorToInt(random.Range(zoneMoneyRange.x, zoneMoneyRange.y));
            int totalIntelligence = Mathf.FloorToInt(random.Range(zoneIntelligenceRange.x, zoneIntelligenceRange.y));

            Debug.Log("Total money in zone: " + totalMoney);
            Debug.Log("Total Intelligence in zone: " + totalIntelligence);

            int totalMoneyAndInt = totalMoney + totalIntelligence;
            // Splits each rarity's share in proportion to the two totals. For example, with money
            // 300 and intelligence 100 the sum is 400. The Common share is 400 × 0.15 = 60, so
            // money gets 60 × 300 / 400 = 45 and intelligence gets 15.
            moneyAndIntelligence = (c, a, w, f) => FillChestsWithMoney(c, a * totalMoney / totalMoneyAndInt, w, f);
            moneyAndIntelligence += (c, a, w, f) => FillChestsWithIntelligence(c, a * totalIntelligence / totalMoneyAndInt, w, f);
            // Only the Common call passes true, which limits each grant in Common chests to the
            // furniture cap.
            GenerateChestProps(
                RarityType.Common,
                totalMoneyAndInt * chestTypeWeight[RarityType.Common],
                moneyAndIntelligence,
                weight,
                true);

            GenerateChestProps(
                RarityType.Unusual,
                totalMoneyAndInt * chestTypeWeight[RarityType.Unusual],
                moneyAndIntelligence,
                weight);

            GenerateChestProps(
                RarityType.Rare,
                totalMoneyAndInt * chestTypeWeight[RarityType.Rare],
                moneyAndIntelligence,
                weight);

            GenerateChestProps(
                RarityType.Legendary,
                totalMoneyAndInt * chestTypeWeight[RarityType.Legendary],
                moneyAndIntelligence,
                weight);

            GenerateChestProps(
                RarityType.Unique,
                totalMoneyAndInt * chestTypeWeight[RarityType.Unique],
                moneyAndIntelligence,
                weight);

        }

        /// <summary>
        /// The five shares sum to 1.0 (three at 0.15, then 0.25 and 0.3). The Count check keeps
        /// repeat calls from adding duplicate keys.
        /// </summary>
        private void InitializeChestTypeDictionary()
        {
            if (chestTypeWeight.Count > 0)
            {
                return;
            }

            chestTypeWeight.Add(RarityType.Common, 0.15f);

            chestTypeWeight.Add(RarityType.Unusual, 0.15f);

            chestTypeWeight.Add(RarityType.Rare, 0.15f);

            chestTypeWeight.Add(RarityType.Legendary, 0.25f);

            chestTypeWeight.Add(RarityType.Unique, 0.3f);
        }

        /// <summary>
        /// A lone chest of this rarity is always used. With more chests, a shuffled copy is cut to
        /// a random count drawn from Range(half the count, the count); for 10 chests that is
        /// Range(5, 10). Chests whose lootMask has neither Jewelry nor Common are then dropped. If
        /// none remain, this rarity's share is not handed to any other rarity.
        /// </summary>
        private void GenerateChestProps(RarityType chestType, float totalProps, ChestProps method, int commonWeightForMoney, bool isFurniture = false)
        {
            List<Chest> localChests = new List<Chest>();

            foreach (Room room in ZoneManager.Instance.roomCatalog)
            {
                List<Chest> chests = room.GetAllChests(chestType);
                localChests.AddRange(chests);
            }

            if (localChests.Count <= 0)
            {
                return;
            }

            Chest[] actualChests;
            if (localChests.Count == 1)
            {
                actualChests = new[] { localChests[0] };
            }
            else
            {
                int amount = random.Range(localChests.Count / 2, localChests.Count);
                Chest[] shuffledChests = localChests.ToArray();
                shuffledChests.ShuffleArray(random);

                actualChests = new Chest[amount];
                Array.Copy(shuffledChests, actualChests, amount);
            }

            List<Chest> acceptedChests = new List<Chest>(actualChests);
            acceptedChests = acceptedChests.FindAll(x => x.lootMask.HasFlag(LootType.Jewelry) || x.lootMask.HasFlag(LootType.Common));

            if (acceptedChests == null || acceptedChests.Count < 1)
            {
                return;
            }

            method(acceptedChests.ToArray(), totalProps, commonWeightForMoney, isFurniture);

        }

        /// <summary>
        /// Gives random grants of 1 up to maxMoney to each chest in rounds until the total is
        /// spent. The remaining total is checked only between rounds, so the last round can give
        /// out more than remains.
        /// </summary>
        private void FillChestsWithMoney(Chest[] actualChests, float totalMoney, int commonWeight, bool isFurniture = false)
        {
            int maxMoney = 100;
            if (isFurniture)
            {
                maxMoney = 5;
            }
            // Returns early when every chest has the Common flag and the weight is zero or below.
            // In that case each grant would depend on a roll at that weight.
            if (commonWeight <= 0 && Array.TrueForAll(actualChests, c => c.lootMask.HasFlag(LootType.Common)))
                return;
            while (totalMoney > 0)
            {
                foreach (Chest actualChest in actualChests)
                {
                    // Chests with the Common flag receive a grant only if the commonWeight roll
                    // passes. Chests without that flag receive one every round.
                    if (actualChest.lootMask.HasFlag(LootType.Common) && !random.Dice(commonWeight))
                        continue;

                    int amountToGive = random.Range(1, maxMoney);

                    actualChest.moneyAmount += amountToGive;
                    totalMoney -= amountToGive;
                }
            }
        }
        /// <summary>
        /// Works like FillChestsWithMoney, with the same caps and gating, but adds to
        /// intelligenceAmount.
        /// </summary>
        private void FillChestsWithIntelligence(Chest[] actualChests, float totalIntelligence, int commonWeight, bool isFurniture = false)
        {
            int maxMoney = 100;
            if (isFurniture)
            {
                maxMoney = 5;
            }
            if (commonWeight <= 0 && Array.TrueForAll(actualChests, c => c.lootMask.HasFlag(LootType.Common)))
                return;
            while (totalIntelligence > 0)
            {
                foreach (Chest actualChest in actualChests)
                {
                    if (actualChest.lootMask.HasFlag(LootType.Common) && !random.Dice(commonWeight))
                        continue;

                    int amountToGive = random.Range(1, maxMoney);

                    actualChest.intelligenceAmount += amountToGive;
                    totalIntelligence -= amountToGive;
                }
            }
        }

        /// <summary>
        /// Both fillers share this signature so they can be combined with +=. Invoking the combined
        /// delegate runs them in the order they were added, money first.
        /// </summary>
        private delegate void ChestProps(Chest[] chest, float amount, int commonWeight, bool isFurniture);
    }
}
