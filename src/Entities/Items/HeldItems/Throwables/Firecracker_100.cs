/*
 * Firecracker pack whose explosions circle a slowly turning angle. Each FirecrackerExplode call
 * advances _curExplodeAngle and picks a point near the pack, or near the holder's front hand when
 * it is not in the world. It then fires a small explosion, light, particles and sound at that
 * point.
 */
using System;

using Microsoft.Xna.Framework;

using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Throwables
{
    class Firecracker_100 : Firecracker
    {
        private static string _itemSpriteName = "firework_fireCracker100";

        /// <summary>
        /// Starts at 3π/4 radians and grows by elapsed seconds, which is one radian per second of
        /// game time.
        /// </summary>
        private float _curExplodeAngle = (float)Math.PI / 4f * 3f;

        public Firecracker_100()
            : base(_itemSpriteName, 100)
        {
            Name = "Pack of 100 Firecrackers";
            NewInventoryItemType = InventoryItemType.FIRECRACKER_100;

            _fuseOffset = new Vector2(25, 13);
            _heldFuseOffset = new Vector2(-10, 10);
        }

        protected override void FirecrackerExplode(GameTime gameTime)
        {
            _curExplodeAngle += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
            Vector2 directionVector = GeomUtils.angleRadToVector(_curExplodeAngle) * 5.0f;

            // Next(15) - 7 gives -7 to 7 on each axis, which can outweigh the 5-pixel step along
            // the angle.
            Vector2 randomOffset = new Vector2(MathUtils.random.Next(15) - 7, MathUtils.random.Next(15) - 7);
            directionVector += randomOffset;

            if (IsInWorld)
            {
                _map.BetterExplosion(CurGlobalCenter + directionVector, 1.0f, 2, true, false, _curPlayerEntity);
                _map.LightRadiusSimple(CurGlobalCenter + directionVector, 4.0f);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_fireCracker", CurGlobalCenter + directionVector, ParticleDepth.OVER_LIGHTING);
                AudioHandler.PlayPositionalSoundFX("firecracker", CurGlobalCenter);
            }
            else
            {
                // Still held: marks _exploded and centers the effects on the front-hand bone
                // instead of the pack's center.
                _exploded = true;
                Vector2 handGlobalPos = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", Vector2.Zero);

                _curPlayerEntity.Map.BetterExplosion(handGlobalPos + directionVector, 1.0f, 2, true, false, _curPlayerEntity);
                _curPlayerEntity.Map.LightRadiusSimple(handGlobalPos + directionVector, 4.0f);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_fireCracker", handGlobalPos + directionVector, ParticleDepth.OVER_LIGHTING);
                AudioHandler.PlayPositionalSoundFX("firecracker", handGlobalPos + directionVector);
            }
        }
    }
}
