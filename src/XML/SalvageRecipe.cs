/*
 * Holds four lists of drop item types, chances, minimum amounts and maximum amounts. The
 * constructor stores the list references it receives, without copying them or checking that their
 * lengths agree.
 */
using System.Collections.Generic;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.XML
{
    class SalvageRecipe
    {
        public List<InventoryItemType> _drops;
        public List<float> _dropChances;
        public List<int> _dropAmountMins;
        public List<int> _dropAmountMaxes;

        public SalvageRecipe(List<InventoryItemType> drops, List<float> dropChances, 
            List<int> dropAmountMins, List<int> dropAmountMaxes)
        {
            _drops = drops;
            _dropChances = dropChances;
            _dropAmountMins = dropAmountMins;
            _dropAmountMaxes = dropAmountMaxes;
        }
    }
}
