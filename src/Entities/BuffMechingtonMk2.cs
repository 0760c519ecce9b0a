/*
 * Runs a multi-phase robot-chicken boss whose armour regions must be broken in order. On the host,
 * Update calls UpdateWithAI, which hands off to a handler for the current AI state. Handlers
 * request actions through PerformAction, and PerformActionHelper turns each action into
 * animations, facing, speed and cooldowns. Events and finished callbacks from the body and turret
 * animators spawn eggs, shockwaves, explosions, bombs and laser shots, and chain follow-up
 * animations. Hits on open vents drain separate head, tail, chest and brain pools; the first three
 * trigger stagger actions that advance the AI state, and the brain triggers death.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Items.Elevators;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Spriter;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;
using SpriterDotNet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SignsOfLife.Entities
{
	/// <summary>
	/// Boss mob built on a Spriter skeleton plus one extra turret animator. Its vent, stagger and
	/// killed flags decide the AI phase, the collision ignore list, crit levels and the state that
	/// is networked.
	/// </summary>
	class BuffMechingtonMk2 : SpriterMob
	{
			
		#region Static Variables
		/// <summary>
		/// Sprite sheet used to draw the charging big ball; the constructor takes the ball's source
		/// rectangle from the "bm_bigBall" item bounds.
		/// </summary>
		protected static string _inventorySpriteSheetPath = "SpriteSheets/InventorySpriteSheet";
		#endregion

		
		#region Variables
			#region Related To Game Logic Stuff
		private List<LivingEntityAction> _noFlinchActions = new List<LivingEntityAction>() {
			LivingEntityAction.ATTACK_LEFT,
			LivingEntityAction.ATTACK_RIGHT,
			LivingEntityAction.MISC_ACTION_0
		};
		private string _flinchAnimationString = "roost";
		/// <summary>
		/// Starts empty and nothing in this class adds to it, so the check against it in each AI
		/// handler never blocks on its own.
		/// </summary>
		private List<string> _noAIAnimations = new List<string>();
		/// <summary>
		/// Animation names compared by IsMeleeAttacking and passed to PlayAnimationOnce, so each
		/// must match an animation in the Spriter file.
		/// </summary>
		private string _peckAnimationString = "melee_scratch";
		private string _groundPeckAnimationString = "peck_ground";
		private string _advancedPeckAnimationString = "melee_peck_windup";
		private string _fastAdvancedPeckAnimationString = "explosive_peck";
		private string _emitBounceProjectileString = "emit_bounce_projectile";
		/// <summary>
		/// Added to the egg bone position when a LayEgg event spawns an egg or brood; when the boss
		/// is not flipped, a further 16 px is added on X.
		/// </summary>
		private Vector2 spawnOffset = new Vector2(-29.5f, -47f);
		/// <summary>
		/// Centre-to-centre distances to the target below which the phase AI picks a scratch (300)
		/// or a ground or advanced peck (400).
		/// </summary>
		private float _minMeleeRange = 300f;
		private float _minGroundPeckRange = 400f;
		private float _minAdvancedPeckRange = 400f;
 
			#endregion

			#region Related To Each Phase



				#region Phase 1

		/// <summary>
		/// Cooldowns count down in UpdateWithAI only while positive and are tested with &lt;= 0, so
		/// zero means ready. This one is set to its 10000 ms max by the heavy melee actions,
		/// including the fast phase 4 variants.
		/// </summary>
		private float _phase1GroundPeckCooldownRemainingMS = 0f;
		private float _phase1GroundPeckCooldownMaxMS = 10000f;

				#endregion


			#region Phase 2

		/// <summary>
		/// Set by EXPOSE_HEAD; it decides which head bones ignore collision and whether the head
		/// vent bones can crit.
		/// </summary>
		private bool _headVentExposed = false;

		/// <summary>
		/// Set by STAGGER_HEAD. CatchUpPhase reads the head, tail and chest staggered flags to
		/// decide which phase the AI should be in.
		/// </summary>
		private bool _headStaggered = false;

		/// <summary>
		/// Head vent pool drained by DamagedBone. Hits are ignored once it is not positive, so
		/// STAGGER_HEAD fires only on the hit that takes it to zero or below; ResetFight refills
		/// it.
		/// </summary>
		private float _curHeadHealth = 100f;

		private float _maxHeadHealth = 100f;


		private bool _tailVentExposed = false;

		private bool _tailStaggered = false;

		private float _curTailHealth = 100f;

		private float _maxTailHealth = 100f;

		/// <summary>
		/// Phase 2 cooldowns: the LAY_EGG actions in PerformActionHelper set the lay-egg one, and
		/// the advanced peck actions set the peck one.
		/// </summary>
		private float _phase2AdvancedPeckCooldownRemainingMS = 0f;
		private float _phase2AdvancedPeckCooldownMaxMS = 10000f;
		private float _phase2LayEggCooldownRemainingMS = 0f;
		private float _phase2LayEggCooldownMaxMS = 10000f;

		#endregion

			#region Phase 3

		private bool _chestVentExposed = false;

		private bool _chestStaggered = false;

		private float _curChestHealth = 100f;

		private float _maxChestHealth = 100f;

		/// <summary>
		/// Laser shots left in a roost volley. The roost roll sets it to 3, and it drops by one
		/// each time aiming turns into SHOOT_TARGET.
		/// </summary>
		private int _shotsRemaining = 0;

		private float _phase3LayEggCooldownRemainingMS = 0f;
		private float _phase3LayEggCooldownMaxMS = 10000f;

		/// <summary>
		/// Set by STAGGER_CHEST and by SetKilled; until then GetBoneCritLevel gives the braincase
		/// crit level 0.
		/// </summary>
		private bool _brainExposed = false;

		/// <summary>
		/// Brain pool. DamagedBone swaps in the damaged braincase map when it first drops to half
		/// and starts DIE when it reaches zero.
		/// </summary>
		private float _curBrainHealth = 100f;

		private float _maxBrainHealth = 100f;

		/// <summary>
		/// Phase 4 cooldowns. The phase 4 AI sets each one to twice its max, 8000 ms, when it
		/// starts the matching fast attack.
		/// </summary>
		private float _phase4GroundPeckCooldownRemainingMS = 0f;
		private float _phase4GroundPeckCooldownMaxMS = 4000f;

		private float _phase4AdvancedPeckCooldownRemainingMS = 0f;
		private float _phase4AdvancedPeckCooldownMaxMS = 4000f;

		private float _phase4LayEggCooldownRemainingMS = 0f;
		private float _phase4LayEggCooldownMaxMS = 10000f;

		/// <summary>
		/// Movement speed that HOVER_LEFT and HOVER_RIGHT assign while the boss drifts toward a
		/// perch.
		/// </summary>
		private float _hoverSpeed = 0.25f;



		#endregion

			#endregion

		/// <summary>
		/// Set when DIE runs and restored from the network or XML. Update pairs it with
		/// _killAnimationsSet so that a boss loaded as dead gets its dead pose once.
		/// </summary>
		private bool _killed = false;

		/// <summary>
		/// Vent bones for each armour region. DamagedBone uses them to route damage into the
		/// matching pool, and GetBoneCritLevel uses them to zero the crit level while that region
		/// is closed.
		/// </summary>
		private List<string> _exposedHeadBones = new List<string>() {
			"bm_mk2_forehead_exhaust",
			"bm_mk2_head_exhaust",
			"bm_mk2_forehead_exhaust_glow",
			"bm_mk2_head_exhaust_glow",

		};
		private List<string> _exposedTailBones = new List<string>() {
			"bm_mk2_tail_exhaust",
			"bm_mk2_tail_exhaust_glow"
		};

		private List<string> _exposedChestBones = new List<string>() {
			"bm_mk2_neckBase_exhaust",
			"bm_mk2_neckBase_exhaust_glow"
		};

		private List<string> _exposedBrainBones = new List<string>() {
			"bm_mk2_braincase"
		};

		private int _hideBoneFrames = 0;

		/// <summary>
		/// Turret animator attached to the wing turret bone. UpdateAll steers its rotation each
		/// frame, and its animations drive the laser charge and fire cycle.
		/// </summary>
		private AdditionalSpriterAnimator _additionalAnimator_Turret;


		private int _pIDThruster;
		/// <summary>
		/// Turret rotation the aim step turns toward. HandleShootingAI computes it once when aiming
		/// starts, and it is held through AIM_AT_TARGET and SHOOT_TARGET.
		/// </summary>
		private float _destAimAngle;

		/// <summary>
		/// Laser visuals. UpdateAll raises alpha at 5 per second and lowers it at 2 per second,
		/// grows the width toward the thin and then the thick value, and uses _drawLaser to choose
		/// between the growing and fading branches.
		/// </summary>
		private float _laserAlpha;
		private float _laserWidth;
		private bool _drawLaser;
		/// <summary>
		/// Where the beam stops, taken from the map ray cast in UpdateAll; DrawInWorld draws from
		/// the turret's beam_emit point to here.
		/// </summary>
		private Vector2 _laserEndPoint = Vector2.Zero;
		private float _thinLaserWidth = 1f;
		private float _thickLaserWidth = 8f;

		/// <summary>
		/// Set together with a 125 ms timer when the turret's chargeUp animation finishes. While it
		/// is set, UpdateAll widens the beam to the thick width and fires the impact once that
		/// width is reached.
		/// </summary>
		private bool _thicklaser = false;
		private float _laserTimeRemainingMS;
		private int _maxLaserLength = 2000;
		/// <summary>
		/// Countdown started at 250 ms once a jump jet starts falling; HOVER begins when it runs
		/// out.
		/// </summary>
		private double _hoverEngageDelayMS;




		#region Related To Physical Interaction

		
		/// <summary>
		/// Inventory sprite sheet, used here only to draw the charging big ball.
		/// </summary>
		private Texture2D _itemTexture;

		#endregion

		#region Related To Bone Stuff And Related Effects

		/// <summary>
		/// Bones skipped by collision while each vent is closed or open.
		/// SetIgnoreCollisionBoneState builds the ignore list from these, so a closed vent ignores
		/// its glow bones and an open vent ignores its exhaust plates.
		/// </summary>
		private List<string> _headNotExposedIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_head_exhaust_glow",
			"bm_mk2_forehead_exhaust_glow"
		};

		private List<string> _headExposedIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_head_exhaust",		
			"bm_mk2_forehead_exhaust"
		};

		private List<string> _tailNotExposedIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_tail_exhaust_glow"
		};

		private List<string> _tailExposedIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_tail_exhaust"
		};

		private List<string> _chestNotExposedIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_neckBase_exhaust_glow"
		};

		private List<string> _chestExposedIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_neckBase_exhaust"
		};

		/// <summary>
		/// Added on top of the open or closed chest list once the chest is staggered, so a
		/// staggered, open chest ignores both the exhaust and its glow.
		/// </summary>
		private List<string> _chestStaggeredIgnoreCollisionBones = new List<string>()
		{
			"bm_mk2_neckBase_exhaust_glow"
		};

		#endregion
		/// <summary>
		/// Particle id reserved in the constructor and passed to TriggerManagedPersistent for the
		/// full-charge effect.
		/// </summary>
		private int _pIDBigBallFullCharge;
		/// <summary>
		/// The roost AI adds frame time to the current charge only while charge_buildUp plays and
		/// releases the bomb at 3000 ms. DrawInWorld scales the ball by current over max, so at
		/// 1500 ms the ball is drawn at half size.
		/// </summary>
		private float _maxChargeTimeMS = 3000f;
		private float _curChargeTimeMS = 0f;
		private Rectangle _bombBounds;
		/// <summary>
		/// Bomb anchor position and rotation. UpdateAll refreshes them each frame from the
		/// bigBall_anchor point while a charge or emit action runs, and the fireBigBall event
		/// launches from here.
		/// </summary>
		private Vector2 _largeBombPosition = Vector2.Zero;
		private bool _largeBombExists = false;
		private float _largeBombRotation = 0;
		/// <summary>
		/// _killAnimationsSet makes SetKilled run from Update only once; _brainPopped stops the
		/// shatter event from spawning more than one brain item.
		/// </summary>
		private bool _killAnimationsSet = false;
		private bool _brainPopped = false;

		#endregion

		


		#region Constructors
		/// <summary>
		/// Sets up movement values, crit and player-collision bones, particle ids and the bomb
		/// sprite. SetIgnoreCollisionBoneState runs here so the ignore list matches the all-closed
		/// starting flags before the first collision test.
		/// </summary>
		public BuffMechingtonMk2() : base("Buff Mechington Mk2", "Spriter/BuffMechingtonMk2/buffMechingtonMk2", 178, 217, 0.0f)
		{
			_livingEntityType = LivingEntityType.BUFFMECHINGTON_MK2;

			fp = 0.55f; //normal speed
			fo = 8f; //chase run speed
			_speed = fp;
			BoundingRadiusRough = 300;
			_important = true;

			// Crit candidates for GetBoneCritLevel; each one can crit only while its region is
			// open.
			_critBoneNames.Add("bm_mk2_forehead_exhaust");
			_critBoneNames.Add("bm_mk2_head_exhaust");
			_critBoneNames.Add("bm_mk2_tail_exhaust");
			_critBoneNames.Add("bm_mk2_neckBase_exhaust");
			_critBoneNames.Add("bm_mk2_braincase");

			_collidesWithPlayer = true;
			_playerCollisionBoneNames.Add("bm_mk2_neckBase");
			_playerCollisionBoneNames.Add("bm_mk2_tail");
			_playerCollisionBoneNames.Add("bm_mk2_hatch");
			_playerCollisionBoneNames.Add("bm_mk2_head");
			_playerCollisionBoneNames.Add("bm_mk2_base");

			_pIDThruster = ParticleHandler.GetNextParticleID();

			DynamicEntityType = DynamicEntityType.ROBOT_CHICKEN;

			ViewRange = 1000;

			CanBeTeleported = false;

			SetIgnoreCollisionBoneState();
			_itemTexture = ContentHandler.GetTexture(_inventorySpriteSheetPath);
			_bombBounds = ContentHandler.GetItemTextureBounds("bm_bigBall");

			_pIDBigBallFullCharge = ParticleHandler.GetNextParticleID();
			SetBestiaryScale(0.5f);
			SetBestiaryOffset(0, 15);
		}
		#endregion

		#region Content Methods
		/// <summary>
		/// Receives the main animator path as stateInfo. It loads the body and wing turret
		/// animators, attaches the turret to the bm_mk2_wingTurret bone with no offset, subscribes
		/// to both event streams and then calls AnimatorLoaded.
		/// </summary>
		protected override void ThreadedLoadAnimators(object stateInfo)
		{
			_animator = SpriterUtils.LoadSpriterAnimator((string)stateInfo);
			_animator.EventTriggered += _animator_EventTriggered;
			_animator.AnimationFinished += _animator_AnimationFinished;

			MonoGameDebugAnimator animator_nested = SpriterUtils.LoadSpriterAnimator("Spriter/BuffMechingtonMk2/bmw_wingbeam_scml");

			_additionalAnimator_Turret = new AdditionalSpriterAnimator(this, "bm_mk2_wingTurret", animator_nested, 0f, null, Vector2.Zero);
	

			_frontAdditionalAnimators = new List<AdditionalSpriterAnimator>();
			_frontAdditionalAnimators.Add(_additionalAnimator_Turret);

			_additionalAnimator_Turret.Animator.EventTriggered += _turretAnimator_EventTriggered;
			_additionalAnimator_Turret.Animator.AnimationFinished += _turretAnimator_AnimationComplete;
			AnimatorLoaded();
		}

		/// <summary>
		/// Reports ready only when both animators exist. The turret is assigned after the body
		/// animator, so the body alone does not count.
		/// </summary>
		protected override bool CheckAllAnimatorsLoaded()
		{
			if (_animator == null)
			{
				return false;
			}
			if (_additionalAnimator_Turret == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Starts idle only for a live boss, so a boss restored as killed keeps the dead pose that
		/// SetKilled plays from Update. The body's wing turret bone is hidden because the attached
		/// turret animator stands in for it.
		/// </summary>
		protected override void AnimatorLoaded()
		{
			if (!_killed)
			{
				_animator.Play("idle");
			}
			_animator.HideBone("bm_mk2_wingTurret");

			if (!_killed)
			{
				PerformAction(LivingEntityAction.IDLE, 1000, 1000);
			}
		}
		#endregion

		#region
		/// <summary>
		/// Applies the damaged head and chest character maps; each ApplyCharMap call also rebuilds
		/// the ignore-collision list.
		/// </summary>
		public void SetDamageState()
		{
			ApplyCharMap("damaged_head_testmap");
			ApplyCharMap("damaged_chest_testmap");
		}
		#endregion

		#region Standard Mob Methods

		/// <summary>
		/// Routes bone damage into the region pools. A pool takes damage only while it is above
		/// zero, so its stagger or death action fires on the hit that crosses zero. Example: head
		/// 100 hit for 40 three times goes 60, 20, -20; the third hit starts STAGGER_HEAD for 2000
		/// ms, and later head hits do nothing.
		/// </summary>
		protected override void DamagedBone(DynamicEntity entityDamager, float damageDealt, Vector2 collisionPoint, Demina.Bone bone, string boneName, DamageType damageType)
		{
			// Non-positive damage is ignored, so it can neither raise a pool nor replay the hit
			// effects.
			if (damageDealt <= 0f)
			{
				return;
			}
			

			if (_exposedHeadBones.Contains(boneName))
			{
				if (_curHeadHealth > 0)
				{
					_curHeadHealth -= damageDealt;
					ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_vent_damage", collisionPoint, ParticleDepth.OVER_LIGHTING);
					AudioHandler.PlayPositionalSoundFX("bm_mk2_vent_damage", collisionPoint, 0f);

					if (_curHeadHealth <= 0)
					{
						PerformAction(LivingEntityAction.STAGGER_HEAD, 2000, 2000);
					}
				}
			}

			if (_exposedTailBones.Contains(boneName))
			{
				if (_curTailHealth > 0)
				{
					_curTailHealth -= damageDealt;
					ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_vent_damage", collisionPoint, ParticleDepth.OVER_LIGHTING);
					AudioHandler.PlayPositionalSoundFX("bm_mk2_vent_damage", collisionPoint, 0f);

					if (_curTailHealth <= 0)
					{
						PerformAction(LivingEntityAction.STAGGER_TAIL, 2000, 2000);
					}
				}
			}

			if (_exposedChestBones.Contains(boneName))
			{
				if (_curChestHealth > 0)
				{
					_curChestHealth -= damageDealt;
					ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_vent_damage", collisionPoint, ParticleDepth.OVER_LIGHTING);
					AudioHandler.PlayPositionalSoundFX("bm_mk2_vent_damage", collisionPoint, 0f);

					if (_curChestHealth <= 0)
					{
						PerformAction(LivingEntityAction.STAGGER_CHEST, 2000, 2000);
					}
				}
			}

			if (_exposedBrainBones.Contains(boneName))
			{
				if (_curBrainHealth > 0)
				{
					float oldBrainHealth = _curBrainHealth;

					_curBrainHealth -= damageDealt;

					// Halfway mark truncated to an int: 50 with the default max of 100. Example:
					// 60 hit for 15 drops to 45, crossing 50 while still alive, so the damaged
					// braincase map is applied. A single hit from 60 to 0 skips that map and goes
					// straight to DIE.
					int brainHealthHalfway = (int)(_maxBrainHealth / 2);

					if (_curBrainHealth > 0 && oldBrainHealth > brainHealthHalfway && _curBrainHealth <= brainHealthHalfway)
					{
						ApplyCharMap("braincase_damaged");
					}

					ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_braincase_damage", collisionPoint, ParticleDepth.OVER_LIGHTING);


					if (_curBrainHealth <= 0)
					{
						PerformAction(LivingEntityAction.DIE, 2000, 2000);
					}
				}
			}
		}
		#endregion

		#region AI Methods
		/// <summary>
		/// True while a scratch, ground peck or windup peck is playing or is the pending transition
		/// target. The AI uses it so it does not start another attack over one already under way.
		/// </summary>
		private bool IsMeleeAttacking()
		{
			if (_animator.CurrentAnimation.Name == _peckAnimationString || (_animator.NextAnimation != null && _animator.NextAnimation.Name == _peckAnimationString))
			{
				return true;
			}
			else if (_animator.CurrentAnimation.Name == _groundPeckAnimationString || (_animator.NextAnimation != null && _animator.NextAnimation.Name == _groundPeckAnimationString))
			{
				return true;
			}
			else if (_animator.CurrentAnimation.Name == _advancedPeckAnimationString || (_animator.NextAnimation != null && _animator.NextAnimation.Name == _advancedPeckAnimationString))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Refills every region pool and clears the character maps and the brain flag; the stagger,
		/// exposed and phase flags are left as they are.
		/// </summary>
		private void ResetFight()
		{
			_brainPopped = false;
			ClearCharmap();
			_curHeadHealth = _maxHeadHealth;
			_curChestHealth = _maxChestHealth;
			_curTailHealth = _maxTailHealth;
			_curBrainHealth = _maxBrainHealth;
		}

		/// <summary>
		/// Counts brood among the current chunk's nearby mobs. Four or more blocks the lay-egg
		/// choices that check this.
		/// </summary>
		private bool CanSpawnBrood()
		{
			int broodCount = 0;
			foreach (var mob in CurChunk.NearbyMobs)
			{
				if (mob.LivingEntityType == LivingEntityType.MECHINGTON_BROOD)
				{
					broodCount++;
				}
			}

			if (broodCount >= 4)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Handles body animation events. Events are dropped while a transition to another
		/// animation is pending, so an event keyed in the outgoing animation cannot fire during
		/// blending. Every event that gets through is also passed to the base handler at the end.
		/// </summary>
		protected override void _animator_EventTriggered(string eventName)
		{
			if (_animator.NextAnimation != null)
			{
				return;
			}

			System.Console.WriteLine("Event Happened: " + eventName);

			// The tail part-break effect applies the staggered tail map only when it comes from
			// the tail stagger animation.
			if (eventName == "EVT|PFX|INST|UND_LGT|bm_mk2_partBreak" && _animator.CurrentAnimation.Name == "stagger_tail")
			{
				ApplyCharMap("staggered_tail");
			}

			if (eventName == "EVT|PFX|INST|OVR_LGT|bm_mk2_braincase_shatter")
			{
				if (!_brainPopped)
				{
					_brainPopped = true;
					ApplyCharMap("braincase_destroyed");
					// The brain item starts at the shatter point and travels along the point's
					// rotation turned 90 degrees, with a further 180 degrees when flipped to
					// mirror the facing, at speed 5.
					if (_animator.FrameData.PointData.ContainsKey("PNT|PFX|INST|OVR_LGT|bm_mk2_braincase_shatter")) {
						SpriterObject brainPoopSpawner = _animator.FrameData.PointData["PNT|PFX|INST|OVR_LGT|bm_mk2_braincase_shatter"];
						InventoryItem brainItem = InventoryItemHandler.GetNewItemByItemType(InventoryItemType.BRAIN);

						float x;
						float y;
						float angleRad;
						_animator.GetPositionAndRotation(brainPoopSpawner, out x, out y, out angleRad);

						brainItem.X = x;
						brainItem.Y = y;

						angleRad += MathHelper.PiOver2;
						

						if (IsFlipped)
						{
							angleRad += MathHelper.Pi;
						}

						Vector2 velocity = angleRad.angleRadToVector();
						

						brainItem.Velocity = velocity * 5f;
						brainItem.VelX = brainItem.Velocity.X;
						brainItem.VelY = brainItem.Velocity.Y;

						_map.ServerOnlyAddItem(brainItem);
					}

				}
			}
			else if (eventName == "LayEgg")
			{
				// Only the host spawns the laid mob. An egg is laid when no egg is active nearby;
				// otherwise a brood comes out directly. The egg bone stays hidden until the next
				// action unhides it in PerformActionHelper.
				if (NetworkUtils.IsHost)
				{
					Vector2 spawnPoint = GetSpriterGlobalBonePosition("bm_mk2_egg");

					LivingEntity mech;

					if (!CheckForActiveBoomboxEggs())
					{
						//egg
						mech = new MechingtonEgg();
					}
					else
					{
						mech = new MechingtonBrood();
					}

					if (IsFlipped)
					{
						mech.Pos = spawnPoint + spawnOffset ;
					}
					else
					{
						mech.Pos = spawnPoint + spawnOffset + new Vector2(16, 0);
					}
					_map.AddMobToWorld(mech, true, false);
					_animator.HideBone("bm_mk2_egg");
					
				}
			}
			else if (eventName == "EVT_PeckGround")
			{
				// Shakes the camera, then sends two shockwaves along the floor, one left and one
				// right at speed 8. They start from the point under the head, one pixel above the
				// boss's bottom edge.
				CameraHandler.ShakeScreen(15f, 3000f);
				Vector2 peckPos = GetSpriterGlobalBonePosition("bm_mk2_head");

				Vector2 groundPos = new Vector2(peckPos.X, Y + Height - 1);

				BM2ShockwaveProjectile projectile = new BM2ShockwaveProjectile(groundPos.X, groundPos.Y, new Vector2(-8, 0f), this);
				EntityHandler.AddTopProjectile(_map, projectile);

				projectile = new BM2ShockwaveProjectile(groundPos.X, groundPos.Y, new Vector2(8, 0f), this);
				EntityHandler.AddTopProjectile(_map, projectile);

				AudioHandler.PlayPositionalSoundFX("bm_mk2_groundPeckShockwave", peckPos, 0f);
			}
			else if (eventName == "jumpJetJump")
			{
				// Jump height is set just before Jump, so every jet launch uses 15.
				JumpHeight = 15f;
				Jump();
			}
			else if (eventName == "sfx_step")
			{
				AudioHandler.PlayPositionalSoundFX("bm_mk2_footstep", new Vector2(CurGlobalCenter.X, Y + Height -3), 0f);
			}
			else if (eventName == "sfx_peck")
			{
				AudioHandler.PlayPositionalSoundFX("bm_mk2_peck", CurGlobalCenter, 0f);
			}
			else if (eventName == "sfx_scratch")
			{
			}
			else if (eventName == "sfx_screech")
			{
				AudioHandler.PlayPositionalSoundFX("bm_mk2_damage_screech", CurGlobalCenter, 0f);
			}
			else if (eventName == "advanced_peck_explosion")
			{
				// Explodes at the first point named either collision0 or the explosion point,
				// passing 6 and 4 to BetterExplosion. Only the explosion point also plays the
				// particle effect, and the break stops a second blast within the same event.
				foreach (var point in _animator.FrameData.PointData.Values)
				{
					if (point.BoneName == "collision0")
					{
						Vector2 position = _animator.GetPosition(point);
						_map.BetterExplosion(position, 6f, 4);
						AudioHandler.PlayPositionalSoundFX("bm_mk2_advancedPeckExplosion", position, 0f);
						break;
					}
					else if (point.BoneName == "PNT|PFX|INST|OVR_LGT|bm_mk2_adv_explosion")
					{
						Vector2 position = _animator.GetPosition(point);
						_map.BetterExplosion(position, 6f, 4);
						ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_adv_explosion", position, ParticleDepth.OVER_LIGHTING);
						AudioHandler.PlayPositionalSoundFX("bm_mk2_advancedPeckExplosion", position, 0f);
						break;
					}
				}
				
			}
			else if (eventName == "emit_projectile")
			{
				// Fires from 32 px ahead of the head turret in the facing direction. Horizontal
				// speed is random between 5 and 15: positive when flipped, which faces right, and
				// negative otherwise.
				Vector2 emitPos = GetSpriterGlobalBonePosition("bm_mk2_headTurret");
				Vector2 impulse;
				if (IsFlipped)
				{
					emitPos = emitPos + new Vector2(32, 0);
					impulse = new Vector2(5f + (float)(MathUtils.random.NextDouble() * 10.0), 0);
				}
				else
				{
					emitPos = emitPos + new Vector2(-32, 0);
					impulse = new Vector2(-5f - (float)(MathUtils.random.NextDouble() * 10.0), 0);
				}


				Projectile proj = new BM2_BounceProjectile(emitPos.X, emitPos.Y, 1, 1, 0.0f, this, impulse);
				EntityHandler.AddTopProjectile(_map, proj);

				AudioHandler.PlayPositionalSoundFX("bm_mk2_fire_bounceProjectile", emitPos, 0f);
			}
			else if (eventName == "EVT|fireBigBall")
			{
				// Launch direction is the anchor rotation turned 90 degrees and mirrored when
				// flipped, at a random speed between 5 and 10. HarmsOwner is cleared so the bomb
				// does not damage the boss.
				float angleRad = _largeBombRotation + MathHelper.PiOver2;
				if (IsFlipped)
				{
					angleRad += MathHelper.Pi;
				}
				Vector2 impulse = angleRad.angleRadToVector();

				var bomb = new BM2_BombProjectile(_largeBombPosition.X, _largeBombPosition.Y, 1, 1, 0.0f, this, impulse * (float)(MathUtils.random.NextDouble() * 5.0 + 5.0));
				bomb.HarmsOwner = false;
				EntityHandler.AddTopProjectile(_map, bomb);
			}
			base._animator_EventTriggered(eventName);
		}

		/// <summary>
		/// Chains follow-up steps off finished animations. ContinuePersistentAnimation runs first
		/// for every finished animation, looping or not.
		/// </summary>
		protected override void _animator_AnimationFinished(string animationName)
		{
			var loop = false;
			if (_animator.CurrentAnimation.Looping)
			{
				loop = true;
			}
			if (!loop)
			{
				System.Console.WriteLine(animationName + " Finished");
			}
			ContinuePersistentAnimation();
			if (animationName == _peckAnimationString)
			{
				// Setting fn to fm makes the next AI tick's fn >= fm test pass, so the boss picks
				// its next move as soon as a scratch ends.
				fn = fm;
			}
			else if (animationName == "open_vent_head")
			{
				ApplyCharMap("head_plates_hidden");
			}
			else if (animationName == "open_vent_tail")
			{
				ApplyCharMap("tail_plates_hidden");
			}
			else if (animationName == "open_vent_chest")
			{
				// Opening the chest leads straight into the charge loop; the roost AI counts
				// charge time only while charge_buildUp plays.
				ApplyCharMap("chest_plates_hidden");
				PlayPersistentAnimation("charge_buildUp", _defaultTransitionTime * 1000);
				AudioHandler.PlayPositionalSoundFX("bm_mk2_bigBall_chargeUp", CurGlobalCenter, 0f);
			}
			else if (animationName == "charge_release")
			{
				// After the release the plates come back and the vent closes. The close step then
				// clears the exposed flag and refreshes the ignore list before returning to roost.
				RemoveCharMap("chest_plates_hidden");
				_animator.Play("close_vent_chest");
			}
			else if (animationName == "close_vent_chest")
			{
				_chestVentExposed = false;
				SetIgnoreCollisionBoneState();
				_animator.Play("roost");
			}
			else if (animationName == "jump_jet")
			{
				// A finished jump jet goes into a hover, as does the fall-delay path in
				// UpdateAI_GoToLair.
				PerformAction(LivingEntityAction.HOVER, 1000, 1000);
			}
		}
		#endregion

		#region Turret Animations
		/// <summary>
		/// Spawns particles for turret events of the form EVT|PFX|INST|depth|name. The first three
		/// parts are compared without regard to case, and the name must exactly match the fifth
		/// part of a point's name. Each matching point spawns one effect at its position and
		/// rotation. Other events, and any event during a turret transition, are ignored.
		/// </summary>
		protected void _turretAnimator_EventTriggered(string eventName)
		{
			if (_additionalAnimator_Turret.Animator.NextAnimation != null)
			{
				return;
			}

			System.Console.WriteLine("Event Happened: " + eventName);

			//EVT|PFX|INST|UND_LGT|bm_mk2_wingLaserCharge1
			if (eventName.Length >= 4 && (eventName.Substring(0, 4).ToUpper() == "EVT|"))
			{
				var sep = "|";
				string[] arr1 = eventName.Split(sep[0]);
				if (arr1.Length >= 2 && arr1[1].ToUpper() == "PFX")
				{
					if (arr1.Length >= 3 && arr1[2].ToUpper() == "INST")
					{
						if (arr1.Length >= 4)
						{
							var lightingDepth = PFXStringToLightingDepth(arr1[3].ToUpper());
							if (arr1.Length >= 5)
							{
								string particleName = arr1[4];

								foreach (var point in _additionalAnimator_Turret.Animator.FrameData.PointData.Values)
								{
									var spt = point.BoneName.Split(sep[0]);
									if (spt.Length >= 5)
									{
										if (spt[4] == particleName)
										{
											float x;
											float y;
											float angleRad;
											_additionalAnimator_Turret.Animator.GetPositionAndRotation(point, out x, out y, out angleRad);

											var spawnPos = new Vector2(x, y);
											ParticleHandler.TriggerManagedOnce("ParticleEffects/" + particleName, spawnPos, lightingDepth, angleRad);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Turret cycle: chargeUp moves to fire and arms a 125 ms thick beam, and fire returns to
		/// idle. UpdateAll grows the beam and casts it.
		/// </summary>
		protected void _turretAnimator_AnimationComplete(string animationName)
		{
			if (animationName == "chargeUp")
			{
				_additionalAnimator_Turret.Animator.Play("fire");


				_thicklaser = true;
				_laserTimeRemainingMS = 125;
			}
			else if (animationName == "fire")
			{
				_additionalAnimator_Turret.Animator.Play("idle");
			}
		}
		#endregion

		#region Standard Update Method
		private bool CanAttack()
		{
			if (_animator.NextAnimation != null)
			{
				return false;
			}
			return true;
		}

		

		/// <summary>
		/// Per-frame entry. A boss restored as killed gets its dead pose first. Health is pinned to
		/// MaxHealth every frame, so the boss's life is tracked by the region pools. AI runs on the
		/// host only, while UpdateAll (turret, laser, bomb anchor, fall pose and melee) runs on
		/// every peer.
		/// </summary>
		public override void Update(GameTime gameTime, Map map)
		{
			if (_killed && !_killAnimationsSet)
			{
				SetKilled(true);
			}
			Health = MaxHealth;

			

			base.Update(gameTime, map);

			if (Dying)
			{
				return;
			}

			map.NaiveLightRadiusDynamic(CurGlobalCenter, 10f);

			if (NetworkUtils.IsHost)
			{
				UpdateWithAI(gameTime);
			}

			UpdateAll(gameTime, map);
		}

		/// <summary>
		/// Counts down the cooldowns, drops to IDLE if the target is gone during a fighting state,
		/// looks for a new target, then calls the handler for the current AI state. A state with no
		/// case in the switch gets no handler that tick.
		/// </summary>
		protected override void UpdateWithAI(GameTime gameTime)
		{
			base.UpdateWithAI(gameTime);

			if (Dying)
			{
				return;
			}

			// Each cooldown counts down only while positive. It can end slightly below zero, and
			// the checks treat any value <= 0 as ready.
			if (_phase1GroundPeckCooldownRemainingMS > 0)
			{
				_phase1GroundPeckCooldownRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}

			if (_phase2LayEggCooldownRemainingMS > 0)
			{
				_phase2LayEggCooldownRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}

			if (_phase2AdvancedPeckCooldownRemainingMS > 0)
			{
				_phase2AdvancedPeckCooldownRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}

			if (_phase3LayEggCooldownRemainingMS > 0)
			{
				_phase3LayEggCooldownRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}


			if (_phase4GroundPeckCooldownRemainingMS > 0)
			{
				_phase4GroundPeckCooldownRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}

			if (_phase4AdvancedPeckCooldownRemainingMS > 0)
			{
				_phase4AdvancedPeckCooldownRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			}

			
			// IDLE, GO_TO_LAIR and ROOST keep their state without a target; any other state falls
			// back to IDLE.
			if (AIState != AIState.IDLE && AIState != AIState.GO_TO_LAIR && AIState != AIState.ROOST)
			{
				if (Target == null)
				{
					AIState = AIState.IDLE;
				}
			}

			// Look for angry players.
			if (Target == null)
			{
				// Each player within the 1000 view range and with line of sight is handled in
				// turn, so the last one that qualifies stays as Target, and every one of them
				// angers the boss. CatchUpPhase then jumps to the phase the stagger flags call
				// for; if it changes nothing, the state resets to IDLE, whose handler moves on to
				// PHASE_1.
				foreach (var player in _map.Players)
				{
					if (player.IsValidTarget() && GeomUtils.isWithin(CurGlobalCenter, player.CurGlobalCenter, ViewRange))
					{
						// Performs line of site check
						if (_map.IsLineOfSight(CurGlobalCenter, player.CurGlobalCenter, null, false))
						{
							Target = player;

							PissedOffBy(player);

							if (!CatchUpPhase())
							{
								AIState = AIState.IDLE;
							}
						}
					}
				}
			}
			else
			{
				// Forget target if invalid.
				if (Target.IsValidTarget() == false)
				{
					Target = null;
				}
			}

			switch (AIState)
			{
				case AIState.IDLE:
					UpdateAI_Idle(gameTime, _map);
					break;
				case AIState.PHASE_1:
					UpdateAI_Phase1(gameTime, _map);
					break;
				case AIState.PHASE_2:
					UpdateAI_Phase2(gameTime, _map);
					break;
				case AIState.GO_TO_LAIR:
					UpdateAI_GoToLair(gameTime, _map);
					break;
				case AIState.ROOST:
					UpdateAI_Roost(gameTime, _map);
					break;
				case AIState.PHASE_4:
					UpdateAI_Phase4(gameTime, _map);
					break;
			}
		}

		/// <summary>
		/// Does nothing while a one-shot or blending animation plays or while the boss is airborne.
		/// With a target it starts phase 1. Without one, on the fn &gt;= fm beat, it heads for the
		/// lair and raises the perches, or roosts if it already stands on a perch.
		/// </summary>
		private void UpdateAI_Idle(GameTime gameTime, Map map)
		{
			if (!_animator.CurrentAnimation.Looping || _animator.NextAnimation != null || _noAIAnimations.Contains(_animator.CurrentAnimation.Name))
			{
				return;
			}
			if (!_isOnGround)
			{
				return;
			}

			if (Target != null)
			{
				AIState = AIState.PHASE_1;
			}
			else
			{
				if (fn >= fm)
				{
					fn = 0;

					if (!IsStandingOnElevator())
					{
						AIState = AIState.GO_TO_LAIR;
						RaiseNearbyPerches();
					}
					else
					{
						AIState = AIState.ROOST;
					}
				}
			}
		}

		/// <summary>
		/// Works in two steps. First it sets the target angle from the turret to the target centre
		/// plus 90 degrees and starts AIM_AT_TARGET. On a later call, once the turret is within
		/// pi/16 (about 11 degrees) of that angle, it fires for 3000 ms and spends a shot.
		/// </summary>
		private void HandleShootingAI(GameTime gameTime, Map map)
		{
			if (_curLivingEntityAction == LivingEntityAction.AIM_AT_TARGET)
			{
				if (Math.Abs(GeomUtils.diffAngleRadSlow(_additionalAnimator_Turret.GetRotation(), _destAimAngle)) < Math.PI / 16.0)
				{
					PerformAction(LivingEntityAction.SHOOT_TARGET, 3000, 3000);
					_shotsRemaining--;
				}
			}
			else
			{
				_destAimAngle = (float)GeomUtils.getAimAngleRad(_additionalAnimator_Turret.Animator.Position, Target.CurGlobalCenter) + MathHelper.PiOver2;
				PerformAction(LivingEntityAction.AIM_AT_TARGET, 1000, 1000);
			}
		}

		/// <summary>
		/// Landing on a perch while heading to the lair settles into a roost facing the current
		/// direction, with -1 timings, and switches to ROOST.
		/// </summary>
		protected override void LandedOnElevator(Elevator elevator)
		{
			if (AIState == AIState.GO_TO_LAIR)
			{
				if (IsFlipped)
				{
					PerformAction(LivingEntityAction.ROOST_RIGHT, -1, -1);
				}
				else
				{
					PerformAction(LivingEntityAction.ROOST_LEFT, -1, -1);
				}
				AIState = AIState.ROOST;
			}
		}

		private void HandleTarget()
		{

		}

		/// <summary>
		/// Moves the AI to the state the stagger flags imply and returns true only when it changed
		/// the state. All three staggered gives PHASE_4. Head and tail staggered gives GO_TO_LAIR
		/// after lowering the perches, unless the boss is already heading to the lair or roosting.
		/// Head only gives PHASE_2. With no head stagger it returns false.
		/// </summary>
		private bool CatchUpPhase()
		{
			if (_headStaggered)
			{
				if (_tailStaggered)
				{
					if (_chestStaggered)
					{
						if (AIState != AIState.PHASE_4)
						{
							AIState = AIState.PHASE_4;
							return true;
						}
					}

					else
					{
						if (AIState != AIState.GO_TO_LAIR && AIState != AIState.ROOST)
						{
							LowerNearbyPerches();
							AIState = AIState.GO_TO_LAIR;
							return true;
						}
					}
				}

				else if (AIState != AIState.PHASE_2)
				{
					AIState = AIState.PHASE_2;
					return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Priority order: walk off a perch; open the head vent when standing on solid ground; lay
		/// an egg when none is active; ground peck within 400 when its cooldown is ready and the
		/// ground is solid; scratch within 300; otherwise approach on the fn &gt;= fm beat.
		/// </summary>
		private void UpdateAI_Phase1(GameTime gameTime, Map map)
		{
			if (!_animator.CurrentAnimation.Looping || _animator.NextAnimation != null || _noAIAnimations.Contains(_animator.CurrentAnimation.Name))
			{
				return;
			}
			if (!_isOnGround)
			{
				return;
			}

			HandleTarget();
			if (Target == null)
			{
				return;
			}

			if (CatchUpPhase())
			{
				return;
			}

			if (Target != null)
			{
				// Distance between the two bounding-box centres, tested against the melee and peck
				// ranges.
				float distToTarget = GeomUtils.distance(X + Width / 2, Y + Height / 2, Target.X + Target.Width / 2, Target.Y + Target.Height / 2);

				float xOffsetTarget = 0f;
				// The left/right choices compare the target's X plus its eye offset with the
				// boss's X plus its own, so a living target is judged by where its eyes are.
				if (Target is LivingEntity le)
				{
					xOffsetTarget = le.EyeOffset.X;
				}

				if (IsStandingOnElevator())
				{
					WalkOffElevator(gameTime, map);
					return;
				}

				// Tile 16 px below the boss's bottom centre. Air there prevents opening the head
				// vent and prevents the ground peck.
				var tile = _map.GetTileAtPoint(new Vector2(X + (Width / 2), Y + Height + 16));

				if (!_headVentExposed && !tile.IsAir())
				{
					RaiseNearbyPerches();
					PerformAction(LivingEntityAction.EXPOSE_HEAD, 2500, 2500);
				}
				else if (!CheckForActiveBoomboxEggs())
				{
					if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
					{
						PerformAction(LivingEntityAction.LAY_EGG_RIGHT, 3500, 3500);
					}
					else
					{
						PerformAction(LivingEntityAction.LAY_EGG_LEFT, 3500, 3500);
					}
					
				}
				else if (_phase1GroundPeckCooldownRemainingMS <= 0 && distToTarget < _minGroundPeckRange && !tile.IsAir() == true)
				{
					if (!IsMeleeAttacking() == true)
					{
						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.HEAVY_MELEE_RIGHT, 3500, 3500);
						}
						else
						{
							PerformAction(LivingEntityAction.HEAVY_MELEE_LEFT, 3500, 3500);
						}

					}
				}

				else if (distToTarget < _minMeleeRange == true && CanAttack() == true)
				{
					if (IsMeleeAttacking() == false)
					{
						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.ATTACK_RIGHT, 1000, 1000);
						}
						else
						{
							PerformAction(LivingEntityAction.ATTACK_LEFT, 1000, 1000);
						}
					}
				}

				else if (IsMeleeAttacking() == false)
				{
					if (fn >= fm)
					{
						fn = 0;
						DoApproachTarget();
					}
				}
			}

			if (Target == null)
			{
				PerformAction(LivingEntityAction.STATE_CHANGE_IDLE, 0, 0);
			}
		}

		/// <summary>
		/// True when any nearby mob in the current chunk is a mechington egg. The AI and the LayEgg
		/// event use it to choose between laying an egg and spawning brood.
		/// </summary>
		private bool CheckForActiveBoomboxEggs()
		{
			foreach (var mob in CurChunk.NearbyMobs)
			{
				if (mob.LivingEntityType == LivingEntityType.MECHINGTON_EGG)
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		/// Opens the tail vent first and does nothing else that tick. Then, in order: lay while the
		/// egg cooldown is ready and fewer than four brood are near; advanced peck within 400 on
		/// its cooldown; scratch within 300; otherwise, on the fn &gt;= fm beat, lay an egg if none
		/// is active or else approach.
		/// </summary>
		private void UpdateAI_Phase2(GameTime gameTime, Map map)
		{
			if (!_animator.CurrentAnimation.Looping || _animator.NextAnimation != null || _noAIAnimations.Contains(_animator.CurrentAnimation.Name))
			{
				return;
			}
			if (!_isOnGround)
			{
				return;
			}

			HandleTarget();
			if (Target == null)
			{
				return;
			}

			if (CatchUpPhase())
			{
				return;
			}

			if (Target != null)
			{
				if (!_tailVentExposed)
				{
					PerformAction(LivingEntityAction.EXPOSE_TAIL, 2500, 2500);
					return;
				}

				float distToTarget = GeomUtils.distance(X + Width / 2, Y + Height / 2, Target.X + Target.Width / 2, Target.Y + Target.Height / 2);

				float xOffsetTarget = 0f;
				if (Target is LivingEntity le)
				{
					xOffsetTarget = le.EyeOffset.X;
				}


				if (_phase2LayEggCooldownRemainingMS <= 0 && CanSpawnBrood())
				{
					if (!IsMeleeAttacking())
					{
						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.LAY_EGG_RIGHT, 3500, 3500);
						}
						else
						{
							PerformAction(LivingEntityAction.LAY_EGG_LEFT, 3500, 3500);
						}
					}
				}
				else if (_phase2AdvancedPeckCooldownRemainingMS <= 0 && distToTarget < _minAdvancedPeckRange)
				{
					if (!IsMeleeAttacking())
					{
						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.ADVANCED_PECK_RIGHT, 3500, 3500);
						}
						else
						{
							PerformAction(LivingEntityAction.ADVANCED_PECK_LEFT, 3500, 3500);
						}

					}
				}
				else if (distToTarget < _minMeleeRange)
				{
					if (!IsMeleeAttacking())
					{
						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.ATTACK_RIGHT, 1000, 1000);
						}
						else
						{
							PerformAction(LivingEntityAction.ATTACK_LEFT, 1000, 1000);
						}
					}
				}
				
				else if (!IsMeleeAttacking())
				{
					if (fn >= fm)
					{
						fn = 0;

						if (!CheckForActiveBoomboxEggs())
						{
							if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
							{
								PerformAction(LivingEntityAction.LAY_EGG_RIGHT, 3500, 3500);
							}
							else
							{
								PerformAction(LivingEntityAction.LAY_EGG_LEFT, 3500, 3500);
							}

						}
						else
						{
							DoApproachTarget();
						}
					}
				}
			}

			if (Target == null)
			{
				PerformAction(LivingEntityAction.STATE_CHANGE_IDLE, 0, 0);
			}
		}

		/// <summary>
		/// Runs the walk, jump jet, hover and drop sequence that puts the boss on a perch. Movement
		/// steps wait for the fn &gt;= fm beat and a settled animation, but the hover climb and the
		/// jump jet timing run every frame.
		/// </summary>
		private void UpdateAI_GoToLair (GameTime gameTime, Map map)
		{
			// Waits for the tail stagger animation to finish before doing anything.
			if (_animator.CurrentAnimation.Name == "stagger_tail")
			{
				return;
			}

			// Calls PissedOffBy again for each entity in the angered list.
			foreach (LivingEntity subMob in _pissedList)
			{
				PissedOffBy(subMob);
			}

			if (_curLivingEntityAction == LivingEntityAction.JUMP_JET)
			{
				// Hover starts 250 ms after a jump jet begins to fall, or earlier if the jump_jet
				// animation finishes first.
				if (_hoverEngageDelayMS > 0)
				{
					_hoverEngageDelayMS -= gameTime.ElapsedGameTime.TotalMilliseconds;
					if (_hoverEngageDelayMS <= 0)
					{
						PerformAction(LivingEntityAction.HOVER, 1000, 1000);
					}
				}
				else if (_lastVel.Y > 0 && VelY >= 0)
				{
					_hoverEngageDelayMS = 250f;
				}
			}

			// Uses the first perch found among the chunk's nearby items.
			BMPerch perch = null;
			foreach (InventoryItem x in CurChunk.NearbyItems)
			{
				if (x is BMPerch)
				{
					perch = x as BMPerch;
					break;
				}
			}


			if (perch != null)
			{
				if (_curLivingEntityAction == LivingEntityAction.HOVER || _curLivingEntityAction == LivingEntityAction.HOVER_LEFT || _curLivingEntityAction == LivingEntityAction.HOVER_RIGHT)
				{
					// While hovering, the boss climbs to 128 px above its standing height on the
					// perch. Vertical speed drops by 50 per second, capped at -5, and above that
					// line any downward speed is cancelled. Example: at 16 ms per frame, VelY
					// changes by 0.8 each frame.
					var destY = perch.Y - Height - 128;
					if (Y > destY)
					{
						VelY -= (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 50);
						if (VelY < -5f)
						{
							VelY = -5f;
						}
					}
					else
					{
						if (VelY > 0)
						{
							VelY = 0;
						}
					}
				}
			}

			if (!_animator.CurrentAnimation.Looping || _animator.NextAnimation != null || _noAIAnimations.Contains(_animator.CurrentAnimation.Name))
			{
				return;
			}

			if (fn >= fm)
			{
				fn = 0;

				if (CurChunk != null)
				{
					if (perch != null)
					{
						if (_curLivingEntityAction == LivingEntityAction.HOVER || _curLivingEntityAction == LivingEntityAction.HOVER_LEFT || _curLivingEntityAction == LivingEntityAction.HOVER_RIGHT)
						{
							// Once level with or above the perch top, the boss stops rising.
							// Within 32 px horizontally it stops acting and plays the fall so it
							// drops onto the perch; otherwise it drifts sideways at hover speed.
							var destY = perch.Y - Height;
							if (Y <= destY)
							{
								VelY = 0;

								if (Math.Abs(CurGlobalCenter.X - perch.CurGlobalCenter.X) < 32f)
								{
									PerformAction(LivingEntityAction.NULL, 2000, 2000);
									PlayPersistentAnimation("fall", _defaultTransitionTime * 0.5f * 1000);
								}
								else
								{
									if (CurGlobalCenter.X < perch.CurGlobalCenter.X)
									{
										PerformAction(LivingEntityAction.HOVER_RIGHT, 500, 500);
									}
									else
									{
										PerformAction(LivingEntityAction.HOVER_LEFT, 500, 500);
									}
								}
							}
						}
						else
						{
							if (_isOnGround)
							{
								// On the ground, the boss walks until its right edge is 16 px left
								// of the perch, then uses the jump jet once within 64 px of that
								// spot.
								var destX = perch.X - Width - 16;
								if (Math.Abs(X - destX) < 64)
								{
									PerformAction(LivingEntityAction.JUMP_JET, 2000, 2000);
								}
								else
								{
									if (X < destX)
									{
										PerformAction(LivingEntityAction.WALK_RIGHT, 500, 500);
									}
									else if (X > destX)
									{
										PerformAction(LivingEntityAction.WALK_LEFT, 500, 500);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Without a target it holds ROOST_RIGHT. A bomb charge in progress takes over every tick:
		/// time accrues only during charge_buildUp, and at 3000 ms the bomb is released. Otherwise,
		/// on the fn &gt;= fm beat, it lays an egg if none is active, keeps firing while shots
		/// remain, or rolls for a new attack.
		/// </summary>
		private void UpdateAI_Roost(GameTime gameTime, Map map)
		{
			HandleTarget();
			if (Target == null)
			{
				if (_curLivingEntityAction !=LivingEntityAction.ROOST_RIGHT)
				{
					PerformAction(LivingEntityAction.ROOST_RIGHT, -1, -1);
				}
				return;
			}
			if (CatchUpPhase())
			{
				return;
			}
			if (_curLivingEntityAction == LivingEntityAction.CHARGE_LARGE_BOMB_LEFT || _curLivingEntityAction == LivingEntityAction.CHARGE_LARGE_BOMB_RIGHT)
			{	
				if (_animator.CurrentAnimation.Name == "charge_buildUp")
				{
					_curChargeTimeMS += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				}
				if (_curChargeTimeMS >= _maxChargeTimeMS)
				{
					if (IsFlipped)
					{
						PerformAction(LivingEntityAction.EMIT_BOMB_RIGHT, 2000, 2000);
					}
					else
					{
						PerformAction(LivingEntityAction.EMIT_BOMB_LEFT, 2000, 2000);
					}
				}
				return;
			}

			if (!_animator.CurrentAnimation.Looping || _animator.NextAnimation != null || _noAIAnimations.Contains(_animator.CurrentAnimation.Name))
			{
				return;
			}
			if (!_isOnGround)
			{
				return;
			}

			if (Target != null)
			{
				if (fn >= fm)
				{
					fn = 0;

					if (!CheckForActiveBoomboxEggs())
					{
						if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
						{
							PerformAction(LivingEntityAction.LAY_EGG_RIGHT_ROOST, 3500, 3500);
						}
						else
						{
							PerformAction(LivingEntityAction.LAY_EGG_LEFT_ROOST, 3500, 3500);
						}

					}
					else
					{
						if (_shotsRemaining > 0)
						{
							HandleShootingAI(gameTime, map);
						}
						else
						{
							// A roll below 0.16 charges a bomb, below 0.5 starts a three-shot
							// volley, and below 0.75 lays an egg when fewer than four brood are
							// near. Anything else, including a lay blocked by the brood count,
							// fires a bounce projectile. Example: 0.6 with four brood nearby fires
							// a bounce projectile.
							var roll = MathUtils.random.NextDouble();
							if (roll < 0.16)
							{
								if (IsFlipped)
								{
									// The charge action's second timing is -1; the charge ends
									// through EMIT_BOMB once the charge time fills.
									PerformAction(LivingEntityAction.CHARGE_LARGE_BOMB_RIGHT, 5000, -1);
								}
								else
								{
									PerformAction(LivingEntityAction.CHARGE_LARGE_BOMB_LEFT, 5000, -1);
								}
								_curChargeTimeMS = 0f;
							}
							else if (roll < 0.5)
							{
								
								_shotsRemaining = 3;
								HandleShootingAI(gameTime, map);
							}
							else if (roll < 0.75 && CanSpawnBrood())
							{
								if (IsFlipped)
								{
									PerformAction(LivingEntityAction.LAY_EGG_RIGHT_ROOST, 2000, 2000);
								}
								else
								{
									PerformAction(LivingEntityAction.LAY_EGG_LEFT_ROOST, 2000, 2000);
								}
							}
							else
							{
								if (IsFlipped)
								{
									PerformAction(LivingEntityAction.EMIT_BOUNCE_PROJECTILE_RIGHT, 2000, 2000);
								}
								else
								{
									PerformAction(LivingEntityAction.EMIT_BOUNCE_PROJECTILE_LEFT, 2000, 2000);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns false for any robot chicken, the boss's own dynamic type, and true for every
		/// other living entity.
		/// </summary>
		protected override bool CanHitMob(LivingEntity livingEntity)
		{

			if (livingEntity.DynamicEntityType == DynamicEntityType.ROBOT_CHICKEN)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Waits out the chest stagger. Lays an egg whenever none is active. Otherwise it walks off
		/// a perch, ground pecks or explosive pecks within 400 on their 8000 ms cooldowns, or runs
		/// at the target on the fn &gt;= fm beat. This phase has no plain scratch.
		/// </summary>
		private void UpdateAI_Phase4(GameTime gameTime, Map map)
		{
			if (_animator.CurrentAnimation.Name == "stagger_chest")
			{
				return;
			}

			if (!_animator.CurrentAnimation.Looping || _animator.NextAnimation != null || _noAIAnimations.Contains(_animator.CurrentAnimation.Name))
			{
				return;
			}
			if (!_isOnGround)
			{
				return;
			}

			HandleTarget();
			if (Target == null)
			{
				return;
			}


			if (Target != null)
			{
				if (!CheckForActiveBoomboxEggs())
				{
					if (Target.CurGlobalCenter.X > CurGlobalCenter.X)
					{
						PerformAction(LivingEntityAction.LAY_EGG_RIGHT, 3500, 3500);
					}
					else
					{
						PerformAction(LivingEntityAction.LAY_EGG_LEFT, 3500, 3500);
					}

					return;
				}


				float distToTarget = GeomUtils.distance(X + Width / 2, Y + Height / 2, Target.X + Target.Width / 2, Target.Y + Target.Height / 2);

				float xOffsetTarget = 0f;
				if (Target is LivingEntity le)
				{
					xOffsetTarget = le.EyeOffset.X;
				}

				if (IsStandingOnElevator())
				{
					WalkOffElevator(gameTime, map);
					return;
				}

				if (_phase4GroundPeckCooldownRemainingMS <= 0 && distToTarget < _minGroundPeckRange )
				{
					if (!IsMeleeAttacking() == true)
					{
						_phase4GroundPeckCooldownRemainingMS = _phase4GroundPeckCooldownMaxMS * 2;

						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.FAST_HEAVY_MELEE_RIGHT, 2000, 2000);
						}
						else
						{
							PerformAction(LivingEntityAction.FAST_HEAVY_MELEE_LEFT, 2000, 2000);
						}

					}
				}

				else if (_phase4AdvancedPeckCooldownRemainingMS <= 0 && distToTarget < _minAdvancedPeckRange)
				{
					if (!IsMeleeAttacking() == true)
					{
						_phase4AdvancedPeckCooldownRemainingMS = _phase4AdvancedPeckCooldownMaxMS * 2;

						if (Target.X + xOffsetTarget > X + EyeOffset.X)
						{
							PerformAction(LivingEntityAction.FAST_ADVANCED_PECK_RIGHT, 3500, 3500);
						}
						else
						{
							PerformAction(LivingEntityAction.FAST_ADVANCED_PECK_LEFT, 3500, 3500);
						}

					}
				}

				else if (IsMeleeAttacking() == false)
				{
					if (fn >= fm)
					{
						fn = 0;
						DoApproachTargetFast();
					}
				}
			}

			if (Target == null)
			{
				PerformAction(LivingEntityAction.STATE_CHANGE_IDLE, 0, 0);
			}
		}
		
		
		/// <summary>
		/// Checks two points 16 px below the boss's bottom corners against every perch among the
		/// nearby chunks' elevators; either point inside a perch's bounds counts as standing on it.
		/// </summary>
		private bool IsStandingOnElevator()
		{
			if (CurChunk != null)
			{
				Vector2 boundVectorLeft = new Vector2(X, Y + Height + 16f);
				Vector2 boundVectorRight = new Vector2(X + Width, Y + Height + 16f);
				foreach (Chunk nearbyChunk in CurChunk.NearbyChunks)
				{
					if (nearbyChunk != null)
					{
						foreach (InventoryItem elevator in nearbyChunk.Elevators)
						{
							if (elevator.NewInventoryItemType == InventoryItemType.BMPERCH)
							{
								Rectangle gameBounds = new Rectangle((int)elevator.X, (int)elevator.Y, elevator.Width, elevator.Height);
								if (GeomUtils.IsWithinBounds(boundVectorLeft, gameBounds) || GeomUtils.IsWithinBounds(boundVectorRight, gameBounds))
								{
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Walks in the facing direction, starting the walk only if it is not already the current
		/// action, so the action is not restarted every tick.
		/// </summary>
		private void WalkOffElevator(GameTime gameTime, Map map)
		{
			if (!IsFlipped)
			{
				if (_curLivingEntityAction != LivingEntityAction.WALK_LEFT)
				{
					PerformAction(LivingEntityAction.WALK_LEFT, 1000, 1000);
				}
			}
			else
			{
				if (_curLivingEntityAction != LivingEntityAction.WALK_RIGHT)
				{
					PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 1000);
				}
			}
		}
		#endregion

		#region Standard Mob Methods
		public override void EnteredChunk(Chunk newChunk, bool activateChunk)
		{
			base.EnteredChunk(newChunk, activateChunk);
		}

		/// <summary>
		/// Per-frame work on every peer: bomb anchor tracking, the fall pose, turret steering,
		/// laser growth and fade, and melee.
		/// </summary>
		private void UpdateAll(GameTime gameTime, Map map)
		{	
			if (_curLivingEntityAction == LivingEntityAction.CHARGE_LARGE_BOMB_LEFT || _curLivingEntityAction == LivingEntityAction.CHARGE_LARGE_BOMB_RIGHT
				|| _curLivingEntityAction == LivingEntityAction.EMIT_BOMB_LEFT || _curLivingEntityAction == LivingEntityAction.EMIT_BOMB_RIGHT)
			{
				// Recomputed from the current frame each tick; if the anchor point is missing in
				// this frame, the ball is not drawn.
				_largeBombExists = false;
				foreach (var point in _animator.FrameData.PointData.Values)
				{
					if (point.BoneName == "bigBall_anchor")
					{
						float x;
						float y;
						_animator.GetPositionAndRotation(point, out x, out y, out _largeBombRotation);
						_largeBombPosition = new Vector2(x, y);
						_largeBombExists = true;
					}
				}

				// Full-charge particles play only once the charge time reaches 3000 ms and the
				// anchor is present.
				if (_largeBombExists && _curChargeTimeMS >= _maxChargeTimeMS)
				{
					ParticleHandler.TriggerManagedPersistent(_pIDBigBallFullCharge, "ParticleEffects/bm_mk2_bigBall_fullCharge", _largeBombPosition, ParticleDepth.OVER_LIGHTING);
				}
			}

			

			// Falling faster than 3 without hovering switches to the fall animation once, unless a
			// transition is pending.
			if (!_isOnGround && VelY > 3f && _curLivingEntityAction != LivingEntityAction.HOVER
				&& _animator.CurrentAnimation.Name != "fall" && _animator.NextAnimation == null)
			{
				PlayPersistentAnimation("fall", _defaultTransitionTime * 1 * 1000);
			}

			float angleRad = 0f;
			// The turret follows the aim angle while aiming or shooting. Otherwise it tracks its
			// bone's rotation, turned by pi when flipped.
			if (_curLivingEntityAction == LivingEntityAction.AIM_AT_TARGET || _curLivingEntityAction == LivingEntityAction.SHOOT_TARGET)
			{
				angleRad = _destAimAngle;
			}
			else
			{
				angleRad = GetSpriterGlobalBoneRotation("bm_mk2_wingTurret");
				if (IsFlipped)
				{
					angleRad += (float)Math.PI;
				}
			}

			if (_curLivingEntityAction == LivingEntityAction.SHOOT_TARGET)
			{
				// While shooting, the beam end follows the turret's current rotation every frame;
				// subtracting 90 degrees undoes the 90 degrees added to the aim angle.
				var adjAngleRad = _additionalAnimator_Turret.GetRotation() - MathHelper.PiOver2;

				LivingEntity collLivEntity = null;
				StaticPrefab collPrefab = null;
				_laserEndPoint = map.GetRayEndPoint(_additionalAnimator_Turret.Animator.Position, adjAngleRad, _maxLaserLength, true, true, true, this, out collLivEntity, null, out collPrefab);
			}

			// The thick-beam timer starts at 125 ms from the turret's fire step; when it runs out
			// the beam begins to fade.
			if ( _laserTimeRemainingMS > 0)
			{
				_laserTimeRemainingMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
				if (_laserTimeRemainingMS <= 0)
				{
					_laserTimeRemainingMS = 0;
					_drawLaser = false;
				}
			}
			if (_drawLaser)
			{
				if (_laserAlpha < 1)
				{
					_laserAlpha += (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 5);
					if (_laserAlpha > 1)
					{
						_laserAlpha = 1;
					}
				}
				if (_laserWidth < _thinLaserWidth)
				{
					_laserWidth += (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 5);
				}
				// The thick beam widens at 150 per second, so from width 1 it reaches 8 in about
				// 47 ms. On the frame it reaches 8, the end point is recast and the explosion,
				// impact particles and sound fire once.
				if (_thicklaser)
				{
					if (_laserWidth < _thickLaserWidth)
					{
						_laserWidth += (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 150);
						if (_laserWidth >= _thickLaserWidth)
						{
							_laserWidth = _thickLaserWidth;
							var adjAngleRad = _additionalAnimator_Turret.GetRotation() - MathHelper.PiOver2;
							LivingEntity livingEntityCollided = null;
							StaticPrefab collided = null;
							_laserEndPoint = map.GetRayEndPoint(_additionalAnimator_Turret.Animator.Position, adjAngleRad, _maxLaserLength, true, true, true, this, out livingEntityCollided, null, out collided);

							map.BetterExplosion(_laserEndPoint, 4f, 3);

							ParticleHandler.TriggerManagedOnce("ParticleEffects/bm_mk2_wingbeam_impact", _laserEndPoint, ParticleDepth.OVER_LIGHTING);
							AudioHandler.PlayPositionalSoundFX("bm_mk2_beam_impact", _laserEndPoint, 0f);
						}
					}
				}
			}
			else
			{
				// While fading, alpha drops 2 per second (0.5 s from full) and width drops 8 per
				// second (1 s from thick).
				if (_laserAlpha > 0)
				{
					_laserAlpha -= (float)((double)gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 2);
					if (_laserAlpha < 0)
					{
						_laserAlpha = 0;
					}
				}
				if (_laserWidth > 0)
				{
					_laserWidth -= ((float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * _thickLaserWidth * 1));
					if (_laserWidth < 0)
					{
						_laserWidth = 0;
					}
				}
			}
			
			// Turns the turret toward the wanted angle by at most 8 radians per second, about 0.13
			// rad at 16 ms, and snaps to the angle once within one step. Reaching the aim during
			// AIM_AT_TARGET also fires and spends a shot here, in addition to the check in
			// HandleShootingAI.
			var curAngleRad = _additionalAnimator_Turret.GetRotation();
			var adjustment = GeomUtils.diffAngleRadSlow(curAngleRad, angleRad);
			var rotSpeed = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 8f;
			if (Math.Abs(adjustment) > rotSpeed)
			{
				if (adjustment > 0)
				{
					_additionalAnimator_Turret.SetRotation(curAngleRad -= rotSpeed);
				}
				else if (adjustment < 0)
				{
					_additionalAnimator_Turret.SetRotation(curAngleRad += rotSpeed);
				}
			}
			else
			{
				_additionalAnimator_Turret.SetRotation(angleRad);
				if (_curLivingEntityAction == LivingEntityAction.AIM_AT_TARGET)
				{
					PerformAction(LivingEntityAction.SHOOT_TARGET, 2000, 2000);
					_shotsRemaining--;
				}
			}

			UpdateMelee(gameTime);


			
		}

		/// <summary>
		/// Walks toward the target, unless the nearest pioneer garage door lies on that side within
		/// 300 px of the boss's centre, in which case the boss idles instead.
		/// </summary>
		private void DoApproachTarget()
		{
			StaticPrefab objInRange = null;
			float closestDist = float.MaxValue;
			foreach (StaticPrefab prefab in CurChunk.NearbyStaticPrefabs)
			{
				if (prefab.StaticPrefabType == StaticPrefabType.PIONEER_GARAGE_DOOR)
				{
					var dist = GeomUtils.distance(CurGlobalCenter, prefab.GlobalCenter);
					if (objInRange == null || dist < closestDist)
					{
						objInRange = prefab as SP_PioneerGarageDoor;
						closestDist = dist;
					}
				}
			}
			if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
			{
				if (objInRange != null)
				{
					if (objInRange.X < CurGlobalCenter.X)
					{
						if (closestDist < 300)
						{
							PerformAction(LivingEntityAction.IDLE, 1000, 1000);
							return;
						}
					}
				}


				PerformAction(LivingEntityAction.WALK_LEFT, 1000, 1000);
			}
			else
			{
				if (objInRange != null)
				{
					if (objInRange.X > CurGlobalCenter.X)
					{
						if (closestDist < 300)
						{
							PerformAction(LivingEntityAction.IDLE, 1000, 1000);
							return;
						}
					}
				}


				PerformAction(LivingEntityAction.WALK_RIGHT, 1000, 1000);
			}
		}

		/// <summary>
		/// Runs toward the target without the garage door check.
		/// </summary>
		private void DoApproachTargetFast()
		{
			if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
			{
				PerformAction(LivingEntityAction.RUN_LEFT, 500, 500);
			}
			else
			{
				PerformAction(LivingEntityAction.RUN_RIGHT, 500, 500);
			}
		}
		#endregion

		#region Related to Physical Interaction and Collision
		/// <summary>
		/// Every character map change also rebuilds the ignore-collision list.
		/// </summary>
		public override void ApplyCharMap(string charMapName)
		{
			base.ApplyCharMap(charMapName);
			SetIgnoreCollisionBoneState();
		}

		/// <summary>
		/// Clears the list and rebuilds it from the vent flags on each call, so it has to run after
		/// any change to the head, tail or chest exposed flags or the chest staggered flag.
		/// </summary>
		private void SetIgnoreCollisionBoneState()
		{
			_ignoreCollisionBoneNames.Clear();
			if (_headVentExposed)
			{
				_ignoreCollisionBoneNames.AddRange(_headExposedIgnoreCollisionBones);
			}
			else
			{
				_ignoreCollisionBoneNames.AddRange(_headNotExposedIgnoreCollisionBones);
			}

			if (_tailVentExposed)
			{
				_ignoreCollisionBoneNames.AddRange(_tailExposedIgnoreCollisionBones);
			}
			else
			{
				_ignoreCollisionBoneNames.AddRange(_tailNotExposedIgnoreCollisionBones);
			}

			if (_chestVentExposed)
			{
				_ignoreCollisionBoneNames.AddRange(_chestExposedIgnoreCollisionBones);
			}
			else
			{
				_ignoreCollisionBoneNames.AddRange(_chestNotExposedIgnoreCollisionBones);
			}
			if (_chestStaggered)
			{
				_ignoreCollisionBoneNames.AddRange(_chestStaggeredIgnoreCollisionBones);
			}
		}
		#endregion

		#region Related to the Action State System

		/// <summary>
		/// Left empty; dying here goes through the DIE action, the death animation and SetKilled.
		/// </summary>
		protected override void HandleDying(GameTime gameTime)
		{
			//Do nothing.
		}

		/// <summary>
		/// Turns an action into animation, facing, speed and flags. Every action first unhides the
		/// egg bone that LayEgg hid and clears the bomb flag, which UpdateAll sets again from the
		/// anchor point. Actions without a case go to the base class, and a few cases also call the
		/// base after their own work.
		/// </summary>
		protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
		{
			if (_animator == null)
			{
				return;
			}

			_animator.UnHideBone("bm_mk2_egg");
			_largeBombExists = false;

			switch (livingEntityAction)
			{
				case LivingEntityAction.IDLE:
					{
						isMoving = false;
						PlayPersistentAnimation("idle", _defaultTransitionTime * 1 * 1000);
					}
					break;
				case LivingEntityAction.DIE:
					{
						// Sets the killed flag that is saved over the network and XML, then the
						// dying state, zero health and the death effects.
						_killed = true;
						isMoving = false;
						PlayPersistentAnimation("death", _defaultTransitionTime * 1 * 1000);
						Dying = true;
						Health = 0;
						isMoving = false;
						PlayDeathEffects();
					}
					break;
				case LivingEntityAction.SHOOT_TARGET:
					{
						// Starts the turret's chargeUp. The beam stays thin until chargeUp
						// finishes and switches it to thick.
						_drawLaser = true;
						_thicklaser = false;
						_additionalAnimator_Turret.Animator.Play("chargeUp");
						_laserTimeRemainingMS = 0;
					}
					break;
				case LivingEntityAction.AIM_AT_TARGET:
					{
					}
					break;

				case LivingEntityAction.LAND:
					{
						isMoving = false;
						PlayAnimationOnce("land", _defaultTransitionTime * 0.25f * 1000, 1f, "idle");
						AudioHandler.PlayPositionalSoundFX("bm_mk2_land", CurGlobalCenter, 0f);
					}
					break;

				#region Phase 2 Actions
				// A head stagger moves straight into phase 2 and applies the staggered head map,
				// which also refreshes the ignore list.
				case LivingEntityAction.STAGGER_HEAD:
					{
						isMoving = false;
						PlayAnimationOnce("stagger_head", _defaultTransitionTime * 0.25f * 1000, 1f, "idle");
						_headStaggered = true;
						ApplyCharMap("staggered_head");
						AIState = AIState.PHASE_2;
					}
					break;
				case LivingEntityAction.EXPOSE_HEAD:
					{
						isMoving = false;
						_headVentExposed = true;
						PlayAnimationOnce("open_vent_head", _defaultTransitionTime * 1 * 1000, 1f, "idle", false);
					}
					break;
				// A tail stagger sends the boss to its lair and lowers the perches; it also runs
				// the base action.
				case LivingEntityAction.STAGGER_TAIL:
					{
						isMoving = false;
						PlayAnimationOnce("stagger_tail", _defaultTransitionTime * 0.25f * 1000, 1f, "idle", false);
						_tailStaggered = true;
						AIState = AIState.GO_TO_LAIR;
						LowerNearbyPerches();
						base.PerformActionHelper(livingEntityAction);
					}
					break;
				case LivingEntityAction.EXPOSE_TAIL:
					{
						isMoving = false;
						_tailVentExposed = true;
						PlayAnimationOnce("open_vent_tail", _defaultTransitionTime * 1 * 1000, 1f, "idle", false);
						base.PerformActionHelper(livingEntityAction);
					}
					break;


				#endregion


				#region Phase 3 Actions
				// This open returns to roost; the open_vent_chest finish handler then starts the
				// bomb charge animation.
				case LivingEntityAction.EXPOSE_CHEST:
					{
						_chestVentExposed = true;

						isMoving = false;
						PlayAnimationOnce("open_vent_chest", _defaultTransitionTime * 1 * 1000, 1f, "roost", false);
						base.PerformActionHelper(livingEntityAction);
					}
					break;
				// A chest stagger enters phase 4, raises the perches and exposes the brain to
				// crits.
				case LivingEntityAction.STAGGER_CHEST:
					{
						isMoving = false;
						PlayAnimationOnce("stagger_chest", _defaultTransitionTime * 0.25f * 1000, 1f, "idle");
						_chestStaggered = true;
						ApplyCharMap("staggered_chest");
						AIState = AIState.PHASE_4;
						RaiseNearbyPerches();
						_brainExposed = true;
						base.PerformActionHelper(livingEntityAction);
					}
					break;

				#endregion

				case LivingEntityAction.JUMP_JET:
					{
						isMoving = false;
						PlayAnimationOnce("jump_jet", _defaultTransitionTime * 1 * 1000, 1f, "idle", false);
					}
					break;

				case LivingEntityAction.HOVER:
					{
						isMoving = false;
						PlayPersistentAnimation("hover", _defaultTransitionTime * 1 * 1000);
					}
					break;

				case LivingEntityAction.HOVER_LEFT:
					{
						isMoving = true;
						Direction = -1;
						IsFlipped = false;
						_speed = _hoverSpeed;
						PlayPersistentAnimation("hover", _defaultTransitionTime * 1 * 1000);
					}
					break;

				case LivingEntityAction.HOVER_RIGHT:
					{
						isMoving = true;
						Direction = +1;
						IsFlipped = true;
						_speed = _hoverSpeed;
						PlayPersistentAnimation("hover", _defaultTransitionTime * 1 * 1000);
					}
					break;

				// Facing convention: IsFlipped true faces right with Direction 1, and false faces
				// left with Direction -1, matching each left/right pair below.
				case LivingEntityAction.ROOST_LEFT:
					Direction = -1;
					IsFlipped = false;
					isMoving = false;
					PlayPersistentAnimation("roost", _defaultTransitionTime * 1 * 1000);
					break;

				case LivingEntityAction.ROOST_RIGHT:
					{
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayPersistentAnimation("roost", _defaultTransitionTime * 1 * 1000);
					}
					break;

				#region move actions phase 1
				case LivingEntityAction.LAY_EGG_LEFT:
					{
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce("lay_egg", _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase2LayEggCooldownRemainingMS = _phase2LayEggCooldownMaxMS;
					}
					break;

				case LivingEntityAction.LAY_EGG_RIGHT:
					{
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce("lay_egg", _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase2LayEggCooldownRemainingMS = _phase2LayEggCooldownMaxMS;
					}
					break;

				case LivingEntityAction.LAY_EGG_LEFT_ROOST:
					{
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce("lay_egg", _defaultTransitionTime * 1 * 1000, 1f, "roost");
						_phase2LayEggCooldownRemainingMS = _phase2LayEggCooldownMaxMS;
					}
					break;
				case LivingEntityAction.LAY_EGG_RIGHT_ROOST:
					{
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce("lay_egg", _defaultTransitionTime * 1 * 1000, 1f, "roost");
						_phase3LayEggCooldownRemainingMS = _phase3LayEggCooldownMaxMS;
					}
					break;

				// Walk speed is fp scaled by the animator speed, which is set to 1 first.
				case LivingEntityAction.WALK_LEFT:
					isMoving = true;
					Direction = -1;
					IsFlipped = false;
					_animator.Speed = 1f;
					PlayPersistentAnimation("walk", _defaultTransitionTime * 1000, 1f);
					_speed = fp * _animator.Speed;
					break;

				case LivingEntityAction.WALK_RIGHT:
					isMoving = true;
					Direction = 1;
					IsFlipped = true;
					_animator.Speed = 1f;
					PlayPersistentAnimation("walk", _defaultTransitionTime * 1000, 1f);
					_speed = fp * _animator.Speed;
					break;

				// Run sets fo to 0.8 before using it, replacing the constructor's 8 for every
				// later run.
				case LivingEntityAction.RUN_LEFT:
					isMoving = true;
					Direction = -1;
					IsFlipped = false;
					PlayPersistentAnimation("walk_2x", _defaultTransitionTime * 1000, 1f);
					_animator.Speed = 1f;
					fo = 0.8f;
					_speed = fo * _animator.Speed;
					break;

				case LivingEntityAction.RUN_RIGHT:
					isMoving = true;
					Direction = 1;
					IsFlipped = true;
					_animator.Speed = 1f;
					PlayPersistentAnimation("walk_2x", _defaultTransitionTime * 1000, 1f);
					fo = 0.8f;
					_speed = fo * _animator.Speed * 1f;
					break;

				case LivingEntityAction.ATTACK_LEFT:
					{
						// A scratch deals 25 melee damage; the heavy and peck attacks below deal
						// 50.
						_meleeDamage = 25f;
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						AudioHandler.PlayPositionalSoundFX("bm_mk2_scratch", CurGlobalCenter, 0f);
						PlayAnimationOnce(_peckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
					}
					break;

				case LivingEntityAction.ATTACK_RIGHT:
					{
						_meleeDamage = 25f;
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						AudioHandler.PlayPositionalSoundFX("bm_mk2_scratch", CurGlobalCenter, 0f);
						PlayAnimationOnce(_peckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
					}
					break;


				case LivingEntityAction.HEAVY_MELEE_LEFT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce(_groundPeckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase1GroundPeckCooldownRemainingMS = _phase1GroundPeckCooldownMaxMS;
					}
					break;

				case LivingEntityAction.HEAVY_MELEE_RIGHT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce(_groundPeckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase1GroundPeckCooldownRemainingMS = _phase1GroundPeckCooldownMaxMS;
					}
					break;


				case LivingEntityAction.FAST_HEAVY_MELEE_LEFT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						// The fast variants play the ground peck with a factor of 2 instead of 1.
						PlayAnimationOnce(_groundPeckAnimationString, _defaultTransitionTime * 1 * 1000, 2f, "idle");
						_phase1GroundPeckCooldownRemainingMS = _phase1GroundPeckCooldownMaxMS;
					}
					break;

				case LivingEntityAction.FAST_HEAVY_MELEE_RIGHT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce(_groundPeckAnimationString, _defaultTransitionTime * 1 * 1000, 2f, "idle");
						_phase1GroundPeckCooldownRemainingMS = _phase1GroundPeckCooldownMaxMS;
					}
					break;


				case LivingEntityAction.ADVANCED_PECK_LEFT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce(_advancedPeckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase2AdvancedPeckCooldownRemainingMS = _phase2AdvancedPeckCooldownMaxMS;
					}
					break;

				case LivingEntityAction.ADVANCED_PECK_RIGHT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce(_advancedPeckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase2AdvancedPeckCooldownRemainingMS = _phase2AdvancedPeckCooldownMaxMS;
					}
					break;

				case LivingEntityAction.FAST_ADVANCED_PECK_LEFT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce(_fastAdvancedPeckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase2AdvancedPeckCooldownRemainingMS = _phase2AdvancedPeckCooldownMaxMS;
					}
					break;

				case LivingEntityAction.FAST_ADVANCED_PECK_RIGHT:
					{
						_meleeDamage = 50f;
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce(_fastAdvancedPeckAnimationString, _defaultTransitionTime * 1 * 1000, 1f, "idle");
						_phase2AdvancedPeckCooldownRemainingMS = _phase2AdvancedPeckCooldownMaxMS;
					}
					break;

				case LivingEntityAction.EMIT_BOUNCE_PROJECTILE_LEFT:
					{
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce(_emitBounceProjectileString, _defaultTransitionTime * 1 * 1000, 1f, "roost");
					}
					break;

				case LivingEntityAction.EMIT_BOUNCE_PROJECTILE_RIGHT:
					{
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce(_emitBounceProjectileString, _defaultTransitionTime * 1 * 1000, 1f, "roost");
					}
					break;

				case LivingEntityAction.EMIT_BOMB_LEFT:
					{
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						PlayAnimationOnce("charge_release", _defaultTransitionTime * 1 * 1000, 1f, "roost");
					}
					break;

				case LivingEntityAction.EMIT_BOMB_RIGHT:
					{
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						PlayAnimationOnce("charge_release", _defaultTransitionTime * 1 * 1000, 1f, "roost");
					}
					break;

				// Charging opens the chest vent with no follow-up animation. The open_vent_chest
				// finish handler starts charge_buildUp, and the roost AI ends the charge with
				// EMIT_BOMB.
				case LivingEntityAction.CHARGE_LARGE_BOMB_LEFT:
					{
						isMoving = false;
						Direction = -1;
						IsFlipped = false;
						_chestVentExposed = true;
						PlayAnimationOnce("open_vent_chest", _defaultTransitionTime * 1 * 1000, 1f, null);
					}
					break;

				case LivingEntityAction.CHARGE_LARGE_BOMB_RIGHT:
					{
						isMoving = false;
						Direction = 1;
						IsFlipped = true;
						_chestVentExposed = true;
						PlayAnimationOnce("open_vent_chest", _defaultTransitionTime * 1 * 1000, 1f, null);
					}
					break;

				#endregion
				default:
					base.PerformActionHelper(livingEntityAction);
					break;
			}
		}

		#endregion

		/// <summary>
		/// Calls MoveDown on every perch among the current chunk's nearby items; does nothing
		/// without a chunk.
		/// </summary>
		private void LowerNearbyPerches()
		{
			if (CurChunk == null)
			{
				return;
			}
			foreach (InventoryItem x in CurChunk.NearbyItems)
			{
				if (x.NewInventoryItemType == InventoryItemType.BMPERCH)
				{
					BMPerch perch = x as BMPerch;
					if (perch != null)
					{
						perch.MoveDown();
						Console.WriteLine("MD");
					}
				}
			}
		}

		/// <summary>
		/// MoveUp counterpart of LowerNearbyPerches, with the same chunk check.
		/// </summary>
		private void RaiseNearbyPerches()
		{
			if (CurChunk == null)
			{
				return;
			}
			foreach (InventoryItem x in CurChunk.NearbyItems)
			{
				if (x.NewInventoryItemType == InventoryItemType.BMPERCH)
				{
					BMPerch perch = x as BMPerch;
					if (perch != null)
					{
						perch.MoveUp();
						Console.WriteLine("MU");
					}
				}
			}
		}

		#region Crit and Damage Stuff

		/// <summary>
		/// Returns 1 for a crit bone and 0 otherwise, except that vent and brain bones rate 0 while
		/// their region is closed. The bone's own name is used when a bone is given, otherwise the
		/// boneName string.
		/// </summary>
		protected override int GetBoneCritLevel(Demina.Bone bone, string boneName)
		{
			if (_exposedHeadBones.Contains(boneName))
			{
				if (!_headVentExposed)
				{
					return 0;
				}
			}

			if (_exposedTailBones.Contains(boneName))
			{
				if (!_tailVentExposed)
				{
					return 0;
				}
			}

			if(_exposedChestBones.Contains(boneName))
			{
				if (!_chestVentExposed)
				{
					return 0;
				}
			}

			if (_exposedBrainBones.Contains(boneName))
			{
				if (!_brainExposed)
				{
					return 0;
				}
			}

			if (bone == null && boneName == null)
			{
				return 0;
			}
			foreach (string bn in _critBoneNames)
			{
				if (bone == null)
				{
					if (bn == boneName)
					{
						return 1;
					}
				}
				else
				{
					if (bn == bone.Name)
					{
						return 1;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Level 1 gives 1.5, any level other than 0 or 1 gives 1, and level 0 gives 0, so a hit on
		/// a closed vent gets a multiplier of zero.
		/// </summary>
		protected override float GetCritMultiplier(int critLevel)
		{
			switch (critLevel)
			{
				case 0:
					return 0f;
				case 1:
					return 1.5f;
				default:
					return 1f;
			}
		}

		/// <summary>
		/// Damage from any robot chicken is dropped before the base handler sees it.
		/// </summary>
		public override void DamagedByTouch(DynamicEntity entityDamager, float damage, Vector2 collisionPoint, float criticalMultiplier, DamageType damageType, Demina.Bone bone, string boneName)
		{
			if (entityDamager != null && entityDamager.DynamicEntityType == DynamicEntityType.ROBOT_CHICKEN)
			{
				return;
			}
			base.DamagedByTouch(entityDamager, damage, collisionPoint, criticalMultiplier, damageType, bone, boneName);
		}

		/// <summary>
		/// Ignores robot chicken damagers. Any other damager becomes the target and angers the
		/// boss, whatever the current AI state.
		/// </summary>
		public override void DamagedByEntity(DynamicEntity entityDamager)
		{
			if (entityDamager != null && entityDamager.DynamicEntityType == DynamicEntityType.ROBOT_CHICKEN)
			{
				return;
			}
			base.DamagedByEntity(entityDamager);

			if (entityDamager != null)
			{
				Target = entityDamager;

				PissedOffBy(entityDamager);
			}
		}

		public override void Damaged(float damage, Vector2 collisionPoint, Demina.Bone bone)
		{
			base.Damaged(damage, collisionPoint, bone);
		}
		#endregion

		#region Collision Methods
		/// <summary>
		/// Tile collisions are not handled while dying.
		/// </summary>
		public override void Collided(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
		{
			if (Dying)
			{
				return;
			}

			base.Collided(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
		}

		/// <summary>
		/// Any hard tile impact plays the land animation and sound unless the boss is dying; the
		/// base handler runs first either way.
		/// </summary>
		public override void CollidedHard(IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
		{
			base.CollidedHard(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
			
			if (Dying)
			{
				return;
			}

			PerformAction(LivingEntityAction.LAND, 500, 500);
		}
		#endregion

		#region Draw Methods
		/// <summary>
		/// Draws the laser with additive blending from the turret's beam_emit point in layered
		/// passes, ending with a white core at half and quarter width. Then it draws the charging
		/// ball, scaled by charge progress and centred on its sprite. Each block begins and ends
		/// its own sprite batch with the camera transform.
		/// </summary>
		public override void DrawInWorld(SpriteBatch spriteBatch)
		{
			base.DrawInWorld(spriteBatch);

			if (_laserAlpha > 0 && _laserWidth > 0 && _additionalAnimator_Turret.Animator.FrameData.PointData.ContainsKey("beam_emit"))
			{
				spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, SpaceGame.GetCamera().get_transformation());
				SpriterObject obj = _additionalAnimator_Turret.Animator.FrameData.PointData["beam_emit"];
				Vector2 beamOrigin = _additionalAnimator_Turret.Animator.GetPosition(obj);

				Graphics.DrawLaser(spriteBatch, beamOrigin, _laserEndPoint, Color.Green * _laserAlpha, _laserWidth, false);
				Graphics.DrawLaser(spriteBatch, beamOrigin, _laserEndPoint, Color.Green * _laserAlpha, _laserWidth, false);
				Graphics.DrawLaser(spriteBatch, beamOrigin, _laserEndPoint, Color.White * _laserAlpha, _laserWidth * 0.5f, false);
				Graphics.DrawLaser(spriteBatch, beamOrigin, _laserEndPoint, Color.White * _laserAlpha, _laserWidth * 0.25f, false);
				spriteBatch.End();
			}

			if (_largeBombExists)
			{
				spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null, SpaceGame.GetCamera().get_transformation());
				var scale = _curChargeTimeMS / _maxChargeTimeMS;
				spriteBatch.Draw(_itemTexture, _largeBombPosition, _bombBounds, Color.White, 0, new Vector2((_bombBounds.Width / 2), (_bombBounds.Height / 2)), Vector2.One * scale, SpriteEffects.None, 0);
				spriteBatch.End();
			}
		}
		#endregion

		#region Network Methods
		/// <summary>
		/// Puts an already-dead boss into its final look: every region open with its broken map,
		/// the dead animation, Dying set, and the flag that stops Update from calling this again.
		/// </summary>
		private void SetKilled(bool killed)
		{
			if (killed)
			{
				_headVentExposed = true;
				ApplyCharMap("staggered_head");
				_chestVentExposed = true;
				ApplyCharMap("staggered_chest");
				_tailVentExposed = true;
				ApplyCharMap("staggered_tail");
				_brainExposed = true;
				ApplyCharMap("braincase_destroyed");
				isMoving = false;
				_animator.Play("dead");
				Dying = true;
				_killAnimationsSet = true;
			}
		}

		/// <summary>
		/// Refreshes the ignore list whenever the base reports an applied character map.
		/// </summary>
		public override void CharMapApplied(string charMapLabel, SpriterCharacterMap charMap)
		{
			base.CharMapApplied(charMapLabel, charMap);
			SetIgnoreCollisionBoneState();
		}


		/// <summary>
		/// The write order here must match the read order in NetworkDeserialize: killed, then the
		/// staggered and exposed flags per region, then the brain flag.
		/// </summary>
		public override void NetworkSerialize(BinaryWriter binWriter)
		{
			base.NetworkSerialize(binWriter);

			binWriter.Write(_killed);
			binWriter.Write(_headStaggered);
			binWriter.Write(_headVentExposed);
			binWriter.Write(_tailStaggered);
			binWriter.Write(_tailVentExposed);
			binWriter.Write(_chestStaggered);
			binWriter.Write(_chestVentExposed);
			binWriter.Write(_brainExposed);
		}

		/// <summary>
		/// Restores the flags and reapplies the maps, preferring the staggered map over the
		/// plates-hidden one for each region. Dying is cleared so that the next Update, seeing
		/// _killed without _killAnimationsSet, can run SetKilled.
		/// </summary>
		protected override void NetworkDeserialize(BinaryReader inmsg)
		{
			base.NetworkDeserialize(inmsg);


			var killed = inmsg.ReadBoolean();
			_killed = killed;
			Dying = false;

			_headStaggered = inmsg.ReadBoolean();
			_headVentExposed = inmsg.ReadBoolean();
			_tailStaggered = inmsg.ReadBoolean();
			_tailVentExposed = inmsg.ReadBoolean();
			_chestStaggered = inmsg.ReadBoolean();
			_chestVentExposed = inmsg.ReadBoolean();
			_brainExposed = inmsg.ReadBoolean();

			if (_headStaggered)
			{
				ApplyCharMap("staggered_head");
			}
			else if (_headVentExposed)
			{
				ApplyCharMap("head_plates_hidden");
			}

			if (_tailStaggered)
			{
				ApplyCharMap("staggered_tail");
			}
			else if (_tailVentExposed)
			{
				ApplyCharMap("tail_plates_hidden");
			}

			if (_chestStaggered)
			{
				ApplyCharMap("staggered_chest");
			}
			else if (_chestVentExposed)
			{
				ApplyCharMap("chest_plates_hidden");
			}
		}
		#endregion

		#region XML Methods
		/// <summary>
		/// Saves only the killed flag, using bool.ToString, which writes True or False.
		/// </summary>
		public override void WriteXMLAttributes(XmlWriter xmlWriter)
		{
			base.WriteXMLAttributes(xmlWriter);


			xmlWriter.WriteStartAttribute("Killed");
			xmlWriter.WriteString(_killed.ToString());
			xmlWriter.WriteEndAttribute();
		}

		/// <summary>
		/// A missing Killed attribute leaves the flag unchanged. bool.Parse accepts True or False
		/// in any case and throws FormatException on anything else.
		/// </summary>
		public override void ReadXMLAttributes(XElement itemXMLData)
		{
			base.ReadXMLAttributes(itemXMLData);

			var killedAttribute = itemXMLData.Attribute("Killed");
			if (killedAttribute != null)
			{
				bool killed = bool.Parse(killedAttribute.Value);
				_killed = killed;
				Dying = false;
			}
		}
		#endregion
	}
}
