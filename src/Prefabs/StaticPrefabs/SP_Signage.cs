using Microsoft.Xna.Framework;
using System.Xml;
using System.Xml.Linq;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Hephaestus wall sign; _curIndex picks which of the "heph_signage_N" sprites it shows.
    /// </summary>
    class SP_Signage : SpriteStaticPrefab
    {
        private static int[,] _tileData = new int[2, 3] { { 0, 0, 0 }, { 0, 0, 0 } };

        public int _curIndex;
        private int _shownIndex = -1;

        public SP_Signage() : base("Signage", _tileData, StaticPrefabType.HEPH_SIGNAGE, ContentHandler.PREFAB_TEXTURE_PATH)
        {
            HorizontalDrawAnchor = HorizontalDrawAnchor.CENTER_ALIGNED;
            VerticalDrawAnchor = VerticalDrawAnchor.CENTER_ALIGNED;
            _requiresFloor = false;
            OccupiesTile = false;
            CanBeShot = false;
            ShowSign();
            Description = "A sign pointing the way around the ship.";
            CodexCategory = "Human Decor";
        }

        private void ShowSign()
        {
            if (_shownIndex != _curIndex)
            {
                _currentBounds = ContentHandler.GetPrefabTextureBounds("heph_signage_" + _curIndex);
                _shownIndex = _curIndex;
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            ShowSign();
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteAttributeString("SignIndex", _curIndex.ToString());
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("SignIndex") != null)
            {
                _curIndex = int.Parse(itemXMLData.Attribute("SignIndex").Value);
                ShowSign();
            }
        }
    }
}
