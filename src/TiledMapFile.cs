/*
 * Holds a Tiled map as a ScriptableObject asset whose nested classes mirror the map XML.
 * XmlSerializer attributes bind elements and attributes to fields, and System.Serializable lets
 * Unity store the result. Tileset settings and layer tile ids are marked XmlIgnore, so
 * XmlSerializer leaves them empty and they must be assigned separately before a TiledMap is built.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace TORVAVIA
{
    public class TiledMapFile : ScriptableObject
    {
        [System.Serializable]
        [XmlRoot("map")]
        public class Map
        {
            [System.Serializable]
            public struct TileSet
            {
                [XmlAttribute("firstgid")] public int firstGid;

                /// <summary>
                /// Not read from XML; TiledMap resolves gids to this setting's tile properties,
                /// animations and assets.
                /// </summary>
                [XmlIgnore] public TileSetSetting tileSetSetting;
            }

            [System.Serializable]
            public class Layer
            {
                [System.Serializable]
                public struct Data
                {
                    /// <summary>
                    /// Flat gid array, row by row from the top, which Layer.Parse expects to hold
                    /// width × height entries.
                    /// </summary>
                    [XmlIgnore] public int[] values;
                }

                [XmlAttribute] public string name;
                [XmlAttribute] public int width;
                [XmlAttribute] public int height;
                [XmlElement("properties")] public PropertyParent propertyParent;
                [XmlElement] public Data data;
                [XmlAttribute] public float offsetx;
                [XmlAttribute] public float offsety;
                /// <summary>
                /// Keeps 1 when the attribute is absent, so such a layer is fully opaque.
                /// </summary>
                [XmlAttribute] public float opacity = 1;
            }

            [System.Serializable]
            public class ObjectGroup
            {
                [System.Serializable]
                public class Object
                {
                    [System.Serializable]
                    public class Polygon
                    {
                        [XmlAttribute] public string points;
                    }

                    [System.Serializable]
                    public class Polyline
                    {
                        [XmlAttribute] public string points;
                    }

                    [System.Serializable]
                    public class Ellipse
                    {
                    }

                    [XmlAttribute] public string name;
                    [XmlAttribute] public string type;
                    /// <summary>
                    /// Declared int, so x and y must be whole numbers in the XML.
                    /// </summary>
                    [XmlAttribute] public int x;
                    [XmlAttribute] public int y;
                    [XmlAttribute] public int width;
                    [XmlAttribute] public int height;
                    /// <summary>
                    /// Stays 0 when absent, which TiledMap resolves to no tile.
                    /// </summary>
                    [XmlAttribute] public int gid;
                    [XmlElement] public PropertyParent properties;
                    [XmlElement] public Ellipse ellipse;
                    [XmlElement] public Polygon polygon;
                    [XmlElement] public Polyline polyline;
                }

                [XmlAttribute] public string name;
                [XmlElement("object")] public Object[] objects;
            }

            [XmlAttribute] public string version;
            [XmlAttribute] public string orientation;
            [XmlAttribute("renderorder")] public string renderOrder;
            [XmlAttribute] public int width;
            [XmlAttribute] public int height;
            [XmlAttribute("tilewidth")] public int tileWidth;
            [XmlAttribute("tileheight")] public int tileHeight;
            [XmlAttribute("nextobjectid")] public int nextObjectId;
            [XmlElement("properties")] public PropertyParent propertyParent;
            [XmlElement("tileset")] public TileSet[] tileSets;
            [XmlElement("layer")] public Layer[] layers;
            [XmlElement("objectgroup")] public ObjectGroup[] objectGroups;
        }
        
        [System.Serializable]
        public class PropertyParent
        {
            [System.Serializable]
            public struct Property
            {
                [XmlAttribute] public string name;
                [XmlAttribute] public string type;
                [XmlAttribute] public string value;
            }

            [XmlElement("property")] public Property[] properties;
        }

        public Map map;
    }
}
