/*
 * Copies an XML tree into a serializable asset. Each Node takes an XmlNode's name, its attributes,
 * its child nodes other than comments and text, and its first text child, recursing through the
 * whole tree.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace TORVAVIA
{
    public class XmlObject : ScriptableObject
    {
        public Node root;

        [Serializable]
        public struct Attribute
        {
            public string name;
            public string value;

            public Attribute(XmlAttribute source)
            {
                name = source.Name;
                value = source.Value;
            }
        }

        [Serializable]
        public class Node
        {
            public string name;
            [Multiline] public string text;
            public Attribute[] attributes;
            public Node[] nodes;

            public Node(XmlNode source)
            {
                name = source.Name;
                // Attributes is null for nodes that aren't elements, so attributes stays null for
                // them.
                if (source.Attributes != null)
                {
                    attributes = source.Attributes.Cast<XmlAttribute>().Select(a => new Attribute(a)).ToArray();
                }

                // Enumerated twice, once for child nodes and once for the text.
                var childNodes = source.ChildNodes.Cast<XmlNode>();
                nodes = childNodes
                    .Where(a => a.NodeType != XmlNodeType.Comment)
                    .Where(a => a.NodeType != XmlNodeType.Text)
                    .Select(a => new Node(a))
                    .ToArray();

                // Only the first text child is kept: for <a>x<b/>y</a> the text is "x" and "y" is
                // dropped; CDATA sections aren't Text nodes, so they become child Nodes instead.
                var textNode = childNodes.FirstOrDefault(a => a.NodeType == XmlNodeType.Text);
                if (textNode != null)
                {
                    text = textNode.Value;
                }
            }
        }
    }
}
