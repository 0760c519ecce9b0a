/*
 * Describes one possible drop: an item type, a random weighting, a guaranteed flag, and either a
 * fixed quantity or a minimum–maximum range. GetDropQuantity turns these into an amount, choosing
 * the range whenever a positive maximum is set.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.RiggedItems.RiggedContainers {
    class RandomGrinderDrop {
        private InventoryItemType _inventoryItemType;
        private float _randomWeighting;

        private int _quantity;
        private int _minQuantity;
        private int _maxQuantity;

        private bool _guaranteedDrop;

        public RandomGrinderDrop()
        {
        }

        /// <summary>
        /// A positive MaxQuantity selects the range; Next gets MaxQuantity + 1 so that, under an
        /// exclusive upper bound, the maximum itself can be drawn, e.g. min 2 and max 4 give 2, 3
        /// or 4. Otherwise the fixed Quantity is returned.
        /// </summary>
        public int GetDropQuantity() {
            if (this._maxQuantity > 0) {
                return MathUtils.random.Next(this._minQuantity, this._maxQuantity + 1);
            }

            return this._quantity;
        }

        public InventoryItemType InventoryItemType { get { return this._inventoryItemType; } }

        /// <summary>
        /// Write-only: setting it replaces InventoryItemType with a new type looked up by the given
        /// identifier, and the identifier string itself is not kept.
        /// </summary>
        public string FullUniqueIdentifier {
            set { 
                this._inventoryItemType = InventoryItemHandler.GetNewInventoryItemTypeByUUID(value); 
            }
        }

        public bool GuaranteedDrop { get { return this._guaranteedDrop; } set { this._guaranteedDrop = value; } }

        public float RandomWeighting { get { return this._randomWeighting; } set { this._randomWeighting = value; } }

        public int Quantity { get { return this._quantity; } set { this._quantity = value; } }

        public int MinQuantity { get { return this._minQuantity; } set { this._minQuantity = value; } }

        public int MaxQuantity { get { return this._maxQuantity; } set { this._maxQuantity = value; } }
    }
}
