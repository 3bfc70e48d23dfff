using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Room floor polygon held as a ring in the shared FloorVertsList. Indices wrap, so this[Count] is
/// this[0], and constructing an instance clears the shared list.
/// </summary>
public class FloorVertices : IEnumerable<Vector2>
{
    private enum InsertionOrder { Before, After }
    public const int MinVertCount = 4;
    private FloorVertsList vl;

    public FloorVertices()
    {
        // All instances share one list, so a new instance discards the vertices of any earlier
        // one.
        vl = FloorVertsList.Instance;
        vl.Clear();
    }

    public FloorVertices(Vector2[] verts)
    {
        vl = FloorVertsList.Instance;
        vl.Clear();
        // Every vertex passed in is marked as a corner; the flags are not recomputed here.
        foreach (Vector2 v in verts)
            vl.verts.Add(new FloorVertex(v, true));
    }

    /* Публичные методы */
    public void Add(Vector2 point, bool isCorner = false)
    {
        vl.verts.Add(new FloorVertex(point, isCorner));
        // Flags are recomputed for the whole ring, because the new point also changes the
        // neighbours of the first and last vertices.
        UpdateCornerMarks();
    }

    public string Check()
    {
        // Returns a message for the user, or null when every side is horizontal or vertical.
        if (GetSlantedLine() != -1)
            return "Форма комнаты не должна содержать наклонных линий. Исправьте наклонные линии.";
        return null;
    }

    public int Count => vl.verts.Count;

    public Vector2 GetPolyCenter()
    {
        // Returns the polylabel point, found to a precision of 0.5 polygon units, rather than the
        // average of the vertices.
        Polylabel pol = new Polylabel();
        pol.SetOuterPolygon(ToArray());
        pol.SetPrecision(0.5f);
        return pol.GetLabelPos();
    }

    public Rect GetMinRect()
    {
        // With no vertices the infinities are never replaced and go straight into the rect.
        float minX = Mathf.Infinity;
        float minY = Mathf.Infinity;
        float maxX = Mathf.NegativeInfinity;
        float maxY = Mathf.NegativeInfinity;
        foreach (Vector2 v in this)
        {
            if (v.x < minX)
                minX = v.x;
            if (v.x > maxX)
                maxX = v.x;
            if (v.y < minY)
                minY = v.y;
            if (v.y > maxY)
                maxY = v.y;
        }
        return new Rect(minX, minY, maxX - minX, maxY - minY);
    }

    public bool IsCorner(int index)
    {
        // The index wraps, so negative values and values past Count are accepted.
        return vl.verts[GetRealIndex(index)].isCorner;
    }

    /// <summary>
    /// Each side i runs to i+1, the closing side included; the side numbered skipIdx is not tested.
    /// </summary>
    public bool IsLineIntersectsPoly(Vector2 a1, Vector2 a2, int skipIdx)
    {
        for (int i = 0; i < Count; i++)
        {
            if (i == skipIdx)
                continue;
            Vector2 b1 = this[i];
            Vector2 b2 = this[i + 1];
            if (LineHelper.IsIntersecting(a1, a2, b1, b2))
                return true;
        }
        return false;
    }

    public void InsertWithUndo(int index, Vector2 point, bool isCorner = false)
    {
        // The snapshot comes before the insert so undo restores the earlier shape. The index is
        // not wrapped and must be within 0..Count.
        vl.SaveForUndo();
        Insert(index, point, isCorner);
        UpdateCornerMarks();
    }

    /// <summary>
    /// Перемещает точку в новую позицию
    /// </summary>
    /// <param name="index">Индекс перемещаемой точки</param>
    /// <param name="newPosition">Расположение на плоскости карты</param>
    /// <returns>Возвращает индекс перемещаемой точки в массиве FloorVertices (обычно равен index, но бывает и ещё один, исходя из правил работы с вершинами полигона MoveNonCorner)</returns>
    public int MovePointWithUndo(int index, Vector2 newPosition)
    {
        // Сохранение начала транзакции
        vl.StartTransaction();
        Vector2 oldPosition = this[index];
        int newIndex = index;
        // Dragging a corner pulls both of its sides along; dragging any other point adds new
        // corners to its side.
        if (IsCorner(index))
        {
            /* Перемещает углы полигона комнаты */
            bool moved = MoveCorner(index, newPosition, oldPosition);
            // Duplicates are removed before the intersection test so points pulled onto each other
            // don't remain as zero-length sides.
            RemoveDuplicatePoints();
            // Сброс транзакции и выход при неудачном перемещении
            if (!moved || CheckIntersections())
            {
                // Dropping the transaction leaves the stored vertices as they were before the
                // move.
                vl.ResetTransaction();
                return newIndex;
            }
        }
        else
            /* Перемещает все точки полигона, не являющиеся углами */
            newIndex = MoveNonCorner(index, newPosition, oldPosition);

        // Сохранение для Undo и коммит транзакции
        vl.SaveForUndo();
        vl.CommitTransaction();
        // Corner flags are recomputed on the committed list.
        UpdateCornerMarks();

        return newIndex;
    }

    /// <summary>
    /// Сдвигает все точки так, чтобы минимальные координаты по обеим осям стали равны нулю
    /// </summary>
    public void NormalizeCoords()
    {
        // Example: a minimum corner at (3, -2) shifts every point by (-3, +2), so the rect then
        // starts at (0, 0).
        Rect minRect = GetMinRect();
        float shiftX = -minRect.xMin;
        float shiftY = -minRect.yMin;
        for (int i = 0; i < Count; i++)
        {
            Vector2 point = vl.verts[i].point;
            this[i] = new Vector2(point.x + shiftX, point.y + shiftY);
        }
    }

    public void RemoveAtWithUndo(int index)
    {
        // Сохранить вершины полигона пола, чтобы была возможность откатиться назад с помощью Ctrl + Z
        vl.SaveForUndo();
        // The index is not wrapped. Removing a vertex can leave a slanted side between its former
        // neighbours, which CorrectSlantedLine then tries to repair.
        vl.verts.RemoveAt(index);
        CorrectSlantedLine();
        UpdateCornerMarks();
    }

    public void RemoveNoneCornerPoints()
    {
        // i advances only when nothing was removed, because RemoveAt shifts the next vertex into
        // position i.
        int i = 0;
        while (i < Count)
        {
            if (!vl.verts[i].isCorner)
                vl.verts.RemoveAt(i);
            else
                i++;
        }
        UpdateCornerMarks();
    }

    public Vector2[] ToArray()
    {
        Vector2[] vx = new Vector2[Count];
        for (int i = 0; i < Count; i++)
            vx[i] = this[i];
        return vx;
    }

    /// <summary>
    /// Возвращает положение точки по указанному индексу
    /// </summary>
    public Vector2 this[int i]
    {
        // Indices wrap in both directions: with 5 vertices, -1 reads vertex 4 and 6 reads vertex
        // 1. With no vertices the integer modulo throws DivideByZeroException.
        get => vl.verts[GetRealIndex(i)].point;
        set
        {
            int j = GetRealIndex(i);
            // After wrapping, j is always in range, so the corner flag is kept. The new
            // FloorVertex gets a new guid, so FloorVertex values captured earlier no longer match
            // by guid.
            bool c = j < vl.verts.Count ? vl.verts[j].isCorner : false;
            vl.verts[j] = new FloorVertex(value, c);
        }
    }

    public IEnumerator<Vector2> GetEnumerator()
    {
        foreach (FloorVertex v in vl.verts)
            yield return v.point;
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    /* Приватные методы */

    /// <summary>
    /// Изменяет координаты точки с индексом pi, чтобы лежала точно на линии, образованной двумя точками a и b
    /// </summary>
    /// <param name="pi">Индекс корректируемой точки</param>
    /// <param name="ai">Индекс луча, заходящий в точку, корректируемую точку</param>
    /// <param name="bi">Индекс луча, исходящего из корректируемой точки</param>
    /// <returns>Возвращает True в случае успешной корректировки, иначе - False</returns>
    private bool AdjustPointToLine(int pi, int ai, int bi)
    {
        Vector2 p = this[pi];
        Vector2 a = this[ai];
        Vector2 b = this[bi];
        // The side a→b is treated as axis-aligned, and p takes its shared coordinate. Example:
        // a=(2,5), b=(8,5) is horizontal, so p=(4,6) becomes (4,5).
        LineDir ab = RoomEditorHelper.GetLineDir(a, b);
        Vector2 correctedP;
        if (ab == LineDir.Horizontal)
            correctedP = new Vector2(p.x, a.y);
        else
            correctedP = new Vector2(a.x, p.y);
        // The correction is refused if it would land on another vertex or on a side that is not
        // next to the point.
        if (!CheckVertexDestination(pi, correctedP))
            return false;
        this[pi] = correctedP;
        return true;
    }

    /// <summary>
    /// Проверяет наличие пересечений линий полигона
    /// </summary>
    private bool CheckIntersections()
    {
        // Side i is compared only with sides that share no vertex with it: j runs from i+2 to
        // i+Count-2 and wraps. Example: Count=6, i=0 checks sides 2, 3 and 4.
        int Count = this.Count;
        for (int i = 0; i < Count - 1; i++)
            for (int j = i + 2; j < i + Count - 1; j++)
                if (LineHelper.IsIntersecting(this[i], this[i + 1], this[j], this[j + 1]))
                    return true;
        return false;
    }

    /// <summary>
    /// Проверяет, чтобы перемещаемая точка не заняла пространство, занятое уже другой точкой
    /// </summary>
    private bool CheckVertexDestination(Vector2 destination)
    {
        // The point's own current position also counts as occupied, so a zero-length move is
        // refused.
        foreach (FloorVertex v in vl.verts)
            if (v.point == destination)
                return false;
        return true;
    }

    /// <summary>
    /// Проверяет по-разному, в зависимости от идентификатора корректируемой точки, чтобы она не залезла на другую точку. Во время проверки временно "вырезает" области вокруг перемещаемой точки
    /// </summary>
    private bool CheckVertexDestination(int movingPointIndex, Vector2 destination)
    {
        /* Проверка на занятость другими точками */
        foreach (FloorVertex v in vl.verts)
            if (v.point == destination)
                return false;

        // Only Count-3 sides, starting after the moving point, are tested for the destination; the
        // two sides at the point and the side before them are skipped. Example: Count=8, index 2
        // tests sides 3..7 (7 runs to 0) and skips 0, 1 and 2.
        int Count = this.Count;

        // Индекс начала "не учитываемых" точек
        int dense = movingPointIndex + 1;

        //  Индекс конца "не учитываемых" точек. 2 точки закрывают перемещаемую и соседние точки. Дополнительные 1 или 2 точки нужны для невозможности проникновения в дыру, проделанную в прямых 1-й или 2-й точкой. 3 ( = 1 + 2)
        int hole = movingPointIndex + 1 + Count - 3;
        for (int j = dense; j < hole; j++)
            if (LineHelper.IsPointOnLine2D(destination, this[j], this[j + 1], 0.001f))
                return false;
        return true;
    }

    /// <summary>
    /// Корректирует ошибки, связанные с появлением наклонной линии<br/>
    /// <b>Алгоритм работы:</b><br/>
    /// 1) Удалить точку, находящуюся между линиями наклонной линии<br/>
    /// 2) В случае, если удаление не помогло - поочерёдно попробовать принудительно скорректировать каждую из сторон
    /// </summary>
    private void CorrectSlantedLine()
    {
        // Only the first slanted side found is repaired.
        int slantedLine = GetSlantedLine();
        if (slantedLine == -1)
            return;

        /* Решение №1, удаление точки */
        for (int i = 0; i <= 1; i++)
        {
            // Сохраняем начало процесса записи транзакций
            vl.StartTransaction();

            // Удаляем точку, на вершине между двух лучей
            // + i нужен по причине того, что на месте вершины могут быть ещё точки и нужно будет проверить ещё и по ним (в цикле)
            vl.verts.RemoveAt(GetRealIndex(slantedLine + i));

            // A removal is kept only if no slanted side remains. Otherwise the reset restores the
            // list, so on the second pass slantedLine+1 still refers to the original end of the
            // slanted side.
            if (GetSlantedLine() == -1)
            {
                vl.CommitTransaction();
                return;
            }
            vl.ResetTransaction();
        }

        /* Решение №2, корректировка точек (2 попытки) */
        vl.StartTransaction();
        // First attempt: move the start of the slanted side onto the line of the following side
        // (slantedLine+1 to +2).
        if (AdjustPointToLine(slantedLine, slantedLine + 1, slantedLine + 2) && GetSlantedLine() == -1)
        {
            vl.CommitTransaction();
            return;
        }
        vl.ResetTransaction();

        vl.StartTransaction();
        // Second attempt: move the end of the slanted side onto the line of the side before it. If
        // this also fails, the slanted side stays.
        if (AdjustPointToLine(slantedLine + 1, slantedLine, slantedLine - 1) && GetSlantedLine() == -1)
        {
            vl.CommitTransaction();
            return;
        }
        vl.ResetTransaction();
    }

    /// <summary>
    /// Vertices are looked up by guid, not by position. An unknown guid logs an error and returns
    /// -1.
    /// </summary>
    private int GetIndex(FloorVertex v)
    {
        for (int i = 0; i < vl.verts.Count; i++)
            if (v.guid == vl.verts[i].guid)
                return i;
        Debug.LogError("Element " + v.guid + " is not found");
        return -1;
    }

    private int GetRealIndex(int circledIndex)
    {
        int Count = vl.verts.Count;
        // In C#, % keeps the sign of the left operand, so -1 % 5 is -1; adding Count and taking
        // the modulo again gives (-1+5)%5 = 4.
        return ((circledIndex % Count) + Count) % Count;
    }

    private int GetSlantedLine()
    {
        for (int i = 0; i < Count; i++)
            if (IsSlanted(this[i], this[i + 1]))
                return i;
        return -1;
    }

    private FloorVertex GetVertex(int circledIndex)
    {
        return vl.verts[GetRealIndex(circledIndex)];
    }

    private void Insert(int index, Vector2 point, bool isCorner = false)
    {
        vl.verts.Insert(index, new FloorVertex(point, isCorner));
    }

    private void InsertAfter(FloorVertex target, Vector2 point, bool isCorner = false)
    {
        // The +1 is wrapped, so "after the last vertex" means index 0, which is the same place in
        // the ring.
        int i = GetRealIndex(GetIndex(target) + 1);
        Insert(i, point, isCorner);
    }

    private void InsertBefore(FloorVertex target, Vector2 point, bool isCorner = false)
    {
        int i = GetIndex(target);
        Insert(i, point, isCorner);
    }

    private bool IsSlanted(Vector2 a, Vector2 b)
    {
        // Coordinates are truncated toward zero before comparing, so differences within one unit
        // don't count. Example: 2.1 and 2.9 both give 2, and -0.5 and 0.5 both give 0.
        return ((int)a.x != (int)b.x && (int)a.y != (int)b.y);
    }

    /// <summary>
    /// Выполняет перемещение угла полигона
    /// </summary>
    /// <param name="index">Индекс угловой точки, которую требуется переместить</param>
    /// <param name="newCentralPointPosition">Позиция перемещаемого угла</param>
    /// <param name="oldCentralPointPosition">Старая позиция перемещаемого угла</param>
    /// <returns>Возвращает True в случае успешного перемещения, иначе - False</returns>
    private bool MoveCorner(int index, Vector2 newCentralPointPosition, Vector2 oldCentralPointPosition)
    {
        if (!CheckVertexDestination(index, newCentralPointPosition))
            return false;

        // Walks backwards through the vertices and moves each one, up to and including the
        // previous corner, so the side stays axis-aligned. The isCorner flag is read before the
        // move.
        int vi = index;
        FloorVertex adjacentPoint;
        // Корректирует "несуществующие" углы с предшествующей стороны
        do
        {
            vi--;
            adjacentPoint = GetVertex(vi);
            MoveVertexAdjacentToCorner(vi, newCentralPointPosition, oldCentralPointPosition);
        }
        while (!adjacentPoint.isCorner);

        // The same walk forwards, up to and including the next corner.
        vi = index;
        // Корректирует "несуществующие" углы со следующей стороны
        do
        {
            vi++;
            adjacentPoint = GetVertex(vi);
            MoveVertexAdjacentToCorner(vi, newCentralPointPosition, oldCentralPointPosition);
        }
        while (!adjacentPoint.isCorner);
        // The corner is written with isCorner false and a new guid; UpdateCornerMarks sets the
        // flag again after commit.
        vl.verts[index] = new FloorVertex(newCentralPointPosition);
        return true;
    }

    /// <summary>
    /// Перемещает точку в прямой либо пытается её переместить, вводя новые точки после или до точки перемещения
    /// </summary>
    /// <param name="movingPointindex">Индекс перемещаемой точки</param>
    /// <param name="newMovingPointPosition">Позиция, на которую перемещается точка movingPointindex</param>
    /// <param name="oldMovingPointPosition">Позиция, с которой перемещается точка movingPointindex</param>
    /// <returns>Возвращает индекс movingPointindex после перемещения точки</returns>
    private int MoveNonCorner(int movingPointindex, Vector2 newMovingPointPosition, Vector2 oldMovingPointPosition)
    {
        // Landing on any vertex, including the point's own position, leaves the list unchanged.
        if (!CheckVertexDestination(newMovingPointPosition))
            return movingPointindex;

        FloorVertex movingFloorVertex = vl.verts[movingPointindex];
        Vector2 movingPoint = movingFloorVertex.point;

        /// Индекс, смотрит на предыдущий элемент в векторном массиве
        int bi = GetRealIndex(movingPointindex - 1);
        Vector2 behind = this[bi];

        /// Индекс, смотрит на следующий элемент в векторном массиве
        int ahi = GetRealIndex(movingPointindex + 1);

        Vector2 ahead = this[ahi];

        // The side's direction is measured toward the next vertex.
        LineDir movingLineDir = RoomEditorHelper.GetLineDir(oldMovingPointPosition, ahead);
        if (movingLineDir == LineDir.Horizontal)
        {
            // A move that keeps the point on its side's line is ignored; only a perpendicular move
            // creates new vertices.
            if (newMovingPointPosition.y == movingPoint.y)
                return movingPointindex;
            // Если движение вдоль всё ещё некорректное, значит новая точка должна стать углом полигона
        }
        else
        {
            if (newMovingPointPosition.x == movingPoint.x)
                return movingPointindex;
            // Если движение вдоль всё ещё некорректное, значит новая точка должна стать углом полигона
        }

        /// Отвечает за создание либо комбинации из прямых соединений (90 градусов), либо создания 2 углов и 2 точек после точки перемещения. Единственный вариант использования - стыковочные точки
        bool destFlag = false;

        // destFlag is set when the next vertex lies at a lower coordinate, meaning the side runs
        // in the negative direction. It flips which way the new step is offset.
        if (movingLineDir == LineDir.Horizontal)
        {
            if (oldMovingPointPosition.x > ahead.x)
                destFlag = true;
        }
        else
        {
            if (oldMovingPointPosition.y > ahead.y)
                destFlag = true;
        }
        int ai;
        float adjacentLineSize;

        /* Определение на какую сторону вставить новые точки - слева или справа */
        float blen = (movingPoint - behind).magnitude;
        float alen = (movingPoint - ahead).magnitude;
        InsertionOrder order;

        // New points go on the longer neighbouring side; on a tie they go on the previous side.
        if (blen >= alen)
        {
            ai = bi;
            adjacentLineSize = blen;
            order = InsertionOrder.Before;
        }
        else
        {
            ai = ahi;
            adjacentLineSize = alen;
            order = InsertionOrder.After;
        }

        Vector2 adjacent;

        adjacent = this[ai];
        // A neighbouring side longer than 2 units gets a one-unit step. Example: horizontal side,
        // point (5,3), new y 6, order Before, scl 1 gives p1=(4,3) and p2=(4,6).
        if (adjacentLineSize > 2)
        {
            float scl = destFlag ? -1 : 1;
            Vector2 p1, p2;
            if (movingLineDir == LineDir.Horizontal)
            {
                if (order == InsertionOrder.Before)
                {
                    p1 = new Vector2(movingPoint.x - 1 * scl, movingPoint.y);
                    p2 = new Vector2(movingPoint.x - 1 * scl, newMovingPointPosition.y);
                }
                else
                {
                    p1 = new Vector2(movingPoint.x + 1 * scl, movingPoint.y);
                    p2 = new Vector2(movingPoint.x + 1 * scl, newMovingPointPosition.y);
                }
            }
            else
            {
                if (order == InsertionOrder.Before)
                {
                    p1 = new Vector2(movingPoint.x, movingPoint.y - 1 * scl);
                    p2 = new Vector2(newMovingPointPosition.x, movingPoint.y - 1 * scl);
                }
                else
                {
                    p1 = new Vector2(movingPoint.x, movingPoint.y + 1 * scl);
                    p2 = new Vector2(newMovingPointPosition.x, movingPoint.y + 1 * scl);
                }
            }

            // In both orders p2 ends up next to the moving vertex and p1 beyond it.
            if (order == InsertionOrder.Before)
            {
                InsertBefore(movingFloorVertex, p1, true);
                InsertBefore(movingFloorVertex, p2, true);
            }
            else
            {
                InsertAfter(movingFloorVertex, p1, true);
                InsertAfter(movingFloorVertex, p2, true);
            }
            // Здесь больше не трогаем углы, в отличии от MoveCorner
        }
        else
        {
            // A neighbouring side of 2 units or less has no room for a step, so the neighbour
            // itself moves to the new offset and becomes a corner.
            Vector2 p;
            if (movingLineDir == LineDir.Horizontal)
                p = new Vector2(adjacent.x, newMovingPointPosition.y);
            else
                p = new Vector2(newMovingPointPosition.x, adjacent.y);
            vl.verts[ai] = new FloorVertex(p, true);
        }

        // The old position is added again on the other side as a non-corner, and the moving vertex
        // becomes a corner at the new position, which forms a rectangular bump.
        if (order == InsertionOrder.Before)
            InsertAfter(movingFloorVertex, movingPoint, false);
        else
            InsertBefore(movingFloorVertex, movingPoint, false);

        // The index is looked up again by guid because the inserts have shifted it.
        movingPointindex = GetIndex(movingFloorVertex);
        vl.verts[movingPointindex] = new FloorVertex(newMovingPointPosition, true);

        return movingPointindex;
    }

    /// <summary>
    /// Перемещает стороны, примыкающие к углу, чтобы они оставались в прямой линии
    /// </summary>
    /// <param name="index">Индекс примыкающей к углу точки</param>
    /// <param name="newCentralPointPosition">Новые координаты точки-центра, к которой примыкает точка</param>
    /// <param name="oldCentralPointPosition">Старые координаты точки-центра, к которой примыкает точка</param>
    private void MoveVertexAdjacentToCorner(int index, Vector2 newCentralPointPosition, Vector2 oldCentralPointPosition)
    {
        Vector2 adj = this[index];
        // Direction is measured from the corner's old position, and the neighbour moves only
        // across its side. Example: corner (2,2)→(2,5) moves neighbour (8,2) to (8,5).
        if (RoomEditorHelper.GetLineDir(oldCentralPointPosition, adj) == LineDir.Horizontal)
        {
            if (newCentralPointPosition.y != oldCentralPointPosition.y)
                this[index] = new Vector2(adj.x, newCentralPointPosition.y);
        }
        else
        {
            if (newCentralPointPosition.x != oldCentralPointPosition.x)
                this[index] = new Vector2(newCentralPointPosition.x, adj.y);
        }
    }

    /// <summary>
    /// Удаляет точки с идентичными координатами<br/><br/>
    /// <b>Причина:</b><br/>
    /// После перемещения некоторых точек получается ситуация, когда точки накладываются друг на друга при выравнивании
    /// </summary>
    private void RemoveDuplicatePoints()
    {
        int i = 0; // одновременно и счётчик и индекс точки, которую нужно проверить
        while (i < Count)
        {
            // The next index wraps, so the last and first vertices are compared too. A single
            // vertex equals itself and is removed.
            if (this[i] == this[i + 1]) // Остался один из дубликатов
                vl.verts.RemoveAt(i); // удалить дубликат
            else
                i++;
        }
    }

    private void UpdateCornerMarks()
    {
        for (int i = 0; i < Count; i++)
        {
            Vector2 centerPoint = this[i];
            // A vertex is a corner when its two sides differ in direction. Every vertex is rebuilt
            // here, so every guid changes.
            vl.verts[i] = new FloorVertex(centerPoint,
                RoomEditorHelper.GetLineDir(centerPoint, this[i - 1]) !=
                RoomEditorHelper.GetLineDir(centerPoint, this[i + 1]));
        }
    }
}
