/*
 * Egg bomb with a hidden fuse of 250 that starts when any player comes within 100, and that
 * explodes at once when damaged; it has no arming delay. Explode shakes the local player's screen
 * by distance, blasts and removes the egg if it is in the world, plays a sound and, on the host,
 * drops a brown egg.
 */
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using SignsOfLife.Maps;
using SignsOfLife.Audio;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Explosives
{
	internal class MechingtonBroodExplosiveEgg : Bomb
	{
		public MechingtonBroodExplosiveEgg ()
			: base ("mechington_eggBomb")
		{
			Name = "This is some kind of egg shaped explosive.";
			Description = "This is some kind of egg shaped explosive.";
			Category = "Explosive";
			ProjectileCollisions = true;
			NewInventoryItemType = InventoryItemType.MECHINGTON_BROOD_EXPLOSIVE_EGG;
			AllowManualPickup = false;

			_fuseTime = 250;
			_displayFuse = false;
		}

		public override void Damage (Vector2 position, int pickPower)
		{
			base.Damage (position, pickPower);

			if (!IsDead) {
				Explode ();
			}
		}

		public override void DamagedByProjectile (DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, DamageType damageType)
		{
			base.DamagedByProjectile (entityDamager, projectile, collisionPoint, damageType);

			if (!IsDead) {
				Explode ();
			}
		}

		public override void Update (GameTime gameTime, Map map)
		{
			base.Update (gameTime, map);

			if (!_fuseStarted) {
				// With no break, each player in range during that frame plays the beep and the
				// light again.
				foreach (PlayerEntity player in map.Players) {
					if (GeomUtils.isWithin (player.CurGlobalCenter, CurGlobalCenter, 100)) {
						AudioHandler.PlayPositionalSoundFX ("brood_egg_detonation_beep", CurGlobalCenter);
						ParticleHandler.TriggerManagedOnce ("ParticleEffects/bm_mk2_brood_egg_light", CurGlobalCenter + new Vector2 (0, 2), ParticleDepth.OVER_LIGHTING);
						_fuseStarted = true;
					}
				}
			}
		}

		public override void Explode ()
		{
			float distance = GeomUtils.distance (SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter);

			if (distance < 800) {
				// A distance of 400 gives factor 0.5 and strength 12.5, while 800 or more gives no
				// shake.
				float screenShakeO = 1 - distance / 800f;
				CameraHandler.ShakeScreen (25 * screenShakeO, 1000);
			}

			// The sound and the host-only drop below still run when the egg is not in the world.
			if (IsInWorld) {
				ParticleHandler.TriggerManagedOnce ("ParticleEffects/bm_mk2_brood_egg_explosion", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
				_map.BetterExplosion (CurGlobalCenter, 8, 4, false);
				_map.RemoveItemFromWorld (this);
				IsDead = true;
			}

			AudioHandler.PlayPositionalSoundFX ("brood_egg_explode", CurGlobalCenter);

			if (NetworkUtils.IsHost) {
				// Only the host spawns the drop, which is centered on the blast by subtracting
				// half the item size.
				InventoryItem item = InventoryItemHandler.GetNewItemByItemType (InventoryItemType.BROWN_EGG);
				_map.PopItemAt (CurGlobalCenter.X - item.Width / 2, CurGlobalCenter.Y - item.Height / 2, item, 7, 12);
			}
		}
	}
}
