/*
 * A short-lived flame jet that a totem emits from one face of a tile, burning any entity inside a
 * two-tile strip in front of that face. It is not a projectile: the owner calls Update every frame
 * and drops it once IsDead is set. For its first 250 ms it emits particles, and after a 100 ms
 * delay it checks overlaps every frame. When the lifetime runs out, its light fades over about a
 * second and it then marks itself dead.
 */
using System.Linq;

using Microsoft.Xna.Framework;

using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.HeldItems.Xenoid;
using SignsOfLife.Entities.StatusEffects;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells.SpellProjectiles
{
    class FlameEffect
    {
        /// <summary>
        /// Set only after the lifetime has elapsed and the light has faded to zero.
        /// </summary>
        public bool IsDead;

        private Map _map;
        private XenoidTotem _totem;
        private Vector2 _emitPosition;
        private Vector2 _emitDirection;
        /// <summary>
        /// Tile coordinates and the face the flame comes from. The face decides where the burn area
        /// lies.
        /// </summary>
        private TileFaceData _tileFaceData;

        private double _lifeTimeRemainingMS;
        private int _lifeTimeMS = 250;

        private int _pID;
        /// <summary>
        /// Light strength multiplier. It starts at 1 and drops by elapsed seconds once the lifetime
        /// ends, so the fade lasts about one second.
        /// </summary>
        private double _lightVal = 1f;

        /// <summary>
        /// Counts down the 100 ms before burning starts. After that, overlap checks run on every
        /// active frame, not just once.
        /// </summary>
        private double _activateDelayRemainingMS;
        private int _activateDelayMS = 100;

        public FlameEffect(Map map, XenoidTotem totem, Vector2 emitPosition, Vector2 emitDirection, TileFaceData tileFaceData)
        {
            _map = map;
            _totem = totem;
            _emitPosition = emitPosition;
            _emitDirection = emitDirection;
            _tileFaceData = tileFaceData;

            _lifeTimeRemainingMS = _lifeTimeMS;

            // Each instance takes its own particle ID, so its persistent emitter stays separate
            // from other flames.
            _pID = ParticleHandler.GetNextParticleID();

            _activateDelayRemainingMS = _activateDelayMS;
        }

        public void Update(GameTime gameTime)
        {
            float rot = GeomUtils.DirectionToRotRad(_emitDirection);
            Vector2 flamePos = _emitPosition + _emitDirection * 4;
            // A light is placed 4 × emitDirection ahead of the emit point every frame, including
            // during the fade, with a radius of 10 times the current light value.
            _map.LightRadiusSimple(flamePos, 10 * (float)_lightVal);

            _lifeTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_lifeTimeRemainingMS <= 0)
            {
                _lightVal -= gameTime.ElapsedGameTime.TotalSeconds;
                if (_lightVal <= 0)
                {
                    IsDead = true;
                }
            }
            else
            {
                // The flame particles are only refreshed while the lifetime lasts. The rotation is
                // the emit direction's angle offset by a quarter turn.
                ParticleHandler.TriggerManagedPersistent(_pID, "ParticleEffects/flame_totem_tileExplosion", _emitPosition, ParticleDepth.OVER_LIGHTING, rot - MathHelper.PiOver2);

                _activateDelayRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;

                if (_activateDelayRemainingMS <= 0)
                {
                    // Clamped at zero so the counter stays put. From this frame on, the burn check
                    // runs every frame until the lifetime ends.
                    _activateDelayRemainingMS = 0;

                    Rectangle tileRect;
                    // The burn area is two tiles deep on the side the face points to. For a TOP
                    // face of tile (5,10) it is (160, 256, 32, 64), which covers y 256 to 320 and
                    // ends at the tile's top edge.
                    switch (_tileFaceData.Face)
                    {
                        case BoxSide.TOP:
                            tileRect = new Rectangle(_tileFaceData.TileX * 32, (_tileFaceData.TileY - 2) * 32, 32, 64);
                            break;
                        case BoxSide.BOTTOM:
                            tileRect = new Rectangle(_tileFaceData.TileX * 32, (_tileFaceData.TileY + 1) * 32, 32, 64);
                            break;
                        case BoxSide.LEFT:
                            tileRect = new Rectangle((_tileFaceData.TileX - 2) * 32, _tileFaceData.TileY * 32, 64, 32);
                            break;
                        case BoxSide.RIGHT:
                            tileRect = new Rectangle((_tileFaceData.TileX + 1) * 32, _tileFaceData.TileY * 32, 64, 32);
                            break;
                        default:
                            // Any other face gives an empty rectangle, which no entity can
                            // overlap, so nobody is burned.
                            tileRect = Rectangle.Empty;
                            break;
                    }
                    
                    foreach (PlayerEntity player in _map.Players)
                    {
                        // A player burns only if their box overlaps the area with a positive width
                        // and height. Touching edges do not count.
                        Rectangle intersect = Rectangle.Intersect(new Rectangle((int)player.X, (int)player.Y, player.Width, player.Height), tileRect);
                        if (intersect.Width > 0 && intersect.Height > 0)
                        {
                            player.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, player, 3000, 5));
                        }
                    }

                    var chunkAt = _map.GetChunkAtPoint(_emitPosition);
                    if (chunkAt != null)
                    {
                        foreach (LivingEntity le in chunkAt.NearbyMobs)
                        {
                            // Totems are excluded, so the flame does not burn a totem.
                            if (le.LivingEntityType != LivingEntityType.XENOID_TOTEM)
                            {
                                Rectangle intersect = Rectangle.Intersect(new Rectangle((int)le.X, (int)le.Y, le.Width, le.Height), tileRect);
                                if (intersect.Width > 0 && intersect.Height > 0)
                                {
                                    le.AddStatusEffect(StatusEffect.GetStatusEffectByType(StatusEffectType.FIRE, le, 3000, 5));
                                    // Burned mobs are also told that the totem's owner damaged
                                    // them. Players get only the status effect.
                                    le.DamagedByEntity(this._totem.Owner);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
