using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Prefabs.StaticPrefabs.XenoidDecor.Overgrowth
{
    /// <summary>
    /// Alien growth on the Xenoid carrier, one sprite of the alien ship sheet. Goo spots are
    /// texture offsets that each piece turns into world positions while drawing.
    /// </summary>
    abstract class SP_XenoidCarrierOvergrowth : SpriteStaticPrefab
    {
        protected List<Vector2> _gooOffsets = new List<Vector2>();
        protected List<Vector2> _globalGooOffsets = new List<Vector2>();

        public SP_XenoidCarrierOvergrowth(string name, string spriteName, int[,] tileData, StaticPrefabType prefabType) : base(name, tileData, prefabType, "SpriteSheets/alienShipPrefabSpriteSheet")
        {
            _currentBounds = ContentHandler.GetAlienShipPrefabTextureBounds(spriteName);
            HorizontalDrawAnchor = HorizontalDrawAnchor.CENTER_ALIGNED;
            VerticalDrawAnchor = VerticalDrawAnchor.BOTTOM_ALIGNED;
            _requiresFloor = false;
            CanFlip = true;
            OccupiesTile = false;
            Description = "This is some kind of alien growth that has spread across the walls of the ship.";
            CodexCategory = "Alien Overgrowth";
        }
    }
}
