/*
 * Moves selection among a fixed array of buttons in response to four-direction interface move
 * events. StartShow makes the first button current and subscribes to OnMove, and Disable
 * unsubscribes, so moves arrive only after StartShow. Each move compares the direction to every
 * other active button against the move's reference angle, keeps those within 60 degrees, and
 * narrows to those within rangeAngle of the best. It then selects the nearest of those.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDynamicButtonsNavigation : MonoBehaviour, IScreenShow, IScreenDisable
{
	[Serializable]
	public struct DistanceElement
	{
		public GameObject element;

		public float angle;

		public float distance;
	}

	public GameObject[] buttons;

	private GameObject currentButton;

	/// <summary>
	/// Width in degrees of the band above the best angle difference inside which buttons compete on
	/// distance alone.
	/// </summary>
	public float rangeAngle = 20f;

	/// <summary>
	/// Candidates from the latest move, replaced on every FindObject call.
	/// </summary>
	public List<DistanceElement> distelElements;

	public void StartShow()
	{
		if (buttons != null && buttons.Length != 0)
		{
			currentButton = buttons[0];
			GlobalInputManager.InterfaceActions.OnMove += InputMove;
		}
	}

	public void Disable()
	{
		GlobalInputManager.InterfaceActions.OnMove -= InputMove;
	}

	private void InputMove(Direction4 direction)
	{
		switch (direction)
		{
		case Direction4.Down:
			MoveDown();
			break;
		case Direction4.Up:
			MoveUp();
			break;
		case Direction4.Left:
			MoveLeft();
			break;
		case Direction4.Right:
			MoveRight();
			break;
		}
	}

	private void MoveDown()
	{
		// Down uses a reference of 270 degrees; Up, Left and Right use 90, 180 and 0.
		FindObject((Transform temp, Transform current) => temp.position.y > current.position.y, 270f);
	}

	private void MoveUp()
	{
		FindObject((Transform temp, Transform current) => temp.position.y < current.position.y, 90f);
	}

	private void MoveLeft()
	{
		FindObject((Transform temp, Transform current) => temp.position.x > current.position.x, 180f);
	}

	private void MoveRight()
	{
		FindObject((Transform temp, Transform current) => temp.position.x < current.position.x, 0f);
	}

	private void FindObject(Func<Transform, Transform, bool> compareIgnoreButton, float refAngle)
	{
		distelElements = new List<DistanceElement>(buttons.Length);
		for (int i = 0; i < buttons.Length; i++)
		{
			// Buttons whose direction differs from refAngle by more than 60 degrees are dropped.
			if (!(buttons[i] == currentButton) && buttons[i].gameObject.activeInHierarchy && !(GetDistElement(currentButton.transform, buttons[i].transform, refAngle).angle > 60f))
			{
				distelElements.Add(GetDistElement(currentButton.transform, buttons[i].transform, refAngle));
			}
		}
		distelElements.Sort((DistanceElement x, DistanceElement y) => x.angle.CompareTo(y.angle));
		List<DistanceElement> list = new List<DistanceElement>(distelElements.Count);
		foreach (DistanceElement distelElement in distelElements)
		{
			// The list is sorted by angle, so the first element beyond best plus rangeAngle ends
			// the group.
			if (distelElement.angle > distelElements[0].angle + rangeAngle)
			{
				break;
			}
			list.Add(distelElement);
		}
		list.Sort((DistanceElement x, DistanceElement y) => x.distance.CompareTo(y.distance));
		if (list.Count > 0)
		{
			// When no button qualifies, currentButton stays put and nothing new is selected.
			currentButton = list[0].element;
			currentButton.GetComponent<Selectable>().Select();
		}
	}

	/// <summary>
	/// Records the slave's distance from master and the unsigned difference between refAngle and
	/// the direction to the slave.
	/// </summary>
	private DistanceElement GetDistElement(Transform master, Transform slave, float refAngle)
	{
		DistanceElement result = default(DistanceElement);
		result.element = slave.gameObject;
		result.distance = Vector2.Distance(master.position, slave.position);
		float num = AngleHelper.Vector2Angle(slave.position - master.position);
		num = distanceAngle(refAngle, num);
		result.angle = num;
		return result;
	}

	/// <summary>
	/// Folds the difference into 0 to 180: for a=0 and b=300, (0-300)%360 is -300, adding 360 gives
	/// 60.
	/// </summary>
	private float distanceAngle(float a, float b)
	{
		float num = 0f;
		num = (a - b) % 360f;
		if (num < 0f)
		{
			num += 360f;
		}
		if (num > 180f)
		{
			return 360f - num;
		}
		return num;
	}
}
