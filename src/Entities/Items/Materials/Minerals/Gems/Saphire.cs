/*
 * Sapphire gem family whose Use acts only for the local player and only when the item is not in
 * the world, equipping it through the HUD's _gumpMEG and then removing it from its container.
 */
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.Minerals.Gems {
    class Saphire : Gem {
        public Saphire(string itemName) : base(itemName) {
            Description = "A striking blue gem. Can be used to upgrade the number of items you can suck up at once with your MEG tool's laser vacuum.";
        }

        public override void Use(PlayerEntity playerEntity) {
            if (!IsInWorld) {
                if (playerEntity == SpaceGame._playerEntity) {
                    // Read before Equip so the former container is still known for removal; a null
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
