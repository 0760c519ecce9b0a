/*
 * Crafting recipe data filled through public setters and fields, then finished by
 * PostJSONInitialize, which has each required material turn its identifier strings into item
 * types. Most properties only read or write a backing field; several flags have non-zero defaults
 * that apply when nothing sets them.
 */
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Crafting
{
    internal class Recipe
    {
        private string _name;
        /// <summary>
        /// An unset priority stays at int.MaxValue, the largest int.
        /// </summary>
        private int _priority = int.MaxValue;
        private RequiredRecipeMaterial _primaryMaterial;
        private List<RequiredRecipeMaterial> _secondaryMaterials;
        /// <summary>
        /// Public field that RequiredToolType also reads and writes, so both routes change the same
        /// value.
        /// </summary>
        public InventoryItemType _requiredToolType;
        private List<ResultRecipeItem> _resultRecipeItems;

        private string _category;
        private string _craftingCategory;
        /// <summary>
        /// Recipes auto-grant unless AutoGrant is set to false.
        /// </summary>
        private bool _autoGrant = true;

        private bool _acquireThroughScan;

        private int _salvageLevel;

        public bool HideUnlessDebug;

        private string _additionalRequirement;
        /// <summary>
        /// Shown by default; HideUnlessDebug is a separate flag.
        /// </summary>
        public bool Show = true;

        private List<RequiredRecipeMaterial> _requiredMaterials;
        public string OverrideDescription;

        public Recipe()
        {

        }

        /// <summary>
        /// Call only after RequiredMaterials has been assigned, since the loop throws
        /// NullReferenceException on a null list. Until this runs, a material built by the
        /// parameterless constructor has a null InventoryItemTypes list.
        /// </summary>
        public void PostJSONInitialize()
        {
            foreach (var req in _requiredMaterials)
            {
                req.PostJSONConstruct();
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        public string Category
        {
            get
            {
                return _category;
            }

            set
            {
                _category = value;
            }
        }

        /// <summary>
        /// SubCategory is stored in _craftingCategory; the property and field names differ but hold
        /// one value.
        /// </summary>
        public string SubCategory
        {
            get
            {
                return _craftingCategory;
            }

            set
            {
                _craftingCategory = value;
            }
        }

        public int SalvageLevel
        {
            get
            {
                return _salvageLevel;
            }

            set
            {
                _salvageLevel = value;
            }
        }

        /// <summary>
        /// Returns the stored list, not a copy; PostJSONInitialize walks this same list.
        /// </summary>
        public List<RequiredRecipeMaterial> RequiredMaterials
        {
            get
            {
                return _requiredMaterials;
            }

            set
            {
                _requiredMaterials = value;
            }
        }

        public InventoryItemType RequiredToolType
        {
            get
            {
                return _requiredToolType;
            }

            set
            {
                _requiredToolType = value;
            }
        }

        public List<ResultRecipeItem> ResultItems
        {
            get
            {
                return _resultRecipeItems;
            }

            set
            {
                _resultRecipeItems = value;
            }
        }

        public string AdditionalRequirement
        {
            get
            {
                return _additionalRequirement;
            }

            set
            {
                _additionalRequirement = value;
            }
        }

        public int Priority
        {
            get
            {
                return _priority;
            }

            set
            {
                _priority = value;
            }
        }

        public bool AutoGrant
        {
            get
            {
                return _autoGrant;
            }

            set
            {
                _autoGrant = value;
            }
        }

        public bool AcquireThroughScan
        {
            get
            {
                return _acquireThroughScan;
            }

            set
            {
                _acquireThroughScan = value;
            }
        }
    }
}
