/*
 * Models a tile from a Tiled tile set file. TsxTile reads its id and feeds each properties child
 * to one TsxTilePropGroup, which turns each property element into a TsxTileProp holding its name,
 * type and node. Values are read later, on demand, through TsxTileProp.GetValue.
 */
using System.Collections.Generic;
using System.Xml;

namespace Fenranor.Infrastructure.Parser.Tiled.Tsx
{
    public class TsxTile
    {
        public int Id { get; private set; }
        
        private readonly TsxTilePropGroup _tilePropGroup;

        public TsxTile()
        {
            _tilePropGroup = new TsxTilePropGroup();
        }

        public void Parse(CustomXmlNode xmlNode)
        {
            Id = xmlNode.GetAttributeInt("id");
            XmlNodeList children = xmlNode.GetXmlNode().ChildNodes;
            foreach (XmlNode child in children)
            {
                if (child.Name != "properties") continue;

                // Every properties element is parsed into the same group, so several blocks add up
                // into one list.
                _tilePropGroup.Parse(new CustomXmlNode(child));
            }
        }

        public TsxTilePropGroup GetTsxTileGroup()
        {
            return _tilePropGroup;
        }

        public override string ToString()
        {
            return $"version: {Id}";
        }
    }

    public class TsxTileProp
    {
        public string Name { get; set; }
        public string Type { get; set; }

        private CustomXmlNode _xmlNode;

        public void Parse(CustomXmlNode xmlNode)
        {
            _xmlNode = xmlNode;
            Name = xmlNode.GetAttributeString("name");
            Type = xmlNode.GetAttributeString("type");
        }

        public T GetValue<T>()
        {
            // A missing type attribute reads as an empty string and is handled as a string. Types
            // other than int and string log an error and return default(T).
            switch (Type)
            {
                case "int":
                    // Convert.ChangeType throws if the int or string cannot become T, such as a
                    // non-numeric string read as int.
                    return (T)System.Convert.ChangeType(_xmlNode.GetAttributeInt("value"), typeof(T));

                case "":
                case "string":
                    return (T)System.Convert.ChangeType(_xmlNode.GetAttributeString("value"), typeof(T));
            }

            UnityEngine.Debug.LogError("none this type value= " + Type);

            return default(T);
        }

        public override string ToString()
        {
            return "version: " + Name + ", value-type:" + Type + ", ";
        }
    }

    public class TsxTilePropGroup
    {
        private readonly List<TsxTileProp> _tilePropList;

        public TsxTilePropGroup()
        {
            _tilePropList = new List<TsxTileProp>();
        }

        public void Parse(CustomXmlNode xmlNode)
        {
            XmlNodeList children = xmlNode.GetXmlNode().ChildNodes;
            foreach (XmlNode child in children)
            {
                // Only property elements are kept, in document order.
                if (child.Name != "property") continue;

                TsxTileProp tileProp = new TsxTileProp();
                tileProp.Parse(new CustomXmlNode(child));
                _tilePropList.Add(tileProp);
            }
        }

        public List<TsxTileProp> GetTileProps()
        {
            return _tilePropList;
        }
    }
}
