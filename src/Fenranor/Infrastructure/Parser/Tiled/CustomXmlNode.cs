/*
 * Wraps an XmlNode with typed attribute readers used by the Tiled parsers. Each reader returns 0,
 * 0f or an empty string when the attribute is absent. Otherwise it converts the attribute text
 * with Convert, which throws FormatException on text that is not a number.
 */
using System;
using System.Xml;

namespace Fenranor.Infrastructure.Parser.Tiled
{
    public class CustomXmlNode
    {
        private readonly XmlNode _node;

        public CustomXmlNode(XmlNode node)
        {
            _node = node;
        }

        public int GetAttributeInt(string name)
        {
            if (IsEmpty(name)) return 0;

            return Convert.ToInt32(_node.Attributes[name].Value);
        }

        public double GetAttributeDouble(string name)
        {
            if (IsEmpty(name)) return 0;
            return Convert.ToDouble(_node.Attributes[name].Value);
        }

        public string GetAttributeString(string name)
        {
            if (IsEmpty(name)) return string.Empty;

            return Convert.ToString(_node.Attributes[name].Value);
        }

        public float GetAttributeFloat(string name)
        {
            if (IsEmpty(name)) return 0f;

            // The text is parsed as a double and then narrowed to float, which may lose precision.
            return (float)Convert.ToDouble(_node.Attributes[name].Value);
        }

        public XmlNode GetXmlNode()
        {
            return _node;
        }

        public string Value()
        {
            return _node.Value;
        }

        private bool IsEmpty(string name)
        {
            return _node.Attributes[name] == null;
        }
    }
}
