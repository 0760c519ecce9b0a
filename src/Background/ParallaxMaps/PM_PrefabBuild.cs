/*
 * Replaces the parallax backdrop of this map with one fixed colour and draws no sky layers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Background.ParallaxMaps
{
    /// <summary>
    /// Plain backdrop of the prefab building map, a flat colour so structures stand out.
    /// </summary>
    class PM_PrefabBuild : ParallaxMap
    {
        private static readonly Color _backdropColor = new Color(48, 52, 60);

        public PM_PrefabBuild(Map map) : base(map)
        {
        }

        public override Color GetBackgroundColor()
        {
            return _backdropColor;
        }

        /// <summary>
        /// Only binds the caller's render target and clears it to the backdrop colour; the sprite
        /// batch, tint and rotation go unused.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, Color tintColor, float worldRotationDeg, RenderTarget2D curRenderTarget)
        {
            GraphicsDevice graphicsDevice = SpaceGame.GetGraphicsDevice();
            graphicsDevice.SetRenderTarget(curRenderTarget);
            graphicsDevice.Clear(GetBackgroundColor());
        }
    }
}
