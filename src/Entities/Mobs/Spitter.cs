using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// Keeps its distance and spits corrosive globs at its target; bites what comes close.
    /// </summary>
    class Spitter : RiggedMob
    {
        public Spitter()
            : base("Spitter", 40, 50, 8f)
        {
            _livingEntityType = LivingEntityType.SPITTER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Spitter/spitter_die"));
            StartAnimation("idle");
            PlayPersistentAnimation("idle", _defaultTransitionTime);
            _animationOffsetX += 40 / 2;
            _animationOffsetY += 50;
            _wanderAttackRange = 30f;
            fp = 0.35f;
            HostileToPlayer = true;
            AddBoneCollisionPoint("spitter_head");
        }

        private int _shotCooldownMS;

        /// <summary>Spits at a target within 450 px that it can see.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            _shotCooldownMS -= gameTime.ElapsedGameTime.Milliseconds;
            Vector2 from = GetGlobalBonePosition("spitter_head", Vector2.Zero);
            if (_shotCooldownMS <= 0 && fn >= fm && CanShootAt(Target, from, 450f))
            {
                _shotCooldownMS = 2500;
                PerformAction(Target.CurGlobalCenter.X > CurGlobalCenter.X ? LivingEntityAction.ATTACK_RIGHT : LivingEntityAction.ATTACK_LEFT, 800, 800);
                Vector2 direction = Vector2.Normalize(Target.CurGlobalCenter - from);
                for (int i = 0; i < 3; i++)
                {
                    Vector2 spread = GeomUtils.rotatePoint(direction, Vector2.Zero, (float)(MathUtils.random.NextDouble() - 0.5) * 0.3f);
                    _map.AboveLightingManualParticles.Add(new SpitterSpitParticle(this, from, spread * 9f, 3000));
                }
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.SPITTER_GLAND, 0, 1, 0.5f);
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
