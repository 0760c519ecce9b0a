/*
 * A grass entity with one health point. It plays a rustle animation when a moving mob or player is
 * near its lower area, and on the host it sometimes spawns a small creature. Update runs two
 * polling timers: nearby mobs are checked every 500 ms and only trigger the animation, while
 * players are checked every 100 ms and call Rustle. Damaged calls Rustle with strong set, which
 * spawns whenever its 5 s cooldown has expired. A player rustle starts a 15 s cooldown and spawns
 * with probability 0.25. Only sharp melee weapons can hurt it, and dying plays the broken
 * animation plus a cut particle effect.
 */
using Demina;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons.Melee;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Particles;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
   internal class TallGrass : RiggedEntity
   {
      /// <summary>
      /// Millisecond accumulators that Update compares against the matching maximum and resets to
      /// zero once it is reached.
      /// </summary>
      private int _curTimeTillCheckMobs = 0;
      private int _curTimeTillCheckPlayers = 0;
      private int _maxTimeTillCheckMobs = 500;
      private int _maxTimeTillCheckPlayers = 100;

      /// <summary>
      /// Spawn cooldowns in milliseconds. Update lowers them only while they are positive, so they
      /// can end slightly below zero, which Rustle treats as expired.
      /// </summary>
      private int _maxRustleSpawnCooldown = 15000;
      private int _maxStrongRustleSpawnCooldown = 5000;

      public bool _hit;

      private int _rustleSpawnCooldown = 0;
      private int _strongRustleSpawnCooldown = 0;

      public TallGrass() : base(60, 30)
      {
         Name = "Tall Grass 0";
         _livingEntityType = LivingEntityType.TALL_GRASS_0;

         AddAnimation("idle", ContentHandler.GetAnimation("Animations/Environmental/TallGrass/tall_grass_0/tall_grass0_idle"));
         AddAnimation("rustle", ContentHandler.GetAnimation("Animations/Environmental/TallGrass/tall_grass_0/tall_grass0_rustle"));
         AddAnimation("broken", ContentHandler.GetAnimation("Animations/Environmental/TallGrass/tall_grass_0/tall_grass0_broken"));
         StartAnimation("idle");

         _animationOffsetX += 30;
         _animationOffsetY += 15;

         CanScan = false;
         Health = MaxHealth = 1;
         _important = true;

         _bloodSpray = false;
         _showDamageNumbers = false;

         DynamicEntityType = DynamicEntityType.GRASS;
      }

      protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
      {
         base.KeyframeTriggerEvent(sender, e);
         // Returning to idle after a rustle matters because both checks in Update run only while
         // idle. Without this transition, the grass would stay on rustle and never react again.
         if (e.TriggerString == "animationComplete")
         {
            if (_animationPlayer.CurrentAnimation == "rustle")
            {
               _animationPlayer.TransitionToAnimation("idle", 0.25f);
            }
         }
      }

      protected override void InitializeDrops()
      {
         AddDrop(InventoryItemType.PLANT_FIBER, 1, 2, 1);
         AddDrop(InventoryItemType.PLANT_FIBER, 1, 2, 1);
         AddDrop(InventoryItemType.PLANT_FIBER, 0, 1, 1);
         AddDrop(InventoryItemType.PLANT_FIBER, 0, 1, 1);
      }

      public override void Update(GameTime gameTime, Map map)
      {
         base.Update(gameTime, map);

         if (_rustleSpawnCooldown > 0)
         {
            _rustleSpawnCooldown -= gameTime.ElapsedGameTime.Milliseconds;
         }

         if (_strongRustleSpawnCooldown > 0)
         {
            _strongRustleSpawnCooldown -= gameTime.ElapsedGameTime.Milliseconds;
         }

         _curTimeTillCheckMobs += gameTime.ElapsedGameTime.Milliseconds;
         if (_curTimeTillCheckMobs >= _maxTimeTillCheckMobs)
         {
            _curTimeTillCheckMobs = 0;

            // Checking for idle and not transitioning keeps a rustle that is already playing from
            // being restarted on every poll.
            if (_animationPlayer.CurrentAnimation == "idle" && (!_animationPlayer.Transitioning))
            {
               foreach (LivingEntity livingEntity in CurChunk.NearbyMobs)
               {
                  if (!ReferenceEquals(livingEntity, this))
                  {
                     if (livingEntity.isMoving)
                     {
                        // The probe point is the mob's horizontal center at Y + Height - 4, which
                        // places it near the mob's lower edge.
                        if (IsPointWithinRoughBoundingBox(new Vector2(livingEntity.CurGlobalCenter.X, livingEntity.Y + livingEntity.Height - 4)))
                        {
                           // Mobs only start the animation and never call Rustle, so they cannot
                           // cause a spawn. The break stops the loop at the first match.
                           _animationPlayer.TransitionToAnimation("rustle", 0.25f);
                           break;
                        }
                     }
                  }
               }
            }
         }

         _curTimeTillCheckPlayers += gameTime.ElapsedGameTime.Milliseconds;
         if (_curTimeTillCheckPlayers >= _maxTimeTillCheckPlayers)
         {
            _curTimeTillCheckPlayers = 0;

            if (_animationPlayer.CurrentAnimation == "idle" && (!_animationPlayer.Transitioning))
            {
               foreach (PlayerEntity player in map.Players)
               {
                  if (player.isMoving)
                  {
                     if (IsPointWithinRoughBoundingBox(new Vector2(player.CurGlobalCenter.X, player.Y + player.Height - 4)))
                     {
                        // A walking player counts as a non-strong rustle and goes through the 15 s
                        // cooldown and 25% roll.
                        Rustle(false);
                        return;
                     }
                  }
               }
            }
         }
      }

      protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
      {
         if (livingEntityAction == LivingEntityAction.DIE)
         {
            _animationPlayer.StartAnimation("broken", true);
            _dieTimeRemaining = 3000;
         }
         else
         {
            base.PerformActionHelper(livingEntityAction);
         }
      }

      /// <summary>
      /// The empty body means no damage sound is played here.
      /// </summary>
      protected override void PlayDamageSound(Vector2 collisionPoint)
      {
      }

      public override void Damaged(float damage, Vector2 collisionPoint, Bone bone)
      {
         base.Damaged(damage, collisionPoint, bone);

         // Any hit that reaches this method counts as a strong rustle.
         Rustle(true);
      }

      public void Rustle(bool strong)
      {
         if (!IsDead && !Dying)
         {
            _animationPlayer.TransitionToAnimation("rustle", 0.25f);

            // Every peer plays the animation, but only the host goes on to spawn, so creatures are
            // not added on each client.
            if (!NetworkUtils.IsHost)
            {
               return;
            }

            if (strong)
            {
               if (_strongRustleSpawnCooldown <= 0)
               {
                  // The cooldown is set before spawning, so the next strong rustle within 5000 ms
                  // skips the spawn.
                  _strongRustleSpawnCooldown = _maxStrongRustleSpawnCooldown;
                  DoSpawn();
               }
            }
            else
            {
               if (_rustleSpawnCooldown <= 0)
               {
                  // The cooldown starts even when the 25% roll below fails. As a result, a
                  // non-strong rustle gets at most one spawn chance every 15000 ms.
                  _rustleSpawnCooldown = _maxRustleSpawnCooldown;

                  if (MathUtils.random.NextDouble() < 0.25f)
                  {
                     DoSpawn();
                  }
               }
            }
         }
      }

      private void DoSpawn()
      {
         LivingEntityType livingEntityType = LivingEntityType.NULL;

         // Next(3) returns 0, 1 or 2, picking each type with equal chance; for example, a 1
         // selects ANT.
         switch (MathUtils.random.Next(3))
         {
            case 0:
               livingEntityType = LivingEntityType.SPRINGTAIL;
               break;

            case 1:
               livingEntityType = LivingEntityType.ANT;
               break;

            case 2:
               livingEntityType = LivingEntityType.ANT_VOLATILE;
               break;

            default:
               break;
         }

         if (livingEntityType != LivingEntityType.NULL)
         {
            LivingEntity livingEntity = LivingEntity.CreateNew(livingEntityType);
            if (livingEntity != null)
            {
               // The creature is placed so its bottom matches the grass's bottom. For example,
               // with grass Y 100, grass Height 30 and creature Height 10, the creature's Y is 120
               // and both bottoms sit at 130.
               livingEntity.Pos = new Vector2(X, Y + Height - livingEntity.Height);
               _map.AddMobToWorld(livingEntity, true, false);
            }
         }
      }

      public override bool CanMeleeWeaponHurt(MeleeWeapon meleeWeapon)
      {
         // Only sharp melee weapons can hurt the grass, and any other melee weapon returns false.
         if (InventoryItem.IsSharp(meleeWeapon))
         {
            return true;
         }
         else
         {
            return false;
         }
      }

      protected override void StartDeath()
      {
         base.StartDeath();
         // PerformActionHelper above handles DIE by starting the broken animation and setting the
         // die timer to 3000.
         PerformAction(LivingEntityAction.DIE);

         ParticleHandler.TriggerManagedOnce("ParticleEffects/tall_grass0_cut", CurGlobalCenter, ParticleDepth.UNDER_LIGHTING);
      }
   }
}
