/*
 * Defines the Bone organic material on the bone sprite, stackable as BONE.
 */
namespace SignsOfLife.Entities.Items.Materials
{
    internal class MaterialBone : OrganicMaterial
    {
        public MaterialBone()
            : base("bone")
        {
            Name = "Bone";
            Description = "Hard and dense connective tissue.";
            Stackable = true;
            NewInventoryItemType = InventoryItemType.BONE;
        }
    }
}
