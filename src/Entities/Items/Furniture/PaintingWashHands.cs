/*
 * Defines a hygiene poster placeable that can attach to the background and is drawn from the
 * "washhandsposter" sprite.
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
    class PaintingWashHands : Placeable
    {
        private static string _myName = "Hygiene Poster";

        public PaintingWashHands()
            : base(_myName, "washhandsposter")
        {
            Name = _myName;
            Description = "A poster with helpful hygiene information.";

            NewInventoryItemType = InventoryItemType.PAINTING_HYGIENE;
            CanAttachBackground = true;
            // Every attachment bounds field is set to the one sprite rectangle, so no placement
            // swaps its image; _currentBounds begins at the default bounds.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;
        }
    }
}
