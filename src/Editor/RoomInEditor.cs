/*
 * Builds and shows an editable preview of a single room in the scene in edit mode, from a
 * RoomConfig plus view settings. It also keeps the hand-placed props, enemies and objects that a
 * designer adds in between previews. RebuildPreview stores the config, reseeds randomness and runs
 * the Room build steps in order, with isBuilding set for their duration. MonitorContainers checks
 * newly added or cloned children for a unique RoomObjectGuid. Positions are converted between
 * local transforms and room coordinates through conf.roomCoord and conf.iPos. The state field
 * switches between Hidden and Preview, and it gates grid drawing and the visibility of the player
 * marker.
 */
using System;
using LabyrinthAPI;
using UnityEngine;
using Random = UnityEngine.Random;

[ExecuteInEditMode]
public class RoomInEditor : Room {
	[Tooltip("Цвет прямоугольников полей комнаты")]
	public Color[] surroundingRectColors;
	/// <summary>
	/// Holds the last-enabled component; OnEnable overwrites it and Instance returns it.
	/// </summary>
	static RoomInEditor instance = null;
	public static System.Action onDestroyCall = null;

	public static RoomInEditor Instance { get { return instance; } }

	// OnEnable is called when module is loaded or recompiled
	void OnEnable() {
		instance = this;
	}

	IsoRoomViewProps viewProps;
	EditedRoomState state;
	bool showIsoGrid;
	float isoGridAlpha;
	/// <summary>
	/// Each of these getters activates its container as a side effect and returns null, not an
	/// empty array, when the container has no children.
	/// </summary>
	public GameObject[] enemies => GetContainerObjects(EnemiesContainer);
	public float IsoGridAlpha { set => isoGridAlpha = value; }
	public GameObject[] objects => GetContainerObjects(ObjectsContainer);
	public GameObject[] roomProps => GetContainerObjects(RoomPropsContainer);
	/// <summary>
	/// The lookup runs by child path on every access instead of being cached.
	/// </summary>
	GameObject playerFigure => transform.Find("CharacterPosition/CharacterPositionPointer").gameObject;
	/// <summary>
	/// Converts in both directions through conf, so it needs a config assigned by RebuildPreview.
	/// </summary>
	public Vector2 playerIniCoord {
		get => conf.roomCoord(playerFigure.transform.localPosition);
		set {
			playerFigure.transform.localPosition = conf.iPos(value);
		}
	}

	void OnDrawGizmos() {
		// With no config there are no coordinates to convert, so nothing is drawn.
		if (conf == null) {
			return;
		}
		// Draws a red cross from -1 to 1 on both room axes through the room origin.
		Gizmos.color = Color.red;
		Gizmos.DrawLine(conf.iPos(new Vector2(-1, 0)), conf.iPos(new Vector2(1, 0)));
		Gizmos.DrawLine(conf.iPos(new Vector2(0, -1)), conf.iPos(new Vector2(0, 1)));

		if (showIsoGrid && state != EditedRoomState.Hidden) {
			DrawIsoGrid();
		}
	}

	/// <summary>
	/// Shifts all hand-placed content and the player marker by (xa, ya) in room coordinates. For
	/// example, xa = 2 and ya = 0 moves every child two room units along x.
	/// </summary>
	public void AdjustAllObjsCoords(float xa, float ya) {
		AdjustObjsCoords(RoomPropsContainer, xa, ya);
		AdjustObjsCoords(EnemiesContainer, xa, ya);
		AdjustObjsCoords(ObjectsContainer, xa, ya);
		if (playerFigure != null) {
			Vector2 p = conf.roomCoord(playerFigure.transform.localPosition);
			playerFigure.transform.localPosition = conf.iPos(new Vector2(p.x + xa, p.y + ya));
		}
	}

	void AdjustObjsCoords(Transform container, float xa, float ya) {
		foreach (Transform t in container) {
			Vector2 p = conf.roomCoord(t.localPosition);
			Vector2 roomCoord = conf.iPos(new Vector2(p.x + xa, p.y + ya));
			// Only x and y come from the converted position, so each object's original z is kept.
			t.localPosition = new Vector3(roomCoord.x, roomCoord.y, t.localPosition.z);
		}
	}

	public void BuildDoorsInEditor() {
		if (!viewProps.showDoors || conf == null || conf.doorAreas == null) {
			return;
		}
		foreach (DoorArea d in conf.doorAreas) {
			AddDoor(d);
		}
	}

	/// <summary>
	/// Ensures the object carries a RoomObjectGuid whose guid differs from the other guids in the
	/// room. A missing component gets a new guid. An empty string gets a warning and a new guid,
	/// and the duplicate check is skipped. A Guid object that is empty after deserialization is
	/// rebuilt from its string. A guid that matches another child's is replaced.
	/// </summary>
	private void CheckNewObjGuid(GameObject go) {
		RoomObjectGuid g = go.GetComponent<RoomObjectGuid>();
		if (g == null) {
			g = go.AddComponent<RoomObjectGuid>();
			g.AssignNewGuid();
		} else {
			if (string.IsNullOrEmpty(g.guid)) {
				Debug.LogWarning("Empty Guid in " + go.name);
				g.AssignNewGuid();
				return;
			}
			if (g.guidObj == Guid.Empty) { // после сериализации Guid.guidObj становится Guid.Empty
				g.guidObj = new Guid(g.guid);
			}
			// Перестраховка: при клонировании объекта ему присваивается копия guid родителя. 
			// Здесь этот случай исключается.
			RoomObjectGuid[] gs = GetComponentsInChildren<RoomObjectGuid>();
			foreach (RoomObjectGuid r in gs) {
				if (r.gameObject == go) {
					continue;
				}
				if (r.guidObj == g.guidObj) {
					g.AssignNewGuid();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Удалить всех не нужных для редактирования уровня детей, использовать только после завершения нажим руками
	/// </summary>
	public void Clear() {
		// A Full reset destroys every container, including the hand-editable ones, so all
		// hand-placed content is lost.
		state = EditedRoomState.Hidden;
		RecreateContainersInEditor(RoomViewResetMode.Full);
		playerFigure.SetActive(false);
		map = null;
	}

	private void ClearContainer(Transform container) {
		if (container == null) { return; }
		while (container.childCount > 0) {
			// DestroyImmediate removes the child at once, so childCount shrinks and the loop ends.
			// A deferred destroy would keep child 0 in place.
			DestroyImmediate(container.GetChild(0).gameObject);
		}
	}

	public void ClearLevel() {
		ClearContainer(RoomPropsContainer);
		ClearContainer(EnemiesContainer);
		ClearContainer(ObjectsContainer);
	}

	private void DestroyContainers(RoomViewResetMode roomViewResetMode) {
		if (containerList == null) { return; }
		foreach (Transform t in containerList) {
			// Outside Full mode, the hand-editable containers and SurroundingsContainer survive
			// the rebuild and keep their content.
			if (roomViewResetMode == RoomViewResetMode.Full || (!IsHandEditableContainer(t) && t != SurroundingsContainer)) {
				DestroyImmediate(t.gameObject);
			}
		}
	}

	private void DisallowEditContainers() {
		if (containerList == null) { return; }
		foreach (Transform t in containerList) {
			// MonitorContainer and PlaceObjFromEditor need this component on the container and log
			// an error without it.
			if (t.GetComponent<EditorContainer>() == null) {
				t.gameObject.AddComponent<EditorContainer>();
			}
		}
	}

	private void DrawIsoGrid() {
		Color sav = Gizmos.color;
		Gizmos.color = new Color(1f, 1f, 1f, isoGridAlpha);
		Rect r = MinRect;
		// The casts truncate toward zero. The loops then add one extra line on each side, so
		// MinRect from x 0 to 3 gives six lines, at x = -1 through 4.
		int xn = (int)r.xMin, yn = (int)r.yMin;
		int xx = (int)r.xMax, yx = (int)r.yMax;
		for (int x = xn - 1; x <= xx + 1; x++) {
			Gizmos.DrawLine(conf.iPos(x, yn - 1, true), conf.iPos(x, yx + 1, false));
		}
		for (int y = yn - 1; y <= yx + 1; y++) {
			Gizmos.DrawLine(conf.iPos(xn - 1, y, false), conf.iPos(xx + 1, y, false));
		}
		// Restores the gizmo colour so later gizmo drawing is unaffected.
		Gizmos.color = sav;
	}

	private GameObject[] GetContainerObjects(Transform container) {
		if (container == null) {
			return null;
		}
		ShowContainer(container);
		if (container.childCount == 0) {
			return null;
		}
		GameObject[] go = new GameObject[container.childCount];
		for (int i = 0; i < container.childCount; i++) {
			Transform t = container.GetChild(i);
			go[i] = t.gameObject;
		}
		return go;
	}

	private void HideAllContainers() {
		foreach (Transform t in containerList) {
			t.gameObject.SetActive(false);
		}
	}

	public bool IsHandEditableContainer(Transform container) {
		return IsPropsContainer(container) || container == EnemiesContainer;
	}

	public bool IsPropsContainer(Transform container) {
		return container == RoomPropsContainer || container == ObjectsContainer || container == EnemiesContainer;
	}

	private void MonitorContainer(Transform container) {
		EditorContainer editCont = container.GetComponent<EditorContainer>();
		if (editCont == null) {
			Debug.LogError("Room Editor: no EditorContainer component on " + container);
			return;
		}
		// Each transform that MonitorObjs reports is passed to the guid check.
		Transform[] objList = editCont.MonitorObjs();
		// срабатывает когда объект добавлен или клонирован в контейнер. 
		if (objList.Length != 0) {
			foreach (Transform item in objList) {
				CheckNewObjGuid(item.gameObject);
			}
		}
	}

	public void MonitorContainers() {
		// While a rebuild is running, the build steps create children, so monitoring is suspended
		// to keep them out of the guid check.
		if (isBuilding) {
			return;
		}
		MonitorContainer(RoomPropsContainer);
		MonitorContainer(EnemiesContainer);
		MonitorContainer(ObjectsContainer);
	}

	/// <summary>
	/// Converts the room coordinate to a position through conf.iPos and AngleHelper.OnFloor. Scale
	/// is copied as given, and rotation comes from Euler degrees. The object must already have a
	/// parent, whose EditorContainer then records it.
	/// </summary>
	public void PlaceObjFromEditor(GameObject go, Vector3 coord, Vector3 localScale, Vector3 localRotation, bool noInnerAlign = false) {
		Transform tr = go.transform;
		tr.position = AngleHelper.OnFloor(conf.iPos(coord));
		tr.localScale = new Vector3(localScale.x, localScale.y, localScale.z);
		tr.localRotation = Quaternion.Euler(localRotation);
		EditorContainer cont = tr.parent.GetComponent<EditorContainer>();
		if (cont != null) {
			cont.AddObjToList(tr);
		} else {
			Debug.LogError("Room Editor: no EditorContainer component in parent object of " + go);
		}
		UpdateObjectsAfterInstantiate(go);
	}

	public void PlaceObjFromEditor(GameObject go, Vector3 coord) {
		// Uses unit scale and zero rotation.
		PlaceObjFromEditor(go, coord, Vector3.one, Vector3.zero);
	}

	/// <summary>
	/// Hides the containers and the marker but destroys nothing, so a later RebuildPreview can show
	/// them again.
	/// </summary>
	public void PreviewOff() {
		HideAllContainers();
		state = EditedRoomState.Hidden;
		playerFigure.SetActive(false);
	}

	public void PostProcessInEditor() {
		// Iterates backwards because each immediate destroy shifts the later children down.
		for (int i = StainsContainer.childCount - 1; i >= 0; --i) {
			DestroyImmediate(StainsContainer.GetChild(i).gameObject);
		}

		// The collider is built only when missing, so repeated post-processing adds no second one.
		if (!FloorMeshContainer.GetComponent<BoxCollider>()) {
			BuildFloorCollider();
		}

		BuildNavMesh();
		PostProcess();
	}
	/// <summary>
	/// Перестроить с новыми настройками или удалить комнату из отображаемого здания.
	/// </summary>
	/// <param name="roomConf"></param>
	/// <param name="roomViewResetMode"></param>
	public void RebuildPreview(RoomConfig roomConf, RoomViewResetMode roomViewResetMode, IsoRoomViewProps roomViewProps) {
		conf = roomConf;
		viewProps = roomViewProps;
		// A fresh seed is drawn on every rebuild, so random prefab and sprite choices differ from
		// one preview to the next. The same generator is handed to the config so both draw from
		// it.
		int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		ThreadRandom.SeedGlobal(seed);
		random = new ThreadRandom();
		roomConf.SetThreadRandom(random);
		// The following steps run in order with monitoring disabled; each builds on the tile map
		// and containers created before it.
		isBuilding = true;
		RecreateContainersInEditor(roomViewResetMode);
		RecreateEmptyTileMap();
		ChooseDefaultFloorSprite();
		BuildFloor();
		BuildFloorFrame();
		BuildColliders();
		BuildBackWalls();
		BuildFrontWalls();
		BuildBasement();
		BuildFloorMesh(roomConf.floorVerts);
		ShowHideFloorTiles();
		GizmosHelper.Instance.Clear();
		isBuilding = false;
		// The player marker is shown only when the config asks for a player start coordinate.
		playerFigure.SetActive(conf.setPlayerCoord);
		SetAmbientLightFromConfig();
		BuildDoorsInEditor();
		PlaceWallObjects(null, false);
		// Preview state is what lets OnDrawGizmos draw the iso grid and lets
		// ToggleDisplayPlayerIniCoord show the marker.
		state = EditedRoomState.Preview;
	}

	public void RecreateContainersInEditor(RoomViewResetMode roomViewResetMode) {
		DestroyContainers(roomViewResetMode);
		GenerateContainers();
		DisallowEditContainers();
		// After a Full reset the recreated containers are not explicitly shown.
		if (roomViewResetMode != RoomViewResetMode.Full) {
			ShowAllContainers();
		}
	}

	private void ShowHideFloorTiles() {
		int c = 0;
		foreach (Transform t in FloorContainer) {
			// With isDrawOneFloorTile, only the first floor child stays active; c counts children
			// in order. Without it, every tile is reactivated.
			if (viewProps.isDrawOneFloorTile) {
				if (c > 0) {
					t.gameObject.SetActive(false);
				}
			} else {
				t.gameObject.SetActive(true);
			}
			c++;
		}
	}

	public void ShowHideIsoGrid(bool state) {
		showIsoGrid = state;
	}

	private void ShowAllContainers() {
		foreach (Transform t in containerList) {
			t.gameObject.SetActive(true);
		}
	}

	private void ShowContainer(Transform container) {
		container.gameObject.SetActive(true);
	}

	/// <summary>
	/// The marker is always moved. It is visible only when the config sets a player coordinate and
	/// the room is not Hidden.
	/// </summary>
	public GameObject ToggleDisplayPlayerIniCoord(Vector2 figurePos) {
		bool x = conf.setPlayerCoord;
		if (state == EditedRoomState.Hidden) {
			x = false;
		}
		playerFigure.SetActive(x);
		playerFigure.transform.localPosition = conf.iPos(figurePos);
		return playerFigure;
	}

	protected void UpdateObjectsAfterInstantiate(GameObject go) {
	}
}
