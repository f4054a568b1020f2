/*
 * Builds the battle grid from a tiled map and answers spatial questions about it. CreateAsync must
 * run first. It is a coroutine that moves between Unity's main thread for scene work and a
 * background thread for data work. It instantiates the tiles, rescales each child for depth, fills
 * Cells and Tags from tile properties, then records every cell's collision rect and builds wall
 * colliders. ComputeRange, GetCellCollisionRect and TryFindCellCollision read that shared state;
 * ComputeRange dispatches on an AreaType, often through GetColumn or by calling itself, and every
 * case ends by dropping void cells. Heights use a doubled y scale in which a HalfUp cell sits half
 * a row higher.
 */
using CielaSpike;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TORVAVIA.Battles
{
    public class BattleField : MonoBehaviour
    {
        /// <summary>
        /// Sorting layer handed to map.Instantiate for the created tiles.
        /// </summary>
        [SortingLayer]
        [SerializeField]
        int sortingLayer;

        /// <summary>
        /// Merged rectangles of all wall cells, filled by CreateAsync and tested by the Ray area
        /// for line of sight.
        /// </summary>
        List<Rect> wallRects;

        /// <summary>
        /// Spatial index over every cell's collision rect; TryFindCellCollision queries it and
        /// cellRectPositions maps each hit back to its cell.
        /// </summary>
        RectContainer cellRectContainer;
        Dictionary<Rect, Point2> cellRectPositions;

        /// <summary>
        /// Width and Height read the Cells array, so they throw a NullReferenceException before
        /// CreateAsync has set it and after Destroy has cleared it.
        /// </summary>
        public int Width { get { return Cells.GetLength(0); } }
        public int Height { get { return Cells.GetLength(1); } }
        public Cell[,] Cells { get; private set; }
        /// <summary>
        /// Tag name from tile properties mapped to the cells it covers. A cell may appear more than
        /// once in a list when footprints or layers overlap.
        /// </summary>
        public Dictionary<string, List<Point2>> Tags { get; private set; }


        /// <summary>
        /// Lazily built cache of cells whose MoveType has the Void flag. Destroy resets it so the
        /// next access rebuilds it from the new grid.
        /// </summary>
        Point2[] voidCells;
        Point2[] VoidCells
        {
            get
            {
                if (voidCells == null)
                {
                    var ret = new List<Point2>();
                    for (int x = 0; x < Width; x++)
                    {
                        for (int y = 0; y < Height; y++)
                        {
                            if ((Cells[x, y].MoveType & CellTypes.Void) != 0) ret.Add(new Point2(x, y));
                        }
                    }
                    voidCells = ret.ToArray();
                }
                return voidCells;
            }
        }

        public void RemoveShrineEffects()
        {
            // GetComponentsInChildren includes this object and, by default, skips inactive
            // children, so only active Shrine objects are destroyed.
            var shrines = GetComponentsInChildren<Shrine>();
            foreach (var shrine in shrines)
            {
                Destroy(shrine.gameObject);
            }
        }

        /// <summary>
        /// Thread Ninja coroutine. Tile and collider creation touch the scene and run on Unity's
        /// main thread, while the property and rect pass runs after JumpBack on a background
        /// thread.
        /// </summary>
        public IEnumerator CreateAsync(TiledMap map, float cameraDistance)
        {
            yield return Ninja.JumpToUnity;

            // Cells is allocated before tiles exist so that Width and Height, used below, already
            // return the map size.
            Cells = new Cell[map.Width, map.Height];
            // Waits for the map to create its tile objects under this transform. The explicit cast
            // turns the method group into the Func delegate type.
            yield return map.Instantiate(
                transform,
                (x, y) => StageUtil.GetCellPosition(x, y),
                (Func<TiledMap.Tile, Transform, GameObject>)BattleResource.Instance.CreateTile,
                sortingLayer
                );

            foreach (Transform child in transform)
            {
                var pos = child.localPosition;
                // Scale grows with depth. For example, cameraDistance 10 and z 5 give 1.5, and z 0
                // gives 1.
                child.localScale = Vector3.one * (cameraDistance + pos.z) / cameraDistance;
                var center = StageUtil.GetCenter(Width, Height);
                // Lifts the anchor by half the grid height minus 1.5, the same offset
                // GetEyeTargetBounds applies.
                center.y += Bounds.size.y / 2 - 1.5f;
                center += new Vector3(pos.x, pos.y);
                var scaled = Vector3.Scale(center, child.localScale);
                // Sets x and y to center·(1 − scale) and keeps the depth. A local point equal to
                // center, scaled by s, then lands at center·(1−s)+center·s = center, so that point
                // stays fixed while the rest of the layer grows around it.
                child.localPosition = new Vector3(center.x - scaled.x, center.y - scaled.y, pos.z);
            }

            yield return Ninja.JumpBack;

            Tags = new Dictionary<string, List<Point2>>();
            for (int x = 0; x < map.Width; x++)
            {
                for (int y = 0; y < map.Height; y++)
                {
                    // Every cell starts at cost 1 before layers are applied, so a cost property
                    // can only raise it through the Mathf.Max below.
                    Cells[x, y].Cost = 1;
                    Cells[x, y].AppendType(0);
                    foreach (var layer in map.Layers)
                    {
                        var tile = layer.Tiles[x, y];
                        if (tile == null) continue;
                        if (tile.Properties == null) continue;

                        // A tile of size n stamps a (2n−1)×(2n−1) square centred on it. Size 1
                        // touches only (x, y); size 2 covers x−1..x+1 and y−1..y+1. Parts that
                        // fall off the grid are skipped.
                        var size = tile.Properties.TryGetValue("size", 1);
                        for (int i = 0; i < (size * 2 - 1); i++)
                        {
                            for (int j = 0; j < (size * 2 - 1); j++)
                            {
                                var newX = x + i - size + 1;
                                var newY = y + j - size + 1;
                                if (newX < 0 || newX >= Cells.GetLength(0)) continue;
                                if (newY < 0 || newY >= Cells.GetLength(1)) continue;

                                object typeObject;
                                if (tile.Properties.TryGetValue("type", out typeObject))
                                {
                                    // The type property must be a string naming a CellTypes
                                    // member; Enum.Parse throws ArgumentException on any other
                                    // name, which stops the coroutine.
                                    Cells[newX, newY].AppendType((CellTypes)Enum.Parse(typeof(CellTypes), (string)typeObject));
                                }
                                object costObject;
                                if (tile.Properties.TryGetValue("cost", out costObject))
                                {
                                    // Overlapping tiles keep the highest cost. The property must
                                    // be a boxed int for the unboxing cast to succeed.
                                    Cells[newX, newY].Cost = Mathf.Max(Cells[newX, newY].GetCost(PartyType.Friend, 0), (int)costObject);
                                }
                                object tagObject;
                                if (tile.Properties.TryGetValue("tag", out tagObject))
                                {
                                    var tag = (string)tagObject;
                                    List<Point2> list;
                                    if (!Tags.TryGetValue(tag, out list))
                                    {
                                        list = new List<Point2>();
                                        Tags.Add(tag, list);
                                    }
                                    // List allows duplicates, so a point covered twice by the same
                                    // tag is added twice.
                                    list.Add(new Point2(newX, newY));
                                }
                                // The OR keeps HalfUp set once any layer's tile in the footprint
                                // sets it.
                                Cells[newX, newY].HalfUp |= tile.Properties.TryGetValue("halfUp", false);
                            }
                        }
                    }
                }
            }

            var walls = new CombineRect();
            cellRectContainer = new RectContainer();
            cellRectPositions = new Dictionary<Rect, Point2>();
            for (int x = 0; x < map.Width; x++)
            {
                for (int y = 0; y < map.Height; y++)
                {
                    // Rects need final HalfUp values from the pass above, since
                    // GetCellCollisionRect reads them for this cell and the next row.
                    var r = GetCellCollisionRect(new Point2(x, y));
                    cellRectContainer.Add(r);
                    // Dictionary.Add throws on a repeated key, so every cell's rect must differ
                    // from all others.
                    cellRectPositions.Add(r, new Point2(x, y));

                    if (Cells[x, y].IsWall)
                    {
                        walls.Append(r);
                    }
                }
            }
            // The merged rects are kept for Ray checks; the same list is used below for colliders.
            wallRects = walls.Rects;

            // Colliders are scene objects, so their creation goes back to the main thread.
            yield return Ninja.JumpToUnity;

            foreach (var rect in walls.Rects)
            {
                BattleResource.Instance.CreateTileCollider(rect, transform);
            }
        }

        public void Destroy()
        {
            // Object.Destroy is deferred to the end of the frame, so children still exist for the
            // rest of this frame.
            foreach (Transform child in transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
            Cells = null;
            Tags = null;
            // Clearing the cache makes VoidCells recompute after the next CreateAsync.
            voidCells = null;
        }

        public Bounds Bounds { get { return StageUtil.GetBounds(Width, Height); } }

        /// <summary>
        /// Returns a zero-height band at the grid's top reference line. Its width is cut by the
        /// camera's full view width and another 0.5. For example, a width of 20 with HalfSize 5 and
        /// aspect 1.6 drops 16 + 0.5, leaving 3.5.
        /// </summary>
        public Bounds GetEyeTargetBounds(CameraControllerBase cameraController)
        {
            var bounds = Bounds;
            bounds.center += new Vector3(0, bounds.size.y / 2 - 1.5f);
            bounds.size = new Vector3(bounds.size.x, 0, bounds.size.z);
            // Bounds.Expand adds to the size, so negative amounts shrink it. HalfSize·2·aspect is
            // the view width.
            bounds.Expand(new Vector3(-cameraController.HalfSize * 2 * cameraController.Camera.aspect, 0));
            bounds.Expand(new Vector3(-.5f, 0));
            return bounds;
        }

        /// <summary>
        /// Keeps each cell's fire, heal and shrine effects in step with its area flags. An effect
        /// is spawned when a flag is set and none is held, and it is stopped and released when the
        /// flag clears. Calling this repeatedly is idempotent for unchanged flags.
        /// </summary>
        public void RefreshCellStateEffect()
        {
            for (int x = 0; x < Cells.GetLength(0); x++)
            {
                for (int y = 0; y < Cells.GetLength(1); y++)
                {
                    if (Cells[x, y].IsFireArea)
                    {
                        // Unity's bool conversion is false for destroyed objects too, so an effect
                        // destroyed elsewhere is recreated here.
                        if (!Cells[x, y].FireEffect)
                        {
                            var prefab = BattleResource.Instance.FireCellEffectPrefab;
                            var effect = UnityEngine.Object.Instantiate(prefab, transform, false);
                            // The prefab's own position acts as an offset above the cell's world
                            // position.
                            effect.transform.position = StageUtil.GetCellPosition(x, y) + prefab.transform.position;
                            Cells[x, y].FireEffect = effect;
                        }
                    }
                    else if (Cells[x, y].FireEffect)
                    {
                        var particle = Cells[x, y].FireEffect.GetComponent<UnityStandardAssets.Utility.ParticleSystemDestroyer>();
                        // The cell only drops its reference; the ParticleSystemDestroyer component
                        // is left to wind the effect down.
                        particle.Stop();
                        Cells[x, y].FireEffect = null;
                    }
                    if (Cells[x, y].IsHealArea)
                    {
                        if (!Cells[x, y].HealEffect)
                        {
                            var prefab = BattleResource.Instance.HealCellEffectPrefab;
                            var effect = UnityEngine.Object.Instantiate(prefab, transform, false);
                            effect.transform.position = StageUtil.GetCellPosition(x, y) + prefab.transform.position;
                            Cells[x, y].HealEffect = effect;
                        }
                    }
                    else if (Cells[x, y].HealEffect)
                    {
                        var particle = Cells[x, y].HealEffect.GetComponent<UnityStandardAssets.Utility.ParticleSystemDestroyer>();
                        particle.Stop();
                        Cells[x, y].HealEffect = null;
                    }
                    if (Cells[x, y].IsShrineArea)
                    {
                        if (!Cells[x, y].ShrineEffect)
                        {
                            var prefab = BattleResource.Instance.ShrineCellEffectPrefab;
                            var effect = UnityEngine.Object.Instantiate(prefab, transform, false);
                            effect.transform.position = StageUtil.GetCellPosition(x, y) + prefab.transform.position;
                            Cells[x, y].ShrineEffect = effect;
                        }
                    }
                    else if (Cells[x, y].ShrineEffect)
                    {
                        var particle = Cells[x, y].ShrineEffect.GetComponent<UnityStandardAssets.Utility.ParticleSystemDestroyer>();
                        particle.Stop();
                        Cells[x, y].ShrineEffect = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the target cells for an area shape. Which arguments matter depends on the case:
        /// some centre on (x, y), and others use subject's position or its owned units and ignore x
        /// and y. Ranges are in cells; the vertical ones are measured in half rows via GetColumn.
        /// </summary>
        public HashSet<Point2> ComputeRange(int x, int y, float minRange, int maxRange, AreaType area, Unit subject)
        {
            HashSet<Point2> positions;
            switch (area)
            {
                case AreaType.Distance:
                    positions = new HashSet<Point2>();
                    // An origin outside the grid gives an empty set. Otherwise the loop scans a
                    // (2·maxRange+1) square, for example 5×5 for maxRange 2, and keeps cells whose
                    // Cell.GetDistance, taking HalfUp into account, lies between minRange and
                    // maxRange.
                    if (x >= 0 && x < Width && y >= 0 && y < Height)
                    {
                        for (int i = -maxRange; i < maxRange + 1; i++)
                        {
                            for (int j = -maxRange; j < maxRange + 1; j++)
                            {
                                var newX = x + i;
                                var newY = y + j;
                                if (newX < 0 || newX >= Width) continue;
                                if (newY < 0 || newY >= Height) continue;
                                var distance = Cell.GetDistance(new Point2(x, y), Cells[x, y].HalfUp, new Point2(newX, newY), Cells[newX, newY].HalfUp);
                                if (distance < minRange || distance > maxRange) continue;
                                positions.Add(new Point2(newX, newY));
                            }
                        }
                    }
                    break;
                case AreaType.Cross:
                    positions = new HashSet<Point2>();
                    // Horizontal arms take only cells in columns x±i at exactly the origin's
                    // height. GetColumn with range 0 rejects a neighbour whose HalfUp differs,
                    // because that neighbour is half a row off. When minRange is 0, i = 0 adds the
                    // origin twice, which the set absorbs.
                    for (int i = Mathf.CeilToInt(minRange); i <= maxRange; i++)
                    {
                        positions.UnionWith(GetColumn(x + i, y, Cells[x, y].HalfUp, 0, 0));
                        positions.UnionWith(GetColumn(x - i, y, Cells[x, y].HalfUp, 0, 0));
                    }
                    // Vertical arm: the origin's own column filtered by the full min and max
                    // range.
                    positions.UnionWith(GetColumn(x, y, Cells[x, y].HalfUp, minRange, maxRange));
                    break;
                case AreaType.X:
                    positions = new HashSet<Point2>();
                    for (int i = Mathf.CeilToInt(minRange); i <= maxRange; i++)
                    {
                        // Each diagonal step tolerates half a row. Relative to row y+i at the
                        // origin's HalfUp, that row always passes, row y+i+1 passes only when the
                        // origin is HalfUp and that cell is not, and row y+i−1 passes only in the
                        // opposite case.
                        positions.UnionWith(GetColumn(x + i, y + i, Cells[x, y].HalfUp, 0, .5f));
                        positions.UnionWith(GetColumn(x - i, y + i, Cells[x, y].HalfUp, 0, .5f));
                        positions.UnionWith(GetColumn(x + i, y - i, Cells[x, y].HalfUp, 0, .5f));
                        positions.UnionWith(GetColumn(x - i, y - i, Cells[x, y].HalfUp, 0, .5f));
                    }
                    break;
                case AreaType.V:
                    positions = new HashSet<Point2>();
                    // Only the two diagonals toward +y, with the same half-row tolerance as X.
                    for (int i = Mathf.CeilToInt(minRange); i <= maxRange; i++)
                    {
                        positions.UnionWith(GetColumn(x + i, y + i, Cells[x, y].HalfUp, 0, .5f));
                        positions.UnionWith(GetColumn(x - i, y + i, Cells[x, y].HalfUp, 0, .5f));
                    }
                    break;
                case AreaType.Parabolic:
                    positions = new HashSet<Point2>();
                    for (int i = -maxRange; i < maxRange + 1; i++)
                    {
                        var newX = x + i;
                        // The arc ceiling is y + maxRange/2 − i²/(2·maxRange). For example,
                        // maxRange 4 gives y+2 at i=0, y+1.5 at i=±2 and y at i=±4. Cells above
                        // the arc are skipped. Cells below it, down to y−maxRange, are kept if
                        // they are at least minRange away.
                        var newHeight = -(float)(i * i) / maxRange / 2 + maxRange / 2f + y;
                        for (int j = -maxRange; j < maxRange + 1; j++)
                        {
                            var newY = y + j;
                            if (newX < 0 || newX >= Width) continue;
                            if (newY < 0 || newY >= Height) continue;
                            var distance = Cell.GetDistance(new Point2(x, y), Cells[x, y].HalfUp, new Point2(newX, newY), Cells[newX, newY].HalfUp);
                            if (distance < minRange || newHeight < newY) continue;
                            positions.Add(new Point2(newX, newY));
                        }
                    }
                    break;
                case AreaType.All:
                    positions = new HashSet<Point2>();
                    for (int i = 0; i < Width; i++)
                    {
                        for (int j = 0; j < Height; j++)
                        {
                            positions.Add(new Point2(i, j));
                        }
                    }
                    break;
                case AreaType.Cone:
                {
                    positions = new HashSet<Point2>();
                    // Cone, ThinCone and ThickCone differ only in the last Point2 passed to
                    // StageUtil.ComputeConeRange. A null result yields an empty set, and points
                    // off the grid are filtered out.
                    var cone = StageUtil.ComputeConeRange(subject.position, new Point2(x, y), Mathf.CeilToInt(minRange), maxRange, new Point2(10, 9));
                    if (cone != null)
                    {
                        positions.UnionWith(cone.Where(a => a.x >= 0 && a.x < Width && a.y >= 0 && a.y < Height));
                    }
                }
                break;
                case AreaType.ThinCone:
                {
                    positions = new HashSet<Point2>();
                    var cone = StageUtil.ComputeConeRange(subject.position, new Point2(x, y), Mathf.CeilToInt(minRange), maxRange, new Point2(2, 1));
                    if (cone != null)
                    {
                        positions.UnionWith(cone.Where(a => a.x >= 0 && a.x < Width && a.y >= 0 && a.y < Height));
                    }
                }
                break;
                case AreaType.ThickCone:
                {
                    positions = new HashSet<Point2>();
                    var cone = StageUtil.ComputeConeRange(subject.position, new Point2(x, y), Mathf.CeilToInt(minRange), maxRange, Point2.one);
                    if (cone != null)
                    {
                        positions.UnionWith(cone.Where(a => a.x >= 0 && a.x < Width && a.y >= 0 && a.y < Height));
                    }
                }
                break;
                case AreaType.Wire:
                    {
                        positions = new HashSet<Point2>();
                        // The query is deferred and enumerated twice, so AllUnits is re-read each
                        // time. The area is every cell crossed by segments from subject to each
                        // unit it owns, minus the cells those units and subject stand on.
                        var targets = Battle.Instance.AllUnits.Where(a => a.Owner == subject);
                        foreach (var unit in targets)
                        {
                            var cells = MathUtil.CollideCellsByLineSegment(subject.position, unit.position);
                            positions.UnionWith(cells);
                        }
                        positions.Remove(subject.position);
                        foreach (var unit in targets)
                        {
                            positions.Remove(unit.position);
                        }
                    }
                    break;
                case AreaType.DistanceFromSummonees:
                    {
                        positions = new HashSet<Point2>();
                        // A Distance area is built around each unit owned by subject and the
                        // results are unioned. The x and y arguments are unused.
                        var targets = Battle.Instance.AllUnits.Where(a => a.Owner == subject);
                        foreach (var target in targets)
                        {
                            for (int i = -maxRange; i < maxRange + 1; i++)
                            {
                                for (int j = -maxRange; j < maxRange + 1; j++)
                                {
                                    var newX = target.position.x + i;
                                    var newY = target.position.y + j;
                                    if (newX < 0 || newX >= Width) continue;
                                    if (newY < 0 || newY >= Height) continue;
                                    var distance = Cell.GetDistance(target.position, Cells[target.position.x, target.position.y].HalfUp, new Point2(newX, newY), Cells[newX, newY].HalfUp);
                                    if (distance < minRange || distance > maxRange) continue;
                                    positions.Add(new Point2(newX, newY));
                                }
                            }
                        }
                    }
                    break;
                case AreaType.Square:
                    positions = new HashSet<Point2>();
                    for (int i = -maxRange; i <= maxRange; i++)
                    {
                        // Columns whose horizontal offset reaches minRange are taken whole up to
                        // maxRange. Columns inside that inner band also require vertical distance
                        // of at least minRange. For min 1 and max 2, five columns result, with the
                        // centre column keeping vertical distances 1 to 2.
                        if (Mathf.Abs(i) >= minRange)
                        {
                            positions.UnionWith(GetColumn(x + i, y, Cells[x, y].HalfUp, 0, maxRange));
                        }
                        else
                        {
                            positions.UnionWith(GetColumn(x + i, y, Cells[x, y].HalfUp, minRange, maxRange));
                        }
                    }
                    break;
                case AreaType.FourCones:
                    // Four cones whose target cells are subject's four orthogonal neighbours. The
                    // x and y arguments are ignored.
                    positions = ComputeRange(subject.position.x - 1, subject.position.y, minRange, maxRange, AreaType.Cone, subject);
                    positions.UnionWith(ComputeRange(subject.position.x + 1, subject.position.y, minRange, maxRange, AreaType.Cone, subject));
                    positions.UnionWith(ComputeRange(subject.position.x, subject.position.y - 1, minRange, maxRange, AreaType.Cone, subject));
                    positions.UnionWith(ComputeRange(subject.position.x, subject.position.y + 1, minRange, maxRange, AreaType.Cone, subject));
                    break;
                case AreaType.FourThinCones:
                    positions = ComputeRange(subject.position.x - 1, subject.position.y, minRange, maxRange, AreaType.ThinCone, subject);
                    positions.UnionWith(ComputeRange(subject.position.x + 1, subject.position.y, minRange, maxRange, AreaType.ThinCone, subject));
                    positions.UnionWith(ComputeRange(subject.position.x, subject.position.y - 1, minRange, maxRange, AreaType.ThinCone, subject));
                    positions.UnionWith(ComputeRange(subject.position.x, subject.position.y + 1, minRange, maxRange, AreaType.ThinCone, subject));
                    break;
                case AreaType.FourThickCones:
                    positions = ComputeRange(subject.position.x - 1, subject.position.y, minRange, maxRange, AreaType.ThickCone, subject);
                    positions.UnionWith(ComputeRange(subject.position.x + 1, subject.position.y, minRange, maxRange, AreaType.ThickCone, subject));
                    positions.UnionWith(ComputeRange(subject.position.x, subject.position.y - 1, minRange, maxRange, AreaType.ThickCone, subject));
                    positions.UnionWith(ComputeRange(subject.position.x, subject.position.y + 1, minRange, maxRange, AreaType.ThickCone, subject));
                    break;
                case AreaType.DistanceFromSubject:
                    positions = ComputeRange(subject.position.x, subject.position.y, minRange, maxRange, AreaType.Distance, subject);
                    break;
                case AreaType.SquareFromSubject:
                    positions = ComputeRange(subject.position.x, subject.position.y, minRange, maxRange, AreaType.Square, subject);
                    break;
                case AreaType.Vertical:
                    positions = new HashSet<Point2>(GetColumn(x, y, Cells[x, y].HalfUp, minRange, maxRange));
                    break;
                case AreaType.Vertical3:
                    positions = ComputeRange(x, y, minRange, maxRange, AreaType.Vertical, subject);
                    // The bounds checks matter because the Vertical case reads Cells[x, y]
                    // directly and would throw for a column outside the grid.
                    if (x - 1 >= 0 && x - 1 < Width)
                    {
                        positions.UnionWith(ComputeRange(x - 1, y, minRange, maxRange, AreaType.Vertical, subject));
                    }
                    if (x + 1 >= 0 && x + 1 < Width)
                    {
                        positions.UnionWith(ComputeRange(x + 1, y, minRange, maxRange, AreaType.Vertical, subject));
                    }
                    break;
                case AreaType.HorizontalLine:
                    positions = new HashSet<Point2>();
                    var ret = StageUtil.ComputeHorizontalLineRange(subject.position, new Point2(x, y), Mathf.CeilToInt(minRange), maxRange);
                    if (ret != null)
                    {
                        foreach (var p in ret)
                        {
                            // Each cell on the line is kept only if it sits at the same height as
                            // subject's cell. GetColumn also drops columns or rows outside the
                            // grid.
                            positions.UnionWith(GetColumn(p.x, p.y, Cells[subject.position.x, subject.position.y].HalfUp, 0, 0));
                        }
                    }
                    break;
                case AreaType.TwoHorizontalLines:
                    positions = new HashSet<Point2>();
                    // Lines aimed at subject's left and right neighbours.
                    positions.UnionWith(ComputeRange(subject.position.x + 1, subject.position.y, minRange, maxRange, AreaType.HorizontalLine, subject));
                    positions.UnionWith(ComputeRange(subject.position.x - 1, subject.position.y, minRange, maxRange, AreaType.HorizontalLine, subject));
                    break;
                case AreaType.Ray:
                {
                    // A Distance area from (x, y) is narrowed to cells reachable by a straight
                    // segment from subject's cell position. This depends on wallRects, so
                    // CreateAsync must have finished.
                    var distancePositions = ComputeRange(x, y, minRange, maxRange, AreaType.Distance, subject);
                    var from = StageUtil.GetCellPosition(subject.position.x, subject.position.y);
                    positions = new HashSet<Point2>();
                    foreach (var to in distancePositions)
                    {
                        var ray = new Segment2
                        {
                            from = from,
                            to = StageUtil.GetCellPosition(to.x, to.y)
                        };
                        if (!wallRects.Exists(a => ray.Collide(a)))
                        {
                            var unitExist = false;
                            foreach (var unit in subject.Battle.AllUnits)
                            {
                                if (unit == subject) continue;
                                // A unit standing on the target cell does not block it, so
                                // occupied cells can still be targeted.
                                if (unit.position == to) continue;
                                var unitRect = GetCellCollisionRect(unit.position);
                                if (ray.Collide(unitRect))
                                {
                                    unitExist = true;
                                    break;
                                }
                            }
                            if (!unitExist)
                            {
                                positions.Add(to);
                            }
                        }
                    }
                }
                break;
                case AreaType.Self:
                    positions = new HashSet<Point2> { subject.position };
                    break;
                default:
                    positions = new HashSet<Point2>();
                    break;
            }
            // Recursive cases have already removed void cells; repeating the removal here covers
            // every case, including All and Self.
            positions.ExceptWith(VoidCells);
            return positions;
        }

        /// <summary>
        /// Combines an ability's range settings with the unit's position. Non-engage abilities use
        /// the unit's computed status, while EngageAbility uses UnitAttackStatus.
        /// </summary>
        public HashSet<Point2> ComputeAbilityRange(Unit unit, IRangeAbility ab)
        {
            var maxRange = ab.MaxRange;
            // Only abilities reaching beyond one cell gain the StatusType.射程 bonus. For example,
            // MaxRange 3 with a +1 bonus becomes 4, while a MaxRange of 1 stays 1.
            if (maxRange > 1)
            {
                var attackAbility = ab as EngageAbility;
                UnitStatus status;
                if (attackAbility)
                {
                    status = new UnitAttackStatus(unit, attackAbility).status;
                }
                else
                {
                    status = unit.ComputeStatus();
                }
                maxRange += status.FinalStatus[StatusType.射程];
            }
            var ret = ComputeRange(unit.position.x, unit.position.y, ab.MinRange, maxRange, ab.Range, unit);
            if (ab is SummonAbility)
            {
                // Summons may only target cells whose MoveType carries the Land flag.
                ret.RemoveWhere(a => (Cells[a.x, a.y].MoveType & CellTypes.Land) == 0);
            }
            return ret;
        }

        public Rect GetCellCollisionRect(Point2 cell)
        {
            var x = cell.x;
            var y = cell.y;
            // The rect runs from this cell's (0,0) point to the (1,0) point of the cell at y+1,
            // using that cell's HalfUp. Its height therefore follows a half-row step between rows.
            // The top row has no next row and uses its own (1,1) point instead.
            var p1 = StageUtil.GetCellPosition(x, y, 0, 0, Cells[x, y].HalfUp);
            Vector3 p2;
            if (y < Height - 1)
            {
                p2 = StageUtil.GetCellPosition(x, y + 1, 1, 0, Cells[x, y + 1].HalfUp);
            }
            else
            {
                p2 = StageUtil.GetCellPosition(x, y, 1, 1, Cells[x, y].HalfUp);
            }
            return Rect.MinMaxRect(p1.x, p1.y, p2.x, p2.y);
        }

        public bool TryFindCellCollision(Vector3 worldPosition, out Point2 result)
        {
            // Requires the container built in CreateAsync. When rects overlap, the first match
            // decides the cell.
            var targets = cellRectContainer.Find(worldPosition);
            if (targets == null || targets.Count == 0)
            {
                // On a miss the out value is Point2.zero, which is also a real cell, so callers
                // must check the return value.
                result = Point2.zero;
                return false;
            }
            result = cellRectPositions[targets[0]];
            return true;
        }

        /// <summary>
        /// Yields cells of column x whose height distance from row y, taken at the given halfUp,
        /// lies between minRange and maxRange. Rows are doubled so each whole row is 2 units and
        /// HalfUp adds 1, which makes distances come in steps of 0.5.
        /// </summary>
        IEnumerable<Point2> GetColumn(int x, int y, bool halfUp, float minRange, float maxRange)
        {
            // A column outside the grid yields nothing, which lets callers pass x±i without
            // checking it.
            if (x < 0 || x >= Width) yield break;

            var doubleY = y * 2 + (halfUp ? 1 : 0);
            // Scanning ceil(maxRange)+1 rows each way is enough, because a row farther out is at
            // least maxRange+0.5 away.
            int count = Mathf.CeilToInt(maxRange) + 1;
            for (int i = 0; i < count; i++)
            {
                {
                    var newY = y + i;
                    if (newY >= 0 && newY < Height)
                    {
                        var doubleNewY = newY * 2 + (Cells[x, newY].HalfUp ? 1 : 0);
                        // For example, origin row 3 with HalfUp gives 7, and row 5 without it
                        // gives 10, a distance of 1.5.
                        var distance = Mathf.Abs(doubleNewY - doubleY) / 2f;
                        if (distance >= minRange && distance <= maxRange)
                        {
                            yield return new Point2(x, newY);
                        }
                    }
                }
                {
                    // At i = 0 both blocks test row y, so it can be yielded twice; callers collect
                    // the results into sets.
                    var newY = y - i;
                    if (newY >= 0 && newY < Height)
                    {
                        var doubleNewY = newY * 2 + (Cells[x, newY].HalfUp ? 1 : 0);
                        var distance = Mathf.Abs(doubleNewY - doubleY) / 2f;
                        if (distance >= minRange && distance <= maxRange)
                        {
                            yield return new Point2(x, newY);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same doubled scheme as GetColumn, applied to both axes. For example, (3, 4) on a HalfUp
        /// cell gives (6, 9).
        /// </summary>
        public Point2 GetDoubledPosition(Point2 pos)
        {
            Point2 ret;
            ret = new Point2();
            ret.x = pos.x * 2;
            ret.y = pos.y * 2;
            if (Cells[pos.x, pos.y].HalfUp)
            {
                ret.y += 1;
            }
            return ret;
        }
    }
}
