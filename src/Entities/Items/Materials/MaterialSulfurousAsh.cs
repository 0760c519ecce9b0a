/*
 * A stackable material that also works as ammunition, because every instance hands the Ammo base
 * the same SulfurCloud projectile object.
 */
using System.ComponentModel;
using SignsOfLife.Entities;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using Microsoft.Xna.Framework;

namespace SignsOfLife.Entities.Items.Materials
{
	internal class MaterialSulfurousAsh : Ammo
	{
		private const string _itemTextureName = "sulfurous_ash";

		/// <summary>
		/// Because the field is static, this projectile is built only once for the type, from zero
		/// values and a null argument, and then shared by every instance.
		/// </summary>
		private static Projectile _projectileObject = new SulfurCloud(0, 0, Vector2.Zero, null);

		public MaterialSulfurousAsh() : base("sulfurous_ash", _projectileObject)
		{
			Name = "Sulfurous Ash";
			Description = "A processed form of sulfur.";
			Stackable = true;
			NewInventoryItemType = InventoryItemType.SULFUROUS_ASH;
		}

	}
}
