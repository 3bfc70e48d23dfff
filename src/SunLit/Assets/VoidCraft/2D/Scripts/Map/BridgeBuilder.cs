/*
 * Builds a bridge-style corridor as queued prefab instantiations: floor pieces go into the "Floor"
 * batch and wall colliders into the "Colliders" batch of the shared Instantiator, parented under
 * child containers of the corridor. Build creates the containers and registers both batches. It
 * then tiles either one elbow rectangle or, for a two-part corridor, two elbows plus the corner
 * where they meet, and finally starts all batches with the caller's callback. Each elbow is
 * covered in two-tile sections along its long axis, with a one-tile piece for an odd remainder,
 * and these pieces get colliders on both long sides. Positions are tile coordinates converted
 * through Iso and marked local, so they are relative to the floor or collider container.
 */
using System;
using UnityEngine;
using ZoneGeneration;

/// <summary>
/// Инициатор конструирования коридоров в тексчуре Bridge
/// </summary>
public class BridgeBuilder : CorridorBuilder
{
    //constructor
    public BridgeBuilder(Corridor corridor, ZoneConfig zoneConfig)
    {
        // _transform must be set here, before Build, because CreateContainer parents every
        // container under it.
        cor = corridor;
        zc = zoneConfig;
        _transform = corridor.transform;

        // The counts are the lengths of the two-tile prefab arrays and bound the cycling indices
        // used by the double-floor methods.
        maxHFloorCount = zc.bridgeStyle.sH.Length;
        maxVFloorCount = zc.bridgeStyle.sV.Length;
    }

    // Инициирует строительство коридора. Вызывается из Corridor.Build()
    public override void Build(Action onFinish)
    {
        // Containers come first because every queued item below names floorContainer or
        // colliderContainer as its parent.
        GenerateContainers();

        var instantiator = Instantiator.Instance;

        // Both batches are registered before anything is added to them by name; 150 is passed to
        // the Instantiator unchanged.
        instantiator.AddBatch(BuildFloorBatchName, 150);
        instantiator.AddBatch(BuildCollidersBatchName, 150);

        // A Single corridor is one rectangle built in full (index 0, nothing skipped). Otherwise
        // rect1 and rect2 are built as elbows 1 and 2, each leaving out the sections around the
        // shared corner tile, and BuildCorridorCorner fills that gap.
        if (cor.disp.assignment == CorridorAssignment.Single)
        {
            BuildCorridorElbow(cor.disp.GetMinMaxRectCoord(), cor.disp.orientation);
        }
        else
        {
            var c1 = cor.disp.rect1MinMaxCoord;
            var c2 = cor.disp.rect2MinMaxCoord;

            BuildCorridorElbow(c1, cor.disp.orientation, 1);
            BuildCorridorElbow(c2, cor.disp.secondElbowOrientation, 2);
            BuildCorridorCorner();
        }

        // Nothing exists in the scene before this call; onFinish is passed on to the Instantiator
        // together with all queued batches.
        instantiator.StartAllBatches(onFinish);
    }

    // coord - min-max координаты одного - любого из одиночных элоб корридора
    // t - с какой стороны основного элоба распологается одиночный
    private void BuildCorridorElbow(MinMaxCoord coord, Orientation t, int elbowIdx = 0)
    {
        var c = coord;

        // Left/Right elbows run along x, so sections step in x and span yMin to yMax; Up/Bottom
        // elbows step in y and span xMin to xMax.
        if(t == Orientation.Left || t == Orientation.Right)
        {
            // Two tiles are trimmed from each end; the loop variable named y holds an x coordinate
            // in this branch.
            int xMin = c.xMin + 2, xMax = c.xMax - 2, y;

            // An odd span cannot be covered by two-tile sections alone, so the last tile becomes a
            // single piece with its own colliders. Example: xMin 0 and xMax 11 give 2 and 9, a
            // span of 7, so xMax becomes 8, the single piece sits at 8, and sections start at 2, 4
            // and 6, covering 2 to 7.
            if ((xMax - xMin) % 2 > 0)
            {
                xMax--;
                InstantiateHorSingleFloorTile(xMax, c.yMin - 0.5f);
                InstantiateColliderTile(xMax, c.yMin - 1);
                InstantiateColliderTile(xMax, c.yMax + 0.5f);
            }

            // Example for the skip rule: with cornerTileX 10, elbow 1 facing Left keeps only
            // section starts above 11, and elbow 2 facing Left keeps only starts below 9.
            for (y = xMin; y < xMax; y += 2)
            {
                // Если к корридору присоединяется вторая секция - предусмотреть пропуск секций в месте перекрауства, перед соединением
                if (elbowIdx == 0 ||
                    (elbowIdx == 1 && t == Orientation.Left && y > c.cornerTileX + 1) ||
                    (elbowIdx == 1 && t == Orientation.Right && y < c.cornerTileX - 1) ||
                    (elbowIdx == 2 && t == Orientation.Left && y < c.cornerTileX - 1) ||
                    (elbowIdx == 2 && t == Orientation.Right && y > c.cornerTileX + 1)
                    )
                    BuildCorridorSection(y, c.yMin, y, c.yMax, LineDir.Horizontal);
            }
        }
        else
        {
            // Same scheme along y: the single piece goes at the trimmed top end, with colliders at
            // xMin - 1 and xMax.
            int yMin = c.yMin + 2, yMax = c.yMax - 2, x;

            if ((yMax - yMin) % 2 > 0)
            {
                yMax--;

                InstantiateVertSingleFloorTile(c.xMin, yMax);
                InstantiateColliderTile(c.xMin - 1, yMax + 0.5f);
                InstantiateColliderTile(c.xMax, yMax + 0.5f);
            }

            for (x = yMin; x < yMax; x += 2)
            {
                // Если к корридору присоединяется вторая секция - предусмотреть пропуск секций в месте перекрауства, перед соединением
                if (elbowIdx == 0 ||
                    (elbowIdx == 1 && t == Orientation.Bottom && x > c.cornerTileY + 1) ||
                    (elbowIdx == 1 && t == Orientation.Up && x < c.cornerTileY - 1) ||
                    (elbowIdx == 2 && t == Orientation.Bottom && x < c.cornerTileY - 1) ||
                    (elbowIdx == 2 && t == Orientation.Up && x > c.cornerTileY + 1)
                    )
                    BuildCorridorSection(c.xMin, x, c.xMax, x, LineDir.Vertical);
            }
        }
    }

    /// <summary>
    /// Places one two-tile floor piece at (x1, y1) and, unless noCollider is set, four colliders.
    /// Horizontal sections get two colliders at y1 - 1 and two at y2 + 0.5, for columns x1 and x1 +
    /// 1. Vertical sections get two at x1 - 1 and two at x2, for rows y1 and y1 + 1. x2 is read
    /// only in the vertical branch.
    /// </summary>
    private void BuildCorridorSection(int x1, int y1, int x2, int y2, LineDir dir, bool noCollider = false)
    {
        if (dir == LineDir.Horizontal)
        {
            InstantiateHorDoubleFloorTile(x1, y1);

            if (!noCollider)
            {
                InstantiateColliderTile(x1, y1 - 1);
                InstantiateColliderTile(x1, y2 + 0.5f);
                InstantiateColliderTile(x1 + 1, y1 - 1);
                InstantiateColliderTile(x1 + 1, y2 + 0.5f);
            }
            return;
        }

        InstantiateVertDoubleFloorTile(x1, y1);

        if (!noCollider)
        {
            InstantiateColliderTile(x1 - 1, y1 + 0.5f);
            InstantiateColliderTile(x2, y2 + 0.5f);
            InstantiateColliderTile(x1 - 1, y1 + 1 + 0.5f);
            InstantiateColliderTile(x2, y2 + 1 + 0.5f);
        }
    }

    /// <summary>
    /// Prefabs from sH are used in turn through a counter shared by all elbows of this builder.
    /// Example: with three prefabs, the sections get 0, 1, 2, 0, 1 and so on.
    /// </summary>
    private void InstantiateHorDoubleFloorTile(int x, int y)
    {
        // The counter wraps to 0 once it passes the last index; with an empty sH, index 0 is still
        // out of range and the access throws.
        if (hFloorTileCount > maxHFloorCount - 1)
            hFloorTileCount = 0;

        Instantiator.Instance.AddToBatch(BuildFloorBatchName, new InstantiateProps
        {
            prefab = zc.bridgeStyle.sH[hFloorTileCount],
            parent = floorContainer,
            position = Iso(x + 1, y + 0.5f),
            isLocalPosition = true
        });

        hFloorTileCount++;
    }

    /// <summary>
    /// One-tile horizontal piece for an odd remainder; it always uses the single hsH prefab and
    /// leaves the counter alone.
    /// </summary>
    void InstantiateHorSingleFloorTile(float x, float y)
    {
        Instantiator.Instance.AddToBatch(BuildFloorBatchName, new InstantiateProps
        {
            prefab = zc.bridgeStyle.hsH,
            parent = floorContainer,
            position = Iso(x + 0.5f, y + 1),
            isLocalPosition = true
        });
    }

    /// <summary>
    /// Vertical counterpart of the double-floor method, cycling through sV with its own counter.
    /// </summary>
    private void InstantiateVertDoubleFloorTile(int x, int y)
    {
        if (vFloorTileCount > maxVFloorCount - 1)
            vFloorTileCount = 0;

        Instantiator.Instance.AddToBatch(BuildFloorBatchName, new InstantiateProps
        {
            prefab = zc.bridgeStyle.sV[vFloorTileCount],
            parent = floorContainer,
            position = Iso(x + 1, y + 1),
            isLocalPosition = true
        });

        vFloorTileCount++;
    }

    /// <summary>
    /// z is simply added to the y position; the corner code passes 0.001 here.
    /// </summary>
    void InstantiateVertSingleFloorTile(float x, float y, float z = 0)
    {
        Instantiator.Instance.AddToBatch(BuildFloorBatchName, new InstantiateProps
        {
            prefab = zc.bridgeStyle.hsV,
            parent = floorContainer,
            position = Iso(x + 1, y + 0.5f + z),
            isLocalPosition = true
        });
    }

    /// <summary> Создание коллайдерной плитки из префаба </summary>
    private void InstantiateColliderTile(int x, float y)
    {
        // The prefab is loaded from Resources on first use and kept in the inherited field for
        // later calls.
        if (colliderPrefab == null)
            colliderPrefab = Resources.Load<GameObject>("RoomEditor/WallCollider");

        Instantiator.Instance.AddToBatch(BuildCollidersBatchName, new InstantiateProps
        {
            prefab = colliderPrefab,
            parent = colliderContainer,
            position = Iso(x + 0.5f, y),
            isLocalPosition = true
        });
    }

    // Инициирует создание плиток верха и пола корридора
    private void BuildCorridorCorner()
    {
        // The corner tile is read from rect1's coordinates only. The pair of first orientation and
        // second-elbow orientation picks one of eight layouts, each made of a corner prefab, a
        // vertical one-tile piece and colliders on the closed sides.
        MinMaxCoord c1 = cor.disp.rect1MinMaxCoord;
        int cx = c1.cornerTileX, cy = c1.cornerTileY;
        Orientation dir = cor.disp.orientation, nextDir = cor.disp.secondElbowOrientation;

        // Right-facing corner prefabs (LowerRight, UpperRight) are placed at cx - 1 and
        // left-facing ones at cx; any second orientation other than the one tested falls into the
        // else branch.
        if (dir == Orientation.Bottom)
        {
            if (nextDir == Orientation.Right)
            {
                InstantiateCornerTile(cx, cy, CorridorCornerOrientation.LowerLeft);
                InstantiateVertSingleFloorTile(cx, cy + 1.75f, 0.001f);

                InstantiateColliderTile(cx - 1, cy - 2 + 0.5f);
                InstantiateColliderTile(cx - 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 2 + 0.5f);
                InstantiateColliderTile(cx + 2, cy + 2 + 0.5f);
                InstantiateColliderTile(cx, cy - 1);
                InstantiateColliderTile(cx + 1, cy - 1);
            }
            else
            {
                InstantiateCornerTile(cx - 1, cy, CorridorCornerOrientation.LowerRight);
                InstantiateVertSingleFloorTile(cx - 1, cy + 1.75f, 0.001f);

                InstantiateColliderTile(cx, cy - 1);
                InstantiateColliderTile(cx - 1, cy - 1);
                InstantiateColliderTile(cx - 2, cy + 2 + 0.5f);

                InstantiateColliderTile(cx + 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 2 + 0.5f);
            }
        }
        else if (dir == Orientation.Up)
        {
            if (nextDir == Orientation.Right)
            {
                InstantiateCornerTile(cx, cy, CorridorCornerOrientation.UpperLeft);
                InstantiateVertSingleFloorTile(cx, cy - 1.75f, 0.001f);

                InstantiateColliderTile(cx - 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx, cy + 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 1 + 0.5f);
            }
            else
            {
                InstantiateCornerTile(cx - 1, cy, CorridorCornerOrientation.UpperRight);
                InstantiateVertSingleFloorTile(cx - 1, cy - 1, 0.001f);

                InstantiateColliderTile(cx + 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx, cy + 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 1 + 0.5f);
            }
        }
        else if (dir == Orientation.Left)
        {
            if (nextDir == Orientation.Bottom)
            {
                InstantiateCornerTile(cx, cy, CorridorCornerOrientation.LowerLeft);
                InstantiateVertSingleFloorTile(cx, cy + 1.75f, 0.001f);

                InstantiateColliderTile(cx, cy - 1);
                InstantiateColliderTile(cx + 1, cy - 1);
                InstantiateColliderTile(cx - 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 2 + 0.5f);
                InstantiateColliderTile(cx + 2, cy + 2 + 0.5f);
            }
            else
            {
                InstantiateCornerTile(cx, cy, CorridorCornerOrientation.UpperLeft);
                InstantiateVertSingleFloorTile(cx, cy - 1.5f, 0.001f);

                InstantiateColliderTile(cx - 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx, cy + 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 1 + 0.5f);
            }
        }
        else
        {
            // Reached for Orientation.Right and for any value not tested above.
            if (nextDir == Orientation.Bottom)
            {
                InstantiateCornerTile(cx - 1, cy, CorridorCornerOrientation.LowerRight);
                InstantiateVertSingleFloorTile(cx - 1, cy + 1.75f, 0.001f);

                InstantiateColliderTile(cx, cy - 1);
                InstantiateColliderTile(cx - 1, cy - 1);
                InstantiateColliderTile(cx + 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 2 + 0.5f);
                InstantiateColliderTile(cx - 2, cy + 2 + 0.5f);
            }
            else
            {
                InstantiateCornerTile(cx - 1, cy, CorridorCornerOrientation.UpperRight);
                InstantiateVertSingleFloorTile(cx - 1, cy - 1.75f, 0.001f);

                InstantiateColliderTile(cx + 1, cy - 1 + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 0.5f);
                InstantiateColliderTile(cx + 1, cy + 1 + 0.5f);
                InstantiateColliderTile(cx, cy + 1 + 0.5f);
                InstantiateColliderTile(cx - 1, cy + 1 + 0.5f);
            }
        }
    }

    /// <summary>
    /// Names the four corner shapes; InstantiateCornerTile maps each one to one BridgeStyle prefab.
    /// </summary>
    private enum CorridorCornerOrientation
    {
        LowerRight,
        UpperRight,
        UpperLeft,
        LowerLeft
    }

    private void InstantiateCornerTile(float x, float y, CorridorCornerOrientation orn)
    {
        GameObject prefab = null;
        switch (orn)
        {
            case CorridorCornerOrientation.LowerLeft:
                prefab = zc.bridgeStyle.cDL;
                break;
            case CorridorCornerOrientation.LowerRight:
                prefab = zc.bridgeStyle.cDR;
                break;
            case CorridorCornerOrientation.UpperLeft:
                prefab = zc.bridgeStyle.cUL;
                break;
            case CorridorCornerOrientation.UpperRight:
                prefab = zc.bridgeStyle.cUR;
                break;
        }


        // The y position gets + 0.5 like the other pieces, minus a further 0.001.
        Instantiator.Instance.AddToBatch(BuildFloorBatchName, new InstantiateProps
        {
            prefab = prefab,
            parent = floorContainer,
            position = Iso(x + 1, y + 0.5f + -0.001f),
            isLocalPosition = true
        });
    }

    // a tile point of the zone in the isometric world, where the rooms put theirs (the Instantiator lays it on the floor)
    Vector2 Iso(float x, float y) => cor.disp.prevRoomDoor.roomDisposition.config.iPos(x, y);

    /// <summary>
    /// Creates the child containers under the corridor transform; the floor container takes the
    /// batch name "Floor". Corridor's container properties return these fields.
    /// </summary>
    void GenerateContainers()
    {
        floorContainer = CreateContainer(BuildFloorBatchName);
        floorContainer.localPosition = Vector3.zero;
        colliderContainer = CreateContainer("Collider");

        pickableItemsContainer = CreateContainer("Pickable Items");
        pcContainer = CreateContainer("Player Character");

        stainsContainer = CreateContainer("Stains");

        emptyContainer = CreateContainer("Empty");
        // ShellContainer is a plain object, not a scene child.
        shellContainer = new ShellContainer();
    }

    #region Поля класса

    ZoneConfig zc;

    /// <summary>
    /// Next indices into sH and sV. They persist for the builder's lifetime, so the prefab pattern
    /// continues from one elbow to the next.
    /// </summary>
    int hFloorTileCount;
    int vFloorTileCount;
    int maxHFloorCount;
    int maxVFloorCount;

    #endregion

}
