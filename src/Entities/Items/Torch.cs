/*
 * Lights a fixed radius of 6 around the torch each update. The light sits at the holding player's
 * front hand, or at the torch's own center when it lies in the world.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A torch: lights its surroundings in the hand and where it lies in the world.
    /// </summary>
    class Torch : HeldItem
    {
        const float LIGHT_RANGE = 6f;

        public Torch() : base("torch")
        {
            Name = "Torch";
            Description = "A stick with a burning rag wrapped around one end.";
            Category = "Gadget";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.TORCH;
            FuelValue = 1;
        }

        public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);
            // A zero result is treated as no hand position, and the light falls back to the
            // player's center.
            Vector2 hand = GetGlobalBonePosition(playerEntity, playerEntity._frontHandBoneName, Vector2.Zero);
            map.LightRadiusSimple(hand == Vector2.Zero ? playerEntity.CurGlobalCenter : hand, LIGHT_RANGE);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            // No light is made while the item is not in the world or no map is given.
            if (IsInWorld && map != null)
            {
                map.LightRadiusSimple(CurGlobalCenter, LIGHT_RANGE);
            }
        }
    }
}
