/*
 * Starts a one-shot hit effect at a position by building a sprite animation from five named frames
 * of the effects texture map and starting it there.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities;

namespace SignsOfLife.Utils
{
    class EffectsUtils
    {
        public static void PlayHitParticle(Vector2 hitLocation)
        {
            // A fresh animation is created on every call, and this method keeps no reference to it
            // after StartAt.
            var particle = new CompiledSpriteAnimation(Graphics._effectsTexture, 10);
            particle.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "melee_onHit_bash_0"));
            particle.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "melee_onHit_bash_1"));
            particle.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "melee_onHit_bash_2"));
            particle.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "melee_onHit_bash_3"));
            particle.AddFrame(ContentHandler.GetCompiledRectangle(Graphics._effectTextureMapPath, "melee_onHit_bash_4"));
            particle.PlayOnce = true;
            particle.StartAt(hitLocation);
        }
    }
}
