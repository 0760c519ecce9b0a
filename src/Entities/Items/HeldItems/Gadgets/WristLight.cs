/*
 * EmitLight lights a line of points from the wrist, or from the player centre when the wrist
 * position is zero. For the local player it aims at the cursor; otherwise it aims straight ahead.
 * Each point gets a larger light radius with distance, and the line stops at the first solid tile.
 * EmitLight records the wall-clock time of each call, and LitVeryRecently checks that time against
 * a number of seconds.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// The MEG flashlight: while toggled on it lights a beam from the wrist toward the cursor.
    /// </summary>
    class WristLight : MegTool
    {
        /// <summary>
        /// 10 × 32 gives a reach of 320 units, lit at ten points spaced LIGHT_STEP apart.
        /// </summary>
        const float BEAM_LENGTH = 10 * 32;
        const float LIGHT_STEP = 32;

        DateTime _lastLitTime = DateTime.MinValue;

        public WristLight()
            : base("meg_wrist_light", "Wrist Light", "The MEG's built-in flashlight.", InventoryItemType.WRIST_LIGHT)
        {
        }

        public void EmitLight(GameTime gameTime, PlayerEntity playerEntity, Vector2 laserGlobalCenter)
        {
            Map map = playerEntity._map;
            if (map == null)
            {
                return;
            }
            Vector2 start = laserGlobalCenter == Vector2.Zero ? playerEntity.CurGlobalCenter : laserGlobalCenter;
            Vector2 target = playerEntity == SpaceGame._playerEntity ? GetMouseGlobalPosition(map) : start + new Vector2(playerEntity.IsFlipped ? -BEAM_LENGTH : BEAM_LENGTH, 0);
            Vector2 direction = target - start;
            // A zero direction is replaced with one pointing right so Normalize has a length to
            // divide by.
            if (direction == Vector2.Zero)
            {
                direction = new Vector2(1, 0);
            }
            direction.Normalize();
            map.LightRadiusSimple(start, 3f);
            for (float travelled = LIGHT_STEP; travelled <= BEAM_LENGTH; travelled += LIGHT_STEP)
            {
                Vector2 point = start + direction * travelled;
                // The beam widens with distance and stops at the first solid block.
                map.LightRadiusSimple(point, 2f + travelled / BEAM_LENGTH * 3f);
                // The solid tile is lit before the loop breaks, so the block that stops the beam
                // is lit too.
                if (!map.GetTileAtPoint(point).IsAir())
                {
                    break;
                }
            }
            _lastLitTime = DateTime.Now;
        }

        public bool LitVeryRecently(float seconds)
        {
            // _lastLitTime starts at DateTime.MinValue, so this returns false until EmitLight has
            // run.
            return (DateTime.Now - _lastLitTime).TotalSeconds <= seconds;
        }
    }
}
