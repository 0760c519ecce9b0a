/*
 * Base for SpaceClicker states: keeps the owning SpaceClicker given at construction for subclasses
 * to use, and provides Update, UpdateDisplay and Draw hooks that do nothing unless a subclass
 * overrides them.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Clicker;

namespace SignsOfLife.Clickers
{
    class ClickerState
    {
        protected SpaceClicker _spaceClicker;

        public ClickerState(SpaceClicker spaceClicker)
        {
            _spaceClicker = spaceClicker;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void UpdateDisplay(GameTime gameTime, Rectangle worldBounds, bool isHovering)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch, Rectangle worldBounds, SpriteFontBase font)
        {
        }
    }
}
