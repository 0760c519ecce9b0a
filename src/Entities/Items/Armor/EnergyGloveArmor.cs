/*
 * Glove armor that occupies the glove equip slot and also gives its wearer an extra derived held
 * item. Each glove creates one EnergyChargeWeapon in its constructor, adds it to the player's
 * derived held items on equip and removes it on unequip. In both directions the slot change comes
 * first, then the base call, then the held-item change.
 */
using SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons;
using SignsOfLife.Entities.Player;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class EnergyGloveArmor : ArmorItem
    {
        /// <summary>
        /// Created once per glove and reused on every equip, so the Contains check below always
        /// tests this same object.
        /// </summary>
        private EnergyChargeWeapon _energyCharge;
        private const EquipSlot EQUIP_SLOT = EquipSlot.GLOVE;

        public EnergyGloveArmor()
            : base(ContentHandler.GetItemTextureBounds("energyglove"), EquipSlot.GLOVE, "Energy Gloves", true)
        {
            Name = "Energy Gloves";
            Description = "Grants the Energy Charge gadget ability. You love how good it is.";
            NewInventoryItemType = InventoryItemType.ENERGY_GLOVE;
            _energyCharge = new EnergyChargeWeapon();
        }

        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.GLOVE);

            base.equipPlayer(playerEntity, notifyNetwork);

            // Skips the add when the item is already listed, so a second equip without an unequip
            // does not list it twice.
            if (!playerEntity.getDerivedWeapons().Contains(_energyCharge))
            {
                playerEntity.AddDerivedHeldItem(_energyCharge);
            }
        }

        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.GLOVE);

            base.unEquipPlayer(playerEntity, notifyNetwork);

            playerEntity.RemoveDerivedHeldItem(_energyCharge);
        }
    }
}
