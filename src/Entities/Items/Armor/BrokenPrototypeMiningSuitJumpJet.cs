/*
 * A back-armor item sharing one stripped texture for both genders; its constructor reserves a
 * particle ID, and it defines no equip or update behaviour of its own.
 */
using SignsOfLife.Particles;
namespace SignsOfLife.Entities.Items.Armor
{
    internal class BrokenPrototypeMiningSuitJumpJet : BackArmor
    {
        private static string _textureName = "h_mining_back_stripped", _femaleTextureName = "h_mining_back_stripped";

        public BrokenPrototypeMiningSuitJumpJet() : base(_textureName, _femaleTextureName, "Broken Prototype Mining Suit Jumpjet")
        {
            NewInventoryItemType = InventoryItemType.BROKEN_PROTOTYPE_MINING_SUIT_JUMPJET;
            _pID = ParticleHandler.GetNextParticleID();
        }

        private int _pID;
    }
}
