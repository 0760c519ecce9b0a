// Replaces the Mercury Particle Engine (ProjectMercury.Renderers): the base of the renderers that
// draw an emitter's live particles, and the blend modes emitters ask for.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ProjectMercury.Emitters;

namespace ProjectMercury.Renderers
{
    public enum EmitterBlendMode
    {
        None,
        Alpha,
        Add,
        Subtract,
    }

    public abstract class Renderer
    {
        public abstract void LoadContent(ContentManager content);

        public abstract void RenderEmitter(Emitter emitter, ref Matrix transform);
    }
}
