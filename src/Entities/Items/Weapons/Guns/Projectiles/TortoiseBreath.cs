/*
 * Spawns an invisible gas puff that drifts in a straight line with no gravity and hits each nearby
 * mob and player at most once. Players it touches also get DUGLETTE_POISON. The puff dies once its
 * accumulated time passes LIFETIME milliseconds, and its draw method is empty.
 */
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class TortoiseBreath : Projectile
    {
        static string _textureName = "gas_yellow";
        static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        Microsoft.Xna.Framework.Graphics.Texture2D _itemTexture;

        static int LIFETIME = 4000; //4 seconds
        static string _name = "Tortoise Breath";

        int _curTime;
        double _turnAmountPerSecondRad;
        double _halfTurnAmountPerSecondRad;

        /// <summary>
        /// Holds every entity hit so far, so one puff never hits the same mob or player twice.
        /// </summary>
        List<LivingEntity> _hitLivingEntities = new List<LivingEntity>();

        public TortoiseBreath(float x, float y, Microsoft.Xna.Framework.Vector2 velocity, LivingEntity owner) : 
            base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            _itemTexture = ContentHandler.GetTexture(_texturePath);
            // Random starting rotation between 0 and 2π.
            _rotation = (float)((MathUtils.random.NextDouble() * (Math.PI * 2.0f)));
            NoticesGravity = false;
            _halfTurnAmountPerSecondRad = _turnAmountPerSecondRad / 2.0f;
            DamageType = DamageType.POISON_GAS;

            MinDamage = 0.0f;
            MaxDamage = 0.0f;
            ArmorPiercingFlat = 2.0f;
            ArmorPiercingPercent = 0.0f;
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            // Adds the millisecond part of each frame's elapsed time. At 16 ms a frame, the total
            // first exceeds 4000 on frame 251 (4016).
            _curTime += gameTime.ElapsedGameTime.Milliseconds;

            Chunk newChunk = _map.GetChunkAtPoint(CurGlobalCenter);
            CurChunk = newChunk;
            // Moves by the full velocity each frame; the step is not scaled by elapsed time.
            _pos += _vel;
            if(CurChunk != null)
            {
                // Mobs are found only through the chunk at the current center, so a null chunk
                // means no mob checks this frame.
                foreach (LivingEntity lE in CurChunk.NearbyMobs)
                {
                    // Duglette-type mobs are skipped, while the players below are not filtered by
                    // type.
                    if(lE.DynamicEntityType != DynamicEntityType.Duglette && 
                        lE.LivingEntityType != LivingEntityType.DUGLETTE_TORTOISE &&
                        !_hitLivingEntities.Contains(lE) && lE.IsAtPointSemiOptimized(Pos))
                    {
                        _hitLivingEntities.Add(lE);
                        lE.DamagedByProjectile(Owner, this, Pos, DamageType);
                    }
                }
            }
            foreach (var player in map.Players)
            {
                if (!_hitLivingEntities.Contains(player) && player.IsAtPointSemiOptimized(Pos))
                {
                    _hitLivingEntities.Add(player);
                    player.DamagedByProjectile(Owner, this, Pos, DamageType);
                    player.AddStatusEffect(SignsOfLife.Entities.StatusEffects.StatusEffect.GetStatusEffectByType(SignsOfLife.Entities.StatusEffects.StatusEffectType.DUGLETTE_POISON,
                        player, 10000, 1.5f, false, false));
                }
            }
            // IsDead is set only after this frame's hits have been applied.
            if (_curTime > LIFETIME)
            {
                IsDead = true;
            }
        }

        public override void DrawInWorld(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch)
        {
        }
    }
}
