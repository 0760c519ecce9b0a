/*
 * Groups the inventory items holding one ammo type and caches the sum of their amounts. Items join
 * or leave through AddAmmo and RemoveAmmo, and each of these recounts the total. RemoveAmmoAmount
 * spends ammo from the first item in the list onward, dropping used-up items from the group and
 * from their containers.
 */
using SignsOfLife.Entities.Items;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SignsOfLife.UI
{
    internal class CombinedAmmo
    {
        /// <summary>
        /// The InventoryItemType of ammo that this CombinedAmmo object represents.
        /// </summary>
        private InventoryItemType _itemType;

        /// <summary>
        /// The individual InventoryItem objects that make up this CombinedAmmo.
        /// </summary>
        private List<InventoryItem> _ammoItems = new List<InventoryItem>();

        /// <summary>
        /// The total quantity of this particular type of ammo that this CombinedAmmo object represents.  This is the sum of
        /// all the ammo items in the _ammoItems list.
        /// </summary>
        private int _totalQuantity;

        public CombinedAmmo(InventoryItemType itemType)
        {
            _itemType = itemType;
        }

        public InventoryItemType InventoryItemType { get => _itemType; set => _itemType = value; }
        /// <summary>
        /// Exposes the live list; changes made through it do not update TotalQuantity until
        /// CalculateTotalQuantity runs.
        /// </summary>
        public List<InventoryItem> AmmoItems { get => _ammoItems; }
        public int TotalQuantity { get => _totalQuantity; set => _totalQuantity = value; }

        public void AddAmmo(InventoryItem ammo)
        {
            // An item already in the group is ignored, so it is never counted twice.
            if (!_ammoItems.Contains(ammo))
            {
                _ammoItems.Add(ammo);
                CalculateTotalQuantity();
            }
        }

        public void RemoveAmmo(InventoryItem ammo)
        {
            if (_ammoItems.Contains(ammo))
            {
                _ammoItems.Remove(ammo);
                CalculateTotalQuantity();
            }
        }

        public void CalculateTotalQuantity()
        {
            _totalQuantity = 0;
            foreach(InventoryItem item in _ammoItems)
            {
                _totalQuantity += item.Amount;
            }
        }

        /// <summary>
        /// Example: with items of 5 and 10, removing 7 uses up the first item (5 ≤ 7), leaving 2 to
        /// remove, and that item leaves the group and its container. The next item (10 &gt; 2)
        /// drops to 8, so the total becomes 8. If the group runs out first, the rest of the amount
        /// is not removed.
        /// </summary>
        public void RemoveAmmoAmount(Inventory inventory, int amountToRemove)
        {                       
            InventoryItem singleAmmoItem = GetItem();
            
            while(singleAmmoItem != null && amountToRemove > 0)
            {
                // Strictly greater: an item holding exactly the remaining amount is removed rather
                // than left at zero.
                if (singleAmmoItem.Amount > amountToRemove)
                {
                    singleAmmoItem.Amount -= amountToRemove;
                    amountToRemove = 0;                                        
                }
                else
                {
                    amountToRemove -= singleAmmoItem.Amount;
                    RemoveAmmo(singleAmmoItem);
                    if (singleAmmoItem.getContainer() != null)
                    {
                        singleAmmoItem.getContainer().RemoveItem(singleAmmoItem, true, -1, false);
                    }
                    singleAmmoItem = GetItem();
                }                
            }

            CalculateTotalQuantity();            
        }

        public InventoryItem GetItem()
        {
            if (_ammoItems.Count > 0)
            {
                return _ammoItems[0];
            }

            return null;
        }
    }
}
