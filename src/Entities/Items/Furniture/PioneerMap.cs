/*
 * Defines a wall map placeable that can attach to the background and is drawn from the
 * "pioneer_map_temporary2" sprite in every state.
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
    class PioneerMap : Placeable
    {
        private static string _myName = "Pioneer Map";

        public PioneerMap() :
            base(_myName, "pioneer_map_temporary2")
        {
            Name = _myName;
            Description = "A useful and convenient map that gives you the basic layout of the Pioneer Station.";

            NewInventoryItemType = InventoryItemType.PIONEER_MAP;
            CanAttachBackground = true;
            // Default, background, ground and right-attached bounds all reuse the same rectangle,
            // so the map shows one image however it is placed; _currentBounds starts at the
            // default.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;
        }
    }
}
