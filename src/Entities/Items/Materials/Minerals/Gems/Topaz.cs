/*
 * Topaz gem family whose Use, when the item is not in the world and the user is the local player,
 * equips it through the HUD's _gumpMEG and then removes it from its container.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class Topaz : Gem {
        public Topaz(string itemName) : base(itemName) {
            Description = "A pretty yellow gem. Can be used to upgrade the range of your MEG tool's built in light.";
        }

        public override void Use(PlayerEntity playerEntity) {
            if (!IsInWorld) {
                if (playerEntity == SpaceGame._playerEntity) {
                    // Captured before Equip so removal can still find the former container; null
                    // skips removal.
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
