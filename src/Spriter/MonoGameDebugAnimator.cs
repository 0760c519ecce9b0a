using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriterDotNet;
using SpriterDotNet.MonoGame;

namespace SignsOfLife.Spriter
{
    /// <summary>
    /// The game's Spriter animator: it can leave out the sprites of hidden bones (a sprite is
    /// hidden when its own name or the name of any bone above it is hidden) and fade one draw.
    /// </summary>
    public class MonoGameDebugAnimator : MonoGameAnimator
    {
        private readonly HashSet<string> _hiddenBones = new HashSet<string>();
        private float _alphaOverride = 1f;

        public MonoGameDebugAnimator(SpriterEntity entity, IAssetProvider<ISprite> spriteProvider = null, IFrameDataProvider dataProvider = null)
            : base(entity, spriteProvider, dataProvider)
        {
        }

        public void HideBone(string boneName)
        {
            _hiddenBones.Add(boneName);
        }

        public void UnHideBone(string boneName)
        {
            _hiddenBones.Remove(boneName);
        }

        public bool IsHidden(SpriterObject info)
        {
            for (SpriterObject cur = info; cur != null; cur = cur.Parent)
            {
                if (cur.BoneName != null && _hiddenBones.Contains(cur.BoneName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Multiplies the alpha of the next Draw only.
        /// </summary>
        public void OverrideAlphaThisFrame(float alpha)
        {
            _alphaOverride = MathHelper.Clamp(alpha, 0f, 1f);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            _alphaOverride = 1f;
        }

        protected override SpriteDrawInfo GetDrawInfo(SpriterObject info, ISprite sprite)
        {
            if (_hiddenBones.Count > 0 && IsHidden(info))
            {
                return null;
            }

            SpriteDrawInfo drawInfo = base.GetDrawInfo(info, sprite);
            drawInfo.Color *= _alphaOverride;
            return drawInfo;
        }
    }
}
