/*
 * Turns a layer's CSV data into TmxLayerTile objects keyed by "row_col", with the row and column
 * derived from each entry's position and the layer width. Layers whose data element has any other
 * encoding produce no tiles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenranor.Infrastructure.Parser.Tiled.Tmx
{
    public class TmxLayerData
    {
        private readonly Dictionary<string, TmxLayerTile> _tileDict;
        private readonly int _width;

        public TmxLayerData(int width)
        {
            _width = width;
            _tileDict = new Dictionary<string, TmxLayerTile>();
        }

        public void Parse(CustomXmlNode xmlNode)
        {
            if (xmlNode.GetAttributeString("encoding") == "csv")
            {
                var data = xmlNode.GetXmlNode().InnerText;
                var i = 0;
                foreach (var s in data.Split(','))
                {
                    var gid = uint.Parse(s.Trim());

                    // Positions map row by row: with width 4, the sixth entry (i = 5) is col 1,
                    // row 1. The width must be above zero.
                    var col = i % _width;
                    var row = i / _width;
                    // Gid keeps only the low 28 bits of the value, clearing the top four bits.
                    var tile = new TmxLayerTile
                    {
                        Gid = System.Convert.ToInt32(gid & 0x0FFFFFFF),
                        Row = row,
                        Col = col
                    };

                    var key = $"{row}_{col}";
                    _tileDict.Add(key, tile);
                    i++;
                }
            }
        }

        public TmxLayerTile GetTile(int row, int col)
        {
            var key = $"{row}_{col}";
            // A missing key is logged, and the indexer below then throws KeyNotFoundException.
            if (!_tileDict.ContainsKey(key))
            {
                Debug.LogError("TmxTile not found by " + key);
            }
            return _tileDict[key];
        }
    }

    public class TmxLayerTile
    {
        public int Gid { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }

        public override string ToString()
        {
            return $"gid: {Gid}, row: {Row}, col: {Col}";
        }
    }
}
