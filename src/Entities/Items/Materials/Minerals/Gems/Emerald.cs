/*
 * Emerald gem family whose Use, only for the local player and only when the item is not in the
 * world, hands it to the HUD's _gumpMEG through Equip and then removes it from its container.
 */
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class Emerald : Gem {
        public Emerald(string itemName) : base(itemName) {
            Description = "A beautiful green gem. Can be used to upgrade your grapple laser's power efficiency.";
        }

        public override void Use(PlayerEntity playerEntity) {
            if (!IsInWorld) {
                if (playerEntity == SpaceGame._playerEntity) {
                    // Captured before Equip so the former container is still known; a null
                    // container skips removal.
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
