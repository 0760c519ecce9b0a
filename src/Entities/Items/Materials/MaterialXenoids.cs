/*
 * Defines steel and tin rivets as stackable ammo built on the Arrow projectile class rather than
 * Material. Each keeps its name in a static field because the base constructor call cannot read
 * instance members, and then assigns the same name to Name.
 */
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;

namespace SignsOfLife.Entities.Items.Materials
{
    /// <summary>
    /// Steel rivet; passes the sprite key "rivet_steel" and its static name to Arrow, then flags
    /// itself with IsAmmo.
    /// </summary>
    class MaterialRivetSteel : Arrow
    {
        static string _name = "Steel Rivet";

        public MaterialRivetSteel() : base("rivet_steel", _name)
        {
            this.Name = _name;
            this.Description = "A small steel fastener.";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.RIVET_STEEL;
            this.IsAmmo = true;
        }
    }

    /// <summary>
    /// Tin rivet, set up the same way as the steel rivet but with the "rivet_tin" sprite and the
    /// RIVET_TIN type.
    /// </summary>
    class MaterialRivetTin : Arrow
    {
        static string _name = "Tin Rivet";
        public MaterialRivetTin() : base("rivet_tin", _name)
        {
            this.Name = _name;
            this.Description = "A small tin fastener";
            this.Stackable = true;
            this.NewInventoryItemType = InventoryItemType.RIVET_TIN;
            this.IsAmmo = true;
        }
    }
}
