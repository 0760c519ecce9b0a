using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Network;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Wall dispenser that hands out queued items one at a time from its tray.
    /// </summary>
    class SP_MaterialDispenser : RiggedStaticPrefab
    {
        private const float DISPENSE_INTERVAL_MS = 600f;

        private static int[,] _tileData = new int[2, 2] { { 0, 0 }, { 0, 0 } };

        private Queue<InventoryItemType> _dispenseQueue = new Queue<InventoryItemType>();
        private float _dispenseTimerMS;

        public SP_MaterialDispenser() : base("Material Dispenser", _tileData, StaticPrefabType.MATERIAL_DISPENSER)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/MaterialDispenser/material_dispenser_", "idle", "dispense");
            _requiresFloor = false;
            State = "idle";
            Description = "A dispenser that delivers supplies from the station's stores.";
            CodexCategory = "Human Technology";
        }

        public bool IsDispensing()
        {
            return _dispenseQueue.Count > 0;
        }

        /// <summary>
        /// Queues amounts[i] of itemTypes[i] for each i.
        /// </summary>
        public void DispenseItems(List<InventoryItemType> itemTypes, List<int> amounts)
        {
            for (int i = 0; i < itemTypes.Count; i++)
            {
                int amount = i < amounts.Count ? amounts[i] : 1;
                for (int j = 0; j < amount; j++)
                {
                    _dispenseQueue.Enqueue(itemTypes[i]);
                }
            }
            if (_dispenseQueue.Count > 0 && State != "dispense")
            {
                SetState("dispense", true);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (_dispenseQueue.Count == 0 || Map == null)
            {
                return;
            }
            _dispenseTimerMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (_dispenseTimerMS < DISPENSE_INTERVAL_MS)
            {
                return;
            }
            _dispenseTimerMS = 0;
            InventoryItem item = InventoryItemHandler.GetNewItemByItemType(_dispenseQueue.Dequeue());
            if (item != null && !NetworkUtils.IsConnectedToRemoteServer)
            {
                item.X = GlobalCenter.X - item.Width / 2;
                item.Y = Y + Height - item.Height;
                Map.ServerOnlyAddItem(item);
            }
            if (_dispenseQueue.Count == 0)
            {
                SetState("idle", true);
            }
        }
    }
}
