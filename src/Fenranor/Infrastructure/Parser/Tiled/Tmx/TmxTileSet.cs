/*
 * Holds a map's tile set reference (first gid and source path) and the TsxTileSet it points to.
 * That TsxTileSet stays empty until ParseTsxTile is given the tile set file, and until then
 * GetTsxTileById returns null and Empty returns true for every id.
 */
using Fenranor.Infrastructure.Parser.Tiled.Tsx;
using UnityEngine;

namespace Fenranor.Infrastructure.Parser.Tiled.Tmx
{
    public class TmxTileSet
    {
        public int FirstGid { get; private set; }
        public string Source { get; private set; }

        /// <summary>
        /// codePath = ../
        /// resourcePath = Tmx/Verns_Floor_02_TSX
        /// </summary>
        private const string CodePath = "../";

        private readonly TsxTileSet _tsxTileSet;

        public TmxTileSet()
        {
            _tsxTileSet = new TsxTileSet();
        }

        public void Parse(CustomXmlNode xmlNode)
        {
            FirstGid = xmlNode.GetAttributeInt("firstgid");
            Source = ConvertToSource(xmlNode.GetAttributeString("source"));
        }

        public void ParseTsxTile(TextAsset textAsset)
        {
            _tsxTileSet.Parse(textAsset);
        }

        public TsxTile GetTsxTileById(int id)
        {
            return _tsxTileSet.GetTsxTileById(id);
        }

        public bool Empty(int id)
        {
            return !_tsxTileSet.ContainsKey(id);
        }

        private static string ConvertToSource(string source)
        {
            // Removes every "../" in the path, so "../a/b.tsx" becomes "a/b.tsx".
            return source.Replace(CodePath, "");
        }
    }
}
