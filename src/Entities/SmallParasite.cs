/*
 * A slithering mob that wanders while idle, chases targets within its view range, whips them with
 * a tendril drawn in front of its body, and now and then throws a ParasiticAbcess at them. Update
 * runs the base update, the slither loop, the tendril's scale mirroring and rotation easing, and
 * then the AI when PooBrain is false. The AI picks actions through PerformAction, and
 * PerformActionHelper turns each action into animation, movement and collision state. A throw's
 * velocity is worked out when the throw is chosen and held in _throwVelocity until the tendril's
 * spawn event fires, and only the host creates the projectile then.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using SignsOfLife.Spriter;
using SignsOfLife.Utils;
using SignsOfLife.Maps;
using Demina;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.HeldItems.Throwables.Grenades;
using SignsOfLife.Entities.Mobs.Actions;
using SignsOfLife.Network;

namespace SignsOfLife.Entities
{
	class SmallParasite : Mobs.SpriterMob
	{
		private AdditionalSpriterAnimator _leftTendril;
		private AdditionalSpriterAnimator _rightTendril;

		/// <summary>
		/// Goal rotation for the tendril while an attack action runs. UpdateAI_Angry sets it when a
		/// melee starts, and Update eases toward it. At any other time Update eases the tendril
		/// back to 0.
		/// </summary>
		private float _destAttackAngle = 0f;

		private Cue _slitherCue;

		/// <summary>
		/// Carries the launch velocity from the barrage decision in UpdateAI_Angry to the later
		/// "EVT|spawn_projectile" tendril event.
		/// </summary>
		private Vector2 _throwVelocity = Vector2.Zero;

		/// <summary>
		/// The constructor sets this to 85, so 85 is the melee distance that UpdateAI_Angry
		/// compares against.
		/// </summary>
		private int MeleeRange = 40;

		/// <summary>
		/// A barrage is only rolled when the target's distance is strictly between these two
		/// bounds.
		/// </summary>
		private int MinThrowRange = 150;
		private int MaxThrowRange = 800;

		public SmallParasite()
			:base("Small Parasite", "Spriter/Creatures/SmallParasite/smallParasite", 26, 16, 8f)
		{
			_livingEntityType = LivingEntityType.SMALL_PARASITE;

			CanScan = true;

			// Walking speed; both walk actions copy it into _speed.
			fp = 0.1f;

			MeleeRange = 85;
			ViewRange = 1000f;
			_meleeDamage = 15f;

			AIState = AIState.IDLE;

			_boundingRadiusRough = 100;

			Health = 100f;
			MaxHealth = 100f;

			// These entries form the "idle" group that UpdateAI_Idle draws from with
			// GetRandomAction when it finds no target.
			AddRandomAction(LivingEntityAction.IDLE, 1f, 1000, 2000, "idle");
			AddRandomAction(LivingEntityAction.WALK_LEFT, 2f, 1000, 2000, "idle");
			AddRandomAction(LivingEntityAction.WALK_RIGHT, 2f, 1000, 2000, "idle");

			SetBestiaryScale(1f);
			SetBestiaryOffset(10, 15);

			_blacklistTargetTypes.Add(LivingEntityType.PARASITIC_FLAGELLA);
			_blacklistTargetTypes.Add(LivingEntityType.TALL_GRASS_0);
		}

		protected override void AnimatorLoaded()
		{
			// Starts the body in its idle action before the tendril exists. Update returns early
			// until _leftTendril is set.
			PerformAction(LivingEntityAction.IDLE, -1, -1);

			MonoGameDebugAnimator animator = SpriterUtils.LoadSpriterAnimator("Spriter/Creatures/SmallParasite/Tendril/parasiteTendril");
			// The tendril has its own animator, and its events and finish callbacks drive
			// projectile spawning, sound effects and the return to idle.
			_leftTendril = new AdditionalSpriterAnimator(this, "small_parasite_left", animator, 0f, null, Vector2.Zero);
			_leftTendril.Animator.Play("idle");

			// Replaces the front animator list, so the tendril is the only entry in it.
			_frontAdditionalAnimators = new List<AdditionalSpriterAnimator>();
			_frontAdditionalAnimators.Add(_leftTendril);

			_leftTendril.AddBoneCollisionPoint("parasite_tendril_seg5", Vector2.Zero);
			_leftTendril.AddBoneCollisionPoint("parasite_tendril_seg5", Vector2.Zero);

			_leftTendril.Animator.EventTriggered += _leftTendril_EventTriggered;
			_leftTendril.Animator.AnimationFinished += _leftTendril_AnimationComplete;
		}

		#region Tendril Animations

		protected void _leftTendril_EventTriggered(string eventName)
		{
			// Events are ignored while the tendril has a queued NextAnimation. This keeps an
			// outgoing animation from spawning projectiles or playing sounds mid-blend.
			if (_leftTendril.Animator.NextAnimation != null)
				return;

			if (eventName == "EVT|spawn_projectile")
			{
				if (NetworkUtils.IsHost)
				{
					// The projectile is centred on the tendril's "PNT|COL" point by subtracting
					// half its size, and takes the velocity stored by UpdateAI_Angry.
					Vector2 posCol = SpriterUtils.GetSpriterGlobalPointPosition(_leftTendril.Animator, "PNT|COL");
					Vector2 offset = posCol - CurGlobalCenter;

					Console.WriteLine(offset.X.ToString() + ", " + offset.Y.ToString());

					ParasiticAbcess grenade = new ParasiticAbcess();
					grenade.X = posCol.X - grenade.Width / 2;
					grenade.Y = posCol.Y - grenade.Height / 2;
					grenade.Velocity = _throwVelocity;
					
					_map.ServerOnlyAddItem(grenade);
				}
			}

			else if (eventName == "sfx_whip")
			{
				AudioHandler.PlayPositionalSoundFX("parasite_whip", CurGlobalCenter, 0f);
				return;

			}

			else if (eventName == "sfx_whipCrack")
			{
				AudioHandler.PlayPositionalSoundFX("parasite_whipCrack", CurGlobalCenter, 0f);
				return;
			}
		}

		protected void _leftTendril_AnimationComplete(string animationName)
		{
			// Whip and slap are one-shot tendril animations; blending back to idle is what lets
			// the tendril loop again between attacks.
			if (animationName == "whip" || animationName == "slap")
			{
				_leftTendril.Animator.Transition("idle", 250f);
				return;
			}
		}

		#endregion

		protected override void _animator_AnimationFinished(string animationName)
		{
			// A flinch resumes whichever persistent animation was running, while the body's attack
			// animation hands back to idle.
			if (animationName == "flinch")
			{
				ContinuePersistentAnimation();
				return;
			}

			if (animationName == "attack")
			{	
				PlayPersistentAnimation("idle", 250f);
				return;
			}
		}

		protected override void _animator_EventTriggered(string eventName)
		{
			base._animator_EventTriggered(eventName);
		}

		public override void Update(GameTime gameTime, Map map)
		{
			base.Update(gameTime, map);

			if (Dying)
				return;

			if (_leftTendril == null)
				return;

			// The slither loop is refreshed every frame while walking, using the distance to the
			// player. PerformActionHelper stops it when a non-walk action starts.
			if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT || _curLivingEntityAction == LivingEntityAction.WALK_LEFT)
			{
				float slitherDist = GeomUtils.distance(CurGlobalCenter, SpaceGame._playerEntity.CurGlobalCenter);

				_slitherCue = AudioHandler.UpdatePersistentCue(_slitherCue, "parasite_slither_loop", slitherDist, true);
			}

			if (_leftTendril.Animator != null)
			{
				// Copies the body's horizontal scale so the tendril mirrors along with the body,
				// while keeping the tendril's own vertical scale.
				_leftTendril.Animator.Scale = new Vector2(_animator.Scale.X, _leftTendril.Animator.Scale.Y);
			}

			UpdateAwareness(gameTime);
			UpdateMelee(gameTime);

			float destAngle = 0f;
			float curAngle, deltaAngle;
			float rotSpeed;

			if (_curLivingEntityAction == LivingEntityAction.ATTACK_RIGHT || _curLivingEntityAction == LivingEntityAction.ATTACK_LEFT)
			{
				if (Target != null)
				{
					destAngle = _destAttackAngle;
				}
			}

			curAngle = _leftTendril.GetRotation();
			deltaAngle = GeomUtils.diffAngleRadSlow(curAngle, destAngle);
			// The turn rate is 3π radians per second. At a 16 ms frame the step is 0.016 × 3π ≈
			// 0.151 rad, so a 1 rad gap closes in about 7 frames.
			rotSpeed = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * Math.PI * 3f);

			// A positive difference steps the angle down and a negative one steps it up. Once the
			// gap fits inside one step, the angle snaps to the goal so it does not overshoot back
			// and forth.
			if (Math.Abs(deltaAngle) > rotSpeed)
			{
				if (deltaAngle > 0)
				{
					curAngle -= rotSpeed;
				}

				else if (deltaAngle < 0)
				{
					curAngle += rotSpeed;
				}
			}
			else
			{
				curAngle = destAngle;
			}

			_leftTendril.SetRotation(curAngle);

			if (PooBrain == false)
			{
				UpdateWithAI(gameTime, map);
			}
		}

		public override void Damaged(float damage, Vector2 collisionPoint, Demina.Bone bone)
		{
			base.Damaged(damage, collisionPoint, bone);

			// CanFlinch stops a flinch from restarting while one is playing or queued, and blocks
			// it during deploy and death.
			if (CanFlinch())
			{
				PlayAnimationOnce("flinch", _defaultTransitionTime * 1000f);
			}
		}

		private bool CanFlinch()
		{
			if (_curLivingEntityAction == LivingEntityAction.DEPLOY || _curLivingEntityAction == LivingEntityAction.DIE)
				return false;

			if (_animator.CurrentAnimation.Name == "flinch")
				return false;

			if (_animator.NextAnimation != null && _animator.NextAnimation.Name == "flinch")
				return false;

			return true;
		}


		private void UpdateWithAI(GameTime gameTime, Map map)
		{
			// While DisruptTime is positive, no AI state runs at all.
			if (DisruptTime > 0)
				return;

			switch (AIState)
			{
				case AIState.IDLE:
				UpdateAI_Idle();
				break;

				case AIState.ANGRY:
				UpdateAI_Angry();
				break;
			}
		}

		public void UpdateAI_Idle()
		{
			// Don't even try.
			if (IsOnEdge == true && IsOnCliff == false && isMoving == true)
				return;

			// When frustrated while moving on the ground, the mob turns around. Direction -1 means
			// it was heading left, so it now walks right.
			if (_frustrated && isMoving && IsOnGround() == true)
			{
				if (Direction == -1)
				{
					PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
					return;
				}

				else
				{
					PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
					return;
				}
			}

			// Turns around when the current walk direction is blocked.
			switch (_curLivingEntityAction)
			{
				case LivingEntityAction.WALK_LEFT:
				if (_canMoveLeft == false)
				{
					PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
					return;
				}
				break;

				case LivingEntityAction.WALK_RIGHT:
				if (_canMoveRight == false)
				{
					PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
					return;
				}
				break;
			}

			// No new decisions are made while airborne.
			if (IsOnGround() == false)
				return;

			// Decisions are made only when fn reaches fm, and fn is reset here. On a hit, the mob
			// walks toward the target's side and switches to ANGRY; otherwise it picks a random
			// idle-group action.
			if (fn >= fm)
			{
				fn = 0;

				Target = FindTarget(ViewRange, true, true);

				// Time to get angry!
				if (Target != null)
				{
					if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
					{
						PerformAction(LivingEntityAction.WALK_RIGHT, 2000, 2000);
					}

					else
					{
						PerformAction(LivingEntityAction.WALK_LEFT, 2000, 2000);
					}

					AIState = AIState.ANGRY;
					return;
				}

				RandomAction ra = GetRandomAction("idle");

				if (ra != null)
					PerformAction(ra.LivingEntityAction, ra.MinDurationMS, ra.MaxDurationMS);
			}
		}

		private bool IsAttacking()
		{
			if (_curLivingEntityAction == LivingEntityAction.ATTACK_LEFT || _curLivingEntityAction == LivingEntityAction.ATTACK_RIGHT)
				return true;

			return false;
		}

		private bool CanMeleeAttack()
		{
			if (_curLivingEntityAction == LivingEntityAction.RUN_ATTACK_IMPACT)
				return false;

			return true;
		}

		public void UpdateAI_Angry()
		{
			switch (_curLivingEntityAction)
			{
				case LivingEntityAction.WALK_LEFT:
				if (_canMoveLeft == false)
				{
					PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
					return;
				}
				break;

				case LivingEntityAction.WALK_RIGHT:
				if (_canMoveRight == false)
				{
					PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
					return;
				}
				break;
			}

			// dist stays 0 when there is no target. Because 0 is below MinThrowRange, the barrage
			// check further down cannot pass with it.
			float dist = 0f;

			if (Target != null)
			{
				dist = GeomUtils.distance(CurGlobalCenter, Target.CurGlobalCenter);

				// The melee attack needs the target within MeleeRange (85), no run-attack impact
				// in progress, and no attack already running.
				if (CanMeleeAttack() && dist < MeleeRange && !IsAttacking())
				{
					if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
					{
						// The aim angle is shifted by π/2 because the tendril's rest pose is
						// vertical.
						_destAttackAngle = GeomUtils.getAimAngleRad(CurGlobalCenter, Target.CurGlobalCenter);
						_destAttackAngle += (float)Math.PI * 0.5f; //default angle is: || | (vertical line)
						PerformAction(LivingEntityAction.ATTACK_LEFT, 2000, 2000);
					}

					else
					{
						_destAttackAngle = GeomUtils.getAimAngleRad(CurGlobalCenter, Target.CurGlobalCenter);
						_destAttackAngle += (float)Math.PI * 0.5f; //default angle is: || | (vertical line)
						// On the right the body is flipped, so the angle gets a further π to land
						// on the opposite side.
						_destAttackAngle += (float)Math.PI; //flip to other side of unit circle;
						PerformAction(LivingEntityAction.ATTACK_RIGHT, 2000, 2000);
					}
				}
			}

			if (fn >= fm)
			{
				fn = 0;

				// The target is searched for again. dist below still holds the distance measured
				// to the previous target before this search.
				Target = FindTarget(ViewRange, true, true);

				if (Target == null)
				{
					AIState = AIState.IDLE;
					return;
				}

				// Mob chose to do a barrage!
				float barrageChance = 0.1f;
				// Each timer tick has a 10% chance of a barrage. For example, at dist 400 with a
				// roll of 0.05, the mob throws; at dist 100 it never does.
				if (dist > MinThrowRange && dist < MaxThrowRange && MathUtils.random.NextDouble() < barrageChance)
				{
					Vector2 launchPoint;

					if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
					{
						// The launch point sits 67 to the target's side and 21 up from the centre.
						// The trajectory from there to the target is stored for the spawn event.
						launchPoint = CurGlobalCenter + new Vector2(-67, -21);

						_throwVelocity = GeomUtils.CalculateTrajectoryVelocity(launchPoint, Target.CurGlobalCenter, 50.0f, Physics.NORMAL_GRAVITY);

						PerformAction(LivingEntityAction.THROW_LEFT, 2000, 2000);
					}

					else
					{
						launchPoint = CurGlobalCenter + new Vector2(67, -21);

						_throwVelocity = GeomUtils.CalculateTrajectoryVelocity(launchPoint, Target.CurGlobalCenter, 50.0f, Physics.NORMAL_GRAVITY);

						PerformAction(LivingEntityAction.THROW_RIGHT, 2000, 2000);
					}


					return;
				}

				// With no barrage, the mob keeps walking toward the target's side.
				if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
				{
					PerformAction(LivingEntityAction.WALK_LEFT, 1000, 2000);
				}

				else
				{
					PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 2000);
				}
			}
		}

		protected override void StartDeath()
		{
			base.StartDeath();
			PerformAction(LivingEntityAction.DIE, 0, 0);
		}

		protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
		{
			if (livingEntityAction != LivingEntityAction.WALK_LEFT && livingEntityAction != LivingEntityAction.WALK_RIGHT)
			{
				// The slither loop only belongs to walking, so any other action cuts it off
				// immediately.
				if (_slitherCue != null && _slitherCue.IsPlaying)
					_slitherCue.Stop(AudioStopOptions.Immediate);
			}

			if (livingEntityAction != LivingEntityAction.JUMP)
			{
				isRunning = false;
			}

			// Body collisions and animator speed are reset on every action; only the melee attack
			// cases turn body collisions back on.
			_collisionsEnabled = false;
			_animator.Speed = 1f;

			switch (livingEntityAction)
			{
				case LivingEntityAction.ATTACK_LEFT:
				{
					_collisionsEnabled = true;
					isMoving = false;
					Direction = -1;
					IsFlipped = false;
					PlayAnimationOnce("attack", 125f);

					// Melee uses the tendril's "whip" and turns tendril collisions on. The throw
					// cases use "slap" and also enable tendril collisions, while leaving body
					// collisions off.
					_leftTendril.Animator.Transition("whip", 250f);
					_leftTendril.CollisionsEnabled = true;
				}
				break;

				case LivingEntityAction.ATTACK_RIGHT:
				{
					_collisionsEnabled = true;
					isMoving = false;
					Direction = 1;
					IsFlipped = true;
					PlayAnimationOnce("attack", 125f);

					_leftTendril.Animator.Transition("whip", 250f);
					_leftTendril.CollisionsEnabled = true;
				}
				break;

				case LivingEntityAction.THROW_LEFT:
				{
					_collisionsEnabled = false;
					isMoving = false;
					Direction = -1;
					IsFlipped = false;
					PlayAnimationOnce("attack", 125f);

					_leftTendril.Animator.Transition("slap", 250f);
					_leftTendril.CollisionsEnabled = true;
				}
				break;

				case LivingEntityAction.THROW_RIGHT:
				{
					_collisionsEnabled = false;
					isMoving = false;
					Direction = 1;
					IsFlipped = true;
					PlayAnimationOnce("attack", 125f);

					_leftTendril.Animator.Transition("slap", 250f);
					_leftTendril.CollisionsEnabled = true;
				}
				break;

				case LivingEntityAction.DIE:
				{
					// Marks the mob dying, starts the corpse timer and zeroes health. Update stops
					// right after the base update once Dying is set.
					this.Dying = true;
					_dieTimeRemaining = LivingEntity.CORPSE_STAY_TIME;
					this.Health = 0f;
					isMoving = false;
					PlayPersistentAnimation("death", 125f);

					PlayDeathEffects();
				}
				break;

				case LivingEntityAction.WALK_LEFT:
				{
					Direction = -1;
					IsFlipped = false;
					isMoving = true;
					_speed = fp;

					PlayPersistentAnimation("slither", 125f);
				}
				break;

				case LivingEntityAction.WALK_RIGHT:
				{
					Direction = 1;
					IsFlipped = true;
					isMoving = true;
					_speed = fp;

					PlayPersistentAnimation("slither", 125f);
				}
				break;

				default:
				base.PerformActionHelper(livingEntityAction);
				break;
			}
		}

		public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
		{
			base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
		}
	}
}
