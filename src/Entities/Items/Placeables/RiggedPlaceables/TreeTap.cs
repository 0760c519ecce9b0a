/*
 * Turns sap owed to a placed tap, counted in _freeSaps, into floating drops. CanDrip says whether
 * a drop may be made now: the tap must be placed and in a chunk, must be owed at least one sap,
 * and no other floating, living item may have its center inside the tap's bounds. DripSap and
 * DripRubber both go through Drip, which spends one owed sap, spawns the item centered on the tap
 * and plays the drip animation. The keyframe handler returns to idle when that animation ends.
 */
using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Placeables.RiggedPlaceables
{
    /// <summary>
    /// Tap driven into a tappable plant. The plant hands it sap over time; the tap drips one sap
    /// or rubber at a time into its cup, where it floats until picked up.
    /// </summary>
    class TreeTap : RiggedPlaceable
    {
        /// <summary>
        /// Drops still owed. Drip lowers it by one per item spawned, and CanDrip refuses at zero or
        /// below; nothing in this class raises it.
        /// </summary>
        public int _freeSaps;

        public TreeTap() : base("Tree Tap", "treeTap")
        {
            NewInventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID("sol.tree_tap");
            Description = "A spout that can be driven into a tree to collect what oozes out of it.";
            _animationPlayer.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Items/Placeables/TreeTap/tree_tap_idle"));
            _animationPlayer.AddAnimation("drip", ContentHandler.GetAnimation("Animations/Items/Placeables/TreeTap/tree_tap_drip"));
            _animationPlayer.StartAnimation("idle", false);
        }

        /// <summary>
        /// A placed tap with sap owed and an empty cup can drip.
        /// </summary>
        public bool CanDrip()
        {
            if (!IsInWorld || _curChunk == null || _freeSaps <= 0)
            {
                return false;
            }
            foreach (InventoryItem item in _curChunk.NearbyItems)
            {
                // The tap is skipped because it can sit in the same list. Any floating item still
                // in the cup blocks further drips, so drops cannot stack up in it.
                if (item != this && item.Floating && !item.IsDead && IsInCup(item))
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsInCup(InventoryItem item)
        {
            Vector2 center = item.CurGlobalCenter;
            // The comparisons are strict, so a center lying exactly on an edge counts as outside
            // the cup.
            return center.X > X && center.X < X + Width && center.Y > Y && center.Y < Y + Height;
        }

        public void DripSap()
        {
            Drip(InventoryItemType.SAP);
        }

        public void DripRubber()
        {
            Drip(InventoryItemType.RUBBER);
        }

        private void Drip(InventoryItemType itemType)
        {
            // Only the host or a local game spawns items. A client of a remote server returns here
            // without spending any sap.
            if (NetworkUtils.IsConnectedToRemoteServer || _map == null)
            {
                return;
            }
            InventoryItem drop = InventoryItemHandler.GetNewItemByItemType(itemType);
            if (drop == null)
            {
                return;
            }
            // The count falls only after an item was actually made. Drip does not check CanDrip
            // itself, so callers must.
            _freeSaps--;
            drop.X = CurGlobalCenter.X - drop.Width / 2;
            drop.Y = CurGlobalCenter.Y - drop.Height / 2;
            drop.Floating = true;
            _map.ServerOnlyAddItem(drop);
            _animationPlayer.StartAnimation("drip", false);
        }

        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            if (e.TriggerString == "animationComplete" && _animationPlayer.CurrentAnimation == "drip")
            {
                _animationPlayer.StartAnimation("idle", false);
            }
        }
    }
}
