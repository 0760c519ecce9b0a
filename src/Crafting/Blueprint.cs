/*
 * Data for a buildable blueprint: name, description, required materials, the static prefab it
 * yields and a hidden flag. Each property just reads or writes its backing field, and the
 * constructor sets nothing, so the material list and the result stay null until a caller assigns
 * them.
 */
using SignsOfLife.Maps;
using SignsOfLife.Prefabs.StaticPrefabs;
using System.Collections.Generic;

namespace SignsOfLife.Crafting
{
    class Blueprint
    {
        private string _name;
        private string _description;

        // we don't know how many there will be since stuff like truss are unlimited bulk. so this is a list
        private List<RequiredRecipeMaterial> _requiredMaterials;

        private ResultBlueprintStaticPrefab _resultStaticPrefab;

        /// <summary>
        /// False by default, so a blueprint is shown unless Hidden is set.
        /// </summary>
        private bool _hidden;

        public Blueprint()
        {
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

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// Returns the stored list itself, so adding to it changes this blueprint's materials.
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

        /// <summary>
        /// Holds only the prefab type, wrapped in a ResultBlueprintStaticPrefab.
        /// </summary>
        public ResultBlueprintStaticPrefab ResultStaticPrefab
        {
            get
            {
                return _resultStaticPrefab;
            }

            set
            {
                _resultStaticPrefab = value;
            }
        }

        public bool Hidden
        {
            get
            {
                return _hidden;
            }

            set
            {
                _hidden = value;
            }
        }
    }
}
