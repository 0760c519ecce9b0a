/*
 * A ground mob that wanders while idle and, once it has a target, runs toward it and leaps at it
 * when it is within 200 units. Update runs the base update and awareness, runs the AI only on the
 * host, and then sets CollisionsEnabled from _ignoreFriction so the ant's hits are live only
 * during a leap. A leap happens in stages: PerformAction plays "leap", the "doLeap" keyframe
 * launches the ant and sets _ignoreFriction, and landing (through LAND) or hitting a living entity
 * clears the flag again. When damaged, the ant targets whoever hurt it and alerts other ants
 * through the map.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Demina;
using SignsOfLife.Utils;
using SignsOfLife.Maps;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Audio;
using SignsOfLife.Network;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities
{
	class SoldierAnt : Mobs.RiggedMob
	{
		/// <summary>
		/// Randomized in the constructor to the range [0.5, 1.5), this scales the leap's horizontal
		/// speed. For example, a strength of 0.8 gives a VelX of ±4.
		/// </summary>
		private float _strength = 1f;

		/// <summary>
		/// Spread angle (π/4) and speed range (4 to 8) passed to EmitGibs on death.
		/// </summary>
		private float _gibAngleRange = (float)(Math.PI * 0.25f);
		private float _minGibVelocity = 4f;
		private float _maxGibVelocity = 8f;

		private List<string> _gibNames = new List<string>() { "soldier_ant_gib_0",
															"soldier_ant_gib_1",
															"soldier_ant_gib_2",
															"soldier_ant_gib_3",
															"soldier_ant_gib_4",
															"soldier_ant_gib_5",
															"soldier_ant_gib_6",
															"soldier_ant_gib_7"
		};

		public SoldierAnt()
			: base("Soldier Ant", 45, 20, 7f)
		{
			_livingEntityType = LivingEntityType.SOLDIER_ANT;

			AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/SoldierAnt/ant_soldier_idle"));
			AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/SoldierAnt/ant_soldier_walk"));
			AddAnimation("land", ContentHandler.GetAnimation("Animations/Mobs/SoldierAnt/ant_soldier_land"));
			AddAnimation("leap", ContentHandler.GetAnimation("Animations/Mobs/SoldierAnt/ant_soldier_leap"));
			AddAnimation("spawn", ContentHandler.GetAnimation("Animations/Mobs/SoldierAnt/ant_soldier_spawn"));
			StartAnimation("idle");

			// fp is the walking speed and fo the running speed; PerformActionHelper copies one or
			// the other into Speed.
			fp = 0.2f;
			fo = 0.4f;
			_speed = fp;

			JumpHeight = 7f;

			_animationOffsetX += 28;
			_animationOffsetY += 8;

			// The eye point is centred horizontally and placed 35 above the body's centre.
			EyeOffset = new Vector2(Width / 2, (Height / 2) - 35);
			_strength = 0.5f + (float)MathUtils.random.NextDouble();

			BoundingRadiusRough = 100;
			HostileToDecoyIfAngry = true;

			ViewRange = 1600f;

			// Adds a collision point on the head bone, offset 6 in texture space.
			BoneCollisionPoint bcp = new BoneCollisionPoint();
			bcp.BoneName = "ant_soldier_head";
			bcp.CollisionPointTextureOffset = new Vector2(0, 6);
			BoneCollisionPoints.Add(bcp);

			// Every ant-family type, this one included, is added to IgnoreCollisionBoneEntities.
			IgnoreCollisionBoneEntities.Add(LivingEntityType.ANT);
			IgnoreCollisionBoneEntities.Add(LivingEntityType.ANT_VOLATILE);
			IgnoreCollisionBoneEntities.Add(LivingEntityType.ANT_EGG);
			IgnoreCollisionBoneEntities.Add(LivingEntityType.ANT_EGG_VOLATILE);
			IgnoreCollisionBoneEntities.Add(LivingEntityType.ANT_QUEEN);
			IgnoreCollisionBoneEntities.Add(LivingEntityType.SOLDIER_ANT);
			IgnoreCollisionBoneEntities.Add(LivingEntityType.ANT_LARVA);
		}

		protected override void InitializeDrops()
		{
			AddDrop(Items.InventoryItemType.ANT_ICHOR, 0, 1, 1.0f);
			AddDrop(Items.InventoryItemType.ANT_CHITIN, 0, 1, 1.0f);
		}

		protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
		{
			base.KeyframeTriggerEvent(sender, e);

			if (e.TriggerString == "animationComplete")
			{
				// Zeroing fm after a landing lets the next idle timer check, or the angry
				// no-target check, pass at once, so the ant picks its next move right away.
				if (_animationPlayer.CurrentAnimation == "land")
				{
					fm = 0;
				}
			}

			else if (e.TriggerString == "doLeap")
			{
				// The leap's actual launch happens on this keyframe. It sets _ignoreFriction,
				// which Update uses to enable collisions until landing or a hit clears it.
				if (_curLivingEntityAction == LivingEntityAction.LEAP_LEFT)
				{
					_ignoreFriction = true;
					Direction = -1;
					IsFlipped = false;
					isMoving = true;
					VelX = -5f * _strength;
					Jump();
				}
				else if (_curLivingEntityAction == LivingEntityAction.LEAP_RIGHT)
				{
					_ignoreFriction = true;
					Direction = 1;
					IsFlipped = true;
					isMoving = true;
					VelX = 5f * _strength;
					Jump();
				}
			}
		}

		public override void Update(GameTime gameTime, Map map)
		{
			base.Update(gameTime, map);

			if (Dying)
				return;
			
			UpdateAwareness(gameTime);

			// The AI only runs on the host; peers get the movement that results from it.
			if (NetworkUtils.IsHost)
			{
				UpdateWithAI(gameTime);
			}

			// Collisions follow _ignoreFriction, which limits hit checks to the airborne part of a
			// leap.
			if (_ignoreFriction)
			{
				CollisionsEnabled = true;
			}
			else
			{
				CollisionsEnabled = false;
			}

			UpdateMelee(gameTime);
		}

		protected override void UpdateWithAI(GameTime gameTime)
		{
			base.UpdateWithAI(gameTime);

			// When the current walk or run is blocked, fn is set to fm so the state handlers below
			// treat their timer as expired and choose a new move this tick.
			if (_curLivingEntityAction == LivingEntityAction.WALK_LEFT && _canMoveLeft == false)
			{
				fn = fm;
			}

			if (_curLivingEntityAction == LivingEntityAction.WALK_RIGHT && _canMoveRight == false)
			{
				fn = fm;
			}

			if (_curLivingEntityAction == LivingEntityAction.RUN_LEFT && _canMoveLeft == false)
			{
				fn = fm;
			}

			if (_curLivingEntityAction == LivingEntityAction.RUN_RIGHT && _canMoveRight == false)
			{
				fn = fm;
			}


			switch (AIState)
			{
				case AIState.IDLE:
				UpdateAI_Idle(gameTime, _map);
				break;

				case AIState.ANGRY:
				UpdateAI_Angry(gameTime, _map);
				break;
			}
		}

		private void UpdateAI_Idle(GameTime gameTime, Map map)
		{
			// Once any target is set, for example by DamagedByEntity, the idle state hands over to
			// ANGRY.
			if (Target != null)
			{
				this.AIState = AIState.ANGRY;
				return;
			}

			if (fn >= fm)
			{
				fn = 0;

				MathUtils.random.NextDouble();
				// A 50/50 choice between left and right. If that side is blocked, the ant idles
				// for 250 to 500 instead of walking.
				if (MathUtils.random.NextDouble() < 0.5)
				{
					if (_canMoveLeft == true)
					{
						PerformAction(LivingEntityAction.WALK_LEFT, 2000, 4000);
					}
					else
					{
						PerformAction(LivingEntityAction.IDLE, 250, 500);
					}
				}

				else
				{
					if (_canMoveRight == true)
					{
						PerformAction(LivingEntityAction.WALK_RIGHT, 2000, 4000);
						fm = MathUtils.random.Next(2000, 4000);
					}
					else
					{
						PerformAction(LivingEntityAction.IDLE, 250, 500);
					}
				}
			}
		}

		protected override void HitLivingEntity(LivingEntity livingEntity, float damageModifier)
		{
			base.HitLivingEntity(livingEntity, damageModifier);

			// Clearing the flag ends the leap's hit window, because the next Update turns
			// collisions off. This lets one leap land at most one hit.
			_ignoreFriction = false;
		}

		private void UpdateAI_Angry(GameTime gameTime, Map map)
		{
			// With no target and the timer expired, the ant turns collisions off and goes back to
			// idle.
			if (Target == null && fn >= fm)
			{
				CollisionsEnabled = false;
				this.AIState = AIState.IDLE;
				return;
			}

			if (Target != null)
			{
				// While there is a target, the ant re-decides every 100 ms, since fn counts
				// elapsed milliseconds.
				fm = 100;

				// While a leap is in flight, the timer is held at 0 so no new action can cut the
				// leap short.
				if (_ignoreFriction)
				{
					fn = 0;
					return;
				}

				fn += gameTime.ElapsedGameTime.Milliseconds;
				if (fn >= fm)
				{
					fn = 0;

					if (_curLivingEntityAction != LivingEntityAction.LEAP_RIGHT && _curLivingEntityAction != LivingEntityAction.LEAP_LEFT)
					{
						// New moves start only when the ant is on the ground and neither playing
						// nor blending into "land".
						if (_isOnGround == true && _animationPlayer.TransitionAnimation != "land" && _animationPlayer.CurrentAnimation != "land")
						{
							// The leap distance is 200. For example, a target 150 away triggers a
							// leap toward its side, while one 300 away makes the ant run, or idle
							// if that side is blocked.
							if (GeomUtils.isWithin(Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, CurGlobalCenter.X, CurGlobalCenter.Y, 200f))
							{
								// If it's super close, leap on it!
								if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
								{
									PerformAction(LivingEntityAction.LEAP_LEFT, 0, 0);
								}

								else
								{
									PerformAction(LivingEntityAction.LEAP_RIGHT, 0, 0);
								}
							}

							else
							{
								if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
								{
									if (_canMoveLeft == true)
									{
										PerformAction(LivingEntityAction.RUN_LEFT, 250, 500);
									}
									else
									{
										PerformAction(LivingEntityAction.IDLE, 250, 500);
									}
								}

								else
								{
									if (_canMoveRight == true)
									{
										PerformAction(LivingEntityAction.RUN_RIGHT, 250, 500);
									}
									else
									{
										PerformAction(LivingEntityAction.IDLE, 250, 500);
									}
								}
							}
						}
					}
				}
			}
		}

		public override void DamagedByEntity(DynamicEntity entityDamager)
		{
			base.DamagedByEntity(entityDamager);

			// Only the host changes targets and alerts nearby ants, passing the damager, the ant's
			// position and 3000. The hurt sound plays on every peer.
			if (NetworkUtils.IsHost)
			{
				Target = entityDamager;

				_map.AnnoyedAnts(entityDamager, CurGlobalCenter, 3000f);

				PissedOffBy(entityDamager);
			}

			PlayDamageSound("creature_ant_small_hurt", 1000f);
		}

		protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
		{
			switch (livingEntityAction)
			{
				case LivingEntityAction.WALK_LEFT:
				{
					if (MathUtils.random.NextDouble() < 0.2)
						AudioHandler.PlayPositionalSoundFX("creature_ant_small_idle", CurGlobalCenter, 0f);

					Direction = -1;
					IsFlipped = false;
					isMoving = true;
					Speed = fp;

					// Walking and running share the "walk" animation but differ in speed. The
					// animation is only restarted when it is not already playing, so switching
					// between walk and run does not reset it.
					if (_persistentAnimation != "walk")
						PlayPersistentAnimation("walk", 0.25f);
				}
				break;

				case LivingEntityAction.WALK_RIGHT:
				{
					if (MathUtils.random.NextDouble() < 0.2)
						AudioHandler.PlayPositionalSoundFX("creature_ant_small_idle", CurGlobalCenter, 0f);

					Direction = 1;
					IsFlipped = true;
					isMoving = true;
					Speed = fp;

					if (_persistentAnimation != "walk")
						PlayPersistentAnimation("walk", 0.25f);
				}
				break;

				case LivingEntityAction.RUN_LEFT:
				{
					if (MathUtils.random.NextDouble() < 0.2)
						AudioHandler.PlayPositionalSoundFX("creature_ant_small_idle", CurGlobalCenter, 0f);

					Direction = -1;
					IsFlipped = false;
					isMoving = true;
					Speed = fo;

					if (_persistentAnimation != "walk")
						PlayPersistentAnimation("walk", 0.25f);
				}
				break;

				case LivingEntityAction.RUN_RIGHT:
				{
					if (MathUtils.random.NextDouble() < 0.2)
						AudioHandler.PlayPositionalSoundFX("creature_ant_small_idle", CurGlobalCenter, 0f);

					Direction = 1;
					IsFlipped = true;
					isMoving = true;
					Speed = fo;

					if (_persistentAnimation != "walk")
						PlayPersistentAnimation("walk", 0.25f);
				}
				break;

				case LivingEntityAction.IDLE:
				{
					isMoving = false;
					PlayPersistentAnimation("idle", 0.25f);
				}
				break;

				case LivingEntityAction.LEAP_LEFT:
				{
					if (MathUtils.random.NextDouble() < 0.5)
						AudioHandler.PlayPositionalSoundFX("creature_ant_small_attack", CurGlobalCenter, 0f);

					Direction = -1;
					IsFlipped = false;
					// The ant stays still during the wind-up; the "doLeap" keyframe sets its
					// velocity and starts the jump.
					isMoving = false;

					PlayAnimationOnce("leap", 0.5f);
				}
				break;

				case LivingEntityAction.LEAP_RIGHT:
				{
					if (MathUtils.random.NextDouble() < 0.5)
						AudioHandler.PlayPositionalSoundFX("creature_ant_small_attack", CurGlobalCenter, 0f);

					Direction = 1;
					IsFlipped = true;
					isMoving = false;

					PlayAnimationOnce("leap", 0.5f);
				}
				break;

				case LivingEntityAction.LAND:
				{
					isMoving = false;
					PlayAnimationOnce("land", 0.125f);

					// Landing ends the leap state, which also switches collisions off on the next
					// Update.
					_ignoreFriction = false;
				}
				break;

				case LivingEntityAction.DIE:
				{
					AudioHandler.PlayPositionalSoundFX("creature_ant_small_die", CurGlobalCenter, 0f);
					// On death the ant plays its sound, throws its eight gib pieces, is flagged
					// IsDead and triggers the death particles.
					EmitGibs(_gibNames, _gibAngleRange, _minGibVelocity, _maxGibVelocity);
					IsDead = true;

					ParticleHandler.TriggerManagedOnce("ParticleEffects/ant_death", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
				}
				break;

				default:
				base.PerformActionHelper(livingEntityAction);
				break;
			}
		}

		public override void CollidedHard(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
		{
			base.CollidedHard(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);

			if (Dying)
				return;

			// Only a hard hit on the bottom side counts as a landing, and never while dying.
			if (collidedSide == BoxSide.BOTTOM)
			{
				PerformAction(LivingEntityAction.LAND, 0, 0);
			}
		}

		protected override void StartDeath()
		{
			base.StartDeath();
			PerformAction(LivingEntityAction.DIE, 0, 0);
		}
	}
}
