/*
 * Implements a Xenoid enemy that fights hand to hand at close range, lobs fireball spells from a
 * distance, and teleports toward a target it has lost sight of or that is far away. Each angry AI
 * update picks one action. PerformActionHelper turns that action into facing, movement flags and
 * an animation. The "cast" keyframe of the cast animation is what actually launches the spell.
 * SetArmored switches stats, drops, collision points and bone texture overrides between the
 * armored and unarmored forms, and the _armored flag it sets also decides which sprite DrawInWorld
 * uses for each bone. Teleport actions carry direction and position through network serialization.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using Demina;
using SignsOfLife.Entities.Items;
using SignsOfLife.Utils;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    /// <summary>
    /// Decent health and defense. Well-protected core.
    /// Fast movements and good at close quarters combat
    /// </summary>
    class XenoidSpecialist : Xenoid
    {
        /// <summary>
        /// The constructor copies walk speed into _walkSpeed and run speed into _moveSpeed.
        /// </summary>
        private static float DEFAULT_WALK_SPEED = 0.4f;
        private static float DEFAULT_RUN_SPEED = 1.5f;

        /// <summary>
        /// Spell cooldown in milliseconds. UpdateAI_Angry only starts a cast once
        /// _timeSinceLastSpell exceeds this value, so a cast is chosen at most once per 5000 ms.
        /// </summary>
        protected static int MIN_TIME_BETWEEN_SPELLS_MS = 5000;
        /// <summary>
        /// Texture dictionary that supplies the shared texture and the static death sprite bounds
        /// looked up in the constructor.
        /// </summary>
        private static string _textureDictionaryPath = "Animations/Xenoid/XenoidSpecialist/xenoidSpecialistMap";

        /// <summary>
        /// Overlay sprites are drawn over a bone's armored sprite, tinted with the armor color,
        /// only while armored. Bones with no overlay pass _nullString in its place.
        /// </summary>
        private static string _upperArmOverlaySpriteName = "xenoid_specialist_upperarm_armorOverlay";
        private static string _thighOverlaySpriteName = "xenoid_specialist_thigh_armorOverlay";
        private static string _stomachOverlaySpriteName = "xenoid_specialist_stomach_armorOverlay";
        private static string _ribcageOverlaySpriteName = "xenoid_specialist_ribcage_armorOverlay";
        private static string _organOverlaySpriteName = "xenoid_specialist_organ_armorOverlay";
        private static string _lowerLegOverlaySpriteName = "xenoid_specialist_lowerleg_armorOverlay";
        private static string _headOverlaySpriteName = "xenoid_specialist_head_armorOverlay";
        private static string _forearmOverlaySpriteName = "xenoid_specialist_forearm_armorOverlay";
        private static string _footFrontToeOverlaySpriteName = "xenoid_specialist_foot_front_armorOverlay";
        private static string _footBackToeOverlaySpriteName = "xenoid_specialist_foot_back_armorOverlay";
        private static string _dorsalappendage0OverlaySpriteName = "xenoid_specialist_dorsalAppendage0_armorOverlay";
        private static string _dorsalappendage1OverlaySpriteName = "xenoid_specialist_dorsalAppendage1_armorOverlay";

        /// <summary>
        /// Bone names from the animation rig. DrawInWorld pairs each bone with a sprite name, and
        /// matching "back" and "front" bones share the same sprites.
        /// </summary>
        private static string _organBackBoneName = "xenoid_specialist_organ_back";
        private static string _topfingerBackBoneName = "xenoid_specialist_topfinger_back";
        private static string _bottomfingerBackBoneName = "xenoid_specialist_bottomfinger_back";
        private static string _forearmBackBoneName = "xenoid_specialist_forearm_back";
        private static string _upperarmBackBoneName = "xenoid_specialist_upperarm_back";
        private static string _thighBackBoneName = "xenoid_specialist_thigh_back";
        private static string _backtoeBackBoneName = "xenoid_specialist_backtoe_back";
        private static string _fronttoeBackBoneName = "xenoid_specialist_fronttoe_back";
        private static string _lowerlegBackBoneName = "xenoid_specialist_lowerleg_back";
        private static string _stomachBoneName = "xenoid_specialist_stomach";
        private static string _neckBoneName = "xenoid_specialist_neck";
        private static string _dorsalappendage0BoneName = "xenoid_specialist_dorsalAppendage0";
        private static string _dorsalappendage1BoneName = "xenoid_specialist_dorsalAppendage1";
        private static string _ribcageBoneName = "xenoid_specialist_ribcage";
        private static string _baseBoneName = "xenoid_specialist_base";
        private static string _headBoneName = "xenoid_specialist_head";
        private static string _lowerlegFrontBoneName = "xenoid_specialist_lowerleg_front";
        private static string _backtoeFrontBoneName = "xenoid_specialist_backtoe_front";
        private static string _fronttoeFrontBoneName = "xenoid_specialist_fronttoe_front";
        private static string _thighFrontBoneName = "xenoid_specialist_thigh_front";
        private static string _upperarmFrontBoneName = "xenoid_specialist_upperarm_front";
        private static string _organFrontBoneName = "xenoid_specialist_organ_front";
        private static string _forearmFrontBoneName = "xenoid_specialist_forearm_front";
        private static string _bottomfingerFrontBoneName = "xenoid_specialist_bottomfinger_front";
        private static string _topfingerFrontBoneName = "xenoid_specialist_topfinger_front";

        /// <summary>
        /// Unarmored sprites, drawn when _armored is not 1 or when a bone has no armored sprite
        /// name.
        /// </summary>
        private static string _organSpriteName = "xenoid_specialist_organ";
        private static string _bladeSpriteName = "xenoid_specialist_blade";
        private static string _topfingerSpriteName = "xenoid_specialist_finger_top";
        private static string _bottomfingerSpriteName = "xenoid_specialist_finger_bottom";
        private static string _forearmSpriteName = "xenoid_specialist_forearm";
        private static string _upperarmSpriteName = "xenoid_specialist_upperarm";
        private static string _thighSpriteName = "xenoid_specialist_thigh";
        private static string _backToeSpriteName = "xenoid_specialist_foot_back";
        private static string _frontToeSpriteName = "xenoid_specialist_foot_front";
        private static string _lowerlegSpriteName = "xenoid_specialist_lowerleg";
        private static string _stomachSpriteName = "xenoid_specialist_stomach";
        private static string _neckSpriteName = "xenoid_specialist_neck";
        private static string _dorsalappendage0SpriteName = "xenoid_specialist_dorsalAppendage0";
        private static string _dorsalappendage1SpriteName = "xenoid_specialist_dorsalAppendage1";
        private static string _ribcageSpriteName = "xenoid_specialist_ribcage";
        private static string _baseSpriteName = "xenoid_specialist_pelvis";
        private static string _headSpriteName = "xenoid_specialist_head";

        //Armor dictionary references
        private static string _topfingerArmoredSpriteName = "xenoid_specialist_finger_top_armor";
        /// <summary>
        /// These armored sprites replace a bone's default sprite while _armored is 1. The same
        /// names appear as the targets of the bone texture overrides in SetArmored.
        /// </summary>
        private static string _bottomfingerArmoredSpriteName = "xenoid_specialist_finger_bottom_armor";
        private static string _forearmArmoredSpriteName = "xenoid_specialist_forearm_armor";
        private static string _upperarmArmoredSpriteName = "xenoid_specialist_upperarm_armor";
        private static string _thighArmoredSpriteName = "xenoid_specialist_thigh_armor";
        private static string _backToeArmoredSpriteName = "xenoid_specialist_foot_back_armor";
        private static string _frontToeArmoredSpriteName = "xenoid_specialist_foot_front_armor";
        private static string _lowerlegArmoredSpriteName = "xenoid_specialist_lowerleg_armor";
        private static string _stomachArmoredSpriteName = "xenoid_specialist_stomach_armor";
        private static string _neckArmoredSpriteName = "xenoid_specialist_neck_armor";
        private static string _dorsalappendage0ArmoredSpriteName = "xenoid_specialist_dorsalAppendage0_armor";
        private static string _dorsalappendage1ArmoredSpriteName = "xenoid_specialist_dorsalAppendage1_armor";
        private static string _ribcageArmoredSpriteName = "xenoid_specialist_ribcage_armor";
        private static string _baseArmoredSpriteName = "xenoid_specialist_pelvis_armor";
        private static string _headArmoredSpriteName = "xenoid_specialist_head_armor";
        /// <summary>
        /// This null string is kept in a field because DrawSpecialistBone takes every sprite name
        /// by ref, and a ref argument must be a variable rather than a literal null. Passed as the
        /// overlay, it means no overlay is drawn for that bone.
        /// </summary>
        private static string _nullString = null;

        /// <summary>
        /// If the distance between this entity's center and the target's center is within this
        /// value, checked with GeomUtils.isWithin, UpdateAI_Angry starts a melee attack.
        /// </summary>
        private int MELEE_ENGAGE_RANGE = 90;
        /// <summary>
        /// Set by PerformActionHelper when a punch starts and cleared when UpdateAI_Angry sees the
        /// current animation finished. While it is true, no new melee attack is started.
        /// </summary>
        public bool Attacking;

        /// <summary>
        /// Time in milliseconds since last spell
        /// </summary>
        private double _timeSinceLastSpell;

        /// <summary>
        /// The direction that the xenoid is aiming their spell at the moment of invocation
        /// </summary>
        private float _castAngle;

        /// <summary>
        /// Sets the entity type, draw offsets and speeds, then applies the armored form. Each new
        /// specialist therefore starts with 200 health and 15 flat damage reduction. SetArmored
        /// uses _animationPlayer, so the player must already exist when this body runs.
        /// </summary>
        public XenoidSpecialist()
            : base("Xenoid Specialist", 25, 93, 12)
        {
            _livingEntityType = LivingEntityType.XENOID_SPECIALIST;
            // DrawInWorld adds these offsets to DisplayX and DisplayY when it positions the
            // animated skeleton.
            _animationOffsetX = 20;
            _animationOffsetY = 55;
            _walkSpeed = DEFAULT_WALK_SPEED;
            _moveSpeed = DEFAULT_RUN_SPEED;

            #region Setting base armor and health values for drguy
            // Applies the full armored setup from SetArmored: drops, collision points, texture
            // overrides and stats.
            SetArmored(true);
            #endregion

            #region Misc
            // The eye sits 40 units above the center. CanCastSpellAtTarget traces line of sight
            // from this point.
            this.EyeOffset = new Vector2(0, -40);
            // DrawInWorld uses the flipped offset instead of this one whenever IsFlipped is true.
            this._deathSpriteOffset = new Vector2(-30f, 12f);
            this._flippedDeathSpriteOffset = new Vector2(3f, 12f);

            TextureDictionary drguyMap = ContentHandler.getTextureDictionary(_textureDictionaryPath);
            _xenoidTexture = drguyMap.Texture;
            // Bounds of the static death frame within the shared texture. Its width and height
            // also size the clipping rectangle for the death fade-in.
            _staticDeathSpriteBounds = drguyMap.TextureCollection["xenoidSpecialistArmored_death_placeholder"];
            #endregion

            //Load bestiary vars
            this.SetBestiaryScale(1f);
            this.SetBestiaryOffset(0, 10);
        }

        /// <summary>
        /// Launches the fireball when the cast animation reaches its "cast" keyframe, so the spell
        /// leaves at that point of the animation rather than when the action starts. Every other
        /// trigger is handled only by the base class.
        /// </summary>
        protected override void KeyframeTriggerEvent(Object sender, KeyframeTriggerEventArgs e)
        {
            base.KeyframeTriggerEvent(sender, e);

            if (e.TriggerString == "cast")
            {
                // The target can be lost between the start of the cast and this keyframe. In that
                // case nothing is fired, even though UpdateAI_Angry has already reset the spell
                // timer.
                if (Target == null)
                {
                    return;
                }
                // The spell starts at the front organ bone, the same bone that carries all the
                // collision points.
                Vector2 spellOrigin = GetGlobalBonePosition("xenoid_specialist_organ_front");

                //Offset spell origin slightly in forward direction
                if (IsFlipped)
                {
                    // IsFlipped is true when facing right (see PerformActionHelper). So +25 moves
                    // the origin forward to the right, and -25 moves it forward to the left.
                    spellOrigin.X += 25;
                }
                else
                {
                    spellOrigin.X -= 25;
                }

                // A new fireball object is created for every cast.
                Spell newSpell = Spell.GetNewSpellBySpellType(SpellType.FIREBALL);


                float lobbedAimAngleRad = GeomUtils.getAimAngleRad(spellOrigin, Target.CurGlobalCenter);
                // Solves for a lobbed launch angle toward the target's center, passing half of
                // Physics.NORMAL_GRAVITY and 10f to GetLobbedAimAngleRad.
                _castAngle = GeomUtils.GetLobbedAimAngleRad(spellOrigin, Target.CurGlobalCenter, Physics.NORMAL_GRAVITY * 0.5f, 10f);

                // A NaN result means no launch angle was found for this target position, so the
                // cast fires nothing.
                if (Single.IsNaN(_castAngle))
                {
                    return;
                }

                // Subtracts a quarter turn from the solved angle, then negates it when the target
                // is to the right. For example, a result of π/3 becomes -π/6, or +π/6 for a target
                // on the right, before angleRadToVector turns it into the launch direction.
                _castAngle -= MathHelper.PiOver2;

                if (Target.CurGlobalCenter.X > spellOrigin.X)
                {
                    _castAngle *= -1;
                }

                // Casts from the shifted origin in the direction of _castAngle; the two trailing
                // zeros are passed through as they stand.
                newSpell.AttemptCast(_map, this, spellOrigin, GeomUtils.angleRadToVector(_castAngle), 0, 0);
            }
        }

        /// <summary>
        /// Runs the base AI update first, then grows the spell timer by the frame's elapsed game
        /// time; for example, a 16.7 ms frame adds 16.7.
        /// </summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            _timeSinceLastSpell += gameTime.ElapsedGameTime.TotalMilliseconds;
        }

        /// <summary>
        /// Registers animations by name for PerformActionHelper, which plays "punch" and "cast".
        /// The "land" entry loads the same asset as "flinch".
        /// </summary>
        protected override void LoadAnimations()
        {
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_walk"));
            AddAnimation("cast", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_castSpell"));
            AddAnimation("punch", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_meleeAtk0"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_death"));
            AddAnimation("recall", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_recall"));
            AddAnimation("flinch", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_flinch"));
            AddAnimation("land", ContentHandler.GetAnimation("Animations/Xenoid/XenoidSpecialist/xenoid_specialist_flinch"));
        }

        /// <summary>
        /// Rebuilds everything that differs between the armored and unarmored forms. Drops and
        /// collision points are cleared first, so repeated calls replace these lists instead of
        /// appending to them. Both forms end up with the same drops and the same five collision
        /// points.
        /// </summary>
        public override void SetArmored(bool armored)
        {
            DropsTypes.Clear();
            DropsMinMax.Clear();
            DropsChance.Clear();

            // Adds a drop of 1 to 3 broken alloy and 0 to 1 broken dynamo, as minimum and maximum
            // counts given to AddDrop.
            AddDrop(InventoryItemType.XENOID_ALLOY_BROKEN, 1, 3);
            AddDrop(InventoryItemType.XENOID_DYNAMO_BROKEN, 0, 1);

            BoneCollisionPoints.Clear();
            BoneCollisionPoint newBCP;

            if (armored)
            {
                // The armored form gets 15 flat damage reduction, 200 health and 40 melee damage.
                // Health is reset here, so calling this with true restores full health.
                DamageReductionFlat = 15;
                Health = 200;
                MaxHealth = 200;
                _armored = 1;

                // Texture overrides swap each bone's sprite for its armored version. Front and
                // back limbs map to the same armored sprite.
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_head", "xenoid_specialist_head_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_fronttoe_front", "xenoid_specialist_foot_front_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_fronttoe_back", "xenoid_specialist_foot_front_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_backtoe_front", "xenoid_specialist_foot_back_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_backtoe_back", "xenoid_specialist_foot_back_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_forearm_front", "xenoid_specialist_forearm_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_forearm_back", "xenoid_specialist_forearm_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_base", "xenoid_specialist_pelvis_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_ribcage", "xenoid_specialist_ribcage_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_stomach", "xenoid_specialist_stomach_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_thigh_front", "xenoid_specialist_thigh_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_thigh_back", "xenoid_specialist_thigh_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_upperarm_front", "xenoid_specialist_upperarm_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_upperarm_back", "xenoid_specialist_upperarm_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_lowerleg_front", "xenoid_specialist_lowerleg_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_lowerleg_back", "xenoid_specialist_lowerleg_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_neck", "xenoid_specialist_neck_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_topfinger_back", "xenoid_specialist_finger_top_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_topfinger_front", "xenoid_specialist_finger_top_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_bottomfinger_back", "xenoid_specialist_finger_bottom_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_bottomfinger_front", "xenoid_specialist_finger_bottom_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_dorsalAppendage0", "xenoid_specialist_dorsalAppendage0_armor");
                _animationPlayer.AddBoneTextureOverride("xenoid_specialist_dorsalAppendage1", "xenoid_specialist_dorsalAppendage1_armor");

                // Adds five collision points on the front organ bone at a fixed X of -3, stepping
                // the texture offset Y from 60 down to 20 in steps of 10.
                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";
                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 60f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 50f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 40f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 30f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 20f);
                BoneCollisionPoints.Add(newBCP);

                _meleeDamage = 40;
            }
            else
            {
                // The unarmored form sets damage reduction to 0 and melee damage to 20. It leaves
                // Health and MaxHealth unchanged, so removing armor neither restores nor caps
                // health.
                DamageReductionFlat = 0;
                _armored = 0;

                // Clearing all overrides returns every bone to its default sprite.
                _animationPlayer.ClearBoneTextureOverrides();

                // Adds the same five points as the armored form, so hit locations stay the same
                // when armor is removed.
                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";
                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 60f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 50f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 40f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 30f);
                BoneCollisionPoints.Add(newBCP);

                newBCP = new BoneCollisionPoint();
                newBCP.BoneName = "xenoid_specialist_organ_front";

                newBCP.CollisionPointTextureOffset = new Vector2(-3f, 20f);
                BoneCollisionPoints.Add(newBCP);

                _meleeDamage = 20;
            }
        }

        /// <summary>
        /// Angry-state AI, called once per update. Each call refreshes the time since the target
        /// was last seen and drops to IDLE if there is no valid target. It holds still during a
        /// teleport, and otherwise picks one of melee, teleport, spell or approach. Apart from
        /// melee, a new action is chosen only once the current animation has finished, so actions
        /// do not cut each other short.
        /// </summary>
        protected override void UpdateAI_Angry(GameTime gameTime, Map map)
        {
            // Measured with DateTime.Now rather than GameTime, so this interval advances with real
            // time even when game time does not.
            TimeSpan lastSeenTarget = DateTime.Now - _timeAtLastSeenTarget;
            _timeSinceLastSeenTarget = lastSeenTarget.TotalMilliseconds;

            // #1 check for target
            if (Target == null || !Target.IsValidTarget())
            {
                AIState = AIState.IDLE;
                return;
            }

            // #2 check if player is aggroing us
            if (Target != null)
            {
                // Keeps the current target registered as the one this entity is angry at.
                PissedOffBy(Target);
            }

            // While a teleport effect exists, the animation is held at frame 0 and no other
            // decision is made.
            if (_teleportFX != null)
            {
                _animationPlayer.Frame = 0;
                return;
            }

            // #3 check to see if we are in line-of-sight with player
            if (_map.IsLineOfSight(CurGlobalCenter, Target.CurGlobalCenter, null))
            {
                // Seeing the target resets both the timestamp and the counter to zero, which
                // postpones the 2000 ms lost-sight teleport.
                _timeAtLastSeenTarget = DateTime.Now;
                _timeSinceLastSeenTarget = 0.0f;
            }

            if (Target == null)
            {
                if (_animationPlayer.isCurrentAnimationFinished())
                {
                    CollisionsEnabled = false;
                    AIState = AIState.IDLE;
                }

                return;
            }

            // Check animation state
            if (_animationPlayer.isCurrentAnimationFinished())
            {
                // The melee lock is released only when the current animation finishes, so one
                // punch plays out fully before another can start.
                Attacking = false;
            }

            // A target within MELEE_ENGAGE_RANGE (90) triggers a melee attack at once, even during
            // a walk or a cast, as long as no punch is already playing.
            if (!Attacking && GeomUtils.isWithin(CurGlobalCenter.X, CurGlobalCenter.Y, this.Target.CurGlobalCenter.X, this.Target.CurGlobalCenter.Y, MELEE_ENGAGE_RANGE))
            {
                // Moves the current animation to its frame count, its end, before the punch action
                // starts.
                _animationPlayer.Frame = _animationPlayer.Animations[_animationPlayer.CurrentAnimation].FrameCount;
                DoMeleeAttack();
            }
            else
            {
                if (_animationPlayer.isCurrentAnimationFinished())
                {
                    // Teleport example: 5000 ms since the last attempt, target seen 500 ms ago but
                    // 600 units away. The distance test (over 500) passes, so a teleport happens
                    // if the teleport cooldown has elapsed and no effect is active. A target 300
                    // units away and seen 1000 ms ago never triggers a teleport.
                    bool doTeleportInterrupt = false; //Teleportation for aggressive when player is far away
                    float distanceFromTarget = GeomUtils.distance(CurGlobalCenter, Target.CurGlobalCenter);

                    if (_timeSinceLastTeleportAttemptMS > 4000d)
                    {
                        if (_timeSinceLastSeenTarget > 2000d || distanceFromTarget > 500f)
                        {
                            if (_timeSinceLastTeleport > Xenoid.MIN_TIME_BETWEEN_TELEPORT_MS && _teleportFX == null)
                            {
                                doTeleportInterrupt = true;
                            }
                        }
                    }

                    _map.IsLineOfSight(CurGlobalCenter + new Vector2(0, -Height / 2), Target.CurGlobalCenter);

                    // Priority order is teleport, then spell, then walking toward the target;
                    // exactly one is chosen per decision.
                    if (doTeleportInterrupt)
                    {
                        DoTeleportToTarget();
                    }
                    else if (_timeSinceLastSpell > MIN_TIME_BETWEEN_SPELLS_MS && CanCastSpellAtTarget())
                    {
                        // The timer is reset when the cast is chosen, so the cooldown counts from
                        // this decision even if the cast keyframe later fires nothing.
                        _timeSinceLastSpell = 0d;
                        DoCastSpellAtTarget();
                    }
                    else
                    {
                        // Approach is the fallback whenever neither teleport nor spell applies.
                        DoApproachTarget();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the map reports line of sight from the eye position (center plus
        /// EyeOffset) to the target's center.
        /// </summary>
        protected bool CanCastSpellAtTarget()
        {
            if (_map.IsLineOfSight(CurGlobalCenter + EyeOffset, Target.CurGlobalCenter))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Starts a cast facing the target's side, passing 3500 for both numeric arguments of
        /// PerformAction. The spell itself only leaves at the "cast" keyframe. As in the other Do
        /// methods, a target with equal X counts as being to the right.
        /// </summary>
        protected void DoCastSpellAtTarget()
        {
            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
            {
                this.PerformAction(LivingEntityAction.RANGED_LEFT, 3500, 3500);
            }
            else
            {
                this.PerformAction(LivingEntityAction.RANGED_RIGHT, 3500, 3500);
            }
        }

        /// <summary>
        /// Starts a walk toward the target's side, passing 250 and 500 to PerformAction, far below
        /// the 3500 used for casting.
        /// </summary>
        private void DoApproachTarget()
        {
            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
            {
                this.PerformAction(LivingEntityAction.WALK_LEFT, 250, 500);
            }
            else
            {
                this.PerformAction(LivingEntityAction.WALK_RIGHT, 250, 500);
            }
        }

        /// <summary>
        /// Virtual so that a subclass can change the melee behavior. It picks a left or right punch
        /// by comparing X coordinates, passing 900 for both numeric arguments.
        /// </summary>
        protected virtual void DoMeleeAttack()
        {
            if (Target.CurGlobalCenter.X < CurGlobalCenter.X)
            {
                this.PerformAction(LivingEntityAction.LIGHT_MELEE_LEFT, 900, 900);
            }
            else
            {
                this.PerformAction(LivingEntityAction.LIGHT_MELEE_RIGHT, 900, 900);
            }
        }

        /// <summary>
        /// For teleports, appends the direction as an int and the position as two floats after the
        /// base data. Other actions add nothing here.
        /// </summary>
        public override void NetworkSerializeCurrentAction(BinaryWriter outmsg)
        {
            base.NetworkSerializeCurrentAction(outmsg);

            if (_curLivingEntityAction == LivingEntityAction.TELEPORT)
            {
                outmsg.Write((int)Direction);
                outmsg.Write((float)Pos.X);
                outmsg.Write((float)Pos.Y);
            }
        }

        /// <summary>
        /// Must read back exactly what NetworkSerializeCurrentAction wrote, in the same order: the
        /// direction as an int, then X and Y as singles. It checks _curLivingEntityAction after the
        /// base call, so these fields are read only for a teleport.
        /// </summary>
        public override void NetworkDeserializeCurrentAction(BinaryReader inmsg)
        {
            base.NetworkDeserializeCurrentAction(inmsg);

            if (_curLivingEntityAction == LivingEntityAction.TELEPORT)
            {
                Direction = inmsg.ReadInt32();
                X = inmsg.ReadSingle();
                Y = inmsg.ReadSingle();
            }
        }

        /// <summary>
        /// Resets the frame and the melee flag for every action, so Attacking is true only while a
        /// punch action is current. Left actions face with Direction -1 and IsFlipped false, right
        /// actions with Direction 1 and IsFlipped true. Melee and cast actions also stop movement.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            _animationPlayer.Frame = 0;
            Attacking = false;

            switch (livingEntityAction)
            {
                case LivingEntityAction.LIGHT_MELEE_LEFT:
                    Attacking = true;
                    Direction = -1;
                    IsFlipped = false;
                    isMoving = false;
                    PlayAnimationOnce("punch", 0.25f);
                    break;

                case LivingEntityAction.LIGHT_MELEE_RIGHT:
                    Attacking = true;
                    Direction = 1;
                    IsFlipped = true;
                    isMoving = false;
                    PlayAnimationOnce("punch", 0.25f);
                    break;

                // A teleport only sets facing and stops movement here; no animation is started.
                case LivingEntityAction.TELEPORT:
                    IsFlipped = true;
                    isMoving = false;
                    break;

                case LivingEntityAction.RANGED_LEFT:
                {
                    this.Direction = -1;
                    this.IsFlipped = false;
                    this.isMoving = false;
                    // Both cast directions play the same "cast" animation; only the facing
                    // differs.
                    this.PlayAnimationOnce("cast", 2f, 1.0f, null, true);
                    break;
                }
                case LivingEntityAction.RANGED_RIGHT:
                {
                    this.Direction = 1;
                    this.IsFlipped = true;
                    this.isMoving = false;
                    this.PlayAnimationOnce("cast", 2f, 1.0f, null, true);
                    break;
                }
                default:
                    // Walking and any other action fall through to the base handler.
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        #region Animations draw overrides

        /// <summary>
        /// Draws one bone for the current form. With _armored at 1 and an armored sprite name, it
        /// draws the armored sprite at the given alpha, then the overlay, if any, tinted by
        /// armorColor times alpha. Otherwise it draws the default sprite. Names are passed by ref
        /// because DrawBone takes them that way.
        /// </summary>
        private void DrawSpecialistBone(
            ref SpriteBatch spriteBatch,
            ref AnimationPlayer animationPlayer, ref Animation animation,
            ref string boneName, ref string defaultSpriteName,
            ref string armoredSpriteName, ref string overlaySpriteName,
            Color armorColor, float alpha)
        {
            if (_armored == 1 && armoredSpriteName != null)
            {
                // The armored sprite is drawn untinted so that only the overlay on top of it
                // carries the armor color.
                DrawBone(ref spriteBatch, ref _animationPlayer, ref animation, ref boneName, ref armoredSpriteName, Color.White * alpha);
                if (overlaySpriteName != null)
                {
                    DrawBone(ref spriteBatch, ref _animationPlayer, ref animation, ref boneName, ref overlaySpriteName, armorColor * alpha);
                }
            }
            else
            {
                DrawBone(ref spriteBatch, ref _animationPlayer, ref animation, ref boneName, ref defaultSpriteName, Color.White * alpha);
            }
        }

        #endregion

        #region Draw 

        /// <summary>
        /// First draws the static death frame, clipped below the mask height. Then, while the
        /// entity is not dead, draws the animated skeleton bone by bone in a single sprite batch.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // A horizontal offset from the map, added to every draw position of this entity.
            float extra_offset_x = _map.DetermineEntityLoopOffsetX(this);

            #region Drawing death sprite
            if (_deathSpriteFadeIn)
            {
                Vector2 deathSpriteOffset = _deathSpriteOffset;
                if (IsFlipped)
                {
                    deathSpriteOffset = _flippedDeathSpriteOffset;
                }

                // Death frame position, using the offset that matches the current facing.
                Vector2 deathSpriteFinalPos = new Vector2(extra_offset_x + DisplayX + deathSpriteOffset.X, DisplayY + deathSpriteOffset.Y);
                //Record scissor rectangle
                Rectangle oldScissorRectangle = spriteBatch.GraphicsDevice.ScissorRectangle;

                //Draw static frame of xenoid cut off at height of masking rectangle
                Rectangle cutOffRectArea = new Rectangle((int)(deathSpriteFinalPos.X), (int)(deathSpriteFinalPos.Y), _staticDeathSpriteBounds.Location.Width, _staticDeathSpriteBounds.Location.Height);
                // Moves the top edge down by the mask height and shrinks the height by the same
                // amount, so only the part below the mask shows. For example, a 100 pixel frame
                // with _maskHeight 30 shows its lower 70 pixels.
                cutOffRectArea.Y += (int)_maskHeight;
                cutOffRectArea.Height -= (int)_maskHeight;

                // Clips the area to the visible screen. The result is empty when the frame is
                // off-screen or when the mask covers all of it.
                Rectangle scissorRectangle = (SpaceGame.GetCamera().GetScreenIntersection(cutOffRectArea));

                //If scissorRectangle has a nonzero area, start cutting off portion of image out of frame
                if (scissorRectangle.Width > 0 && scissorRectangle.Height > 0)
                {
                    // The scissor rectangle is changed only inside this block and restored after
                    // End, so later draws are not clipped.
                    spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;

                    // Uses immediate mode with the scissor rasterizer state so that the scissor
                    // rectangle applies to this single draw.
                    spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, SpaceGame.GetCamera().get_transformation());
                    SpriteEffects spriteEffect = SpriteEffects.None;
                    if (IsFlipped)
                    {
                        spriteEffect = SpriteEffects.FlipHorizontally;
                    }
                    // Draws the whole frame at the shifted position; the scissor rectangle hides
                    // the masked top part.
                    spriteBatch.Draw(_xenoidTexture, deathSpriteFinalPos, _staticDeathSpriteBounds.Location, Color.White, 0f, Vector2.Zero, Vector2.One, spriteEffect, 0);
                    spriteBatch.End();

                    //Restore scissor rectangle
                    spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRectangle;
                }
            }
            #endregion

            // Every bone alpha below is 1 - _deathSpriteFadeInPercent; for example, 0.25 gives
            // 0.75.
            if (!IsDead)
            {
                Vector2 animationFinalPos = new Vector2(extra_offset_x + DisplayX + _animationOffsetX, DisplayY + _animationOffsetY);
                Animation activeAnim = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];

                Vector2 scale = Vector2.One;
                // Flipping happens in the batch transform: an X scale of -1 when IsFlipped mirrors
                // the whole skeleton around its origin, followed by the translation to its
                // position and then the camera transform. Individual bones are never flipped.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null, Matrix.CreateScale(scale.X * (IsFlipped ? -1 : 1), scale.Y, 1) *
                                                                                                                                                                               Matrix.CreateTranslation(animationFinalPos.X, animationFinalPos.Y, 0.0f)
                                                                                                                                                                               * SpaceGame.GetCamera().get_transformation());

                // Bones are drawn back to front in this order, and later ones cover earlier ones:
                // back limbs first, then torso and head, then front limbs, with the front fingers
                // last.
                DrawBone(ref spriteBatch, ref _animationPlayer, ref activeAnim, ref _organBackBoneName, ref _organSpriteName, Color.White * (1f - _deathSpriteFadeInPercent));

                // Color.Red is the armor color, so every overlay on this skeleton is tinted red.
                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _topfingerBackBoneName, ref _topfingerSpriteName,
                    ref _topfingerArmoredSpriteName, ref _nullString,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _bottomfingerBackBoneName, ref _bottomfingerSpriteName,
                    ref _bottomfingerArmoredSpriteName, ref _nullString,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _forearmBackBoneName, ref _forearmSpriteName,
                    ref _forearmArmoredSpriteName, ref _forearmOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _upperarmBackBoneName, ref _upperarmSpriteName,
                    ref _upperarmArmoredSpriteName, ref _upperArmOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _thighBackBoneName, ref _thighSpriteName,
                    ref _thighArmoredSpriteName, ref _thighOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _backtoeBackBoneName, ref _backToeSpriteName,
                    ref _backToeArmoredSpriteName, ref _footBackToeOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _fronttoeBackBoneName, ref _frontToeSpriteName,
                    ref _frontToeArmoredSpriteName, ref _footFrontToeOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _lowerlegBackBoneName, ref _lowerlegSpriteName,
                    ref _lowerlegArmoredSpriteName, ref _lowerLegOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _stomachBoneName, ref _stomachSpriteName,
                    ref _stomachArmoredSpriteName, ref _stomachOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _neckBoneName, ref _neckSpriteName,
                    ref _neckArmoredSpriteName, ref _nullString,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _dorsalappendage0BoneName, ref _dorsalappendage0SpriteName,
                    ref _dorsalappendage0ArmoredSpriteName, ref _dorsalappendage0OverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _dorsalappendage1BoneName, ref _dorsalappendage1SpriteName,
                    ref _dorsalappendage1ArmoredSpriteName, ref _dorsalappendage1OverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _ribcageBoneName, ref _ribcageSpriteName,
                    ref _ribcageArmoredSpriteName, ref _ribcageOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _baseBoneName, ref _baseSpriteName,
                    ref _baseArmoredSpriteName, ref _nullString,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _headBoneName, ref _headSpriteName,
                    ref _headArmoredSpriteName, ref _headOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _lowerlegFrontBoneName, ref _lowerlegSpriteName,
                    ref _lowerlegArmoredSpriteName, ref _lowerLegOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _backtoeFrontBoneName, ref _backToeSpriteName,
                    ref _backToeArmoredSpriteName, ref _footBackToeOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _fronttoeFrontBoneName, ref _frontToeSpriteName,
                    ref _frontToeArmoredSpriteName, ref _footFrontToeOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _thighFrontBoneName, ref _thighSpriteName,
                    ref _thighArmoredSpriteName, ref _thighOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _upperarmFrontBoneName, ref _upperarmSpriteName,
                    ref _upperarmArmoredSpriteName, ref _upperArmOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                // The front organ shows the blade sprite while collisions are enabled and the
                // plain organ sprite otherwise, with no armored variant either way.
                if (this.CollisionsEnabled)
                {
                    DrawBone(ref spriteBatch, ref _animationPlayer, ref activeAnim, ref _organFrontBoneName, ref _bladeSpriteName, Color.White * (1f - _deathSpriteFadeInPercent));
                }
                else
                {
                    DrawBone(ref spriteBatch, ref _animationPlayer, ref activeAnim, ref _organFrontBoneName, ref _organSpriteName, Color.White * (1f - _deathSpriteFadeInPercent));
                }

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _forearmFrontBoneName, ref _forearmSpriteName,
                    ref _forearmArmoredSpriteName, ref _forearmOverlaySpriteName,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _bottomfingerFrontBoneName, ref _bottomfingerSpriteName,
                    ref _bottomfingerArmoredSpriteName, ref _nullString,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                DrawSpecialistBone(
                    ref spriteBatch, ref _animationPlayer, ref activeAnim,
                    ref _topfingerFrontBoneName, ref _topfingerSpriteName,
                    ref _topfingerArmoredSpriteName, ref _nullString,
                    Color.Red, 1f - _deathSpriteFadeInPercent);

                // Ends the batch begun for the skeleton, after the last front finger.
                spriteBatch.End();
            }
        }

        #endregion
    }
}
