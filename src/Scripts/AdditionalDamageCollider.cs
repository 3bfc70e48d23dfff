/*
 * Extra collider tied to a unit: it disables itself once the unit dies and reports whether the
 * mouse cursor counts as over that unit.
 */
using UnityEngine;

public class AdditionalDamageCollider : MonoBehaviour
{
	public Unit unit;
	[Tooltip("Если включено, попадание будет регистрироваться всегда, когда пуля задевает коллайдер\n" +
	         "Если выключено, попадание будет зарегистрировано только если курсор наведен на этого врага")]
	public bool alwaysHit;
	
	private void Start(){
		if (unit != null) {
			unit.OnDie += DisableCollider;
		}
	}

	/// <summary>
	/// Player units always count as under the cursor. Other units test the cursor's world point
	/// against their renderer. A missing unit logs an error and yields false.
	/// </summary>
	public bool IsMouseOver
	{
		get
		{
			if ( unit == null )
			{
				Debug.LogError("Unit is null on additional collider");
				return false;
			}

			if ( unit.type == UnitType.Player )
			{
				return true;
			}
			return unit.IsPointOverRenderer(Camera.main
				.ScreenToWorldPoint(Input.mousePosition));
		}
	}

	private void DisableCollider()
	{
		Collider col = GetComponent<Collider>();

		if ( col != null )
		{
			col.enabled = false;
		}
	}
}
