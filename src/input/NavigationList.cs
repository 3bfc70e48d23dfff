/*
 * Picks the element to move to from a list of candidate GameObjects, given the current element and
 * a direction angle. Active candidates within borderRangeAngleDirection of the direction are kept.
 * Those within rangeAngle of the best-aligned one form a group, and the nearest member of that
 * group wins. GetNearestConnection ignores direction and returns the closest active candidate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NavigationList
{
	private struct SortConteinerConnection
	{
		public GameObject element;

		public float angle;

		public float distance;
	}

	/// <summary>
	/// Width in degrees of the band above the best angle difference inside which candidates compete
	/// on distance alone.
	/// </summary>
	private readonly float rangeAngle;

	/// <summary>
	/// Largest difference in degrees a candidate may have from the requested direction.
	/// </summary>
	private readonly float borderRangeAngleDirection;

	public List<GameObject> connections;

	public NavigationList(float rangeAngle = 30f, float borderRangeAngleDirection = 60f)
	{
		this.rangeAngle = rangeAngle;
		this.borderRangeAngleDirection = borderRangeAngleDirection;
	}

	public GameObject GetConnectionObject(GameObject currentConnection, float directionAngle)
	{
		List<SortConteinerConnection> list = new List<SortConteinerConnection>(connections.Count);
		for (int i = 0; i < connections.Count; i++)
		{
			if (!(connections[i] == currentConnection) && !(connections[i].gameObject == null) && connections[i].gameObject.activeInHierarchy)
			{
				// Takes the direction from the current element to the candidate, then folds its
				// difference from directionAngle into 0 to 180.
				float a = AngleHelper.Vector2Angle(connections[i].transform.position - currentConnection.transform.position);
				a = diffAngle(directionAngle, a);
				if (!(a > borderRangeAngleDirection))
				{
					list.Add(new SortConteinerConnection
					{
						element = connections[i],
						angle = a,
						distance = Vector2.Distance(currentConnection.transform.position, connections[i].transform.position)
					});
				}
			}
		}
		list.Sort((SortConteinerConnection x, SortConteinerConnection y) => x.angle.CompareTo(y.angle));
		List<SortConteinerConnection> list2 = new List<SortConteinerConnection>(list.Count);
		foreach (SortConteinerConnection item in list)
		{
			// The list is sorted by angle, so the first item beyond best plus rangeAngle ends the
			// group. With angles 5, 20 and 40 and rangeAngle 30, the group is the first two.
			if (item.angle > list[0].angle + rangeAngle)
			{
				break;
			}
			list2.Add(item);
		}
		list2.Sort((SortConteinerConnection x, SortConteinerConnection y) => x.distance.CompareTo(y.distance));
		// An empty group returns null, meaning no candidate lies in that direction.
		if (list2.Count > 0)
		{
			return list2[0].element;
		}
		return null;
	}

	public GameObject GetNearestConnection(GameObject currentConnection)
	{
		List<SortConteinerConnection> list = new List<SortConteinerConnection>(connections.Count);
		for (int i = 0; i < connections.Count; i++)
		{
			if (!(connections[i] == currentConnection) && connections[i].gameObject.activeInHierarchy)
			{
				float angle = 0f;
				list.Add(new SortConteinerConnection
				{
					element = connections[i],
					angle = angle,
					distance = Vector2.Distance(currentConnection.transform.position, connections[i].transform.position)
				});
			}
		}
		list.Sort((SortConteinerConnection x, SortConteinerConnection y) => x.distance.CompareTo(y.distance));
		if (list.Count > 0)
		{
			return list[0].element;
		}
		return null;
	}

	/// <summary>
	/// Gives the smallest unsigned difference between two angles in degrees. For first 10 and
	/// second 350: (10-350)%360 is -340, adding 360 gives 20. For 350 and 10 the value is 340,
	/// which is over 180, so 360-340 returns 20.
	/// </summary>
	private float diffAngle(float first, float second)
	{
		float num = 0f;
		num = (first - second) % 360f;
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
