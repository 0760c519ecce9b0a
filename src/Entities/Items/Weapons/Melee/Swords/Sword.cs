namespace SignsOfLife.Entities.Items.Weapons.Melee.Swords
{
    /// <summary>
    /// A bladed one-handed swing with the sword animation set.
    /// </summary>
    abstract class Sword : MeleeWeapon
    {
        public Sword(string itemName, string itemTextureName, string heldTextureName, string collisionBoneName) : base(itemName, itemTextureName, collisionBoneName)
        {
            IsBladed = true;
            LoadSwingAnimationSet("Animations/Weapons/Melee/Sword/", "sword", heldTextureName, itemName);
        }
    }
}
