/*
 * Egg bomb that arms 3000 ms after entering a map, then starts its fuse of 250 when a player or a
 * suitable mob comes close, and explodes at once when damaged. Arming swaps in the armed sprite
 * and plays a sound. Explode shakes the local player's screen by distance, blasts and removes the
 * egg if it is in the world, and on the host drops a brown egg.
 */
using SignsOfLife.Utils;
using Microsoft.Xna.Framework;
using SignsOfLife.Particles;
using SignsOfLife.Maps;
using SignsOfLife.Audio;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Explosives
{
	internal class BroodpackEgg : Bomb
	{
		private double _armTimeRemainingMS;
		public bool _armed;
		private int _maxArmTimeMS = 3000;
		private Rectangle _armedSpriteBounds;

		public BroodpackEgg ()
			: base ("broodpack_bomb_unarmed")
		{
			Name = "Broodpack Egg";
			Description = "This is some kind of egg shaped explosive.";
			Category = "Explosive";
			ProjectileCollisions = true;
			NewInventoryItemType = InventoryItemType.BROODPACK_EGG;
			AllowManualPickup = false;
			_armTimeRemainingMS = _maxArmTimeMS;
			IsAmmo = true;
			_armedSpriteBounds = ContentHandler.GetItemTextureBounds ("broodpack_bomb");

			_fuseTime = 250;
			_displayFuse = false;
		}

		public override void AddedToMap (Map map, bool activateChunk)
		{
			base.AddedToMap (map, activateChunk);
			// Arming restarts whenever the egg is placed, so a re-added egg waits the full 3000 ms
			// again.
			_armTimeRemainingMS = _maxArmTimeMS;
		}

		public override void Damage (Vector2 position, int pickPower)
		{
			base.Damage (position, pickPower);

			// The egg explodes only if it is not already dead after the base handling.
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

			if (_armTimeRemainingMS > 0) {
				_armTimeRemainingMS -= gameTime.ElapsedGameTime.TotalMilliseconds;

				// The countdown stops once it reaches zero or below, so arming and its sound
				// happen once per placement.
				if (_armTimeRemainingMS <= 0) {
					AudioHandler.PlayPositionalSoundFX ("xenoid_lobber_attach", CurGlobalCenter);
					SetSpriteBounds (_armedSpriteBounds);
					_armed = true;
				}
			}

			// detect if player is nearby, start fuse if so
			if (_armed && !_fuseStarted) {
				foreach (PlayerEntity player in map.Players) {
					// The first player within 80 starts the fuse and ends the search, and mobs are
					// then not checked.
					if (GeomUtils.isWithin (player.CurGlobalCenter, CurGlobalCenter, 80)) {
						AudioHandler.PlayPositionalSoundFX ("brood_egg_detonation_beep", CurGlobalCenter);
						ParticleHandler.TriggerManagedOnce ("ParticleEffects/bm_mk2_brood_egg_light", CurGlobalCenter + new Vector2 (0, 2), ParticleDepth.OVER_LIGHTING);
						_fuseStarted = true;
						break;
					}
				}

				// this could be costly for the client to do, consider an optimization
				if (!_fuseStarted && CurChunk != null) {
					foreach (LivingEntity mob in CurChunk.NearbyMobs) {
						// Only the first valid mob within 1000 is examined, since the break below
						// runs whether or not it started the fuse.
						if (mob.IsValidTarget () && GeomUtils.isWithin (mob.CurGlobalCenter, CurGlobalCenter, 1000)) {
							Vector2 aimDirection = GeomUtils.angleRadToVector (GeomUtils.getAimAngleRad (CurGlobalCenter, mob.CurGlobalCenter));
							Vector2 aimStart = CurGlobalCenter + (aimDirection * 32);
							// The fuse starts if the mob is within 60, or if its body covers the
							// point 32 pixels from the egg toward it; a mob 100 to the right must
							// cover the point 32 to the right.
							if (GeomUtils.isWithin (mob.CurGlobalCenter, CurGlobalCenter, 60) || mob.IsAtPointSemiOptimized (aimStart)) {
								AudioHandler.PlayPositionalSoundFX ("brood_egg_detonation_beep", CurGlobalCenter);
								ParticleHandler.TriggerManagedOnce ("ParticleEffects/bm_mk2_brood_egg_light", CurGlobalCenter + new Vector2 (0, 2), ParticleDepth.OVER_LIGHTING);
								_fuseStarted = true;
							}
							break;
						}
					}
				}
			}
		}

		public override void Explode ()
		{
			float distance = GeomUtils.distance (SpaceGame._playerEntity.CurGlobalCenter, CurGlobalCenter);

			if (distance < 800) {
				// Shake falls off linearly: at distance 200 the factor is 0.75, giving strength
				// 18.75 for 1000 ms.
				float screenShakeO = 1 - distance / 800f;
				CameraHandler.ShakeScreen (25 * screenShakeO, 1000);
			}

			// The sound and the host drop below run even when the egg is no longer in the world.
			if (IsInWorld) {
				ParticleHandler.TriggerManagedOnce ("ParticleEffects/bm_mk2_brood_egg_explosion", CurGlobalCenter, ParticleDepth.OVER_LIGHTING);
				_map.BetterExplosion (CurGlobalCenter, 6, 3, false);
				_map.RemoveItemFromWorld (this);
				IsDead = true;
			}

			AudioHandler.PlayPositionalSoundFX ("brood_egg_explode", CurGlobalCenter);

			if (NetworkUtils.IsHost) {
				InventoryItem item = InventoryItemHandler.GetNewItemByItemType (InventoryItemType.BROWN_EGG);
				// Subtracting half the item's size centers the dropped brown egg on the blast.
				_map.PopItemAt (CurGlobalCenter.X - item.Width / 2, CurGlobalCenter.Y - item.Height / 2, item, 7, 12);
			}
		}
	}
}
