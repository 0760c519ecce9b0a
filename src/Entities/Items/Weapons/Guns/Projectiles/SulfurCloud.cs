/*
 * A short-lived yellow gas cloud that ignores gravity, rises slowly while following its velocity,
 * and damages each living thing it touches once with POISON_GAS. Update ages the cloud in
 * milliseconds and kills it when it meets a solid tile or outlives LIFETIME. It also checks the
 * chunk's mobs and all players against the cloud's position. DrawInWorld fades the cloud out and
 * grows it over its life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using System;
using System.Collections.Generic;
using Demina;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class SulfurCloud : Projectile
    {
        private static string _textureName = "gas_yellow";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";
        private Texture2D _itemTexture;
        private int _curTime = 0;
        private static int LIFETIME = 1000;
        private List<LivingEntity> _hitLivingEntities = new List<LivingEntity>();
        private double _turnAmountPerSecondRad;
        private double _halfTurnAmountPerSecondRad;
        private static string _name = "Sulfur Cloud";

        public SulfurCloud(float x, float y, Vector2 velocity, LivingEntity owner) : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            _itemTexture = ContentHandler.GetTexture(_texturePath);
            _rotation = (float)(MathUtils.random.NextDouble() * Math.PI * 2.0);
            NoticesGravity = false;
            _halfTurnAmountPerSecondRad = _turnAmountPerSecondRad / 2.0;
            this.DamageType = DamageType.POISON_GAS;
        }

        public override void Update(Map map, Microsoft.Xna.Framework.GameTime gameTime)
        {
            _curTime += gameTime.ElapsedGameTime.Milliseconds;

            Chunk chunk = _map.GetChunkAtPoint(CurGlobalCenter);
            this.CurChunk = chunk;

            // Base Update is not called, so this is the only movement: velocity plus a fixed 0.3
            // upward step per update. For example, a velocity of (2, 0) moves the cloud by (2,
            // -0.3).
            _pos += _vel;

            _pos = _pos + new Microsoft.Xna.Framework.Vector2(0, -.3f);

            if (this.CurChunk != null)
            {
                // Search for a tile collision
                Tile tileToCheck = map.GetTileAtPoint(_pos);
                // Any tile that is neither air nor UpThrough kills the cloud, but the hit checks
                // below still run in this same update.
                if (!tileToCheck.IsAir() && !tileToCheck.UpThrough)
                {
                    this.IsDead = true;
                }
                foreach (LivingEntity lE in this.CurChunk.NearbyMobs)
                {
                    // SulfurPolyp mobs are immune, and _hitLivingEntities limits each entity to
                    // one hit per cloud.
                    if (lE is SulfurPolyp || _hitLivingEntities.Contains(lE))
                        continue;
                    // Bee swarms are tested by distance instead of the point test: a swarm is hit
                    // when its centre is within 64 units of the cloud.
                    if (lE.LivingEntityType == LivingEntityType.BEE_SWARM)
                    {
                        if (GeomUtils.isWithin(lE.CurGlobalCenter, this.Pos, 64f))
                        {
                            _hitLivingEntities.Add(lE);
                            lE.DamagedByProjectile(this.Owner, this, this.Pos, this.DamageType);
                        }
                    }
                    else
                    {
                        if (lE.IsAtPointSemiOptimized(this.Pos))
                        {
                            _hitLivingEntities.Add(lE);
                            lE.DamagedByProjectile(this.Owner, this, this.Pos, this.DamageType);
                        }
                    }
                }
            }

            foreach (PlayerEntity player in map.Players)
            {
                if (_hitLivingEntities.Contains(player) || !player.IsAtPointSemiOptimized(this.Pos))
                    continue;

                _hitLivingEntities.Add(player);
                player.DamagedByProjectile(this.Owner, this, this.Pos, this.DamageType);
            }

            if (_curTime > LIFETIME)
            {
                this.IsDead = true;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (!this.IsDead)
            {
                // With LIFETIME at 1000, the cloud at 500 ms has a tint of 0.5 white and a scale
                // of (0.5 + 0.35) * 0.4 = 0.34.
                float alpha = ((float)_curTime) / ((float)LIFETIME);
                float beta = 1 - alpha;
                alpha = alpha + 0.35f;
                spriteBatch.Draw(_itemTexture, this.Pos, _spriteBounds, Microsoft.Xna.Framework.Color.White * beta, this._rotation, new Microsoft.Xna.Framework.Vector2(_spriteBounds.Width * 0.5f, _spriteBounds.Height * 0.5f), alpha * 0.4f, SpriteEffects.None, 0);
            }
        }
    }
}
