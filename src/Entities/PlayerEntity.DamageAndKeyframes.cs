/*
 * Handles the player's key items and wrist tools, map entry, incoming damage, collisions, saved
 * flags, kill rewards and animation keyframe events. When the player enters a map, AddedToMap
 * resets held items, seeds help entries, and for the local player loads the stored minimap from
 * the Players.s3db SQLite file while building the wrist scanner render targets in static
 * Serializer fields. Incoming hits go through DealDamage, which uses GetAdjustedDamage to size a
 * screen effect and then hands the raw values to the base class. The animation player raises
 * KeyframeTriggerEvent, which drives jump timing, ladder teleports, follow-up animations, footstep
 * effects and the stomach-burst death. Much of the logic branches on the animation player's
 * CurrentAnimation and TransitionAnimation strings, so renaming an animation means updating every
 * comparison here.
 */
namespace SignsOfLife.Entities
{
	using Demina;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Data.Sqlite;
	using SignsOfLife.Audio;
	using SignsOfLife.Entities.HeldItems;
	using SignsOfLife.Entities.Items;
	using SignsOfLife.Entities.Items.Armor;
	using SignsOfLife.Entities.Items.Armor.ArmorMods;
	using SignsOfLife.Entities.Items.Containers;
	using SignsOfLife.Entities.Items.HeldItems;
	using SignsOfLife.Entities.Items.HeldItems.Gadgets;
	using SignsOfLife.Entities.Items.HeldItems.Melee.Shields;
	using SignsOfLife.Entities.Items.Materials;
	using SignsOfLife.Entities.Mobs;
	using SignsOfLife.Entities.Player;
	using SignsOfLife.Entities.Vehicles;
	using SignsOfLife.IO;
	using SignsOfLife.Maps;
	using SignsOfLife.Network;
	using SignsOfLife.Particles;
	using SignsOfLife.States;
	using SignsOfLife.Steam;
	using SignsOfLife.Tiles;
	using SignsOfLife.Types;
	using SignsOfLife.UI;
	using SignsOfLife.UI.Gumps;
	using SignsOfLife.Utils;
	using SignsOfLife.XML;
	using Steamworks;
	using System;
	using System.Collections.Generic;
	using System.Data;

	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;

	internal partial class PlayerEntity : RiggedEntity, IDisposable
	{
		/// <summary>
		/// Creates the item only when the pouch has none of this type, so calling this repeatedly
		/// never adds duplicates.
		/// </summary>
		public void GiveKeyItemIfNeeded(InventoryItemType itemType)
		{
			var inventoryItem = GetKeyItemIfExists(itemType);
			if (inventoryItem == null)
			{
				inventoryItem = InventoryItemHandler.GetNewItemByItemType(itemType);
				_keyItemPouch.GetContainerUI().AddItemRandom(inventoryItem, false);
			}
		}

		/// <summary>
		/// Marks the player as owning the tool and makes sure the item exists, in the same way as
		/// GiveKeyItemIfNeeded.
		/// </summary>
		public void GiveMegIfNeeded(InventoryItemType megModuleType)
		{
			HasMEGTool = true;
			InventoryItem inventoryItem = this.GetKeyItemIfExists(megModuleType);
			if (inventoryItem == null)
			{
				inventoryItem = InventoryItemHandler.GetNewItemByItemType(megModuleType);
				_keyItemPouch.GetContainerUI().AddItemRandom(inventoryItem, false);
			}
			(inventoryItem as HeldItem)._curPlayerEntity = this;
			// Types with a dedicated field get a typed reference cached on the player; the block
			// item, magnetic inductor and AI activator are owned but get no field.
			switch (megModuleType)
			{
				case InventoryItemType.WRIST_LASER:
					this._wristLaser = (inventoryItem as WristLaser);
					break;
				case InventoryItemType.BLOCK_ITEM:
				case InventoryItemType.MAGNETIC_INDUCTOR:
				case InventoryItemType.AI_ACTIVATOR:
					break;
				case InventoryItemType.WRIST_LASER_GRAB:
					this._grabLaser = (inventoryItem as GrabLaser);
					break;
				case InventoryItemType.WRIST_LIGHT:
					this._wristLight = (inventoryItem as WristLight);
					break;
				case InventoryItemType.WRIST_SCANNER:
					this._wristScanner = (inventoryItem as WristScanner);
					break;
				case InventoryItemType.WRIST_LASER_GRAPPLE:
					this._grappleLaser = (inventoryItem as GrappleLaser);
					break;
				default:
					return;
			}
		}

		/// <summary>
		/// Grants six tools one after another; the magnetic inductor and block item are not among
		/// them.
		/// </summary>
		public void GiveAllMegIfNeeded()
		{
			HasMEGTool = true;
			this.GiveMegIfNeeded(InventoryItemType.WRIST_LASER);
			this.GiveMegIfNeeded(InventoryItemType.WRIST_LASER_GRAB);
			this.GiveMegIfNeeded(InventoryItemType.WRIST_LIGHT);
			this.GiveMegIfNeeded(InventoryItemType.WRIST_SCANNER);
			this.GiveMegIfNeeded(InventoryItemType.AI_ACTIVATOR);
			this.GiveMegIfNeeded(InventoryItemType.WRIST_LASER_GRAPPLE);
		}

		/// <summary>
		/// Runs each time the player is placed on a map, so everything below has to tolerate being
		/// repeated.
		/// </summary>
		public override void AddedToMap(Map map, bool activateChunk)
		{
			base.AddedToMap(map, activateChunk);
			HeldItem = null;
			NextHeldItem = null;
			// Only help entries flagged as default are added to the HUD help menu.
			foreach (HelpData helpData in Config.HelpDataByKeyDict.Values)
			{
				if (helpData._isDefault)
				{
					SpaceGame._hud._helpMenu.AddEntry(helpData, false);
				}
			}
			var mapGenInfo = map.MapGenType;
			this.LookForPets();
			// A new minimap is built only when there is none or it belongs to another map; it may
			// be replaced below by the saved one.
			if (this.Minimap == null || this.Minimap.MapGUID != map.MapGuid)
			{
				this.Minimap = new Minimap(SpaceGame.GetGraphicsDevice(), map);
			}
			if (base.IsLocalPlayer)
			{
				// One pixel per tile (columns by rows); PreserveContents keeps earlier drawing
				// when the target is rebound.
				Serializer._wristScannerRT = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), map.GetNumCols(), map.GetNumRows(), false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
				try
				{
					// Minimap data is stored per map in the maps table of the players database in
					// the save directory.
					string fullPath = Path.GetFullPath(IOHandler._saveDirectoryPath + "/Players.s3db");
					using (SqliteConnection dbcon = new SqliteConnection("Data Source=" + fullPath))
					{
						dbcon.Open();
						using (SqliteCommand dbcommTmp = dbcon.CreateCommand())
						{
							// The GUID is bound as a parameter, and only the first matching row is
							// read.
							dbcommTmp.CommandText = "SELECT * FROM maps WHERE MapGUID=@mapGuid;";
							dbcommTmp.Parameters.AddWithValue("@mapGuid", map.MapGuid.ToString());
							using (SqliteDataReader sqliteDataReader = dbcommTmp.ExecuteReader())
							{
								if (sqliteDataReader.Read())
								{
									// A NULL MinimapData column leaves the minimap from above in
									// place.
									if (sqliteDataReader.GetValue(sqliteDataReader.GetOrdinal("MinimapData")) != DBNull.Value)
									{
										try
										{
											// The blob is zip-compressed; it is decompressed and
											// then deserialized. On failure the error is logged
											// and the earlier minimap stays.
											this.Minimap = Minimap.DeserializeByteArray(SpaceGame.GetGraphicsDevice(), Zip.Decompress((byte[])sqliteDataReader.GetValue(sqliteDataReader.GetOrdinal("MinimapData"))));
										}
										catch (Exception ex)
										{
											Logger.WriteLine("Map deserialization failed, perhaps old map?" + ex.ToString(), new object[0]);
										}
									}
								}
								else
								{
									// A missing row is only logged and does not trigger the blank
									// fallback below.
									Logger.WriteLine("No Minimap Data Found", new object[0]);
								}
							}
						}
						dbcon.Close();
					}
				}
				catch (Exception ex2)
				{
					// Reached only when the database step itself throws. Scanner state is reset to
					// blank: one false per tile, and the render target is filled transparent, e.g.
					// a 100 by 50 map gives 5000 entries.
					Logger.WriteLine("Failed to set wrist scanner data, set to blank: " + ex2.ToString(), new object[0]);
					Serializer._mapData = new bool[map.GetNumCols() * map.GetNumRows()];
					int num = Serializer._mapData.Length;
					Color[] array = new Color[num];
					for (int i = 0; i < num; i++)
					{
						array[i] = Color.Transparent;
						Serializer._mapData[i] = false;
					}
					Serializer._wristScannerRT.SetData<Color>(array);
				}
				// A scratch target of the same size, created with the default usage.
				Serializer._tempWristScannerRT = new RenderTarget2D(SpaceGame.GetGraphicsDevice(), map.GetNumCols(), map.GetNumRows(), false, SurfaceFormat.Color, DepthFormat.None);
			}
			SteamHandler.PlayerEnteredMap(this);
			CyberneticsWindow.VerifyToggleButtons(SpaceGame._hud._cyberneticsWindow);
		}

		/// <summary>
		/// Ends the respawn sequence. GetAdjustedDamage returns zero while respawnerStepDown is
		/// current or transitioning, so the player stays protected until that animation ends.
		/// </summary>
		public void SpawnedInSpawner()
		{
			base.Intangible = false;
			base.StartAnimation("respawnerStepDown");
			this.CurrentlyRespawning = false;
			this.ClearStatusEffects();
			this._equipment.CalculateEffects = true;
			this.VisibleToMobs = true;
		}

		/// <summary>
		/// The shield being displayed takes priority over HeldItem; returns null when neither is a
		/// Shield.
		/// </summary>
		public Shield GetUsingShield()
		{
			Shield result = null;
			if (this._displayingHeldItem != null && this._displayingHeldItem is Shield)
			{
				result = (this._displayingHeldItem as Shield);
			}
			else if (this.HeldItem != null && this.HeldItem is Shield)
			{
				result = (this.HeldItem as Shield);
			}
			return result;
		}

		public override float GetAdjustedDamage(float unadjustedDamage, float armorPiercingFlat, float armorPiercingPercent, DamageType damageType, Vector2 collisionPoint, Bone bone, string boneName)
		{
			// No damage at all while respawning or during the step-down animation.
			if (this._currentlyRespawning || this._animationPlayer.CurrentAnimation == "respawnerStepDown" || this._animationPlayer.TransitionAnimation == "respawnerStepDown")
			{
				return 0f;
			}
			float num = unadjustedDamage;
			// Builds a multiplier from status effects; Vulnerability below 1 counts as 1. E.g.
			// Protection 0.25 and Vulnerability 0.5 give 0.75 × 1 = 0.75.
			float num2 = 1f;
			num2 *= 1f - LivingEntityStatusEffects.Protection;
			num2 *= Math.Max(LivingEntityStatusEffects.Vulnerability, 1f);
			num *= num2;
			// Effective armor is never negative and is then reduced by percent piercing. E.g. flat
			// reduction 10, Armored 2 and piercing 4 give 8; with 0.5 percent piercing that
			// becomes 4.
			float num3 = Math.Max(DamageReductionFlat + LivingEntityStatusEffects.Armored - armorPiercingFlat, 0f);
			num3 *= 1f - armorPiercingPercent;
			switch (damageType)
			{
				case DamageType.PHYSICAL:
				case DamageType.EXPLOSION:
				case DamageType.FALL:
					// Armor is subtracted, but at least 20% of the hit always remains, and then
					// the percent reduction applies. E.g. a hit of 30 with armor 4 becomes 26,
					// then 23.4 at 10% reduction; with armor 40 the floor keeps it at 6 before the
					// reduction.
					num = Math.Max(num - num3, num * 0.2f) * (1f - DamageReductionPercent);
					break;
				case DamageType.HALF_PIERCE:
					// Same as physical, but only half the armor counts.
					num = Math.Max(num - num3 / 2f, num * 0.2f) * (1f - DamageReductionPercent);
					break;
				// Heat ignores armor. A flat fire resist is subtracted first, then a percent
				// resist is applied.
				case DamageType.HEAT:
					num -= LivingEntityStatusEffects.FireResist;
					float num4 = 0f;
					if (this.Equipment.Helmet != null && this.Equipment.Helmet.ArmorWeave == ArmorPatchType.CERAMIC_PLATES)
					{
						num4 += PCH_CeramicPlates.HeatResistancePercent;
					}
					if (this.Equipment.Torso != null && this.Equipment.Torso.ArmorWeave == ArmorPatchType.CERAMIC_PLATES)
					{
						num4 += PCH_CeramicPlates.HeatResistancePercent;
					}
					if (this.Equipment.Arms != null && this.Equipment.Arms.ArmorWeave == ArmorPatchType.CERAMIC_PLATES)
					{
						num4 += PCH_CeramicPlates.HeatResistancePercent;
					}
					if (this.Equipment.Gloves != null && this.Equipment.Gloves.ArmorWeave == ArmorPatchType.CERAMIC_PLATES)
					{
						num4 += PCH_CeramicPlates.HeatResistancePercent;
					}
					if (this.Equipment.Legs != null && this.Equipment.Legs.ArmorWeave == ArmorPatchType.CERAMIC_PLATES)
					{
						num4 += PCH_CeramicPlates.HeatResistancePercent;
					}
					if (this.Equipment.Boots != null && this.Equipment.Boots.ArmorWeave == ArmorPatchType.CERAMIC_PLATES)
					{
						num4 += PCH_CeramicPlates.HeatResistancePercent;
					}
					// Plate bonuses are in percentage points and are turned into a fraction here.
					// E.g. two plated pieces at 10 each give 0.2; added to a FireResistPercent of
					// 0.3, the multiplier is 0.5.
					num4 *= 0.01f;
					num *= 1f - (LivingEntityStatusEffects.FireResistPercent + num4);
					break;
				case DamageType.CORROSIVE:
					num *= 1f - LivingEntityStatusEffects.CorrosiveResistPercent;
					break;
				case DamageType.POISON_GAS:
					num *= 1f - LivingEntityStatusEffects.PoisonGasResistPercent;
					break;
				case DamageType.POISON:
					num *= 1f - LivingEntityStatusEffects.PoisonResistPercent;
					break;
				case DamageType.XENITE:
					// Xenite counts a third of the armor with the same 20% floor, then applies its
					// own resist.
					num = Math.Max(num - num3 / 3f, num * 0.2f) * (1f - DamageReductionPercent);
					num *= 1f - LivingEntityStatusEffects.XeniteResistPercent;
					break;
			}
			// Flat or percent resists above the damage can push the value negative; it is clamped
			// to zero. Types without a case get only the multiplier.
			if (num < 0f)
			{
				num = 0f;
			}
			Shield usingShield = this.GetUsingShield();
			// A blocking shield takes precedence over the projectile-blocking branch. Both
			// reductions apply only when _justHitRig is set.
			if (usingShield != null && usingShield.IsBlocking())
			{
				if (this._justHitRig)
				{
					num *= usingShield.DamageModifier;
				}
			}
			else if (this.HeldItem != null && this.HeldItem.BlocksProjectiles && this._justHitRig)
			{
				// A held item that blocks projectiles halves the hit.
				num *= 0.5f;
			}
			return num;
		}

		protected override void HandleCollisions(Map map)
		{
			// In ghost mode no tile or slope collision is done.
			if (!this.GhostModeEnabled)
			{
				// The movement for this frame is gathered in _mod; while airborne after leaving an
				// elevator, the elevator's velocity is added as well.
				this._mod += this._vel;
				if (this._wasOnElevator != null && !this._isOnGround)
				{
					this._mod += this._wasOnElevator.Velocity;
				}
				Physics.HandleTileAndSlopeCollisions(this);
				// Reset after resolving, so the next frame starts from zero.
				this._mod = Vector2.Zero;
			}
		}

		public bool GetFlagValue(string key)
		{
			// Unknown keys read as false.
			return this._serializer._booleanFlagsDict.ContainsKey(key) && this._serializer._booleanFlagsDict[key];
		}

		/// <summary>
		/// Writes are done under the inventory's lock object; an absent key is added, an existing
		/// one is overwritten.
		/// </summary>
		public void SetFlagValue(string key, bool flag)
		{
			lock (this._inventory.LockObject)
			{
				if (this._serializer._booleanFlagsDict.ContainsKey(key))
				{
					this._serializer._booleanFlagsDict[key] = flag;
				}
				else
				{
					this._serializer._booleanFlagsDict.Add(key, flag);
				}
			}
		}

		public override void KilledMob(LivingEntity livingEntity)
		{
			base.KilledMob(livingEntity);
			// Applies only to the global player entity, and only while it holds the ghost blade.
			if (this == SpaceGame._playerEntity && this.HeldItem != null && this.HeldItem.NewInventoryItemType == InventoryItemType.GHOST_BLADE)
			{
				SoulVessel soulVessel = SpaceGame._playerEntity.GetInventory().FindSoulVessel(false);
				float num = this.LivingEntityStatusEffects.SoulDrainMod;
				if (soulVessel != null)
				{
					// The vessel fills by the victim's max health times the drain modifier, e.g.
					// 200 × 0.1 = 20.
					soulVessel.AddFullness(livingEntity.MaxHealth * num);
				}
			}
		}

		public override void DealDamage(float unadjustedDamage, float armorPiercingFlat, float armorPiercingPercent, DynamicEntity source, DamageType damageType, Vector2 collisionPoint, Bone bone, string boneName)
		{
			// The adjusted value is used only for the screen effect; the base call receives the
			// original unadjusted arguments.
			float adjustedDamage = this.GetAdjustedDamage(unadjustedDamage, armorPiercingFlat, armorPiercingPercent, damageType, collisionPoint, bone, null);
			if (base.IsLocalPlayer)
			{
				// Effect intensity reaches full strength at a third of max health, e.g. 20 damage
				// on 100 max gives 0.6, and 40 gives 1.2, capped at 1.
				float num = adjustedDamage / this.MaxHealth * 3f;
				if (num > 1f)
				{
					num = 1f;
				}
				// Skipped when the global player's health is at or below a fifth of max, or while
				// another screen effect is still running.
				if (SpaceGame._playerEntity.Health > SpaceGame._playerEntity.MaxHealth / 5f && NewHUD._curScreenEffectDurationMS <= 0f)
				{
					NewHUD.TriggerScreenEffect(ScreenEffectType.DAMAGE, 4f, 0f, num);
				}
			}
			base.DealDamage(unadjustedDamage, armorPiercingFlat, armorPiercingPercent, source, damageType, collisionPoint, bone, boneName);
		}

		/// <summary>
		/// Sets Direction opposite to the side the explosion is on; an explosion at exactly the
		/// same X changes nothing.
		/// </summary>
		public void Exploded(Vector2 explosionPoint)
		{
			if (explosionPoint.X > this.CurGlobalCenter.X)
			{
				this.Direction = -1;
				this.IsFlipped = false;
				return;
			}
			if (explosionPoint.X < this.CurGlobalCenter.X)
			{
				this.Direction = 1;
				this.IsFlipped = true;
			}
		}

		public void Unexploded()
		{
			this._playingOverrideAnimation = false;
		}

		/// <summary>
		/// Trigger strings are checked one after another and are not exclusive; only the bandage
		/// stages return early.
		/// </summary>
		protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
		{
			base.KeyframeTriggerEvent(sender, e);
			if (e.TriggerString == "stomachBurst")
			{
				// The growth level is recorded before damage is applied.
				this._stomachBurstPercent = this.LivingEntityStatusEffects._parasiteGrowthLevel;
				// Only the host spawns the parasite, and only at full growth.
				if (NetworkUtils.IsHost && this.LivingEntityStatusEffects._parasiteGrowthLevel >= 1.0)
				{
					SmallParasite smallParasite = new SmallParasite();
					smallParasite.X = this.CurGlobalCenter.X - (float)(smallParasite.Width / 2);
					smallParasite.Y = this.CurGlobalCenter.Y - (float)(smallParasite.Height / 2);
					if (this.FacingLeft)
					{
						// The parasite is thrown forward at a speed between 8 and 24, and upward.
						smallParasite.VelX = -(((float)MathUtils.random.NextDouble() * 16f) + 8f);
					}
					else
					{
						smallParasite.VelX = (float)MathUtils.random.NextDouble() * 16f + 8f;
					}
					smallParasite.VelY = -5f;
					this.Map.AddMobToWorld(smallParasite, true, false);
				}
				AudioHandler.PlayPositionalSoundFX("stomach_burst", this.CurGlobalCenter, 0f);
				// Percent piercing of 1 zeroes effective armor, but status and percent reductions
				// still apply to the 1000 damage.
				this.DealDamage(1000f, 0f, 1f, null, DamageType.EXPLOSION, this.CurGlobalCenter, null, null);
				this._stomachBurst = true;
				if (NetworkUtils.IsHost)
				{
					List<InventoryItemType> list = new List<InventoryItemType>();
					// Rerolls until four different organ types are picked, so _organTypes must
					// hold at least four distinct types for this loop to end.
					for (int i = 0; i < 4; i++)
					{
						int index = MathUtils.random.Next(this._organTypes.Count);
						InventoryItemType item = this._organTypes[index];
						while (list.Contains(item))
						{
							index = MathUtils.random.Next(this._organTypes.Count);
							item = this._organTypes[index];
						}
						list.Add(item);
					}
					foreach (InventoryItemType inventoryItemType in list)
					{
						InventoryItem newItemByItemType = InventoryItemHandler.GetNewItemByItemType(inventoryItemType);
						newItemByItemType.X = this.CurGlobalCenter.X;
						newItemByItemType.Y = this.CurGlobalCenter.Y;
						if (this.FacingLeft)
						{
							// Organs are thrown forward at a speed between 4 and 12.
							newItemByItemType.VelX = -(((float)MathUtils.random.NextDouble() * 8f) + 4f);
						}
						else
						{
							newItemByItemType.VelX = (float)MathUtils.random.NextDouble() * 8f + 4f;
						}
						this._map.ServerOnlyAddItem(newItemByItemType);
					}
					this.BloodSpray(this.CurGlobalCenter, new Vector2(-1f, 0f), 10f);
				}
			}
			if (e.TriggerString == "doJump")
			{
				// The jump physics run at this keyframe rather than when jump input arrives.
				this.ActuallyJump();
			}
			// Completion handling applies only under the old animation system.
			if (e.TriggerString == "animationComplete" && !this._newAnimationSystem)
			{
				// Ladder mount and dismount animations move the body visually; at their end the
				// entity is teleported by the pelvis offset so it stays where the animation left
				// it.
				if (this._animationPlayer.CurrentAnimation == "ladderStandingDismountAbove" || this._animationPlayer.CurrentAnimation == "ladderStandingDismountAbove_fast" || this._animationPlayer.CurrentAnimation == "ladderStandingDismountAbovePlatform" || this._animationPlayer.CurrentAnimation == "ladderCrouchingDismountAbove" || this._animationPlayer.CurrentAnimation == "ladderStandingMountAbove" || this._animationPlayer.CurrentAnimation == "ladderStandingMountAbove_fast" || this._animationPlayer.CurrentAnimation == "ladderDismountBelow")
				{
					int boneTransformIndex = this._animationPlayer.GetBoneTransformIndex("man_pelvis");
					if (boneTransformIndex >= 0)
					{
						GetGlobalBonePosition("man_pelvis", Vector2.Zero);
						BoneTransformation boneTransformation = this._animationPlayer.BoneTransformations[boneTransformIndex];
						if (this.FacingLeft)
						{
							// The bone X offset is used as-is when facing left and mirrored
							// otherwise.
							this._map.Teleport(this, this.Pos + boneTransformation.Position);
						}
						else
						{
							this._map.Teleport(this, this.Pos + new Vector2(-boneTransformation.Position.X, boneTransformation.Position.Y));
						}
						// The finished animation's name is kept, because StartAnimation below
						// replaces CurrentAnimation.
						string currentAnimation = this._animationPlayer.CurrentAnimation;
						if (this._animationPlayer.CurrentAnimation == "ladderCrouchingDismountAbove")
						{
							this._animationPlayer.StartAnimation("crouch", true);
						}
						else if (this._animationPlayer.CurrentAnimation == "ladderStandingMountAbove" || this._animationPlayer.CurrentAnimation == "ladderStandingMountAbove_fast")
						{
							this._animationPlayer.StartAnimation("ladderIdle", true);
						}
						else
						{
							this._animationPlayer.StartAnimation(this._idleString, true);
						}
						// Updated immediately so the pose matches the new animation in this frame.
						this._animationPlayer.Update(SpaceGame._curGameTime);
						if (currentAnimation == "ladderCrouchingDismountAbove")
						{
							// A crouched dismount ends on the ground at crouch height, shifted
							// down 28.5 and forward 6, and then the collision corners are
							// recomputed.
							this.SetOnGround(true);
							this.isCrouched = true;
							this._height = 59;
							this.Y += 28.5f;
							if (this.FacingLeft)
							{
								this.X -= 6f;
							}
							else
							{
								this.X += 6f;
							}
							this.SetCrouchOffset(true);
							this.findCorners();
							this.curOffsetFromCenter = Vector2.Zero;
						}
						else
						{
							this.curOffsetFromCenter = Vector2.Zero;
						}
					}
					// Here CurrentAnimation is the replacement, so ladderIdle means the player is
					// still on the ladder. Any other animation, including the original one when
					// the pelvis bone was not found, detaches the player.
					if (this._animationPlayer.CurrentAnimation == "ladderIdle")
					{
						this._steppingDown = false;
						this._reachedTileDest = true;
					}
					else
					{
						this._attachedToLadder = false;
					}
				}
				if (this._animationPlayer.CurrentAnimation == "backpackEnter")
				{
					this._animationPlayer.TransitionToAnimation("backpack", 0.25f);
				}
				else if (this._animationPlayer.CurrentAnimation == "backpackExit")
				{
					this._animationPlayer.TransitionToAnimation(this._idleString, 0.25f);
				}
				// Moves into the fall unless that transition has already started.
				if (this._animationPlayer.CurrentAnimation == "jumpBegin" && this._animationPlayer.TransitionAnimation != "fall")
				{
					this._animationPlayer.TransitionToAnimation("fall", 0.25f);
				}
				if (this._animationPlayer.CurrentAnimation == "manAttackHeavy")
				{
					this._animationPlayer.TransitionToAnimation(this._idleString, 0.3f);
					// A finished heavy attack also ends its melee hit window.
					this._meleeCollisions = false;
				}
				// Sleep starts only when not connected to a remote server, with a single local
				// player on the map, and while in GameState.
				if (this._animationPlayer.CurrentAnimation == "getInBed" && !NetworkUtils.IsConnectedToRemoteServer && this._map.Players.Count == 1 && this._map.Players[0].IsLocalPlayer && SpaceGame.GetState() is GameState)
				{
					(SpaceGame.GetState() as GameState).StartSleep(false);
				}
				// Everything except blowBack and jumpBegin gets one follow-up below.
				if (!(this._animationPlayer.CurrentAnimation == "blowBack") && !(this._animationPlayer.CurrentAnimation == "jumpBegin"))
				{
					if (this._animationPlayer.CurrentAnimation == "leap")
					{
						this._animationPlayer.TransitionToAnimation("fall", 0.41f);
					}
					else if (this._animationPlayer.CurrentAnimation == "salute" || this._animationPlayer.CurrentAnimation == "bow")
					{
						this._animationPlayer.TransitionToAnimation(this._idleString, 0.2f);
					}
					else if (this._animationPlayer.CurrentAnimation == "getOutBed")
					{
						this._playingOverrideAnimation = false;
					}
					else if (this._animationPlayer.CurrentAnimation == "rollbegin")
					{
						this._animationPlayer.TransitionToAnimation("rollend", 0f);
					}
					else if (this._animationPlayer.CurrentAnimation == "rollend")
					{
						this._rolling = false;
						// A finished roll ends rolling; the local player also holsters if not
						// already holstered.
						if (this.IsLocalPlayer && !this.holstered)
						{
							this.holster();
						}
					}
					else if (this._animationPlayer.CurrentAnimation == "shieldTransition")
					{
						this._animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
					}
					else if (this._animationPlayer.CurrentAnimation == "shieldBash")
					{
						this._animationPlayer.TransitionToAnimation("combatIdle", 0.25f);
					}
					else if (this._animationPlayer.CurrentAnimation == "recallEntry")
					{
						this._animationPlayer.TransitionToAnimation("recall", 0.25f);
					}
					else if (this._animationPlayer.CurrentAnimation == "recallExit")
					{
						this._animationPlayer.TransitionToAnimation(this._idleString, 0.2f);
					}
					else if (this._animationPlayer.CurrentAnimation == "ladderStandingMountBelow" || this._animationPlayer.CurrentAnimation == "ladderMidairSnap")
					{
						this._animationPlayer.TransitionToAnimation("ladderIdle", 0.2f);
					}
					else if (this._animationPlayer.CurrentAnimation == "ladderStandingDismountAbove" || this._animationPlayer.CurrentAnimation == "ladderStandingDismountAbove_fast" || this._animationPlayer.CurrentAnimation == "ladderStandingDismountAbovePlatform")
					{
						this._animationPlayer.TransitionToAnimation(this._idleString, 0.2f);
						this._attachedToLadder = false;
					}
					else if (this._animationPlayer.CurrentAnimation == "ladderCrouchingDismountAbove")
					{
						this._animationPlayer.TransitionToAnimation("crouch", 0.2f);
						this._attachedToLadder = false;
					}
					else
					{
						if (this._animationPlayer.CurrentAnimation == "standUp")
						{
							this._animationPlayer.TransitionToAnimation(this._idleString, 0.2f);
						}
						if (this._animationPlayer.CurrentAnimation == "getInChair")
						{
							// Moves into the stored mount animation; only the local player
							// broadcasts it.
							this._animationPlayer.TransitionToAnimation(this._mountAnimation, 0.5f);
							if (this.IsLocalPlayer)
							{
								SteamNetworkClient.SendPlayerMountedItem(this, this._mountAnimation);
							}
						}
						// Any other finished animation ends the override, including standUp and
						// getInChair.
						if (this._playingOverrideAnimation)
						{
							this._playingOverrideAnimation = false;
						}
					}
				}
			}
			// Keyframes open and close the melee hit window.
			if (e.TriggerString == "enableCollisions")
			{
				this._meleeCollisions = true;
			}
			else if (e.TriggerString == "disableCollisions")
			{
				this._meleeCollisions = false;
			}
			if (e.TriggerString == "step")
			{
				// A point 5 pixels below the bottom center of the body.
				Vector2 vector = new Vector2(base.X + (float)(this.Width / 2), base.Y + (float)this.Height + 5f);
				Tile tileStandingOn = this.GetTileStandingOn();
				// Grass kick-up shows only while running on a grass-covered tile, placed 15 pixels
				// toward the facing direction.
				if (!tileStandingOn.IsAir() && tileStandingOn.CoveringType == CoveringType.GRASS && this.isRunning)
				{
					if (this.Direction == 1)
					{
						ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(vector.X + 15f, vector.Y - 5f), ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
					}
					else
					{
						ParticleHandler.TriggerManagedOnce("ParticleEffects/grass_kickup", new Vector2(vector.X - 15f, vector.Y - 5f), ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
					}
				}
				// The status effect system is told a step happened this frame, and the footstep
				// sound depends on the tile.
				this.LivingEntityStatusEffects.steppedThisFrame = true;
				AudioHandler.PlayStep(this, tileStandingOn);
			}
			// Stomp effects are placed at the front foot bone.
			if (e.TriggerString == "fxTrigger" && this._animationPlayer.CurrentAnimation == "stomp")
			{
				Vector2 globalBonePosition2 = base.GetGlobalBonePosition("man_foot_front", Vector2.Zero);
				ParticleHandler.TriggerManagedOnce("ParticleEffects/impact16", globalBonePosition2, ParticleDepth.UNDER_LIGHTING, 0f, null, null, null);
				AudioHandler.PlayPositionalSoundFX("foot_stomp", globalBonePosition2, 0f);
			}
			if (e.TriggerString == "stage1Complete")
			{
				this.BandageThigh();
				return;
			}
			if (e.TriggerString == "stage2Complete")
			{
				this.BandageTorso();
				return;
			}
			if (e.TriggerString == "stage3Complete")
			{
				this.BandageUpperArm();
			}
		}

		/// <summary>
		/// Samples the tile under a point 5 pixels below the feet center, the same point the step
		/// handler uses.
		/// </summary>
		private Tile GetTileStandingOn()
		{
			Vector2 vector = new Vector2(base.X + (float)(this.Width / 2), base.Y + (float)this.Height + 5f);
			IntPoint tileLocAtPoint = Map.GetTileLocAtPoint(vector.X, vector.Y);
			Map map = this._map;
			return map.GetTileUnsafe(tileLocAtPoint.X, tileLocAtPoint.Y);
		}

		public void ImmediateJump()
		{
			this.ActuallyJump();
			// True when moving in the facing direction: not flipped and moving right, or flipped
			// and moving left.
			bool flag = false;
			if (!this.IsFlipped && this.VelX > 0f)
			{
				flag = true;
			}
			else if (this.IsFlipped && this.VelX < 0f)
			{
				flag = true;
			}
			// Running forward turns the jump into a leap; otherwise the short jumpBegin is used.
			if (this.HoldingRun && flag)
			{
				this._animationPlayer.TransitionToAnimation("leap", 0.15f);
				return;
			}
			this._animationPlayer.TransitionToAnimation("jumpBegin", 0.05f);
		}

		private void ActuallyJump()
		{
			// Only the local player applies jump physics; the back-slot gear is updated for
			// everyone.
			if (this.IsLocalPlayer)
			{
				base.Jump();
			}
			// A jump jet is switched off, and a momentum preserver or double-jump pack is marked
			// as pressed; the first one found wins.
			if (this.Equipment.Back is PrototypeMiningSuitJumpJet)
			{
				(this.Equipment.Back as PrototypeMiningSuitJumpJet)._active = false;
			}
			if (this.Equipment.Back is XenoidMomentumPreserver)
			{
				(this.Equipment.Back as XenoidMomentumPreserver)._pressing = true;
				return;
			}
			if (this.Equipment.Back is XenoidDoubleJumpBackpack)
			{
				(this.Equipment.Back as XenoidDoubleJumpBackpack)._pressing = true;
			}
		}

		public override void Jump()
		{
			// No jump without stamina.
			if (this.Stamina <= 0f)
			{
				return;
			}
			// Ignored while a jump or leap is current or transitioning, so repeated input cannot
			// restart it.
			if (this._animationPlayer.CurrentAnimation != "jumpBegin" && this._animationPlayer.TransitionAnimation != "jumpBegin" && this._animationPlayer.CurrentAnimation != "leap" && this._animationPlayer.TransitionAnimation != "leap")
			{
				bool flag = false;
				if (!this.IsFlipped && this.VelX > 0f)
				{
					flag = true;
				}
				else if (this.IsFlipped && this.VelX < 0f)
				{
					flag = true;
				}
				if (!this._newAnimationSystem)
				{
					// A running forward leap applies physics at once. Otherwise jumpBegin plays
					// and the doJump keyframe applies the physics later. Under the new animation
					// system this method does nothing past this point.
					if (this.HoldingRun && flag)
					{
						this.ActuallyJump();
						this._animationPlayer.TransitionToAnimation("leap", 0.15f);
						return;
					}
					this._animationPlayer.TransitionToAnimation("jumpBegin", 0.05f);
				}
			}
		}

		/// <summary>
		/// Stores the aim limit and its duration for use by other code.
		/// </summary>
		public void LimitAimAngle(float limitedAimAngle, float limitedAimAngleTime)
		{
			this._limitedAimAngle = limitedAimAngle;
			this._limitedAimAngleTime = limitedAimAngleTime;
		}
	}
}
