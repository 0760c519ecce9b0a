/*
 * Defines a flippable desk that players can optionally stand on. It is drawn from the "tech_desk"
 * sprite and otherwise relies entirely on FurnitureItem.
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
    class TechDesk : FurnitureItem
    {
        public TechDesk()
            : base("tech_desk")
        {
            Name = "Tech Desk";
            Description = "A precision manufactured plastic and steel desk.";
            StandOn = true;
            StandOnOptional = true;
            IsFlippable = true;
            NewInventoryItemType = InventoryItemType.TECH_DESK;
        }
    }
}
