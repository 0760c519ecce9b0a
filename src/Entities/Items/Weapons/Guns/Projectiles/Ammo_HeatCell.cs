/*
 * Inventory ammo item for the heat cell. It passes its item texture and a static `Round_9mm`
 * projectile template to `Ammo`, then sets the display name, description and inventory type.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class Ammo_HeatCell : Ammo
    {
        //Constants
        private const string _itemTextureName = "heat_cell";

        //Statics
        private static Projectile _projectileObject = new Round_9mm(0, 0, 0, 0, 0.0f, null, 1f);

        /// <summary>
        /// The `Round_9mm` template is built once in a static field, so every heat cell instance
        /// hands the same projectile object to the `Ammo` base.
        /// </summary>
        public Ammo_HeatCell()
            : base(_itemTextureName, _projectileObject)
        {
            Name = "Heat Cell";
            Description = "An thermal energy cell full of a fluid formulated to create extreme amounts of heat.";
            NewInventoryItemType = InventoryItemType.AMMO_HEATCELL;
        }
    }
}
