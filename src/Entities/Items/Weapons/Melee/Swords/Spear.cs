namespace SignsOfLife.Entities.Items.Weapons.Melee.Swords
{
    /// <summary>
    /// A bladed thrusting weapon: long reach, and the player stands still while thrusting.
    /// </summary>
    abstract class Spear : MeleeWeapon
    {
        public Spear(string itemName, string itemTextureName, string heldTextureName, string collisionBoneName) : base(itemName, itemTextureName, collisionBoneName)
        {
            IsBladed = true;
            BlocksMovementWhileAttacking = true;
            LoadSwingAnimationSet("Animations/Weapons/Melee/Spear/", "spear", heldTextureName, itemName);
        }
    }
}
