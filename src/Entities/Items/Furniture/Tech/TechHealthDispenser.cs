/*
 * Heals the player from the dispenser's fluid when the map is powered, with the base class
 * handling storage, refill, drawing and the unpowered remark.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Furniture.Tech {
    class TechHealthDispenser : TechDispenser {
        public TechHealthDispenser() : base(InventoryItemType.TECH_DISPENSER_HEALTH, "Tech Health Dispenser", "tech_dispenser_health_base", ContentHandler.GetItemTextureBounds("tech_dispenser_health_fluid")) {

            NewInventoryItemType = InventoryItemType.TECH_DISPENSER_HEALTH;
        }

        public override void Use(PlayerEntity playerEntity) {
            base.Use(playerEntity);
            if (playerEntity._map.IsPowered()) {
                // The gap is truncated to whole units, so health 70.8 of 100 gives 29.
                int diff = (int)(playerEntity.MaxHealth - playerEntity.Health);
                
                // With 40 fluid and a gap of 29, 11 fluid remains and health is set straight to
                // the max, covering the truncated fraction.
                if (_fluidAmount >= diff) {
                    _fluidAmount -= diff;
                    playerEntity.Health = playerEntity.MaxHealth;
                } else {
                    // With too little fluid it all goes in: health 70.8 with 10 fluid becomes 80.8
                    // and the tank empties, with the clamp keeping health at or below the max.
                    playerEntity.Health += _fluidAmount;
                    if (playerEntity.Health > playerEntity.MaxHealth) {
                        playerEntity.Health = playerEntity.MaxHealth;
                    }
                    _fluidAmount = 0f;
                }

            }
                
        }
    }
}
