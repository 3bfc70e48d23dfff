using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZoneGeneration {

/// <summary>
/// One zone of the mission from plan to scene: plans it (ZonePlanner, in a thread or on the main thread) with its
/// own random (drawn from the global seed when the generator is made, so a seed gives the same layout), then
/// builds it (ZoneBuilder).
/// </summary>
public class ZoneGenerator {

	public readonly ZoneConfigResource zoneConfigResource;

	public RoomDisposition startingRoom;    // the room the zone is entered by (the first room if not set)
	public int             height;          // zone level relative to the first zone (lifts go up and down)
	public int             bunchIdx;        // which bunch of planning threads planned it

	/// <summary>
	/// Volatile because PlanInThread sets these on a worker thread while the main thread reads
	/// them.
	/// </summary>
	private volatile bool _planStarted;
	private volatile bool _planFinished;

	private readonly int          index;
	private readonly ThreadLogger logger = new ThreadLogger();
	private readonly List<RoomConfig> visitedSecretRooms = new List<RoomConfig>();
	private ThreadRandom          random;
	private RoomConfig            preservedRoomConfig;
	private ZoneGenerationState   _state;
	private ZoneBuilder           builder;

	public ZoneGenerator(ZoneConfigResource zoneConfigResource, int index) {
		this.zoneConfigResource = zoneConfigResource;
		this.index              = index;
		// The random is made here, so each zone's random depends on the order its generator was
		// created in.
		random                  = new ThreadRandom();
		logger.ThreadName       = GetTreadName();
	}

	public ZoneConfig zoneConfig => zoneConfigResource.zoneConfig;

	public ZoneGenerationState state => _state;

	public bool planStarted {
		get => _planStarted;
		set => _planStarted = value;
	}

	public bool planFinished => _planFinished;

	public bool isBuilt => builder != null && builder.isBuilt;

	public Transform zoneContainer => builder != null ? builder.zoneContainer : null;

	#region PLAN

	/// <summary> Plans the zone from the main thread (the planner may spread the work over frames) </summary>
	public void PlanAsync(Action onFinish) {
		_planStarted = true;
		CreatePlanner().Plan(() => {
			_planFinished = true;
			onFinish?.Invoke();
		});
	}

	/// <summary> Thread body: plans the zone at once </summary>
	public void PlanInThread() {
		_planStarted = true;
		// An exception is caught and logged so the thread ends normally.
		try {
			// The finally block signals completion, so the callback has nothing to do.
			CreatePlanner().Plan(() => { });
		}
		catch (Exception e) {
			logger.LogError("Planning failed: " + e);
		}
		finally {
			// Set even on failure, so code waiting on planFinished never waits forever; state may
			// then be partial or null.
			_planFinished = true;
		}
	}

	/// <summary> Plans the two-room zone of the corridor test scene (CorridorTestManager) </summary>
	public void PlanCorridorTestZone(Action onFinish) {
		_planStarted = true;
		CreatePlanner().PlanZoneForCorridorTesting(() => {
			_planFinished = true;
			AssignNumbersToRooms();
			onFinish?.Invoke();
		});
	}

	/// <summary> Plans and builds the zone anew around a room that stays as it is </summary>
	public void GenerateZoneAgain(Room preservedRoom, Action onFinish) {
		preservedRoomConfig = preservedRoom.config;
		// The replan takes a new random instead of going on with the first plan's one.
		random              = new ThreadRandom();
		_planStarted        = true;
		// Cleared so the zone reads as unplanned until the replan calls back.
		_planFinished       = false;

		ZonePlanner planner = CreatePlanner();
		planner.Replan(preservedRoom, () => {
			_planFinished = true;
			AssignNumbersToRooms();
			LogThread();
			// The old builder holds the previous state, so Build must make a new one.
			builder = null;
			Build(onFinish);
		});
	}

	public string GetTreadName() {
		string zoneName = zoneConfigResource != null ? zoneConfigResource.name : null;
		return "Zone planner " + index + (string.IsNullOrEmpty(zoneName) ? "" : " (" + zoneName + ")");
	}

	/// <summary> Prints what the planning wrote (main thread only) </summary>
	public void LogThread() {
		logger.Log();
	}

	public void AssignNumbersToRooms() {
		if ( _state == null ) {
			return;
		}
		// Numbers start at 1 in plan order: with three rooms they are 1, 2, 3.
		for ( int i = 0; i < _state.rooms.Count; i++ ) {
			_state.rooms[i].number = i + 1;
		}
	}

	/// <summary> Whether the room may be planned in the zone: enabled, and not a secret room already found </summary>
	public bool ShouldRoomBeAddedToZone(RoomConfig roomConfig) {
		if ( roomConfig == null || roomConfig.isDisabled ) {
			return false;
		}
		// Locked in both places because planning may run on another thread while a room is marked.
		lock ( visitedSecretRooms ) {
			if ( roomConfig.type == RoomType.Secret && visitedSecretRooms.Contains(roomConfig) ) {
				return false;
			}
		}
		return true;
	}

	/// <summary> Obligatory rooms (spawn priority above zero, or the preserved one) that may be planned </summary>
	public bool IsRoomObligatoryAndShouldBeAddedToZone(RoomConfig roomConfig) {
		if ( !ShouldRoomBeAddedToZone(roomConfig) ) {
			return false;
		}
		// The preserved room counts as obligatory even with a spawn priority of zero.
		return roomConfig.spawnPriority > 0 || (preservedRoomConfig != null && roomConfig == preservedRoomConfig);
	}

	public void MarkSecretRoomVisited(RoomConfig roomConfig) {
		lock ( visitedSecretRooms ) {
			if ( !visitedSecretRooms.Contains(roomConfig) ) {
				visitedSecretRooms.Add(roomConfig);
			}
		}
	}

	private ZonePlanner CreatePlanner() {
		ZoneConfig config = zoneConfig;
		if ( config == null ) {
			// PlanInThread catches and logs this; the other plan methods let it propagate.
			throw new Exception("Zone config of " + GetTreadName() + " is not loaded");
		}

		var commonRooms = new List<RoomConfig>();
		var secretRooms = new List<RoomConfig>();
		foreach ( RoomConfig roomConfig in config.rooms ) {
			if ( !ShouldRoomBeAddedToZone(roomConfig) ) {
				continue;
			}
			// Matched by name, so the preserved room is added only once, below.
			if ( preservedRoomConfig != null && roomConfig.roomName == preservedRoomConfig.roomName ) {
				continue;
			}
			if ( roomConfig.type == RoomType.Common ) {
				commonRooms.Add(roomConfig);
			}
			else if ( roomConfig.type == RoomType.Secret ) {
				secretRooms.Add(roomConfig);
			}
		}
		// It is added even when disabled or a secret room already visited. Rooms that are neither
		// Common nor Secret go into no list.
		if ( preservedRoomConfig != null ) {
			if ( preservedRoomConfig.type == RoomType.Common ) {
				commonRooms.Add(preservedRoomConfig);
			}
			else if ( preservedRoomConfig.type == RoomType.Secret ) {
				secretRooms.Add(preservedRoomConfig);
			}
		}

		// Each planner replaces the state, so state always refers to the latest plan.
		_state = new ZoneGenerationState(this, commonRooms.ToArray(), secretRooms.ToArray(), config.zeroLayerRooms,
			random, preservedRoomConfig);
		return new ZonePlanner(this, config, _state, random, logger, preservedRoomConfig);
	}

	#endregion PLAN

	#region BUILD

	/// <summary> Builds the planned zone from its starting room (the first room if none) </summary>
	public void Build(Action onFinish) {
		// The builder is kept between calls and keeps the height it was made with.
		if ( builder == null ) {
			builder = new ZoneBuilder(_state, zoneConfigResource, height, preservedRoomConfig);
		}
		// When startingRoom is null, building starts from the first planned room.
		RoomDisposition start = startingRoom ?? _state.firstRoomDisp;
		builder.Build(start, onFinish);
	}

	/// <summary> Builds a single planned room (zone editor) </summary>
	public void BuildOneRoom(RoomDisposition roomToBuild, Action onFinish) {
		if ( builder == null ) {
			builder = new ZoneBuilder(_state, zoneConfigResource, height, preservedRoomConfig);
		}
		builder.BuildOneRoom(roomToBuild, onFinish);
	}

	#endregion BUILD

}

} // namespace ZoneGeneration
