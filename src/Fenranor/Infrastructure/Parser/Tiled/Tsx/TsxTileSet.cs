/*
 * Loads a Tiled tile set XML text and indexes every tile element under each tileset element by its
 * id, for lookup by TmxTileSet.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Fenranor.Infrastructure.Parser.Tiled.Tsx
{
    public class TsxTileSet
    {
        private readonly Dictionary<int, TsxTile> _tsxTileDict;

        /// <summary>
        /// 解析 tsx tile set
        /// var tsxTileSet = new TsxTileSet();
        /// var textAsset = Resources.Load<TextAsset>("Verns_Floor_02_TMX");
        /// tsxTileSet.Parse(textAsset);
        /// var tile = tsxTileSet.GetTsxTileById(1);
        /// var prop = tile.GetTsxTileGroup().GetTileProps()[1];
        /// Debug.Log(prop.GetValue<int>());
        /// </summary>
        public TsxTileSet()
        {
            _tsxTileDict = new Dictionary<int, TsxTile>();
        }

        public void Parse(TextAsset textAsset)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(textAsset.text);
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("tileset");

            foreach (XmlNode node in nodeList)
            {
                XmlNodeList children = node.ChildNodes;
                foreach (XmlNode child in children)
                {
                    // Other children of the tileset element are skipped.
                    if (child.Name != "tile") continue;

                    TsxTile tsxTile = new TsxTile();
                    tsxTile.Parse(new CustomXmlNode(child));
                    // Dictionary.Add throws on a repeated id, including when the same text is
                    // parsed twice into one instance.
                    _tsxTileDict.Add(tsxTile.Id, tsxTile);
                }
            }
        }

        public TsxTile GetTsxTileById(int id)
        {
            if (!ContainsKey(id))
            {
                // An unknown id logs a warning and returns null, so callers must check the result
                // or call ContainsKey first.
                Debug.LogWarning($"[GetTsxTileById] not found by id {id}");
                return null;
            }

            return _tsxTileDict[id];
        }

        public bool ContainsKey(int id)
        {
            return _tsxTileDict.ContainsKey(id);
        }
    }
}
