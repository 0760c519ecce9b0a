/*
 * Gives every gun its shared behaviour as a HeldItem. The constructor copies per-gun stats from
 * the gun config. Update runs each frame: it advances the fire and burst timers, moves
 * HandlingPercent toward a limit set by crouching and movement, and trims the clip to the ammo the
 * player still holds. PrimaryAttackUpdate fires once the fire timer passes the delay. It works out
 * where the bullet spawns, takes a round from the clip, sets a temporary spread from handling,
 * calls the subclass Fire hook, consumes inventory ammo, sends the shot over the network and
 * applies kick. Reloading is requested over the network and finished by ReloadEnd, and DrawHolding
 * draws the gun in layers around the player body.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Newtonsoft.Json;
using Demina;

using SignsOfLife.Utils;
using SignsOfLife.XML;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems.Guns;
using SignsOfLife.Particles;
using SignsOfLife.Maps;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.HeldItems.Guns
{

	//Base class for all guns (also a Held item), holds all gun related properties
	class Gun : HeldItem
	{
		//----------------------------------------------------------------------
		/*
		 * Start - CLASS VARIABLES
		 */
		//----------------------------------------------------------------------
		private Vector2 _bulletSpawnOffset = new Vector2(0, 0);
		/// <summary>
		/// Starting value only; PrimaryAttackUpdate overwrites it during each shot and then
		/// restores it.
		/// </summary>
		private double _spread = 0.02454369260617026;

		private float _reloadSpeed = 0;
		
		public float MinSpread = 0.010f;
		public float MaxSpread = 0.25f;
		public float AltMinSpread = 0.010f;
		public float AltMaxSpread = 0.25f;
		public float HandlingSpeed = 1.0f;
		/// <summary>
		/// Aiming steadiness, held between 0 and 1 by the clamps in Update and PrimaryAttackUpdate;
		/// each shot lowers it and Update raises it again, and it is passed to HeldItem.GetSpread
		/// to choose spread between MinSpread and MaxSpread.
		/// </summary>
		public float HandlingPercent = 0;
		public float KickVal = 1f;
		public float AltKickVal = 1f;
		public float MovementAimingPenalty = 1f;

		public float BurstIntervalDelay = 0;
		public float AltBurstIntervalDelay = 0;

		private int _clipSize = 1;
		public float GunDamageModifier = 1f;		// Amount to modify bullet damage of all bullets from this gun
		public float AltGunDamageModifier = 1f;		// Amount to modify bullet damage of all bullets from this gun

		public bool RecoilOnFire = false;
		public bool AltRecoilOnFire = false;

		protected Texture2D _gunTexture;
		protected TextureDictionary _gunDictionary;

		protected static StringBuilder _stringBuilder = new StringBuilder();

		private int _ammoInClip = 0;
		/// <summary>
		/// Counts down by elapsed milliseconds in Update with no lower clamp, so it can go
		/// negative.
		/// </summary>
		public float _curBurstIntervalDelayMS = 0;
		protected bool _hasAltFire = false;
		public float ChargeTime = 0;
		public float AltChargeTime = 0;

		/// <summary>
		/// Total ammo of CurAmmoType as reported by GetAmmoRemaining, refreshed in Update.
		/// </summary>
		protected int _curAmmoCount; //Updated each frame for ease of access


		/*
		 * End - MEMBER VARIABLES
		 */
		//----------------------------------------------------------------------

		private static string _compiledInventoryTexturePath = "SpriteSheets/InventorySpriteSheet";
		
		public Gun(string name, string gunItemTextureName) : base(0, 0, ContentHandler.GetTexture(_compiledInventoryTexturePath), ContentHandler.GetItemTextureBounds(gunItemTextureName))
		{
			Name = name;

			// When no config entry exists for this name, every stat keeps the field default
			// declared above.
			GunData gunData = Config.GetGunConfigData(name);
			if (gunData != null)
			{
				Description = gunData.Description;
				ClipSize = gunData.ClipSize;
				MinDamage = gunData.MinDamage;
				MaxDamage = gunData.MaxDamage;
				MinSpread = gunData.MinSpread;
				MaxSpread = gunData.MaxSpread;
				AltMinSpread = gunData.AltMinSpread;
				AltMaxSpread = gunData.AltMaxSpread;
				HandlingSpeed = gunData.HandlingSpeed;
				KickVal = gunData.Kick;
				AltKickVal = gunData.AltKick;
				FireDelay = gunData.FireDelay;
				AltFireDelay = gunData.AltFireDelay;
				MovementAimingPenalty = gunData.MovementAimingPenalty;
				Weight = gunData.Weight;
				BurstIntervalDelay = gunData.BurstIntervalDelay;
				AltBurstIntervalDelay = gunData.AltBurstIntervalDelay;
				RecoilOnFire = gunData.RecoilOnFire;
				AltRecoilOnFire = gunData.AltRecoilOnFire;
				GunDamageModifier = gunData.GunDamageModifier;
				AltGunDamageModifier = gunData.AltGunDamageModifier;
				ChargeTime = gunData.ChargeTime;
				AltChargeTime = gunData.AltChargeTime;

				// Load any special data like EnergyWeapon's EnergyCostPerShot or Shotgun's NumPellets
				if (this is Items.HeldItems.Guns.EnergyWeapon)
					(this as Items.HeldItems.Guns.EnergyWeapon).EnergyCostPerShot = gunData.EnergyCostPerShot;
				else if (this is Shotgun)
					(this as Shotgun).NumPellets = gunData.NumPellets;
			}

			// These are set whether or not config data was found.
			Category = "Ranged";
			DisplayHUDAmmo = true;

			_validTinkerTypes = new List<TinkerType>() { TinkerType.ACCURACY, TinkerType.DAMAGE, TinkerType.RATE_OF_FIRE };
			CanHue = true;
		}

		/// <summary>
		/// Zeroing the fire timer means a freshly selected gun waits one full fire delay before its
		/// first shot.
		/// </summary>
		public override void Reset()
		{
			//Reset the animation
			StartHoldAnimation();

			//Reset the firing timer for smooth fire rate transitions among multiple guns
			_curFireTime = 0;
		}

		protected override void KeyframeTriggerEvent(Object sender, KeyframeTriggerEventArgs e)
		{
			// Maps animation keyframe trigger names to reload sounds at the player's center;
			// trigger strings not listed here are ignored.
			if (e.TriggerString == "insertShell")
				Audio.AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
			else if (e.TriggerString == "chamberRound")
				Audio.AudioHandler.PlayPositionalSoundFX("lever_action_rifle_reload", _curPlayerEntity.CurGlobalCenter);
			else if (e.TriggerString == "pullBolt")
				Audio.AudioHandler.PlayPositionalSoundFX("rifle_reload", _curPlayerEntity.CurGlobalCenter);
			else if (e.TriggerString == "insertClip")
				Audio.AudioHandler.PlayPositionalSoundFX("loadshell", _curPlayerEntity.CurGlobalCenter);
		}

		protected override void LoadAnimations()
		{
		}

		public override void Equipped(PlayerEntity playerEntity)
		{
			// Only the local player auto-reloads an empty gun on equip; remote copies get their
			// clip count from network state.
			base.Equipped(playerEntity); //Change our transforms

			//Start to reload if we need to
			if (_curPlayerEntity == SpaceGame._playerEntity)
				if (AmmoInClip <= 0)
					Reload();
		}

		public override string GetAmmoDisplayString()
		{
			if (HUDAmmoDisplayOverrideString != null)
				return HUDAmmoDisplayOverrideString;

			// GetAmmoRemaining appears to count the rounds already in the clip, so the clip is
			// subtracted below. Example: 5 in clip and 30 in total shows "5 : 25".
			int ammoRemaining = 0;
			// With no valid ammo type the clip size stands in as the total.
			if (CurAmmoType != InventoryItemType.ZZZ_INVALID)
				ammoRemaining = GetAmmoRemaining(CurAmmoType);
			else
				ammoRemaining = ClipSize;

			if (ClipSize > 0)
			{
				_stringBuilder.Clear();
				_stringBuilder.Append(AmmoInClip).Append(" : ").Append( ammoRemaining - AmmoInClip);
				return _stringBuilder.ToString();
			}

			// Guns with a clip size of 0 or less show a single total with no clip split.
			return ammoRemaining.ToString();
		}

		// Requests a reload for the local player by sending the reload action over the network.
		public virtual void Reload()
		{
			// Does nothing on remote copies; the reload itself happens when the action comes back
			// through PerformWeaponAction.
			if (_curPlayerEntity == SpaceGame._playerEntity)
				SteamNetworkClient.SendPlayerWeaponAction(_curPlayerEntity, WeaponAction.RELOAD);
		}

		// Fills the clip from the remaining ammo of the local player.
		public virtual void ReloadEnd()
		{
			if (_curPlayerEntity == SpaceGame._playerEntity)
			{
				// Ammo not already loaded. Example: ClipSize 10, AmmoInClip 3, total 8 gives 5
				// spare and a need of 7, so the clip ends at 8; with a total of 20 the clip fills
				// to 10.
				int ammoRemaining = GetAmmoRemaining(CurAmmoType) - AmmoInClip;
				if (ammoRemaining > 0)
				{
					int reloadAmount = ClipSize - AmmoInClip;
					if (ammoRemaining >= reloadAmount)
						AmmoInClip = ClipSize;
					else
						AmmoInClip += ammoRemaining;
				}
			}
		}
		public virtual bool ShowCrosshairCircle()
		{
			return false;
		}

		public virtual float GetCurChargePercent()
		{
			return 0;
		}

		public override void DrawHolding(SpriteBatch spriteBatch, Vector2 screenGameFieldPosition, Vector2 drawPosition, bool isFlipped, AnimationPlayer holdAnimationPlayer, PlayerEntity playerEntity, Texture2D manCompiledTexture)
		{
			TextureBounds upperArmBounds = GetUpperArmTextureBounds(playerEntity);
			TextureBounds forearmBounds = GetForearmTextureBounds(playerEntity);
			TextureBounds handBounds = GetHandTextureBounds(playerEntity);

			// The front upper-arm bone's position in the current body animation frame places the
			// shoulder that the gun rotates around.
			int upperArmBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
			Vector2 upperArmPosDiff = playerEntity._animationPlayer.BoneTransformations[upperArmBoneIndex].Position;

			Vector2 mouseWorldCoords = new Vector2(GameInput._currentMouseState.X, GameInput._currentMouseState.Y);
			float holdRotation = playerEntity.HoldRotation;
			Vector2 shoulderWorldCoords;
			// The bone offset is mirrored on X to match the side the player faces.
			if (isFlipped)
				shoulderWorldCoords = new Vector2(drawPosition.X + upperArmPosDiff.X, drawPosition.Y + upperArmPosDiff.Y);
			else
				shoulderWorldCoords = new Vector2(drawPosition.X - upperArmPosDiff.X, drawPosition.Y + upperArmPosDiff.Y);

			// Scale on X by -1 when not flipped, rotate by the aim angle, then move to the
			// shoulder. Every batch below uses this matrix combined with the camera, so the gun,
			// the arms and the overlay draw in shoulder space.
			Matrix worldRotation = Matrix.CreateScale(1f * (!isFlipped ? -1 : 1), 1f, 1f) * Matrix.CreateRotationZ(holdRotation) *
							Matrix.CreateTranslation(shoulderWorldCoords.X, shoulderWorldCoords.Y, 0);

			///Drawing held item above the body (depending on if its set to _hidesBackArm)
			if (_hidesBackArm)
			{
				spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, Graphics.ColorShader, worldRotation * SpaceGame.GetCamera().get_transformation());
				playerEntity.DrawEquippedBackArm(spriteBatch, this);

				//Everything above player head
				if (!_inFrontOfPlayer)
				{
					// The hue tint is set on the shared color shader just before the gun is drawn
					// and cleared right after, so the arms and the body drawn with the same shader
					// are not tinted.
					if (CanHue && HueColor != Color.Transparent)
					{
						Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
						Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
					}

					DrawHeldItem(spriteBatch);

					if (CanHue && HueColor != Color.Transparent)
					{
						Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
						Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
					}
				}
				//Not drawing everything above the head, we will leave the default end of the spritebatch for the bottom drawing
				spriteBatch.End();
			}
			else
			{
				if (!_inFrontOfPlayer)
				{
					spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, Graphics.ColorShader, worldRotation * SpaceGame.GetCamera().get_transformation());
					if (CanHue && HueColor != Color.Transparent)
					{
						Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
						Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
					}
					DrawHeldItem(spriteBatch);

					if (CanHue && HueColor != Color.Transparent)
					{
						Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
						Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
					}
					//Not drawing everything above the head, we will leave the default end of the spritebatch for the bottom drawing
					spriteBatch.End();
				}
			}
			//Drawing body
			playerEntity.DrawPlayer(spriteBatch, screenGameFieldPosition, !_hidesBackArm, !_hidesFrontArm);

			//Calculate held item positions for drawing
			CalculateHeldItemPositions(holdAnimationPlayer);

			///Drawing Held Item below body
			spriteBatch.Begin(SpriteSortMode.FrontToBack, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, Graphics.ColorShader, worldRotation * SpaceGame.GetCamera().get_transformation());

			//Denoting itemy in front spot
			if (_inFrontOfPlayer)
			{
				if (CanHue && HueColor != Color.Transparent)
				{
					Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
					Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
				}
				DrawHeldItem(spriteBatch);

				if (CanHue && HueColor != Color.Transparent)
				{
					Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
					Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
				}
			}

			playerEntity.DrawEquippedFrontArm(spriteBatch, this);
			DrawGunOver(spriteBatch, playerEntity);
			spriteBatch.End();
		}

		// This will generate a streak of 3-4 orange spurts flaring at random angles around the pointing angle of the gun
		// Must be explicitly called by any gun that wishes to delegate a flash - if a gun does this please call it at the finish of every Fire() override
		protected virtual void MuzzleFlash(Map map, Vector2 bulletSpawnLocation, float firedPointAngle)
		{
			// Next's upper bound is exclusive, so this gives 3 or 4 flashes.
			int numFlashes = MathUtils.random.Next(3, 5);
			for (int i = 0; i < numFlashes; i++)
			{
				float randomAngleRange = 35;
				// A uniform offset of NextDouble times 35 minus 17.5 degrees, so each flash lands
				// within 17.5 degrees either side of the aim.
				float randomAngle = (float)GeomUtils.DegreeToRadian((float)(MathUtils.random.NextDouble() * randomAngleRange) - (randomAngleRange / 2));

				MuzzleFlashParticle flash = new MuzzleFlashParticle(
					bulletSpawnLocation,
					firedPointAngle + randomAngle,
					new Vector2(0.5f, 0.5f),
					75);

				// Adds dynamic light at the muzzle once per flash, not once per shot.
				map.NaiveLightRadiusDynamic(bulletSpawnLocation, 5);
				flash.Color = Color.Orange;
				map.AboveLightingManualParticles.Add(flash);
			}
		}

		protected virtual void DrawGunOver(SpriteBatch spriteBatch, PlayerEntity playerEntity)
		{
		}

		public virtual void PlayFireAnimation(PlayerEntity playerEntity)
		{
			_holdAnimationPlayer.TransitionToAnimation("fire", .01f);
		}

		public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
		{
			// Only the local player runs firing logic; other players' shots arrive through the
			// network send below.
			if (playerEntity != SpaceGame._playerEntity)
				return;

			if (_curFireTime < _fireDelay)
				return;

			// A blocked attack still resets the timer, so the next attempt waits a full fire
			// delay.
			if (!AllowAttack(playerEntity))
			{
				_curFireTime = 0;
				return;
			}

			Map map = playerEntity.GetMap();
			_curFireTime = 0;

			PlayFireAnimation(playerEntity);

			// Bullets spawn relative to the front upper-arm bone in world coordinates.
			Vector2 originalPos = _curPlayerEntity.GetGlobalBonePosition("man_upperarm_front");
			float holdRotation = playerEntity.HoldRotation;

			// The offset is mirrored on X when flipped and always on Y, then rotated by the aim,
			// and the arm position is added below.
			Matrix worldRotation = Matrix.CreateScale(1f * (playerEntity.IsFlipped ? -1 : 1), -1f, 1f) *
							Matrix.CreateRotationZ(holdRotation);

			Matrix worldTransformation = Matrix.CreateTranslation(originalPos.X, originalPos.Y, 0);

			Vector2 bulletSpawnLocation = Vector2.Transform(BulletSpawnOffset, worldRotation);

			// The Rotation of a bullet fired from an item will be determined by the held item.
			if (!playerEntity.IsFlipped)
				holdRotation = -(float)(Math.PI - holdRotation);

			bulletSpawnLocation.X += originalPos.X;
			bulletSpawnLocation.Y += originalPos.Y;

			// The clip is lowered before Fire, so Fire overrides see the count after this shot.
			AmmoInClip -= 1;

			// Spread is swapped to a handling-based value only while Fire and the network send
			// run, then put back.
			double originalSpread = Spread;

			Spread = HeldItem.GetSpread(MinSpread, MaxSpread, HandlingPercent, playerEntity.LivingEntityStatusEffects.AccuracyModifier, 1);
			if (RecoilOnFire)
				RecoilPosture = true;

			PlayFireSoundFX(playerEntity);
			Fire(playerEntity, map, bulletSpawnLocation, holdRotation);
			// Takes one round of CurAmmoType from the inventory by default.
			ConsumeAmmo();

			SteamNetworkClient.SendPlayerGunFire(playerEntity, map, bulletSpawnLocation, holdRotation);

			Spread = originalSpread;

			// Kick lowers handling by a quarter of KickVal per shot. Example: with KickVal 1, four
			// shots in a row take 1.0 to 0 before Update recovers it.
			HandlingPercent -= 0.25f * KickVal;
			if (HandlingPercent < 0)
				HandlingPercent = 0;
        }

		protected void ConsumeAmmo(int amount = 1)
		{
			RemoveAmmo(CurAmmoType, amount);
		}
		// Optional override for Held Items to play alternative fire sounds.
		protected virtual void PlayFireSoundFX(PlayerEntity playerEntity)
		{
		}

		public override void PrimaryAttackStart(PlayerEntity playerEntity)
		{
			base.PrimaryAttackStart(playerEntity);

			if (_curPlayerEntity == SpaceGame._playerEntity)
			{
				// Only when both the clip and the inventory lack the current type does it look for
				// another usable ammo type.
				if (!(HasAmmoInInventoryOrClip(playerEntity)))
				{
					// If we did not have enough ammo in this clip, find a new ammo type and reload
					foreach (InventoryItemType ammoType in PossibleActualAmmoType)
					{
						if (GetAmmoRemaining(ammoType) > 0)
						{
							SetAmmo(ammoType);
							Reload();
							return;
						}
					}

					// We did not have any ammo, DRY FIRE.
					Audio.AudioHandler.PlayPositionalSoundFX("gun_dry_fire", playerEntity.CurGlobalCenter);
				}
            }
		}

		/// <summary>
		/// Same test as AllowAttack but without calling OutOfAmmo, so it can be asked without side
		/// effects.
		/// </summary>
		protected virtual bool HasAmmoInInventoryOrClip(PlayerEntity playerEntity)
		{
			if (AmmoInClip > 0)
				return true;

			if (GetCombinedAmmo(playerEntity, CurAmmoType) == null)
				return false;

			return true;
		}

		protected bool AllowAttack(PlayerEntity playerEntity, Vector2 bulletSpawnPosition)
		{
			// Refuses the shot when the map reports no line of sight between the player's center
			// and the spawn point, before checking ammo.
			if (!playerEntity.Map.IsLineOfSight(playerEntity.CurGlobalCenter, bulletSpawnPosition, null, false))
				return false;

			return AllowAttack(playerEntity);
		}

		protected override bool AllowAttack(PlayerEntity playerEntity)
		{
			if (AmmoInClip > 0)
				return true;

			// A null combined-ammo result counts as no ammo; OutOfAmmo is called as part of the
			// refusal.
			if (GetCombinedAmmo(playerEntity, CurAmmoType) == null)
			{
				OutOfAmmo();
				return false;
			}

			return true;
        }


		//Used to add the projectile to the map - enables easy setting of gun damage, instead of overriding each fire event
		public virtual void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
		{
		}

		/// <summary>
		/// Creates the projectile for the given ammo type and adds it to the map; ammo types not
		/// listed add nothing.
		/// </summary>
		protected virtual void AddProjectileToWorld(InventoryItemType ammoType, Map map, Vector2 bulletSpawnLocation, float bulletRotation, PlayerEntity shootingPlayer, float gunDamageModifier)
		{
			switch (ammoType)
			{
				case InventoryItemType.AMMO_9MM:
					EntityHandler.AddTopProjectile(map, new Round_9mm(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_9MM_HIGHVELOCITY:
					EntityHandler.AddTopProjectile(map, new Round_9mmHighVelocity(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_9MM_RICOCHET:
					EntityHandler.AddTopProjectile(map, new Round_9mmRicochet(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_CRAWLER_DART:
					//Note the rotation adjustment for the dart
					EntityHandler.AddBottomProjectile(map, new CrawlerDart(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation - (float)(Math.PI / 2), shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_357:
					EntityHandler.AddTopProjectile(map, new Round_357(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_308:
					EntityHandler.AddTopProjectile(map, new Round_308(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_556:
					EntityHandler.AddTopProjectile(map, new Round_556(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_45ACP:
					EntityHandler.AddTopProjectile(map, new Round_45ACP(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_22LR:
					EntityHandler.AddTopProjectile(map, new Round_22LR(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
				case InventoryItemType.AMMO_700:
					EntityHandler.AddTopProjectile(map, new Round_700(bulletSpawnLocation.X, bulletSpawnLocation.Y, 5, 5, bulletRotation, shootingPlayer, gunDamageModifier));
					break;
			}
        }

		public override void Update(GameTime gameTime, Map map, PlayerEntity playerEntity)
		{
			// Base typically handles updating the animation player.
			base.Update(gameTime, map, playerEntity);
			
			// Update MS of our burst delay timer.
			_curBurstIntervalDelayMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

			// Update the fire timer for this gun.
			_curFireTime += gameTime.ElapsedGameTime.Milliseconds;

			// This handling doubles the handling recovery rate if the player is crouched.
			float fireHandling = 1.0f;
			// Crouching doubles recovery, but only in the branch below where the player is nearly
			// still.
			if (_curPlayerEntity.isCrouched)
				fireHandling = 2.0f;

			// Get our absolute dx and dy:
			double playerDX = Math.Abs(_curPlayerEntity.VelX);
			double playerDY = Math.Abs(_curPlayerEntity.VelY);

			// Sum of the absolute velocities, a rough measure of how much the player is moving.
			double playerMovSqrt = playerDX + playerDY;

			if (playerMovSqrt > 2)
			{
				// The higher dx and dy is, the lower this will be.
				double movementHandling = 1 - (playerMovSqrt / 12) * MovementAimingPenalty;

				if (movementHandling < 0)
					movementHandling = 0;

				if (HandlingPercent > movementHandling)
				{
					// Above the ceiling, handling falls at 0.1 times speed times penalty per
					// second (0.6 per second at speed 6) and stops at the ceiling.
					HandlingPercent -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * (float)playerMovSqrt * MovementAimingPenalty * 0.1f;

					if (HandlingPercent < movementHandling)
						HandlingPercent = (float)movementHandling;
				}
				else
				{
					// Below the ceiling while moving, handling recovers at HandlingSpeed per
					// second without the crouch bonus, and can rise past the ceiling to 1.
					HandlingPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * HandlingSpeed;
					if (HandlingPercent > 1)
						HandlingPercent = 1;
				}
			}
			else
			{
				HandlingPercent += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * HandlingSpeed * fireHandling;
				if (HandlingPercent > 1)
					HandlingPercent = 1;
			}

			// Keeps the clip from showing more rounds than the inventory holds, for example after
			// ammo is removed elsewhere.
			_curAmmoCount = GetAmmoRemaining(CurAmmoType);
			if (AmmoInClip > _curAmmoCount)
				AmmoInClip = _curAmmoCount;

		}

		protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
		{
			// Reload is the only weapon action a gun responds to here; other actions are ignored.
			if (weaponAction == WeaponAction.RELOAD)
			{
				Reload();
			}
		}

		public override void NetworkSerialize(BinaryWriter outmsg)
		{
			// The write order, base data then the clip count as Int32, must match
			// NetworkDeserialize exactly.
			base.NetworkSerialize(outmsg);
			outmsg.Write(AmmoInClip);
		}

		public override void NetworkDeserialize(BinaryReader inmsg)
		{
			base.NetworkDeserialize(inmsg);
			// Reads the clip count after the base data, mirroring NetworkSerialize.
			AmmoInClip = inmsg.ReadInt32();
		}
		/*
		 * Start - GETTERS AND SETTERS
		 */
		//----------------------------------------------------------------------
		public double Spread
		{
			get { return _spread; }
			set { _spread = value; }
		}

		/// <summary>
		/// Offset from the upper-arm bone to the muzzle in unrotated space, transformed by the aim
		/// matrix in PrimaryAttackUpdate.
		/// </summary>
		public Vector2 BulletSpawnOffset
		{
			get { return _bulletSpawnOffset; }
			set { _bulletSpawnOffset = value; }
		}

		public float ReloadSpeed
		{
			get { return _reloadSpeed; }
			set { _reloadSpeed = value; }
		}

		public int ClipSize
		{
			get { return _clipSize; }
			set { _clipSize = value; }
		}

		public int AmmoInClip
		{
			get { return _ammoInClip; }
			set { _ammoInClip = value; }
		}

		/*
		 * End - GETTERS AND SETTERS
		 */
		//----------------------------------------------------------------------

	}

}
