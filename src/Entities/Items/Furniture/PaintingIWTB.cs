/*
 * Defines a poster placeable that can attach to the background and uses the
 * "poster_iwanttobelieve" sprite.
 */
using SignsOfLife.Utils;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Maps;
using SignsOfLife.UI.Containers;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Furniture
{
    class PaintingIWTB : Placeable
    {
        private static string _myName = "Painting";

        public PaintingIWTB()
            : base(_myName, "poster_iwanttobelieve")
        {
            Name = _myName;
            Description = "A relevant and hip poster.";

            NewInventoryItemType = InventoryItemType.PAINTING_2;
            CanAttachBackground = true;
            // The default, background, ground and right-attached bounds all share one rectangle,
            // so the poster never changes its look when placed differently.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;
        }
    }
}
