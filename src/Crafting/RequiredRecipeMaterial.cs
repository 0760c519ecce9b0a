/*
 * One ingredient slot of a recipe, kept as parallel lists read by the same index: accepted item
 * types, required amounts, block IDs, display names, and adjusted result types, quantities and
 * fluid strings. A material comes either from the parameterless constructor plus setters, after
 * which PostJSONConstruct builds the item types by hashing each unique identifier string, or from
 * one of two constructors that take item types directly and fetch each type's display name by
 * creating a new item.
 */
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Crafting
{
    internal class RequiredRecipeMaterial
    {
        /// For JSON
        /// Things replaced in the recipe with this ingredient
        private List<InventoryItemType> _inventoryItemTypes;

        /// For JSON
        /// Things replaced in the recipe with this ingredient
        private List<string> _inventoryItemUniqueIdentifiers;
        /// <summary>
        /// Read by the same index as _inventoryItemTypes; the constructors keep _names the same
        /// length as the type list.
        /// </summary>
        private List<int> _requiredAmounts;
        private List<int> _blockIDs;
        private List<string> _names;
        /// <summary>
        /// Empty string, not null, when no slot name is set.
        /// </summary>
        public string SlotName = "";

        // for fluid loading/storage
        private List<InventoryItemType> _adjustedResultItemTypes;
        private List<int> _adjustedResultItemQuantities;
        private List<string> _adjustedResultFluidTypeStrings;

        public RequiredRecipeMaterial()
        {
        }

        /// <summary>
        /// Replaces any existing type list with one entry per identifier, in identifier order, so
        /// duplicate identifiers give duplicate types; throws if InventoryItemUniqueIdentifiers is
        /// null. Names are not filled in here.
        /// </summary>
        public void PostJSONConstruct()
        {
            _inventoryItemTypes = new List<InventoryItemType>();

            foreach (var unique in InventoryItemUniqueIdentifiers)
            {
                // The cast turns the hash into an enum value even when no named InventoryItemType
                // member has that number.
                InventoryItemType type = (InventoryItemType)StringUtils.GetHashedIntFromString(unique);
                _inventoryItemTypes.Add(type);
            }
        }

        /// <summary>
        /// Single-item form: one type, one amount, block ID 0 and a null fluid string, with the
        /// adjusted result types and quantities left null.
        /// </summary>
        public RequiredRecipeMaterial(InventoryItemType itemType, int requiredAmount)
        {
            _inventoryItemTypes = new List<InventoryItemType> { itemType };
            _requiredAmounts = new List<int> { requiredAmount };

            int goalLen = _inventoryItemTypes.Count;

            // Capacity alone gives a list with a count of zero, so it is padded with nulls first;
            // assigning _names[i] on an empty list would throw ArgumentOutOfRangeException.
            _names = new List<string>(goalLen);
            for (int i = 0; i < goalLen; i++)
            {
                _names.Add(null);
            }

            for (int i = 0; i < goalLen; i++)
            {
                // A fresh item is created only to read its Name.
                InventoryItem item = InventoryItemHandler.GetNewItemByItemType(_inventoryItemTypes[i]);
                _names[i] = item.Name;
            }

            // With the initializer the list holds exactly one element, 0; the capacity argument
            // adds no entries.
            _blockIDs = new List<int>(goalLen) { 0 };
            _adjustedResultFluidTypeStrings = new List<string>(goalLen) { null };
        }

        /// <summary>
        /// Keeps the caller's lists by reference, so later changes to them show here; a null
        /// itemTypes throws when its Count is read.
        /// </summary>
        public RequiredRecipeMaterial(List<InventoryItemType> itemTypes, List<int> requiredAmounts,
            List<int> blockIDs,
            List<InventoryItemType> adjustedResultItemTypes, List<int> adjustedResultItemQuantities,
            List<string> adjustedResultFluidTypeStrings)
        {
            _inventoryItemTypes = itemTypes;
            _requiredAmounts = requiredAmounts;
            _blockIDs = blockIDs;
            _adjustedResultItemTypes = adjustedResultItemTypes;
            _adjustedResultItemQuantities = adjustedResultItemQuantities;
            _adjustedResultFluidTypeStrings = adjustedResultFluidTypeStrings;

            _names = new List<string>(_inventoryItemTypes.Count);
            for (int i = 0; i < _inventoryItemTypes.Count; i++)
            {
                _names.Add(null);
            }

            int len = _inventoryItemTypes.Count;
            for (int i = 0; i < len; i++)
            {
                InventoryItem item = InventoryItemHandler.GetNewItemByItemType(_inventoryItemTypes[i]);
                _names[i] = item.Name;
            }
        }

        public List<string> InventoryItemUniqueIdentifiers
        {
            get
            {
                return _inventoryItemUniqueIdentifiers;
            }
            set
            {
                _inventoryItemUniqueIdentifiers = value;
            }
        }

        /// <summary>
        /// No setter: only the constructors and PostJSONConstruct assign this list.
        /// </summary>
        public List<InventoryItemType> InventoryItemTypes
        {
            get
            {
                return _inventoryItemTypes;
            }
        }

        public List<int> RequiredAmounts
        {
            get
            {
                return _requiredAmounts;
            }

            set
            {
                _requiredAmounts = value;
            }
        }

        public List<InventoryItemType> AdjustedResultItemTypes
        {
            get
            {
                return _adjustedResultItemTypes;
            }
        }

        public List<int> AdjustedResultItemQuantities
        {
            get
            {
                return _adjustedResultItemQuantities;
            }
        }

        public List<string> AdjustedResultFluidTypeStrings
        {
            get
            {
                return _adjustedResultFluidTypeStrings;
            }
        }

        public List<int> BlockIDs
        {
            get
            {
                return _blockIDs;
            }

            set
            {
                _blockIDs = value;
            }
        }

        public List<string> Names
        {
            get
            {
                return _names;
            }

            set
            {
                _names = value;
            }
        }
    }
}
