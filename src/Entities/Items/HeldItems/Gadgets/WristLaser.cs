/*
 * While the primary attack is held, each update casts a beam from the wrist. For the local player
 * it aims at the cursor; for any other player it aims straight ahead at full range. The beam stops
 * at the first tile that is not air, registers a red laser target and lights the spot where it
 * ends. Damage is applied only by the local player and only when a millisecond cooldown runs out.
 * At the beam end a static prefab comes first, then an item that can burn with the laser, then the
 * tile that was hit. PrimaryAttackStop clears the firing flag that DrawEffect checks before it
 * draws the beam.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// The MEG digging laser: while the primary attack is held, a beam runs from the wrist toward
    /// the cursor (up to RANGE) and every DIG_INTERVAL_MS damages the first block it meets, or
    /// burns the structure or item there.
    /// </summary>
    class WristLaser : MegTool
    {
        const float RANGE = 7 * Tile.WIDTH;
        /// <summary>
        /// The beam is sampled every 4 world units, so a smaller step means more tile lookups each
        /// update.
        /// </summary>
        const float TRACE_STEP = 4f;
        /// <summary>
        /// At 150 ms per dig, a beam held on one spot applies DigPower about six to seven times a
        /// second.
        /// </summary>
        const double DIG_INTERVAL_MS = 150;

        public int DigPower = 2;
        /// <summary>
        /// Holds the prefab damaged at the last dig and is cleared when a dig finds no prefab or
        /// the attack stops. Inside this class only OutputDebugInfo reads it.
        /// </summary>
        public StaticPrefab _curBurningStaticPrefab;
        /// <summary>
        /// Starts at 0, so the first update of the local player's beam digs at once.
        /// </summary>
        double _digCooldown;
        Vector2 _beamStart;
        Vector2 _beamEnd;
        bool _firing;

        public WristLaser()
            : base("meg_wrist_laser", "Wrist Laser", "The cutting laser of your MEG. Hold it on a block to break it apart.", InventoryItemType.WRIST_LASER)
        {
            Category = "Digging";
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            Map map = playerEntity._map;
            if (map == null)
            {
                return;
            }
            _firing = true;
            _beamStart = GetWristPosition(playerEntity);
            Vector2 target = playerEntity == SpaceGame._playerEntity ? GetMouseGlobalPosition(map) : _beamStart + new Vector2(playerEntity.IsFlipped ? -RANGE : RANGE, 0);
            Vector2 direction = target - _beamStart;
            // A cursor closer than RANGE shortens the beam so it ends at the cursor. A cursor
            // farther away is clamped to RANGE.
            float length = Math.Min(direction.Length(), RANGE);
            // Normalizing a zero vector would divide by a zero length. Leaving the direction at
            // zero collapses the beam onto its start point.
            if (direction != Vector2.Zero)
            {
                direction.Normalize();
            }

            IntPoint? hitTile = null;
            _beamEnd = _beamStart + direction * length;
            // The loop runs one step past the length, and Math.Min clamps the position, so the
            // exact end point is always tested. For a length of 30 the samples are 0, 4 … 28, and
            // then 32 clamped to 30.
            for (float travelled = 0; travelled < length + TRACE_STEP; travelled += TRACE_STEP)
            {
                Vector2 point = _beamStart + direction * Math.Min(travelled, length);
                if (!map.GetTileAtPoint(point).IsAir())
                {
                    hitTile = Map.GetTileLocAtPoint(point);
                    _beamEnd = point;
                    break;
                }
            }
            // The target is added on every update, even when the cooldown skips digging.
            playerEntity._laserGlobalTargets.Add(new LaserTarget(LaserType.RED, _beamEnd));
            map.LightRadiusSimple(_beamEnd, 2f);

            _digCooldown -= gameTime.ElapsedGameTime.TotalMilliseconds;
            // Beams of other players are only shown. Their cooldown counts down but never triggers
            // damage.
            if (_digCooldown > 0 || playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            // The cooldown is reset to the full interval rather than added to it, so any overshoot
            // below zero is dropped.
            _digCooldown = DIG_INTERVAL_MS;

            StaticPrefab staticPrefab = map.GetStaticPrefabAtPoint(_beamEnd.X, _beamEnd.Y);
            if (staticPrefab != null)
            {
                _curBurningStaticPrefab = staticPrefab;
                staticPrefab.Damage(playerEntity, _beamEnd, DigPower);
                return;
            }
            _curBurningStaticPrefab = null;
            InventoryItem item = map.getInventoryItemAtPoint(_beamEnd);
            if (item != null && item.CanBurnWithLaser)
            {
                item.BurnWithLaser(playerEntity, gameTime);
                return;
            }
            // hitTile is empty when the beam ended in air, so no tile is damaged.
            if (hitTile.HasValue)
            {
                TileHandler.DamageTile(playerEntity, map, DigPower, hitTile.Value.X, hitTile.Value.Y);
            }
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            _firing = false;
            _curBurningStaticPrefab = null;
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);
            // Both this tool's flag and the base's primary-active state must be set before the
            // beam is drawn.
            if (_firing && _primaryActive)
            {
                // The beam is drawn in world coordinates through the camera transformation.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
                Graphics.DrawLaser(spriteBatch, _beamStart, _beamEnd, Color.Red, true);
                spriteBatch.End();
            }
        }

        public void OutputDebugInfo()
        {
            Logger.WriteLine("Wrist Laser: dig power " + DigPower + ", range " + RANGE + ", beam " + _beamStart + " -> " + _beamEnd + ", burning " + (_curBurningStaticPrefab != null ? _curBurningStaticPrefab.StaticPrefabType.ToString() : "nothing"));
        }
    }
}
