/*
 * Freezes every mob and player near a fixed point on each frame for as long as the structure
 * lives. Update first runs the base lifetime countdown and refreshes the persistent particle
 * effect. It then builds one target list from mobs of the chunk under the center and from players
 * passing a 128 isWithin test, and gives each target a FREEZE status effect. Nothing is kept
 * between frames, so a target that stays in range gets the effect again on every Update.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.MagicStructures;
using SignsOfLife.Entities.Mobs.Actions;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Types;
using System.Collections.Generic;

namespace SignsOfLife.Entities.MagicStructures
{
    class MS_FlashFreeze : MagicStructure
    {
        private int _pIDPortal;

        /// <summary>
        /// Side of the square mob hitbox, which spans half this width on each side of the center.
        /// </summary>
        private int _boundsWidth = 256;

        public MS_FlashFreeze(Map map, Vector2 positionCenter, int lifetimeMS)
            : base(map, positionCenter, lifetimeMS, MagicStructureType.FLASH_FREEZE)
        {
            // Fetched once, so every Update passes the same ID to TriggerManagedPersistent.
            _pIDPortal = ParticleHandler.GetNextParticleID();

        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            ParticleHandler.TriggerManagedPersistent(_pIDPortal, "ParticleEffects/spell_flashFreezeWIP", this.PositionCenter, ParticleDepth.OVER_LIGHTING);
            
            List<LivingEntity> hitTargets = new List<LivingEntity>();

            // Only mobs listed by the single chunk under the center are tested; if no chunk is
            // found there, only players can be hit.
            Chunk someChunk = _map.GetChunkAtPoint(this.PositionCenter);
            if (someChunk != null)
            {
                // Example: a center of (1000, 500) gives a rectangle at X 872, Y 372, 256 by 256,
                // reaching to 1128 and 628.
                Rectangle hitbox = new Rectangle((int)this.PositionCenter.X - _boundsWidth / 2, (int)this.PositionCenter.Y - _boundsWidth / 2, _boundsWidth, _boundsWidth);

                int nearbyMobsCount = someChunk.NearbyMobs.Count;
                for (int i = 0; i < nearbyMobsCount; i++)
                {
                    LivingEntity nextMobEntity = someChunk.NearbyMobs[i];

                    Rectangle mobHitbox = new Rectangle((int)nextMobEntity.X, (int)nextMobEntity.Y, nextMobEntity.Width, nextMobEntity.Height);
                    Rectangle intersectRec = Rectangle.Intersect(hitbox, mobHitbox);
                    // Intersect yields an empty rectangle when the two don't overlap, so any
                    // positive side means overlap.
                    if (intersectRec.Width > 0 || intersectRec.Height > 0)
                    {
                        hitTargets.Add(nextMobEntity);
                    }
                }
            }

            //players too..
            foreach (PlayerEntity player in _map.Players)
            {
                if (Utils.GeomUtils.isWithin(player.CurGlobalCenter, this.PositionCenter, 128))
                {
                    hitTargets.Add(player);
                }
            }

            //status effection
            foreach (LivingEntity target in hitTargets)
            {
                target.AddStatusEffect(StatusEffects.StatusEffect.GetStatusEffectByType(StatusEffects.StatusEffectType.FREEZE, target, 1000, 0, false, false));
            }

        }


    }
}
