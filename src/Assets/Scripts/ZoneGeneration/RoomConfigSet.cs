/*
 * Holds a zone's room configs grouped by layer and hands out candidate lists as generation walks
 * the main path from the lowest to the highest non-zero layer. The constructor puts each layer's
 * list into pick order: shuffled, then sorted by spawn priority, with the preserved config first.
 * GetOptimalMainPathRoomCountForLayers then writes a per-layer room plan, and it must run before
 * GetCurLayerMainPathRooms, which moves to the next layer once the current layer's plan and
 * obligatory rooms are used up. The Mark*AsUsed methods feed placements back: unique and preserved
 * configs leave their lists, other configs rotate to the end, and counters track progress on the
 * plan and on obligations. TakeSnapshot and RestoreSnapshot copy this state so it can be saved and
 * put back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ZoneGeneration
{
    /// <summary>
    /// The per-layer lists are changed as configs are marked used, and their order is the pick
    /// preference handed to callers; every returned array is a new copy of a list as it stands at
    /// call time.
    /// </summary>
    public class RoomConfigSet
    {
        // layer 0 configs only spawn when another room wants them (no free-floating in map)
        private SortedDictionary<int, List<RoomConfig>> rooms =
            new SortedDictionary<int, List<RoomConfig>>(); // SortedDictionary to make it easier for debugging

        private bool debugPrint = false;

        /// <summary>
        /// Main-path placements counted per layer, with keys for layer 0 and every non-zero layer
        /// made by InitTakenRoomCounts; SetCurLayerIdx compares these against plannedRoomCount to
        /// decide when a layer is done.
        /// </summary>
        private Dictionary<int, int> usedRoomCount = new Dictionary<int, int>();
        /// <summary>
        /// Obligatory placements per layer, counted by all three Mark methods; IsObligRoomsLeft
        /// compares these against obligRoomCount.
        /// </summary>
        private Dictionary<int, int> usedObligRoomCount = new Dictionary<int, int>();
        /// <summary>
        /// Always counted as obligatory by IsOblig, moved to the front of its layer list, and never
        /// put back into a list once used.
        /// </summary>
        private RoomConfig preservedRoomConfig;
        private ZoneGenerationState zoneGenerationState;
        /// <summary>
        /// Counts every MarkMainPathRoomAsUsed call; it does not affect which rooms are offered.
        /// </summary>
        private int takenMainPathRoomsCounter = 0;

        /// <summary>
        /// Index into layers of the layer the main path is currently filling; it is -1 when there
        /// are no non-zero layers, and SetCurLayerIdx only ever moves it forward.
        /// </summary>
        private int curLayerIdx = 0;
        /// <summary>
        /// Non-zero layer keys in ascending order, because they are read from the
        /// SortedDictionary's keys.
        /// </summary>
        private int[] layers; // not including layer 0
        private int nonZerolayerCount = 0;
        private int lowestLayer = int.MaxValue;
        private int highestLayer = 0;
        private int desiredMainPathRoomCount;
        /// <summary>
        /// Per-layer target for main-path rooms, filled for every entry of layers by
        /// GetOptimalMainPathRoomCountForLayers.
        /// </summary>
        private Dictionary<int, int> plannedRoomCount = new Dictionary<int, int>();

        /// <summary>
        /// Number of layer-0 configs ever added; it is not lowered when a unique layer-0 config is
        /// removed.
        /// </summary>
        private int layer0RoomAvail = 0;
        /// <summary>
        /// Obligatory configs per layer (spawnPriority above 0, or the preserved config); the
        /// constructor always creates key 0.
        /// </summary>
        private Dictionary<int, int> obligRoomCount = new Dictionary<int, int>();
        private int totalNonZeroLayerObligRoomCount = 0;

        /// <summary>
        /// Built lazily by GetAnyLayerRooms and afterwards kept in step only by
        /// MarkAnyLayerRoomAsUsed.
        /// </summary>
        private List<RoomConfig> anyLayerRooms;

        private ThreadRandom random;

        public RoomConfigSet(RoomConfig[] allRooms, ZoneGenerationState zoneGenerationState, ThreadRandom random,
            RoomConfig preservedRoomConfig, int desiredZeroLayerRoomCount = 0)
        {
            this.zoneGenerationState = zoneGenerationState;
            this.random = random;
            this.preservedRoomConfig = preservedRoomConfig;

            foreach (RoomConfig roomConfig in allRooms)
            {
                int layer = roomConfig.layer;

                if (!this.rooms.ContainsKey(layer))
                {
                    this.rooms[layer] = new List<RoomConfig>();

                    // Only positive layers count, so with no non-zero layers lowestLayer and
                    // highestLayer keep their starting values of int.MaxValue and 0.
                    if (layer > 0)
                    {
                        nonZerolayerCount++;
                        if (layer < lowestLayer) lowestLayer = layer;
                        if (layer > highestLayer) highestLayer = layer;
                    }
                }

                this.rooms[layer].Add(roomConfig);

                // to know what layers we have

                if (layer == 0)
                {
                    layer0RoomAvail++;
                }

                // track obligatory room counts

                if (!this.obligRoomCount.ContainsKey(layer))
                {
                    this.obligRoomCount[layer] = 0;
                }

                // Counting is per entry, so a config listed twice in allRooms is counted twice.
                if (IsOblig(roomConfig))
                {
                    this.obligRoomCount[layer]++;

                    if (layer > 0) totalNonZeroLayerObligRoomCount++;
                }
            }

            // Makes sure key 0 exists even when no layer-0 configs were passed, since
            // AddRoomsToZeroLayer and oblig0LayerRoomCount index it directly.
            if (!this.obligRoomCount.ContainsKey(0)) this.obligRoomCount[0] = 0;

            // rooms dictionaries are sorted in ascending order by layer

            foreach (List<RoomConfig> l in this.rooms.Values)
            {
                // Shuffling before the priority sort is what varies the order among configs with
                // equal spawnPriority.
                this.random.ShuffleList(l);
            }

            // desiredZeroLayerRoomCount is used only for this warning.
            if (desiredZeroLayerRoomCount > 0 && layer0RoomAvail == 0)
            {
                Debug.LogWarning("Desired " + desiredZeroLayerRoomCount +
                                 " 0-layer rooms, no 0-layer configs available for zone");
            }


            // sort room configs to infuse priority of choice

            foreach (List<RoomConfig> l in this.rooms.Values)
            {
                // Descending order, so higher priority comes first; for example priorities 0, 3, 1
                // become 3, 1, 0.
                l.Sort((x, y) => y.spawnPriority.CompareTo(x.spawnPriority));
            }

            foreach (List<RoomConfig> l in this.rooms.Values)
            {
                // This runs after the sort, so the preserved config leads its list whatever its
                // priority.
                if (l.Contains(preservedRoomConfig))
                {
                    l.Remove(preservedRoomConfig);
                    l.Insert(0, preservedRoomConfig);
                }
            }

            // avoid using LINQ Keys.Where(...).ToArray() as it generates garbage
            int idx = 0;

            // nonZerolayerCount went up once for each new positive key, so the loop below fills
            // the array exactly.
            this.layers = new int[nonZerolayerCount];
            foreach (int l in this.rooms.Keys)
            {
                if (l > 0) layers[idx++] = l;
            }

            // Must run after layers is filled, because it creates a counter key for each entry.
            this.InitTakenRoomCounts();

            if (layers.Length == 0)
            {
                // The -1 marker is what curLayer and oblig0LayerRoomCount check for to mean no
                // non-zero layers.
                curLayerIdx = -1;
            }
            else
            {
                curLayerIdx = 0;
            }
        }

        public RoomConfigSet()
        {
        }


        // assumes new rooms are not unique
        public void AddRoomsToZeroLayer(RoomConfig[] newRooms)
        {
            if (newRooms == null || newRooms.Length == 0) return;

            layer0RoomAvail += newRooms.Length;
            if (!this.rooms.ContainsKey(0)) this.rooms[0] = new List<RoomConfig>();
            // Inserted at the front, so the new configs are offered before the existing layer-0
            // configs; their isUnique flag still decides in the Mark methods whether they leave
            // the list once used.
            this.rooms[0].InsertRange(0, newRooms);

            foreach (RoomConfig roomConfig in newRooms)
            {
                // Relies on the obligRoomCount[0] key that the constructor creates.
                if (IsOblig(roomConfig)) this.obligRoomCount[0]++;
            }
        }

        public int AvailZeroLevelRoomCount()
        {
            if (layer0RoomAvail == 0) return 0;
            // Returns the live size of the layer-0 list, which shrinks as unique layer-0 configs
            // are used, and not layer0RoomAvail.
            return this.rooms[0].Count;
        }

        // useful for debugging
        public int curLayer
        {
            get
            {
                if (curLayerIdx == -1) return 0;
                return layers[curLayerIdx];
            }
        }

        public int oblig0LayerRoomCount
        {
            get
            {
                // Reports 0 whenever there are no non-zero layers, even if layer 0 holds
                // obligatory configs.
                if (curLayerIdx == -1) return 0;
                return obligRoomCount[0];
            }
        }


        // Goal: try ensure we have enough rooms to satisfy desired room count (aim for enough zero-level rooms)
        // Do so by generating a plan for how many rooms we want in each layer (roughly evenly distributed)
        // At a minimum we want a room in highest and lowest layers to ensure we enter and exit our zone.
        // As well, attempt to find a distribution that fully uses zero-layer rooms
        // Only a room count plan is generated. We use this count plan to add rooms in a per layer fashion as we walk the
        // main path
        public void GetOptimalMainPathRoomCountForLayers(int desiredRoomCount)
        {
            // The plan never asks for fewer rooms than the non-zero layers' obligatory configs;
            // layer-0 obligations are not counted here.
            desiredMainPathRoomCount = Mathf.Max(desiredRoomCount, totalNonZeroLayerObligRoomCount);

            // With no non-zero layers no plan is made, and SetCurLayerIdx returns early without
            // ever reading one.
            if (nonZerolayerCount == 0) return;

            int plannedCount = 0;

            // Few-rooms case: starting from an all-zero plan, rooms are spread at most about one
            // per layer.
            if (desiredMainPathRoomCount <= layers.Length)
            {
                InitPlannedToZeros();

                int[] randMiddleLayers = GetRandLayers();

                // For 1 or 2 rooms, GetMiddleLayers returns the highest layer, or the lowest and
                // highest, so the loop below places those rooms there instead.
                if (desiredMainPathRoomCount > 2)
                {
                    // presumably an entrance and exit is desired
                    plannedRoomCount[lowestLayer] = 1;
                    plannedRoomCount[highestLayer] = 1;
                    plannedCount = 2;
                }

                // Raising layers to their obligatory counts can push plannedCount past the target;
                // in that case the else-branch loop below adds nothing.
                foreach (int layer in layers)
                {
                    if (plannedRoomCount[layer] < obligRoomCount[layer])
                    {
                        plannedCount += obligRoomCount[layer] - plannedRoomCount[layer];
                        plannedRoomCount[layer] = obligRoomCount[layer];
                    }
                }

                // When the room count equals the layer count, every middle layer gets at least one
                // room; for example layers 1, 2, 3 with 3 rooms plan 1, 1, 1.
                if (desiredMainPathRoomCount == layers.Length)
                {
                    for (int i = 0; i < randMiddleLayers.Length; i++)
                    {
                        int layer = randMiddleLayers[i];

                        if (plannedRoomCount[layer] < 1)
                        {
                            plannedRoomCount[layer] = 1;
                            plannedCount++;
                        }
                    }
                }
                else
                {
                    // only rooms left to spread between zero and non zero middle layers
                    for (int i = 0; i < randMiddleLayers.Length && plannedCount < desiredMainPathRoomCount;
                        plannedCount++, i++)
                    {
                        // plannedCount is advanced in the loop header, so each pass adds one room
                        // to the next shuffled middle layer; for example layers 1 to 4 with 3
                        // rooms give the ends 1 each, then layer 2 or 3 gets the third room,
                        // giving 1,1,0,1 or 1,0,1,1.
                        plannedRoomCount[randMiddleLayers[i]]++;
                    }
                }

                Debug.Log("Need less or equal rooms than room configs available. Planned room count: " + plannedCount);
                PrintPlan();

                return;
            }


            // Many-rooms case: each layer starts at the larger of its config count and its
            // obligatory count, and the plan is then scaled toward the target.
            foreach (int layer in layers)
            {
                // need at least as many planned rooms as the obligs, and it should, by the way,
                // be possible to fit that many rooms in layer
                int obligCount = Mathf.Max(rooms[layer].Count, obligRoomCount[layer]);
                plannedRoomCount[layer] = obligCount;
                plannedCount += obligCount;
            }

            if (plannedCount != desiredMainPathRoomCount)
            {
                // Positive when layers must grow and negative when the starting plan already
                // exceeds the target.
                int roomDelta = desiredMainPathRoomCount - plannedCount;

                if (roomDelta != 0)
                {
                    // let rooms count per layer differ by no more than difftolerance from average roomcount
                    // per layer. (fuzzed a bit, to allow more variety)
                    float avg = (float) plannedCount / roomDelta;
                    float fuzz = 0;

                    int[] randLayers = (int[]) layers.Clone();


                    this.random.ShuffleArray(randLayers);

                    foreach (int layer in randLayers)
                    {
                        int count = plannedRoomCount[layer];


                        // count / avg equals count * roomDelta / plannedCount, so each layer
                        // changes in proportion to its size; for example layers of 2 and 4 with a
                        // plan of 6 and a target of 9 give avg 2, so the 4-room layer becomes 6
                        // and the 2-room layer becomes 3, reaching 9.
                        float diffTolerance = count / avg + fuzz;
                        int newCount = Mathf.RoundToInt(count + diffTolerance);

                        if (newCount < 1)
                        {
                            newCount = 1;
                        }

                        // fuzz only present if adjustment is presented and we are shrinking with newCount == 1
                        if (count == newCount)
                        {
                            // When rounding leaves a layer unchanged, its unused share carries
                            // over as fuzz into the next layer's tolerance, so small fractions can
                            // add up to a change; any actual change resets it.
                            fuzz = diffTolerance;
                        }
                        else
                        {
                            fuzz = 0;
                        }

                        // Applied after rounding and the minimum of 1, so a layer never drops
                        // below its obligatory count.
                        newCount = Mathf.Max(newCount, this.obligRoomCount[layer]);

                        plannedCount += newCount - count;
                        plannedRoomCount[layer] = newCount;

                        // Stops on reaching or passing the target, so the remaining shuffled
                        // layers keep their starting counts.
                        if (roomDelta > 0)
                        {
                            // increasing room count in layers, exit loop when we have planned enough rooms
                            if (plannedCount >= desiredMainPathRoomCount) break;
                        }
                        else
                        {
                            // decreasing room count in layers, exit loop when we have planned enough rooms
                            if (plannedCount <= desiredMainPathRoomCount) break;
                        }
                    }


                    // add or remove rooms depending on direction of count delta until planned count
                    // matches desired count and the plan is consistent

                    roomDelta = desiredMainPathRoomCount - plannedCount;

                    if (roomDelta != 0)
                    {
                        // One pass over freshly shuffled layers, moving each by one toward the
                        // target; a layer is lowered only if it keeps at least one room and its
                        // obligatory count.
                        this.random.ShuffleArray(randLayers);

                        foreach (int layer in randLayers)
                        {
                            int count = plannedRoomCount[layer];
                            int countDiff;

                            if (roomDelta < 0 && count >= 2 && count - 1 >= this.obligRoomCount[layer])
                            {
                                countDiff = -1;
                            }
                            else if (roomDelta > 0)
                            {
                                countDiff = 1;
                            }
                            else continue;

                            count += countDiff;
                            plannedRoomCount[layer] = count;
                            plannedCount += countDiff;

                            if (roomDelta > 0)
                            {
                                // increasing room count in layers, exit loop when we have planned enough rooms
                                if (plannedCount >= desiredMainPathRoomCount) break;
                            }
                            else
                            {
                                // decreasing room count in layers, exit loop when we have planned enough rooms
                                if (plannedCount <= desiredMainPathRoomCount) break;
                            }
                        }
                    }
                }
            }


            // debugPrint is false, so this call prints nothing unless that field is changed.
            if (debugPrint) PrintRooms();

            // sanity
            plannedCount = 0;
            // Recomputes the total from the plan itself for the log.
            foreach (int layer in layers)
            {
                plannedCount += plannedRoomCount[layer];
            }


            Debug.Log("Need more rooms than room configs available. Planned room count: " + plannedCount);
            PrintPlan();
        }

        public RoomConfig[] GetCurLayerMainPathRooms()
        {
            List<RoomConfig> curLayerRooms = new List<RoomConfig>();

            int layer;

            if (nonZerolayerCount > 0)
            {
                // Moves forward to the first layer that still has obligatory rooms or planned
                // rooms left; null means every layer is done.
                if (!SetCurLayerIdx()) return null; // can't do much. Except maybe return zero level rooms?
                layer = layers[curLayerIdx];
                // Configs from the current layer come before layer-0 configs, each group in its
                // own pick order.
                curLayerRooms.AddRange(this.rooms[layer]);

                if (layer0RoomAvail > 0)
                {
                    curLayerRooms.AddRange(this.rooms[0]);
                }
            }
            else
            {
                // only use zero level layers
                layer = 0;
                // With no non-zero layers, every main-path room comes from layer 0.
                curLayerRooms.AddRange(this.rooms[0]);
            }

            return curLayerRooms.ToArray();
        }

        public RoomConfig[] GetExtraRooms(RoomDisposition parentRoom)
        {
            int layer = parentRoom.config.layer;
            int desiredLayer = layer;

            // Parents on layer 0, or on a layer with no configs left, take rooms from the nearest
            // non-zero layer instead.
            if (layer == 0 || !this.rooms.ContainsKey(layer) || this.rooms[layer].Count == 0)
            {
                desiredLayer = GetClosestNonZeroLayer(layer);
            }

            return rooms[desiredLayer].ToArray();
        }

        public RoomConfig[] GetZeroLayerRooms()
        {
            // The count check catches a layer 0 that unique configs have emptied since configs
            // were added.
            if (layer0RoomAvail == 0 || this.rooms[0].Count == 0) return null;
            return this.rooms[0].ToArray();
        }

        public RoomConfig[] GetAnyLayerRooms()
        {
            // After the first call the cached list is returned, and only MarkAnyLayerRoomAsUsed
            // updates it, so removals made by the other Mark methods don't show here.
            if (this.anyLayerRooms != null) return this.anyLayerRooms.ToArray();

            this.anyLayerRooms = new List<RoomConfig>();
            // Layer-0 configs come first, then the non-zero layers in ascending order.
            if (this.rooms.ContainsKey(0)) this.anyLayerRooms.AddRange(this.rooms[0]);

            foreach (int layer in layers)
            {
                this.anyLayerRooms.AddRange(this.rooms[layer]);
            }

            if (this.anyLayerRooms.Count == 0) return null;
            return this.anyLayerRooms.ToArray();
        }

        // any zero-level layer rooms added last
        public RoomConfig[] GetSecretRooms(RoomDisposition parentRoom)
        {
            int layer = parentRoom.config.layer;
            List<RoomConfig> secretRooms = new List<RoomConfig>();

            foreach (int l in layers)
            {
                // Takes only layers at or above the parent's, so a parent on layer 0 gets every
                // non-zero layer; each layer's copy is shuffled, dropping priority order, but the
                // layers stay in ascending order.
                if (l >= layer)
                {
                    List<RoomConfig> rooms = new List<RoomConfig>(this.rooms[l]);
                    this.random.ShuffleList(rooms);
                    secretRooms.AddRange(rooms);
                }
            }

            if (layer0RoomAvail > 0)
            {
                // Layer-0 configs are added unshuffled, in their pick order.
                secretRooms.AddRange(this.rooms[0]);
            }

            if (secretRooms.Count == 0) return null;
            return secretRooms.ToArray();
        }

        public int mainPathRoomCount
        {
            get
            {
                // Sums the live sizes of the non-zero layer lists, which shrink as unique configs
                // are used; with no non-zero layers it falls back to layer0RoomAvail.
                if (nonZerolayerCount > 0)
                {
                    int count = 0;
                    foreach (int layer in layers)
                    {
                        count += this.rooms[layer].Count;
                    }

                    return count;
                }
                else
                {
                    return layer0RoomAvail;
                }
            }
        }

        public void MarkMainPathRoomAsUsed(RoomConfig room)
        {
            takenMainPathRoomsCounter++;

            if (nonZerolayerCount == 0)
            {
                // expected to get zero level rooms
                usedRoomCount[0]++;
                if (IsOblig(room)) this.usedObligRoomCount[0]++;

                // Removing and then re-adding moves a reusable config to the end of its list, so
                // other configs are offered first next time; unique and preserved configs stay
                // removed.
                if (this.rooms[0].Contains(room))
                {
                    this.rooms[0].Remove(room);
                }

                if (!room.isUnique && !IsPreserved(room))
                {
                    this.rooms[0].Add(room);
                }
            }
            else
            {
                // expected to get non-zero room
                int layer = room.layer;
                // Keys exist for layer 0 and every positive layer, created by InitTakenRoomCounts.
                usedRoomCount[layer]++;
                if (IsOblig(room)) this.usedObligRoomCount[layer]++;

                if (this.rooms[layer].Contains(room))
                {
                    this.rooms[layer].Remove(room);
                }


                if (!room.isUnique && !IsPreserved(room))
                {
                    // add back in to the end of lists if room can be used more than once
                    this.rooms[layer].Add(room);
                }

                // curLayerIdx must already have been set by GetCurLayerMainPathRooms, through
                // SetCurLayerIdx.
                int hintedLayer = layers[curLayerIdx];

                // A config from another layer, such as a layer-0 config offered alongside the
                // current layer, also counts against the current layer's plan; for example with
                // current layer 2, using a layer-0 config raises both usedRoomCount[0] and
                // usedRoomCount[2].
                if (layer != hintedLayer)
                {
                    // counting rooms of two different layers, debugging
                    usedRoomCount[hintedLayer]++;
                }
            }
        }

        public void MarkNonMainPathRoomAsUsed(RoomConfig room)
        {
            // expected to possibly be a non-zero layer room (the below might be working for 0 layer as well)
            int layer = room.layer;
            // Updates obligation progress and list rotation like the main-path version but leaves
            // usedRoomCount alone, so these rooms don't use up any layer's plan.
            if (IsOblig(room)) this.usedObligRoomCount[layer]++;

            if (this.rooms[layer].Contains(room))
            {
                this.rooms[layer].Remove(room);
            }

            if (!room.isUnique && !IsPreserved(room))
            {
                this.rooms[layer].Add(room);
            }
        }

        public void MarkAnyLayerRoomAsUsed(RoomConfig room)
        {
            int layer = room.layer;
            if (IsOblig(room)) this.usedObligRoomCount[layer]++;

            if (this.rooms[layer].Contains(room))
            {
                this.rooms[layer].Remove(room);
            }

            if (!room.isUnique && !IsPreserved(room))
            {
                this.rooms[layer].Add(room);
            }

            // anyLayerRooms must already exist, so GetAnyLayerRooms has to be called first;
            // reusable configs also move to the end of this list.
            if (this.anyLayerRooms.Contains(room))
            {
                this.anyLayerRooms.Remove(room);
            }

            if (!room.isUnique && !IsPreserved(room))
            {
                this.anyLayerRooms.Add(room);
            }
        }

        public RoomConfigSet TakeSnapshot()
        {
            // Lists and dictionaries are copied so that later Mark calls on either instance don't
            // affect the other, while the RoomConfig objects themselves are shared; the random
            // source and the any-layer cache are not copied.
            RoomConfigSet snap = new RoomConfigSet();

            snap.preservedRoomConfig = this.preservedRoomConfig;
            snap.zoneGenerationState = this.zoneGenerationState;

            snap.rooms = new SortedDictionary<int, List<RoomConfig>>();
            foreach (int key in this.rooms.Keys)
            {
                snap.rooms[key] = new List<RoomConfig>(this.rooms[key]);
            }

            snap.usedRoomCount = new Dictionary<int, int>(this.usedRoomCount);
            snap.usedObligRoomCount = new Dictionary<int, int>(this.usedObligRoomCount);

            snap.takenMainPathRoomsCounter = takenMainPathRoomsCounter;
            snap.curLayerIdx = this.curLayerIdx;
            snap.layers = (int[]) this.layers.Clone();
            snap.nonZerolayerCount = this.nonZerolayerCount;
            snap.lowestLayer = this.lowestLayer;
            snap.highestLayer = this.highestLayer;

            snap.plannedRoomCount = new Dictionary<int, int>(this.plannedRoomCount);
            snap.desiredMainPathRoomCount = this.desiredMainPathRoomCount;
            snap.layer0RoomAvail = this.layer0RoomAvail;

            snap.obligRoomCount = new Dictionary<int, int>(this.obligRoomCount);
            snap.totalNonZeroLayerObligRoomCount = this.totalNonZeroLayerObligRoomCount;

            return snap;
        }

        /// <summary>
        /// Installs fresh copies of the snapshot's state, so the same snapshot can be restored
        /// again later; this instance keeps its own random source.
        /// </summary>
        public void RestoreSnapshot(RoomConfigSet s)
        {
            this.preservedRoomConfig = s.preservedRoomConfig;
            this.zoneGenerationState = s.zoneGenerationState;

            this.rooms = new SortedDictionary<int, List<RoomConfig>>();
            foreach (int key in s.rooms.Keys)
            {
                this.rooms[key] = new List<RoomConfig>(s.rooms[key]);
            }

            this.usedRoomCount = new Dictionary<int, int>(s.usedRoomCount);
            this.usedObligRoomCount = new Dictionary<int, int>(s.usedObligRoomCount);

            this.takenMainPathRoomsCounter = s.takenMainPathRoomsCounter;
            this.curLayerIdx = s.curLayerIdx;
            this.layers = (int[]) s.layers.Clone();
            this.nonZerolayerCount = s.nonZerolayerCount;
            this.lowestLayer = s.lowestLayer;
            this.highestLayer = s.highestLayer;

            this.plannedRoomCount = new Dictionary<int, int>(s.plannedRoomCount);
            this.desiredMainPathRoomCount = s.desiredMainPathRoomCount;
            this.layer0RoomAvail = s.layer0RoomAvail;

            this.obligRoomCount = new Dictionary<int, int>(s.obligRoomCount);
            this.totalNonZeroLayerObligRoomCount = s.totalNonZeroLayerObligRoomCount;
        }

        private int GetClosestNonZeroLayer(int layer)
        {
            int minDist = Int32.MaxValue;
            int closestLayer = 0;

            foreach (int l in layers)
            {
                int dist = Mathf.Abs(l - layer);
                // Ties go to the lower layer because only a strictly smaller distance replaces the
                // choice; for example layers 1 and 3 with layer 2 give 1. Returns 0 when there are
                // no non-zero layers.
                if (dist < minDist)
                {
                    minDist = dist;
                    closestLayer = l;
                }
            }

            return closestLayer;
        }


        private int[] GetMiddleLayers()
        {
            if (layers.Length == 0)
            {
                throw new Exception("No non-zero layers");
            }
            else
            {
                List<int> middleLayers = new List<int>();

                // Reads desiredMainPathRoomCount, so that value must be set first; for 3 or more
                // rooms it returns the inner layers when there are more than two, and otherwise
                // all layers.
                if (desiredMainPathRoomCount == 1)
                {
                    middleLayers.Add(highestLayer);
                }
                else if (desiredMainPathRoomCount == 2)
                {
                    middleLayers.Add(lowestLayer);
                    middleLayers.Add(highestLayer);
                }
                else
                {
                    int i;
                    int length;

                    if (layers.Length > 2)
                    {
                        i = 1;
                        length = layers.Length - 1;
                    }
                    else
                    {
                        i = 0;
                        length = layers.Length;
                    }

                    for (; i < length; i++)
                    {
                        middleLayers.Add(layers[i]);
                    }
                }

                return middleLayers.ToArray();
            }
        }

        private int[] GetRandLayers()
        {
            int[] rand = GetMiddleLayers();
            this.random.ShuffleArray(rand);

            return rand;
        }


        private void InitPlannedToZeros()
        {
            foreach (int layer in layers) plannedRoomCount[layer] = 0;
        }


        private void InitTakenRoomCounts()
        {
            this.usedRoomCount[0] = 0;
            this.usedObligRoomCount[0] = 0;

            foreach (int layer in layers)
            {
                this.usedRoomCount[layer] = 0;
                this.usedObligRoomCount[layer] = 0;
            }
        }

        // obligatory rooms currently are those with a non-zero spawn priority or ones dependent on current generation
        private bool IsOblig(RoomConfig roomConfig)
        {
            return roomConfig.spawnPriority > 0 || IsPreserved(roomConfig);
        }

        private bool IsObligRoomsLeft(int layer)
        {
            // A layer with no entry counts as having no obligatory rooms left; usedObligRoomCount
            // is indexed directly, relying on the keys from InitTakenRoomCounts.
            return (!obligRoomCount.ContainsKey(layer)) ? false : obligRoomCount[layer] > usedObligRoomCount[layer];
        }

        private bool IsPreserved(RoomConfig roomConfig)
        {
            return this.preservedRoomConfig != null && this.preservedRoomConfig == roomConfig;
        }

        private void PrintPlan()
        {
            string s = "";

            for (int i = 0; i < layers.Length; i++)
            {
                int layer = layers[i];
                s += plannedRoomCount[layer];
                if (i < layers.Length - 1) s += ", ";
            }

            Debug.Log("Planned room count for each layer: " + s);
        }

        private void PrintRooms()
        {
            if (!debugPrint) return;

            foreach (int layer in rooms.Keys)
            {
                string s = "Rooms for layer " + layer + ": ";

                for (int i = 0; i < rooms[layer].Count; i++)
                {
                    RoomConfig rc = rooms[layer][i];
                    s += rc.roomName;
                    if (i < rooms[layer].Count - 1) s += ", ";
                }

                Debug.Log(s);
            }
        }


        private bool
            SetCurLayerIdx() // for layer hinting only (but used a lot), may even have different rooms because of zero level rooms!
        {
            if (nonZerolayerCount == 0) return true;

            // Reads plannedRoomCount for each layer it reaches, so the plan must exist; on failure
            // the index stays on the last layer.
            for (;; curLayerIdx++)
            {
                var layer = layers[curLayerIdx];

                bool obligRoomsLeft = IsObligRoomsLeft(layer);
                // A layer still wants rooms only while its placements are below plan and some
                // config remains, in this layer or in layer 0; for example with a plan of 2 and 2
                // already used, it moves on even if configs remain.
                bool nonObligRoomsLeft = usedRoomCount[layer] < plannedRoomCount[layer] && (rooms[layer].Count > 0 ||
                                                                                             (layer0RoomAvail > 0 &&
                                                                                              rooms[0].Count > 0));

                if (obligRoomsLeft || nonObligRoomsLeft) return true;
                if (curLayerIdx >= layers.Length - 1) break;
            }

            return false;
        }
    }
}
