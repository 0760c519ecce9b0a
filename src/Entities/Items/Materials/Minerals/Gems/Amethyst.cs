/*
 * Amethyst gem family whose Use, when the item is not in the world and the user is the local
 * player, equips it through the HUD's _gumpMEG and then takes it out of its container.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class Amethyst : Gem {
        public Amethyst(string itemName) : base(itemName) {
            Description = "A beautiful purple gem. Can be used to upgrade your MEG scanner's range.";
        }

        public override void Use(PlayerEntity playerEntity) {
            if (!IsInWorld) {
                if (playerEntity == SpaceGame._playerEntity) {
                    // Read before Equip so the item can still be removed from it afterwards; null
                    // means there is nothing to remove.
                    var containerParent = getContainer();
                    SpaceGame._hud._gumpMEG.Equip(playerEntity, this);
                    if (containerParent != null) {
                        containerParent.RemoveItem(this);
                    }
                    
                }
            }
        }

    }
}
