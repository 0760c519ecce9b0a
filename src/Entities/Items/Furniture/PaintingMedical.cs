/*
 * Defines a poster placeable that can attach to the background and is drawn from the
 * "medicalposter" sprite.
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
    class PaintingMedical : Placeable
    {
        private static string _myName = "Medical Poster";

        public PaintingMedical()
            : base(_myName, "medicalposter")
        {
            Name = _myName;
            Description = "A poster depicting medical things.";

            NewInventoryItemType = InventoryItemType.PAINTING_MEDICAL;
            CanAttachBackground = true;
            // Giving every placement state the same bounds keeps the poster identical whether it
            // is free-standing, on the background, on the ground or attached right.
            _defaultBounds = _spriteBounds;
            _attachedBackgroundBounds = _spriteBounds;
            _attachedGroundBounds = _spriteBounds;
            _attachedRight = _spriteBounds;
            _currentBounds = _defaultBounds;
        }
    }
}
