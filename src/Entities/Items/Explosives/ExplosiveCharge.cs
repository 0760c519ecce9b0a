/*
 * Bomb that cannot be ignited and that, on exploding, adds a sound and a large blast decal to the
 * base explosion.
 */
using SignsOfLife.Audio;

namespace SignsOfLife.Entities.Items.Explosives
{
	internal class ExplosiveCharge : Bomb
	{
		public ExplosiveCharge ()
			: base ("explosive_charge")
		{
			Name = "Explosive Charge";
			Description = "A hunk of volatile explosives";
			Category = "Explosive";
			ProjectileCollisions = true;
			NewInventoryItemType = InventoryItemType.EXPLOSIVE_CHARGE;
		}

		public override bool CanIgnite ()
		{
			return false;
		}

		public override void Explode ()
		{
			base.Explode ();
			AudioHandler.PlayPositionalSoundFX ("WoodBombExplode", CurGlobalCenter);
			// The decal is skipped when the charge has no map.
			if (_map != null) {
				_map.AddDecal ("blast_large", CurGlobalCenter, 8000, 6000, 0);
			}
		}
	}
}
