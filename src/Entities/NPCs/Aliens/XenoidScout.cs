/*
 * Drives an alien enemy that switches a handheld multiweapon between melee and ranged forms, using
 * a second animation player that is drawn on top of the body. When the current action time runs
 * out, UpdateAI_Angry picks the next action. PerformActionHelper then starts the body animation
 * and the weapon's transition and arms a charge timer. Keyframe triggers from the body animation
 * open and close the melee hit window, apply the backjump velocity and fire the projectile. Update
 * counts the charge down and shows the charge particles, and when the weapon's ranged animation
 * ends, MWTriggerEvent turns it back to melee form.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Audio;
using SignsOfLife.Entities;
using SignsOfLife.Entities.NPCs;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.UI;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.Entities.NPCs.Aliens
{
	internal class XenoidScout : Xenoid
	{
		/// <summary>
		/// Loads the six weapon animations, starts the weapon in its default pose and reserves one
		/// particle ID for the charge effect.
		/// </summary>
		public XenoidScout() : base("Xenoid Scout", 32, 91, 12)
		{
			this._livingEntityType = LivingEntityType.XENOID_SCOUT;
			this._animationOffsetX = 16;
			this._animationOffsetY = 49;
			this._walkSpeed = XenoidScout.DEFAULT_WALK_SPEED;
			this._runSpeed = XenoidScout.DEFAULT_RUN_SPEED;
			this._multiweaponAnimationPlayer = new AnimationPlayer();
			this._multiweaponAnimationPlayer.AddAnimation("default", ContentHandler.GetAnimation("Animations/Xenoid/XeniteMultiweapon/xenite_multiweapon_defaultScaled"));
			this._multiweaponAnimationPlayer.AddAnimation("melee_light", ContentHandler.GetAnimation("Animations/Xenoid/XeniteMultiweapon/xenite_multiweapon_lightMeleeAtk"));
			this._multiweaponAnimationPlayer.AddAnimation("melee_heavy", ContentHandler.GetAnimation("Animations/Xenoid/XeniteMultiweapon/xenite_multiweapon_heavyMeleeAtk"));
			this._multiweaponAnimationPlayer.AddAnimation("ranged", ContentHandler.GetAnimation("Animations/Xenoid/XeniteMultiweapon/xenite_multiweapon_rangedAtk"));
			this._multiweaponAnimationPlayer.AddAnimation("transitionToMelee", ContentHandler.GetAnimation("Animations/Xenoid/XeniteMultiweapon/xenite_multiweapon_transitionMelee"));
			this._multiweaponAnimationPlayer.AddAnimation("transitionToRanged", ContentHandler.GetAnimation("Animations/Xenoid/XeniteMultiweapon/xenite_multiweapon_transitionRanged"));
			this._recallsWhenLosesTarget = true;
			this._multiweaponAnimationPlayer.StartAnimation("default", false);
			// Weapon keyframes are handled separately from the body's; only the end of the
			// weapon's "ranged" animation is acted on.
			this._multiweaponAnimationPlayer.KeyframeTriggerEvent += this.MWTriggerEvent;
			// Reserved once so that every frame of charging in Update refreshes the same
			// persistent effect instead of spawning new ones.
			this._chargePID = ParticleHandler.GetNextParticleID();
			this._deathSpriteOffset = new Vector2(-16f, 6f);
			this._flippedDeathSpriteOffset = new Vector2(-28f, 6f);
			TextureDictionary textureDictionary = ContentHandler.getTextureDictionary(XenoidScout._textureDictionaryPath);
			this._xenoidTexture = textureDictionary.Texture;
			this._staticDeathSpriteBounds = textureDictionary.TextureCollection["xenoid_scout_death_placeholder"];
			base.SetBestiaryScale(1f);
			base.SetBestiaryOffset(0, 10);
		}

		/// <summary>
		/// These names must match the strings that KeyframeTriggerEvent, PerformActionHelper and
		/// UpdateAI_Angry compare against.
		/// </summary>
		protected override void LoadAnimations()
		{
			this.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_idle"));
			this.AddAnimation("walk", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_walk"));
			this.AddAnimation("run", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_run"));
			this.AddAnimation("jump", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_jump"));
			this.AddAnimation("land", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_land"));
			this.AddAnimation("melee_light", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_meleeAtkLight"));
			this.AddAnimation("melee_heavy", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_meleeAtkHeavy"));
			this.AddAnimation("ranged", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_rangedAtk"));
			this.AddAnimation("die", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_death"));
			this.AddAnimation("recall", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_recall"));
			this.AddAnimation("backjumpIntoRanged", ContentHandler.GetAnimation("Animations/Xenoid/xenoid_BackJumpIntoRangedAtk-rough"));
		}

		protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
		{
			base.KeyframeTriggerEvent(sender, e);
			if (e.TriggerString == "animationComplete")
			{
				// Once any attack animation finishes, the entity goes back to running, which is
				// kept as its persistent animation.
				if (this._animationPlayer.CurrentAnimation == "melee_light" || this._animationPlayer.CurrentAnimation == "melee_heavy" || this._animationPlayer.CurrentAnimation == "ranged" || this._animationPlayer.CurrentAnimation == "backjumpIntoRanged")
				{
					this._persistentAnimation = "run";
					this.isMoving = true;
					this.ContinuePersistentAnimation();
					return;
				}
				return;
			}
			else
			{
				if (!(e.TriggerString == "fxTrigger"))
				{
					if (e.TriggerString == "attackStart")
					{
						// Collisions stay enabled only between the "attackStart" and "attackEnd"
						// keyframes, so the melee hit window follows the animation.
						this.CollisionsEnabled = true;
						AudioHandler.PlayPositionalSoundFX("xenoid_blade_swing", this.CurGlobalCenter, 0f);
						// Keeps the weapon's swing in step with the body's light or heavy swing.
						if (this._animationPlayer.CurrentAnimation == "melee_light")
						{
							this._multiweaponAnimationPlayer.StartAnimation("melee_light", true);
							return;
						}
						if (this._animationPlayer.CurrentAnimation == "melee_heavy")
						{
							this._multiweaponAnimationPlayer.StartAnimation("melee_heavy", true);
							return;
						}
					}
					else
					{
						if (e.TriggerString == "attackEnd")
						{
							this.CollisionsEnabled = false;
							return;
						}
						if (e.TriggerString == "jump")
						{
							// The jump pushes against the facing direction:
							// BACKJUMP_LEFT_SHOOT_RIGHT sets IsFlipped to true, so X velocity here
							// is -16 while the shot faces the other way.
							if (this.IsFlipped)
							{
								this.Velocity = new Vector2(-16f, -7.5f);
								return;
							}
							this.Velocity = new Vector2(16f, -7.5f);
						}
					}
					return;
				}
				// On "fxTrigger" the shot is released, but only during the two animations that
				// fire.
				if (this._animationPlayer.CurrentAnimation == "ranged" || this._animationPlayer.CurrentAnimation == "backjumpIntoRanged")
				{
					this._multiweaponAnimationPlayer.StartAnimation("ranged", true);
					Vector2 globalBonePosition = base.GetGlobalBonePosition("xenoid_hand_front", Vector2.Zero);
					// Zeroing the timer stops the charge particles on the next Update, even if the
					// 3000 ms charge has not run out.
					this._chargeTimeRemaining = 0;
					ParticleHandler.TriggerManagedOnce("ParticleEffects/xenite_multiweapon_rangedDischarge", globalBonePosition, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
					float shotAngle = 0f;
					// Shot angle is 0 when not flipped and π when flipped, to follow the sprite's
					// facing.
					if (this.IsFlipped)
					{
						shotAngle = 3.1415927f;
					}
					XeniteMWProjectile projectile = new XeniteMWProjectile(globalBonePosition.X, globalBonePosition.Y, 26, 23, shotAngle, this, 1f);
					EntityHandler.AddTopProjectile(this._map, projectile);
					AudioHandler.PlayPositionalSoundFX("xenoid_multigun_fire", this.CurGlobalCenter, 0f);
				}
				return;
			}
		}

		/// <summary>
		/// Other weapon animations are left to finish or hold on their own.
		/// </summary>
		private void MWTriggerEvent(object sender, KeyframeTriggerEventArgs e)
		{
			if (e.TriggerString == "animationComplete" && this._multiweaponAnimationPlayer.CurrentAnimation == "ranged")
			{
				this._multiweaponAnimationPlayer.StartAnimation("transitionToMelee", true);
			}
		}

		/// <summary>
		/// The four ranged variants differ only in facing and body animation. Each sets Direction
		/// and IsFlipped as a pair, stops movement, starts the charge and puts the weapon into
		/// ranged form. All other actions go to the base class.
		/// </summary>
		protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
		{
			switch (livingEntityAction)
			{
			case LivingEntityAction.RANGED_LEFT:
				this.Direction = -1;
				this.IsFlipped = false;
				this.isMoving = false;
				this._chargeTimeRemaining = this._maxChargeTimeRemaining;
				this.PlayAnimationOnce("ranged", 0.25f, 1f, null, true);
				this._multiweaponAnimationPlayer.StartAnimation("transitionToRanged", true);
				return;
			case LivingEntityAction.RANGED_RIGHT:
				this.Direction = 1;
				this.IsFlipped = true;
				this.isMoving = false;
				this._chargeTimeRemaining = this._maxChargeTimeRemaining;
				this.PlayAnimationOnce("ranged", 0.25f, 1f, null, true);
				this._multiweaponAnimationPlayer.StartAnimation("transitionToRanged", true);
				return;
			case LivingEntityAction.BACKJUMP_LEFT_SHOOT_RIGHT:
				this.Direction = 1;
				this.IsFlipped = true;
				this.isMoving = false;
				this._chargeTimeRemaining = this._maxChargeTimeRemaining;
				this.PlayAnimationOnce("backjumpIntoRanged", 0.25f, 1f, null, true);
				this._multiweaponAnimationPlayer.StartAnimation("transitionToRanged", true);
				return;
			case LivingEntityAction.BACKJUMP_RIGHT_SHOOT_LEFT:
				this.Direction = -1;
				this.IsFlipped = false;
				this.isMoving = false;
				this._chargeTimeRemaining = this._maxChargeTimeRemaining;
				this.PlayAnimationOnce("backjumpIntoRanged", 0.25f, 1f, null, true);
				this._multiweaponAnimationPlayer.StartAnimation("transitionToRanged", true);
				return;
			}
			base.PerformActionHelper(livingEntityAction);
		}

		public override void Jump()
		{
			base.Jump();
			this.PlayAnimationOnce("jump", 0.1f, 1f, null, true);
		}

		/// <summary>
		/// Most of the time this only waits. A new decision is made only when the action timer has
		/// expired, after landing, or when the target comes within melee range.
		/// </summary>
		protected override void UpdateAI_Angry(GameTime gameTime, Map map)
		{
			this._timeSinceLastSeenTarget = 0.0;
			this._timeAtLastSeenTarget = DateTime.Now;
			// With no target, the current action is allowed to finish, then the hitbox is turned
			// off and the AI goes idle.
			if (this.Target == null)
			{
				if (this._curActionTime >= this._maxActionTime)
				{
					this.CollisionsEnabled = false;
					this.AIState = AIState.IDLE;
				}
				return;
			}
			// The bullet cooldown counts down every call, even while an animation blocks a
			// decision, and is clamped at zero.
			this._curTimeToNextBullet -= gameTime.ElapsedGameTime.Milliseconds;
			if (this._curTimeToNextBullet < 0)
			{
				this._curTimeToNextBullet = 0;
			}
			// Attack animations and animation transitions are never interrupted by a new decision.
			if (this._animationPlayer.CurrentAnimation == "melee_light" || this._animationPlayer.CurrentAnimation == "melee_heavy" || this._animationPlayer.CurrentAnimation == "ranged" || this._animationPlayer.CurrentAnimation == "backjumpIntoRanged" || this._animationPlayer.Transitioning)
			{
				return;
			}
			if (this._animationPlayer.CurrentAnimation == "land" && !this._animationPlayer.Transitioning)
			{
				this._curActionTime = this._maxActionTime;
			}
			if (GeomUtils.isWithin(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, this.Target.CurGlobalCenter.X, this.Target.CurGlobalCenter.Y, (float)this.MELEE_ENGAGE_RANGE))
			{
				this._curActionTime = this._maxActionTime;
			}
			if (this._curActionTime < this._maxActionTime)
			{
				return;
			}
			// Options are tried in order: teleport, backjump shot, ranged shot, melee, then
			// running toward the target.
			this._curActionTime = 0;
			float targetDistance = GeomUtils.distance(this.CurGlobalCenter, this.Target.CurGlobalCenter);
			// A teleport needs more than 4000 ms since the last attempt, plus either a lost target
			// or a target farther than 300 with more than 8000 ms since the last teleport and no
			// teleport effect still showing.
			if (this._timeSinceLastTeleportAttemptMS > 4000.0 && (this._timeSinceLastSeenTarget > 2000.0 || (targetDistance > 300f && this._timeSinceLastTeleport > 8000.0 && this._teleportFX == null)))
			{
				this.DoTeleportToTarget();
				return;
			}
			bool actionChosen = false;
			// Ranged options, like drawing the weapon, need _armored to equal 1. An unarmored
			// scout only melees or runs.
			if (this._armored == 1)
			{
				// Within 60 the scout jumps away and shoots back. Since 60 is inside the melee
				// range of 125, this takes priority over melee when armored.
				if (GeomUtils.isWithin(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, this.Target.CurGlobalCenter.X, this.Target.CurGlobalCenter.Y, (float)this.JUMPBACK_ENGAGE_RANGE))
				{
					if (this.Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
					{
						this.PerformAction(LivingEntityAction.BACKJUMP_RIGHT_SHOOT_LEFT, 2400, 2400);
					}
					else
					{
						this.PerformAction(LivingEntityAction.BACKJUMP_LEFT_SHOOT_RIGHT, 2400, 2400);
					}
					actionChosen = true;
				}
				if (!actionChosen && this._curTimeToNextBullet <= 0)
				{
					float aimAngle = GeomUtils.getAimAngleRad(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, this.Target.CurGlobalCenter.X, this.Target.CurGlobalCenter.Y);
					if (this.Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
					{
						// A shot is taken only when the aim angle is within π/12 (15°) of 3π/2 for
						// a target on the left, or of π/2 for one on the right.
						if (Math.Abs(GeomUtils.diffAngleRadSlow(aimAngle, 4.712389f)) < XenoidScout.RANGED_SHOOT_ANGLE_THRESHOLD)
						{
							this.PerformAction(LivingEntityAction.RANGED_LEFT, 1800, 1800);
							actionChosen = true;
							// After a shot, the next straight ranged shot waits 5000 ms. Backjump
							// shots do not check or reset this cooldown.
							this._curTimeToNextBullet = this._maxTimeToNextBullet;
						}
					}
					else if (Math.Abs(GeomUtils.diffAngleRadSlow(aimAngle, 1.5707964f)) < XenoidScout.RANGED_SHOOT_ANGLE_THRESHOLD)
					{
						this.PerformAction(LivingEntityAction.RANGED_RIGHT, 1800, 1800);
						actionChosen = true;
						this._curTimeToNextBullet = this._maxTimeToNextBullet;
					}
				}
			}
			if (!actionChosen && GeomUtils.isWithin(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, this.Target.CurGlobalCenter.X, this.Target.CurGlobalCenter.Y, (float)this.MELEE_ENGAGE_RANGE))
			{
				// Light and heavy melee are picked with equal chance, each toward the side the
				// target is on.
				switch (MathUtils.random.Next(2))
				{
				case 0:
					if (this.Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
					{
						this.PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT, 900, 900);
					}
					else
					{
						this.PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT, 900, 900);
					}
					break;
				case 1:
					if (this.Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
					{
						this.PerformAction(LivingEntityAction.HEAVY_MELEE_LEFT, 900, 900);
					}
					else
					{
						this.PerformAction(LivingEntityAction.HEAVY_MELEE_RIGHT, 900, 900);
					}
					break;
				}
				actionChosen = true;
			}
			// When no attack fits, the scout runs toward the target's side and decides again when
			// this short action ends.
			if (!actionChosen)
			{
				if (this.Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
				{
					this.PerformAction(LivingEntityAction.RUN_LEFT, 250, 500);
					return;
				}
				this.PerformAction(LivingEntityAction.RUN_RIGHT, 250, 500);
			}
		}

		/// <summary>
		/// The base update runs first so bone positions are current before the charge effect is
		/// placed on the front hand.
		/// </summary>
		public override void Update(GameTime gameTime, Map map)
		{
			base.Update(gameTime, map);
			this._chargeTimeRemaining -= gameTime.ElapsedGameTime.Milliseconds;
			if (this._chargeTimeRemaining < 0)
			{
				this._chargeTimeRemaining = 0;
			}
			// The charge effect is refreshed each frame while charging. For example, with 3000 ms
			// armed at 16 ms per frame, it shows for about 188 frames unless the shot zeroes it
			// first.
			if (this._chargeTimeRemaining > 0)
			{
				Vector2 globalBonePosition = base.GetGlobalBonePosition("xenoid_hand_front", Vector2.Zero);
				ParticleHandler.TriggerManagedPersistent(this._chargePID, "ParticleEffects/xenite_multiweapon_rangedCharge", globalBonePosition, ParticleDepth.OVER_LIGHTING, 0f, null, null, null);
			}
			this._multiweaponAnimationPlayer.Update(gameTime);
		}

		/// <summary>
		/// The map's loop offset is set before drawing so that the body and the weapon both use it.
		/// </summary>
		public override void DrawInWorld(SpriteBatch spriteBatch)
		{
			this._map.DetermineEntityLoopOffsetX(this);
			base.DrawInWorld(spriteBatch);
			// The weapon is drawn only while armored and not dying, at the hand sensor bone,
			// turned with the front forearm.
			if (this._armored == 1 && !this.Dying)
			{
				Vector2 globalBonePosition = base.GetGlobalBonePosition("xenoid_handsensor_front", Vector2.Zero);
				float weaponRotation = this._animationPlayer.BoneTransformations[this._animationPlayer.GetBoneTransformIndex("xenoid_forearm_front")].Rotation;
				if (this.IsFlipped)
				{
					// Mirrors the forearm angle for the flipped sprite, for example 0.5 rad
					// becomes about 5.783 rad.
					weaponRotation = 6.2831855f - weaponRotation;
				}
				// The weapon fades out as the death sprite fades in.
				this._multiweaponAnimationPlayer.Draw(spriteBatch, new Vector2(globalBonePosition.X, globalBonePosition.Y), this.IsFlipped, false, weaponRotation, Color.White * (1f - this._deathSpriteFadeInPercent), new Vector2(1f, 1f), SpaceGame.GetCamera().get_transformation());
			}
		}

		private static float DEFAULT_WALK_SPEED = 0.4f;

		private static float DEFAULT_RUN_SPEED = 1.5f;

		/// <summary>
		/// π/12 radians, 15°, used on both sides in UpdateAI_Angry.
		/// </summary>
		private static float RANGED_SHOOT_ANGLE_THRESHOLD = 0.2617994f;

		private static string _textureDictionaryPath = "Animations/Xenoid/xenoidDict";

		private AnimationPlayer _multiweaponAnimationPlayer;

		/// <summary>
		/// Distances are measured between entity centers, as with MELEE_ENGAGE_RANGE.
		/// </summary>
		private int JUMPBACK_ENGAGE_RANGE = 60;

		private int MELEE_ENGAGE_RANGE = 125;

		private int _chargeTimeRemaining;

		/// <summary>
		/// Milliseconds of charge effect armed by each ranged action.
		/// </summary>
		private int _maxChargeTimeRemaining = 3000;

		private int _chargePID;

		private int _curTimeToNextBullet;

		/// <summary>
		/// Milliseconds between straight ranged shots.
		/// </summary>
		private int _maxTimeToNextBullet = 5000;
	}
}
