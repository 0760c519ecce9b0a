/*
 * Defines a picture that can attach to the background and uses the "painting" sprite in every
 * placement state.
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
    class Painting : Placeable
    {
        private static string _myName = "Sweet Painting";

        public Painting()
            : base(_myName, "painting")
        {
            Name = _myName;
            Description = "A really great painting made by some old dude.";

            NewInventoryItemType = InventoryItemType.PAINTING;
            CanAttachBackground = true;
            // All attachment bounds point at one rectangle, so the picture looks the same on the
            // background, on the ground or attached to the right; _currentBounds starts at the
            // default.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;
        }
    }
}
