/*
 * A region of a container with its own item list and a rule for which items it accepts. CanDropAt
 * checks an item against CurRestrictionType. ITEMTYPES needs the item's type in ValidItemTypes,
 * FUEL needs a positive FuelValue, and POWER needs the item to be a NewBattery. NONE accepts
 * anything. AddItem and RemoveItem change the list without calling CanDropAt. Bounds and the X, Y,
 * Width and Height properties read and write the same rectangle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Consumables.Potions;
using System;
using System.Collections.Generic;
using System.Linq;
using SignsOfLife.Entities.Items.HeldItems;

namespace SignsOfLife.UI
{
    class SubContainer
    {
        public enum RestrictionType
        {
            NONE,
            ITEMTYPES,
            FUEL,
            POWER
        };

        public string Label =  "UNDEFINED";

        public bool SingleItem;

        /// <summary>
        /// This list is read only under ITEMTYPES, and with ITEMTYPES an empty list rejects every
        /// item.
        /// </summary>
        public List<InventoryItemType> ValidItemTypes = new List<InventoryItemType>();

        public RestrictionType CurRestrictionType;

        private List<InventoryItem> _contents = new List<InventoryItem>();

        private Rectangle _bounds;

        public Vector2 _overrideOffsetPosition = Vector2.Zero;

        private int _numMatching;

        public SubContainer(Rectangle bounds) {
            _bounds = bounds;
        }

        public void AddItem(InventoryItem item)
        {
            _contents.Add(item);
        }

        public void RemoveItem(InventoryItem item)
        {
            _contents.Remove(item);
        }

        public bool CanDropAt(InventoryItem item) {

            // Each restriction returns from its own branch, so only the current type's rule is
            // applied.
            if (CurRestrictionType == RestrictionType.ITEMTYPES)
            {
                if (ValidItemTypes.Contains(item.NewInventoryItemType))
                {
                    return true;
                }

                return false;
            }

            if (CurRestrictionType == RestrictionType.FUEL)
            {
                if (item.FuelValue > 0)
                {
                    return true;
                }

                return false;
            }

            // This is a type test, so subclasses of NewBattery pass as well.
            if (CurRestrictionType == RestrictionType.POWER) {
                if (item is NewBattery)
                {
                    return true;
                }

                return false;
            }

            // NONE, and any value with no branch above, accepts every item.
            return true;
        }

        /// <summary>
        /// The setter swaps in a new list object, so references taken earlier from Contents no
        /// longer see this container's changes.
        /// </summary>
        public List<InventoryItem> Contents { get { return _contents; } set { _contents = value; } }
        public Rectangle Bounds { get { return _bounds; } set { _bounds = value; }  }
        public int NumMatching { get { return _numMatching; } set { _numMatching = value; } }

        public int X { get { return _bounds.X; } set { _bounds.X = value; }  }
        public int Y { get { return _bounds.Y; } set { _bounds.Y = value; }  }
        public int Width { get { return _bounds.Width; } set { _bounds.Width = value; }  }
        public int Height { get { return _bounds.Height; } set { _bounds.Height = value; }  }
    }
}
