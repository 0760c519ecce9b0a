/*
 * Inventory ammo item for the cryo cell. It passes its item texture and a static `Round_9mm`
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
    class Ammo_CryoCell : Ammo
    {
        //Constants
        private const string _itemTextureName = "cryo_cell";

        //Statics
        private static Projectile _projectileObject = new Round_9mm(0, 0, 0, 0, 0.0f, null, 1f);
        
        /// <summary>
        /// The `Round_9mm` template is built once in a static field, so every cryo cell instance
        /// hands the same projectile object to the `Ammo` base.
        /// </summary>
        public Ammo_CryoCell()
            : base(_itemTextureName, _projectileObject)
        {
            Name = "Cryo Cell";
            Description = "An thermal energy cell full of a fluid formulated to create extreme amounts of cold.";
            NewInventoryItemType = InventoryItemType.AMMO_CRYOCELL;
        }
    }
}
