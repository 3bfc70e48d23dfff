using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Room door list kept in the shared DoorList; constructing an instance replaces or clears the
/// doors already there.
/// </summary>
public class RoomDoors : IEnumerable<DoorArea>
{
    private DoorList dl;

    public RoomDoors()
    {
        dl = DoorList.Instance;
        dl.doors.Clear();
    }

    public RoomDoors(DoorArea[] doorAreas)
    {
        dl = DoorList.Instance;
        if (doorAreas != null)
            dl.doors = new List<DoorArea>(doorAreas);
        else
            dl.doors.Clear();
    }

    public void AddDoorWithUndo(DoorPoint dp, Vector2 sectorA, Vector2 sectorB)
    {
        // Afterwards the new door is the only selected one.
        DeselectAll();
        DoorArea da = new DoorArea
        {
            point1 = dp.newDoorCoord1,
            point2 = dp.newDoorCoord2,
            orientation = dp.orientation,
            segIdx = dp.segIdx,
            selected = true
        };
        da.GetScalarPoints(sectorA, sectorB);
        dl.SaveForUndo();
        dl.doors.Add(da);
    }

    public bool CheckDoorPointAvailable(DoorPoint dp)
    {
        DoorArea[] sameSegmentDoors = GetSameSegmentDoors(dp.segIdx);
        if (sameSegmentDoors.Length == 0)
            return true;
        // Example: scalarCoord 5 with passageSize 2 gives [4, 6]. A door spanning [7, 9] with gap
        // 1.5 conflicts, because 6 > 5.5.
        float dpRangeMin = dp.scalarCoord - dp.passageSize / 2f;
        float dpRangeMax = dp.scalarCoord + dp.passageSize / 2f;
        foreach (var da in sameSegmentDoors)
        {
            // The comparisons are strict, so a range exactly gap away from a door still counts as
            // free.
            bool isOverlapping = dpRangeMax > da.scalarPoints[0] - dp.gap && dpRangeMin < da.scalarPoints[1] + dp.gap;
            if (isOverlapping)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Перемещает дверь по сегменту, если это возможно
    /// </summary>
    /// <param name="door">Дверь, которую требуется переместить</param>
    /// <param name="pos1">Первая точка сегмента, по которому движется дверь</param>
    /// <param name="pos2">Вторая точка сегмента, по которому движется дверь</param>
    public void MoveDoorWithUndo(DoorArea door, Vector2 pos1, Vector2 pos2, FloorVertices fv, int passageSize, int doorGap)
    {
        /* 1. Запрет на перемещение, если длина перемещения меньше длины прохода */
        if ((pos1 - pos2).magnitude < passageSize)
            return;

        /* 2. Предотвращает перемещение двери при нажатии ЛКМ рядом с дверью */
        int i = door.segIdx;
        if (!IsBothPointsOnLine(pos1, pos2, fv[i], fv[i + 1]))
            return;

        DoorArea newVersion = new DoorArea(door, pos1, pos2, fv[i], fv[i + 1]);

        /* 3. Запрет на перемещение, если дверь выходит за пределы стены */
        if (newVersion.scalarPoints[1] < newVersion.scalarPoints[0])
            return;

        /* 4. Проверка пересечения с другими дверями на том же сегменте */
        DoorArea[] sameSegmentDoors = GetSameSegmentDoors(i);

        foreach (DoorArea d in sameSegmentDoors)
        {
            // This comparison keeps the door being moved from blocking itself.
            if (d == door)
                continue;

            /* 4.1. Если двери пересекаются (пересекаются квадраты, очерченные вокруг дверей) */
            if (!(newVersion.scalarPoints[1] <= d.scalarPoints[0] - doorGap || newVersion.scalarPoints[0] >= d.scalarPoints[1] + doorGap))
                return;
        }
        /* 5. Перемещение */
        dl.SaveForUndo();
        ReplaceDoor(door, newVersion);
    }

    public int Count { get { return dl.doors.Count; } }

    /// <summary>
    /// Удаляет дверь из списка
    /// </summary>
    /// <param name="da">Удаляемая дверь</param>
    public void DeleteDoorWithUndo(DoorArea da)
    {
        dl.SaveForUndo();
        // Removes the first matching entry; nothing happens if the door is not there.
        dl.doors.Remove(da);
    }

    /// <summary>
    /// Сбрасывает статус выделенности всех дверей
    /// </summary>
    public void DeselectAll()
    {
        // Doors are changed in place during iteration; DoorArea is a reference type, since
        // selected can return null.
        foreach (DoorArea d in dl.doors)
            d.selected = false;
    }

    /// <summary>
    /// Возвращает выделенную дверь, если такая есть, иначе null
    /// </summary>
    public DoorArea selected
    {
        get
        {
            // Returns the first selected door in list order.
            foreach (DoorArea d in dl.doors)
            {
                if (d.selected)
                    return d;
            }
            return null;
        }
    }

    public DoorArea[] ToArray()
    {
        // The array holds the same objects, so idx is also written on the stored doors, and it
        // reflects their order at the time of this call.
        DoorArea[] doors = dl.doors.ToArray();
        for (int i = 0; i < doors.Length; i++)
            doors[i].idx = i;
        return doors;
    }

    /// <summary>
    /// Обновление точек дверей, если изменились координаты в массиве точек
    /// </summary>
    /// <param name="fv">Массив точек пола</param>
    public void UpdatePoints(FloorVertices fv)
    {
        foreach (DoorArea d in dl.doors)
        {
            LineDir ld = d.lineDir;
            // Door ends are rebuilt from offsets measured from the lower-coordinate end of the
            // side, so doors stay the same distance from it when a wall moves.
            Vector2 lowestPoint = LineHelper.GetLowestCoordPoint(ld, fv[d.segIdx], fv[d.segIdx + 1]);
            if (ld == LineDir.Horizontal)
            {
                d.point1 = new Vector2(lowestPoint.x + d.scalarPoints[0], lowestPoint.y);
                d.point2 = new Vector2(lowestPoint.x + d.scalarPoints[1], lowestPoint.y);
            }
            else
            {
                d.point1 = new Vector2(lowestPoint.x, lowestPoint.y + d.scalarPoints[0]);
                d.point2 = new Vector2(lowestPoint.x, lowestPoint.y + d.scalarPoints[1]);
            }
        }
    }

    /// <summary>
    /// Пересчитывает segIdx для каждой двери
    /// </summary>
    public void UpdateSegments(FloorVertices fv)
    {
        List<DoorArea> doors = new List<DoorArea>();
        foreach (DoorArea d in dl.doors)
        {
            // A door whose two ends lie on no side is dropped from the list.
            for (int i = 0; i < fv.Count; i++)
            {
                if (IsBothPointsOnLine(d.point1, d.point2, fv[i], fv[i + 1]))
                {
                    d.segIdx = i;
                    doors.Add(d);
                }
            }
        }
        dl.doors = new List<DoorArea>(doors);
    }

    public IEnumerator<DoorArea> GetEnumerator()
    {
        foreach (DoorArea d in dl.doors)
            yield return d;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /* Приватные методы */

    /// <summary>
    /// Возвращает список дверей, лежащих на одной линии
    /// </summary>
    /// <param name="segIdx">Индекс линии</param>
    private DoorArea[] GetSameSegmentDoors(int segIdx)
    {
        List<DoorArea> doorList = new List<DoorArea>();
        foreach (DoorArea d in dl.doors)
            if (d.segIdx == segIdx)
                doorList.Add(d);
        // Ordered by each door's start offset along the side.
        return doorList.OrderBy(o => o.scalarPoints[0]).ToArray();
    }

    private bool IsBothPointsOnLine(Vector2 p1, Vector2 p2, Vector2 a, Vector2 b)
    {
        // Each end is tested with a tolerance of 0.001.
        return LineHelper.IsPointOnLine2D(p1, a, b, 0.001f) && LineHelper.IsPointOnLine2D(p2, a, b, 0.001f);
    }

    private void ReplaceDoor(DoorArea old, DoorArea replace)
    {
        for (int i = 0; i < Count; i++)
            if (dl.doors[i] == old)
            {
                dl.doors[i] = replace;
                break;
            }
    }
}
