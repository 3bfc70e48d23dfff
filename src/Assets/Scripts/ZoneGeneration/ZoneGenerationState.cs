/*
 * Keeps the layout under construction: placed room dispositions, corridor dispositions, two
 * room-config sets and planning counters. It answers geometric and bookkeeping queries over that
 * layout. Rooms enter through AddRoom, and corridors through AddCorridor, which first drops a
 * matching Temporal corridor. CheckCorridor tests a candidate corridor tile by tile against room
 * areas, with a one-tile gap, and against existing corridors. TakeSnapshot pushes saved states and
 * RollBack restores an earlier one, taking small single steps until enough accumulate and then a
 * proportional jump back. Proximity queries walk MainPath and Bent corridors breadth-first from a
 * start room and cache the last result.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace ZoneGeneration
{    public class ZoneGenerationState
    {
        /// <summary>
        /// Supplies zoneConfig.rooms and the obligatory-room test used by the lazy obligatory-room
        /// lookups. It is set once in the constructor.
        /// </summary>
        private ZoneGenerator zoneGenerator;
        
        /// <summary>
        /// Placed rooms in insertion order. firstRoom and firstRoomDisp read index 0, and
        /// lastMainPathRoom scans from the end. RestoreSnapshot replaces this list with the
        /// snapshot's.
        /// </summary>
        public List<RoomDisposition> rooms = new List<RoomDisposition>();
        /// <summary>
        /// Holds Temporal entries as well as permanent ones; AddCorridor and the DeleteTemp methods
        /// prune the Temporal ones. Several queries count only MainPath and Bent entries.
        /// Tile-collision checks test every entry except those leaving the skipped door.
        /// </summary>
        public List<CorridorDisposition> corridors = new List<CorridorDisposition>();

        public RoomConfigSet mainPathRoomConfigSet;
        /// <summary>
        /// Stays null when no secret configs were supplied, which is why RestoreSnapshot checks it
        /// before restoring.
        /// </summary>
        public RoomConfigSet secretRoomConfigSet;

        /// <summary>
        /// Nothing in this class increments these three counters; RestoreSnapshot overwrites them
        /// from a snapshot.
        /// </summary>
        public int planned0LayerRoomsCounter;
        public int plannedExtraRoomsCounter;
        public int plannedSecretRoomsCounter;
        /// <summary>
        /// Drawn once in the constructor from the zone config with the shared random, then handed
        /// to the main-path set's per-layer planning.
        /// </summary>
        public int pathRoomsCount;
        /// <summary>
        /// These arrays are lazily built caches of obligatory configs: main path (layer above 0),
        /// extra (layer 0, Common or Secret) and secret (any layer). Once built they are never
        /// recomputed.
        /// </summary>
        RoomConfig[] mainPathObligRooms;
        RoomConfig[] extraObligRooms;
        RoomConfig[] secretObligRooms;

        /// <summary>
        /// Works as a stack: TakeSnapshot appends, and the rollbacks restore and remove from the
        /// end. After DeleteSnapshots sets it to null, TakeSnapshot and RollBack can no longer be
        /// used.
        /// </summary>
        public List<ZoneGenerationSnapshot> snapshots = new List<ZoneGenerationSnapshot>();
        /// <summary>
        /// Counts every successful rollback, small or large; largeRollbackCounter counts only the
        /// large ones.
        /// </summary>
        public int rollbackCounter = 0;
        public int largeRollbackCounter = 0;
        /// <summary>
        /// Counts main-path rooms added since the last RollBack call. Once it exceeds 100, AddRoom
        /// clears beforeLargeRollBackCounter.
        /// </summary>
        public int beforeRollbackRoomAddCounter = 0;
        /// <summary>
        /// Counts small rollbacks since the last large one or the last reset. When it reaches
        /// maxSmallRollbacksBeforeLarge, RollBack performs a large rollback instead.
        /// </summary>
        int beforeLargeRollBackCounter = 0;

        /// <summary>
        /// Once this exact config has been placed, IsRoomPlanned also treats any config sharing its
        /// roomName as planned.
        /// </summary>
        RoomConfig preservedRoomConfig;

        /// <summary>
        /// Shared with both RoomConfigSets. It also shuffles the results of GetRooms and
        /// GetRoomsSortedByLayer, so their order differs between calls.
        /// </summary>
        ThreadRandom random;

        public RoomDisposition AddRoom(Vector2 pos, RoomConfig roomConfig, RoomAssignment assignment)
        {
            // The config is validated before anything is recorded. Only MainPath additions advance
            // the counter that guards escalation to large rollbacks.
            roomConfig.Check();

            RoomDisposition rd = new RoomDisposition();
            rd.pos = pos;
            rd.config = roomConfig;
            rd.assignment = assignment;
            rooms.Add(rd);
            if (assignment == RoomAssignment.MainPath)
                beforeRollbackRoomAddCounter++;

            // After more than 100 main-path rooms without a rollback, the small-rollback tally is
            // cleared so the next RollBack starts with small steps. The clearing repeats on every
            // later addition until RollBack resets the room counter.
            if (beforeRollbackRoomAddCounter > 100)
                beforeLargeRollBackCounter = 0;

            return rd;
        }

        public void AddCorridor(CorridorDisposition corridor)
        {
            // At most one Temporal corridor is dropped: the first one leaving the same room
            // through the same door area as the new corridor. The break is required because
            // removing from the list invalidates the foreach enumerator.
            foreach (CorridorDisposition cd in corridors)
            {
                if (cd.assignment == CorridorAssignment.Temporal &&
                    cd.prevRoomDoor.roomDisposition == corridor.prevRoomDoor.roomDisposition &&
                    cd.prevRoomDoor.area == corridor.prevRoomDoor.area)
                {
                    corridors.Remove(cd);
                    break;
                }
            }
            // The new corridor is appended whatever its assignment, whether or not anything was
            // removed.
            corridors.Add(corridor);
        }

        public void AddSpecialCorridors(CorridorDisposition[] corridors)
        {
            // A null array does nothing. Otherwise the entries are appended as they are, without
            // the Temporal replacement that AddCorridor performs.
            if (corridors == null)
                return;

            this.corridors.AddRange(corridors);
        }

        /// <summary>
        /// For each door on a MainPath corridor whose area references a door object, finds that
        /// same object by reference in room.Doors and stores it in the disposition's door field.
        /// Doors with no match keep their current value.
        /// </summary>
        public void ConnectPreservedDoorsToRoom(Room room)
        {
            foreach (var cd in corridors)
            {
                if (cd.assignment == CorridorAssignment.MainPath)
                {
                    foreach (var door in cd.doors)
                    {
                        if (door.area.door != null)
                        {
                            foreach (var checkedDoor in room.Doors)
                            {
                                if (door.area.door == checkedDoor)
                                {
                                    door.door = checkedDoor;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts obligatory layer-0 Common or Secret configs that IsRoomPlanned does not report as
        /// planned. The list is built on first use.
        /// </summary>
        public int CountExtraObligRoomsNotBuilt()
        {
            if (extraObligRooms == null)
                FindExtraObligRooms();

            int counter = 0;
            foreach (RoomConfig rc in extraObligRooms)
            {
                if (!IsRoomPlanned(rc))
                    counter++;
            }
            return counter;
        }

        /// <summary>
        /// Does the same as CountExtraObligRoomsNotBuilt, but over obligatory Secret configs of any
        /// layer.
        /// </summary>
        public int CountSecretObligRoomsNotBuilt()
        {
            if (secretObligRooms == null)
                FindSecretObligRooms();

            int counter = 0;
            foreach (RoomConfig rc in secretObligRooms)
            {
                if (!IsRoomPlanned(rc))
                    counter++;
            }
            return counter;
        }

        /// <summary>
        /// Drops the whole snapshot history and forces a garbage collection. Call it only when no
        /// TakeSnapshot or RollBack will follow.
        /// </summary>
        public void DeleteSnapshots()
        {
            snapshots = null;
            System.GC.Collect();
        }

        public void DeleteTempCorridors(RoomDisposition rd)
        {
            // Removes Temporal corridors whose previous-room door belongs to rd. The index
            // advances only when an element is kept, because RemoveAt shifts the next element into
            // position i.
            int i = 0;
            while (i < corridors.Count)
            {
                CorridorDisposition cd = corridors[i];
                if (cd.assignment != CorridorAssignment.Temporal ||
                    cd.prevRoomDoor.roomDisposition != rd)
                {
                    i++;
                    continue;
                }

                corridors.RemoveAt(i);
            }
        }

        /// <summary>
        /// Uses the same index-stable removal as DeleteTempCorridors, applied to every Temporal
        /// corridor regardless of room.
        /// </summary>
        public void DeleteAllTempCorridors()
        {
            int i = 0;
            while (i < corridors.Count)
            {
                if (corridors[i].assignment != CorridorAssignment.Temporal)
                {
                    i++;
                    continue;
                }

                corridors.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns the first room whose config type is Final, or null when there is none.
        /// </summary>
        public RoomDisposition finalRoom
        {
            get
            {
                foreach (RoomDisposition rd in rooms)
                {
                    if (rd.config.type == RoomType.Final)
                        return rd;
                }
                return null;
            }
        }

        /// <summary>
        /// Index 0 is the earliest entry in rooms. Both accessors throw ArgumentOutOfRangeException
        /// while the list is empty, and firstRoom returns whatever Room object that entry currently
        /// holds.
        /// </summary>
        public Room firstRoom
        {
            get { return rooms[0].room; }
        }

        public RoomDisposition firstRoomDisp
        {
            get { return rooms[0]; }
        }

        /// <summary>
        /// Non-bent corridors are checked as one rectangle. For Bent corridors, a non-free first
        /// elbow is returned immediately, and the second elbow is checked only when the first is
        /// free.
        /// </summary>
        public CorridorStatus GetCorridorStatus(CorridorDisposition cd)
        {
            if (cd.assignment != CorridorAssignment.Bent)
                return CheckCorridor(cd);

            CorridorStatus status = CheckCorridor(cd, CorridorElbow.First);
            if (status.status != CorridorStatusId.Free)
                return status;

            return CheckCorridor(cd, CorridorElbow.Second);
        }

        /// <summary>
        /// Both lookups scan rooms linearly and return the first disposition whose config or built
        /// Room matches by reference, or null.
        /// </summary>
        public RoomDisposition GetRoomDispositionByConfig(RoomConfig roomConfig)
        {
            foreach (RoomDisposition room in rooms)
            {
                if (room.config == roomConfig)
                    return room;
            }
            return null;
        }

        public RoomDisposition GetRoomDispositionByRoom(Room room)
        {
            foreach (RoomDisposition rd in rooms)
            {
                if (rd.room == room)
                    return rd;
            }
            return null;
        }

        /// <summary>
        /// Groups MainPath Common rooms by assignedLayer, skipping layer 0, and shuffles each
        /// group. With no qualifying rooms the dictionary is empty, minLayer stays Int32.MaxValue
        /// and maxLayer stays 0. Example: layers 2, 2 and 5 give keys {2, 5}, minLayer 2 and
        /// maxLayer 5; layers 3 and 4 get no key.
        /// </summary>
        public Dictionary<int, List<RoomDisposition>> GetRoomsSortedByLayer(out int minLayer, out int maxLayer)
        {
            Dictionary<int, List<RoomDisposition>> roomsByLayer = new Dictionary<int, List<RoomDisposition>>();
            minLayer = Int32.MaxValue;
            maxLayer = 0;

            foreach (RoomDisposition rd in rooms)
            {
                if (rd.assignment != RoomAssignment.MainPath ||
                    rd.config.type != RoomType.Common)
                {
                    continue;
                }

                int layer = rd.assignedLayer;
                if (layer == 0)
                    continue;

                if (!roomsByLayer.ContainsKey(layer))
                    roomsByLayer[layer] = new List<RoomDisposition>();
                roomsByLayer[layer].Add(rd);

                if (layer < minLayer)
                    minLayer = layer;
                if (layer > maxLayer)
                    maxLayer = layer;
            }

            // Shuffling while iterating Keys is allowed because only list contents change, not the
            // dictionary itself.
            foreach (int layer in roomsByLayer.Keys)
                random.ShuffleList(roomsByLayer[layer]);

            return roomsByLayer;
        }

        /// <summary>
        /// Secret rooms are dropped unless includeSecret is set, and each flag in e removes one
        /// more category. Example: e = Extra | Final keeps only MainPath rooms that are not Final.
        /// The result is shuffled again on every call.
        /// </summary>
        public RoomDisposition[] GetRooms(ExcludeRooms e = ExcludeRooms.None, bool includeSecret = false)
        {
            List<RoomDisposition> filteredRooms = new List<RoomDisposition>();
            foreach (RoomDisposition rd in rooms)
            {
                if (rd.config.type == RoomType.Secret && !includeSecret)
                    continue;
                if ((e & ExcludeRooms.Extra) == ExcludeRooms.Extra &&
                    rd.assignment != RoomAssignment.MainPath)
                {
                    continue;
                }
                if ((e & ExcludeRooms.ZeroLayer) == ExcludeRooms.ZeroLayer &&
                    rd.assignedLayer == 0)
                {
                    continue;
                }
                if ((e & ExcludeRooms.SecretAttached) == ExcludeRooms.SecretAttached &&
                    IsAttachedSecretRooms(rd))
                {
                    continue;
                }
                if ((e & ExcludeRooms.NoDuplicates) == ExcludeRooms.NoDuplicates &&
                    rd.config.noDuplicates)
                {
                    continue;
                }
                if ((e & ExcludeRooms.Final) == ExcludeRooms.Final && rd.config.type == RoomType.Final)
                    continue;
                if ((e & ExcludeRooms.MainPath) == ExcludeRooms.MainPath && rd.assignment == RoomAssignment.MainPath)
                    continue;

                filteredRooms.Add(rd);
            }

            random.ShuffleList(filteredRooms);

            return filteredRooms.ToArray();
        }

        /// <summary>
        /// Computes the bounding box of all rooms plus MainPath and Bent corridors, each optionally
        /// converted to isometric space before comparing. Other corridor assignments never widen
        /// it. With no rooms and no such corridors, the infinities pass straight into MinMaxRect.
        /// </summary>
        public Rect GetRoomsAndCorridorsMinRect(bool isoMode)
        {
            float minLeft = Mathf.Infinity;
            float minBottom = Mathf.Infinity;
            float maxRight = Mathf.NegativeInfinity;
            float maxTop = Mathf.NegativeInfinity;
            foreach (RoomDisposition rd in rooms)
            {
                Rect r = rd.config.TranslatedRect(rd.pos);
                if (isoMode)
                    r = AngleHelper.RectToIso(r);
                if (r.xMin < minLeft)
                    minLeft = r.xMin;
                if (r.yMin < minBottom)
                    minBottom = r.yMin;
                if (r.xMax > maxRight)
                    maxRight = r.xMax;
                if (r.yMax > maxTop)
                    maxTop = r.yMax;
            }

            foreach (CorridorDisposition cd in corridors)
            {
                if (cd.assignment != CorridorAssignment.MainPath && cd.assignment != CorridorAssignment.Bent)
                    continue;

                Rect r = cd.rect;
                if (isoMode)
                    r = AngleHelper.RectToIso(r);
                if (r.xMin < minLeft)
                    minLeft = r.xMin;
                if (r.yMin < minBottom)
                    minBottom = r.yMin;
                if (r.xMax > maxRight)
                    maxRight = r.xMax;
                if (r.yMax > maxTop)
                    maxTop = r.yMax;
            }
            return Rect.MinMaxRect(minLeft, minBottom, maxRight, maxTop);
        }

        /// <summary>
        /// Computes room-only bounds in plain coordinates. Example: room rects (0,0)-(10,5) and
        /// (12,-3)-(20,4) give minLeft 0, minBottom -3, maxRight 20 and maxTop 5, so the result is
        /// Rect(0, -3, 20, 8).
        /// </summary>
        public Rect GetRoomsMinRect()
        {
            float minLeft = Mathf.Infinity;
            float minBottom = Mathf.Infinity;
            float maxRight = Mathf.NegativeInfinity;
            float maxTop = Mathf.NegativeInfinity;
            foreach (RoomDisposition rd in rooms)
            {
                Rect r = rd.config.TranslatedRect(rd.pos);
                if (r.xMin < minLeft)
                    minLeft = r.xMin;
                if (r.xMax > maxRight)
                    maxRight = r.xMax;
                if (r.yMin < minBottom)
                    minBottom = r.yMin;
                if (r.yMax > maxTop)
                    maxTop = r.yMax;
            }
            return new Rect(minLeft, minBottom, maxRight - minLeft, maxTop - minBottom);
        }

        /// <summary>
        /// Returns the configs that CountSecretObligRoomsNotBuilt would count, as an array in
        /// zone-config order.
        /// </summary>
        public RoomConfig[] GetSecretObligRoomsNotBuilt()
        {
            if (secretObligRooms == null)
                FindSecretObligRooms();

            List<RoomConfig> notBuilt = new List<RoomConfig>();
            foreach (RoomConfig rc in secretObligRooms)
            {
                if (!IsRoomPlanned(rc))
                    notBuilt.Add(rc);
            }
            return notBuilt.ToArray();
        }

        /// <summary>
        /// Finds an unused door area of rd that the corridor's end touches. The door edge must
        /// equal the corridor's facing side exactly, and the corridor's cross span must fit inside
        /// the door's point1 to point2 span.
        /// </summary>
        public DoorArea GetTouchedFreeDoorArea(RoomDisposition rd, CorridorDisposition cd)
        {
            DoorArea[] otherDoorAreas = GetUnusedDoorAreas(rd);
            Vector2 roomPos = rd.pos;
            MinMaxCoord cdMinMax;
            Orientation corridorOrientation;
            // MainPath corridors use their full rectangle and orientation. Any other assignment
            // uses only the second elbow's rectangle and orientation.
            if (cd.assignment == CorridorAssignment.MainPath)
            {
                cdMinMax = cd.GetMinMaxRectCoord(this);
                corridorOrientation = cd.orientation;
            }
            else
            {
                cdMinMax = cd.rect2MinMaxCoord;
                corridorOrientation = cd.secondElbowOrientation;
            }
            foreach (DoorArea da in otherDoorAreas)
            {
                if (!da.MatchCorridorOrientation(corridorOrientation))
                    continue;

                // Example for a Left door: room at (10,0) with area point1 (0,2) and point2 (0,6).
                // A corridor with xMax 10, yMin 3 and yMax 5 matches, because 10 == 10+0, 3 >= 2
                // and 5 <= 6.
                if (da.orientation == DoorOrientation.Left)
                {
                    if (cdMinMax.xMax == roomPos.x + da.point1.x &&
                        cdMinMax.yMin >= roomPos.y + da.point1.y &&
                        cdMinMax.yMax <= roomPos.y + da.point2.y)
                        return da;
                }
                else if (da.orientation == DoorOrientation.Right)
                {
                    if (cdMinMax.xMin == roomPos.x + da.point1.x &&
                        cdMinMax.yMin >= roomPos.y + da.point1.y &&
                        cdMinMax.yMax <= roomPos.y + da.point2.y)
                        return da;
                }
                else if (da.orientation == DoorOrientation.Top)
                {
                    if (cdMinMax.yMin == roomPos.y + da.point1.y &&
                        cdMinMax.xMin >= roomPos.x + da.point1.x &&
                        cdMinMax.xMax <= roomPos.x + da.point2.x)
                        return da;
                }
                else if (da.orientation == DoorOrientation.Bottom)
                {
                    if (cdMinMax.yMax == roomPos.y + da.point1.y &&
                        cdMinMax.xMin >= roomPos.x + da.point1.x &&
                        cdMinMax.xMax <= roomPos.x + da.point2.x)
                        return da;
                }
                else
                    throw new Exception("Wrong door orientation");
            }
            // Returns null when no unused area of matching orientation lines up.
            return null;
        }

        /// <summary>
        /// An area counts as used only if a MainPath or Bent corridor has a door with this exact
        /// disposition and area, so Temporal corridors leave it free. Decorative areas and
        /// obligatory areas flagged noCorridor are never returned.
        /// </summary>
        public DoorArea[] GetUnusedDoorAreas(RoomDisposition roomDisposition)
        {
            List<DoorArea> unusedAreas = new List<DoorArea>();
            foreach (DoorArea area in roomDisposition.config.doorAreas)
            {
                if (area.isDecorative)
                    continue;
                if (area.isObligatory && area.noCorridor)
                    continue;

                bool isUnused = true;
                foreach (CorridorDisposition cd in corridors)
                {
                    if (cd.assignment != CorridorAssignment.MainPath && cd.assignment != CorridorAssignment.Bent)
                        continue;

                    bool isFound = false;
                    foreach (DoorDisposition dd in cd.doors)
                    {
                        if (dd.roomDisposition == roomDisposition && dd.area == area)
                        {
                            isFound = true;
                            break;
                        }
                    }

                    if (isFound)
                    {
                        isUnused = false;
                        break;
                    }
                }

                if (isUnused)
                    unusedAreas.Add(area);
            }
            return unusedAreas.ToArray();
        }

        public DoorArea[] GetUnusedObligatoryDoors(RoomDisposition roomDisposition)
        {
            DoorArea[] unusedAreas = GetUnusedDoorAreas(roomDisposition);
            List<DoorArea> obligDoors = new List<DoorArea>();
            foreach (DoorArea da in unusedAreas)
            {
                // A non-obligatory area is dropped only when its obligState is NonObligatoryOpen.
                // Example: isObligatory false with any other obligState is still returned.
                if (!da.isObligatory && da.obligState == DoorObligState.NonObligatoryOpen)
                    continue;
                // Decorative areas were already excluded by GetUnusedDoorAreas. noCorridor areas
                // are removed here even when they are not obligatory.
                if (da.isDecorative)
                    continue;
                if (da.noCorridor)
                    continue;

                obligDoors.Add(da);
            }
            return obligDoors.ToArray();
        }

        /// <summary>
        /// Unlike GetUnusedDoorAreas, this filters nothing first, so decorative or noCorridor areas
        /// appear whenever a MainPath or Bent corridor references them.
        /// </summary>
        public DoorArea[] GetUsedDoorAreas(RoomDisposition roomDisposition)
        {
            List<DoorArea> usedArea = new List<DoorArea>();
            foreach (DoorArea area in roomDisposition.config.doorAreas)
            {
                bool isUsed = false;
                foreach (CorridorDisposition cd in corridors)
                {
                    if (cd.assignment != CorridorAssignment.MainPath && cd.assignment != CorridorAssignment.Bent)
                        continue;

                    foreach (DoorDisposition dd in cd.doors)
                    {
                        if (dd.roomDisposition == roomDisposition && dd.area == area)
                        {
                            isUsed = true;
                            break;
                        }
                    }

                    if (isUsed)
                        break;
                }

                if (isUsed)
                    usedArea.Add(area);
            }
            return usedArea.ToArray();
        }

        /// <summary>
        /// Gives the same answer as finalRoom != null.
        /// </summary>
        public bool hasFinalRoom
        {
            get
            {
                foreach (RoomDisposition rd in rooms)
                {
                    if (rd.config.type == RoomType.Final)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Examines only MainPath corridors whose previous-room door is on parentRoom, so corridor
        /// direction matters.
        /// </summary>
        public bool IsAttachedSecretRooms(RoomDisposition parentRoom)
        {
            foreach (CorridorDisposition cd in corridors)
            {
                if (cd.assignment == CorridorAssignment.MainPath &&
                    cd.prevRoomDoor.roomDisposition == parentRoom &&
                    cd.newRoomDoor.roomDisposition.config.type == RoomType.Secret)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tests the config's layer, not the disposition's assignedLayer, for rooms reached by
        /// MainPath corridors that leave parentRoom.
        /// </summary>
        public bool IsAttachedZeroLayerCommonRooms(RoomDisposition parentRoom)
        {
            foreach (CorridorDisposition cd in corridors)
            {
                if (cd.assignment != CorridorAssignment.MainPath ||
                    cd.prevRoomDoor.roomDisposition != parentRoom)
                {
                    continue;
                }

                RoomDisposition room = cd.newRoomDoor.roomDisposition;
                if (room.config.layer == 0 && room.config.type == RoomType.Common)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A Bent corridor is free only if both elbows are free; the second elbow is not checked
        /// when the first already collides.
        /// </summary>
        public bool IsCorridorFree(CorridorDisposition cd)
        {
            if (cd.assignment != CorridorAssignment.Bent)
                return (CheckCorridor(cd).status == CorridorStatusId.Free);

            if (CheckCorridor(cd, CorridorElbow.First).status != CorridorStatusId.Free)
                return false;
            if (CheckCorridor(cd, CorridorElbow.Second).status != CorridorStatusId.Free)
                return false;

            return true;
        }

        /// <summary>
        /// Returns true when every obligatory layer-0 Common or Secret config is planned, and also
        /// when there are none.
        /// </summary>
        public bool IsExtraObligRoomsBuilt()
        {
            if (extraObligRooms == null)
                FindExtraObligRooms();

            foreach(RoomConfig rc in extraObligRooms)
            {
                if (!IsRoomPlanned(rc))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds its cache inline on the first call, from obligatory configs with layer above 0.
        /// It returns true when that list is empty.
        /// </summary>
        public bool IsMainPathObligRoomsBuilt()
        {
            if (mainPathObligRooms == null)
            {
                List<RoomConfig> _mainPathObligRooms = new List<RoomConfig>();
                ZoneManager zm = ZoneManager.Instance;
                foreach(RoomConfig rc in zoneGenerator.zoneConfig.rooms)
                {
                    if (zoneGenerator.IsRoomObligatoryAndShouldBeAddedToZone(rc) && rc.layer > 0)
                        _mainPathObligRooms.Add(rc);
                }
                mainPathObligRooms = _mainPathObligRooms.ToArray();
            }
            
            foreach (RoomConfig rc in mainPathObligRooms)
            {
                if (!IsRoomPlanned(rc))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A config is planned if a placed room uses it by reference. When a preserved config
        /// exists and is placed, any config with its roomName also counts as planned. That test
        /// ignores the loop room, so it succeeds on the first room; an empty rooms list always
        /// yields false.
        /// </summary>
        public bool IsRoomPlanned(RoomConfig roomConfig)
        {
            foreach (RoomDisposition rd in rooms)
            {
                if (rd.config == roomConfig || (preservedRoomConfig != null && 
                    (roomConfig.roomName == preservedRoomConfig.roomName && IsPreservedRoomPlaced())))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks by reference whether the preserved config is among placed rooms; returns false
        /// when there is no preserved config.
        /// </summary>
        public bool IsPreservedRoomPlaced()
        {
            if (preservedRoomConfig == null)
                return false;

            foreach (RoomDisposition rd in rooms)
            {
                if (rd.config == preservedRoomConfig)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Rooms are tested first with the requested gap, then corridors. skipDoor is dereferenced
        /// for every corridor, so it must be non-null whenever corridors exist.
        /// </summary>
        public bool IsTileOccupied(int x, int y, int minGapBetweenTileAndRooms, DoorDisposition skipDoor, RoomDisposition skipRoom = null)
        {
            RoomDisposition _;
            if (IsTileIntersectsWithRooms(x, y, minGapBetweenTileAndRooms, skipRoom, out _))
                return true;
            
            return IsTileIntersectsWithCorridors(x, y, skipDoor);
        }

        /// <summary>
        /// Performs the same check but reports the blocking room. occupiedByRoom stays null when
        /// only a corridor blocks the tile.
        /// </summary>
        public bool IsTileOccupied(int x, int y, int minGapBetweenTileAndRooms, DoorDisposition skipDoor, RoomDisposition skipRoom, out RoomDisposition occupiedByRoom)
        {
            if (IsTileIntersectsWithRooms(x, y, minGapBetweenTileAndRooms, skipRoom, out occupiedByRoom))
                return true;
            
            return IsTileIntersectsWithCorridors(x, y, skipDoor);
        }

        /// <summary>
        /// Searches from the end, so it returns the most recently added MainPath room, or null when
        /// there is none.
        /// </summary>
        public RoomDisposition lastMainPathRoom
        {
            get
            {
                if (rooms.Count == 0)
                    return null;

                for (int i = rooms.Count - 1; i >= 0; i--)
                {
                    RoomDisposition rd = rooms[i];
                    if (rd.assignment == RoomAssignment.MainPath)
                        return rd;
                }
                return null;
            }
        }

        /// <summary>
        /// Counts MainPath rooms of Common type, layer-0 rooms included.
        /// </summary>
        public int mainPathCommonRoomsCount
        {
            get
            {
                int result = 0;
                foreach (RoomDisposition rd in rooms)
                {
                    if (rd.assignment == RoomAssignment.MainPath &&
                        rd.config.type == RoomType.Common)
                    {
                        result++;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Overwrites the counters and the rooms and corridors lists from the snapshot, and asks
        /// each config set to restore its own part. pathRoomsCount, the rollback counters, the
        /// obligatory caches and the proximity cache stay unchanged.
        /// </summary>
        public void RestoreSnapshot(ZoneGenerationSnapshot snapshot)
        {
            planned0LayerRoomsCounter = snapshot.planned0LayerRoomsCounter;
            plannedExtraRoomsCounter = snapshot.plannedExtraRoomsCounter;
            plannedSecretRoomsCounter = snapshot.plannedSecretRoomsCounter;
            rooms = snapshot.rooms;
            corridors = snapshot.corridors;
            mainPathRoomConfigSet.RestoreSnapshot(snapshot.mainPathRoomConfigSet);

            if (secretRoomConfigSet != null)
            {
                secretRoomConfigSet.RestoreSnapshot(snapshot.secretRoomConfigSet);
            }
        }

        /// <summary>
        /// Every call clears the rooms-added counter. Example with a limit of 3: calls 1 to 3 are
        /// small, call 4 is large and resets the tally, and call 5 is small again. It returns false
        /// only when the small step it ends up using finds fewer than two snapshots.
        /// </summary>
        public bool RollBack()
        {
            beforeRollbackRoomAddCounter = 0;
            if (beforeLargeRollBackCounter < ZoneGenerationManager.Instance.maxSmallRollbacksBeforeLarge)
                return PerformSmallRollback();

            return PerformLargeRollback();
        }

        /// <summary>
        /// Appends a snapshot built from this state to the end of the history.
        /// </summary>
        public void TakeSnapshot()
        {
            snapshots.Add(new ZoneGenerationSnapshot(this));
        }

        /// <summary>
        /// Scans every tile of the chosen rectangle, excluding max edges, and returns the first
        /// occupied tile with its blocking room, keeping a gap of 1 around rooms. The previous room
        /// is skipped for non-bent corridors and for the first elbow, but is tested for the second
        /// elbow.
        /// </summary>
        CorridorStatus CheckCorridor(CorridorDisposition cd, CorridorElbow elbow = CorridorElbow.First)
        {
			int gap = 1;

            RoomDisposition skipRoomAsFirst = null;
            if (cd.assignment != CorridorAssignment.Bent || elbow == CorridorElbow.First)
                skipRoomAsFirst = cd.prevRoomDoor.roomDisposition;

            MinMaxCoord minMax;
            if (cd.assignment != CorridorAssignment.Bent)
                minMax = cd.GetMinMaxRectCoord(this);
            else if (elbow == CorridorElbow.First)
                minMax = cd.rect1MinMaxCoord;
            else
                minMax = cd.rect2MinMaxCoord;

            RoomDisposition occupiedByRoom = null;
            if (cd.assignment != CorridorAssignment.Bent || elbow == CorridorElbow.First)
            {
                // Without a new-room door there is no end to orient by, so tiles are scanned in
                // plain x-then-y order.
                if (cd.newRoomDoor == null)
                {
                    for (int x=minMax.xMin; x<minMax.xMax; x++)
                    {
                        for (int y=minMax.yMin; y<minMax.yMax; y++)
                        {
                            if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                            {
                                return new CorridorStatus(cd.assignment != CorridorAssignment.Bent ? 
                                    CorridorStatusId.Intersecting : CorridorStatusId.FirstElbowIntersecting, 
                                    occupiedByRoom, x, y);
                            }
                        }
                    }
                }
                else if (cd.direction == LineDir.Horizontal)
                {
                    // Horizontal corridor
                    if (cd.newRoomDoor.point1.x == minMax.xMax)  // right-handed corridor
                    {
                        // In each oriented branch the scan starts at the end opposite the new-room
                        // door's point1 and moves toward it. The reported tile is therefore the
                        // blocked one nearest that starting end.
                        for (int x=minMax.xMin; x<minMax.xMax; x++)
                        {
                            for (int y=minMax.yMin; y<minMax.yMax; y++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(cd.assignment != CorridorAssignment.Bent ? 
                                        CorridorStatusId.Intersecting : CorridorStatusId.FirstElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                    else    // left-handed corridor
                    {
                        // Mirrors the ascending scan: x runs from xMax-1 down to xMin because the
                        // new-room door is not at xMax.
                        for (int x=minMax.xMax-1; x>=minMax.xMin; x--)
                        {
                            for (int y=minMax.yMin; y<minMax.yMax; y++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(cd.assignment != CorridorAssignment.Bent ? 
                                        CorridorStatusId.Intersecting : CorridorStatusId.FirstElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Vertical corridor
                    if (cd.newRoomDoor.point1.y == minMax.yMax)  // top corridor
                    {
                        for (int y=minMax.yMin; y<minMax.yMax; y++)
                        {
                            for (int x=minMax.xMin; x<minMax.xMax; x++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(cd.assignment != CorridorAssignment.Bent ? 
                                        CorridorStatusId.Intersecting : CorridorStatusId.FirstElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                    else    // bottom corridor
                    {
                        // Vertical counterpart of the descending scan: y runs downward because the
                        // new-room door is not at yMax.
                        for (int y=minMax.yMax-1; y>=minMax.yMin; y--)
                        {
                            for (int x=minMax.xMin; x<minMax.xMax; x++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(cd.assignment != CorridorAssignment.Bent ? 
                                        CorridorStatusId.Intersecting : CorridorStatusId.FirstElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                }
            }
            else
            {   // second elbow
                // The second elbow uses its own direction and rect2 bounds and reports
                // SecondElbowIntersecting. Here newRoomDoor must be set, since it is read without
                // a null check.
                if (cd.secondElbowDirection == LineDir.Horizontal)
                {
                    // Horizontal corridor
                    if (cd.newRoomDoor.point1.x == minMax.xMax)  // right-handed corridor
                    {
                        for (int x=minMax.xMin; x<minMax.xMax; x++)
                        {
                            for (int y=minMax.yMin; y<minMax.yMax; y++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(CorridorStatusId.SecondElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                    else    // left-handed corridor
                    {
                        for (int x=minMax.xMax-1; x>=minMax.xMin; x--)
                        {
                            for (int y=minMax.yMin; y<minMax.yMax; y++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(CorridorStatusId.SecondElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Vertical corridor
                    if (cd.newRoomDoor.point1.y == minMax.yMax)  // top corridor
                    {
                        for (int y=minMax.yMin; y<minMax.yMax; y++)
                        {
                            for (int x=minMax.xMin; x<minMax.xMax; x++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(CorridorStatusId.SecondElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                    else    // bottom corridor
                    {
                        for (int y=minMax.yMax-1; y>=minMax.yMin; y--)
                        {
                            for (int x=minMax.xMin; x<minMax.xMax; x++)
                            {
                                if (IsTileOccupied(x, y, gap, cd.prevRoomDoor, skipRoomAsFirst, out occupiedByRoom))
                                {
                                    return new CorridorStatus(CorridorStatusId.SecondElbowIntersecting, 
                                        occupiedByRoom, x, y);
                                }
                            }
                        }
                    }
                }
            }

            // Reached only when no tile in the scanned rectangle is occupied.
            return new CorridorStatus();
        }

        /// <summary>
        /// Filters zone-config rooms in config order. The result is cached in extraObligRooms and
        /// never refreshed.
        /// </summary>
        void FindExtraObligRooms()
        {
            List<RoomConfig> _extraObligRooms = new List<RoomConfig>();
            ZoneManager zm = ZoneManager.Instance;
            foreach(RoomConfig rc in zoneGenerator.zoneConfig.rooms)
            {
                if (zoneGenerator.IsRoomObligatoryAndShouldBeAddedToZone(rc) && rc.layer == 0)
                {
                    if (rc.type == RoomType.Common || rc.type == RoomType.Secret)
                        _extraObligRooms.Add(rc);
                }
            }
            extraObligRooms = _extraObligRooms.ToArray();
        }

        /// <summary>
        /// Keeps obligatory Secret configs of any layer, unlike the extra list, which also requires
        /// layer 0.
        /// </summary>
        void FindSecretObligRooms()
        {
            List<RoomConfig> _secretObligRooms = new List<RoomConfig>();
            ZoneManager zm = ZoneManager.Instance;
            foreach(RoomConfig rc in zoneGenerator.zoneConfig.rooms)
            {
                if (zoneGenerator.IsRoomObligatoryAndShouldBeAddedToZone(rc) && rc.type == RoomType.Secret)
                    _secretObligRooms.Add(rc);
            }
            secretObligRooms = _secretObligRooms.ToArray();
        }

        /// <summary>
        /// Tests containment with max edges excluded. With broaden set, the rectangle grows by one
        /// tile at both ends along dir, not across it. Example: a horizontal rect with xMin 5 and
        /// width 4 (xMax 9) becomes xMin 4 to xMax 10, so x 4 and 9 now hit while 10 still does
        /// not.
        /// </summary>
        bool IsTileIntersectsRect(int x, int y, Rect r, LineDir dir, bool broaden)
        {
            int g = 1;
            if (broaden)
            {
                if (dir == LineDir.Horizontal)
                    r = new Rect(r.xMin-g, r.yMin, r.width+(g * 2), r.height);
                else
                    r = new Rect(r.xMin, r.yMin-g, r.width, r.height+(g * 2));
            }
            return (x >= r.xMin && x < r.xMax && 
                y >= r.yMin && y < r.yMax);
        }

        /// <summary>
        /// Ignores any corridor leaving the same room through the same door area as skipDoor,
        /// including the corridor being checked if it is already listed. Non-bent corridors are
        /// broadened unless they are ZoneEntry; bent ones are broadened on both elbows.
        /// </summary>
        bool IsTileIntersectsWithCorridors(int x, int y, DoorDisposition skipDoor)
        {
            foreach (CorridorDisposition cd in corridors)
            {
                if (cd.prevRoomDoor.roomDisposition == skipDoor.roomDisposition &&
                    cd.prevRoomDoor.area == skipDoor.area)
                {
                    continue;
                }

                if (cd.assignment != CorridorAssignment.Bent)
                {
                    if (!IsTileIntersectsRect(x, y, cd.rect, cd.direction, 
                        cd.assignment != CorridorAssignment.ZoneEntry) )
                    {
                        continue;   // no intersection
                    }
                    return true;
                }

                if (IsTileIntersectsRect(x, y, cd.rect1, cd.direction, true) || 
                    IsTileIntersectsRect(x, y, cd.rect2, cd.secondElbowDirection, true))
                {
                    return true;
                }

                // A bent corridor also blocks the 3x3 block centred on its corner. Example: corner
                // (4,7) blocks x 3 to 5 and y 6 to 8.
                RoomCoord c = cd.cornerCoord;
                int cg = 1;
                for (int i = -cg; i <= cg; i++)
                {
                    for (int j = -cg; j <= cg; j++)
                    {
                        if (x == c.x + i && y == c.y + j)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Converts the tile into each room's local coordinates by subtracting the room position
        /// truncated to int, then lets the area apply gap g. Example: tile (12,8) against a room at
        /// (10,5) is tested as local (2,3). The first blocking room is reported.
        /// </summary>
        bool IsTileIntersectsWithRooms(int x, int y, int g, RoomDisposition skipRoom, out RoomDisposition occupiedByRoom)
        {
            occupiedByRoom = null;
            foreach (RoomDisposition rd in rooms)
            {
                if (skipRoom != null && rd == skipRoom)
                    continue;

                int posX = (int)rd.pos.x;
                int posY = (int)rd.pos.y;

                if (rd.config.area.IsTileOccupied(x - posX, y - posY, g))
                {
                    occupiedByRoom = rd;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs at least two snapshots; it restores the second-to-last and drops the last.
        /// Example: [s0,s1,s2] restores s1 and leaves [s0,s1], so the restored state is again the
        /// newest entry.
        /// </summary>
        bool PerformSmallRollback()
        {
            if (snapshots.Count < 2)
                return false;

            RestoreSnapshot( snapshots[snapshots.Count - 2] );
            snapshots.RemoveAt(snapshots.Count - 1);
            rollbackCounter++;
            beforeLargeRollBackCounter++;
            return true;
        }

        /// <summary>
        /// Steps back by a share of the history set by largeRollbackPart. Example: 10 snapshots
        /// with part 3 give numRemove 3, so it restores snapshots[6] and removes indices 7 to 9.
        /// With fewer snapshots than the part, the small rollback runs instead and the tally is not
        /// reset.
        /// </summary>
        bool PerformLargeRollback()
        {
            int numRemove = snapshots.Count / ZoneGenerationManager.Instance.largeRollbackPart;
            if (numRemove == 0)
                return PerformSmallRollback();

            RestoreSnapshot( snapshots[snapshots.Count - numRemove - 1] );
            snapshots.RemoveRange(snapshots.Count - numRemove, numRemove);
            rollbackCounter++;
            largeRollbackCounter++;
            beforeLargeRollBackCounter = 0;
            return true;
        }

        /// <summary>
        /// The path length is drawn before the main-path set plans its per-layer counts from it;
        /// the planning call's return value is not kept here. The secret set is created only for a
        /// non-empty array.
        /// </summary>
        public ZoneGenerationState(ZoneGenerator zoneGenerator, RoomConfig[] commonRoomConfigs, RoomConfig[] secretRoomConfigs, int desiredZeroLayerRoomCount, 
            ThreadRandom random, RoomConfig preservedRoomConfig)
        {
            this.zoneGenerator = zoneGenerator;
            this.random = random;
            this.preservedRoomConfig = preservedRoomConfig;

            pathRoomsCount = zoneGenerator.zoneConfig.RandPathRoomsCount(random);
            mainPathRoomConfigSet = new RoomConfigSet(commonRoomConfigs, this, random, 
                preservedRoomConfig, desiredZeroLayerRoomCount);
            mainPathRoomConfigSet.GetOptimalMainPathRoomCountForLayers(pathRoomsCount);

            if (secretRoomConfigs != null && secretRoomConfigs.Length > 0)
                secretRoomConfigSet = new RoomConfigSet(secretRoomConfigs, this, random, preservedRoomConfig, 0);
        }

        /// <summary>
        /// This cache is keyed only by the starting room reference and is never cleared. A repeated
        /// call with the same start returns the earlier array even after rooms or corridors change.
        /// </summary>
        RoomDisposition[] sortedRooms;
        RoomDisposition referenceRoom;
        /// <summary>
        /// Walks MainPath and Bent corridors breadth-first: level 0 is the start, and each next
        /// level holds connected rooms not already in any level. The walk stops at the first empty
        /// level. Levels are then flattened into an array sized to rooms.Count, so rooms never
        /// reached leave null entries at the end.
        /// </summary>
        public RoomDisposition[] GetRoomsSortedByProximity(RoomDisposition startingRoom)
        {
            if (referenceRoom != null && sortedRooms != null && referenceRoom == startingRoom)
                return sortedRooms;

            referenceRoom = startingRoom;

            Dictionary<int, List<RoomDisposition>> roomsByProximity = new Dictionary<int, List<RoomDisposition>>();
            roomsByProximity[0] = new List<RoomDisposition>();
            roomsByProximity[0].Add(startingRoom);
            // Example: if A links to B and C, and B links to D, the levels are [A], [B,C], [D],
            // []. The array becomes A, B, C, D followed by nulls.
            int level = 0;
            while (true)
            {
                List<RoomDisposition> rdl = roomsByProximity[level];
                if (rdl.Count == 0)
                    break;

                foreach (RoomDisposition rd in rdl)
                {
                    AddNearestRooms(level + 1, rd, roomsByProximity);
                }
                level++;
            }

            RoomDisposition[] rooms = new RoomDisposition[this.rooms.Count];
            level = 0;
            int j = 0;
            while (true)
            {
                // The final empty level is also a key, so this loop stops at the first missing key
                // after it.
                if (!roomsByProximity.ContainsKey(level))
                    break;

                foreach (RoomDisposition rd in roomsByProximity[level])
                    rooms[j++] = rd;

                level++;
            }

            sortedRooms = rooms;
            return rooms;
        }

        /// <summary>
        /// Orders corridors by the first room, in proximity order, that BelongsToRoom accepts, and
        /// Contains keeps each corridor only once. Corridors of every assignment are considered
        /// here.
        /// </summary>
        public CorridorDisposition[] GetCorridorsSortedByProximity(RoomDisposition startingRoom)
        {
            RoomDisposition[] rooms = GetRoomsSortedByProximity(startingRoom);
            List<CorridorDisposition> corridors = new List<CorridorDisposition>(this.corridors.Count);
            foreach (RoomDisposition rd in rooms)
            {
                foreach (CorridorDisposition cd in this.corridors)
                {
                    if (cd.BelongsToRoom(rd) && !corridors.Contains(cd))
                        corridors.Add(cd);
                }
            }
            return corridors.ToArray();
        }

        /// <summary>
        /// Records the level in each newly found room's buildOrder; the start room's buildOrder is
        /// not set here. ContainsRoom checks every level, including the one being filled, so a room
        /// reachable from two rooms of one level is added once.
        /// </summary>
        void AddNearestRooms(int level, RoomDisposition room, Dictionary<int, List<RoomDisposition>> roomsByProximity)
        {
            if (!roomsByProximity.ContainsKey(level))
                roomsByProximity[level] = new List<RoomDisposition>();
            
            RoomDisposition[] connectedRooms = GetConnectedRooms(room);
            foreach (RoomDisposition rd in connectedRooms)
            {
                if (!ContainsRoom(roomsByProximity, rd))
                {
                    rd.buildOrder = level;
                    roomsByProximity[level].Add(rd);
                }
            }
        }

        /// <summary>
        /// Searches linearly across all levels' lists.
        /// </summary>
        bool ContainsRoom(Dictionary<int, List<RoomDisposition>> roomsByProximity, RoomDisposition room)
        {
            foreach (var kvp in roomsByProximity)
            {
                if (kvp.Value.Contains(room))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Each door of a MainPath or Bent corridor that sits on room contributes the room behind
        /// the opposite door. A room linked by several corridors therefore appears several times.
        /// </summary>
        RoomDisposition[] GetConnectedRooms(RoomDisposition room)
        {
            List<RoomDisposition> connectedRooms = new List<RoomDisposition>();
            foreach (CorridorDisposition cd in corridors)
            {
                if (cd.assignment != CorridorAssignment.MainPath && cd.assignment != CorridorAssignment.Bent)
                    continue;

                foreach (DoorDisposition dd in cd.doors)
                {
                    if (dd.roomDisposition == room)
                        connectedRooms.Add(cd.GetOppositeDoor(dd).roomDisposition);
                }
            }
            return connectedRooms.ToArray();
        }
    }
}
