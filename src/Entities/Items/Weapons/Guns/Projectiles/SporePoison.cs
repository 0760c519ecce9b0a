/*
 * A drifting gas puff that ignores gravity and poisons the living things it passes through. Each
 * Update moves it by its velocity and tests its chunk's nearby mobs and every player against its
 * position. Each newly touched entity gets a DUGLETTE_POISON status and is recorded, so the same
 * puff never poisons it twice. The puff dies once its age passes LIFETIME, and DrawInWorld grows
 * and fades a purple sprite over that span.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using Demina;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class SporePoison : Projectile
    {
        private static string _textureName = "gas_greyscale";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _itemTexture;
        private int _curTime = 0;
        private static int LIFETIME = 4000;
        private List<LivingEntity> _hitLivingEntities = new List<LivingEntity>();
        private double _turnAmountPerSecondRad;
        private double _halfTurnAmountPerSecondRad;
        private static string _name = "Spore Poison";

        public SporePoison(float x, float y, Vector2 velocity, LivingEntity owner) : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            _itemTexture = ContentHandler.GetTexture(_texturePath);
            // The puff gets a random angle in [0, 2pi) so overlapping puffs look different; Update
            // here never changes it.
            _rotation = (float)(MathUtils.random.NextDouble() * Math.PI * 2.0);
            NoticesGravity = false;
            _halfTurnAmountPerSecondRad = _turnAmountPerSecondRad / 2.0;
            this.DamageType = DamageType.POISON_GAS;
            // With both damage bounds at zero, a hit has its effect through the status effect
            // added in ApplyEffects and Update.
            this.MinDamage = 0f;
            this.MaxDamage = 0f;
            this.ArmorPiercingFlat = 2f;
            this.ArmorPiercingPercent = 0f;
            this.ProjectileType = ProjectileType.SPORE_POISON;
            
        }

        public override void ApplyEffects(LivingEntity lE, Vector2 collisionPoint, Bone bone)
        {
            base.ApplyEffects(lE, collisionPoint, bone);
            lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.DUGLETTE_POISON, lE, 10000, 1.5f));
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Update does not call base.Update, so movement, age and hits are all handled here.
            // _curTime is the age in milliseconds.
            _curTime += gameTime.ElapsedGameTime.Milliseconds;

            Chunk chunk = _map.GetChunkAtPoint(CurGlobalCenter);
            this.CurChunk = chunk;

            _pos += _vel;

            if (this.CurChunk != null)
            {
                foreach (LivingEntity lE in this.CurChunk.NearbyMobs)
                {
                    // Duglettes, duglette tortoises and anything already in _hitLivingEntities are
                    // skipped.
                    if (lE.DynamicEntityType == DynamicEntityType.Duglette || lE.LivingEntityType == LivingEntityType.DUGLETTE_TORTOISE || _hitLivingEntities.Contains(lE))
                    {
                        continue;
                    }
                    if (lE.IsAtPointSemiOptimized(this.Pos))
                    {
                        _hitLivingEntities.Add(lE);
                        lE.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.DUGLETTE_POISON, lE, 10000, 1.5f));
                    }
                }
            }

            // Players come from map.Players rather than the chunk, so they are checked even when
            // CurChunk is null.
            foreach (PlayerEntity player in map.Players)
            {
                if (_hitLivingEntities.Contains(player) || !player.IsAtPointSemiOptimized(this.Pos))
                    continue;

                _hitLivingEntities.Add(player);
                player.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.DUGLETTE_POISON, player, 10000, 1.5f));
            }

            if (_curTime > LIFETIME)
            {
                this.IsDead = true;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // At 2000 of 4000 ms, alpha is 0.5, so the tint is 0.5 purple and the scale is (0.5 +
            // 0.35) * 0.4 = 0.34. The puff starts at full tint and a scale of 0.14.
            float alpha = ((float)_curTime) / ((float)LIFETIME);
            float beta = 1f - alpha;
            alpha = alpha + 0.35f;
            spriteBatch.Draw(_itemTexture, this.Pos, _spriteBounds, Microsoft.Xna.Framework.Color.Purple * beta, this._rotation, new Microsoft.Xna.Framework.Vector2(_spriteBounds.Width * 0.5f, _spriteBounds.Height * 0.5f), alpha * 0.4f, SpriteEffects.None, 0);
        }
    }
}
