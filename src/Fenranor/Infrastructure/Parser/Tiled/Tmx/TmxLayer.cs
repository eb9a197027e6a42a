using System.Xml;

namespace Fenranor.Infrastructure.Parser.Tiled.Tmx
{
    public class TmxLayer
    {
        public string Name { get; private set; }

        /// <summary>
        /// 透過 row, col 取得 TmxTile.
        /// 再取出 gid ，找到對應的 TmxTileSet Source 讀取檔案.
        /// 開始解析 TxtTileSet.
        /// 屆時 unity 的 tilemap 只要透過 sprite index  index = 2064 - gid = 0,
        /// 2064 是 unity 的算法= GetX() + GetY() * GetWidth().
        /// </summary>
        private TmxLayerData _tmxLayerData;

        /// <summary>
        /// The layer's data element is taken as the first child of the layer node.
        /// </summary>
        public void Parse(CustomXmlNode xmlNode)
        {
            int layerWidth = xmlNode.GetAttributeInt("width");
            XmlNode layerData = xmlNode.GetXmlNode().FirstChild;
            Name = xmlNode.GetAttributeString("name");

            _tmxLayerData = new TmxLayerData(layerWidth);
            // Width is passed in first because tile positions are derived from it while the data
            // is read.
            _tmxLayerData.Parse(new CustomXmlNode(layerData));
        }

        /// <summary>
        /// row and col are zero-based and count from the first CSV entry. A missing key is logged
        /// and then throws.
        /// </summary>
        public TmxLayerTile GetTile(int row, int col)
        {
            return _tmxLayerData.GetTile(row, col);
        }
    }
}
