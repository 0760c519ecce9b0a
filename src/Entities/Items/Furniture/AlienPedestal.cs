/*
 * Furniture that can optionally be stood on and that gives off light. Each update adds a dynamic
 * light radius of 3 at the middle of its top edge. Drawing puts a separate glow sprite over the
 * base sprite.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class AlienPedestal : FurnitureItem
    {
        Rectangle _glowBounds;
        public AlienPedestal() : base("xenite_alloy_pedestal") 
        {
            Name = "Xenite Alloy Pedestal";
            Description = "An.";
            StandOn = true;
            StandOnOptional = true;
            NewInventoryItemType = InventoryItemType.ALIEN_PEDESTAL;
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            map.NaiveLightRadiusDynamic(Pos + new Vector2(Width / 2, 0), 3f);
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // The glow rectangle comes from the same item texture sheet. It is looked up here, not
            // in the constructor, so it is only ready once content has loaded.
            _glowBounds = ContentHandler.GetItemTextureBounds("xenite_alloy_pedestal_glow");
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            // The glow is drawn after the base so that it sits on top. It is shifted 7 pixels left
            // and 9 up from Pos.
            spriteBatch.Draw(Texture, Pos + new Vector2(-7, -9), _glowBounds, Color.White);
        }
    }
}
