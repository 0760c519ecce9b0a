/*
 * Holds a world deposit that starts crumbling once any player comes within 400 units of its
 * center, then marks itself dead. Update latches _removing, lowers visiblePercent from 1 to 0 and
 * keeps a particle effect on the falling top edge. DrawInWorld reads visiblePercent to clip the
 * sprite from the top, so only its lower part stays visible.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI.Containers;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials {
    class LivingXenostoneHusk : InventoryItem {

        int _pID = 0;

        public LivingXenostoneHusk() : base(0, 0, ContentHandler.GetItemTextureBounds("living_xenostone_husk")) {

            Category = "Xenostone Husk";
            Name = "A large deposit of some kind of unknown material.";
            NewInventoryItemType = InventoryItemType.LIVING_XENOSTONE_HUSK;

            // Taken once per instance, so every frame's trigger call below refers to the same
            // particle id.
            _pID = ParticleHandler.GetNextParticleID();
        }

        private bool _removing = false;

        private float visiblePercent = 1f;

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);


            if (!_removing) {
                foreach (PlayerEntity p in map.Players) {
                    if (GeomUtils.isWithin(GlobalCenter(), p.CurGlobalCenter, 400)) {
                        _removing = true;
                    }
                }
            }

            if (_removing) {

                // Drops a quarter per second: at 16 ms per frame that is 0.004, so 1 reaches 0
                // after about 4000 ms.
                visiblePercent -= (float)gameTime.ElapsedGameTime.TotalMilliseconds / 1000f / 4f;
                if (visiblePercent <= 0) {
                    visiblePercent = 0;
                    IsDead = true;
                }
                Vector2 pos = new Vector2(
                    X + Width / 2,
                    Y + (Height - visiblePercent * Height) + 10
                );
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/xenoid_death_crumble_mockup", pos, ParticleDepth.OVER_LIGHTING);
                
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            
            var saved = spriteBatch.GraphicsDevice.ScissorRectangle;

            var newRect = new Rectangle((int)X, (int)(Y + Height - Height * visiblePercent), Width, Height);
            
            // Intersecting keeps the clip inside the current scissor; an empty result means
            // nothing is visible, so drawing is skipped.
            var calculatedRect = Rectangle.Intersect(saved, newRect);
            if (calculatedRect.Width > 0 && calculatedRect.Height > 0) {
                spriteBatch.GraphicsDevice.ScissorRectangle = calculatedRect;
                base.DrawInWorld(spriteBatch);
                spriteBatch.GraphicsDevice.ScissorRectangle = saved;
            }
        }

    }
}
