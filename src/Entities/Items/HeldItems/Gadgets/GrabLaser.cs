/*
 * Runs the grab laser's tractor beam. While the primary button is held, the local player's cursor
 * picks up loose, pickable items near it in the current chunk, as long as the cursor is within
 * reach of the wrist. Every update, each tracked item is steered toward the wrist with gravity
 * skipped and a laser target queued on the player. Items that reach the local player's body are
 * handed to the player's pickup, and dead or removed items are dropped from the list. Releasing
 * the button clears the list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Gadgets
{
    /// <summary>
    /// The MEG grab laser: while held it catches loose items near the cursor (within reach) and
    /// pulls them to the wrist; an item that reaches the player goes into its storage.
    /// </summary>
    class GrabLaser : MegTool
    {
        const float GRAB_RADIUS = 48f;
        const float REACH = 10 * 32f;
        const float PULL_SPEED = 9f;

        /// <summary>
        /// The items being pulled. The Contains check when adding prevents duplicates, and
        /// StopSuckingOn lets outside code drop an item.
        /// </summary>
        List<InventoryItem> _suckingItems = new List<InventoryItem>();

        public GrabLaser()
            : base("meg_grab_laser", "Grab Laser", "The MEG's tractor beam. Pulls loose items to you.", InventoryItemType.WRIST_LASER_GRAB)
        {
        }

        public int SuckingItemsCount
        {
            get { return _suckingItems.Count; }
        }

        public void StopSuckingOn(InventoryItem item)
        {
            _suckingItems.Remove(item);
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            Map map = playerEntity._map;
            if (map == null || playerEntity.CurChunk == null)
            {
                return;
            }
            Vector2 wrist = GetWristPosition(playerEntity);
            // Only the local player chooses new targets from the mouse. Any other player's copy
            // only keeps pulling the items already in its list.
            if (playerEntity == SpaceGame._playerEntity)
            {
                Vector2 mouse = GetMouseGlobalPosition(map);
                if (GeomUtils.isWithin(wrist.X, wrist.Y, mouse.X, mouse.Y, REACH))
                {
                    InventoryItem itemAtMouse = map.getInventoryItemAtPoint(mouse);
                    foreach (InventoryItem item in playerEntity.CurChunk.NearbyItems)
                    {
                        // With REACH at 320 pixels and GRAB_RADIUS at 48, an item is caught only
                        // if the cursor is within 320 of the wrist and the item's center is within
                        // 48 of the cursor.
                        if (!_suckingItems.Contains(item) && item.AllowManualPickup && playerEntity.CanPickUp(item, itemAtMouse) && GeomUtils.isWithin(mouse.X, mouse.Y, item.CurGlobalCenter.X, item.CurGlobalCenter.Y, GRAB_RADIUS))
                        {
                            _suckingItems.Add(item);
                        }
                    }
                }
            }
            // The loop walks backward so RemoveAt does not skip the item that moves into the freed
            // slot.
            for (int i = _suckingItems.Count - 1; i >= 0; i--)
            {
                InventoryItem item = _suckingItems[i];
                if (item.IsDead || !item.IsInWorld)
                {
                    _suckingItems.RemoveAt(i);
                    continue;
                }
                // Only the local player collects; on other copies the item just keeps being
                // pulled.
                if (playerEntity == SpaceGame._playerEntity && playerEntity.IsPointWithinRoughBoundingBox(item.CurGlobalCenter))
                {
                    _suckingItems.RemoveAt(i);
                    playerEntity.SuckedUpItemFromWorld(item);
                    continue;
                }
                Vector2 pull = wrist - item.CurGlobalCenter;
                if (pull != Vector2.Zero)
                {
                    pull.Normalize();
                }
                // The direction is normalized before scaling, so every item moves at PULL_SPEED,
                // 9, no matter how far away it is. The zero check avoids normalizing a zero vector
                // when the item sits right on the wrist.
                item.Velocity = pull * PULL_SPEED;
                item._ignoreGravityThisUpdate = true;
                playerEntity._laserGlobalTargets.Add(new LaserTarget(LaserType.CYAN, item.CurGlobalCenter));
            }
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            // Items leave the pull once the button is released, so they no longer get the gravity
            // skip.
            _suckingItems.Clear();
        }

        public override void DrawEffect(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawEffect(spriteBatch, playerEntity);
            Vector2 wrist = GetWristPosition(playerEntity);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            foreach (InventoryItem item in _suckingItems)
            {
                Graphics.DrawLaser(spriteBatch, wrist, item.CurGlobalCenter, Color.Cyan);
            }
            spriteBatch.End();
        }
    }
}
