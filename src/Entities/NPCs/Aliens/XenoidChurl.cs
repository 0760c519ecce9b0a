/*
 * Defines two melee Xenoid enemies that share one angry AI. Each angry update, XenoidChurl goes
 * IDLE when its target is gone, and holds still while a teleport effect exists. When the target is
 * within 90 units and no attack is flagged, it punches. Otherwise, once
 * _curUpdateDelayAccumulatorMS reaches _curUpdateDelayMS, it either teleports to the target or
 * runs toward it. PerformActionHelper applies each chosen action: it zeroes that accumulator and
 * sets Attacking, facing and the animation, so one timer paces both attacks and movement.
 * XenoidChurlScrapper keeps this AI and adds armour, drops, weapon collision points and a random
 * light or heavy swing.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Weapons;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.States;
using SignsOfLife.Utils;
using System;
using System.IO;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    class XenoidChurl:Xenoid
    {

        /// <summary>
        /// Copied into the inherited walkSpeed and runSpeed by the constructor. Being static, they
        /// give every churl the same starting pair.
        /// </summary>
        private static float DEFAULT_WALK_SPEED = .4f;
        private static float DEFAULT_RUN_SPEED = 1.5f;

        /// <summary>
        /// PerformActionHelper sets this true for melee actions and false for every other action.
        /// UpdateAI_Angry also clears it once the update delay has elapsed. While it is true, no
        /// new punch starts.
        /// </summary>
        public bool Attacking = false;

        /// <summary>
        /// Centre-to-centre distance inside which the churl punches instead of running.
        /// </summary>
        private int MELEE_ENGAGE_RANGE = 90;

        public XenoidChurl() :base("Xenoid Churl", 40, 116,12)
        {
            _livingEntityType = LivingEntityType.XENOID_CHURL;

            _animationOffsetX = 20;
            _animationOffsetY = 49;

            walkSpeed = DEFAULT_WALK_SPEED;
            runSpeed = DEFAULT_RUN_SPEED;

            this.ReversedDirection = true;

            SetBestiaryScale(1);
            SetBestiaryOffset(0, 10);
        }

       

        /// <summary>
        /// 'land' reuses the flinch clip, so landing plays the flinch motion. The punch is
        /// registered as 'punch', the name PerformActionHelper plays.
        /// </summary>
        protected override void LoadAnimations()
        {
            this.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_idle"));
            this.AddAnimation("walk", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_walk"));
            this.AddAnimation("run", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_run"));
            this.AddAnimation("punch", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_punch0"));
            this.AddAnimation("die", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_death"));
            this.AddAnimation("recall", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_recall"));
            this.AddAnimation("flinch", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_flinch"));
            this.AddAnimation("land", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_flinch"));
        }
        #region AI
        protected override void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // update how long we've been without sensing the target
            TimeSpan timespanSinceLastSeenTarget = DateTime.Now - _timeAtLastSeenTarget;
            _timeSinceLastSeenTarget = timespanSinceLastSeenTarget.TotalMilliseconds;
            // A missing or invalid target ends the hunt at once, without waiting for the update
            // delay.
            if (Target == null || !Target.IsValidTarget())
            {
                //We've lost our target
                this.AIState = AIState.IDLE;
                return;
            }

            if (Target != null)
            {
                PissedOffBy(Target);
            }

            // While a teleport effect exists, the accumulator is pinned at 0. After the teleport,
            // the full _curUpdateDelayMS must pass before the next approach or teleport decision.
            // Punches are skipped as well, because this returns first.
            if(_teleportFX != null)
            {
                // no AI right now. Were teleporting.
                _curUpdateDelayAccumulatorMS = 0;
                return;
            }

            // Line of sight between the two centres resets the lost-sight clock that the teleport
            // rule below reads.
            if (_map.IsLineOfSight(this.CurGlobalCenter, Target.CurGlobalCenter))
            {
                //We saw our player
                _timeAtLastSeenTarget = DateTime.Now;
                _timeSinceLastSeenTarget = 0;
            }

            if (Target == null)
            {
                if (_curUpdateDelayAccumulatorMS >= _curUpdateDelayMS)
                {
                    //Lost the Target
                    this.CollisionsEnabled = false;
                    this.AIState = AIState.IDLE;
                }
                return;

            }

            // Attacking stays set until the accumulator climbs back to the delay after
            // PerformActionHelper zeroed it, which keeps punches at least one delay apart.
            if (_curUpdateDelayAccumulatorMS >= _curUpdateDelayMS)
            {
                Attacking = false;
            }

            // Melee does not wait for the delay. Any update with Attacking false and the target
            // within MELEE_ENGAGE_RANGE (90) starts a punch.
            if (!Attacking && GeomUtils.isWithin(this.CurGlobalCenter.X, this.CurGlobalCenter.Y, Target.CurGlobalCenter.X, Target.CurGlobalCenter.Y, MELEE_ENGAGE_RANGE))
            {
                _curUpdateDelayAccumulatorMS = _curUpdateDelayMS;
                DoMeleeAttack();
                return;
            }

            if (_curUpdateDelayAccumulatorMS >= _curUpdateDelayMS)
            {
                float dist = GeomUtils.distance(this.CurGlobalCenter, Target.CurGlobalCenter);

                // Teleporting needs more than 4000 ms since the last attempt. It then needs either
                // more than 2000 ms without sight, or a target over 300 away with more than 8000
                // ms since the last teleport. Example: target in sight and 350 away, last attempt
                // 5000 ms ago, last teleport 9000 ms ago: teleport. The same case at 250 away
                // falls through to DoApproachTarget.
                if (_timeSinceLastTeleportAttemptMS > 4000)
                {
                    if (_timeSinceLastSeenTarget > 2000 || (dist > 300 && _timeSinceLastTeleport > 8000 && _teleportFX == null))
                    {
                        DoTeleportToTarget();
                        return;
                    }
                }
                DoApproachTarget();
            }
        }

        /// <summary>
        /// Chooses a side by X alone; equal X counts as right.
        /// </summary>
        private void DoApproachTarget()
        {
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                PerformAction(LivingEntityAction.RUN_LEFT, 250, 500);
                return;
            }else
            {
                PerformAction(LivingEntityAction.RUN_RIGHT, 250, 500);
                return;
            }
        }

        /// <summary>
        /// Faces the target by X, with ties going right. It is virtual so XenoidChurlScrapper can
        /// choose between two swings.
        /// </summary>
        protected virtual void DoMeleeAttack()
        {
            if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
            {
                PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT, 900, 900);
            }
            else
            {
                PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT, 900, 900);
            }
        }

        #endregion

        /// <summary>
        /// TELEPORT adds three fields after the base payload: Direction, then position X and Y.
        /// NetworkDeserializeCurrentAction must read them in the same order, or every later read in
        /// the stream is misaligned.
        /// </summary>
        public override void NetworkSerializeCurrentAction(BinaryWriter outmsg)
        {
            base.NetworkSerializeCurrentAction(outmsg);

            if (_curLivingEntityAction == LivingEntityAction.TELEPORT)
            {
                outmsg.Write(Direction);

                outmsg.Write(Pos.X);
                outmsg.Write(Pos.Y);
            }
        }

        /// <summary>
        /// Reads Direction as Int32, then X and Y as singles. This depends on the base call having
        /// already set _curLivingEntityAction to the received action.
        /// </summary>
        public override void NetworkDeserializeCurrentAction(BinaryReader inmsg)
        {
            base.NetworkDeserializeCurrentAction(inmsg);

            if (_curLivingEntityAction == LivingEntityAction.TELEPORT)
            {
                this.Direction = inmsg.ReadInt32();

                this.X = inmsg.ReadSingle();
                this.Y = inmsg.ReadSingle();
            }

        }

        /// <summary>
        /// Zeroes the accumulator and clears Attacking before any action, so only the two melee
        /// cases leave Attacking true. A left swing uses Direction -1 with IsFlipped false; a right
        /// swing uses 1 with true. TELEPORT only flips and stops movement, without reaching the
        /// base handler. Every other action goes to the base handler.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            this._curUpdateDelayAccumulatorMS = 0;
            Attacking = false;
            switch (livingEntityAction)
            {
                case LivingEntityAction.LIGHT_MELEE_LEFT:
                    Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    this.PlayAnimationOnce("punch",.25f);
                    return;
                case LivingEntityAction.LIGHT_MELEE_RIGHT:
                    Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    this.PlayAnimationOnce("punch", .25f);
                    return;
                case LivingEntityAction.TELEPORT:
                    IsFlipped = true;
                    isMoving = false;
                    return;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    return;
            }
        }
    }

    /// <summary>
    /// Armoured churl. Its constructor body runs after XenoidChurl's, so the name, type, speeds and
    /// offsets set here replace the base values.
    /// </summary>
    class XenoidChurlScrapper : XenoidChurl
    {

        private static float DEFAULT_WALK_SPEED = .4f;
        private static float DEFAULT_RUN_SPEED = 1.5f;

        private static string _textureDictionaryPath = "Animations/Xenoid/XenoidChurl/xenoidChurlDict";

        public XenoidChurlScrapper() : base()
        {
            Name = "Xenoid Churl Scrapper";
            _livingEntityType = LivingEntityType.XENOID_CHURL_SCRAPPER;

            _animationOffsetX = 20;
            _animationOffsetY = 49;

            walkSpeed = DEFAULT_WALK_SPEED;
            runSpeed = DEFAULT_RUN_SPEED;

            this.ReversedDirection = true;

            // Sets health, damage reduction, bone texture overrides, melee damage and weapon
            // collision points, as SetArmored below shows.
            this.SetArmored(true);

            _deathSpriteOffset = new Vector2(-41, 5);
            // The death sprite offset differs between unflipped and flipped facing.
            _flippedDeathSpriteOffset = new Vector2(-2, 5);

            TextureDictionary td = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            this._xenoidTexture = td.Texture;
            // The static death sprite is a named region of the same texture dictionary that
            // supplies _xenoidTexture.
            _staticDeathSpriteBounds = td.TextureCollection["xenoidChurlScrapper_death_placeholder"];

            SetBestiaryScale(1);
            SetBestiaryOffset(0, 10);
        }

        protected override void LoadAnimations()
        {
            this.AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churlScrapper_idle"));
            this.AddAnimation("walk", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churlScrapper_walk"));
            this.AddAnimation("run", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churlScrapper_run"));
            this.AddAnimation("melee_light", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churlScrapper_meleeAtk1"));
            this.AddAnimation("melee_heavy", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churlScrapper_meleeAtk0"));
            this.AddAnimation("die", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_death"));
            this.AddAnimation("recall", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churl_recall"));
            this.AddAnimation("flinch", ContentHandler.GetAnimation("Animations/Xenoid/XenoidChurl/xenoid_churlScrapper_flinch"));
        }
        #region ITargetableEnemy Items
        /// <summary>
        /// Clears the three drop lists and the collision points first, so repeated calls do not
        /// stack entries. Both states get a broken-alloy drop with arguments 1, 3 and chance 1f,
        /// and a broken-dynamo drop with 0, 1 and 1f. Only the armoured state adds 15 flat
        /// reduction, 200 health, 40 melee damage, the scrapper textures and the weapon points.
        /// Passing false leaves the point list empty and does not reset health, reduction or
        /// textures.
        /// </summary>
        public override void SetArmored(bool armored)
        {
            this.DropsTypes.Clear();
            this.DropsMinMax.Clear();
            this.DropsChance.Clear();
            AddDrop(InventoryItemType.XENOID_ALLOY_BROKEN, 1, 3, 1f);
            AddDrop(InventoryItemType.XENOID_DYNAMO_BROKEN, 0, 1, 1f);

            this.BoneCollisionPoints.Clear();

            if (armored)
            {
                this.DamageReductionFlat = 15;
                this.Health = 200;
                this.MaxHealth = 200;
                _armored = 1;

                // Each call maps a churl bone to a scrapper texture; front and back bones share
                // one texture.
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_head", "xenoid_churl_head_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_forearm_front", "xenoid_churl_forearm_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_forearm_back", "xenoid_churl_forearm_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_fronttoe_front", "xenoid_churl_fronttoe_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_fronttoe_back", "xenoid_churl_fronttoe_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_hand_front", "xenoid_churl_hand_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_hand_back", "xenoid_churl_hand_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_lowerleg", "xenoid_churl_lowerleg_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_lowerleg_back", "xenoid_churl_lowerleg_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_ribcage", "xenoid_churl_ribcage_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_stomach", "xenoid_churl_stomach_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_thigh_front", "xenoid_churl_thigh_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_thigh_back", "xenoid_churl_thigh_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_upperarm_front", "xenoid_churl_upperarm_scrapper");
                _animationPlayer.AddBoneTextureOverride("xenoid_churl_upperarm_back", "xenoid_churl_upperarm_scrapper");

                _meleeDamage = 40;

                // Twelve points, all on the weapon bone, given as texture offsets. They form
                // mirrored pairs at ±16 (Y −79), ±12 (−58) and ±6 (−44), plus a centre column at X
                // 0 from −77 down to −16.
                BoneCollisionPoint bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(-16, -79);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(16, -79);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(-12, -58);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(12, -58);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(0, -77);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(0, -66);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(0, -52);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(-6, -44);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(6, -44);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(0, -66);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(0, -30);
                BoneCollisionPoints.Add(bcp);

                bcp = new BoneCollisionPoint();
                bcp.BoneName = "xenoid_churl_meleeWeapon";
                bcp.CollisionPointTextureOffset = new Vector2(0, -16);
                BoneCollisionPoints.Add(bcp);
            }
        }

        #endregion

        #region AI

        protected override void DoMeleeAttack()
        {
            // NextDouble below .5 gives a light swing, otherwise a heavy one, so each has about
            // even odds. Both face the target by X, with ties going right.
            if(MathUtils.random.NextDouble()<.5)
            {
                if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                {
                    PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT, 900,900);
                }
                else
                {
                    PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT,900,900);
                }
            }else
            {
                if (Target.CurGlobalCenter.X < this.CurGlobalCenter.X)
                {
                    PerformAction(LivingEntityAction.HEAVY_MELEE_LEFT, 900, 900);
                }
                else
                {
                    PerformAction(LivingEntityAction.HEAVY_MELEE_RIGHT, 900, 900);
                }
            }
            
        }

        #endregion
        /// <summary>
        /// Same pattern as XenoidChurl's handler, but it plays 'melee_light' or 'melee_heavy', the
        /// clips this class's LoadAnimations registers; it loads no 'punch' clip. TELEPORT and all
        /// other actions fall through to XenoidChurl's handler.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            this._curUpdateDelayAccumulatorMS = 0;
            Attacking = false;
            switch (livingEntityAction)
            {
                case LivingEntityAction.LIGHT_MELEE_LEFT:
                    Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    this.PlayAnimationOnce("melee_light", .25f);
                    return;
                case LivingEntityAction.LIGHT_MELEE_RIGHT:
                    Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    this.PlayAnimationOnce("melee_light", .25f);
                    return;
                case LivingEntityAction.HEAVY_MELEE_LEFT:
                    Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    this.PlayAnimationOnce("melee_heavy", .25f);
                    return;
                case LivingEntityAction.HEAVY_MELEE_RIGHT:
                    Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    this.PlayAnimationOnce("melee_heavy", .25f);
                    return;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    return;
            }
        }
    }
}
