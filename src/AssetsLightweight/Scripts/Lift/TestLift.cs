using System.Collections;
using UnityEngine;

public class TestLift : MonoBehaviour, ILift, IUpdateAfterInstantiate
{
    [Tooltip("Параметры лифта")]
    public LiftParams _props;
    [Tooltip("Направление, в котором ходит")]
    public LiftDirection _direction;

    // Время перелёта из нижней локации на верхний этаж и обратно
    private const float travelTime = 3.5f;

    // Внимание! _room задаётся после загрузки карты - после этого вызывается AfterInstantiateUpdate

    private Room _room;
    private GameObject floor;
    private Vector3 iniPos;

    /// <summary>
    /// Makes Init run only once, even if AfterInstantiateUpdate is called again.
    /// </summary>
    private bool isInitialized = false;

    // Если лифт в этом состоянии, игрок не может поехать
    private bool isEntered = false;

    // Если лифт в этом состоянии, игрок не может вызвать его кнопками
    private bool isInReceiveMode = false;


    private void Init()
    {
        if (isInitialized)
            return;

        isInitialized = true;

        // Локационный лифт спрятан за стеной — прячем пол под ним
        if (direction.side == LiftDir.Down)
        {
            // Needs _room, which AfterInstantiateUpdate sets just before calling Init.
            ShowHideFloor(false);
        }

        // Throws if there is no LiftTrigger child.
        GetComponentInChildren<LiftTrigger>().SetOnLiftEnter(OnLiftEnter);

        iniPos = transform.localPosition;
        // Throws if there is no direct child named Floor.
        floor = transform.Find("Floor").gameObject;
    }


    #region ILift implementation

    public string Id => _props.id;

    public LiftDirection direction => _direction;

    public LiftParams props
    {
        get { return _props; }
        set { _props = value; }
    }
    
    public string connectsTo => _props.connectsTo;

    public Vector3 position => transform.position;

    public void LiftPlayer(Vector3 targetPosition, System.Action onReachDest)
    {
        var gpsm = GamePlayStateManager.Inst;
        var player = PlayerManager.instancePlayer;

        // Во время поездки не можем стрелять, поэтому выключаем управление
        gpsm.DisableInput();

        // Во время поездки нельзя нанести игроку урон - персонажу некуда будет дальше идти
        player.SetInvulnerability(true);
        // Как при телепорте ведьмы: в полёте игрок не задевает дверей и порталов нижнего этажа
        player.capsule.enabled = false;

        // Keeping world position while parenting lets the player ride along as Travel moves the
        // lift.
        player.transform.SetParent(transform, true);
        player.transform.localPosition = new Vector3(0, 0.6f, 0f);

        StartCoroutine(Travel(position, targetPosition, delegate ()
        {
            // Во время полёта было выключено управление, надо включить и отпустить игрока из лифта
            gpsm.EnableInput();

            player.SetInvulnerability(false);
            player.capsule.enabled = true;

            // Runs after input and the capsule are restored.
            onReachDest();
        }));
    }

    #endregion

    public Room room => _room;

    // Эти методы вызываются лифтом, когда другой лифт начал посадку в него
    public void SetReceiveMode()
    {
        isInReceiveMode = true;

        floor.SetActive(false);
    }

    public void ResetReceiveMode()
    {
        // The floor returns at once, but entry stays blocked for 3 more seconds, so the player
        // arriving in this trigger cannot start a return trip in that window.
        StartCoroutine(ResetReceiveModeTimer());

        floor.SetActive(true);
    }
    
    // Вызывается при рестарте карты - при этом состояние лифта тоже должно перезапускаться
    public void Reset()
    {
        // The floor and a running ResetReceiveModeTimer are left alone; the timer still clears the
        // flags later.
        transform.localPosition = iniPos;
        isEntered = false;
        isInReceiveMode = false;
    }

    // IUpdateAfterInstantiate
    public void AfterInstantiateUpdate(Room parentRoom)
    {
        // Задаём, после того как объект проинициализировался, т.к. Init зависит от комнаты
        _room = parentRoom;

        Init();
    }

    private RoomCoord[] GetFloorCoords()
    {
        Vector2 location = transform.localPosition;

        // Example: a position of (3.4, 7.6) rounds to (3, 8), which gives the 2×2 block (2..3,
        // 7..8).
        float x = Mathf.Round(location.x);
        float y = Mathf.Round(location.y);

        return new RoomCoord[4] {
            RoomCoord.FromVector2Coords(x - 1, y - 1), RoomCoord.FromVector2Coords(x, y - 1),
            RoomCoord.FromVector2Coords(x - 1, y), RoomCoord.FromVector2Coords(x, y)
        };
    }


    #region Handlers

    private void OnLiftEnter()
    {
        if (isEntered || isInReceiveMode)
            return;

        // Лифт, с которым соединяет этот, - в зоне выше или ниже
        var destLift = ZoneGeneration.ZoneGenerationManager.Instance.GetLift(connectsTo, direction.side);
        // Set before the trip, so re-entering the trigger mid-flight is ignored.
        isEntered = true;

        destLift.lift.SetReceiveMode();
        LiftPlayer(destLift.lift.position, () =>
        {
            // The zone switches first; then the receiver starts its 3 s lockout and this lift
            // snaps back to iniPos.
            ZoneManager.Instance.SwitchZone(destLift);
            destLift.lift.ResetReceiveMode();
            // Лифт возвращается на свой этаж
            Reset();
        });
    }
    #endregion

    private IEnumerator ResetReceiveModeTimer()
    {
        yield return new WaitForSeconds(3f);
        isInReceiveMode = false;
        isEntered = false;
    }

    private void ShowHideFloor(bool state)
    {
        foreach (RoomCoord coord in GetFloorCoords())
        {
            RoomTile tile = _room.map.GetTile(coord.x, coord.y);
            
            // A missing tile, floor content or renderer only skips that coordinate.
            if (tile == null) 
                continue;

            TileContent tc = tile.GetContentOfType(TileContentType.Floor);

            if (tc == null) 
                continue;

            var spriteRenderer = tc.gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
                continue;
            
            spriteRenderer.enabled = state;
        }
    }
    
    // Едем с этажа в другую локацию или наоборот
    private IEnumerator Travel(Vector3 startPos, Vector3 endPos, System.Action onFinish)
    {
        // Сдвиг камеры по вертикали
        float startTime = Time.time;

        UnitPlayer player = PlayerManager.instancePlayer;

        // ease in out sine
        while (true)
        {
            // ratio goes from 0 to 1 over travelTime; example: 1.75 s in gives 0.5.
            float ratio = (Time.time - startTime) / travelTime;

            if (ratio >= 1.0f)
                break;

            transform.position = Vector3.Lerp(startPos, endPos, AnimHelper.EaseInOutSine(ratio));
            CameraManager.Instance.cameraHeight = player.transform.position.z;
            yield return null;
        }

        // The last loop frame stops short of ratio 1, so the lift is snapped to the exact endPos.
        transform.position = endPos;
        CameraManager.Instance.cameraHeight = player.transform.position.z;

        onFinish();
    }
}
