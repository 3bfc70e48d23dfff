/*
 * Holds placement data for an object in a room: whether it blocks wall decorations or floor
 * coverings, whether units can roll over it, and whether it is a quest object. It also keeps how
 * many units may hide under it and the room it belongs to, which AfterInstantiateUpdate assigns.
 * Quest toggling adds the object to the minimap or removes it, with variants limited to one
 * character each. The floor footprint is built from the obstacle collider and cached.
 */
using UnityEngine;

public class RoomItem : MonoBehaviour, IUpdateAfterInstantiate
{
	[Tooltip("Загораживает стену (т.е. за предметом нельзя повесить картину или другой неинтерактивный настенный предмет)")]
	public bool obscuresWall;
	[Tooltip("Под предметом не может быть ковра, рисунка, и т.д.")]
	public bool nothingUnderneath;
	[Tooltip("Может ли игрок перекатываться через объект, и летающие монстры летать поверх")]
	public bool isLower;
	[Tooltip("Является ли объект квестовым. Объект, помеченный как квестовый, отображается на карте восклицательным знаком")]
	public bool isQuestObject;
	[Tooltip("Свойство isQuestObject контролируется скриптом")]
	public bool scriptControlled;
	[Tooltip("К какому квесту относится")]
	public QuestProperty quest;
	[Tooltip("Является ли комплексным объектом (содержит внутри себя другие)")]
	public bool isComplex;
	[Tooltip("Коллайдер препятствия")]
	public BoxCollider obstacleCollider;
	[Tooltip("Отображать коллайдер на карте")]
	public bool showColliderOnMap;

	/// <summary>
	/// Assigned through AfterInstantiateUpdate after the room is instantiated.
	/// </summary>
	[HideInInspector]
	public Room room;

    /// <summary>
    /// Filled on first access and then reused, so later moves of the collider do not update the
    /// corners.
    /// </summary>
    private Vector3[] _cachedCorners;
    private Vector3 _cachedCenter;
	[System.NonSerialized]
	public MapObjType mapObjType;
	/// <summary>
	/// Проверка колличества юнитов, скрывающихся под объектом
	/// </summary>
	public int maxHidingUnits = 2;
	/// <summary>
	/// Проверка возможности для юнитов спрятаться под объектом
	/// </summary>
	public int HidingUnits { get; set; }

	/// <summary>
	/// With the default maximum of 2, this becomes false once HidingUnits reaches 2; no clamping
	/// happens here.
	/// </summary>
	public bool CanHideUnit => HidingUnits < maxHidingUnits;

    public void AfterInstantiateUpdate(Room parentRoom)
    {
		room = parentRoom;
    }
  
	/// <summary>
	/// Keeps the flag and the minimap marker in step.
	/// </summary>
	public void ToggleQuestObject(bool questObjectMarkState)
	{
		isQuestObject = questObjectMarkState;
		
		if (questObjectMarkState)
			MiniMap.Instance.AddQuestObject(transform);
		else
			MiniMap.Instance.RemoveObject(transform);
	}

	/// <summary>
	/// Acts only when the current character is the Detective; the following variants follow the
	/// same rule for their own characters.
	/// </summary>
	public void ToggleQuestObjectDetective(bool questObjectMarkState)
	{
		if (PlayerProfileController.CurrentCharacter != CharacterType.Detective)
		{
			return;
		}
		ToggleQuestObject(questObjectMarkState);
	}
	
	public void ToggleQuestObjectWitch(bool questObjectMarkState)
	{
		if (PlayerProfileController.CurrentCharacter != CharacterType.Witch)
		{
			return;
		}
		ToggleQuestObject(questObjectMarkState);
	}
	
	public void ToggleQuestObjectProfessor(bool questObjectMarkState)
	{
		if (PlayerProfileController.CurrentCharacter != CharacterType.Professor)
		{
			return;
		}
		ToggleQuestObject(questObjectMarkState);
	}
	
	public void ToggleQuestObjectAlienist(bool questObjectMarkState)
	{
		if (PlayerProfileController.CurrentCharacter != CharacterType.Alienist)
		{
			return;
		}
		ToggleQuestObject(questObjectMarkState);
	}
	
	public void ToggleQuestObjectMedium(bool questObjectMarkState)
	{
		if (PlayerProfileController.CurrentCharacter != CharacterType.Medium)
		{
			return;
		}
		ToggleQuestObject(questObjectMarkState);
	}

	public void ToggleQuestObjectVeteran(bool questObjectMarkState)
	{
		if (PlayerProfileController.CurrentCharacter != CharacterType.Veteran)
		{
			return;
		}
		ToggleQuestObject(questObjectMarkState);
	}


	/// <summary>
	/// Corners lie on the collider's max-z face and go around it: (min.x,min.y), (min.x,max.y),
	/// (max,max), (max.x,min.y), each transformed to world space.
	/// </summary>
	public Vector3[] FloorCorners
    {
        get
        {
            if(_cachedCorners == null || _cachedCorners.Length < 4)
            {
                _cachedCorners = new Vector3[4];

                var c = obstacleCollider;
                var min = c.center - c.size * 0.5f;
                var max = c.center + c.size * 0.5f;
                
                _cachedCorners[0] = c.transform.TransformPoint(new Vector3(min.x, min.y, max.z));
                _cachedCorners[1] = c.transform.TransformPoint(new Vector3(min.x, max.y, max.z));
                _cachedCorners[2] = c.transform.TransformPoint(max);
                _cachedCorners[3] = c.transform.TransformPoint(new Vector3(max.x, min.y, max.z));
            }
            return _cachedCorners;
        }
    }

    /// <summary>
    /// Midpoint of the diagonal from corner 0 to corner 2: corners at (0,0) and (2,4) give (1,2).
    /// Vector3.zero marks the value as not yet computed.
    /// </summary>
    public Vector3 FloorCenter
    {
        get
        {
            if (_cachedCenter == Vector3.zero)
            {
                _cachedCenter = FloorCorners[2] + (FloorCorners[0] - FloorCorners[2]) / 2;
            }

            return _cachedCenter;
        }
    }
}
