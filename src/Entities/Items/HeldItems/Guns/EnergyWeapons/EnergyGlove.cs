/*
 * Runs an energy glove weapon whose two attacks are driven by hold-animation states and keyframe
 * triggers, not by ammo. The primary attack plays "chargeUp". Its "glowStart" and
 * "animationComplete" triggers lead to "chargeFull", and releasing the button in that state fires
 * an energy projectile and starts a fading light. The secondary attack plays "slash". Keyframe
 * triggers switch _collisionsEnabled on and off, and each Update moves five glove points into
 * world space and sweeps them from the last enabled frame's positions against nearby mobs. Both
 * attacks share _curFireTime, the energy cost and the AllowAttack gate, which only opens in a
 * settled "hold".
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using log4net;

using SignsOfLife.Utils;
using SignsOfLife.Audio;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.HeldItems.Guns;

using Demina;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    /// <summary>
    /// Overrides the Gun firing, ammo and drawing hooks so that energy gates every attack and the
    /// animation events decide when damage and projectiles happen.
    /// </summary>
    class EnergyGlove : Gun
    {
        //Spritesheet
        protected TextureBounds _gunTextureBounds;

        //Pistol
        private static String _gunPath = "Weapons/Guns/EnergyWeapons/EnergyGlove/";
        private static String _name = "Energy Glove";
        /// <summary>
        /// The hold-animation bone whose transform places the melee collision points in Update and
        /// anchors DetermineBulletSpawnLocation.
        /// </summary>
        public String _gunBoneName = "man_hand_front";

        //Collision detection
        protected List<Vector2> _collisionPoints = new List<Vector2>();
        /// <summary>
        /// World-space collision points from the previous enabled frame. Each is the start of a
        /// swept line to its current counterpart, matched by index.
        /// </summary>
        protected List<Vector2> _lastGlobalCollisionPoints = new List<Vector2>();
        /// <summary>
        /// Set by the "enableCollisions" keyframe. Cleared by "disableCollisions", by any
        /// non-chargeUp "animationComplete", and when a hit lands with line of sight, so one
        /// enabled window deals damage once at most.
        /// </summary>
        private bool _collisionsEnabled = false;

        //Particles
        private int _chargeParticleID;
        /// <summary>
        /// Reserved in the constructor so each frame's TriggerManagedPersistent call during
        /// "chargeFull" passes this instance's same ID.
        /// </summary>
        private int _fullChargeParticleID;

        //Glove
        private bool _glowing = false;
        /// <summary>
        /// Upper limit of _chargeTimeMS, which grows only while _glowing is set and resets to zero
        /// otherwise.
        /// </summary>
        private double _maxChargeTimeMS = 700f;
        private double _chargeTimeMS = 0f;
        private Cue _chargeCue = null;
        /// <summary>
        /// Starting length of the light after a projectile launch. Update counts it down, and the
        /// light radius shrinks in proportion.
        /// </summary>
        private float _maxEmitLightTime = 500f; //Half a second
        private float _emitLightTime = 0f;

        /// <summary>
        /// Sets stats and the sprite region, hides the player's arm bones from the hold rig, builds
        /// the origin-relative collision points and reserves two particle IDs.
        /// </summary>
        public EnergyGlove() :
            base(_name, "energyglove")
        {
            base.Name = "Energy Glove";
            base.Description = "This glove allows you to lob balls of energy when you charge the primary attack, and it shapes the energy into a blade as a secondary attack.";

            base.NewInventoryItemType = InventoryItemType.ENERGY_GLOVE;
            base.BulletSpawnOffset = new Vector2(0, 0);
            this.StartHoldAnimation();

            _gunDictionary = SignsOfLife.ContentHandler.getTextureDictionary("Weapons/Guns/EnergyWeapons/EnergyGlove/energyGloveDict");
            _gunTextureBounds = _gunDictionary.TextureCollection["energy_glove"];

            this._hidesBackArm = false;

            hide("origin");
            hide("man_upperarm_front");
            hide("man_forearm_front");
            hide("man_upperarm_back");
            hide("man_forearm_back");
            hide("man_hand_front");
            hide("man_hand_back");
            // Attacks spend player energy instead of ammo, so the ammo readout is turned off.
            base.DisplayHUDAmmo = false;

            base.EnergyCostPerShot = 15f;
            // Only sprite-animated targets take MaxDamage from the blade. Rigged targets take a
            // fixed 20 in checkEntityCollision.
            base.MaxDamage = 25f;

            //Collision
            Vector2 origin = this._gunTextureBounds.Origin;
            List<Vector2> globalPoints = new List<Vector2>();
            // Five points 10 px apart down column x=4 of the glove texture. Subtracting the origin
            // makes them offsets from the sprite pivot; with an origin of (4, 24) they become
            // (0,-20), (0,-10), (0,0), (0,10), (0,20).
            globalPoints.Add(new Vector2(4f, 4f));
            globalPoints.Add(new Vector2(4f, 14f));
            globalPoints.Add(new Vector2(4f, 24f));
            globalPoints.Add(new Vector2(4f, 34f));
            globalPoints.Add(new Vector2(4f, 44f));

            List<Vector2> localPoints = new List<Vector2>();
            foreach (Vector2 globalPoint in globalPoints)
            {
                localPoints.Add(new Vector2(globalPoint.X - origin.X, globalPoint.Y - origin.Y));
            }

            // These offsets are the fixed input that Update transforms every frame. Index 2, the
            // middle point, also places the slash light.
            this.CollisionPoints = localPoints;

            this._chargeParticleID = ParticleHandler.GetNextParticleID();
            this._fullChargeParticleID = ParticleHandler.GetNextParticleID();
        }

        /// <summary>
        /// Builds three newline-terminated lines. Projectile damage is a fixed word, while melee
        /// damage and energy cost come from the properties, giving "Melee Damage: 25" and "Energy
        /// Cost: 15" with the constructor values.
        /// </summary>
        public override String GetStatString()
        {
            StringBuilder statString = new StringBuilder();

            statString.Append("Projectile Damage: High").Append(System.Environment.NewLine);
            statString.Append("Melee Damage: ").Append(this.MaxDamage).Append(System.Environment.NewLine);
            statString.Append("Energy Cost: ").Append(this.EnergyCostPerShot).Append(System.Environment.NewLine);

            return statString.ToString();
        }

        public override void StartHoldAnimation()
        {
            base.StartHoldAnimation();
        }

        /// <summary>
        /// Per frame, advances the charge timer, keeps the full-charge particles alive and fades
        /// the launch light. It then transforms the collision points and, only while collisions are
        /// enabled, sweeps them against nearby mobs.
        /// </summary>
        public override void Update(Microsoft.Xna.Framework.GameTime gameTime, Maps.Map map, PlayerEntity playerEntity)
        {
            base.Update(gameTime, map, playerEntity);

            // With 16 ms frames the timer reaches 700 after about 44 glowing frames and then stays
            // clamped. Any non-glowing frame resets it to zero.
            if (this._glowing == true)
            {
                this._chargeTimeMS += gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this._chargeTimeMS > this._maxChargeTimeMS)
                {
                    this._chargeTimeMS = this._maxChargeTimeMS;
                }
            }
            else
            {
                this._chargeTimeMS = 0.0f;
            }

            if (_curPlayerEntity != null)
            {
                // The full-charge effect is triggered only once the transition into "chargeFull"
                // has finished, at the projectile bone's world position.
                if (base._holdAnimationPlayer.CurrentAnimation == "chargeFull" && this._holdAnimationPlayer.Transitioning == false)
                {
                    Vector2 particlePosition = this.GetGlobalBonePosition(this._curPlayerEntity, "energy_glove_projectile", Vector2.Zero);
                    ParticleHandler.TriggerManagedPersistent(this._fullChargeParticleID, "ParticleEffects/energy_glove_fullCharge", particlePosition, ParticleDepth.OVER_LIGHTING);
                }
            }
           
            // Linear fade from radius 3 to 0. With 250 ms left the radius is 250 / 500 * 3 = 1.5,
            // centred on the player's front hand bone.
            if (this._emitLightTime > 0.0f)
            {
                this._emitLightTime -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (this._emitLightTime < 0.0f)
                {
                    this._emitLightTime = 0.0f;
                }

                float emitLightRadius = this._emitLightTime / this._maxEmitLightTime;
                emitLightRadius *= 3;
                map.NaiveLightRadiusDynamic(GetGlobalBonePosition(playerEntity, playerEntity._frontHandBoneName, Vector2.Zero), emitLightRadius);
            }
          
            // Index lookups assume both rigs contain the named bones. The player's front upper-arm
            // position serves as the pivot that HoldRotation turns around.
            List<Vector2> curGlobalCollisionPoints = new List<Vector2>();
            int globalHandBoneIndex = base._holdAnimationPlayer.GetBoneTransformIndex(this._gunBoneName);
            BoneTransformation globalHandBoneTransform = base._holdAnimationPlayer.BoneTransformations[globalHandBoneIndex];

            int handBoneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(playerEntity._frontUpperArmBoneName);
            Vector2 handPosition = playerEntity._animationPlayer.BoneTransformations[handBoneIndex].Position;

            // A Direction of -1 counts as facing right here, and _turned flips that result.
            Boolean playerFacingRight = playerEntity.Direction == -1;
            if (playerEntity._turned == true)
            {
                playerFacingRight = !playerFacingRight;
            }

            // The animation offsets are added so the pivot follows the drawn sprite, not just the
            // entity's raw X and Y.
            Vector2 playerPosition = new Vector2(playerEntity.X + playerEntity._animationOffsetX, playerEntity.Y + playerEntity._animationOffsetY);
            Vector2 handPivotPosition;
            // When facing left, the pivot's X offset is subtracted, mirroring the arm about the
            // player position.
            if (playerFacingRight == true)
            {
                handPivotPosition = new Vector2(playerPosition.X + handPosition.X, playerPosition.Y + handPosition.Y);
            }
            else
            {
                handPivotPosition = new Vector2(playerPosition.X - handPosition.X, playerPosition.Y + handPosition.Y);
            }

            if (playerFacingRight == true)
            {
                foreach (Vector2 localPoint in this._collisionPoints)
                {
                    // Each point is placed at pivot + bone position + local offset. It is rotated
                    // by the bone's rotation about the bone position, then by HoldRotation about
                    // the pivot.
                    Vector2 globalPosition = new Vector2(handPivotPosition.X + globalHandBoneTransform.Position.X, handPivotPosition.Y + globalHandBoneTransform.Position.Y);
                    Vector2 point = new Vector2(globalPosition.X + localPoint.X, globalPosition.Y + localPoint.Y);
                    Vector2 finalRotatedPoint = GeomUtils.rotatePoint(GeomUtils.rotatePoint(point, globalPosition, globalHandBoneTransform.Rotation), handPivotPosition, playerEntity.HoldRotation);
                    curGlobalCollisionPoints.Add(finalRotatedPoint);
                }
            }
            else
            {
                foreach (Vector2 localPoint in this._collisionPoints)
                {
                    // The mirrored path subtracts the X offsets and negates the bone rotation, but
                    // HoldRotation is applied unchanged.
                    Vector2 globalPosition = new Vector2(handPivotPosition.X - globalHandBoneTransform.Position.X, handPivotPosition.Y + globalHandBoneTransform.Position.Y);
                    Vector2 point = new Vector2(globalPosition.X - localPoint.X, globalPosition.Y + localPoint.Y);
                    Vector2 finalRotatedPoint = GeomUtils.rotatePoint(GeomUtils.rotatePoint(point, globalPosition, -globalHandBoneTransform.Rotation), handPivotPosition, playerEntity.HoldRotation);
                    curGlobalCollisionPoints.Add(finalRotatedPoint);
                }
            }

            // Returning here skips storing the points, so LastGlobalCollisionPoints only changes
            // on enabled frames.
            if (this._collisionsEnabled == false)
            {
                return;
            }


            // The stored list starts empty. On the first enabled frame its count of 0 is below 5,
            // so the current points are used and each sweep collapses to a single point; this also
            // keeps index lookups within range.
            List<Vector2> lastGlobalCollisionPoints = this.LastGlobalCollisionPoints;
            this.LastGlobalCollisionPoints = curGlobalCollisionPoints;
            if (lastGlobalCollisionPoints.Count < curGlobalCollisionPoints.Count)
            {
                lastGlobalCollisionPoints = curGlobalCollisionPoints;
            }

            // Broad phase: only mobs from the player's chunk whose centre lies within 300 units of
            // the player's centre go on to the exact tests.
            List<LivingEntity> possibleColliders = new List<LivingEntity>();
            float playerCenterX = (float)(playerEntity.X + playerEntity.Width / 2);
            float playerCenterY = (float)(playerEntity.Y + playerEntity.Height / 2);
            foreach (LivingEntity otherMob in playerEntity.CurChunk.NearbyMobs)
            {
                float otherCenterX = (float)(otherMob.X + otherMob.Width / 2);
                float otherCenterY = (float)(otherMob.Y + otherMob.Height / 2);
                if (GeomUtils.isWithin(playerCenterX, playerCenterY, otherCenterX, otherCenterY, 300f) == true)
                {
                    possibleColliders.Add(otherMob);
                }
            }
            // Stops at the first mob that reports contact, so at most one target is processed per
            // frame.
            foreach (LivingEntity otherMob in possibleColliders)
            {
                //Actual collision
                Boolean finished = checkEntityCollision(otherMob, playerEntity, map, curGlobalCollisionPoints, lastGlobalCollisionPoints);
                if (finished == true)
                {
                    break;
                }
            }

            // Reached only while collisions are enabled, so the blade light shows only during the
            // slash's active window.
            if (_holdAnimationPlayer.CurrentAnimation == "slash")
            {
                map.NaiveLightRadiusDynamic(curGlobalCollisionPoints[2], 3);
            }
        }

        /// <summary>
        /// Returns true as soon as a swept point touches the target, even if a wall blocks line of
        /// sight and no damage is dealt. Returns false for dying or dead targets and for types that
        /// are neither sprite-animated nor rigged.
        /// </summary>
        private Boolean checkEntityCollision(LivingEntity livingEntity, PlayerEntity playerEntity, Map map, List<Vector2> curGlobalCollisionPoints, List<Vector2> lastGlobalCollisonPoints)
        {
            if (livingEntity.Dying == true || livingEntity.IsDead)
            {
                return false;
            }

            if (livingEntity is SpriteAnimatedDynamicEntity)
            {
                SpriteAnimatedDynamicEntity spriteAnimatedDynamic = (SpriteAnimatedDynamicEntity)livingEntity;
                int curGlobalCollisionPointCount = curGlobalCollisionPoints.Count;
                for (int curGlobalCollisionPointIndex = 0; curGlobalCollisionPointIndex < curGlobalCollisionPointCount; curGlobalCollisionPointIndex++)
                {
                    Vector2 curCollisionPoint = curGlobalCollisionPoints[curGlobalCollisionPointIndex];
                    // The cheap rough-radius test runs before the per-pixel sweep. The matching
                    // last point is read at the same index, so both lists must hold the same
                    // number of points.
                    if (spriteAnimatedDynamic.IsWithinRoughBoundingRadius(curCollisionPoint) == true)
                    {
                        Vector2 lastCollisionPoint = lastGlobalCollisonPoints[curGlobalCollisionPointIndex];
                        // Casting truncates coordinates to whole pixels. The line fills every
                        // pixel between the last and current position, so a fast swing cannot skip
                        // over a thin target between frames.
                        List<IntPoint> points = GeomUtils.bresenham2d((int)lastCollisionPoint.X, (int)lastCollisionPoint.Y, (int)curCollisionPoint.X, (int)curCollisionPoint.Y);
                        foreach (IntPoint point in points)
                        {
                            if (spriteAnimatedDynamic.IsPointColliding(point.X, point.Y) == true)
                            {
                                Vector2 intersectionPoint = new Vector2(point.X, point.Y);

                                // Line of sight is traced from the player's centre to the contact
                                // pixel. If blocked, the method still returns true and collisions
                                // stay enabled, so later frames can still connect.
                                if (playerEntity._map.IsLineOfSight(playerEntity.CurGlobalCenter, intersectionPoint, null, false) == true)
                                {
                                    spriteAnimatedDynamic.DamagedByDirectDamage(playerEntity, MaxDamage, intersectionPoint, DamageType.ENERGY);
                                    this._collisionsEnabled = false;
                                }
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            else if (livingEntity is RiggedEntity)
            {
                RiggedEntity riggedEntity = (RiggedEntity)livingEntity;
                // Null when the rigged entity is not a SpriterMob; hit testing then uses
                // GetBoneAtPoint and the additional rigs.
                SpriterMob spriterMob = (riggedEntity as SpriterMob);

                int curGlobalCollisionPointCount = curGlobalCollisionPoints.Count;
                for (int curGlobalCollisionPointIndex = 0; curGlobalCollisionPointIndex < curGlobalCollisionPointCount; curGlobalCollisionPointIndex++)
                {
                    Vector2 curCollisionPoint = curGlobalCollisionPoints[curGlobalCollisionPointIndex];
                    if (livingEntity.IsWithinRoughBoundingRadius(curCollisionPoint) == true)
                    {
                        Vector2 lastCollisionPoint = lastGlobalCollisonPoints[curGlobalCollisionPointIndex];
                        List<IntPoint> points = GeomUtils.bresenham2d((int)lastCollisionPoint.X, (int)lastCollisionPoint.Y, (int)curCollisionPoint.X, (int)curCollisionPoint.Y);
                        foreach (IntPoint point in points)
                        {
                            Vector2 intersectionPoint = new Vector2(point.X, point.Y);
                            if (spriterMob != null)
                            {
                                String boneName = spriterMob.GetSpriterBoneNameAtPoint(intersectionPoint);
                                if (boneName != null)
                                {
                                    if (playerEntity._map.IsLineOfSight(playerEntity.CurGlobalCenter, intersectionPoint, null, false) == true)
                                    {
                                        // Damage for rigged targets is a fixed 20, not MaxDamage,
                                        // on whichever bone name was found at the pixel.
                                        riggedEntity.DamagedBoneByDirectDamage(playerEntity, 20f, intersectionPoint, null, boneName, DamageType.ENERGY);
                                        this._collisionsEnabled = false;
                                    }
                                    return true;
                                }
                            }
                            else
                            {
                                Bone bone = riggedEntity.GetBoneAtPoint(intersectionPoint);
                                if (bone != null)
                                {
                                    if (playerEntity._map.IsLineOfSight(playerEntity.CurGlobalCenter, intersectionPoint, null, false) == true)
                                    {
                                        riggedEntity.DamagedBoneByDirectDamage(playerEntity, 20f, intersectionPoint, bone, null, DamageType.ENERGY);
                                        this._collisionsEnabled = false;
                                    }
                                    return true;
                                }
                                else //Check additional rigs
                                {
                                    // When no main bone is at the pixel, each additional rig is
                                    // tested in order. On a hit, _justHitRig is set before the
                                    // damage call, which receives the null bone.
                                    if (riggedEntity._additionalRigs.Count > 0)
                                    {
                                        foreach (AdditionalRig rig in riggedEntity._additionalRigs)
                                        {
                                            if (rig.IsAtPoint(intersectionPoint) == true)
                                            {
                                                if (playerEntity._map.IsLineOfSight(playerEntity.CurGlobalCenter, intersectionPoint, null, false) == true)
                                                {
                                                    riggedEntity._justHitRig = rig;
                                                    riggedEntity.DamagedBoneByDirectDamage(playerEntity, 20f, intersectionPoint, bone, null, DamageType.ENERGY);
                                                    this._collisionsEnabled = false;
                                                }
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Left empty because the charge and slash animations, driven by keyframe events, handle
        /// the visuals.
        /// </summary>
        public override void PlayFireAnimation(PlayerEntity playerEntity)
        {

        }

        /// <summary>
        /// Starts a melee slash for the local player only. Damage comes later, when keyframes
        /// enable collisions and Update runs the sweep.
        /// </summary>
        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            // Does nothing until _curFireTime has reached _fireDelay.
            if (this._curFireTime < this._fireDelay)
            {
                return;
            }

            //Check allow attack
            Boolean allowAttack = this.AllowAttack(playerEntity);
            // A denied attempt also restarts the delay, so holding the button while unable to
            // attack keeps resetting the timer.
            if (allowAttack == false)
            {
                this._curFireTime = 0.0f;
                return;
            }
            this._curFireTime = 0.0f;

            //Begin attack //Clear out the red playerEntity._holdAnimationPlayer.ClearBoneTextureOverrides() if we're aborting instead of waiting for the animation response
            this._holdAnimationPlayer.ClearBoneTextureOverrides();
            this._holdAnimationPlayer.TransitionToAnimation("slash", 0.1f);

            //Sound
            AudioHandler.PlayPositionalSoundFX("energy_glove_blade_swing", playerEntity.CurGlobalCenter);

            //Minus energy
            playerEntity.Energy -= this.EnergyCostPerShot;
        }

        /// <summary>
        /// Begins charging. Energy is spent here, at the start. The throw only happens in
        /// PrimaryAttackStop if "chargeFull" has been reached.
        /// </summary>
        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            //Make sure the timer is enough
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }

            if (this._curFireTime < this._fireDelay)
            {
                return;
            }

            //Check allow attack
            Boolean allowAttack = this.AllowAttack(playerEntity);
            if (allowAttack == false)
            {
                this._curFireTime = 0.0f;
                return;
            }
            Map map = playerEntity.GetMap();
            //Ready to fire now

            //Reset timer
            this._curFireTime = 0.0f;

            //Begin attack
            this._holdAnimationPlayer.ClearBoneTextureOverrides(); //Clear out the red playerEntity._holdAnimationPlayer.ClearBoneTextureOverrides() if we're aborting instead of waiting for the animation response
            this._holdAnimationPlayer.TransitionToAnimation("chargeUp", 0.1f);

            //Minus energy
            playerEntity.Energy -= this.EnergyCostPerShot;

            //Sounds - Charging sound
            if (this._chargeCue != null && this._chargeCue.IsPrepared)
            {
                // A prepared cue from an earlier charge is replayed. Otherwise a new positional
                // cue is created and kept so PrimaryAttackStop can stop it.
                this._chargeCue.Play();
            }
            else
            {
                this._chargeCue = AudioHandler.PlayPositionalSoundFX("energy_glove_chargeUp", playerEntity.CurGlobalCenter);
            }

            Console.WriteLine("Start");

            //Finish in the animation above
        }

        /// <summary>
        /// Handles button release: it always stops glowing, restarts the fire delay and stops the
        /// charge sound. Only a release in "chargeFull" launches a projectile; any other release
        /// returns to "hold".
        /// </summary>
        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            this._glowing = false;
            this._curFireTime = 0.0f;

            if (this._chargeCue != null)
            {
                if (this._chargeCue.IsPlaying == true)
                {
                    Console.WriteLine("Pause");
                    this._chargeCue.Stop(AudioStopOptions.AsAuthored);
                }
            }

            if (this._holdAnimationPlayer.CurrentAnimation == "chargeFull")
            {
                this._holdAnimationPlayer.ClearBoneTextureOverrides();
                this._holdAnimationPlayer.TransitionToAnimation("chargeEmit", 0.1f);
                // Restarts the light countdown that Update fades over the next 500 ms.
                this._emitLightTime = this._maxEmitLightTime;

                //Emit
                if (this._curPlayerEntity != null)
                {
                    Vector2 spawnPosition = this.GetGlobalBonePosition(this._curPlayerEntity, "man_hand_front", Vector2.Zero);
                    Vector2 rotationDirection;

                    // The launch direction is HoldRotation turned a quarter turn, with the sign
                    // chosen by the facing of the global player entity.
                    if (SpaceGame._playerEntity.FacingLeft == true)
                    {
                        rotationDirection = GeomUtils.angleRadToVector(this._curPlayerEntity.HoldRotation - Math.PI / 2);
                    }
                    else
                    {
                        rotationDirection = GeomUtils.angleRadToVector(this._curPlayerEntity.HoldRotation + Math.PI / 2);
                    }

                    // A 12 by 12 projectile starts at the front hand bone, with velocity set to
                    // ten times the direction vector, and carries the gun's damage modifier.
                    EnergyChargeProjectile energyChargeProjectile = new EnergyChargeProjectile(spawnPosition.X, spawnPosition.Y, 12, 12, 0f, this._curPlayerEntity, rotationDirection * 10, base.GunDamageModifier);
                    EntityHandler.AddTopProjectile(this._curPlayerEntity._map, energyChargeProjectile);
                    AudioHandler.PlayPositionalSoundFX("energy_glove_fire_projectile", playerEntity.CurGlobalCenter);
                }
            }
            else
            {
                if (this._holdAnimationPlayer.CurrentAnimation == "chargeUp")
                {
                    this._holdAnimationPlayer.AddBoneTextureOverride("energy_glove_projectile", "transparent"); //To prevent sglitching if we finish our attack before completely charging
                }
                // Every release short of full charge blends back to "hold", which is the only
                // state where AllowAttack lets a new attack start.
                this._holdAnimationPlayer.TransitionToAnimation("hold", 0.25f);
            }

           
        }

        /// <summary>
        /// Ammo never blocks this weapon. AllowAttack checks energy instead.
        /// </summary>
        protected override Boolean HasAmmoInInventoryOrClip(PlayerEntity playerEntity)
        {
            return true;
        }

        /// <summary>
        /// These keys are the animation names that the rest of the class compares against
        /// CurrentAnimation.
        /// </summary>
        protected override void LoadAnimations()
        {
            base.AddAnimation("chargeEmit", ContentHandler.GetAnimation(_gunPath + "energy_glove_charge_emit"));
            base.AddAnimation("hold", ContentHandler.GetAnimation(_gunPath + "energy_glove_idle"));
            base.AddAnimation("slash", ContentHandler.GetAnimation(_gunPath + "energy_glove_slash"));
            base.AddAnimation("chargeUp", ContentHandler.GetAnimation(_gunPath + "energy_glove_chargeUp"));
            base.AddAnimation("chargeFull", ContentHandler.GetAnimation(_gunPath + "energy_glove_charge_full"));
        }

        /// <summary>
        /// Moves the glove between animation states and toggles glow, collisions and attack posture
        /// as keyframes fire.
        /// </summary>
        protected override void KeyframeTriggerEvent(object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            // "glowStart" counts only during "chargeUp". The flag then feeds the charge timer in
            // Update.
            if (this._holdAnimationPlayer.CurrentAnimation == "chargeUp" && e.TriggerString == "glowStart")
            {
                this._glowing = true;
            }

            if (e.TriggerString == "animationComplete")
            {
                //Clear texture override and revert to original
                if (this._holdAnimationPlayer.CurrentAnimation == "chargeUp")
                {
                    this._glowing = false; //Set to false here so we can keep glowing up until full above
                    // Returning early leaves _collisionsEnabled untouched when the charge
                    // completes.
                    this._holdAnimationPlayer.TransitionToAnimation("chargeFull", 0.1f);
                    return;
                }
                else if (this._holdAnimationPlayer.CurrentAnimation == "slash")
                {
                    this._holdAnimationPlayer.AddBoneTextureOverride("energy_glove_melee_attack", "transparent"); //To prevent sglitching if we finish our attack before completely charging
                    this._holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                }
                else
                {
                    this._holdAnimationPlayer.TransitionToAnimation("hold", 0.15f);
                }

                // Any completion other than "chargeUp" closes the collision window, even if no
                // "disableCollisions" keyframe fired.
                this._collisionsEnabled = false;
            }
            else if (e.TriggerString == "enableCollisions")
            {
                this._collisionsEnabled = true;
            }
            else if (e.TriggerString == "disableCollisions")
            {
                this._collisionsEnabled = false;
            }
            else if (e.TriggerString == "attackStart")
            {
                // Set on "attackStart" and not cleared anywhere in this class.
                this.AttackPosture = true;
            }
        }

        /// <summary>
        /// Draws the glove sprite at the hold rig's front-hand bone position and rotation, around
        /// the texture origin. The hold animation is then drawn over it.
        /// </summary>
        protected override void DrawGunOver(SpriteBatch spriteBatch, PlayerEntity playerEntity)
        {
            base.DrawGunOver(spriteBatch, playerEntity);
            //Draw the main gun

            int bulletSpawnBoneIndex = this._holdAnimationPlayer.GetBoneTransformIndex(this._curPlayerEntity._frontHandBoneName);
            BoneTransformation bulletSpawnBoneTransformation = this._holdAnimationPlayer.BoneTransformations[bulletSpawnBoneIndex];

            spriteBatch.Draw(this._gunDictionary.Texture, new Vector2(bulletSpawnBoneTransformation.Position.X, bulletSpawnBoneTransformation.Position.Y), new Nullable<Rectangle>(this._gunTextureBounds.Location), Color.White, bulletSpawnBoneTransformation.Rotation, this._gunTextureBounds.Origin, new Vector2(1, 1), SpriteEffects.None, 0f);
            this._holdAnimationPlayer.Draw(ref spriteBatch, Color.White, Vector2.Zero);
        }

        /// <summary>
        /// Empty; all glove drawing happens in DrawGunOver.
        /// </summary>
        protected override void DrawHeldItem(SpriteBatch spriteBatch)
        {
          
        }

        /// <summary>
        /// Returns the gun bone's global position with a (50, 0) offset passed to
        /// GetGlobalBonePosition.
        /// </summary>
        public Vector2 DetermineBulletSpawnLocation(PlayerEntity playerEntity)
        {
            return GetGlobalBonePosition(playerEntity, this._gunBoneName, new Vector2(50f, 0f));
        }

        /// <summary>
        /// Origin-relative offsets that Update transforms every frame. Replacing them changes how
        /// many points the sweep uses.
        /// </summary>
        public List<Vector2> CollisionPoints
        {
            get
            {
                return this._collisionPoints;
            }
            set
            {
                this._collisionPoints = value;
            }
        }

        public List<Vector2> LastGlobalCollisionPoints
        {
            get
            {
                return this._lastGlobalCollisionPoints;
            }
            set
            {
                this._lastGlobalCollisionPoints = value;
            }
        }

        /// <summary>
        /// Does nothing; the projectile is created in PrimaryAttackStop, and melee damage comes
        /// from the collision sweep.
        /// </summary>
        public override void Fire(PlayerEntity playerEntity, Map map, Vector2 bulletSpawnLocation, float bulletRotation, int shotType = 0)
        {
            return;
        }

        //Override this since we don't use ammo
        protected override Boolean AllowAttack(PlayerEntity playerEntity)
        {
            // Allowed only in a fully settled "hold" with enough energy. With a cost of 15, energy
            // of 14 is refused, and so is any attempt while an animation transition is under way.
            if (this._holdAnimationPlayer.CurrentAnimation == "hold" && this._holdAnimationPlayer.Transitioning == false)
            {
                if (playerEntity.Energy >= this.EnergyCostPerShot)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
