/*
 * Runs a container that turns hopper items into other items. While switched on, the host adds each
 * frame's time to a timer; every two seconds it takes one charge from the battery and grinds one
 * unit of the first item the fitted blade accepts. Apart from the on flag and the timer, all state
 * lives in the gump's blade, fuel and hopper slot containers, which are read afresh each time.
 * Only the Grinding flag is sent over the network.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Entities.Items.Tools;
using SignsOfLife.Network;
using SignsOfLife.UI;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A grinder: with a battery and a grinder blade in its window and switched on, it grinds one
    /// item from its hopper every GRIND_TIME_MS into the item's grinder drops for that blade,
    /// draining the battery as it runs. It stops when nothing is left to grind.
    /// </summary>
    class MaterialGrinder : ContainerItem
    {
        const double GRIND_TIME_MS = 2000;
        const float CHARGE_PER_GRIND = 1f;

        /// <summary>
        /// Update clears it when the battery, the blade or the grindable items run out.
        /// </summary>
        public bool Grinding;
        /// <summary>
        /// Milliseconds since the last grind; only the host advances it.
        /// </summary>
        double _grindTime;

        public MaterialGrinder() : base(0, 0, new GUMP_MaterialGrinder("Sprites/Gumps/gump_material_grinder"), ContentHandler.GetItemTextureBounds("material_grinder"))
        {
            Name = "Material Grinder";
            Description = "Grinds items down into useful materials. Needs a grinder blade and a battery.";
            Category = "furniture";
            NewInventoryItemType = InventoryItemType.MATERIAL_GRINDER;
            WorldCursorOverrideType = CursorType.USE;
        }

        GUMP_MaterialGrinder Gump
        {
            get { return GetContainerUI() as GUMP_MaterialGrinder; }
        }

        InventoryItemType GetBladeType()
        {
            GUMP_MaterialGrinder gump = Gump;
            // Only a GrinderBlade in the first blade slot counts; anything else means no blade.
            if (gump == null || gump._bladeSC.Contents.Count == 0 || !(gump._bladeSC.Contents[0] is GrinderBlade))
            {
                return InventoryItemType.NULL;
            }
            return gump._bladeSC.Contents[0].NewInventoryItemType;
        }

        /// <summary>
        /// Items in the hopper that the fitted blade can grind.
        /// </summary>
        public int CountValidItems()
        {
            GUMP_MaterialGrinder gump = Gump;
            InventoryItemType bladeType = GetBladeType();
            if (gump == null || bladeType == InventoryItemType.NULL)
            {
                return 0;
            }
            int count = 0;
            foreach (InventoryItem item in gump._itemsToGrindSC.Contents)
            {
                List<System.Tuple<InventoryItemType, int>> drops = item.GetGrinderOverrideItemDrops(bladeType);
                if (drops != null && drops.Count > 0)
                {
                    // Counts units, not stacks: a stack of 5 grindable items plus a single one
                    // gives 6.
                    count += item.Amount;
                }
            }
            return count;
        }

        NewBattery GetBattery()
        {
            GUMP_MaterialGrinder gump = Gump;
            if (gump == null || gump._fuelSC.Contents.Count == 0)
            {
                return null;
            }
            // Null when the fuel slot holds something other than a NewBattery.
            return gump._fuelSC.Contents[0] as NewBattery;
        }

        public override void Update(GameTime gameTime, Maps.Map map)
        {
            base.Update(gameTime, map);
            // Clients only mirror the flag; the grinding and its results happen on the host.
            if (!Grinding || !NetworkUtils.IsHost)
            {
                return;
            }
            NewBattery battery = GetBattery();
            // Checked every frame, so removing the blade, the battery or the last item stops the
            // grinder at once; the timer is not reset, so a restart resumes the progress.
            if (battery == null || battery.BatteryCharge < CHARGE_PER_GRIND || CountValidItems() <= 0)
            {
                Grinding = false;
                return;
            }
            _grindTime += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (Gump != null)
            {
                // Fraction of the cycle, from 0 to just over 1: after 500 ms it is 0.25.
                Gump._progressPercent = (float)(_grindTime / GRIND_TIME_MS);
            }
            if (_grindTime < GRIND_TIME_MS)
            {
                return;
            }
            // Time past 2000 ms is dropped, so each grind takes at least one full cycle.
            _grindTime = 0;
            battery.BatteryCharge -= CHARGE_PER_GRIND;
            GrindOne();
        }

        void GrindOne()
        {
            // The gump is not null here, because Update only calls this after CountValidItems
            // found something, which needs a gump.
            GUMP_MaterialGrinder gump = Gump;
            InventoryItemType bladeType = GetBladeType();
            // Iterates over a copy because the item may be removed from the hopper below.
            foreach (InventoryItem item in new List<InventoryItem>(gump._itemsToGrindSC.Contents))
            {
                List<System.Tuple<InventoryItemType, int>> drops = item.GetGrinderOverrideItemDrops(bladeType);
                if (drops == null || drops.Count == 0)
                {
                    continue;
                }
                // One unit per cycle: a stack shrinks by one and peers are told the new amount,
                // while a last unit is taken out of the hopper, the window and the item
                // dictionary.
                if (item.Amount > 1)
                {
                    item.Amount -= 1;
                    SteamNetworkServer.SendItemAmountToPeers(SpaceGame._playerEntity, item);
                }
                else
                {
                    gump._itemsToGrindSC.RemoveItem(item);
                    gump.RemoveItem(item);
                    RemoveInventoryItemFromDictionaryRecursively(item);
                }
                foreach (System.Tuple<InventoryItemType, int> drop in drops)
                {
                    // Each drop is a type and an amount; types that can't be built are skipped.
                    InventoryItem result = InventoryItemHandler.GetNewItemByItemType(drop.Item1);
                    if (result == null)
                    {
                        continue;
                    }
                    result.Amount = drop.Item2;
                    gump.AddItemAutoStackRandom(result, false);
                }
                AudioHandler.PlayPositionalSoundFX("grinder_grind", CurGlobalCenter);
                // Stops after the first grindable item.
                return;
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // Written after the base data; NetworkDeserialize reads it from the same place.
            outmsg.Write(Grinding);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            Grinding = inmsg.ReadBoolean();
        }
    }
}
