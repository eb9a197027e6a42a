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

        public int GetAttributeInt(string n)
        {
            if (IsEmpty(n)) return 0;

            return Convert.ToInt32(_node.Attributes[n].Value);
        }

        public double GetAttributeDouble(string n)
        {
            if (IsEmpty(n)) return 0;
            return Convert.ToDouble(_node.Attributes[n].Value);
        }

        public string GetAttributeString(string n)
        {
            if (IsEmpty(n)) return string.Empty;

            return Convert.ToString(_node.Attributes[n].Value);
        }

        public float GetAttributeFloat(string n)
        {
            if (IsEmpty(n)) return 0f;

            return (float)Convert.ToDouble(_node.Attributes[n].Value);
        }

        public XmlNode GetXmlNode()
        {
            return _node;
        }

        public string Value()
        {
            return _node.Value;
        }

        private bool IsEmpty(string n)
        {
            return _node.Attributes[n] == null;
        }
    }
}
