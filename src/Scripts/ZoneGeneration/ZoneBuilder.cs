/*
 * Turns a planned zone state into scene objects through a chain of callbacks. It creates a zone
 * container under the manager's main container and builds the rooms one at a time. It then adds
 * doors and corridor containers for Common and Bent corridors, taken in order of proximity to the
 * starting room. Next it builds the queued corridors one at a time, and finally runs a
 * post-processing coroutine on the manager before calling the finish callback. Rooms whose config
 * equals the preserved room config are skipped at every stage. The progress indices, queues and
 * finish callbacks live in fields, so a second Build started before the first ends would overwrite
 * them.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace ZoneGeneration {

public class ZoneBuilder {

	#region INIT

	/// <summary>
	/// The height argument is only stored here. With a null preservedRoomConfig, no room with a
	/// non-null config matches it, so all such rooms are built.
	/// </summary>
	public ZoneBuilder ( ZoneGenerationState state, ZoneConfigResource zoneConfigResource, int height,
						RoomConfig preservedRoomConfig = null ) {
		this.state              = state;
		this.zcResource         = zoneConfigResource;
		this.height             = height;
		this.preservedRoomConfig = preservedRoomConfig;
	}

	#endregion INIT

	/// <summary>
	/// Each stage starts only from the previous stage's completion callback. Doors need the Room
	/// components that BuildRoom assigns to the dispositions, and the corridor build queue is
	/// filled during the door step, so the order cannot be changed. ZoneBuilder is not a
	/// MonoBehaviour, so the final coroutine is started on the manager.
	/// </summary>
	public void Build ( RoomDisposition startingRoom, Action onFinish ) {
		this.startingRoom = startingRoom;

		onFinishBuildZone = onFinish;

		// Created first because rooms and corridors are parented to it. isBuilt turns true here,
		// before any room has finished building.
		_zoneContainer = BuildZoneContainer();

		BuildRooms(() => {
			BuildFloorCollider(() => {
				BuildAndConnectDoorsAndScheduleCorridors();

				BuildCorridors(() => ZoneGenerationManager.Instance.StartCoroutine(PostprocessRooms(onFinishBuildZone)));
			});
		});
	}

	// только для генератора зон
	public void BuildOneRoom ( RoomDisposition roomToBuild, Action onFinish ) {
		// Each call creates a fresh container. Unlike Build, this path shows the room as soon as
		// its build completes.
		_zoneContainer = BuildZoneContainer();
		BuildRoom(roomToBuild, roomToBuild.number, () => {
				roomToBuild.room.Show();
				onFinish?.Invoke();
			}
		);
	}

	#region PUBLIC

	public bool isBuilt => _zoneContainer != null;

	public Transform zoneContainer => _zoneContainer;

	#endregion PUBLIC

	#region PRIVATE

	#region CORRIDORS_AND_DOORS

	private void BuildAndConnectDoorsAndScheduleCorridors () {
		Stopwatch sw = Stopwatch.StartNew();

		CorridorDisposition[] sortedCorridors
			= state.GetCorridorsSortedByProximity(startingRoom);

		int i;
		// The loop index becomes the corridor number, so corridors nearer the starting room get
		// smaller numbers.
		for ( i = 0; i < sortedCorridors.Length; i++ ) {
			CorridorDisposition corridorDisp = sortedCorridors[i];

			BuildDoorsAndScheduleCorridor(corridorDisp, i);
		}

		sw.Stop();
		// Milliseconds are divided by 1000, so 1500 ms is logged as 1.5.
		Debug.Log("Built and connected doors. Took " + (sw.ElapsedMilliseconds / 1000f) + " s");
	}

	private void BuildDoorsAndScheduleCorridor ( CorridorDisposition corridorDisp, int number ) {
		// Corridors of any other assignment get no doors and no Corridor, and they are never
		// queued for building.
		if ( corridorDisp.assignment != CorridorAssignment.Common
				&& corridorDisp.assignment != CorridorAssignment.Bent ) {
			return;
		}

		// doors
		foreach ( DoorDisposition doorDisposition in corridorDisp.doors ) {
			RoomDisposition roomDisp = doorDisposition.roomDisposition;
			Room            room     = roomDisp.room;
			// The preserved room gets no new door, so doorDisposition.door keeps whatever it
			// already held, and that value is used when the doors are connected below.
			if ( doorDisposition.roomDisposition.config != preservedRoomConfig ) {
				// Converts the door point from zone coordinates to room-local integers by
				// subtracting the room position and truncating. For example, point1 (12, 7) with
				// room pos (10, 5) gives (2, 2).
				Door door = room.AddDoor(doorDisposition.area,
					(int) (doorDisposition.point1.x - roomDisp.pos.x),
					(int) (doorDisposition.point1.y - roomDisp.pos.y));
				
				doorDisposition.door = door;
				// The door is made secret when the room behind the corridor's other door has type
				// Secret.
				if ( corridorDisp.GetOppositeDoor(doorDisposition).roomDisposition.room.config.type
						== RoomType.Secret ) {
					door.MakeSecret();
				}
			}
		}
		// Relies on both end doors having been set by the loop above, or having been kept from the
		// preserved room.
		Door.ConnectDoors(corridorDisp.prevRoomDoor.door, corridorDisp.newRoomDoor.door);
		// Only the container is created here, under the zone container. Its geometry is built
		// later, when BuildCorridors works through the queue.
		Corridor corridor = Corridor.BuildContainer(corridorDisp, _zoneContainer);

		ZoneConfig zoneConfig = zcResource.zoneConfig;
		corridor.Init(corridorDisp, number, zoneConfig);
		AddCorridorToBuildList(corridor);
		corridorDisp.corridor = corridor;

		// attach doors
		foreach ( DoorDisposition doorDisposition in corridorDisp.doors ) {
			doorDisposition.door.corridor = corridor;
		}
	}

	#endregion CORRIDORS_AND_DOORS

	private void BuildFloorCollider ( Action onFinish )
		=> onFinish?.Invoke();

	#region ROOMS

	/// <summary>
	/// The room object starts inactive and is named from the room name, assignment and number, for
	/// example "Hall (Common) (3)". roomDisp.room is assigned before the walls finish, so code that
	/// runs before the callback can already reach the room.
	/// </summary>
	private void BuildRoom ( RoomDisposition roomDisp, int number, Action onFinish ) {
		var g           = ZoneGenerationManager.Instance;
		var roomConfig  = roomDisp.config;
		var roomConName = roomConfig.roomName;

		GameObject gameObject =
			new GameObject(roomConName + " (" + roomDisp.assignment + ") (" + number + ")");
		gameObject.SetActive(false);

		Transform roomTransform = gameObject.transform;
		roomTransform.SetParent(_zoneContainer, false);
		roomTransform.position = AngleHelper.OnFloor(roomDisp.isoPos);

		Room room = gameObject.AddComponent<Room>();

		RoomState startRoomState = GetStartRoomState(roomConfig);

		roomDisp.room = room;

		// build walls
		room.Build(roomConfig, roomDisp.pos, number, () => {
			// add decorative doors
			foreach ( DoorArea doorArea in roomConfig.doorAreas ) {
				// A door is added for decorative areas and for obligatory areas with no corridor.
				// Only those that are not both obligatory and corridor-less are marked decorative.
				// An area that is decorative, obligatory and noCorridor all at once gets a plain
				// door.
				if ( doorArea.isDecorative
						|| (doorArea.isObligatory && doorArea.noCorridor) ) {
					Door door = room.AddDoor(doorArea);
					if ( !doorArea.isObligatory || !doorArea.noCorridor ) {
						door.MakeDecorative();
					}
				}
			}

			onFinish();
		});
		// Forwards player entry to the manager's OnRoomEnter, which records visits to secret
		// rooms.
		room.OnPlayerInRoom += g.OnRoomEnter;
	}

	private RoomState GetStartRoomState ( RoomConfig roomConfig ) {
		if ( !zcResource.zoneConfig.isSaveZone || zcResource.path == null ) {
			return null;
		}

		ShipUpgradesData data = null;

		UpgradeData lastCompletedUpgrade = data?.GetLastCompletedUpgrade();

		return null;
	}

	/// <summary>
	/// Uses the resource name, falling back to "Untitled Zone" when it is null or empty. The
	/// container is parented to the manager's main container without keeping its world position,
	/// and is then placed at the origin.
	/// </summary>
	private Transform BuildZoneContainer () {
		GameObject gameObject    = new GameObject();
		String     containerName = zcResource.name;
		if ( String.IsNullOrEmpty(containerName) ) {
			containerName = "Untitled Zone";
		}

		gameObject.name   = containerName;
		Transform transform = gameObject.transform;
		transform.SetParent(ZoneGenerationManager.Instance.mainContainer, false);
		transform.position = Vector3.zero;
		return transform;
	}

	/// <summary>
	/// Yields one frame per non-preserved room and then one more frame before finishing. Five rooms
	/// with one preserved take 4 + 1 = 5 frames.
	/// </summary>
	private IEnumerator PostprocessRooms ( Action onFinish ) {
		foreach ( RoomDisposition roomDisposition in state.rooms ) {
			if ( roomDisposition.config != preservedRoomConfig ) {
				yield return null;
			}
		}
		Debug.Log("Finished postprocessing rooms. Took: ");

		yield return null;
		onFinish();
	}

	/// <summary>
	/// Outside the zone editor, the rooms are copied in state order.
	/// </summary>
	private void BuildRooms ( Action onFinish ) {
		this.onFinishBuildRooms = onFinish;

		if ( ZoneManager.sceneLoadMode == GameplaySceneLoadMode.ZoneEditor ) {
			// в редакторе начинаем строить не сначала, а с комнаты, на которой стоим
			sortedRooms = state.GetRoomsSortedByProximity(startingRoom);
		} else {
			sortedRooms = state.rooms.ToArray();
		}

		builtRoomIdx = 0;

		BuildNextRoom();
	}

	/// <summary>
	/// Each built room comes back through OnRoomBuilt, which advances the index and calls this
	/// method again. If Room.Build calls back synchronously, the call depth grows with the room
	/// count.
	/// </summary>
	private void BuildNextRoom () {
		if ( builtRoomIdx >= sortedRooms.Length ) {
			onFinishBuildRooms();
			return;
		}

		RoomDisposition roomDisp = sortedRooms[builtRoomIdx];

		if ( roomDisp.config != preservedRoomConfig ) {
			BuildRoom(roomDisp, roomDisp.number, OnRoomBuilt);
		} else {
			OnRoomBuilt();
		}
	}

	private void OnRoomBuilt () {
		builtRoomIdx++;

		BuildNextRoom();
	}

	#endregion ROOMS

	#region CORRIDORS

	private void AddCorridorToBuildList ( Corridor corridor ) => toBuildCorridors.Add(corridor);

	/// <summary>
	/// An empty queue finishes at once.
	/// </summary>
	private void BuildCorridors ( Action onFinish ) {
		onFinishBuildCorridors = onFinish;

		BuildNextCorridor();
	}

	/// <summary>
	/// The head stays in the list until its build completes, because OnFinishBuildCorridor reads
	/// and removes index 0.
	/// </summary>
	private void BuildNextCorridor () {
		if ( toBuildCorridors.Count == 0 ) {
			onFinishBuildCorridors();
			return;
		}

		toBuildCorridors[0].Build(OnFinishBuildCorridor);
	}

	/// <summary>
	/// A finished corridor is hidden and its local position is reset before the next corridor
	/// starts.
	/// </summary>
	private void OnFinishBuildCorridor () {
		Corridor corridor = toBuildCorridors[0];
		corridor.Hide();
		corridor.transform.localPosition = Vector2.zero;
		toBuildCorridors.RemoveAt(0);
		BuildNextCorridor();
	}

	#endregion CORRIDORS

	#region SURROUNDINGS

	private void BuildSurroundings ( Action onFinish ) {
		onFinishBuildSurroundings = onFinish;

		buildSurroundingsIdx = 0;
		BuildNextSurroundingArea();
	}

	private void BuildNextSurroundingArea () {
		if ( buildSurroundingsIdx >= sortedRooms.Length ) {
			onFinishBuildSurroundings();
			return;
		}

		RoomDisposition roomDisposition = sortedRooms[buildSurroundingsIdx];
	}

	private void OnFinishBuildSurroundingArea () {
		buildSurroundingsIdx++;

		BuildNextSurroundingArea();
	}

	#endregion SURROUNDINGS

	#region DATA

	private ZoneGenerationState state;
	private RoomConfig preservedRoomConfig;

	private ZoneConfigResource  zcResource;
	private Transform           _zoneContainer;
	private int                 height;
	/// <summary>
	/// Set only by Build. It orders the corridors, and the rooms in the editor; BuildOneRoom leaves
	/// it unchanged.
	/// </summary>
	private RoomDisposition     startingRoom;

	private Action onFinishBuildZone;

	private Action onFinishBuildRooms;
	private int     builtRoomIdx;
	/// <summary>
	/// Build order for the rooms, indexed by builtRoomIdx.
	/// </summary>
	private RoomDisposition[] sortedRooms;

	private Action                 onFinishBuildCorridors;
	/// <summary>
	/// FIFO queue of corridor containers awaiting their geometry.
	/// </summary>
	private List<Corridor>         toBuildCorridors       = new List<Corridor>();
	private Action                 onFinishBuildSurroundings;
	private int                    buildSurroundingsIdx;

	#endregion DATA

	#endregion PRIVATE

}

} // namespace ZoneGeneration
