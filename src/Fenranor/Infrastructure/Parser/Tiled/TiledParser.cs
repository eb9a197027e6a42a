/*
 * Reads a Tiled map XML text. For each map element, tileset children become TmxTileSet entries in
 * document order, and layer children become TmxLayer entries keyed by layer name. External tile
 * set files are loaded separately through ParseTmxTsxTileSet, whose index matches the order in
 * which tile sets appeared in the map. FindTmxTileSetGid maps a tile gid to the tile set that owns
 * it. Repeated Parse calls add to the same collections.
 */
using System.Collections.Generic;
using System.Xml;
using Fenranor.Infrastructure.Parser.Tiled.Tmx;
using UnityEngine;

namespace Fenranor.Infrastructure.Parser.Tiled
{
    public class TiledParser
    {
        private readonly List<TmxTileSet> _tmxTileSetList;
        private readonly Dictionary<string, TmxLayer> _tmxLayerDict;

        public TiledParser()
        {
            _tmxTileSetList = new List<TmxTileSet>();
            _tmxLayerDict = new Dictionary<string, TmxLayer>();
        }

        public void Parse(TextAsset textAsset)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(textAsset.text);
            XmlNodeList nodeList = xmlDocument.GetElementsByTagName("map");

            foreach (XmlNode node in nodeList)
            {
                XmlNodeList children = node.ChildNodes;
                foreach (XmlNode child in children)
                {
                    CustomXmlNode xmlNode = new CustomXmlNode(child);
                    string nodeName = child.Name;
                    Debug.Log("TmxParser Parse Node " + nodeName);
                
                    switch (nodeName)
                    {
                        case "tileset":
                            TmxTileSet tmxTileSet = new TmxTileSet();
                            tmxTileSet.Parse(xmlNode);
                            _tmxTileSetList.Add(tmxTileSet);
                            break;

                        case "layer":
                            TmxLayer tmxLayer = new TmxLayer();
                            tmxLayer.Parse(xmlNode);
                            // Assigned by indexer, so a later layer with the same name replaces an
                            // earlier one.
                            _tmxLayerDict[tmxLayer.Name] = tmxLayer;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// 解析 TmxTileSet 底下的 TsxTileSet
        /// </summary>
        /// <param name="index"></param>
        /// <param name="textAsset"></param>
        public void ParseTmxTsxTileSet(int index, TextAsset textAsset)
        {
            int total = _tmxTileSetList.Count;
            // An index at or past the count only logs and parses nothing.
            if (index < total)
            {
                _tmxTileSetList[index].ParseTsxTile(textAsset);
            }
            else
            {
                Debug.Log("Error Index : " + index);
            }
        }

        public Dictionary<string, TmxLayer> GetTmxLayers()
        {
            return _tmxLayerDict;
        }

        public List<TmxTileSet> GetTmxTileSets()
        {
            return _tmxTileSetList;
        }

        public TmxTileSet FindTmxTileSetGid(int gid)
        {
            int total = _tmxTileSetList.Count;
            int target = 0;
            int key = 0;
            for (int i = 0; i < total; i++)
            {
                int id = _tmxTileSetList[i].FirstGid;
                // Keeps the tile set with the largest FirstGid not above gid, whatever the list
                // order. Example: with FirstGids 1, 65 and 200 and gid 100, target moves to 1,
                // then to 65, skips 200, and the second tile set is returned. A gid below every
                // FirstGid returns the first entry.
                if (gid >= id && target < id)
                {
                    target = id;
                    key = i;
                }
            }

            return _tmxTileSetList[key];
        }
    }
}
