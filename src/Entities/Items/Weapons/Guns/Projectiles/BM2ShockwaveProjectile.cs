/*
 * A gravity-free shockwave that slides along its velocity, stuns players it touches and fades out
 * over a fixed lifetime. `Update` advances its own clock, emits a persistent particle effect ahead
 * of the wave and moves it. While it is bright enough and undisrupted, it samples four points on
 * the sprite against players and tiles. Touching a player stuns that player once, with a strength
 * set by the current alpha. Touching a solid tile disrupts the wave: its clock jumps to half-life
 * and then runs six times faster. Alpha falls linearly over the second half of the lifetime, and
 * `DrawInWorld` shrinks and fades the sprite by that same alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Weapons.Guns.Projectiles
{
    class BM2ShockwaveProjectile : Projectile
    {
        private static string _name = "BM2ShockwaveProjectile";
        private static string _textureName = "bm_shockwave";
        private static string _texturePath = "SpriteSheets/InventorySpriteSheet";
        private static string _textureMapPath = "SpriteSheets/InventorySpriteSheetMap";

        private Texture2D _itemTexture;

        /// <summary>
        /// Milliseconds this wave has lived. It drives the fade and death checks in `Update`
        /// independently of the base `LifeTime`.
        /// </summary>
        private double _curTime;

        private static int LIFETIME = 3000; //in ms

        /// <summary>
        /// Both the draw scale and opacity come from this value, and so do the collision point
        /// scaling and the stun duration.
        /// </summary>
        private float _alpha = 1.0f;
        /// <summary>
        /// Draw origin at the sprite's left edge, 9 pixels above its bottom. When moving right,
        /// `Update` and `DrawInWorld` swap it for the right edge so the flipped sprite stays
        /// anchored.
        /// </summary>
        private Vector2 _displayOrigin;

        /// <summary>
        /// Sample points in unscaled sprite pixels, measured with the sprite facing left. `Update`
        /// scales and mirrors them to follow the shrinking, flipped sprite.
        /// </summary>
        List<Vector2> _collisionPointOffsets = new List<Vector2>()
        {
            new Vector2(24,5),
            new Vector2(20,15),
            new Vector2(16,26),
            new Vector2(17,37),
        };

        /// <summary>
        /// Players already stunned by this wave. Checking this list stops a player from being
        /// stunned again on later frames while still overlapping.
        /// </summary>
        List<LivingEntity> _hitLivingEntities = new List<LivingEntity>();

        private bool _disrupted;
        /// <summary>
        /// One persistent particle ID per wave, so repeated triggers each frame update a single
        /// managed effect instead of spawning new ones.
        /// </summary>
        private int _pID;

        public BM2ShockwaveProjectile(float x, float y, Vector2 velocity, LivingEntity owner)
            : base(_name, x, y, velocity, ContentHandler.GetCompiledRectangle(_textureMapPath, _textureName), owner)
        {
            _itemTexture = ContentHandler.GetTexture(_texturePath);
            _rotation = 0;

            _displayOrigin = new Vector2(
                0,
                _spriteBounds.Height - 9
            );

            NoticesGravity = false;

            DamageType = DamageType.ENERGY;

            LifeTime = MaxLifeTime = LIFETIME;
            // Damage is zero, so this wave's only effect on players is the stun applied in
            // `Update`.
            MinDamage = 0;
            MaxDamage = 0;
            ArmorPiercingFlat = 2f;
            ArmorPiercingPercent = 0;

            _pID = ParticleHandler.GetNextParticleID();
        }

        public override void Update(Map map, GameTime gameTime)
        {
            // After disruption the clock runs at six times speed. The remaining 1500 ms from
            // half-life to the 3000 ms end then pass in about 250 ms of game time.
            if (_disrupted)
            {
                _curTime += gameTime.ElapsedGameTime.TotalMilliseconds * 6;
            }
            else
            {
                _curTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            // The particle effect is placed 64 pixels out on the side the wave is travelling
            // toward, using the left or right variant to match.
            if (_vel.X < 0)
            {
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/bm_mk2_shockwave_leftSide", Pos + new Vector2(-64,5));
            }
            else
            {
                ParticleHandler.TriggerManagedPersistent(_pID,"ParticleEffects/bm_mk2_shockwave_rightSide", Pos + new Vector2(64,5));
            }

            Chunk newChunk = _map.GetChunkAtPoint(CurGlobalCenter);

            CurChunk = newChunk;
            // Movement is a fixed step per update rather than scaled by elapsed time. The base
            // `Update` is not called, so this is the only position change.
            _pos += _vel;

            // Once alpha drops to 0.2 or below, the wave no longer stuns or checks tiles and only
            // finishes fading.
            if (_alpha > 0.2f)
            {
                //Global pos - before we move to local, we want to offset for texture placement
                Vector2 offset = _displayOrigin;
                bool mirrored = false;

                //Facing right
                if (_vel.X > 0)
                {
                    offset = new Vector2(_spriteBounds.Width, _displayOrigin.Y);
                    mirrored = true;
                }

                // With a threshold of 1, the first sample point landing in a non-walkable tile
                // disrupts the wave.
                int numHitThreshold = 1;

                int numHit = 0;

                if (!_disrupted)
                {
                    foreach (Vector2 collisionPoint in _collisionPointOffsets)
                    {
                        Vector2 localPoint = Pos - offset;
                        if (!mirrored)
                        {
                            // X offsets scale toward the left edge, and Y offsets scale toward the
                            // bottom edge, so the points follow the shrinking sprite. For example,
                            // at alpha 0.5, point (24,5) on a sprite of height H becomes (12, H -
                            // (H-5)*0.5).
                            localPoint += new Vector2(collisionPoint.X * _alpha, _spriteBounds.Height - (_spriteBounds.Height - collisionPoint.Y) * _alpha);
                        }
                        else
                        {
                            localPoint += new Vector2(_spriteBounds.Width - collisionPoint.X * _alpha, _spriteBounds.Height - (_spriteBounds.Height - collisionPoint.Y) * _alpha);
                        }

                        foreach (PlayerEntity p in map.Players)
                        {
                            if (!_hitLivingEntities.Contains(p))
                            {
                                if (p.IsAtPointSemiOptimized(localPoint))
                                {
                                    _hitLivingEntities.Add(p);
                                    // Stun length is 3000 ms times alpha, so alpha 0.8 gives 2400
                                    // ms with the hard landing and alpha 0.4 gives 1200 ms with
                                    // the soft one.
                                    if (_alpha < 0.5f)
                                    {
                                        p.Stun((int)(3000f * _alpha), "landSoft", 0.25f);
                                    }
                                    else
                                    {
                                        p.Stun((int)(3000f * _alpha), "landHard", 0.25f);
                                    }
                                }
                            }
                        }

                        // The tile lookup wraps the column count so that points past the map's
                        // horizontal edge test the looped tile.
                        IntPoint tileLoc = Map.GetLoopedTileLocAtPoint(localPoint, _map.GetNumCols());
                        if (!_map.IsTileWalkable(tileLoc.X, tileLoc.Y))
                        {
                            numHit++;

                            if (numHit >= numHitThreshold)
                            {
                                //BM2Shockwave disrupted - severely move up the counter so that it despawns.
                                _disrupted = true;
                                // Disruption only moves the clock forward: a wave already past
                                // half-life keeps its time and just gains the six-times rate.
                                if (_curTime < MaxLifeTime / 2)
                                {
                                    _curTime = MaxLifeTime / 2;
                                }
                            }
                        }
                    }
                }
            }

            if (_curTime > MaxLifeTime / 2)
            {
                // Alpha falls linearly from 1 at half-life to 0 at full lifetime. With the 3000 ms
                // lifetime, `_curTime` 2250 gives alphaAmount 750/1500 = 0.5 and alpha 0.5.
                float alphaAmount = (float)((_curTime - (MaxLifeTime / 2)) / (MaxLifeTime / 2));
                _alpha = 1.0f - alphaAmount;
            }

            if (_curTime > MaxLifeTime)
            {
                IsDead = true;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            //Global pos - before we move to local, we want to offset for texture placement
            Vector2 offset = _displayOrigin;
            SpriteEffects spriteEffects = SpriteEffects.None;

            //Facing right
            if (_vel.X > 0)
            {
                offset = new Vector2(_spriteBounds.Width, _displayOrigin.Y);
                spriteEffects = SpriteEffects.FlipHorizontally;
            }

            // Tint and scale both use alpha, so the sprite fades and shrinks toward its origin in
            // step with the collision points used in `Update`.
            spriteBatch.Draw(_itemTexture,
                                    Pos,
                                    _spriteBounds,
                                    Color.White * _alpha,
                                    _rotation,
                                    offset,
                                    Vector2.One * _alpha,
                                    spriteEffects,
                                    0f);
        }
    }
}
