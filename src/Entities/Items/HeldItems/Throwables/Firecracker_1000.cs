/*
 * Larger firecracker pack that spreads its explosions around a turning angle. Each
 * FirecrackerExplode call adds elapsed seconds to _curExplodeAngle, places a point 18 pixels out
 * along it plus jitter, and triggers explosion, light, particles and sound there. The point is
 * taken around the pack's center in the world, or around the holder's front hand while held.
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
    class Firecracker_1000 : Firecracker
    {
        private static string _itemSpriteName = "firework_fireCracker1000";

        private float _curExplodeAngle = (float)Math.PI / 4f * 3f;

        public Firecracker_1000()
            : base(_itemSpriteName, 1000)
        {
            Name = "Pack of 1000 Firecrackers";
            NewInventoryItemType = InventoryItemType.FIRECRACKER_1000;

            _fuseOffset = new Vector2(52, 33);
            _heldFuseOffset = new Vector2(-20, 20);
        }

        protected override void FirecrackerExplode(GameTime gameTime)
        {
            _curExplodeAngle += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000);
            // The 18-pixel radius gives a wider ring than the smaller packs, for example about
            // (-12.7, 12.7) at the starting angle of 3π/4.
            Vector2 directionVector = GeomUtils.angleRadToVector(_curExplodeAngle) * 18.0f;

            // Next(20) - 10 yields -10 to 9, so the jitter leans very slightly toward negative
            // offsets.
            Vector2 randomOffset = new Vector2(MathUtils.random.Next(20) - 10, MathUtils.random.Next(20) - 10);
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
                // Held: marks _exploded and anchors the effects to the front-hand bone position.
                _exploded = true;
                Vector2 handGlobalPos = GetGlobalBonePosition(_curPlayerEntity, "man_hand_front", Vector2.Zero);

                _curPlayerEntity.Map.LightRadiusSimple(handGlobalPos + directionVector, 4.0f);
                _curPlayerEntity.Map.BetterExplosion(handGlobalPos + directionVector, 1.0f, 2, true, false, _curPlayerEntity);

                ParticleHandler.TriggerManagedOnce("ParticleEffects/firework_fireCracker", handGlobalPos + directionVector, ParticleDepth.OVER_LIGHTING);
                AudioHandler.PlayPositionalSoundFX("firecracker", handGlobalPos + directionVector);
            }
        }
    }
}
