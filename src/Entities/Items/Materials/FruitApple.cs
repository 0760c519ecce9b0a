/*
 * Apple fruit that, once eaten, also adds an apple seed to the eating player's inventory, and can
 * draw a timed outline over its world sprite. _outlineTimeMS counts down by elapsed milliseconds
 * on each Update, and DrawInWorld draws the outline only while it is above zero, at _outlineAlpha
 * opacity. The timer and alpha are public fields, so they are set from outside this class.
 */
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items.HeldItems.Consumables;

namespace SignsOfLife.Entities.Items.Materials
{
    class FruitApple : Fruit
    {
        /// <summary>
        /// Milliseconds left to show the outline; zero or below hides it, and because the decrement
        /// is not clamped it can end slightly negative.
        /// </summary>
        public float _outlineTimeMS;
        Rectangle _outlineBounds;
        public float _outlineAlpha;

        public FruitApple() : base("fruit_apple", 0.2f)
        {
            Stackable = true;
            Name = "Apple";
            NewInventoryItemType = InventoryItemType.FRUIT_APPLE;
            Description = "A small fruit with red skin that contains a large amount of fructose.";

            // Outline source rectangle is looked up once here and reused on every draw.
            _outlineBounds = ContentHandler.GetItemTextureBounds("fruit_apple_outline");
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);

            if(_outlineTimeMS > 0)
            {
                _outlineTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        protected override void Consume()
        {
            // Base consume runs first, then the seed is granted.
            base.Consume();
            //Add a seed to the player's inventory
            InventoryItem seed = InventoryItemHandler.GetNewInventoryItemByUniqueIDString("sol.apple_seed");                        
            _curPlayerEntity.GetInventory().AddItemAutoStackRandom(seed, false);
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if(_outlineTimeMS > 0)
            {
                // Drawn 2 px up and left of Pos, with Color.White scaled by _outlineAlpha, so 0.5
                // gives a half-transparent outline.
                spriteBatch.Draw(ContentHandler.LargeItemTileSheet, Pos + new Vector2(-2, -2), _outlineBounds, Color.White * _outlineAlpha);
            }
        }
    }
}
