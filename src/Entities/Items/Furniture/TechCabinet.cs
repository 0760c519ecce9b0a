/*
 * Defines a reinforced-steel placeable cabinet that can optionally be stood on and can attach to
 * the background. It has two shelf strips where items collide, each 36 by 10 at x 14, one at y 23
 * and one at y 43.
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
    class TechCabinet : Placeable
    {
        public TechCabinet()
            : base(_myName, "tech_cabinet_open")
        {
            Name = _myName;
            Description = "A high quality cabinet, designed to hold things.";
            StandOn = true;
            StandOnOptional = true;
            HasCustomItemCollisions = true;
            NewInventoryItemType = InventoryItemType.TECH_CABINET;
            PlaceableLevel = PLACEABLE_LEVEL.REINFORCED_STEEL;

            _itemCollisionRects.Add(new Rectangle(14, 23, 36, 10));
            _itemCollisionRects.Add(new Rectangle(14, 43, 36, 10));

            CanAttachBackground = true;

            SetAllSprites(_spriteBounds);
        }

        /// <summary>
        /// Although it is declared after the constructor, this static field is set before any
        /// instance is built, so base receives "Tech Cabinet".
        /// </summary>
        private static string _myName = "Tech Cabinet";

    }
}
