/*
 * Heals mobs and players near a point a little on each frame. MS_MendArea's Update runs the base
 * lifetime countdown and then calls the static HealArea with its particle ID and a range of 256,
 * and other code can call HealArea with its own map, ID, center and range. HealArea refreshes the
 * particle effect and gathers valid mobs from the chunk under the center whose rectangles overlap
 * a square of side 2 × range. It also adds players passing a 128 isWithin test, then raises each
 * target's health.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using System.Collections.Generic;

namespace SignsOfLife.Entities.MagicStructures
{
    class MS_MendArea : MagicStructure
    {
        private int _pIDPortal;

        public MS_MendArea(Map map, Vector2 positionCenter, int lifetimeMS)
            : base(map, positionCenter, lifetimeMS, MagicStructureType.MEND_AREA)
        {
            _pIDPortal = ParticleHandler.GetNextParticleID();

        }
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            HealArea(_map, gameTime, _pIDPortal, this.PositionCenter, 256);
        }
        public static void HealArea(Map map, GameTime gameTime, int particleID, Vector2 positionCenter, int range)
        {
            ParticleHandler.TriggerManagedPersistent(particleID, "ParticleEffects/spell_mendArea_impact", positionCenter, ParticleDepth.OVER_LIGHTING);

            List<LivingEntity> hitTargets = new List<LivingEntity>();

            Chunk someChunk = map.GetChunkAtPoint(positionCenter);
            if (someChunk != null)
            {
                // The square reaches range on each side: a range of 256 at (1000, 500) gives (744,
                // 244), 512 by 512.
                Rectangle hitbox = new Rectangle((int)positionCenter.X - range, (int)positionCenter.Y - range, range * 2, range * 2);

                int nearbyMobsCount = someChunk.NearbyMobs.Count;
                for (int i = 0; i < nearbyMobsCount; i++)
                {
                    LivingEntity nextMobEntity = someChunk.NearbyMobs[i];

                    if (nextMobEntity.IsValidTarget())
                    {
                        Rectangle mobHitbox = new Rectangle((int)nextMobEntity.X, (int)nextMobEntity.Y, nextMobEntity.Width, nextMobEntity.Height);
                        Rectangle intersectRec = Rectangle.Intersect(hitbox, mobHitbox);
                        if (intersectRec.Width > 0 || intersectRec.Height > 0)
                        {
                            hitTargets.Add(nextMobEntity);
                        }
                    }
                }
            }

            //players too..
            foreach (PlayerEntity player in map.Players)
            {
                // Players use a fixed 128, whatever range was passed.
                if (Utils.GeomUtils.isWithin(player.CurGlobalCenter, positionCenter, 128))
                {
                    hitTargets.Add(player);
                }
            }

            foreach (LivingEntity target in hitTargets)
            {
                // Adds 3 health per second of game time, scaled by the frame length: a 16.67 ms
                // frame adds about 0.05.
                target.Health += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 3;
                // Clamps so healing never pushes health past MaxHealth.
                if (target.Health > target.MaxHealth)
                {
                    target.Health = target.MaxHealth;
                }
            }
        }
    }
}
