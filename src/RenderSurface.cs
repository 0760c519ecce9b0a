/*
 * Holds two render targets of the same size and format for ping-pong passes: one is drawn into
 * while the other is read, and SwapTargets exchanges the references without copying any pixels.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SignsOfLife
{
    public class RenderSurface
    {
        /// <summary>
        /// Ping has a public setter, while Pong changes only through SwapTargets.
        /// </summary>
        public RenderTarget2D Ping { get; set; }
        public RenderTarget2D Pong { get; private set; }

        /// <summary>
        /// components selects the format. With fpTexture, 1 gives Single, 2 gives Vector2, and 3 or
        /// 4 give Vector4, padding three channels to four. Without it, 1 gives Alpha8 and 2 to 4
        /// give Color. Any other count throws. Neither target has mipmaps or a depth buffer.
        /// </summary>
        public RenderSurface(GraphicsDevice gd, int width, int height, int components, bool fpTexture)
        {
            if (fpTexture)
            {
                switch (components)
                {
                    case 1:
                        Ping = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Single, DepthFormat.None);
                        Pong = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Single, DepthFormat.None);
                        break;
                    case 2:
                        Ping = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Vector2, DepthFormat.None);
                        Pong = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Vector2, DepthFormat.None);
                        break;
                    case 3:
                    case 4:
                        Ping = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Vector4, DepthFormat.None);
                        Pong = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Vector4, DepthFormat.None);
                        break;
                    default:
                        throw new System.Exception("Illegal RenderSurface format. Go directly to jail. Do not pass GO.");
                }
            }
            else
            {
                switch (components)
                {
                    case 1:
                        Ping = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Alpha8, DepthFormat.None);
                        Pong = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Alpha8, DepthFormat.None);
                        break;
                    case 2:
                    case 3:
                    case 4:
                        Ping = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Color, DepthFormat.None);
                        Pong = new RenderTarget2D(gd, width, height, false, SurfaceFormat.Color, DepthFormat.None);
                        break;
                    default:
                        throw new System.Exception("Illegal RenderSurface format. Go directly to jail. Do not pass GO.");
                }
            }
        }

        /// <summary>
        /// Swaps only the references, so the target just drawn into is exposed through the other
        /// property for the next pass.
        /// </summary>
        public void SwapTargets()
        {
            RenderTarget2D temp = Ping;
            Ping = Pong;
            Pong = temp;
        }
    }
}
