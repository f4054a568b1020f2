/*
 * Turns a deserialized Tiled map asset into runtime data, then into GameObjects. The constructor
 * wraps each tileset first, then parses layers and object groups. Those parsers resolve every
 * global tile id through GetTile, which finds the owning tileset by binary search on first ids and
 * caches one Tile per id, so equal ids share one instance. Instantiate runs as a coroutine over
 * the layers: it groups adjacent cells holding the same scalable tile into stretched Batch
 * regions, spawns objects for each batch, and yields whenever a frame's time budget is spent.
 * Layer rows and object y values are flipped so y grows upward.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System;
using TORVAVIA.TiledMaps;

namespace TORVAVIA
{
    public class TiledMap
    {
        [System.Serializable]
        public class Property
        {
            /// <summary>
            /// Not serialized, so after Unity loads a Property this is null and gets rebuilt from
            /// the lists on first read of Dictionary.
            /// </summary>
            private Dictionary<string, object> dictionary;

            [SerializeField]
            private List<string> stringKeys = new List<string>();

            [SerializeField]
            private List<string> stringValues = new List<string>();

            [SerializeField]
            private List<string> intKeys = new List<string>();

            [SerializeField]
            private List<int> intValues = new List<int>();

            [SerializeField]
            private List<string> floatKeys = new List<string>();

            [SerializeField]
            private List<float> floatValues = new List<float>();

            [SerializeField]
            private List<string> boolKeys = new List<string>();

            [SerializeField]
            private List<bool> boolValues = new List<bool>();

            [SerializeField]
            private List<string> colorKeys = new List<string>();

            [SerializeField]
            private List<Color32> colorValues = new List<Color32>();
            
            /// <summary>
            /// Reads name, value and type of each entry; a null parent or a null array gives an
            /// empty property set.
            /// </summary>
            public Property(TiledMapFile.PropertyParent propertyParent)
            {
                if (propertyParent != null && propertyParent.properties != null)
                {
                    foreach (var property in propertyParent.properties)
                    {
                        Add(property.name, property.value, property.type);
                    }
                }
            }

            /// <summary>
            /// Each value is turned back into text with ToString and parsed again by the type name
            /// found in types, so a null value throws here.
            /// </summary>
            public Property(Dictionary<string, object> keyValues, Dictionary<string, object> types)
            {
                foreach (var pair in keyValues)
                {
                    var type = types.GetValue<string>(pair.Key);
                    Add(pair.Key, pair.Value.ToString(), type);
                }
            }

            /// <summary>
            /// A null node yields an empty set; GetAttribute returns an empty string for a missing
            /// attribute, so a property with no type is stored as a string.
            /// </summary>
            public Property(System.Xml.XmlNode node)
            {
                if (node == null) return;
                var nodes = node.SelectNodes("property");
                foreach (System.Xml.XmlElement elem in nodes)
                {
                    var key = elem.GetAttribute("name");
                    var value = elem.GetAttribute("value");
                    var type = elem.GetAttribute("type");
                    
                    Add(key, value, type);
                }
            }

            /// <summary>
            /// A null, empty or "string" type is stored as text. Any type name other than those
            /// listed is dropped with no error. A value that does not parse as its type throws from
            /// System.Convert. Floats are read with the invariant culture, as the map file writes them.
            /// </summary>
            private void Add(string key, string value, string type)
            {
                if (type == "string" || string.IsNullOrEmpty(type))
                {
                    stringKeys.Add(key);
                    stringValues.Add(value);
                }
                else if (type == "float")
                {
                    floatKeys.Add(key);
                    floatValues.Add(System.Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (type == "bool")
                {
                    boolKeys.Add(key);
                    boolValues.Add(System.Convert.ToBoolean(value));
                }
                else if (type == "int")
                {
                    intKeys.Add(key);
                    intValues.Add(System.Convert.ToInt32(value));
                }
                else if (type == "color")
                {
                    colorKeys.Add(key);
                    colorValues.Add(ColorUtil.ConvertFromAarrggbb(value));
                }
            }

            /// <summary>
            /// Merges the five typed lists into one map from key to boxed string, int, bool, float
            /// or Color32. Dictionary.Add throws ArgumentException if a key appears twice, even
            /// under two different types.
            /// </summary>
            public Dictionary<string, object> Dictionary
            {
                get
                {
                    if (dictionary == null)
                    {
                        dictionary = new Dictionary<string, object>(stringKeys.Count + intKeys.Count + boolKeys.Count + floatKeys.Count + colorKeys.Count);
                        for (var i = 0; i < stringKeys.Count; i++) dictionary.Add(stringKeys[i], stringValues[i]);
                        for (var i = 0; i < intKeys.Count; i++) dictionary.Add(intKeys[i], intValues[i]);
                        for (var i = 0; i < boolKeys.Count; i++) dictionary.Add(boolKeys[i], boolValues[i]);
                        for (var i = 0; i < floatKeys.Count; i++) dictionary.Add(floatKeys[i], floatValues[i]);
                        for (var i = 0; i < colorKeys.Count; i++) dictionary.Add(colorKeys[i], colorValues[i]);
                    }
                    return dictionary;
                }
            }
        }

        /// <summary>
        /// Runtime view of one tileset entry, shared by every cell and object that uses the same
        /// gid.
        /// </summary>
        public class Tile
        {
            /// <summary>
            /// id is local to the tileset, gid minus the tileset's first gid, as GetTile passes it.
            /// </summary>
            public Tile(TileSetSetting set, int id)
            {
                if (set.TilePropertyMap.ContainsKey(id))
                {
                    Properties = set.TilePropertyMap[id];
                }

                // Properties stays null for a tile with no entry in TilePropertyMap; when
                // objectIsEmpty is true, animation and assets are not loaded and stay null.
                if (Properties == null || !Properties.TryGetValue("objectIsEmpty", false))
                {
                    TileSetSetting.Animation ani;
                    if (set.TileAnimationMap.TryGetValue(id, out ani))
                    {
                        Animation = ani;
                    }

                    List<UnityEngine.Object> asset;
                    if (set.Assets.TryGetValue(id, out asset))
                    {
                        Assets = asset;
                    }
                }
            }

            public Dictionary<string, object> Properties { get; private set; }

            public TileSetSetting.Animation Animation { get; private set; }

            /// <summary>
            /// 画像・prefab・値なしの場合がある。普通のMonoBehaviourはnull、値ありのMonoBehaviourはUnityEnginge.Object型でMonoBehaviour型として入る
            /// </summary>
            public List<UnityEngine.Object> Assets { get; private set; }
        }
        
        public class Layer
        {
            public string Name { get; private set; }

            public Tile[,] Tiles { get; private set; }
            public int Width { get; private set; }
            public int Height { get; private set; }
            public float Opacity { get; private set; }

            public Vector2 Offset { get; private set; }

            public Property Property { get; private set; }


            public void Parse(TiledMapFile.Map.Layer source, TiledMap parent)
            {
                Name = source.name;
                Width = source.width;
                Height = source.height;
                Opacity = source.opacity;
                Offset = new Vector2(source.offsetx, source.offsety);
                Property = new Property(source.propertyParent);

                var data = source.data;
                var values = data.values;
                Tiles = new Tile[Width, Height];
                // values holds gids row by row with the top row first; index i maps to column i %
                // Width and top-based row i / Width, which is flipped so Tiles[x, 0] is the bottom
                // row. Example: Width 4, Height 3, i = 5 gives column 1, top row 1, stored at
                // Tiles[1, 1]; i = 0 lands at Tiles[0, 2]. values must hold no more than Width ×
                // Height entries.
                for (var i = 0; i < values.Length; i++)
                {
                    var gid = values[i];
                    // gid 0 marks an empty cell and resolves to a null Tile, which Instantiate
                    // skips.
                    Tiles[i % Width, Height - 1 - i / Width] = parent.GetTile(gid);
                }
            }
        }

        public class ObjectGroup
        {
            /// <summary>
            /// One map object in pixel units with y flipped to grow upward; Tile is set only for
            /// tile objects, since gid 0 yields null.
            /// </summary>
            public class Object
            {
                public string Name { get; private set; }

                public string Type { get; private set; }

                public int X { get; private set; }
                public int Y { get; private set; }

                public Dictionary<string, object> Properties { get; private set; }

                public Tile Tile { get; private set; }

                public bool Ellipse { get; private set; }

                public int Width { get; private set; }
                public int Height { get; private set; }

                public List<Point2> PolygonPoints { get; private set; }

                public List<Point2> PolylinePoints { get; private set; }

                public void Parse(TiledMapFile.Map.ObjectGroup.Object source, TiledMap map)
                {
                    Name = source.name;
                    Type = source.type;
                    X = source.x;
                    // Flips y within the map's pixel height: with TileHeight 32 and Height 10 the
                    // range is 0..319, so source.y 0 becomes 319 and 319 becomes 0.
                    Y = map.TileHeight * map.Height - 1 - source.y;
                    Properties = new Property(source.properties).Dictionary;
                    // The ellipse element carries no data; only whether it is present matters.
                    Ellipse = source.ellipse != null;
                    Width = source.width;
                    Height = source.height;
                    Tile = map.GetTile(source.gid);
                    // Points are "x,y" pairs separated by spaces. Each y is flipped the same way
                    // as Y. A rectangle or point object has none.
                    var pp = source.polygon == null || string.IsNullOrEmpty(source.polygon.points) ? new string[0] : source.polygon.points.Split(' ');
                    PolygonPoints = new List<Point2>(pp.Length);
                    foreach (var p in pp)
                    {
                        var pxy = p.Split(',');
                        // A coordinate with a fraction, such as 12.5, makes Convert.ToInt32 throw
                        // FormatException.
                        PolygonPoints.Add(new Point2(System.Convert.ToInt32(pxy[0]), map.TileHeight * map.Height - 1 - System.Convert.ToInt32(pxy[1])));
                    }
                    var pl = source.polyline == null || string.IsNullOrEmpty(source.polyline.points) ? new string[0] : source.polyline.points.Split(' ');
                    PolylinePoints = new List<Point2>(pl.Length);
                    foreach (var p in pl)
                    {
                        var pxy = p.Split(',');
                        PolylinePoints.Add(new Point2(System.Convert.ToInt32(pxy[0]), map.TileHeight * map.Height - 1 - System.Convert.ToInt32(pxy[1])));
                    }
                }
            }

            public string Name { get; private set; }

            public List<Object> Objects { get; private set; }

            /// <summary>
            /// objects must be non-null, since its Length is read before the loop.
            /// </summary>
            public void Parse(TiledMapFile.Map.ObjectGroup source, TiledMap map)
            {
                Name = source.name;

                var objects = source.objects;
                Objects = new List<Object>(objects.Length);
                foreach (var o in objects)
                {
                    var obj = new Object();
                    obj.Parse(o, map);
                    Objects.Add(obj);
                }
            }
        }


        /// <summary>
        /// Pairs a tileset's first gid with its settings; SearchTileSet picks one by comparing a
        /// gid against FirstGid.
        /// </summary>
        private class TileSet
        {
            public TileSet(TiledMapFile.Map.TileSet source)
            {
                FirstGid = source.firstGid;
                TileSetSetting = source.tileSetSetting;
            }

            public int FirstGid { get; private set; }

            public TileSetSetting TileSetSetting { get; private set; }
        }
        
        
        /// <summary>
        /// Kept in the same order as firstGids, so an index found in one selects the matching entry
        /// in the other. Both stay null when the map lists no tilesets.
        /// </summary>
        private List<TileSet> tileSets;

        /// <summary>
        /// Maps each gid seen so far to its Tile, or to null for gid 0. Returning the same instance
        /// for a gid is what lets Batch group cells by reference equality.
        /// </summary>
        private Dictionary<int, Tile> tileCache = new Dictionary<int, Tile>();

        /// <summary>
        /// 検索用にfirstGid
        /// </summary>
        private List<int> firstGids;

        
        /// <summary>
        /// Tilesets are set up before layers and object groups because their Parse calls GetTile,
        /// which needs firstGids. Layers and ObjectGroups stay null when the file has none of them,
        /// while Instantiate iterates Layers directly.
        /// </summary>
        public TiledMap(TiledMapFile asset)
        {
            Width = asset.map.width;
            Height = asset.map.height;
            TileWidth = asset.map.tileWidth;
            TileHeight = asset.map.tileHeight;
            Properties = new Property(asset.map.propertyParent).Dictionary;

            if (asset.map.tileSets != null)
            {
                var source = asset.map.tileSets;
                tileSets = new List<TileSet>(source.Length);
                firstGids = new List<int>(source.Length);
                foreach (var ts in source)
                {
                    var tileSet = new TileSet(ts);
                    tileSets.Add(tileSet);
                    firstGids.Add(tileSet.FirstGid);
                }
            }
            if (asset.map.layers != null)
            {
                var source = asset.map.layers;
                Layers = new List<Layer>(source.Length);
                foreach (var l in source)
                {
                    var layer = new Layer();
                    layer.Parse(l, this);
                    Layers.Add(layer);
                }
            }
            if (asset.map.objectGroups != null)
            {
                var source = asset.map.objectGroups;
                ObjectGroups = new List<ObjectGroup>(source.Length);
                foreach (var og in source)
                {
                    var objectGroup = new ObjectGroup();
                    objectGroup.Parse(og, this);
                    ObjectGroups.Add(objectGroup);
                }
            }
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public int TileWidth { get; private set; }
        public int TileHeight { get; private set; }

        public List<Layer> Layers { get; private set; }

        public Dictionary<string, object> Properties { get; private set; }

        public List<ObjectGroup> ObjectGroups { get; private set; }

        /// <summary>
        /// Finds the tileset whose FirstGid is the largest not above gid, so firstGids must be
        /// ascending for BinarySearch. A miss returns the complement of the next larger element's
        /// index, and ~index - 1 steps back one. Example: firstGids [1, 65, 129] and gid 70 give
        /// ~2, then index 1, the tileset starting at 65. A gid below the first FirstGid gives index
        /// -1, and tileSets[-1] throws.
        /// </summary>
        private TileSet SearchTileSet(int gid)
        {
            if (gid == 0) return null;
            var index = firstGids.BinarySearch(gid);
            if (index < 0)
            {
                index = ~index - 1;
            }
            return tileSets[index];
        }

        /// <summary>
        /// Returns the cached Tile for gid or builds one with the id local to its tileset: gid 70
        /// in a tileset starting at 65 becomes local id 5. gid 0 is cached as null and returns
        /// null.
        /// </summary>
        public Tile GetTile(int gid)
        {
            Tile tile;
            if (tileCache.TryGetValue(gid, out tile)) return tile;

            var tileSet = SearchTileSet(gid);
            if (tileSet == null)
            {
                tileCache.Add(gid, null);
                return null;
            }

            tile = new Tile(tileSet.TileSetSetting, gid - tileSet.FirstGid);
            tileCache.Add(gid, tile);
            return tile;
        }

        /// <summary>
        /// A rectangle of cells, minX..maxX by minY..maxY, that all hold the same Tile instance and
        /// become one scaled object. It is a struct, so a batch read from a list must be written
        /// back after TryAppend or TryCombine changes it.
        /// </summary>
        struct Batch
        {
            public Tile tile;
            public int minX;
            public int maxX;
            public int minY;
            public int maxY;

            /// <summary>
            /// Grows a single row left or right by one adjacent cell when the tile has scalableX,
            /// or a single column up or down when it has scalableY. A batch already wider than one
            /// cell cannot grow vertically here, and a taller one cannot grow horizontally, so this
            /// builds only lines and TryCombine builds rectangles. Example: a scalableX tile at
            /// (2,0), (3,0), (4,0) gives one batch with minX 2 and maxX 4.
            /// </summary>
            public bool TryAppend(Tile tile, int x, int y)
            {
                // Reference comparison; GetTile's cache makes cells with the same gid share one
                // instance.
                if (tile != this.tile) return false;
                
                if (!ScalingY && minY == y && IsScalableX(tile))
                {
                    if (x == maxX + 1)
                    {
                        maxX = x;
                        return true;
                    }
                    else if (x == minX - 1)
                    {
                        minX = x;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (!ScalingX && minX == x && IsScalableY(tile))
                {
                    if (y == maxY + 1)
                    {
                        maxY = y;
                        return true;
                    }
                    else if(y == minY - 1)
                    {
                        minY = y;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Merges batch into this one when both cover the same rows and touch or overlap in x
            /// with a scalableX tile, or cover the same columns and touch or overlap in y with a
            /// scalableY tile; the ranges become their union. Example: a tile with both flags
            /// filling x 0..1 on rows 0 and 1 first gives two row batches, and the y branch merges
            /// them into one 2 × 2 batch.
            /// </summary>
            public bool TryCombine(Batch batch)
            {
                if (tile != batch.tile) return false;
                
                if (minY == batch.minY && maxY == batch.maxY && IsScalableX(tile))
                {
                    // The three tests cover batch's start inside this range widened by one,
                    // batch's end inside it, or this range's end inside batch, so adjacent,
                    // overlapping and enclosing ranges all qualify.
                    if ((batch.minX <= maxX + 1 && batch.minX >= minX - 1)
                    || (batch.maxX <= maxX + 1 && batch.maxX >= minX - 1)
                    || (maxX <= batch.maxX && maxX >= batch.minX))
                    {
                        minX = Mathf.Min(minX, batch.minX);
                        maxX = Mathf.Max(maxX, batch.maxX);
                        return true;
                    }
                }
                
                if (minX == batch.minX && maxX == batch.maxX && IsScalableY(tile))
                {
                    if ((batch.minY <= maxY + 1 && batch.minY >= minY - 1)
                    || (batch.maxY <= maxY + 1 && batch.maxY >= minY - 1)
                    || (maxY <= batch.maxY && maxY >= batch.minY))
                    {
                        minY = Mathf.Min(minY, batch.minY);
                        maxY = Mathf.Max(maxY, batch.maxY);
                        return true;
                    }
                }

                return false;
            }

            public static bool IsScalableX(Tile tile)
            {
                return tile.Properties != null && tile.Properties.TryGetValue("scalableX", false);
            }

            public static bool IsScalableY(Tile tile)
            {
                return tile.Properties != null && tile.Properties.TryGetValue("scalableY", false);
            }

            /// <summary>
            /// True once the batch spans more than one column; ScalingY is the same for rows.
            /// </summary>
            bool ScalingX { get { return minX != maxX; } }
            bool ScalingY { get { return minY != maxY; } }

            /// <summary>
            /// Places objects at the midpoint of the corner cells, scaled by the cell counts: minX
            /// 2 and maxX 4 give x scale 3 at the center of cell 3. An animated tile gets a sprite
            /// object with a SpriteAnimator, and each sprite or prefab in Assets gets its own
            /// object, so one batch can produce several.
            /// </summary>
            public void Instantiate(Func<int, int, Vector3> cellPosition, Func<Tile, Transform, GameObject> instantiateTile, GameObject layerObject, int sortingLayer, int layerIndex, Color color)
            {
                var position = Vector3.Lerp(cellPosition(minX, minY), cellPosition(maxX, maxY), 0.5f);
                var localScale = new Vector3(maxX - minX + 1, maxY - minY + 1, 1);

                // プロパティに空を持ってるタイルは描画、プロパティ登録しない
                if (tile.Properties != null && tile.Properties.TryGetValue("objectIsEmpty", false)) return;

                // rotation.y is in degrees, default 0, and is applied about the Y axis on top of
                // each object's own rotation.
                var rotY = tile.Properties == null ? 0f : tile.Properties.TryGetValue("rotation.y", 0f);
                var tileRotation = Quaternion.Euler(0f, rotY, 0f);

                if (tile.Animation != null)
                {
                    // アニメーションをつける
                    var tileObject = instantiateTile(tile, layerObject.transform);
                    tileObject.transform.localPosition = position;
                    tileObject.transform.localRotation *= tileRotation;
                    tileObject.transform.localScale = Vector3.Scale(tileObject.transform.localScale, localScale);
                    // instantiateTile must return an object carrying a SpriteRenderer, or setting
                    // its properties below throws.
                    var spriteRenderer = tileObject.GetComponent<SpriteRenderer>();
                    // Using layerIndex as sorting order draws later layers above earlier ones
                    // within the same sorting layer.
                    spriteRenderer.sortingOrder = layerIndex;
                    spriteRenderer.sortingLayerID = sortingLayer;
                    spriteRenderer.color = color;
                    var animator = tileObject.AddComponent<SpriteAnimator>();
                    animator.Set(tile.Animation.Times, tile.Animation.Sprites);
                }
                if (tile.Assets != null)
                {
                    foreach (var obj in tile.Assets)
                    {
                        var sprite = obj as Sprite;
                        // Unity's bool conversion is false for null or destroyed objects. Besides
                        // sprites only prefabs are placed; a null entry or a MonoBehaviour is
                        // skipped.
                        if (sprite)
                        {
                            var tileObject = instantiateTile(tile, layerObject.transform);
                            tileObject.transform.localPosition = position;
                            tileObject.transform.localRotation *= tileRotation;
                            tileObject.transform.localScale = Vector3.Scale(tileObject.transform.localScale, localScale);
                            var spriteRenderer = tileObject.GetComponent<SpriteRenderer>();
                            spriteRenderer.sprite = sprite;
                            spriteRenderer.sortingOrder = layerIndex;
                            spriteRenderer.sortingLayerID = sortingLayer;
                            spriteRenderer.color = color;
                        }
                        else if (obj is GameObject)
                        {
                            // prefab
                            var prefab = (GameObject)obj; 
                            var assetObject = UnityEngine.Object.Instantiate(prefab, layerObject.transform, false);
                            // The prefab's own local position, scale and rotation are kept and
                            // combined with the batch's; prefabs get no sorting order or color.
                            assetObject.transform.localPosition = position + prefab.transform.localPosition;
                            assetObject.transform.localScale = Vector3.Scale(prefab.transform.localScale, localScale);
                            assetObject.transform.localRotation = prefab.transform.localRotation * tileRotation;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one child GameObject per layer under transform and fills it with batched tile
        /// objects. cellPosition maps a cell to a local position, instantiateTile creates the
        /// sprite object for a tile, and sortingLayer is the sorting layer id given to every
        /// SpriteRenderer.
        /// </summary>
        public IEnumerator Instantiate(Transform transform, Func<int, int, Vector3> cellPosition, Func<Tile, Transform, GameObject> instantiateTile, int sortingLayer)
        {
            // Seconds of real time per frame before yielding. The check runs after each batch, so
            // a frame can run over by one batch's cost.
            const float maxInterval = 0.03f;
            var layerIndex = 0; //sorting orderにも層構造を反映する

            var frameStartedTime = Time.realtimeSinceStartup;

            var scalableBatches = new List<Batch>();
            var fixedBatches = new List<Batch>(); // スケーリングしないタイル。スケーリングしない同じタイルは、bounds描画の必要がないのでまとめる
            // Size of one cell in local units, taken as the step from cell (0,0) to (1,1); this
            // assumes cellPosition is linear.
            var cellSize = cellPosition(1, 1) - cellPosition(0, 0);
            foreach (var layer in Layers)
            {
                scalableBatches.Clear();
                fixedBatches.Clear();

                //空のGameObjectを作ってパーツを違和感なく配置できるようにする
                var layerObject = new GameObject(layer.Name);
                layerObject.transform.SetParent(transform, false);

                var z = layer.Property.Dictionary.TryGetValue("z", 0f);
                // Layer offsets are in pixels; dividing by tile size and multiplying by cell size
                // converts them, so offset 16 with TileWidth 32 and cell width 1 gives 0.5. The
                // layer's z property sets depth, default 0.
                layerObject.transform.localPosition = new Vector3(layer.Offset.x / TileWidth * cellSize.x, layer.Offset.y / TileHeight * cellSize.y, z);

                // The color property tints the whole layer, default white, and opacity scales its
                // alpha: opacity 0.5 halves it.
                var color = (Color)layer.Property.Dictionary.TryGetValue<string, Color32>("color", Color.white);
                color.a *= layer.Opacity;

                //バッチ化してInstantiate
                for (var y = 0; y < layer.Height; y++)
                {
                    for (var x = 0; x < layer.Width; x++)
                    {
                        var tile = layer.Tiles[x, y];

                        if (tile == null) continue;
                        
                        // 1度読んだ物はスキップするのであえて別バッチにしていない
                        if (!Batch.IsScalableX(tile) && !Batch.IsScalableY(tile))
                        {
                            var batch = new Batch()
                            {
                                tile = tile,
                                minX = x, maxX = x, minY = y, maxY = y,
                            };
                            fixedBatches.Add(batch);
                            continue;
                        }

                        var appended = false;
                        // The first batch that accepts the cell takes it.
                        for (var i = 0; i < scalableBatches.Count; i++)
                        {
                            var batch = scalableBatches[i];
                            if (batch.TryAppend(tile, x, y))
                            {
                                // Writes the changed copy back, since Batch is a struct.
                                scalableBatches[i] = batch;
                                appended = true;
                                break;
                            }
                        }
                        if (appended) continue;

                        {
                            var batch = new Batch()
                            {
                                tile = tile,
                                minX = x, maxX = x, minY = y, maxY = y,
                            };
                            scalableBatches.Add(batch);
                        }
                    }
                }

                // バッチをさらにくっつけられるかチェック
                for (var i = 0; i < scalableBatches.Count; i++)
                {
                    var batch = scalableBatches[i];
                    for (var j = i + 1; j < scalableBatches.Count;)
                    {
                        if (batch.TryCombine(scalableBatches[j]))
                        {
                            scalableBatches.RemoveAt(j);
                        }
                        else
                        {
                            j++;
                        }
                    }
                    scalableBatches[i] = batch;
                }

                // Instantiate
                foreach (var batch in scalableBatches.Concat(fixedBatches))
                {
                    batch.Instantiate(cellPosition, instantiateTile, layerObject, sortingLayer, layerIndex, color);

                    var elapsedTime = Time.realtimeSinceStartup - frameStartedTime;
                    if (elapsedTime > maxInterval)
                    {
                        yield return null;
                        frameStartedTime = Time.realtimeSinceStartup;
                    }
                }

                layerIndex++;
            }
        }
    }
}
