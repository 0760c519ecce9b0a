/*
 * Describes one smelting conversion: a required material, an additive material and a result, each
 * given as an item type with a block ID and a quantity, plus a processing time and two flags.
 */
using SignsOfLife.Entities.Items;

namespace SignsOfLife.XML
{
    class SmeltingRecipe
    {
        public int _id;
        public InventoryItemType _requiredMaterial;
        public int _requiredMaterialBlockID;
        public int _requiredMaterialQuantity;
        public InventoryItemType _additiveMaterial;
        public int _requiredAdditiveBlockID;
        public int _additiveMaterialQuantity;
        public InventoryItemType _result;
        public int _resultBlockID;
        public int _resultQuantity;
        public float _processingTime;
        
        /// <summary>
        /// The constructor does not set these, so both start false until assigned.
        /// </summary>
        public bool CanGlaze;
        public bool RequiresSmelter;

        /// <summary>
        /// Copies its eleven arguments into the matching public fields. No value is checked, so
        /// zero or negative quantities and times pass through unchanged.
        /// </summary>
        public SmeltingRecipe(int id, 
            InventoryItemType requiredMaterial, int requiredMaterialBlockID, int requiredMaterialQuantity, 
            InventoryItemType additiveMaterial, int requiredAdditiveBlockID, int additiveMaterialQuantity, 
            InventoryItemType result, int resultBlockID, int resultQuantity, 
            float processingTime)
        {
            _id = id;
            _requiredMaterial = requiredMaterial;
            _requiredMaterialBlockID = requiredMaterialBlockID;
            _requiredMaterialQuantity = requiredMaterialQuantity;
            _additiveMaterial = additiveMaterial;
            _requiredAdditiveBlockID = requiredAdditiveBlockID;
            _additiveMaterialQuantity = additiveMaterialQuantity;
            _result = result;
            _resultBlockID = resultBlockID;
            _resultQuantity = resultQuantity;
            _processingTime = processingTime;
        }
    }
}
