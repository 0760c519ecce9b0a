/*
 * Implements a thrown potion that, when it shatters against terrain, raises a short wave of spike
 * effects along the struck surface. Update records the velocity before each base update, so
 * Shatter can tell which way along the surface the wave should run. The side and tile of the last
 * collision pick where the wave starts. Each of up to three steps looks for a solid tile with an
 * air neighbour on the side set by _lastCollidedSide. A step may shift one tile to follow the
 * surface, and each spike effect it queues is delayed by its step.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using Microsoft.Xna.Framework;
using SignsOfLife.Utils;
using SignsOfLife.Network;
using SignsOfLife.Tiles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Effects;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Consumables.Potions
{
    class SpikePotion : Potion
    {
        private static string _textureName = "potion_normal_clarity";
        /// <summary>
        /// Caps the wave at 3 steps, numbered 0 to 2.
        /// </summary>
        private static int _waveWidth = 3;
        /// <summary>
        /// Velocity as it stood before the latest base.Update; Shatter reads its sign to choose the
        /// wave's direction.
        /// </summary>
        private Vector2 _lastVelocity;

        /// <summary>
        /// Spacing between spikes, so steps 0, 1 and 2 get delays of 0, 200 and 400.
        /// </summary>
        private static int BETWEEN_SPIKE_DELAY = 200;

        public SpikePotion() : base(_textureName)
        {
            Name = "Spike Potion";
            NewInventoryItemType = InventoryItemType.SPIKE_POTION;

            SpitStartColor = new Color(1f, 0.8f, 0.2f);
            SpitEndColor = new Color(1f, 0.4f, 0f);
        }

        public override void Update(GameTime gameTime, Map map)
        {
            // Captured before base.Update runs, so _lastVelocity keeps the velocity this update
            // began with even if base.Update changes Velocity.
            _lastVelocity = Velocity;
            base.Update(gameTime, map);
        }

        public override void Shatter(Map map)
        {
            base.Shatter(map);

            // The Shattered flag lets the spike logic run once; any later call repeats only
            // base.Shatter.
            if (!Shattered)
            {
                IsDead = true;
                Shattered = true;

                // A client connected to a remote server stops here after marking the potion dead,
                // so it creates no spike effects.
                if (NetworkUtils.IsConnectedToRemoteServer)
                    return;

                // With no recorded collision tile there is no surface to follow, so no spikes
                // appear.
                if (_lastTileCollided != null)
                {
                    var x = IntPointUtils.X(_lastTileCollided);
                    int y = IntPointUtils.Y(_lastTileCollided);

                    // x and y hold the tile the previous step settled on, so each step walks on
                    // from there.
                    for (int i = 0; i < _waveWidth; i++)
                    {
                        int i_x, i_y, temp_i_x, temp_i_y, p_i_x, p_i_y, p_temp_i_x, p_temp_i_y;

                        int firstBufferScale = 1;
                        // The first step uses the struck tile itself; later steps move one tile
                        // along the surface.
                        if (i == 0)
                            firstBufferScale = 0;


                        
                        // For each side, i is the candidate surface tile, temp is the neighbour
                        // where the spike would appear, p is the tile behind i and p_temp is the
                        // tile beyond temp. Horizontal surfaces step by the sign of the recorded X
                        // velocity and vertical ones by Y, and zero counts as positive. Example:
                        // TOP at (10,5), moving right, step 1 gives i=(11,5), temp=(11,6),
                        // p=(11,4), p_temp=(11,7).
                        switch (_lastCollidedSide)
                        {
                            case BoxSide.TOP:
                                {
                                    if(_lastVelocity.X < 0)
                                    {
                                        i_x = x - firstBufferScale;
                                        i_y = y;

                                        temp_i_x = i_x;
                                        temp_i_y = i_y + 1;

                                        p_i_x = i_x;
                                        p_i_y = i_y - 1;

                                        p_temp_i_x = temp_i_x;
                                        p_temp_i_y = temp_i_y + 1;
                                    }
                                    else
                                    {
                                        i_x = x + firstBufferScale;
                                        i_y = y;

                                        temp_i_x = i_x;
                                        temp_i_y = i_y + 1;

                                        p_i_x = i_x;
                                        p_i_y = i_y - 1;

                                        p_temp_i_x = temp_i_x;
                                        p_temp_i_y = temp_i_y + 1;
                                    }

                                    break;
                                }
                            case BoxSide.BOTTOM:
                                {
                                    if (_lastVelocity.X < 0)
                                    {
                                        i_x = x - firstBufferScale;
                                        i_y = y;

                                        temp_i_x = i_x;
                                        temp_i_y = i_y - 1;

                                        p_i_x = i_x;
                                        p_i_y = i_y + 1;

                                        p_temp_i_x = temp_i_x;
                                        p_temp_i_y = temp_i_y - 1;
                                    }
                                    else
                                    {

                                        i_x = x + firstBufferScale;
                                        i_y = y;

                                        temp_i_x = i_x;
                                        temp_i_y = i_y - 1;

                                        p_i_x = i_x;
                                        p_i_y = i_y + 1;

                                        p_temp_i_x = temp_i_x;
                                        p_temp_i_y = temp_i_y - 1;
                                    }

                                    break;
                                }
                            case BoxSide.RIGHT:
                                {
                                    if (_lastVelocity.Y < 0)
                                    {
                                        i_x = x;
                                        i_y = y - firstBufferScale;

                                        temp_i_x = i_x - 1;
                                        temp_i_y = i_y;

                                        p_i_x = i_x + 1;
                                        p_i_y = i_y;

                                        p_temp_i_x = temp_i_x - 1;
                                        p_temp_i_y = temp_i_y;
                                    }
                                    else
                                    {
                                        i_x = x;
                                        i_y = y + firstBufferScale;

                                        temp_i_x = i_x - 1;
                                        temp_i_y = i_y;

                                        p_i_x = i_x + 1;
                                        p_i_y = i_y;

                                        p_temp_i_x = temp_i_x - 1;
                                        p_temp_i_y = temp_i_y;
                                    }

                                    break;
                                }
                            case BoxSide.LEFT:
                                {
                                    if (_lastVelocity.Y < 0)
                                    {
                                        i_x = x;
                                        i_y = y - firstBufferScale;

                                        temp_i_x = i_x + 1;
                                        temp_i_y = i_y;

                                        p_i_x = i_x - 1;
                                        p_i_y = i_y;

                                        p_temp_i_x = temp_i_x + 1;
                                        p_temp_i_y = temp_i_y;
                                    }
                                    else
                                    {
                                        i_x = x;
                                        i_y = y + firstBufferScale;

                                        temp_i_x = i_x + 1;
                                        temp_i_y = i_y;

                                        p_i_x = i_x - 1;
                                        p_i_y = i_y;

                                        p_temp_i_x = temp_i_x + 1;
                                        p_temp_i_y = temp_i_y;
                                    }

                                    break;
                                }
                            // The side is the same on every step, so any other side ends Shatter
                            // on the first step before any spike is placed.
                            default:
                                return;
                        }

                        // A step whose candidate or spike tile lies outside the map is skipped,
                        // and x and y stay where they were.
                        if (map.IsTileLocWithinBounds(i_x, i_y) && map.IsTileLocWithinBounds(temp_i_x, temp_i_y))
                        {
                            var cur = map.GetTileUnsafe(i_x, i_y);
                            var temp_cur = map.GetTileUnsafe(temp_i_x, temp_i_y);

                            // If the candidate is air, the surface steps back one tile: the air
                            // tile becomes the spike tile and p becomes the candidate. If p is air
                            // as well, the wave ends.
                            if (cur.IsAir())
                            {
                                if (map.IsTileLocWithinBounds(p_i_x, p_i_y))
                                {
                                    temp_cur = cur;
                                    cur = map.GetTileUnsafe(p_i_x, p_i_y);

                                    temp_i_x = i_x;
                                    temp_i_y = i_y;

                                    i_x = p_i_x;
                                    i_y = p_i_y;

                                    if (cur.IsAir())
                                        break;
                                }
                                else
                                    continue;
                            }
                            
                            // If the spike tile is solid, the surface steps forward: that tile
                            // becomes the candidate and p_temp becomes the spike tile. If p_temp
                            // is solid, the wave ends. After the air case above, the spike tile is
                            // air, so this branch does not run as well.
                            if(!temp_cur.IsAir())
                            {
                                if (map.IsTileLocWithinBounds(p_temp_i_x, p_temp_i_y))
                                {
                                    cur = temp_cur;
                                    temp_cur = map.GetTileUnsafe(p_temp_i_x, p_temp_i_y);

                                    if (!temp_cur.IsAir())
                                        break;

                                    i_x = temp_i_x;
                                    i_y = temp_i_y;

                                    temp_i_x = p_temp_i_x;
                                    temp_i_y = p_temp_i_y;

                                }
                                else
                                    continue;
                            }


                            // Pixel centre of the chosen tile; the effect is then pushed half its
                            // height past the edge next to the spike tile. Example: TOP with
                            // i=(11,5) gives x=368 and y=192 plus half the effect height, facing
                            // down.
                            float xPos = i_x * 32 + 16, yPos = i_y * 32 + 16;
                            EffectDirection direction;
                            Vector2 position;
                            GameEffect newEffect = new SpikePotionEffect();

                            switch (_lastCollidedSide)
                            {
                                case BoxSide.TOP:
                                    direction = EffectDirection.DIRECTION_FACING_DOWN;
                                    position = new Vector2(xPos, i_y * 32 + 32 + newEffect.Height / 2);
                                    break;
                                case BoxSide.BOTTOM:
                                    direction = EffectDirection.DIRECTION_FACING_UP;
                                    position = new Vector2(xPos, i_y * 32 - newEffect.Height / 2);
                                    break;
                                case BoxSide.RIGHT:
                                    direction = EffectDirection.DIRECTION_FACING_LEFT;
                                    position = new Vector2(i_x * 32 - newEffect.Height / 2, yPos);
                                    break;
                                case BoxSide.LEFT:
                                    direction = EffectDirection.DIRECTION_FACING_RIGHT;
                                    position = new Vector2(i_x * 32 + 32 + newEffect.Height / 2, yPos);
                                    break;
                                default:
                                    return;
                            }

                            newEffect.Direction = direction;
                            newEffect.Position = position;
                            // Delays grow by BETWEEN_SPIKE_DELAY per step, so only step 0 has no
                            // delay.
                            newEffect.Delay = i * BETWEEN_SPIKE_DELAY;

                            map.Effects.Add(newEffect);

                            // Only an undelayed spike triggers its particle burst here, at the
                            // centre of the tile that Map.GetTileLocAtPoint returns for the effect
                            // position.
                            if (newEffect.Delay <= 0)
                            {
                                var intPnt = Map.GetTileLocAtPoint(newEffect.Position.X, newEffect.Position.Y);
                                ParticleHandler.TriggerManagedOnce("ParticleEffects/spike_potion_up", new Vector2(intPnt.X * 32 + 16, intPnt.Y * 32 + 16), ParticleDepth.OVER_LIGHTING);
                            }

                            // The next step carries on from the tile actually used, so the wave
                            // can follow a surface that rises or drops by a tile.
                            x = i_x;
                            y = i_y;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Left empty, so drinking this potion adds no effect of its own.
        /// </summary>
        protected override void DrinkAction()
        {
        }
    }
}
