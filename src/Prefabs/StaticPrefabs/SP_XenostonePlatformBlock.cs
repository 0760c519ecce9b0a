/*
 * A rigged 2×2 block that lights its surroundings while intact and breaks after three hits. The
 * shared health counter picks the damage stage, and the State string drives which animation plays
 * and whether the light is emitted. At two and one hit left, a bone texture override shows the
 * damage. At zero, SetState("broken") switches the animation and tile data, then destroy particles
 * and six bouncing gibs are emitted at the same point. IronbackShake only plays a shake while the
 * block is still intact.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Particles;
using SignsOfLife.Particles.Gibs;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    class SP_XenostonePlatformBlock : RiggedStaticPrefab
    {
        /// <summary>
        /// Hits left. A fresh block goes 3→2 (first damage texture), 2→1 (second damage texture),
        /// then 1→0 (break). Further hits take it below zero, where no switch case matches and
        /// nothing happens.
        /// </summary>
        private int health = 3;

        /// <summary>
        /// Gib speeds are drawn uniformly between this minimum and _maxGibVelocity.
        /// </summary>
        private float _minGibVelocity = 4.0f;
        private float _maxGibVelocity = 8.0f;
        /// <summary>
        /// EmitGibs spawns exactly one gib per name, so this list yields six gibs.
        /// </summary>
        private List<string> _gibNames = new List<string>()
        {
            "xenostone_block_gib_5",
            "xenostone_block_gib_4",
            "xenostone_block_gib_3",
            "xenostone_block_gib_2",
            "xenostone_block_gib_1",
            "xenostone_block_gib_0"
        };

        public SP_XenostonePlatformBlock() : base("Xenostone Platform Block", _intactTileData, StaticPrefabType.XENOSTONE_PLATFORM_BLOCK)
        {
            AnimationPlayer.AddAnimation("intact", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenostonePlatformBlock/xenostone_platform_block_default"));
            AnimationPlayer.AddAnimation("shake", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenostonePlatformBlock/xenostone_platform_block_shake"));
            AnimationPlayer.AddAnimation("broken", ContentHandler.GetAnimation("Animations/Prefabs/StaticPrefabs/XenostonePlatformBlock/xenostone_platform_block_platform_test"));
            // State is assigned directly here rather than through SetState, so base.SetState is
            // not called and the intact tile data stays in place.
            AnimationPlayer.StartAnimation("intact", false);
            State = "intact";

            _animationOffset.X = 32;
            _animationOffset.Y = 7;

            _cutOutBounds = false;
            _requiresFloor = false;
			_density = 64;
            CodexCategory = "Alien Architecture";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // The light is reapplied on every update, but only while the block is intact, so it
            // goes out once the block breaks.
            if (State == "intact")
                Map.LightRadiusSimple(GlobalCenter, 4);
        }

        public override void SetState(string state, bool networkUpdate, int alternateID = 0)
        {
            State = state;
            // Any other state string only updates State and reaches base.SetState. Breaking swaps
            // in _brokenTileData only when Map is set; otherwise the intact grid remains.
            switch (state)
            {
                case "intact":
                    AnimationPlayer.StartAnimation("intact", false);
                    break;
                case "broken":
                    AnimationPlayer.StartAnimation("broken", false);
                    if(Map != null)
                        SetTileData(_brokenTileData);
                    break;
            }
            base.SetState(state, networkUpdate, alternateID);
        }
        /// <summary>
        /// Keyframe triggers from the block's animations are ignored.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, Demina.KeyframeTriggerEventArgs e)
        {
        }

        public void IronbackHit()
        {
            health--;
            // This one point is shared by the damage particles, the destroy particles and the
            // gibs.
            Vector2 particlePos = new Vector2(X + 32, Y + 32);
            switch(health)
            {
                case 2:
                    _animationPlayer.AddBoneTextureOverride("xenostone_platform_block0", "xenostone_platform_block1");
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_platform_block_damage", particlePos, ParticleDepth.UNDER_LIGHTING);
                    break;
                case 1:
                    _animationPlayer.AddBoneTextureOverride("xenostone_platform_block0", "xenostone_platform_block2");
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_platform_block_damage", particlePos, ParticleDepth.UNDER_LIGHTING);
                    break;
                case 0:
                    // The break goes through SetState with networkUpdate true, before the destroy
                    // effects are emitted.
                    SetState("broken", true);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_platform_block_destroy", particlePos, ParticleDepth.UNDER_LIGHTING);
                    EmitGibs(particlePos);
                    break;
            }
        }

        public void DirectlyBreak()
        {
            // Forcing health to 0 sends the switch straight to the breaking branch whatever hits
            // remain. Any IronbackHit calls after that push health below zero and do nothing.
            health = 0;
            Vector2 particlePos = new Vector2(X + 32, Y + 32);
            switch (health)
            {
                case 2:
                    _animationPlayer.AddBoneTextureOverride("xenostone_platform_block0", "xenostone_platform_block1");
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_platform_block_damage", particlePos, ParticleDepth.UNDER_LIGHTING);
                    break;
                case 1:
                    _animationPlayer.AddBoneTextureOverride("xenostone_platform_block0", "xenostone_platform_block2");
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_platform_block_damage", particlePos, ParticleDepth.UNDER_LIGHTING);
                    break;
                case 0:
                    SetState("broken", true);
                    ParticleHandler.TriggerManagedOnce("ParticleEffects/xenostone_platform_block_destroy", particlePos, ParticleDepth.UNDER_LIGHTING);
                    EmitGibs(particlePos);
                    break;
            }
        }

        private void EmitGibs(Vector2 emitPos)
        {
            foreach(string gibName in _gibNames)
            {
                // The direction comes from a random angle in [0, 2π), and the speed is min +
                // r·(max − min). For example, r = 0.5 gives 4 + 0.5·4 = 6.
                Vector2 gibVel = GeomUtils.angleRadToVector(MathUtils.random.NextDouble() * 2 * Math.PI) * (((float)MathUtils.random.NextDouble() * (_maxGibVelocity - _minGibVelocity)) + _minGibVelocity);
                Gib newGib = new Gib(null, emitPos, gibVel, gibName, 5000);
                newGib._bounces = true;
                // Gibs go into the Map's below-lighting particle list, so Map must be set when the
                // block breaks.
                Map.BelowLightingManualParticles.Add(newGib);
            }
        }

        public void IronbackShake()
        {
            // Shakes are ignored once the block is broken.
            if(State == "intact")
            {
                AnimationPlayer.StartAnimation("shake", true);
            }
        }

        /// <summary>
        /// Intact, the block covers a full 2×2 tile grid.
        /// </summary>
        private static int[,] _intactTileData = new int[,] {
                {999, 999},
                {999, 999}
            };
            /// <summary>
            /// Broken, the block changes the top row's codes and clears the bottom row.
            /// </summary>
            private static int[,] _brokenTileData = new int[,] {
                {998, 998},
                {0, 0}
            };
    }
}
