/*
 * Defines a dresser container that can flash an outline: Update counts a millisecond timer down,
 * and DrawInWorld overlays the outline sprite at _outlineAlpha opacity while that timer is
 * positive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.Maps;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.Entities.Items.Furniture
{
    class TechDresser : ContainerItem
    {
        public float _outlineTimeMS;
        private Rectangle _outlineBounds;
        public float _outlineAlpha;


        public TechDresser() 
            : base(0, 0, new GumpTechDrawer(100, 100), ContentHandler.GetItemTextureBounds("tech_dresser"))
        {
            Name = "Tech Dresser";
            Description = "A high quality dresser, typically used for storing clothing or small knick-knacks.";
            StandOn = true;
            StandOnOptional = true;
            NewInventoryItemType = InventoryItemType.TECH_DRESSER;

            GetContainerUI().SetPhysicalItem(this);
            _outlineBounds = ContentHandler.GetItemTextureBounds("tech_dresser_outline");
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            // Stops at the first value at or below zero, so 10 ms left minus a 16 ms frame leaves
            // -6 and the outline stays hidden.
            if (_outlineTimeMS > 0)
            {
                _outlineTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);
            if (_outlineTimeMS > 0)
            {
                // Shifted two pixels up and left, over the base sprite.
                spriteBatch.Draw(ga, Pos + new Vector2(-2, -2), _outlineBounds, Color.White * _outlineAlpha);
            }
        }
    }
}
