/*
 * Refills the player's energy from the dispenser's fluid when the map is powered, with the base
 * class handling storage, refill, drawing and the unpowered remark.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Furniture.Tech {
    class TechEnergyDispenser : TechDispenser {
        public TechEnergyDispenser() : base(InventoryItemType.TECH_DISPENSER_ENERGY, "Tech Energy Dispenser", "tech_dispenser_energy_base", ContentHandler.GetItemTextureBounds("tech_dispenser_energy_fluid")) {
            
            NewInventoryItemType = InventoryItemType.TECH_DISPENSER_ENERGY;
        }

        public override void Use(PlayerEntity playerEntity) {
            base.Use(playerEntity);
            if (playerEntity._map.IsPowered()) {
                // The gap is truncated to whole units, so energy 62.5 of 100 gives 37.
                int diff = (int)(playerEntity.MaxEnergy - playerEntity.Energy);

                // With 50 fluid and a gap of 37, 13 fluid remains and energy is set straight to
                // the max, covering the truncated fraction.
                if (_fluidAmount >= diff) {
                    _fluidAmount -= diff;
                    playerEntity.Energy = playerEntity.MaxEnergy;
                } else {
                    // With too little fluid it all goes in: energy 62.5 with 20 fluid becomes 82.5
                    // and the tank empties.
                    playerEntity.Energy += _fluidAmount;
                    if (playerEntity.Energy > playerEntity.MaxEnergy) {
                        playerEntity.Energy = playerEntity.MaxEnergy;
                    }
                    _fluidAmount = 0f;
                }
            }
        }
    }
}
