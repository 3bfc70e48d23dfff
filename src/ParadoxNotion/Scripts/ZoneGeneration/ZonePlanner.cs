/*
 * Plans a zone as room and corridor dispositions stored in a shared ZoneGenerationState. It places
 * a first room at the origin, grows a main path of common rooms ending in a final room, hangs
 * secret and extra rooms off free doors, and then links non-main-path rooms to their neighbours
 * with additional corridors. Plan and Replan drive these stages: the main path is planned with
 * snapshot rollbacks, and the secondary stages are handed to FrameSeparatedCode. Every room
 * placement goes through FindNewRoomPosition, which slides a candidate room away from a parent
 * door along one axis until a straight corridor and a free footprint are found. The counters on
 * the state tie the stages together, and ThreadRandom shuffles most candidate lists, so the search
 * order depends on the random sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;

namespace ZoneGeneration
{
    /// <summary>
    /// Each instance works on one ZoneGenerationState. The count fields and finalRoomConfigs are
    /// filled only by Plan or Replan, so the private stages assume one of those two entry points
    /// has already run.
    /// </summary>
    public class ZonePlanner
    {
        private ZoneConfig zoneConfig;
        private ZoneGenerator zoneGenerator;
        private ZoneGenerationState state;
        /// <summary>
        /// Target number of main path common rooms. Plan copies it from the state, while Replan
        /// draws it from the zone config and can raise it to 1 so that a preserved common room has
        /// somewhere to go.
        /// </summary>
        private int pathRoomsCount;
        /// <summary>
        /// Number of extra rooms wanted, drawn from the zone config. PlanExtraRooms and
        /// PlanRemainingExtraRooms compare it with state.plannedExtraRoomsCounter.
        /// </summary>
        private int extraRoomsCount;
        /// <summary>
        /// Number of secret rooms wanted. CountSecretRoomsToBuild raises the shortfall to the
        /// number of secret obligatory rooms still missing.
        /// </summary>
        private int secretRoomsCount;
        /// <summary>
        /// Number of 0-layer rooms wanted. Plan and Replan raise it to oblig0LayerRoomCount when
        /// that value is larger.
        /// </summary>
        private int zeroLayerRoomsCount;
        /// <summary>
        /// Shuffled final room candidates, with a preserved final config placed first. An empty
        /// array makes the zone consist of the first room only.
        /// </summary>
        private RoomConfig[] finalRoomConfigs;
        private RoomConfig preservedRoomConfig; // This room configuration MUST be included in zone
        private ThreadRandom random;
        private ThreadLogger logger;

        /// <summary>
        /// Selects the config pool AttachExtraRoom draws from. MatchLayer uses the extra rooms for
        /// the parent, ZeroLayer uses the 0-layer pool, and AnyLayer uses the any-layer pool and
        /// stamps the new room with layer 0.
        /// </summary>
        private enum ExtraRoomAttachMode { MatchLayer, ZeroLayer, AnyLayer }
        private enum ShiftAxis { X, Y }

        /// <summary>
        /// Describes the positions along one axis at which FindNewRoomPosition tries a new room
        /// beyond a parent door. Start leaves a gap after the parent's door side, end leaves the
        /// same gap past the bounding rectangle of all planned rooms, and direction (+1 or -1) is
        /// the stepping sense.
        /// </summary>
        private struct NewRoomAxialShift
        {
            public ShiftAxis axis;
            public int direction;
            public int start;
            public int end;

            /// <summary>
            /// Example: a Top door on a parent at y 0 with rect.yMax 10, a gap of 3 and a rooms
            /// rectangle with yMax 40 gives axis Y, direction +1, start 13 and end 43. A room
            /// beyond end lies past everything already planned.
            /// </summary>
            public NewRoomAxialShift(RoomDisposition prevRoomDisp, DoorArea prevRoomDoorArea,
                RoomConfig newRoomConfig, ZoneGenerationState state, int gapBetweenRooms)
            {
                var prevRoomDoorOrient = prevRoomDoorArea.orientation;
                var prevRoomPosX = (int)prevRoomDisp.pos.x;
                var prevRoomPosY = (int)prevRoomDisp.pos.y;
                var prevRoomRect = prevRoomDisp.config.rect;
                var existRoomsRect = state.GetRoomsMinRect();
                // For Top and Right doors the start is measured from the parent's far edge
                // (position plus rect max). For Bottom and Left doors the new room's own height or
                // width is subtracted, so that its near edge sits the gap away from the parent's
                // position coordinate. Example: a Bottom door at parent y 0, new height 8 and gap
                // 3 gives start -11.
                if (prevRoomDoorOrient == DoorOrientation.Top)
                    start = prevRoomPosY + (int)prevRoomRect.yMax + gapBetweenRooms;
                else if (prevRoomDoorOrient == DoorOrientation.Bottom)
                    start = prevRoomPosY - (int)newRoomConfig.rect.height - gapBetweenRooms;
                else if (prevRoomDoorOrient == DoorOrientation.Right)
                    start = prevRoomPosX + (int)prevRoomRect.xMax + gapBetweenRooms;
                else if (prevRoomDoorOrient == DoorOrientation.Left)
                    start = prevRoomPosX - (int)newRoomConfig.rect.width - gapBetweenRooms;
                else
                    throw new Exception("Wrong door orientation");
                // The final else covers only Left, because any other orientation has already
                // thrown. Example: a Bottom door with rooms rectangle yMin -20, new height 8 and
                // gap 3 gives end -31.
                if (prevRoomDoorOrient == DoorOrientation.Top)
                    end = (int)existRoomsRect.yMax + gapBetweenRooms;
                else if (prevRoomDoorOrient == DoorOrientation.Bottom)
                    end = (int)existRoomsRect.yMin - (int)newRoomConfig.rect.height - gapBetweenRooms;
                else if (prevRoomDoorOrient == DoorOrientation.Right)
                    end = (int)existRoomsRect.xMax + gapBetweenRooms;
                else
                    end = (int)existRoomsRect.xMin - (int)newRoomConfig.rect.width - gapBetweenRooms;
                // Right and Top step in the positive sense of X and Y, while Left and Bottom step
                // in the negative sense. The final line is reached only for Bottom.
                if (prevRoomDoorOrient == DoorOrientation.Right) { axis = ShiftAxis.X; direction = 1; return; }
                if (prevRoomDoorOrient == DoorOrientation.Left) { axis = ShiftAxis.X; direction = -1; return; }
                if (prevRoomDoorOrient == DoorOrientation.Top) { axis = ShiftAxis.Y; direction = 1; return; }
                axis = ShiftAxis.Y; direction = -1; return;
            }

            /// <summary>
            /// Only end is checked, and it is inclusive. With direction 1 and end 43, position 43
            /// passes and 44 fails. If start already lies beyond end, FindNewRoomPosition tries no
            /// position at all for that cross position.
            /// </summary>
            public bool IsPosWithinRange(int axialPos)
            {
                if (direction == 1)
                {
                    if (axialPos > end) return false;
                }
                else
                {
                    if (axialPos < end) return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Candidate target for an additional corridor. The intersection field is an absolute point
        /// used only to sort candidates nearest first: for straight corridors it is the target
        /// door's point1, and for bent corridors it is the elbow corner.
        /// </summary>
        private class ConnectingDoor
        {
            public RoomDisposition targetRoomDisp;
            public DoorArea targetDoorArea;
            public Vector2 intersection;
        }

        /// <summary>
        /// Result of one TryPlanMainPathRoom step. Planned means a room was added, Rollback means
        /// the state was rewound one snapshot and the previous room moved back, and BreakPath tells
        /// the main path loop to stop.
        /// </summary>
        private enum MainPathRoomPlanStatus { Planned, Rollback, BreakPath }

        /// <summary>
        /// Only stores references. Counts and final configs stay unset until Plan or Replan runs.
        /// </summary>
        public ZonePlanner(ZoneGenerator zoneGenerator, ZoneConfig zoneConfig, ZoneGenerationState state,
            ThreadRandom random, ThreadLogger logger, RoomConfig preservedRoomConfig = null)
        {
            this.zoneGenerator = zoneGenerator;
            this.zoneConfig = zoneConfig;
            this.state = state;
            this.preservedRoomConfig = preservedRoomConfig;
            this.random = random;
            this.logger = logger;
        }

        /// <summary>
        /// Entry point for a fresh zone. It picks counts and final configs, plans the main path,
        /// then runs the secret, extra, check and corridor stages. onFinish is called last, or
        /// immediately when the zone has no final room config.
        /// </summary>
        public void Plan(Action onFinish)
        {
            var zoneMan = ZoneManager.Instance;
            var zoneGenManager = ZoneGenerationManager.Instance;
            // The path room count comes from the state here, while the extra and secret counts are
            // drawn from the zone config.
            pathRoomsCount = state.pathRoomsCount;
            extraRoomsCount = zoneConfig.RandExtraRoomsCount(random);
            secretRoomsCount = zoneConfig.RandSecretRoomsCount(random);
            zeroLayerRoomsCount = zoneConfig.zeroLayerRooms;
            // This must run before PlanMainPath, because PlanFinalRoom reads finalRoomConfigs and
            // throws when it is empty.
            bool hasFinalConfigs = GetFinalRoomConfigs();
            // Obligatory number of 0-layer rooms overrides all other settings
            if (state.mainPathRoomConfigSet.oblig0LayerRoomCount > zeroLayerRoomsCount)
                zeroLayerRoomsCount = state.mainPathRoomConfigSet.oblig0LayerRoomCount;
            // Without a final config, the zone is just the first room plus whatever
            // FillObligatoryDoors hangs off it. Temporary corridors are deleted and onFinish runs
            // synchronously.
            if (!hasFinalConfigs)
            {
                if (zoneConfig.rooms.Length > 1)
                    logger.LogWarning("Zones having no final room configuration can consist only of the" +
                                      " first room. Additional rooms listed in configuration will be ignored.");
                RoomDisposition prevRoomDisp = PlanFirstRoom();
                FillObligatoryDoors(prevRoomDisp);
                state.DeleteAllTempCorridors();
                logger.Log("Zone having only the first room. First room built");
                onFinish.Invoke();
                return;
            }
            var stopwatch = Stopwatch.StartNew();
            // In debug mode PlanMainPath finishes later through a coroutine, so every following
            // stage lives inside its callback.
            PlanMainPath(() =>
            {
                stopwatch.Stop();
                logger.Log($"Planned {state.mainPathCommonRoomsCount} main path rooms." +
                           $" Took {(float)stopwatch.ElapsedMilliseconds / 1000} s");
                logger.Log($"There were {state.rollbackCounter} rollbacks ({state.largeRollbackCounter} large)");
                // No later stage in this class calls RollBack, so the main path snapshots are
                // dropped once the path is settled.
                state.DeleteSnapshots();
                state.DeleteAllTempCorridors();
                // The first argument is null when Config.maxThreads is positive and the generation
                // manager otherwise. The order matters: secret pass 1 can add helper extra rooms,
                // ObligRoomsCheck throws only after every room stage, and ConnectExtraRooms needs
                // all rooms to exist. The stopwatch lambdas bracket the secret and extra stages
                // for timing.
                new FrameSeparatedCode(Config.maxThreads > 0 ? null : zoneGenManager,
                    () =>
                    {
                        stopwatch.Reset();
                        stopwatch.Start();
                    },
                    PlanSecretRoomsPass0,
                    PlanExtraRooms,
                    PlanSecretRoomsPass1,
                    ObligRoomsCheck,
                    () =>
                    {
                        stopwatch.Stop();
                        logger.Log($"Finished planning extra and secret rooms." +
                                   $" Took {(float)stopwatch.ElapsedMilliseconds / 1000} s");
                    },
                    ConnectExtraRooms,
                    () =>
                    {
                        // In debug mode this pauses the editor through Debug.Break once planning
                        // and connecting are done, before onFinish.
                        if (zoneGenManager.debugMode)
                            UnityEngine.Debug.Break();
                    },
                    onFinish);
            });
        }

        /// <summary>
        /// Rebuilds a zone so that it includes the preserved room. It draws all counts fresh, runs
        /// the same stages as Plan, forcibly attaches the preserved config if no stage placed it,
        /// and finally binds the existing Room object to that config's disposition.
        /// </summary>
        public void Replan(Room preservedRoom, Action onFinish)
        {
            var zoneMan = ZoneManager.Instance;
            // Within this method the local zoneGenerator is the ZoneGenerationManager instance and
            // hides the field of the same name. The FrameSeparatedCode call below receives this
            // local.
            var zoneGenerator = ZoneGenerationManager.Instance;
            // Unlike Plan, the path count is drawn from the zone config rather than read from the
            // state.
            pathRoomsCount = zoneConfig.RandPathRoomsCount(random);
            extraRoomsCount = zoneConfig.RandExtraRoomsCount(random);
            zeroLayerRoomsCount = zoneConfig.zeroLayerRooms;
            // We need at least one main path room to host the preserved (attracted) room.
            // If there are no main path rooms and no extra rooms then we add one main path room.
            if (pathRoomsCount == 0 && extraRoomsCount == 0 && preservedRoomConfig != null &&
                preservedRoomConfig.type == RoomType.Common)
                pathRoomsCount = 1;
            secretRoomsCount = zoneConfig.RandSecretRoomsCount(random);
            // We need at least one secret room to host the preserved (attracted) room.
            // If there are no secret rooms then we add one secret room.
            if (secretRoomsCount == 0 && preservedRoomConfig != null && preservedRoomConfig.type == RoomType.Secret)
                secretRoomsCount = 1;
            bool hasFinalConfigs = GetFinalRoomConfigs();
            // Obligatory number of 0-layer rooms overrides all other settings
            if (state.mainPathRoomConfigSet.oblig0LayerRoomCount > zeroLayerRoomsCount)
                zeroLayerRoomsCount = state.mainPathRoomConfigSet.oblig0LayerRoomCount;
            if (!hasFinalConfigs)
            {
                if (zoneConfig.rooms.Length > 1)
                    logger.LogWarning("Zones having no final room configuration can consist only of the" +
                                      " first room. Additional rooms listed in configuration will be ignored.");
                RoomDisposition prevRoomDisp = PlanFirstRoom();
                FillObligatoryDoors(prevRoomDisp);
                state.DeleteAllTempCorridors();
                onFinish.Invoke();
                return;
            }

            PlanMainPath(() =>
            {
                logger.Log($"Planned {state.mainPathCommonRoomsCount} main path rooms");
                logger.Log($"There were {state.rollbackCounter} rollbacks ({state.largeRollbackCounter} large)");
                state.DeleteSnapshots();
                state.DeleteAllTempCorridors();
                // Unlike Plan, the stages are not bracketed by timing lambdas, and a final lambda
                // handles the preserved room before onFinish.
                new FrameSeparatedCode(zoneGenerator,
                    PlanSecretRoomsPass0,
                    PlanExtraRooms,
                    PlanSecretRoomsPass1,
                    ObligRoomsCheck,
                    ConnectExtraRooms,
                    () =>
                    {
                        // AttachPreservedRoomForcibly tries every non-final room and then the
                        // final room. A null result aborts the whole replan with an exception.
                        if (!state.IsPreservedRoomPlaced())
                        {
                            // Rebuild some roomDisp to incorporate preserved room. Otherwise all the doors
                            // leading to it will be inaccessible
                            if (AttachPreservedRoomForcibly() == null)
                                throw new Exception("Could not attach preserved room. Quitting.");
                        }

                        // A hack. Due to the nature of RoomDisposition representation we can't
                        // just reuse preserved roomDisp. All other roomDisps in the zone are 
                        // fictitious and being just a representation of the final rooms.
                        // We need to create a new roomDisp (further in Zone constructor) and preserve links between
                        // AI points and other objects intact. So we basically just rename the
                        // preserved roomDisp roomDisp into the new roomDisp (further created in Zone constructor)
                        RoomDisposition prevRoomDisp = state.GetRoomDispositionByConfig(preservedRoomConfig);
                        if (prevRoomDisp == null)
                            throw new Exception("Preserved room not found after rebuilding zone. Quitting.");
                        // The disposition found by config receives the existing Room, and
                        // ConnectPreservedDoorsToRoom is given that same Room. Both happen before
                        // onFinish.
                        prevRoomDisp.room = preservedRoom;
                        state.ConnectPreservedDoorsToRoom(preservedRoom);
                        onFinish.Invoke();
                    });
            });
        }

        /// <summary>
        /// Builds a two-room test zone from the first two room configs and joins them with one bent
        /// corridor whose door orientations come from CorridorTestManager. No main path, extra
        /// rooms or final room are planned, and the method throws if no corridor fits.
        /// </summary>
        public void PlanZoneForCorridorTesting(Action onFinish)
        {
            var cfg = CorridorTestManager.Instance;
            var roomsToBuild = new RoomDisposition[2];
            bool built = false;
            CorridorDisposition firstCorridor = null;
            if (!cfg.minimalShift)
            {
                var shift = (Vector2)cfg.roomShift;
                for (int roomIdx = 0; roomIdx < 2; ++roomIdx)
                {
                    var roomConfig = zoneConfig.rooms[roomIdx];
                    var position = Vector2.zero;
                    if (roomIdx == 1)
                    {
                        var mainRoomRect = zoneConfig.rooms[0].rect;
                        var additionalRoomRect = zoneConfig.rooms[1].rect;
                        // The second room is placed diagonally from the first according to corDir.
                        // Example: TopRight with main room width 10 and height 8 and a shift of
                        // (2, 3) puts it at (12, 11). Left cases subtract the second room's width,
                        // and Bottom cases subtract its height.
                        switch (cfg.corDir)
                        {
                            case TestCorridorDir.TopLeft:
                            case TestCorridorDir.LeftTop:
                                position = new Vector2(-additionalRoomRect.width - shift.x, mainRoomRect.height + shift.y);
                                break;
                            case TestCorridorDir.BottomLeft:
                            case TestCorridorDir.LeftBottom:
                                position = new Vector2(-additionalRoomRect.width - shift.x, -additionalRoomRect.height - shift.y);
                                break;
                            case TestCorridorDir.TopRight:
                            case TestCorridorDir.RightTop:
                                position = new Vector2(mainRoomRect.width + shift.x, mainRoomRect.height + shift.y);
                                break;
                            case TestCorridorDir.BottomRight:
                            case TestCorridorDir.RightBottom:
                                position = new Vector2(mainRoomRect.width + shift.x, -additionalRoomRect.height - shift.y);
                                break;
                        }
                    }
                    var roomDisp = state.AddRoom(position, roomConfig, RoomAssignment.MainPath);
                    roomsToBuild[roomIdx] = roomDisp;
                }
                built = ConnectTwoRoomsWithBentCorridor(roomsToBuild[0], roomsToBuild[1],
                    cfg.BaseDoorOrientation, cfg.TargetDoorOrientation, out firstCorridor);
                if (!built)
                    throw new Exception("Cannot plan test zone with given corridor settings and room shift");
            }
            else
            {
                var mainRoomConfig = zoneConfig.rooms[0];
                var mainRoomPos = Vector2.zero;
                var mainRoomDisp = state.AddRoom(mainRoomPos, mainRoomConfig, RoomAssignment.MainPath);
                // Minimal shift mode starts the second room 3 tiles beside the main room at y 0
                // and then moves it step by step in the directions chosen below until a bent
                // corridor fits.
                Vector2 roomToBuildpos = Vector2.zero;
                var roomToBuildDirX = 1;
                var roomToBuildDirY = 1;
                var minimalShift = 3;
                var mainRoomRect = zoneConfig.rooms[0].rect;
                var additionalRoomRect = zoneConfig.rooms[1].rect;
                switch (cfg.corDir)
                {
                    case TestCorridorDir.TopLeft:
                    case TestCorridorDir.LeftTop:
                        roomToBuildpos = new Vector2(-additionalRoomRect.width - minimalShift, 0);
                        roomToBuildDirX = -1;
                        roomToBuildDirY = 1;
                        break;
                    case TestCorridorDir.BottomLeft:
                    case TestCorridorDir.LeftBottom:
                        roomToBuildpos = new Vector2(-additionalRoomRect.width - minimalShift, 0);
                        roomToBuildDirX = -1;
                        roomToBuildDirY = -1;
                        break;
                    case TestCorridorDir.TopRight:
                    case TestCorridorDir.RightTop:
                        roomToBuildpos = new Vector2(mainRoomRect.width + minimalShift, 0);
                        roomToBuildDirX = 1;
                        roomToBuildDirY = 1;
                        break;
                    case TestCorridorDir.BottomRight:
                    case TestCorridorDir.RightBottom:
                        roomToBuildpos = new Vector2(mainRoomRect.width + minimalShift, 0);
                        roomToBuildDirX = 1;
                        roomToBuildDirY = -1;
                        break;
                }
                var roomToBuidConfig = zoneConfig.rooms[1];
                var roomToBuidDisp = state.AddRoom(roomToBuildpos, roomToBuidConfig, RoomAssignment.MainPath);
                // Scans up to 100 by 100 offsets, with y varying fastest. Example: TopRight with
                // main width 10 tries (13, 0), (13, 1) … (13, 99), then (14, 0), and so on. The
                // first offset that connects is kept.
                for (int shiftStepX = 0; shiftStepX < 100; ++shiftStepX)
                {
                    for (int shiftStepY = 0; shiftStepY < 100; ++shiftStepY)
                    {
                        roomToBuidDisp.pos = new Vector2(roomToBuildpos.x + shiftStepX * roomToBuildDirX,
                            roomToBuildpos.y + shiftStepY * roomToBuildDirY);
                        built = ConnectTwoRoomsWithBentCorridor(mainRoomDisp, roomToBuidDisp, cfg.BaseDoorOrientation,
                            cfg.TargetDoorOrientation, out firstCorridor);
                        if (built)
                            break;
                    }

                    if (built)
                        break;
                }
            }

            if (!built)
                throw new Exception("Cannot plan test zone with given corridor settings and room shift");
            // The corridor is non-null here because ConnectTwoRoomsWithBentCorridor returns true
            // only after assigning the corridor it added.
            UnityEngine.Debug.Log($"Build corridor: H - {firstCorridor.horzElbowLength}, V - {firstCorridor.vertElbowLength}");
            onFinish.Invoke();
        }

        /// <summary>
        /// Links the new room to corridors that FindNewRoomPosition reported besides the main one.
        /// Only Temporal and ZoneEntry corridors get their prevRoomDoor pointed at the room, and a
        /// null array is a no-op.
        /// </summary>
        private void AssignRoomToCorridors(CorridorDisposition[] corridorDispositions, RoomDisposition roomDisp)
        {
            if (corridorDispositions == null)
                return;
            foreach (var corridor in corridorDispositions)
            {
                if (corridor.assignment == CorridorAssignment.Temporal ||
                    corridor.assignment == CorridorAssignment.ZoneEntry)
                    corridor.prevRoomDoor.roomDisposition = roomDisp;
            }
        }

        /// <summary>
        /// Tries each config of the chosen pool in order, and each of its paired doors in config
        /// order, and takes the first placement that yields a corridor. It registers the room, its
        /// corridors, the pool usage and the counters, and returns null when nothing fits. Callers
        /// run FillObligatoryDoors on the result themselves.
        /// </summary>
        private RoomDisposition AttachExtraRoom(RoomDisposition parentRoomDisp, DoorArea parentDoorArea,
            ExtraRoomAttachMode mode, bool mustBeTerminal = false)
        {
            RoomConfig[] extraConfigs;
            if (mode == ExtraRoomAttachMode.MatchLayer)
                extraConfigs = state.mainPathRoomConfigSet.GetExtraRooms(parentRoomDisp);
            else if (mode == ExtraRoomAttachMode.ZeroLayer)
                extraConfigs = state.mainPathRoomConfigSet.GetZeroLayerRooms();
            else
                extraConfigs = state.mainPathRoomConfigSet.GetAnyLayerRooms();
            // A null pool means there is nothing of this kind left to attach.
            if (extraConfigs == null)
                return null;
            foreach (var extraRoomConfig in extraConfigs)
            {
                var pairedDoors = GetPairDoors(parentDoorArea, extraRoomConfig);
                foreach (var pairedDoor in pairedDoors)
                {
                    CorridorDisposition newCorridor = null;
                    CorridorDisposition[] otherCorridors = null;
                    var position = FindNewRoomPosition(extraRoomConfig, parentRoomDisp,
                        pairedDoor, parentDoorArea, out newCorridor, out otherCorridors);
                    if (newCorridor == null)
                        continue;
                    // With mustBeTerminal, a placement is skipped when any of its extra corridors
                    // is Temporal. FillObligatoryDoors sets this flag.
                    if (mustBeTerminal && IsTempCorridors(otherCorridors))
                        continue;
                    // Usage is marked in the pool that matches the mode, so an any-layer room is
                    // not drawn again through the other pools' bookkeeping.
                    if (mode == ExtraRoomAttachMode.AnyLayer)
                        state.mainPathRoomConfigSet.MarkAnyLayerRoomAsUsed(extraRoomConfig);
                    else
                        state.mainPathRoomConfigSet.MarkNonMainPathRoomAsUsed(extraRoomConfig);
                    RoomAssignment roomAssignment = extraRoomConfig.type == RoomType.Secret ?
                        RoomAssignment.Secret : RoomAssignment.Extra;
                    var newRoomDisp = state.AddRoom(position, extraRoomConfig, roomAssignment);
                    // AnyLayer rooms are recorded as layer 0 regardless of their config layer,
                    // which is also why they count towards planned0LayerRoomsCounter.
                    newRoomDisp.assignedLayer = mode == ExtraRoomAttachMode.AnyLayer ? 0 : extraRoomConfig.layer;
                    newCorridor.newRoomDoor.roomDisposition = newRoomDisp;
                    state.AddCorridor(newCorridor);
                    AssignRoomToCorridors(otherCorridors, newRoomDisp);
                    state.AddSpecialCorridors(otherCorridors);
                    // Example: a layer-0 non-secret config increments both
                    // plannedExtraRoomsCounter and planned0LayerRoomsCounter. A secret config
                    // taken from the 0-layer pool (PlanExtraRooms adds missing secret obligatory
                    // rooms there) increments only plannedSecretRoomsCounter.
                    if (extraRoomConfig.type != RoomType.Secret)
                        state.plannedExtraRoomsCounter++;
                    else
                        state.plannedSecretRoomsCounter++;
                    if ((extraRoomConfig.layer == 0 || mode == ExtraRoomAttachMode.AnyLayer) &&
                        extraRoomConfig.type != RoomType.Secret)
                        state.planned0LayerRoomsCounter++;
                    return newRoomDisp;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the non-final rooms in the order GetRooms gives and tries the final room last.
        /// Returns the first successful placement, or null if none fits.
        /// </summary>
        private RoomDisposition AttachPreservedRoomForcibly()
        {
            RoomDisposition newRoomDisp = null;
            foreach (RoomDisposition prevRoomDisp in state.GetRooms(ExcludeRooms.Final))
            {
                newRoomDisp = TryAttachPreservedRoom(prevRoomDisp);
                if (newRoomDisp != null)
                    return newRoomDisp;
            }

            RoomDisposition finalRoom = state.finalRoom;
            if (finalRoom == null)
                return null;
            newRoomDisp = TryAttachPreservedRoom(finalRoom);
            return newRoomDisp;
        }

        /// <summary>
        /// Places a specific obligatory room behind a door. It is assigned Special, and unlike
        /// AttachExtraRoom it touches no config pool or counter.
        /// </summary>
        private RoomDisposition AttachRoom(RoomDisposition parentRoomDisp, DoorArea parentDoorArea, RoomConfig attachedRoom)
        {
            var pairedDoors = GetPairDoors(parentDoorArea, attachedRoom);
            foreach (var pairedDoor in pairedDoors)
            {
                CorridorDisposition newCorridor = null;
                CorridorDisposition[] otherCorridors = null;
                var position = FindNewRoomPosition(attachedRoom, parentRoomDisp,
                        pairedDoor, parentDoorArea, out newCorridor, out otherCorridors);
                if (newCorridor == null)
                    continue;
                var newRoomDisp = state.AddRoom(position, attachedRoom, RoomAssignment.Special);
                newRoomDisp.assignedLayer = attachedRoom.layer;
                newCorridor.newRoomDoor.roomDisposition = newRoomDisp;
                state.AddCorridor(newCorridor);
                AssignRoomToCorridors(otherCorridors, newRoomDisp);
                state.AddSpecialCorridors(otherCorridors);
                return newRoomDisp;
            }
            return null;
        }

        /// <summary>
        /// Same search as AttachExtraRoom but over the secret config set for this parent. It
        /// returns null when the set or its list is missing. It fills the new room's obligatory
        /// doors itself, so callers must not repeat that.
        /// </summary>
        private RoomDisposition AttachSecretRoom(RoomDisposition parentRoomDisp, DoorArea parentDoorArea)
        {
            if (state.secretRoomConfigSet == null)
                return null;
            var secretRoomConfigs = state.secretRoomConfigSet.GetSecretRooms(parentRoomDisp);
            if (secretRoomConfigs == null)
                return null;
            foreach (var secretRoom in secretRoomConfigs)
            {
                var pairedDoors = GetPairDoors(parentDoorArea, secretRoom);
                foreach (var pairedDoor in pairedDoors)
                {
                    CorridorDisposition newCorridor = null;
                    CorridorDisposition[] otherCorridors = null;
                    var position = FindNewRoomPosition(secretRoom, parentRoomDisp, pairedDoor,
                    parentDoorArea, out newCorridor, out otherCorridors);
                    if (newCorridor == null)
                        continue;
                    state.secretRoomConfigSet.MarkNonMainPathRoomAsUsed(secretRoom);
                    var newRoomDisp = state.AddRoom(position, secretRoom, RoomAssignment.Secret);
                    newCorridor.newRoomDoor.roomDisposition = newRoomDisp;
                    state.AddCorridor(newCorridor);
                    AssignRoomToCorridors(otherCorridors, newRoomDisp);
                    state.AddSpecialCorridors(otherCorridors);
                    FillObligatoryDoors(newRoomDisp);
                    state.plannedSecretRoomsCounter++;
                    return newRoomDisp;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every zone room config the generator marks as obligatory for this zone. The out
        /// array holds all of them, and the return value holds those not yet planned, or null when
        /// none are missing.
        /// </summary>
        private RoomConfig[] CheckObligRooms(out RoomConfig[] obligRooms)
        {
            var obligRoomsList = new List<RoomConfig>();
            var obligRoomsNotBuilt = new List<RoomConfig>();
            var zoneMan = ZoneManager.Instance;
            foreach (var roomConfig in zoneConfig.rooms)
            {
                if (!zoneGenerator.IsRoomObligatoryAndShouldBeAddedToZone(roomConfig))
                    continue;
                obligRoomsList.Add(roomConfig);
                if (!state.IsRoomPlanned(roomConfig))
                    obligRoomsNotBuilt.Add(roomConfig);
            }
            obligRooms = obligRoomsList.ToArray();
            return obligRoomsNotBuilt.Count == 0 ? null : obligRoomsNotBuilt.ToArray();
        }

        /// <summary>
        /// Tests every floor tile of the room's area, offset by (x0, y0), with IsTileOccupied using
        /// margin 3 and skipDoor. Non-floor tiles are ignored, so irregular room shapes may
        /// interlock. The first occupied tile rejects the position.
        /// </summary>
        private bool CheckRoomPosition(int x0, int y0, RoomConfig roomConfig, DoorDisposition skipDoor)
        {
            var rect = roomConfig.area;
            for (int i = 0; i < rect.width; ++i)
            {
                for (int j = 0; j < rect.height; ++j)
                {
                    if (!rect.IsFloor(i, j))
                        continue;
                    if (state.IsTileOccupied(x0 + i, y0 + j, 3, skipDoor))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Straight corridors are attempted for every room before any bent ones, and each pass is
        /// timed separately.
        /// </summary>
        private void ConnectExtraRooms()
        {
            var watch = Stopwatch.StartNew();
            watch.Start();
            ConnectExtraRoomsWithStraightCorridors();
            watch.Stop();
            logger.Log($"Connected extra rooms with straight corridors. Took {(float)watch.ElapsedMilliseconds / 1000} s");
            watch.Reset();
            watch.Start();
            ConnectExtraRoomsWithBentCorridors();
            watch.Stop();
            logger.Log($"Connected extra rooms with bent corridors. Took {(float)watch.ElapsedMilliseconds / 1000} s");
        }

        /// <summary>
        /// For each non-main-path room and each unused door in random order, tries candidates from
        /// GetIntersectingDoors nearest first and every segment pairing. The first bent corridor
        /// that passes the checks below is added as additional. At most one corridor is added per
        /// door, and rooms with dontAttachExtraCorridors are skipped on both ends.
        /// </summary>
        private void ConnectExtraRoomsWithBentCorridors()
        {
            foreach (RoomDisposition roomDisp in state.GetRooms(ExcludeRooms.MainPath))
            {
                if (roomDisp.config.dontAttachExtraCorridors)
                    continue;
                var doorAreas = state.GetUnusedDoorAreas(roomDisp);
                random.ShuffleArray<DoorArea>(doorAreas);
                foreach (var door in doorAreas)
                {
                    var connected = false;
                    var baseDoorSegments = GetDoorDispositionSet(door, roomDisp);
                    // Candidates arrive sorted by elbow corner distance, so shorter bent corridors
                    // are tried first.
                    var connectingDoors = GetIntersectingDoors(roomDisp, door);
                    foreach (var targRoom in connectingDoors)
                    {
                        foreach (var baseDoorSegment in baseDoorSegments)
                        {
                            var targetDoorSegments = GetDoorDispositionSet(targRoom.targetDoorArea, targRoom.targetRoomDisp);
                            foreach (var targetDoorSegment in targetDoorSegments)
                            {
                                var corridor = new CorridorDisposition(baseDoorSegment, targetDoorSegment, CorridorAssignment.Bent);
                                if (!corridor.IsBentValid())
                                    continue;
                                var corridorStat = state.GetCorridorStatus(corridor);
                                // Make sure we don't intersect two rooms and don't intersect third room with final elbow
                                if (corridorStat.status == CorridorStatusId.FirstElbowIntersecting)
                                    continue;
                                if (corridorStat.status == CorridorStatusId.SecondElbowIntersecting &&
                                    corridorStat.intersectingRoom != targRoom.targetRoomDisp)
                                    continue;
                                // Faultless corridor built!
                                corridor.isAdditional = true;
                                state.AddCorridor(corridor);
                                connected = true;
                                break;
                            }

                            if (connected)
                                break;
                        }

                        if (connected)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shuffles both rooms' doors of the given orientations and tries every segment pairing
        /// until a corridor is valid as a bent corridor and meets the minimum elbow lengths, adding
        /// that corridor to the state. No occupancy check is done here.
        /// </summary>
        private bool ConnectTwoRoomsWithBentCorridor(RoomDisposition baseRoomDisp, RoomDisposition targetRoomDisp, 
            DoorOrientation baseDoorOrientation, DoorOrientation targetDoorOrientation, out CorridorDisposition corridor)
        {
            corridor = null;
            var minBendCorHorzElbowLen = GetMinBentCorridorHorzElbowLength();
            var minBendCorVertElbowLen = GetMinBentCorridorVertElbowLength();
            var baseRoomDoors = baseRoomDisp.GetDoors(baseDoorOrientation);
            random.ShuffleArray(baseRoomDoors);
            bool built = false;
            foreach (var baseDoor in baseRoomDoors)
            {
                var baseDoorSegments = GetDoorDispositionSet(baseDoor, baseRoomDisp);
                foreach (var baseDoorSegment in baseDoorSegments)
                {
                    var targetRoomDoors = targetRoomDisp.GetDoors(targetDoorOrientation);
                    random.ShuffleArray(targetRoomDoors);
                    foreach (var targetDoor in targetRoomDoors)
                    {
                        var targetDoorSegments = GetDoorDispositionSet(targetDoor, targetRoomDisp);
                        foreach (var targetDoorSegment in targetDoorSegments)
                        {
                            // The out parameter is overwritten on every attempt, so after a false
                            // return it can hold the last rejected corridor. Callers must trust
                            // the bool, not a non-null corridor.
                            corridor = new CorridorDisposition(baseDoorSegment, targetDoorSegment, CorridorAssignment.Bent);
                            if (corridor.IsBentValid() && corridor.IsMinLength(minBendCorHorzElbowLen, minBendCorVertElbowLen))
                            {
                                state.AddCorridor(corridor);
                                built = true;
                                break;
                            }
                        }
                        if (built)
                            break;
                    }
                    if (built)
                        break;
                }
                if (built)
                    break;
            }
            return built;
        }

        /// <summary>
        /// Like the bent pass but with straight corridors to opposite-facing doors from
        /// GetConnectingDoors. The first base door segment that yields an acceptable corridor is
        /// added as additional, and at most one corridor is added per door.
        /// </summary>
        private void ConnectExtraRoomsWithStraightCorridors()
        {
            foreach (RoomDisposition roomDisp in state.GetRooms(ExcludeRooms.MainPath))
            {
                if (roomDisp.config.dontAttachExtraCorridors)
                    continue;
                var doorAreas = state.GetUnusedDoorAreas(roomDisp);
                random.ShuffleArray<DoorArea>(doorAreas);
                foreach (var door in doorAreas)
                {
                    var connected = false;
                    var baseDoorSegments = GetDoorDispositionSet(door, roomDisp);
                    var connectingDoors = GetConnectingDoors(roomDisp, door);
                    foreach (var targRoom in connectingDoors)
                    {
                        foreach (var baseDoorSegment in baseDoorSegments)
                        {
                            var corridor = CorridorDisposition.GetStraightCorridor(baseDoorSegment, 
                                targRoom.targetDoorArea, targRoom.targetRoomDisp);
                            if (corridor == null)
                                continue;
                            var corridorStat = state.GetCorridorStatus(corridor);
                            // A corridor is accepted unless its status is NotFree, and a NotFree
                            // status is still accepted when the blocking room is the target
                            // itself.
                            if (corridorStat.status != CorridorStatusId.NotFree ||
                                corridorStat.intersectingRoom == targRoom.targetRoomDisp)
                            {
                                corridor.isAdditional = true;
                                state.AddCorridor(corridor);
                                connected = true;
                                break;
                            }
                        }
                        if (connected)
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The shortfall is the wanted count minus the count already planned, raised to the number
        /// of secret obligatory rooms still missing. Example: 3 wanted, 1 planned and 4 obligatory
        /// missing gives 4.
        /// </summary>
        private int CountSecretRoomsToBuild()
        {
            var plannedNotBuild = secretRoomsCount - state.plannedSecretRoomsCounter;
            var obligNotBuild = state.CountSecretObligRoomsNotBuilt();
            if (plannedNotBuild < obligNotBuild)
                plannedNotBuild = obligNotBuild;
            return plannedNotBuild;
        }

        /// <summary>
        /// Attaches a room behind each unused obligatory door, then recurses into each new room, so
        /// chains of obligatory doors are filled depth first. A door that cannot be filled only
        /// logs a warning.
        /// </summary>
        private void FillObligatoryDoors(RoomDisposition roomDisp)
        {
            var unusedDoors = state.GetUnusedObligatoryDoors(roomDisp);
            foreach (var unusedDoor in unusedDoors)
            {
                RoomDisposition newRoomDisp = null;
                // A door naming an obligRoom gets exactly that room. Otherwise a Secret door gets
                // a secret room and any other door gets a matching-layer extra room that must be
                // terminal.
                if (unusedDoor.obligRoom != null)
                {
                    newRoomDisp = AttachRoom(roomDisp, unusedDoor, unusedDoor.obligRoom);
                }
                else
                    newRoomDisp = unusedDoor.obligState != DoorObligState.Secret ?
                        AttachExtraRoom(roomDisp, unusedDoor, ExtraRoomAttachMode.MatchLayer, true) :
                        AttachSecretRoom(roomDisp, unusedDoor);
                if (newRoomDisp == null)
                    logger.LogWarning($"Cannot use obligatory door ({unusedDoor.orientation})" +
                        $" by attaching extra room to \"{roomDisp.config.roomName}\"");
                else
                    FillObligatoryDoors(newRoomDisp);
            }
        }

        /// <summary>
        /// For every shuffled segment of the parent door and every shuffled cross position, steps
        /// the new room along the shift axis from start to end. The first position that has a free
        /// straight corridor and a free footprint is returned, with the corridor in the out
        /// parameter. otherCorridors is returned as null here.
        /// </summary>
        private Vector2 FindNewRoomPosition(
            RoomConfig newRoomConfig,
            RoomDisposition prevRoomDisp,
            DoorArea newRoomDoorArea,
            DoorArea prevRoomDoorArea,
            out CorridorDisposition corridor,
            out CorridorDisposition[] otherCorridors
        )
        {
            var testing = false;
            if (testing)
                logger.Log($"Testing room: {newRoomConfig.roomName} from {prevRoomDoorArea.orientation} of {prevRoomDisp.config.roomName}");
            corridor = null;
            otherCorridors = null;
            var prevRoomDoorSegments = GetDoorDispositionSet(prevRoomDoorArea, prevRoomDisp);
            bool placeIsFound = false;
            bool breakIt = false;
            // The shift gap equals the minimum corridor length, so the first candidate already
            // leaves the shortest allowed corridor between the two doors.
            var minGapBetweenRooms = GetMinCorridorLength(prevRoomDoorArea, newRoomDoorArea);
            var shiftAxis = new NewRoomAxialShift(prevRoomDisp, prevRoomDoorArea, newRoomConfig, state, minGapBetweenRooms);
            var newRoomX = 0;
            var newRoomY = 0;
            // Try to put the new room so that the doors of two rooms align
            foreach (var prevRoomDoorSegment in prevRoomDoorSegments)
            {
                // Cross positions fix the coordinate across the shift axis, so that the new door
                // area lines up with this parent door segment at different shift steps.
                foreach (var crossPos in GetNewRoomCrossPositions(prevRoomDoorSegment, newRoomDoorArea, newRoomConfig))
                {
                    bool posIsNotCorridorFree = false;
                    var shiftAxisStart = shiftAxis.start;
                    while (shiftAxis.IsPosWithinRange(shiftAxisStart))
                    {
                        if (shiftAxis.axis == ShiftAxis.X)
                        {
                            newRoomX = shiftAxisStart;
                            newRoomY = crossPos;
                        }
                        else
                        {
                            newRoomX = crossPos;
                            newRoomY = shiftAxisStart;
                        }
                        // A prefab override on the door area takes precedence over the room
                        // config's passage size. The same rule is used in every method that
                        // computes passage size or shift step.
                        var passageSize = newRoomDoorArea.prefabOverride != null ? newRoomDoorArea.prefabOverride.passageSize : 
                            newRoomConfig.GetDoorPassageSize(newRoomDoorArea.orientation);
                        var newDoorSegment = new DoorDisposition(prevRoomDoorSegment, newRoomDoorArea, newRoomX, newRoomY, passageSize);
                        var newCorridor = new CorridorDisposition(prevRoomDoorSegment, newDoorSegment, CorridorAssignment.Straight);
                        // A blocked corridor abandons this parent door segment entirely, not just
                        // this cross position. Moving the room further along the axis only
                        // lengthens the same straight corridor from the same segment.
                        if (!state.IsCorridorFree(newCorridor))
                        {
                            posIsNotCorridorFree = true;
                            break;
                        }
                        // The parent's door segment is passed as skipDoor, so the footprint check
                        // ignores the tiles of the door the corridor starts from.
                        if (CheckRoomPosition(newRoomX, newRoomY, newRoomConfig, prevRoomDoorSegment))
                        {
                            corridor = newCorridor;
                            placeIsFound = true;
                            breakIt = true;
                            break;
                        }
                        shiftAxisStart += shiftAxis.direction;
                    }
                    if (breakIt || posIsNotCorridorFree)
                        break;
                }
                if (breakIt)
                    break;
            }

            if (!placeIsFound && testing)
                logger.Log("Position not found");

            // Even on failure, the last tried coordinates are returned. Callers decide success
            // only by checking whether the corridor is null.
            return new Vector2(newRoomX, newRoomY);
        }

        /// <summary>
        /// Walks rooms from the newest to the oldest, skipping secret rooms, and attaches a final
        /// room to the first one that accepts it. Used doors may be reused here, and throws when no
        /// room accepts.
        /// </summary>
        private void ForciblyAttachFinalRoom()
        {
            RoomDisposition finalRoom = null;
            for (int roomIdx = state.rooms.Count - 1; roomIdx >= 0; --roomIdx)
            {
                var room = state.rooms[roomIdx];
                if (room.config.type == RoomType.Secret)
                    continue;
                finalRoom = PlanFinalRoom(room, true);
                if (finalRoom != null)
                    break;
            }

            if (finalRoom == null)
                throw new Exception("Final room cannot be attached! Quitting.");
        }

        /// <summary>
        /// Finds unused doors on other rooms that face the base door from the opposite side,
        /// overlap it by at least a passage width and lie at least the minimum corridor length
        /// away. These are the candidates for a straight additional corridor, sorted nearest first
        /// along the base door's direction.
        /// </summary>
        private ConnectingDoor[] GetConnectingDoors(RoomDisposition baseRoom, DoorArea baseDoor)
        {
            var connectingDoors = new List<ConnectingDoor>();
            foreach (RoomDisposition targRoom in state.GetRooms(ExcludeRooms.Final))
            {
                if (targRoom == baseRoom || targRoom.config.dontAttachExtraCorridors)
                    continue;
                var targRoomDoors = state.GetUnusedDoorAreas(targRoom);
                random.ShuffleArray(targRoomDoors);
                foreach (var targRoomDoor in targRoomDoors)
                {
                    var minCorLength = GetMinCorridorLength(baseDoor, targRoomDoor);
                    if (baseDoor.orientation == DoorOrientation.Top || baseDoor.orientation == DoorOrientation.Bottom)
                    {
                        if ((baseDoor.orientation == DoorOrientation.Top && targRoomDoor.orientation != DoorOrientation.Bottom) ||
                            (baseDoor.orientation == DoorOrientation.Bottom && targRoomDoor.orientation != DoorOrientation.Top))
                            continue;
                        var roomPos1 = baseDoor.point1 + baseRoom.pos;
                        var roomPos2 = baseDoor.point2 + baseRoom.pos;
                        var tarRoomPos1 = targRoomDoor.point1 + targRoom.pos;
                        var tarRoomPos2 = targRoomDoor.point2 + targRoom.pos;
                        var passageSize = baseDoor.prefabOverride != null ? baseDoor.prefabOverride.passageSize :
                            baseRoom.config.GetDoorPassageSize(baseDoor.orientation);
                        // Example: a base Top door spanning x 10 to 20 with passage size 4 rejects
                        // a target whose point2.x is below 14 or whose point1.x is above 16.
                        if (tarRoomPos2.x < roomPos1.x + passageSize || tarRoomPos1.x > roomPos2.x - passageSize)
                            continue;
                        // Example: a base Top door at y 10 with a minimum corridor length of 3
                        // needs the target door's point1 at y 13 or higher, so the room on the far
                        // side cannot be closer than the corridor allows.
                        if ((baseDoor.orientation == DoorOrientation.Top && tarRoomPos1.y < roomPos1.y + minCorLength) ||
                            (baseDoor.orientation == DoorOrientation.Bottom && tarRoomPos1.y > roomPos1.y - minCorLength))
                            continue;
                        connectingDoors.Add(new ConnectingDoor
                        {
                            targetRoomDisp = targRoom,
                            targetDoorArea = targRoomDoor,
                            intersection = targRoomDoor.point1 + targRoom.pos
                        });
                        continue;
                    }
                    if (baseDoor.orientation == DoorOrientation.Left || baseDoor.orientation == DoorOrientation.Right)
                    {
                        if ((baseDoor.orientation == DoorOrientation.Left && targRoomDoor.orientation != DoorOrientation.Right) ||
                            (baseDoor.orientation == DoorOrientation.Right && targRoomDoor.orientation != DoorOrientation.Left))
                            continue;
                        var roomPos1 = baseDoor.point1 + baseRoom.pos;
                        var roomPos2 = baseDoor.point2 + baseRoom.pos;
                        var tarRoomPos1 = targRoomDoor.point1 + targRoom.pos;
                        var tarRoomPos2 = targRoomDoor.point2 + targRoom.pos;
                        var passageSize = baseDoor.prefabOverride != null ? baseDoor.prefabOverride.passageSize :
                            baseRoom.config.GetDoorPassageSize(baseDoor.orientation);
                        if (tarRoomPos2.y < roomPos1.y + passageSize || tarRoomPos1.y > roomPos2.y - passageSize)
                            continue;
                        if ((baseDoor.orientation == DoorOrientation.Right && tarRoomPos1.x < roomPos1.x + minCorLength) ||
                            (baseDoor.orientation == DoorOrientation.Left && tarRoomPos1.x > roomPos1.x - minCorLength))
                            continue;
                        connectingDoors.Add(new ConnectingDoor
                        {
                            targetRoomDisp = targRoom,
                            targetDoorArea = targRoomDoor,
                            intersection = targRoomDoor.point1 + targRoom.pos
                        });
                        continue;
                    }
                    throw new Exception("Wrong door orientation");
                }
            }

            // Top sorts ascending y and Bottom descending y, while Right sorts ascending x and
            // Left descending x. Each ordering puts the target closest in front of the base door
            // first.
            if (baseDoor.orientation == DoorOrientation.Top)
                connectingDoors.Sort((a, b) => a.intersection.y.CompareTo(b.intersection.y));
            else if (baseDoor.orientation == DoorOrientation.Bottom)
                connectingDoors.Sort((a, b) => b.intersection.y.CompareTo(a.intersection.y));
            else if (baseDoor.orientation == DoorOrientation.Left)
                connectingDoors.Sort((a, b) => b.intersection.x.CompareTo(a.intersection.x));
            else // (baseDoor.orientation == DoorOrientation.Right)
                connectingDoors.Sort((a, b) => a.intersection.x.CompareTo(b.intersection.x));

            return connectingDoors.ToArray();
        }

        /// <summary>
        /// Splits a door area into every passage-sized segment the shift step allows, then shuffles
        /// them. Example: length 10, passage 4 and step 2 give offsets 0, 2, 4 and 6. A length that
        /// falls short of the passage by at least one step gives an empty set because of integer
        /// division.
        /// </summary>
        private DoorDisposition[] GetDoorDispositionSet(DoorArea doorArea, RoomDisposition roomDisp)
        {
            var passageSize = doorArea.prefabOverride != null ? doorArea.prefabOverride.passageSize : 
                roomDisp.config.GetDoorPassageSize(doorArea.orientation);
            var shiftStep = doorArea.prefabOverride != null ? doorArea.prefabOverride.shiftStep :
                roomDisp.config.GetDoorShiftStep(doorArea.orientation);
            int doorLen = doorArea.length;
            int setLen = 1 + (doorLen - passageSize) / shiftStep;
            var dispSet = new DoorDisposition[setLen];
            for (int index = 0; index < setLen; ++index)
                dispSet[index] = new DoorDisposition(doorArea, roomDisp, passageSize, index * shiftStep);
            random.ShuffleArray(dispSet);
            return dispSet;
        }

        /// <summary>
        /// Returns false when no final config is available, which Plan and Replan treat as a
        /// single-room zone.
        /// </summary>
        private bool GetFinalRoomConfigs()
        {
            finalRoomConfigs = GetRoomConfigsOfTypeIncludingPreserved(RoomType.Final, true);
            return finalRoomConfigs.Length != 0;
        }

        /// <summary>
        /// Finds unused doors on other rooms that are perpendicular to the base door and far enough
        /// away on both axes to host a bent corridor with the minimum elbow lengths. The elbow
        /// corner is recorded for sorting nearest first.
        /// </summary>
        private ConnectingDoor[] GetIntersectingDoors(RoomDisposition baseRoom, DoorArea baseDoor)
        {
            var minBendCorVertElbowLen = GetMinBentCorridorVertElbowLength();
            var minBendCorHorzElbowLen = GetMinBentCorridorHorzElbowLength();
            var connectingDoors = new List<ConnectingDoor>();
            foreach (RoomDisposition targRoom in state.GetRooms(ExcludeRooms.Final))
            {
                if (targRoom == baseRoom || targRoom.config.dontAttachExtraCorridors)
                    continue;
                var targRoomDoors = state.GetUnusedDoorAreas(targRoom);
                random.ShuffleArray(targRoomDoors);
                foreach (var targRoomDoor in targRoomDoors)
                {
                    Vector2 roomPos = Vector2.zero, tarRoomPos = Vector2.zero, intersection = Vector2.zero;
                    if (baseDoor.orientation == DoorOrientation.Top || baseDoor.orientation == DoorOrientation.Bottom)
                    {
                        if (targRoomDoor.orientation != DoorOrientation.Right && targRoomDoor.orientation != DoorOrientation.Left)
                            continue;
                        if (baseDoor.orientation == DoorOrientation.Top)
                        {
                            if (targRoomDoor.orientation == DoorOrientation.Right)
                            {
                                // Example: a base Top door whose point2 is (20, 10), with both
                                // minimums 6, accepts a Right door only if that door's point2 has
                                // x at most 14 and y at least 16. The corridor leaves upward and
                                // then turns left into it.
                                roomPos = baseDoor.point2 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point2 + targRoom.pos;
                                if (tarRoomPos.x > roomPos.x - minBendCorHorzElbowLen ||
                                    tarRoomPos.y < roomPos.y + minBendCorVertElbowLen)
                                    continue;
                            }
                            else
                            {
                                roomPos = baseDoor.point1 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point2 + targRoom.pos;
                                if (tarRoomPos.x < roomPos.x + minBendCorHorzElbowLen ||
                                    tarRoomPos.y < roomPos.y + minBendCorVertElbowLen)
                                    continue;
                            }
                        }
                        else
                        {
                            if (targRoomDoor.orientation == DoorOrientation.Right)
                            {
                                roomPos = baseDoor.point2 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point1 + targRoom.pos;
                                if (tarRoomPos.x > roomPos.x - minBendCorHorzElbowLen ||
                                    tarRoomPos.y > roomPos.y - minBendCorVertElbowLen)
                                    continue;
                            }
                            else
                            {
                                roomPos = baseDoor.point1 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point1 + targRoom.pos;
                                if (tarRoomPos.x < roomPos.x + minBendCorHorzElbowLen ||
                                    tarRoomPos.y > roomPos.y - minBendCorVertElbowLen)
                                    continue;
                            }
                        }
                        // For a vertical base door, the corner is at the base door's x and the
                        // target door's y. For a horizontal base door, it is the reverse.
                        intersection = new Vector2(roomPos.x, tarRoomPos.y);
                    }
                    else if (baseDoor.orientation == DoorOrientation.Left || baseDoor.orientation == DoorOrientation.Right)
                    {
                        if (targRoomDoor.orientation != DoorOrientation.Top && targRoomDoor.orientation != DoorOrientation.Bottom)
                            continue;
                        if (baseDoor.orientation == DoorOrientation.Left)
                        {
                            if (targRoomDoor.orientation == DoorOrientation.Bottom)
                            {
                                roomPos = baseDoor.point1 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point1 + targRoom.pos;
                                if (tarRoomPos.x > roomPos.x - minBendCorHorzElbowLen ||
                                    tarRoomPos.y < roomPos.y + minBendCorVertElbowLen)
                                    continue;
                            }
                            else
                            {
                                roomPos = baseDoor.point2 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point1 + targRoom.pos;
                                if (tarRoomPos.x > roomPos.x - minBendCorHorzElbowLen ||
                                    tarRoomPos.y > roomPos.y - minBendCorVertElbowLen)
                                    continue;
                            }
                        }
                        else
                        {
                            if (targRoomDoor.orientation == DoorOrientation.Bottom)
                            {
                                roomPos = baseDoor.point1 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point2 + targRoom.pos;
                                if (tarRoomPos.x < roomPos.x + minBendCorHorzElbowLen ||
                                    tarRoomPos.y < roomPos.y + minBendCorVertElbowLen)
                                    continue;
                            }
                            else
                            {
                                roomPos = baseDoor.point2 + baseRoom.pos;
                                tarRoomPos = targRoomDoor.point2 + targRoom.pos;
                                if (tarRoomPos.x < roomPos.x + minBendCorHorzElbowLen ||
                                    tarRoomPos.y > roomPos.y - minBendCorVertElbowLen)
                                    continue;
                            }
                        }
                        intersection = new Vector2(tarRoomPos.x, roomPos.y);
                    }
                    else
                        throw new Exception("Wrong door orientation");
                    connectingDoors.Add(new ConnectingDoor
                    {
                        targetRoomDisp = targRoom,
                        targetDoorArea = targRoomDoor,
                        intersection = intersection
                    });
                }
            }

            if (baseDoor.orientation == DoorOrientation.Top)
                connectingDoors.Sort((a, b) => a.intersection.y.CompareTo(b.intersection.y));
            else if (baseDoor.orientation == DoorOrientation.Bottom)
                connectingDoors.Sort((a, b) => b.intersection.y.CompareTo(a.intersection.y));
            else if (baseDoor.orientation == DoorOrientation.Left)
                connectingDoors.Sort((a, b) => b.intersection.x.CompareTo(a.intersection.x));
            else // (baseDoor.orientation == DoorOrientation.Right)
                connectingDoors.Sort((a, b) => a.intersection.x.CompareTo(b.intersection.x));

            return connectingDoors.ToArray();
        }

        /// <summary>
        /// The minimum is 6 unless the zone config asks for more.
        /// </summary>
        private int GetMinBentCorridorHorzElbowLength()
        {
            var len = 6;
            var cfgLen = zoneConfig.minHorzElbowLength;
            if (len < cfgLen)
                len = cfgLen;
            return len;
        }

        /// <summary>
        /// Same rule as the horizontal elbow: 6 unless the zone config's vertical minimum is
        /// larger.
        /// </summary>
        private int GetMinBentCorridorVertElbowLength()
        {
            var len = 6;
            var cfgLen = zoneConfig.minVertElbowLength;
            if (len < cfgLen)
                len = cfgLen;
            return len;
        }

        /// <summary>
        /// Takes the largest of the two doors' minimums, 3, the global minimum and the zone
        /// minimum. Both lookups use the first door's corridorDir only. Example: door minimums 2
        /// and 5, global 4 and zone 7 give 7.
        /// </summary>
        private int GetMinCorridorLength(DoorArea firstDoor, DoorArea secondDoor)
        {
            // Grab the min length from the doors
            int minLength = Mathf.Max(firstDoor.minCorridorLength, secondDoor.minCorridorLength);
            // Make sure we still have a corridor
            if (minLength < 3)
                minLength = 3;
            // Check against the global min
            int checkMin = Config.GetMinCorridorLength(firstDoor.corridorDir);
            if (minLength < checkMin)
                minLength = checkMin;
            // Check against the config min
            checkMin = zoneConfig.GetMinCorridorLength(firstDoor.corridorDir);
            if (minLength < checkMin)
                minLength = checkMin;
            return minLength;
        }

        /// <summary>
        /// Computes candidate room-origin coordinates across the shift axis, so that segments of
        /// the new door area line up with the parent's segment. It starts at the larger alignment
        /// offset and steps down by the shift step. Example: offsets 10 and 4, door length 10,
        /// passage 4 and step 2 give 10, 8, 6 and 4, which are then shuffled.
        /// </summary>
        private int[] GetNewRoomCrossPositions(DoorDisposition prevRoomDoorDisp, DoorArea newRoomDoorArea,
            RoomConfig newRoomConfig)
        {
            int odds1, odds2;
            if (newRoomDoorArea.lineDir == LineDir.Horizontal)
            {
                odds1 = (int)(prevRoomDoorDisp.point1.x - newRoomDoorArea.point1.x);
                odds2 = (int)(prevRoomDoorDisp.point2.x - newRoomDoorArea.point2.x);
            }
            else
            {
                odds1 = (int)(prevRoomDoorDisp.point1.y - newRoomDoorArea.point1.y);
                odds2 = (int)(prevRoomDoorDisp.point2.y - newRoomDoorArea.point2.y);
            }

            var max = Mathf.Max(odds1, odds2);
            var shiftStep = newRoomDoorArea.prefabOverride != null ? newRoomDoorArea.prefabOverride.shiftStep :
                newRoomConfig.GetDoorShiftStep(newRoomDoorArea.orientation);
            var passageSize = newRoomDoorArea.prefabOverride != null ? newRoomDoorArea.prefabOverride.passageSize :
                newRoomConfig.GetDoorPassageSize(newRoomDoorArea.orientation);
            var arrOffset = 0;
            var maxShift = Mathf.FloorToInt((newRoomDoorArea.length - passageSize) / shiftStep);
            var arrLen = 1 + maxShift;
            var arr = new int[arrLen];
            for (int i = 0; i < arrLen; ++i)
                arr[arrOffset + i] = max - (arrOffset + i) * shiftStep;
            random.ShuffleArray(arr);
            return arr;
        }

        /// <summary>
        /// Keeps the next room's doors that IsPair accepts against the previous door. Decorative
        /// doors, and obligatory doors that take no corridor, are never offered. The order is the
        /// config's door order.
        /// </summary>
        private DoorArea[] GetPairDoors(DoorArea prevRoomDoor, RoomConfig nextRoomConfig)
        {
            var pairedDoors = new List<DoorArea>();
            foreach (var nextRoomDoor in nextRoomConfig.doorAreas)
            {
                if (nextRoomDoor.isDecorative)
                    continue;
                if (nextRoomDoor.isObligatory && nextRoomDoor.noCorridor)
                    continue;
                if (prevRoomDoor.IsPair(nextRoomDoor))
                    pairedDoors.Add(nextRoomDoor);
            }

            return pairedDoors.ToArray();
        }

        /// <summary>
        /// Maps Horizontal and Vertical to each other. Any other group logs an error and yields
        /// None.
        /// </summary>
        private DoorGroup GetPerpendicularDoorGroup(DoorGroup g)
        {
            if (g == DoorGroup.Horizontal) return DoorGroup.Vertical;
            if (g == DoorGroup.Vertical) return DoorGroup.Horizontal;
            logger.LogError("Door group not set");
            return DoorGroup.None;
        }

        /// <summary>
        /// A preserved first room config always wins. Otherwise a random enabled first config is
        /// picked, and the method throws if there is none.
        /// </summary>
        private RoomConfig GetRandomFirstRoomConfig()
        {
            if (preservedRoomConfig != null && preservedRoomConfig.type == RoomType.First)
                return preservedRoomConfig;
            var configs = GetRoomConfigsOfType(RoomType.First);
            if (configs.Count == 0)
                throw new Exception("No enabled first room configurations found in current zone config");
            return configs[random.Range(0, configs.Count)];
        }

        /// <summary>
        /// Filters the zone's configs by type, enabled state and the generator's inclusion rule.
        /// The preserved config is dropped by name so that the Including variant can add it back
        /// exactly once.
        /// </summary>
        public List<RoomConfig> GetRoomConfigsOfType(RoomType type)
        {
            var configs = new List<RoomConfig>();
            var zoneMan = ZoneManager.Instance;
            foreach (var cfg in zoneConfig.rooms)
            {
                if (cfg.type != type)
                    continue;
                if (cfg.isDisabled)
                    continue;
                if (!zoneGenerator.ShouldRoomBeAddedToZone(cfg))
                    continue;
                if (preservedRoomConfig != null && cfg.roomName == preservedRoomConfig.roomName)
                    continue;
                configs.Add(cfg);
            }

            return configs;
        }

        /// <summary>
        /// The preserved config is inserted after the shuffle, so it is always tried first when its
        /// type matches.
        /// </summary>
        private RoomConfig[] GetRoomConfigsOfTypeIncludingPreserved(RoomType type, bool withShuffle = false)
        {
            var configs = GetRoomConfigsOfType(type);
            if (withShuffle)
                random.ShuffleList(configs);
            if (preservedRoomConfig != null && preservedRoomConfig.type == type)
                configs.Insert(0, preservedRoomConfig);
            return configs.ToArray();
        }

        /// <summary>
        /// Returns the group shared by every used door, or None when there are no used doors or
        /// they belong to different groups.
        /// </summary>
        private DoorGroup GetUsedDoorsGroup(DoorArea[] usedDoors)
        {
            if (usedDoors == null || usedDoors.Length == 0)
                return DoorGroup.None;
            var g = usedDoors[0].group;
            for (int i = 1; i < usedDoors.Length; ++i)
                if (usedDoors[i].group != g)
                    return DoorGroup.None;
            return g;
        }

        /// <summary>
        /// Stops at the first corridor that is free. An empty array gives false.
        /// </summary>
        private bool IsAnyCorridorFree(CorridorDisposition[] corridorDispositions)
        {
            foreach (var corridor in corridorDispositions)
            {
                if (state.IsCorridorFree(corridor))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Needs both the common room target and every main path obligatory room. Either one
        /// missing keeps the main path loop planning common rooms instead of the final room.
        /// </summary>
        private bool IsMainPathComplete
        {
            get { return state.mainPathCommonRoomsCount >= pathRoomsCount && state.IsMainPathObligRoomsBuilt(); }
        }

        /// <summary>
        /// A null array counts as having no temporary corridors.
        /// </summary>
        private bool IsTempCorridors(CorridorDisposition[] corridors)
        {
            if (corridors == null)
                return false;
            foreach (var corr in corridors)
            {
                if (corr.assignment == CorridorAssignment.Temporal)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the names with ", ". An empty array gives an empty string.
        /// </summary>
        private string ListRoomNames(RoomConfig[] roomConfigs)
        {
            string s = "";
            for (int i = 0; i < roomConfigs.Length; ++i)
            {
                s += roomConfigs[i].roomName;
                if (i < roomConfigs.Length - 1)
                    s += ", ";
            }

            return s;
        }

        /// <summary>
        /// Throws with the seed and the missing names if any obligatory room was not planned, and
        /// otherwise logs the names of all of them. It runs after every room-placing stage.
        /// </summary>
        private void ObligRoomsCheck()
        {
            RoomConfig[] obligRoomConfigs;
            var notBuiltObligRooms = CheckObligRooms(out obligRoomConfigs);
            if (notBuiltObligRooms != null)
                throw new Exception($"Some obligatory rooms for zone could not be built. Seed {ThreadRandom.Seed}" +
                    $". List of missing rooms: {ListRoomNames(notBuiltObligRooms)}");
            var s = $"All obligatory rooms ({obligRoomConfigs.Length}) successfully built";
            s += obligRoomConfigs.Length > 0 ? $": {ListRoomNames(obligRoomConfigs)}" : ".";
            logger.Log(s);
        }

        /// <summary>
        /// Tries the parent's unused doors in priority order, each current-layer main path config
        /// and each paired door, and takes the first placement. The parent door is marked used and
        /// the room is registered on the state. Returns null with breakPath false when nothing
        /// fits, so the caller rolls back.
        /// </summary>
        private RoomDisposition PlanCommonRoomOfMainPath(RoomDisposition prevRoomDisp, out bool breakPath)
        {
            var logged = false;
            breakPath = false;
            if (logged)
                logger.Log("PlanCommonRoom from: " + prevRoomDisp.config.roomName);

            var built = false;
            RoomConfig newRoomConfig = null;
            Vector2 newRoomPos = Vector2.zero;
            CorridorDisposition newRoomCorridor = null;
            CorridorDisposition[] otherCorridors = null;

            var roomConfigs = state.mainPathRoomConfigSet.GetCurLayerMainPathRooms();
            if (logged && roomConfigs != null)
            {
                var confs = "";
                foreach (var conf in roomConfigs)
                    confs += conf.roomName + ", ";
                logger.Log(prevRoomDisp.config.roomName + ": " + confs);
            }

            // An empty pool is treated as an error that ends the main path instead of triggering a
            // rollback.
            if (roomConfigs == null)
            {
                if (logged)
                {
                    var layerCountDict = new SortedDictionary<int, int>();
                    foreach (RoomDisposition rd in state.rooms)
                    {
                        if (rd.assignment != RoomAssignment.MainPath || rd.config.type != RoomType.Common)
                            continue;
                        if (!layerCountDict.ContainsKey(rd.assignedLayer))
                            layerCountDict[rd.assignedLayer] = 0;
                        layerCountDict[rd.assignedLayer]++;
                    }
                    foreach (int i in layerCountDict.Keys)
                        logger.Log($"Layer {i}: {layerCountDict[i]} rooms avail");
                }
                logger.LogError("No rooms available! This is not normal and indicates some error." +
                    " RoomConfigSet should have planned the correct number of rooms taken for every layer." +
                    " Breaking main path.");
                breakPath = true;
                return null;
            }
            var prevRoomDoors = SelectUnusedDoorsSortedByPriority(prevRoomDisp);
            foreach (var prevRoomDoor in prevRoomDoors)
            {
                // Workflow:
                // 1) Find all unused doors of a given discart
                // 2) Select one door and try to find a suit corridort to build
                // 3) If succeed then success and break
                if (prevRoomDisp.IsDoorUsed(prevRoomDoor))
                    continue;
                foreach (var roomConfig in roomConfigs)
                {
                    var pairedDoors = GetPairDoors(prevRoomDoor, roomConfig);
                    foreach (var pairedDoor in pairedDoors)
                    {
                        newRoomPos = FindNewRoomPosition(roomConfig, prevRoomDisp, pairedDoor, prevRoomDoor,
                            out newRoomCorridor, out otherCorridors);
                        if (newRoomCorridor != null)
                        {
                            newRoomConfig = roomConfig;
                            built = true;
                            // Marking the parent door lets later calls on this room, including
                            // PlanFinalRoom, skip it through IsDoorUsed.
                            prevRoomDisp.MarkDoorAsUsed(prevRoomDoor);
                            break;
                        }
                    }
                    if (built)
                        break;
                }
                if (built)
                    break;
            }
            if (!built)
                return null;
            // Finalize room building
            if (newRoomConfig.layer == 0)
                state.planned0LayerRoomsCounter++;
            // Usage is marked before the layer is read, so assignedLayer records curLayer as it
            // stands after marking.
            state.mainPathRoomConfigSet.MarkMainPathRoomAsUsed(newRoomConfig);
            
            var newRoomDisp = state.AddRoom(newRoomPos, newRoomConfig, RoomAssignment.MainPath);
            newRoomDisp.assignedLayer = state.mainPathRoomConfigSet.curLayer;
            newRoomCorridor.newRoomDoor.roomDisposition = newRoomDisp;
            state.AddCorridor(newRoomCorridor);
            AssignRoomToCorridors(otherCorridors, newRoomDisp);
            state.AddSpecialCorridors(otherCorridors);

            return newRoomDisp;
        }

        /// <summary>
        /// Fills extra and 0-layer quotas through several passes of widening scope. A 0-layer pass
        /// runs first, then matching-layer passes 0 and 1, then 0-layer pass 2, then repeated
        /// 0-layer (3) and any-layer (4) passes. Example: 5 wanted 0-layer rooms with 2 planned and
        /// 4 extra with 3 planned gives a stop target of 3.
        /// </summary>
        private void PlanExtraRooms()
        {
            var zeroLevelRemaining = zeroLayerRoomsCount - state.planned0LayerRoomsCounter;
            if (zeroLevelRemaining < 0)
                zeroLevelRemaining = 0;
            var extraRemaining = extraRoomsCount - state.plannedExtraRoomsCounter;
            if (extraRemaining < 0)
                extraRemaining = 0;
            var planStopTarget = Mathf.Max(extraRemaining, zeroLevelRemaining);
            if (planStopTarget == 0)
                return;
            logger.Log($"Need to plan {extraRoomsCount} extra rooms, and the remaining" +
                $" {zeroLevelRemaining} 0-layer rooms, which means we need {planStopTarget} extra rooms in total");
            // Secret obligatory rooms still missing are added to the 0-layer pool, so the extra
            // room passes can place them too.
            state.mainPathRoomConfigSet.AddRoomsToZeroLayer(state.GetSecretObligRoomsNotBuilt());
            PlanZeroLayerExtraRooms();
            PlanRemainingExtraRooms(pass: 0);
            PlanRemainingExtraRooms(pass: 1);
            PlanRemainingExtraRooms(pass: 2);
            var triesCount = 0;
            // Passes 3 and 4 each repeat up to 10 times, stopping early once the 0-layer quota and
            // extra obligatory rooms are done or the 0-layer pool is empty.
            while (true)
            {
                PlanRemainingExtraRooms(pass: 3);
                if ((state.planned0LayerRoomsCounter >= zeroLayerRoomsCount && state.IsExtraObligRoomsBuilt()) ||
                    state.mainPathRoomConfigSet.AvailZeroLevelRoomCount() == 0)
                    break;
                if (++triesCount >= 10)
                    break;
            }
            triesCount = 0;
            while (true)
            {
                PlanRemainingExtraRooms(pass: 4);
                if ((state.planned0LayerRoomsCounter >= zeroLayerRoomsCount && state.IsExtraObligRoomsBuilt()) ||
                    state.mainPathRoomConfigSet.AvailZeroLevelRoomCount() == 0)
                    break;
                if (++triesCount >= 10)
                    break;
            }
            // This checks the counter of the pass 4 loop only.
            if (triesCount >= 10)
                logger.LogError($"PlanExtraRooms: Max Number Of Tries Exceeded." +
                    $" Planned count of 0-layer rooms reached: {state.planned0LayerRoomsCounter >= zeroLayerRoomsCount}." +
                    $" All 0-layer obligatory rooms built: {state.IsExtraObligRoomsBuilt()}." +
                    $" 0-layer rooms available: {state.mainPathRoomConfigSet.AvailZeroLevelRoomCount() > 0}");
            // Missing obligatory 0-layer rooms are logged as an error, while merely missing the
            // configured count is a warning.
            if (state.planned0LayerRoomsCounter < zeroLayerRoomsCount)
            {
                if (state.planned0LayerRoomsCounter < state.mainPathRoomConfigSet.oblig0LayerRoomCount)
                    logger.LogError($"Unable to build all the obligatory 0-layer rooms specified in zone settings. {state.planned0LayerRoomsCounter} built.");
                else
                    logger.LogWarning($"Unable to build the specified number of 0-layer extra rooms using zone settings. {state.planned0LayerRoomsCounter} built");
            }
            logger.Log($"Planned {state.plannedExtraRoomsCounter} extra rooms in total");
        }

        /// <summary>
        /// Tries the parent's doors against every final config and paired door, skipping paired
        /// doors reserved for an obligatory room, and adds the first final room that fits. Throws
        /// when no final config exists, and returns null when nothing fits.
        /// </summary>
        private RoomDisposition PlanFinalRoom(RoomDisposition prevRoomDisp, bool noRollbacks = false)
        {
            if (finalRoomConfigs.Length == 0)
                throw new Exception("No final room configuration available");
            var prevRoomDoors = SelectUnusedDoorsSortedByPriority(prevRoomDisp);
            CorridorDisposition corridor;
            CorridorDisposition[] otherCorridors;
            foreach (var prevRoomDoor in prevRoomDoors)
            {
                // With noRollbacks, doors already marked used are tried as well.
                // ForciblyAttachFinalRoom relies on this to find room for a final room anywhere.
                if (prevRoomDisp.IsDoorUsed(prevRoomDoor) && !noRollbacks)
                    continue;
                foreach (var finalRoomConfig in finalRoomConfigs)
                {
                    var pairedDoors = GetPairDoors(prevRoomDoor, finalRoomConfig);
                    foreach (var pairedDoor in pairedDoors)
                    {
                        if (pairedDoor.obligRoom != null)
                            continue;
                        var position = FindNewRoomPosition(finalRoomConfig, prevRoomDisp, 
                            pairedDoor, prevRoomDoor, out corridor, out otherCorridors);
                        if (corridor == null)
                            continue;
                        prevRoomDisp.MarkDoorAsUsed(prevRoomDoor);
                        var newRoomDisp = state.AddRoom(position, finalRoomConfig, RoomAssignment.MainPath);
                        corridor.newRoomDoor.roomDisposition = newRoomDisp;
                        state.AddCorridor(corridor);
                        AssignRoomToCorridors(otherCorridors, newRoomDisp);
                        state.AddSpecialCorridors(otherCorridors);
                        return newRoomDisp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Puts the chosen first room at the origin and opens a corridor from each of its
        /// obligatory doors, with the first room as the corridor's previous room.
        /// </summary>
        private RoomDisposition PlanFirstRoom()
        {
            var firstConfig = GetRandomFirstRoomConfig();
            var firstPos = Vector2.zero;
            var firstRoomDisp = state.AddRoom(firstPos, firstConfig, RoomAssignment.MainPath);
            var firstDoors = firstConfig.GetObligatoryDoors();
            foreach (var door in firstDoors)
            {
                var corridor = new CorridorDisposition(new DoorDisposition(door, firstPos));
                corridor.prevRoomDoor.roomDisposition = firstRoomDisp;
                state.AddCorridor(corridor);
            }

            return firstRoomDisp;
        }

        /// <summary>
        /// Attaches one any-layer extra room to the first room and door that accept it, and fills
        /// its obligatory doors. Secret pass 1 uses it to create new doors for secret rooms.
        /// </summary>
        private bool PlanHelperExtraRoom()
        {
            foreach (RoomDisposition parenRoomDisp in state.GetRooms(ExcludeRooms.None))
            {
                if (parenRoomDisp.config.dontAttachExtraRooms)
                    continue;
                var parentDoors = SelectUnusedDoorsSortedByPriority(parenRoomDisp);
                foreach (var parenDoor in parentDoors)
                {
                    var newRoomDisp = AttachExtraRoom(parenRoomDisp, parenDoor, ExtraRoomAttachMode.AnyLayer);
                    if (newRoomDisp != null)
                    {
                        FillObligatoryDoors(newRoomDisp);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Places the first room, then either forces a final room when no main path rooms are
        /// wanted, or runs the main path loop. A final room is forced if the loop ended without
        /// one. In debug mode the loop runs as a coroutine and the callback fires from it.
        /// </summary>
        private void PlanMainPath(Action onFinishPlanMainPath)
        {
            RoomDisposition prevRoomDisp = PlanFirstRoom();
            if (state.mainPathRoomConfigSet.mainPathRoomCount == 0 || pathRoomsCount == 0)
            {
                ForciblyAttachFinalRoom();
                onFinishPlanMainPath.Invoke();
                return;
            }
            // The first snapshot holds the state with only the first room, so rollbacks can return
            // to it.
            state.TakeSnapshot();
            var zoneManager = ZoneGenerationManager.Instance;
            if (!zoneManager.debugMode)
            {
                PlanMainPathRooms(prevRoomDisp);
                if (!state.hasFinalRoom)
                    ForciblyAttachFinalRoom();
                onFinishPlanMainPath.Invoke();
            }
            else
            {
                zoneManager.StartCoroutine(PlanMainPathRoomsDebug(prevRoomDisp, () =>
                {
                    if (!state.hasFinalRoom)
                        ForciblyAttachFinalRoom();
                    onFinishPlanMainPath.Invoke();
                }));
            }
        }

        /// <summary>
        /// Repeats planning steps until the main path is complete and has its final room, a step
        /// reports BreakPath, or 100000 iterations pass.
        /// </summary>
        private void PlanMainPathRooms(RoomDisposition firstRoomDisp)
        {
            RoomDisposition prevRoomDisp = firstRoomDisp;
            var totalIterCount = 0;
            while (!IsMainPathComplete || !state.hasFinalRoom)
            {
                var planStatus = TryPlanMainPathRoom(ref prevRoomDisp);
                if (planStatus == MainPathRoomPlanStatus.BreakPath)
                    break;
                if (++totalIterCount > 100000)
                {
                    logger.LogError($"More than 100000 iterations: breaking loop");
                    break;
                }
            }
        }

        /// <summary>
        /// Same loop as PlanMainPathRooms but yields once per step, after pausing the editor with
        /// Debug.Break, so each room can be inspected frame by frame.
        /// </summary>
        private IEnumerator PlanMainPathRoomsDebug(RoomDisposition firstRoomDisp, Action onFinish)
        {
            var zoneMan = ZoneGenerationManager.Instance;
            UnityEngine.Debug.Break();
            RoomDisposition prevRoomDisp = firstRoomDisp;
            var totalIterCount = 0;
            while (!IsMainPathComplete || !state.hasFinalRoom)
            {
                var planStatus = TryPlanMainPathRoom(ref prevRoomDisp);
                if (planStatus == MainPathRoomPlanStatus.BreakPath)
                    break;
                if (++totalIterCount > 100000)
                {
                    logger.LogError($"More than 100000 iterations: breaking loop");
                    break;
                }
                yield return null;
            }
            onFinish();
        }

        /// <summary>
        /// Passes 0 and 1 aim at the extra room shortfall, and passes 2 to 4 at the 0-layer
        /// shortfall, each raised to the number of extra obligatory rooms missing. Parents: pass 0
        /// excludes extra rooms, pass 2 excludes 0-layer rooms, and the other passes take all
        /// rooms. At most one room is attached per parent per pass.
        /// </summary>
        private void PlanRemainingExtraRooms(int pass)
        {
            int stopTarget;
            if (pass <= 1)
                stopTarget = extraRoomsCount - state.plannedExtraRoomsCounter;
            else if (pass == 2 || pass == 3 || pass == 4)
                stopTarget = zeroLayerRoomsCount - state.planned0LayerRoomsCounter;
            else
                throw new Exception("Wrong pass number");
            var obligNotBuilt = state.CountExtraObligRoomsNotBuilt();
            if (stopTarget < obligNotBuilt)
                stopTarget = obligNotBuilt;
            if (stopTarget <= 0)
                return;
            RoomDisposition[] parentRoomsSorted;
            if (pass == 0)
                parentRoomsSorted = state.GetRooms(ExcludeRooms.Extra);
            else if (pass == 1)
                parentRoomsSorted = state.GetRooms(ExcludeRooms.None);
            else if (pass == 2)
                parentRoomsSorted = state.GetRooms(ExcludeRooms.ZeroLayer);
            else
                parentRoomsSorted = state.GetRooms(ExcludeRooms.None);
            int roomsBuilt = 0;
            foreach (RoomDisposition parenRoomDisp in parentRoomsSorted)
            {
                if (parenRoomDisp.config.dontAttachExtraRooms)
                    continue;
                var parentDoors = SelectUnusedDoorsSortedByPriority(parenRoomDisp);
                foreach (var parenDoor in parentDoors)
                {
                    // Pass 0 and 1 match the parent's layer, pass 2 and 3 use the 0-layer pool,
                    // and pass 4 uses the any-layer pool.
                    var mode = pass < 2 ? ExtraRoomAttachMode.MatchLayer :
                        (pass < 4 ? ExtraRoomAttachMode.ZeroLayer : ExtraRoomAttachMode.AnyLayer);
                    RoomDisposition attachedRoomDisp = AttachExtraRoom(parenRoomDisp, parenDoor, mode);
                    if (attachedRoomDisp != null)
                    {
                        ++roomsBuilt;
                        FillObligatoryDoors(attachedRoomDisp);
                        // After one successful attachment the parent is left, so that rooms spread
                        // over many parents.
                        break;
                    }
                }

                if (roomsBuilt >= stopTarget)
                    break;
            }
            logger.Log($"Planning remaining extra rooms, pass {pass}. Planned {roomsBuilt} rooms");
        }

        /// <summary>
        /// First secret attempt, made over the rooms present at that point, before any extra rooms
        /// are planned.
        /// </summary>
        private void PlanSecretRoomsPass0()
        {
            int roomsToBuild;
            roomsToBuild = CountSecretRoomsToBuild();
            if (roomsToBuild == 0)
                return;
            logger.Log($"Need to plan {roomsToBuild} secret rooms of total {secretRoomsCount}.");
            int roomsBuilt = TryPlanSecretRooms();
            logger.Log($"Planning secret rooms. Pass 0. Planned {roomsBuilt} rooms.");
        }

        /// <summary>
        /// Repeats secret attempts up to 20 times while a shortfall remains. From the second round
        /// on, it first adds a helper extra room, and stops when even that fails. The remaining
        /// shortfall is then reported.
        /// </summary>
        private void PlanSecretRoomsPass1()
        {
            var iterCount = 20;
            int roomsToBuild;
            roomsToBuild = CountSecretRoomsToBuild();
            if (roomsToBuild > 0)
            {
                int i=0;
                int roomsBuiltTot = 0;
                while (CountSecretRoomsToBuild() > 0)
                {
                    if (i > 0)
                    {
                        if (!PlanHelperExtraRoom())
                            break;
                    }
                    var roomsBuilt = TryPlanSecretRooms();
                    roomsBuiltTot += roomsBuilt;
                    ++i;
                    if (i >= iterCount)
                        break;
                }
                logger.Log($"Planning secret rooms. Pass 1. Planned {roomsBuiltTot} rooms.");
            }
            int roomsNotBuilt = CountSecretRoomsToBuild();
            if (roomsNotBuilt > 0)
                logger.LogError($"Not all secret rooms could be built. {roomsNotBuilt} remaining.");
            else
                logger.Log($"The desired number of secret rooms ({secretRoomsCount}) built.");
        }

        /// <summary>
        /// Attaches 0-layer extra rooms starting with parents on the highest layer and moving down.
        /// Parents that already have attached 0-layer common rooms are skipped, and it stops once
        /// the 0-layer shortfall is met.
        /// </summary>
        private void PlanZeroLayerExtraRooms()
        {
            var stopTarget = zeroLayerRoomsCount - state.planned0LayerRoomsCounter;
            if (stopTarget <= 0)
                return;
            int roomsBuilt = 0;
            int minLayer, maxLayer;
            var roomsSortedByLayer = state.GetRoomsSortedByLayer(out minLayer, out maxLayer);
            if (roomsSortedByLayer.Count == 0)
                return;
            for (int layer = maxLayer; layer >= minLayer; --layer)
            {
                if (!roomsSortedByLayer.ContainsKey(layer))
                    continue;
                foreach (RoomDisposition parenRoomDisp in roomsSortedByLayer[layer])
                {
                    if (parenRoomDisp.config.dontAttachExtraRooms ||
                        state.IsAttachedZeroLayerCommonRooms(parenRoomDisp))
                        continue;
                    var parentDoors = SelectUnusedDoorsSortedByPriority(parenRoomDisp);
                    foreach (var parenDoor in parentDoors)
                    {
                        RoomDisposition attachedRoomDisp = AttachExtraRoom(parenRoomDisp, parenDoor, ExtraRoomAttachMode.ZeroLayer);
                        if (attachedRoomDisp != null)
                        {
                            ++roomsBuilt;
                            FillObligatoryDoors(attachedRoomDisp);
                            break;
                        }
                    }

                    if (roomsBuilt >= stopTarget)
                        break;
                }

                if (roomsBuilt >= stopTarget)
                    break;
            }
            logger.Log($"Planning 0-layer extra rooms. {roomsBuilt} planned");
        }

        /// <summary>
        /// Returns the room's unused door areas ordered by SortUnusedDoorAreas.
        /// </summary>
        private DoorArea[] SelectUnusedDoorsSortedByPriority(RoomDisposition prevRoomDisp)
        {
            var usedDoors = state.GetUsedDoorAreas(prevRoomDisp);
            var unusedDoors = state.GetUnusedDoorAreas(prevRoomDisp);
            unusedDoors = SortUnusedDoorAreas(usedDoors, unusedDoors);
            return unusedDoors;
        }

        /// <summary>
        /// When all used doors share a group, unused doors of the perpendicular group come first,
        /// each part shuffled separately. Example: a room entered and left through Horizontal doors
        /// offers its Vertical doors first. Otherwise all unused doors are shuffled together.
        /// </summary>
        private DoorArea[] SortUnusedDoorAreas(DoorArea[] usedDoors, DoorArea[] unusedDoors)
        {
            var doorGroup = GetUsedDoorsGroup(usedDoors);
            if (doorGroup != DoorGroup.None)
            {
                var perpDoorGroup = GetPerpendicularDoorGroup(doorGroup);
                var prefDoors = new List<DoorArea>();
                var secDoors = new List<DoorArea>();
                foreach (var door in unusedDoors)
                {
                    if (door.group == perpDoorGroup)
                        prefDoors.Add(door);
                    else
                        secDoors.Add(door);
                }

                random.ShuffleList(prefDoors);
                random.ShuffleList(secDoors);
                prefDoors.AddRange(secDoors);
                return prefDoors.ToArray();
            }

            random.ShuffleArray(unusedDoors);
            return unusedDoors;
        }

        /// <summary>
        /// Places the preserved config behind the first parent door that fits, as a main path room.
        /// Then the parent's obligatory doors are filled again around the door this placement took.
        /// </summary>
        private RoomDisposition TryAttachPreservedRoom(RoomDisposition parentRoomDisp)
        {
            var parentDoors = SelectUnusedDoorsSortedByPriority(parentRoomDisp);
            foreach (var parenDoor in parentDoors)
            {
                var attachedDoors = GetPairDoors(parenDoor, preservedRoomConfig);
                foreach (var attachedDoor in attachedDoors)
                {
                    CorridorDisposition corridor;
                    CorridorDisposition[] otherCorridors;
                    var position = FindNewRoomPosition(preservedRoomConfig, parentRoomDisp, attachedDoor, 
                        parenDoor, out corridor, out otherCorridors);
                    if (corridor == null)
                        continue;
                    parentRoomDisp.MarkDoorAsUsed(parenDoor);
                    var newRoomDisp = state.AddRoom(position, preservedRoomConfig, RoomAssignment.MainPath);
                    corridor.newRoomDoor.roomDisposition = newRoomDisp;
                    state.AddCorridor(corridor);
                    AssignRoomToCorridors(otherCorridors, newRoomDisp);
                    state.AddSpecialCorridors(otherCorridors);
                    // Rebuild obligatory doors of the parent room
                    FillObligatoryDoors(parentRoomDisp);
                    return newRoomDisp;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs one main path step. It attaches the final room once the path is complete and a
        /// common room otherwise. When that fails, it rewinds one snapshot, or reports BreakPath
        /// when breaking was requested, rollbacks exceed 10000 or no rollback remains.
        /// </summary>
        private MainPathRoomPlanStatus TryPlanMainPathRoom(ref RoomDisposition prevRoomDisp)
        {
            var testing = false;
            if (testing)
            {
                var rs = "Rooms: ";
                for (int i = 0; i < state.rooms.Count; ++i)
                {
                    RoomDisposition r = state.rooms[i];
                    if (r.config.type == RoomType.Common && r.assignment == RoomAssignment.MainPath)
                        rs += r.config.roomName;
                    if (i < state.rooms.Count - 1)
                        rs += ", ";
                }
                logger.Log(rs);
                logger.Log($"Planned Room Count: {state.mainPathCommonRoomsCount}, Rollbacks Avail: {state.snapshots.Count}");
                logger.Log("*************************");
            }
            var breakPath = false;
            bool isMainPathComplete = IsMainPathComplete;
            RoomDisposition nextRoomDisp;
            // This uses the completion state read before the step, so a step that completes the
            // path plans a common room and the final room comes on the next step.
            if (isMainPathComplete)
                nextRoomDisp = PlanFinalRoom(prevRoomDisp);
            else
                // PlanCommonRoom() can set breakPath if there are not more rooms and breaking is to be performed
                nextRoomDisp = PlanCommonRoomOfMainPath(prevRoomDisp, out breakPath);
            if (nextRoomDisp == null)
            {
                if (breakPath)
                    return MainPathRoomPlanStatus.BreakPath;

                // The rollback cap bounds the search when a layout keeps failing at the same
                // depth.
                if (state.rollbackCounter > 10000)
                {
                    logger.Log($"More than 10000 rollbacks. Breaking path.");
                    return MainPathRoomPlanStatus.BreakPath;
                }

                if (testing)
                    logger.Log($"Cannot build next room from \"{prevRoomDisp.config.roomName}\". Rolling back one room...");

                if (!state.RollBack())
                {
                    logger.Log($"No further rollback is possible. Breaking path.");
                    return MainPathRoomPlanStatus.BreakPath;
                }

                // After a rollback, planning continues from the state's last main path room, not
                // from the room that failed.
                prevRoomDisp = state.lastMainPathRoom;

                if (testing)
                    logger.Log($"Successfully rolled back ({state.rollbackCounter}) to {state.mainPathCommonRoomsCount}" +
                               $": \"{prevRoomDisp.config.roomName}\"");
                return MainPathRoomPlanStatus.Rollback;
            }

            if (testing)
                logger.Log($"Planned room (" + state.mainPathCommonRoomsCount + "): " + nextRoomDisp.config.roomName);

            // If a room has been planned create a snapshot of the last main path status
            FillObligatoryDoors(prevRoomDisp);
            // The parent's obligatory doors are filled only after its main path door has been
            // taken, so the main path always gets first choice of the parent's doors.
            prevRoomDisp = nextRoomDisp;
            // Snapshots follow common rooms only, and each is taken after the parent's obligatory
            // doors are filled. The final room has no snapshot, and its own obligatory doors are
            // filled at once.
            if (!isMainPathComplete)
                state.TakeSnapshot();
            else
                FillObligatoryDoors(nextRoomDisp);
            
            return MainPathRoomPlanStatus.Planned;
        }

        /// <summary>
        /// Attaches at most one secret room per candidate parent and returns as soon as the
        /// shortfall is reached. The count returned is what this call added.
        /// </summary>
        private int TryPlanSecretRooms()
        {
            int roomsToBuild = CountSecretRoomsToBuild();
            if (roomsToBuild == 0)
                return 0;
            int roomsBuilt = 0;
            // Parents come from GetRooms with the SecretAttached and NoDuplicates exclusions.
            var parentRooms = state.GetRooms(ExcludeRooms.SecretAttached | ExcludeRooms.NoDuplicates);
            foreach (RoomDisposition parenRoomDisp in parentRooms)
            {
                var parentDoors = SelectUnusedDoorsSortedByPriority(parenRoomDisp);
                foreach (var parenDoor in parentDoors)
                {
                    RoomDisposition secretRoom = AttachSecretRoom(parenRoomDisp, parenDoor);
                    if (secretRoom == null)
                        continue;
                    ++roomsBuilt;
                    if (roomsBuilt >= roomsToBuild)
                        return roomsBuilt;
                    break;
                }
            }
            return roomsBuilt;
        }
    }
}
