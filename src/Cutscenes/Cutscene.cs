/*
 * Base for cutscenes: every hook is an empty virtual, so a subclass overrides only the start,
 * update and draw-layer steps it needs, and callers drive any cutscene the same way.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife.Cutscenes
{
    class Cutscene
    {
        public Cutscene()
        {

        }

        public virtual void Start()
        {
        
        }

        public virtual void Update(GameTime gameTime)
        {
        
        }

        public virtual void DrawBelowBackground(SpriteBatch spriteBatch)
        {
        
        }

        public virtual void DrawEntities(SpriteBatch spriteBatch)
        {
        
        }

        public virtual void DrawScreenOver(SpriteBatch spriteBatch)
        {
        
        }
    }
}
