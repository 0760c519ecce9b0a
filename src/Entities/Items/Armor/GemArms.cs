/*
 * Defines the gem arm armor as an ArmArmor configured entirely from static name and texture
 * constants, using one upper-arm texture for both front and back arms plus a separate female
 * texture.
 */
using System.Runtime.Serialization;

namespace SignsOfLife.Entities.Items.Armor
{
    [DataContract(Name = "GemArms", Namespace = "")]
    internal class GemArms : ArmArmor
    {
        private static string _itemName = "Gem Arms";
        private static InventoryItemType _itemType = InventoryItemType.GEM_ARMS;
        private static string _textureName = "jewel_arms";
        private static string _frontUpperArmTextureName = "jewel_upperarm";
        private static string _backUpperArmTextureName = "jewel_upperarm";
        private static string _femaleFrontUpperArmTextureName = "jewel_upperarm_female";
        private static string _femaleBackUpperArmTextureName = "jewel_upperarm_female";

        /// <summary>
        /// The base constructor receives the icon texture, display name and four upper-arm textures
        /// in that order; only the inventory item type is set here afterward.
        /// </summary>
        public GemArms()
            : base(_textureName, _itemName, _frontUpperArmTextureName, _backUpperArmTextureName,
                _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName)
        {
            NewInventoryItemType = _itemType;
        }
    }
}
