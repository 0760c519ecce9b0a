/*
 * Models a timed effect on a LivingEntity: each Update call counts its duration down in
 * milliseconds, then either marks it dead or calls ApplyEffect. By default ApplyEffect runs a Lua
 * applyEffect function, but only after SetLuaTable has been called. Static helpers change health,
 * energy, slow and speed, and they clamp where needed. Two factories work as a pair:
 * GetStatusEffectTypeByName turns a name into a StatusEffectType, and GetStatusEffectByType turns
 * that type into an instance. Both check the Config lookups before falling back to built-in
 * switches. InflictBleed builds bleed effects and records where on the body the hit landed.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.Furniture;
using SignsOfLife.Utils;
using SignsOfLife.XML;
using System;
using System.Text;
using NLua;
using System.IO;

namespace SignsOfLife.Entities.StatusEffects
{
    /// <summary>
    /// Base class for every status effect. Subclasses override ApplyEffect, ApplyResists, ApplyLast
    /// and BuildStatisticsString. Lua-driven effects keep the base ApplyEffect and get their
    /// behaviour from a script table instead.
    /// </summary>
    class StatusEffect
    {
        /// <summary>
        /// Filled in only by SetLuaTable from the table's "applyEffect" entry. While it is null,
        /// the base ApplyEffect does nothing.
        /// </summary>
        protected LuaFunction Func_ApplyEffect;

        /// <summary>
        /// The entity the effect acts on. Update skips both expiry and application while this is
        /// null.
        /// </summary>
        private LivingEntity _affectedLivingEntity;
        private StatusEffectType _effectType;
        /// <summary>
        /// The name of the bone that a bleed is attached to. Only the rigged InflictBleed overload
        /// sets it, and only when a bone is supplied.
        /// </summary>
        public string _affectedBoneName = null;
        /// <summary>
        /// Remaining time in milliseconds, because Update subtracts
        /// ElapsedGameTime.TotalMilliseconds from it each call.
        /// </summary>
        private float _duration;
        /// <summary>
        /// The constructor sets this to the same starting value as _duration. Update never changes
        /// it, so it keeps the original length while _duration counts down.
        /// </summary>
        private float _maxDuration;
        /// <summary>
        /// Set to true by Update once Duration reaches zero or below. Nothing in this class sets it
        /// back to false.
        /// </summary>
        private bool _isDead;
        private float _intensity;
        /// <summary>
        /// Passed in by callers; InflictBleed always passes true. This class only stores the flag
        /// and exposes it through Stacks.
        /// </summary>
        private bool _stacks;
        /// <summary>
        /// Records whether the effect came from armor. Both the constructor and
        /// GetStatusEffectByType copy the caller's value into it.
        /// </summary>
        public bool FromArmor;
        public string UniqueIdentifier { get; set; } = null;
        /// <summary>
        /// Clone joins this to LuaScriptPath with plain string concatenation and adds no separator.
        /// The directory value must therefore end with a path separator, or the script path must
        /// begin with one.
        /// </summary>
        public string ModDirectoryPath { get; set; } = null;
        public string UniqueModPrefix { get; set; } = null;
        public string StatusEffectTypeString { get; set; } = null;
        /// <summary>
        /// Clone uses this path to load a fresh Lua table. If it is null, or the joined file does
        /// not exist, the clone keeps the template's table.
        /// </summary>
        public string LuaScriptPath { get; set; } = null;

        /// <summary>
        /// Passed as the first argument to both "initialize" and "applyEffect", so the script can
        /// keep its own state in the table between calls.
        /// </summary>
        private LuaTable _luaTable;

        private float _spitterDPS = 10;

        /// <summary>
        /// The hit position relative to the bone or sprite centre, in the entity's unflipped frame.
        /// InflictBleed fills it in; it stays zero otherwise.
        /// </summary>
        public Vector2 _affectedOffset = Vector2.Zero;

        public bool ShowParticles = true;


        /// <summary>Constructor for StatusEffect class. Represents an effect 
        ///          acting on an entity such as poison, heal, energy.
        /// </summary>
        public StatusEffect(LivingEntity affectedLivingEntity, StatusEffectType effectType, float duration, float intensity, bool stacks = false, bool fromArmor = false)
        {
            _affectedLivingEntity = affectedLivingEntity;
            _effectType = effectType;
            // Duration and MaxDuration both start at the same value, so a fresh effect reads as
            // full length.
            _duration = _maxDuration = duration;
            _intensity = intensity;
            _stacks = stacks;
            FromArmor = fromArmor;
            
        }

        public StatusEffect Clone()
        {
            // MemberwiseClone is a shallow copy. Without the reload below, the clone would share
            // the template's Lua table, and every instance made from one template would share the
            // same script state.
            StatusEffect clone = this.MemberwiseClone() as StatusEffect;
            // The reload runs only when a script path is set and the joined file exists on disk.
            // Otherwise the clone keeps the template's table and function references.
            if (LuaScriptPath != null && File.Exists(ModDirectoryPath + LuaScriptPath))
            {
                // Gives each clone its own freshly loaded table. SetLuaTable then runs that
                // table's initialize function once for this instance.
                clone.SetLuaTable(LuaHandler.GetLuaTable(ModDirectoryPath + LuaScriptPath));
            }
            return clone;
        }

        public void SetLuaTable(LuaTable luaTable)
        {
            _luaTable = luaTable;
            // The "as" cast leaves Func_ApplyEffect null when the entry is missing or is not a
            // function. ApplyEffect then does nothing.
            Func_ApplyEffect = _luaTable["applyEffect"] as LuaFunction;
            // The table must contain an "initialize" function. The cast yields null otherwise, and
            // Call on null would throw.
            LuaFunction intializeFunction = _luaTable["initialize"] as LuaFunction;
            // Initialize runs right after the table is assigned, so the script's state is set up
            // before the first applyEffect call from Update.
            intializeFunction.Call(_luaTable);
        }

        public virtual StringBuilder BuildStatisticsString(StringBuilder stringBuilder)
        {
            // Default text for effects that describe nothing. Overrides append their own
            // statistics, and returning the same builder lets callers chain further appends.
            return stringBuilder.Append("UNDEFINED");
        }

        /// <summary>Updates the StatusEffect
        /// </summary>
        public void Update(GameTime gameTime, bool applyEffect)
        {
            // The countdown happens before the null check, so an effect with no entity still uses
            // up its time. With a 16 ms frame, a 5000 ms effect has 4984 ms left after one call.
            Duration -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Without an affected entity, the effect is never marked dead and never applied, even
            // after Duration goes negative.
            if (AffectedLivingEntity != null)
            {
                // A player mounted on a TechToilet loses the frame time twice. With 16 ms frames a
                // 10000 ms effect drops 32 ms per frame and ends after about 5 seconds.
                if (AffectedLivingEntity is PlayerEntity && (AffectedLivingEntity as PlayerEntity)._entityMountedOn is TechToilet)
                {
                    Duration -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
                }

                // The check comes after both subtractions. On the frame an effect runs out it is
                // marked dead and not applied. For example, 10 ms left minus a 16 ms frame gives
                // -6: dead, no effect.
                if (Duration <= 0)
                {
                    _isDead = true;
                }
                else
                {
                    // Callers can pass false to let the timer run without applying the effect that
                    // frame.
                    if (applyEffect)
                    {
                        ApplyEffect(gameTime);
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override. Nothing in this class calls it.
        /// </summary>
        public virtual void ApplyResists(GameTime gameTime)
        {
        }

        /// <summary>Applies the effect of this StatusEffect each frame
        /// </summary>
        protected virtual void ApplyEffect(GameTime gameTime)
        {
            // Only effects that have been given a Lua table reach the script call. Subclasses that
            // override this method supply their own behaviour instead.
            if (Func_ApplyEffect != null)
            {
                // The script receives its own table as self, then the entity, the remaining
                // milliseconds and the intensity.
                Func_ApplyEffect.Call(_luaTable, AffectedLivingEntity, Duration, Intensity);
                Console.WriteLine(AffectedLivingEntity.MaxHealth);
            }
        }

        /// <summary>Applies effects that should be applied last after all the other
        ///          status effects are applied
        /// </summary>
        public virtual void ApplyLast(GameTime gameTime)
        {
        }

        /// <summary>Heals the specified livingEntity.
        /// </summary>
        protected static void Heal(LivingEntity damagedEntity, float amount)
        {
            // Healing happens only while health is below the maximum, and the result is clamped to
            // the maximum. Health 95, max 100, amount 10 gives 105, clamped to 100. An entity
            // already at or above the maximum is left unchanged.
            if (damagedEntity.Health < damagedEntity.MaxHealth)
            {
                damagedEntity.Health += amount;
                if (damagedEntity.Health > damagedEntity.MaxHealth)
                {
                    damagedEntity.Health = damagedEntity.MaxHealth;
                }
            }
        }

        /// <summary>Adds Energy to the specified livingEntity.
        /// </summary>
        protected static void Charge(LivingEntity damagedEntity, float amount)
        {
            // Only players have energy, so any other LivingEntity is ignored.
            if (damagedEntity is PlayerEntity)
            {
                PlayerEntity player = damagedEntity as PlayerEntity;

                // Same cap rule as Heal. Energy 48 of 50 plus 5 gives 53, clamped to 50. Energy
                // already at the maximum is not touched.
                if (player.Energy < player.MaxEnergy)
                {
                    player.Energy += amount;
                    if (player.Energy > player.MaxEnergy)
                    {
                        player.Energy = player.MaxEnergy;
                    }
                }
            }
        }

        /// <summary>Adds Alien Energy to the specified livingEntity.
        /// </summary>
        protected static void ChargeAlienEnergy(LivingEntity damagedEntity, float amount)
        {
            // Only players are affected. The amount builds up in a fractional AlienEnergyCharge,
            // and whole units move into AlienEnergy.
            if (damagedEntity is PlayerEntity)
            {
                PlayerEntity player = damagedEntity as PlayerEntity;

                player.AlienEnergyCharge += amount;
                // At most one unit converts per call. A charge of 0.9 plus 0.3 gives 1.2, which
                // becomes 0.2 with AlienEnergy up by 1. A charge of 2.5 keeps 1.5 after this call
                // and converts again on the next.
                if (player.AlienEnergyCharge > 1)
                {
                    player.AlienEnergyCharge--;
                    player.AlienEnergy++;
                    // The charge has already been used up when AlienEnergy is clamped. A player at
                    // the maximum still loses the converted unit of charge.
                    if (player.AlienEnergy > player.MaxAlienEnergy)
                    {
                        player.AlienEnergy = player.MaxAlienEnergy;
                    }
                }
            }
        }

        /// <summary>
        /// Multiplies this frame's slow factor by amount, so several slows in one frame compound,
        /// then applies a floor. 1.0 times 0.9 gives 0.9, which stays. 1.0 times 0.5 gives 0.5,
        /// which is raised to 0.8.
        /// </summary>
        protected static void Slow(LivingEntity damagedEntity, float amount)
        {
            float oldSlowFactor = damagedEntity.LivingEntityStatusEffects.SlowFactorThisFrame;

            damagedEntity.LivingEntityStatusEffects.SlowFactorThisFrame *= amount;

            if (damagedEntity.LivingEntityStatusEffects.SlowFactorThisFrame < 0.8)
                damagedEntity.LivingEntityStatusEffects.SlowFactorThisFrame = 0.8f;
        }

        /// <summary>
        /// Speed bonuses add up rather than multiply. Two effects of 0.2 give a SpeedMod of +0.4.
        /// </summary>
        protected static void Speed(LivingEntity damagedEntity, float amount)
        {
            damagedEntity.LivingEntityStatusEffects.SpeedMod += amount;

            // This actually slows down / speeds up the animation.
            if (damagedEntity is RiggedEntity)
                (damagedEntity as RiggedEntity)._animationPlayer.PlaySpeedMultiplier += amount;
        }

        /// <summary>Changes the maximum health of the specified livingEntity.
        /// </summary>
        public void MaxHealth(LivingEntity damagedEntity, float amount)
        {
            // Adds to the entity's maximum-health modifier. Effects simply add up, and a negative
            // amount lowers the maximum. The stamina and energy methods below follow the same
            // additive pattern for their own modifiers.
            damagedEntity.LivingEntityStatusEffects.MaxHealthMod += amount;
        }

        public void MovementStaminaCost(LivingEntity damagedEntity, float amount)
        {
            damagedEntity.LivingEntityStatusEffects.MovementStaminaCostPercent += amount;
        }

        public void MeleeStaminaCost(LivingEntity damagedEntity, float amount)
        {
            damagedEntity.LivingEntityStatusEffects.MeleeStaminaCostPercent += amount;
        }

        public void MaxStamina(LivingEntity damagedEntity, float amount)
        {
            damagedEntity.LivingEntityStatusEffects.MaxStaminaMod += amount;
        }

        public void MaxEnergy(LivingEntity damagedEntity, float amount)
        {
            damagedEntity.LivingEntityStatusEffects.MaxEnergyMod += amount;
        }


        /// <summary>
        /// Bleed resistance is a fraction from the entity's status effects, and it scales intensity
        /// and duration by the same factor. With resist 0.25, intensity 8 becomes 6 and duration
        /// 4000 becomes 3000.
        /// </summary>
        public static void InflictBleed(RiggedEntity riggedEntity, Vector2 collisionPoint, Demina.Bone bone, float duration, float intensity)
        {
            var bleedResist = riggedEntity.LivingEntityStatusEffects.BleedResistPercent;
            intensity -= bleedResist * intensity;
            
            // A resistance of 1 or more brings intensity to zero or below. The method then returns
            // before creating or adding any effect.
            if (intensity <= 0)
                return;

            duration *= 1 - bleedResist;

            // Bleeds are always created as stacking. Because BLEED has a case in the factory
            // switch, this call returns an effect.
            var effect = GetStatusEffectByType(StatusEffectType.BLEED, riggedEntity, duration, intensity, true);
            // With no bone the method returns before AddStatusEffect, so no bleed is applied to
            // the entity.
            if (bone == null)
                return;

            effect._affectedBoneName = bone.Name;

            // If the animation player has no transform for the bone, the offset calculation is
            // skipped. The effect is still added with the bone name and a zero offset.
            int transformIndex = riggedEntity._animationPlayer.GetBoneTransformIndex(bone.Name);
            if (transformIndex >= 0)
            {
                Demina.BoneTransformation boneTransform = riggedEntity._animationPlayer.BoneTransformations[transformIndex];

                // The effective facing is IsFlipped toggled by ReversedDirection. A flipped entity
                // with reversed direction therefore counts as unflipped here.
                bool isFlipped = riggedEntity.IsFlipped;
                if (riggedEntity.ReversedDirection)
                    isFlipped = !riggedEntity.IsFlipped;

                // The bone's world position serves as the pivot for the rotation and as the origin
                // of the stored offset.
                Vector2 nonRotatedCollisionPoint = riggedEntity.GetGlobalBonePosition(bone.Name, Vector2.Zero);

                Vector2 rotatedCollisionPoint;
                // The hit point is rotated about the bone by the bone's rotation, using the
                // opposite sign depending on facing. This turns the hit into the bone's own frame.
                if (isFlipped)
                    rotatedCollisionPoint = GeomUtils.rotatePoint(collisionPoint, nonRotatedCollisionPoint, boneTransform.Rotation);
                else
                    rotatedCollisionPoint = GeomUtils.rotatePoint(collisionPoint, nonRotatedCollisionPoint, -boneTransform.Rotation);

                Vector2 offsetFromCenter;
                // For a flipped entity, reversing the subtraction and then negating Y mirrors only
                // X. A point at pivot plus (3, 2) gives (3, 2) unflipped and (-3, 2) flipped.
                if (isFlipped)
                    offsetFromCenter = nonRotatedCollisionPoint - rotatedCollisionPoint;
                else
                    offsetFromCenter = rotatedCollisionPoint - nonRotatedCollisionPoint;

                if (isFlipped)
                    offsetFromCenter.Y *= -1;

                effect._affectedOffset = offsetFromCenter;
                effect._affectedBoneName = bone.Name;
            }

            // The effect is added only on this path, after resistance, the bone check and the
            // optional offset have all been worked out.
            riggedEntity.AddStatusEffect(effect);
        }

        /// <summary>
        /// Sprite overload: no bleed resistance is applied and no bone is involved. The offset is
        /// taken from the sprite's current global centre and its own Rotation, and the effect is
        /// always added.
        /// </summary>
        public static void InflictBleed(SpriteAnimatedDynamicEntity spriteEntity, Vector2 collisionPoint, float duration, float intensity)
        {
            var effect = GetStatusEffectByType(StatusEffectType.BLEED, spriteEntity, duration, intensity, true);

            bool isFlipped = spriteEntity.IsFlipped;
            if (spriteEntity.ReversedDirection)
                isFlipped = !spriteEntity.IsFlipped;

            Vector2 nonRotatedCollisionPoint = spriteEntity.CurGlobalCenter;

            Vector2 rotatedCollisionPoint;
            // Same rotation and mirroring steps as the rigged overload, but with the whole
            // sprite's rotation instead of a bone's.
            if (isFlipped)
                rotatedCollisionPoint = GeomUtils.rotatePoint(collisionPoint, nonRotatedCollisionPoint, spriteEntity.Rotation);
            else
                rotatedCollisionPoint = GeomUtils.rotatePoint(collisionPoint, nonRotatedCollisionPoint, -spriteEntity.Rotation);

            Vector2 offsetFromCenter;
            if (isFlipped)
                offsetFromCenter = nonRotatedCollisionPoint - rotatedCollisionPoint;
            else
                offsetFromCenter = rotatedCollisionPoint - nonRotatedCollisionPoint;

            if (isFlipped)
                offsetFromCenter.Y *= -1;

            effect._affectedOffset = offsetFromCenter;

            spriteEntity.AddStatusEffect(effect);
        }

        #region Properties

        /// <summary>
        /// All of these properties are public and writable. GetStatusEffectByType uses the setters
        /// to overwrite a cloned template's values.
        /// </summary>
        public LivingEntity AffectedLivingEntity
        {
            get { return _affectedLivingEntity; }
            set { _affectedLivingEntity = value; }
        }

        public StatusEffectType EffectType
        {
            get { return _effectType; }
            set { _effectType = value; }
        }

        /// <summary>
        /// Milliseconds remaining. Update lowers it, and it can go below zero on the frame the
        /// effect expires.
        /// </summary>
        public float Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public float MaxDuration
        {
            get { return _maxDuration; }
            set { _maxDuration = value; }
        }

        public float Intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        /// <summary>
        /// Update is the only place in this class that sets this to true. The public setter also
        /// allows outside code to change it.
        /// </summary>
        public bool IsDead
        {
            get { return _isDead; }
            set { _isDead = value; }
        }

        public bool Stacks
        {
            get { return _stacks; }
            set { _stacks = value; }
        }

        #endregion Properties

        /// <summary>
        /// Gives the player-facing text for a type. RESIST_FIRE and RESIST_FIRE_PERCENT share one
        /// label, XENOLITH and XENOID_IMPORTANT both show "???", and any type without a case, such
        /// as POISON or STUN, returns "ERROR".
        /// </summary>
        public static String GetStatusEffectLabel(StatusEffectType statusEffectType)
        {
            switch (statusEffectType)
            {
                case StatusEffectType.ANTGOO:
                    return "Ant Goo";
                case StatusEffectType.ARMORED:
                    return "Armored";
                case StatusEffectType.CHARGE_ON_STEP:
                    return "Charge On Step";
                case StatusEffectType.HARD_LIKE_ROCK:
                    return "Hard like rock";
                case StatusEffectType.JUMP_HEIGHT:
                    return "Increased Jump Height";
                case StatusEffectType.ENERGY_OVER_TIME:
                    return "Energy Regeneration";
                case StatusEffectType.HEAL_OVER_TIME:
                    return "Health Regeneration";
                case StatusEffectType.FIRE:
                    return "Fire";
                case StatusEffectType.HUD_MOB_HEALTH:
                    return "Health Display";
                case StatusEffectType.MAX_ENERGY:
                    return "Increased Maximum Energy";
                case StatusEffectType.MAX_HEALTH:
                    return "Increased Maximum Health";
                case StatusEffectType.MOVEMENT_STAMINA_COST:
                    return "Movement Stamina Cost";
                case StatusEffectType.MELEE_STAMINA_COST:
                    return "Melee Stamina Cost";
                case StatusEffectType.BIOREACTOR:
                    return "Increased Energy Regeneration from Food Digestion";
                case StatusEffectType.RANGED_ACCURACY:
                    return "Ranged Accuracy";
                case StatusEffectType.MAX_STAMINA:
                    return "Increased Maximum Stamina";
                case StatusEffectType.MELEE_SPEED:
                    return "Melee Speed";
                case StatusEffectType.REDUCE_FALL_DAMAGE:
                    return "Fall Damage Reduction";
                case StatusEffectType.RESIST_CORROSIVE_PERCENT:
                    return "Resist Corrosion";
                case StatusEffectType.RESIST_SULFUR_GAS_PERCENT:
                    return "Resist Poison Gas";
                case StatusEffectType.RESIST_FIRE:
                case StatusEffectType.RESIST_FIRE_PERCENT:
                    return "Resist Fire";
                case StatusEffectType.RESIST_XENITE_PERCENT:
                    return "Resist Xenite Damage";
                case StatusEffectType.RESPAWN:
                    return "Respawning";
                case StatusEffectType.CHARGE_ALIEN_ENERGY:
                    return "Charges Strange Energy";
                case StatusEffectType.SLOW:
                    return "Slow";
                case StatusEffectType.FREEZE:
                    return "Freeze";
                case StatusEffectType.SOLAR_CHARGE:
                    return "Solar Charge";
                case StatusEffectType.MOVE_SPEED:
                    return "Speed: Increased movement and attack speed.";
                case StatusEffectType.SPITTER_SPIT:
                    return "Corrosive Spitter Spit";
                case StatusEffectType.STATIC_CAPACITOR:
                    return "Static Capacitor";
                case StatusEffectType.SLIGHT_MELEE_DAMAGE:
                    return "Slightly Increased Melee Damage";
                case StatusEffectType.MEDIUM_MELEE_DAMAGE:
                    return "Moderately Increased Melee Damage";
                case StatusEffectType.GREAT_MELEE_DAMAGE:
                    return "Greatly Increased Melee Damage";
                case StatusEffectType.STINKY:
                    return "Stinky";
                case StatusEffectType.THORNS:
                    return "Thorns: Damages enemies who touch you";
                case StatusEffectType.WELL_FED:
                    return "Well Fed: Grants a small amount of health regeneration";
                case StatusEffectType.SOUL_DRAIN:
                    return "Soul Drain: Increases the amount of soul energy drained.";
                case StatusEffectType.SOUL_EFFECT:
                    return "Soul Effect: Increases the damage done by soul energy.";
                case StatusEffectType.XENOLITH:
                    return "???";
                case StatusEffectType.THROW_POWER:
                    return "Increased Throw Power";
                case StatusEffectType.OPTICAL_CAMO:
                    return "Makes you sorta invisible!";
                case StatusEffectType.PROJECTILE_REPULSOR:
                    return "Projectile Repulsor";
                case StatusEffectType.CALM:
                    return "Calm";
                case StatusEffectType.XENOID_IMPORTANT:
                    return "???";
                case StatusEffectType.BLEED:
                    return "Bleeding";
                case StatusEffectType.THE_HUNGER:
                    return "The Hunger";
                case StatusEffectType.DUGLETTE_POISON:
                    return "Funky Poison - Damages you and makes you more vulnerable to attacks";
                case StatusEffectType.VULNERABILITY:
                    return "Vulnerability - Makes you weaker to all damage types";
                case StatusEffectType.PROTECTION:
                    return "Protection - Protects from all damage";
                case StatusEffectType.DODGE_SPEED:
                    return "Improved Dodge";
                case StatusEffectType.RESIST_POISON_PERCENT:
                    return "Resist Liquid Poison";
                case StatusEffectType.SPELL_COST:
                    return "Reduced Cost of Strange Abilities";
                case StatusEffectType.SPELL_DAMAGE:
                    return "Increased Damage of Strange Abilities";
                case StatusEffectType.SLIGHT_RANGED_DAMAGE:
                    return "Slightly Increased Ranged Damage";
                case StatusEffectType.MEDIUM_RANGED_DAMAGE:
                    return "Moderately Increased Ranged Damage";
                case StatusEffectType.GREAT_RANGED_DAMAGE:
                    return "Greatly Increased Ranged Damage";
                case StatusEffectType.LIGHT_AURA:
                    return "Light Aura";
                case StatusEffectType.RESIST_BLEED:
                    return "Bleed Resist - Reduced severity and duration of bleeding.";
                case StatusEffectType.MELEE_DAMAGE_PERCENT:
                    return "Increased Melee Damage";
                case StatusEffectType.CURE:
                    return "Cure Negative Status Effects";
                case StatusEffectType.IMPROVED_WELL_FED:
                    return "Improved conversion of Food to Health.";
                case StatusEffectType.RIDICULOUSLY_FULL:
                    return "You're ridiculously full right now. You shouldn't eat another bite. I'm serious.";
                case StatusEffectType.PARASITE_PHASE_ONE:
                    return "You're quite hungry for some reason.";
                case StatusEffectType.PARASITE_PHASE_TWO:
                    return "Something is growing inside of you, and it is making you voraciously hungry.";
                case StatusEffectType.PARASITE_PHASE_THREE:
                    return "You're eating for two now.";
            }

            return "ERROR";
        }

        public static StatusEffectType GetStatusEffectTypeByName(String statusEffectName)
        {

            // Names registered in Config are checked first with the exact string given, so they
            // override the built-in table below.
            if (Config._dataStatusEffectByName.ContainsKey(statusEffectName))
            {
                return Config._dataStatusEffectByName[statusEffectName].EffectType;
            }

            // The fallback upper-cases the name, which makes it case-insensitive. "healOverTime"
            // becomes "HEALOVERTIME" and maps to HEAL_OVER_TIME.
            switch (statusEffectName.ToUpper())
            {
                case "SPITTERSPIT":
                    return StatusEffectType.SPITTER_SPIT;
                case "HEALOVERTIME":
                    return StatusEffectType.HEAL_OVER_TIME;
                case "ENERGYOVERTIME":
                    return StatusEffectType.ENERGY_OVER_TIME;
                case "SLOW":
                    return StatusEffectType.SLOW;
                case "FREEZE":
                    return StatusEffectType.FREEZE;
                case "THORNS":
                    return StatusEffectType.THORNS;
                case "MOVESPEED":
                    return StatusEffectType.MOVE_SPEED;
                case "MELEESPEED":
                    return StatusEffectType.MELEE_SPEED;
                case "MAXENERGY":
                    return StatusEffectType.MAX_ENERGY;
                case "MAXHEALTH":
                    return StatusEffectType.MAX_HEALTH;
                case "MOVEMENTSTAMINACOST":
                    return StatusEffectType.MOVEMENT_STAMINA_COST;
                case "BIOREACTOR":
                    return StatusEffectType.BIOREACTOR;
                case "FULLNESSDRAINMULTIPLIER":
                    return StatusEffectType.FULLNESS_DRAIN_MULTIPLIER;
                case "MELEESTAMINACOST":
                    return StatusEffectType.MELEE_STAMINA_COST;
                case "RANGEDACCURACY":
                    return StatusEffectType.RANGED_ACCURACY;
                case "MAXSTAMINA":
                    return StatusEffectType.MAX_STAMINA;
                case "SOLARCHARGE":
                    return StatusEffectType.SOLAR_CHARGE;
                // Several names differ from their enum members. ALIENENERGYREGEN maps to
                // CHARGE_ALIEN_ENERGY, FALLDAMAGEMODIFIER to REDUCE_FALL_DAMAGE, and MOBHEALTHHUD
                // to HUD_MOB_HEALTH.
                case "ALIENENERGYREGEN":
                    return StatusEffectType.CHARGE_ALIEN_ENERGY;
                case "RESISTXENITEPERCENT":
                    return StatusEffectType.RESIST_XENITE_PERCENT;
                case "RESISTFIRE":
                    return StatusEffectType.RESIST_FIRE;
                case "FALLDAMAGEMODIFIER":
                    return StatusEffectType.REDUCE_FALL_DAMAGE;
                case "CHARGEONSTEP":
                    return StatusEffectType.CHARGE_ON_STEP;
                case "STATICCAPACITOR":
                    return StatusEffectType.STATIC_CAPACITOR;
                case "RESISTFIREPERCENT":
                    return StatusEffectType.RESIST_FIRE_PERCENT;
                case "RESISTCORROSIVEPERCENT":
                    return StatusEffectType.RESIST_CORROSIVE_PERCENT;
                case "ARMORED":
                    return StatusEffectType.ARMORED;
                case "ANTGOO":
                    return StatusEffectType.ANTGOO;
                case "STINKY":
                    return StatusEffectType.STINKY;
                case "MOBHEALTHHUD":
                    return StatusEffectType.HUD_MOB_HEALTH;
                case "TRAJECTORYCOMPUTER":
                    return StatusEffectType.TRAJECTORY_COMPUTER;
                case "HARDLIKEROCK":
                    return StatusEffectType.HARD_LIKE_ROCK;
                case "JUMPHEIGHT":
                    return StatusEffectType.JUMP_HEIGHT;
                case "THROWPOWERMODIFIER":
                    return StatusEffectType.THROW_POWER;
                case "OPTICALCAMO":
                    return StatusEffectType.OPTICAL_CAMO;
                case "PROJECTILEREPULSOR":
                    return StatusEffectType.PROJECTILE_REPULSOR;
                case "XENITEINFUSED":
                    return StatusEffectType.XENITE_INFUSED;
                case "CALM":
                    return StatusEffectType.CALM;
                case "XENOIDIMPORTANT":
                    return StatusEffectType.XENOID_IMPORTANT;
                case "SOULDRAIN":
                    return StatusEffectType.SOUL_DRAIN;
                case "SOULEFFECT":
                    return StatusEffectType.SOUL_EFFECT;
                case "THEHUNGER":
                    return StatusEffectType.THE_HUNGER;
                case "BLEED":
                    return StatusEffectType.BLEED;
                case "DUGLETTEPOISON":
                    return StatusEffectType.DUGLETTE_POISON;
                // A plain MELEEDAMAGE maps to the slight tier. RESISTDUGLETTEPOISONPERCENT further
                // down maps to RESIST_POISON_PERCENT.
                case "MELEEDAMAGE":
                    return StatusEffectType.SLIGHT_MELEE_DAMAGE;
                case "MEDIUMMELEEDAMAGE":
                    return StatusEffectType.MEDIUM_MELEE_DAMAGE;
                case "GREATMELEEDAMAGE":
                    return StatusEffectType.GREAT_MELEE_DAMAGE;
                case "MELEEDAMAGEPERCENT":
                    return StatusEffectType.MELEE_DAMAGE_PERCENT;
                case "REDUCEHEALTHREGEN":
                    return StatusEffectType.REDUCE_HEALTH_REGEN;
                case "RESISTDUGLETTEPOISONPERCENT":
                    return StatusEffectType.RESIST_POISON_PERCENT;
                case "PROTECTION":
                    return StatusEffectType.PROTECTION;
                case "VULNERABILITY":
                    return StatusEffectType.VULNERABILITY;
                case "POISON":
                    return StatusEffectType.POISON;
                case "DODGESPEED":
                    return StatusEffectType.DODGE_SPEED;
                case "IMPROVEDWELLFED":
                    return StatusEffectType.IMPROVED_WELL_FED;
                case "CURE":
                    return StatusEffectType.CURE;
                case "RIDICULOUSLYFULL":
                    return StatusEffectType.RIDICULOUSLY_FULL;
                    // Unrecognised names return StatusEffectType.NULL rather than throwing.
                    // Passing that value on to GetStatusEffectByType yields null.
                    default:
                    return StatusEffectType.NULL;
            }
        }

        /// <summary>
        /// Builds a new effect of the requested type. A template registered in Config takes
        /// priority over the built-in subclasses below, and the caller's values replace the
        /// template's.
        /// </summary>
        public static StatusEffect GetStatusEffectByType(StatusEffectType effectType, LivingEntity affectedLivingEntity, float duration, float intensity = 1f, bool stacks = false, bool fromArmor = false)
        {
            if (Config._dataStatusEffectByType.ContainsKey(effectType))
            {
                // Cloning gives the instance its own Lua table when the template has a script, and
                // leaves the template untouched.
                StatusEffect statusEffect = Config._dataStatusEffectByType[effectType].Clone();
                statusEffect.AffectedLivingEntity = affectedLivingEntity;
                // Duration is replaced here but MaxDuration is not, so the clone carries the
                // template's MaxDuration.
                statusEffect.Duration = duration;
                statusEffect.Intensity = intensity;
                statusEffect.Stacks = stacks;
                statusEffect.FromArmor = fromArmor;
                return statusEffect;
            }
            // Built-in types map to dedicated subclasses, which receive the same arguments as the
            // base constructor.
            switch (effectType)
            {
                case StatusEffectType.WELL_FED:
                    return new STATUS_WellFed(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.HEAL_OVER_TIME:
                    return new STATUS_HealOverTime(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SPITTER_SPIT:
                    return new STATUS_CorrosiveAcid(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.ENERGY_OVER_TIME:
                    return new STATUS_EnergyOverTime(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESPAWN:
                    return new STATUS_Respawn(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SLOW:
                    return new STATUS_Slow(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.FIRE:
                    return new STATUS_Fire(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.THORNS:
                    return new STATUS_Thorns(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MOVE_SPEED:
                    return new STATUS_MoveSpeed(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MELEE_SPEED:
                    return new STATUS_MeleeSpeed(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MAX_ENERGY:
                    return new STATUS_MaxEnergy(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MAX_HEALTH:
                    return new STATUS_MaxHealth(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MOVEMENT_STAMINA_COST:
                    return new STATUS_MovementStaminaCost(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MELEE_STAMINA_COST:
                    return new STATUS_MeleeStaminaCost(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MAX_STAMINA:
                    return new STATUS_MaxStamina(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SOLAR_CHARGE:
                    return new STATUS_SolarCharge(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.REDUCE_FALL_DAMAGE:
                    return new STATUS_ReduceFallDamage(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.CHARGE_ON_STEP:
                    return new STATUS_ChargeOnStep(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.STATIC_CAPACITOR:
                    return new STATUS_StaticCapacitor(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.ARMORED:
                    return new STATUS_Armored(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RANGED_ACCURACY:
                    return new STATUS_RangedAccuracy(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.ANTGOO:
                    return new STATUS_AntGoo(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.STINKY:
                    return new STATUS_Stinky(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_FIRE:
                    return new STATUS_ResistFire(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_FIRE_PERCENT:
                    return new STATUS_ResistFirePercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_CORROSIVE_PERCENT:
                    return new STATUS_ResistCorrosiveAcidPercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.HUD_MOB_HEALTH:
                    return new STATUS_ShowMobHealth(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.XENOLITH:
                    return new STATUS_Xenolith(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.HARD_LIKE_ROCK:
                    return new STATUS_HardLikeRock(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.JUMP_HEIGHT:
                    return new STATUS_JumpHeight(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.TRAJECTORY_COMPUTER:
                    return new STATUS_TrajectoryComputer(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.THROW_POWER:
                    return new STATUS_ThrowPower(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.OPTICAL_CAMO:
                    return new STATUS_OpticalCamo(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.PROJECTILE_REPULSOR:
                    return new STATUS_ProjectileDeflector(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.XENITE_INFUSED:
                    return new STATUS_XeniteInfused(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.CALM:
                    return new STATUS_Calm(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.FREEZE:
                    return new STATUS_Freeze(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.XENOID_IMPORTANT:
                    return new STATUS_XenoidImportant(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_SULFUR_GAS_PERCENT:
                    return new STATUS_ResistSulfurGasPercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SOUL_DRAIN:
                    return new STATUS_SoulDrain(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SOUL_EFFECT:
                    return new STATUS_SoulEffect(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.BLEED:
                    return new STATUS_Bleed(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.BIOREACTOR:
                    return new STATUS_BioReactor(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.FULLNESS_DRAIN_MULTIPLIER:
                    return new STATUS_FullnessDrainMultiplier(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.DUGLETTE_POISON:
                    return new STATUS_DuglettePoison(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.STUN:
                    return new STATUS_Stun(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.LIGHT_AURA:
                    return new STATUS_LightAura(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_BLEED:
                    return new STATUS_ResistBleedPercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SPELL_DAMAGE:
                    return new STATUS_SpellDamage(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SPELL_COST:
                    return new STATUS_SpellCost(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                // The three melee tiers share one class, and the effectType passed in tells the
                // tiers apart. The ranged tiers below work the same way.
                case StatusEffectType.SLIGHT_MELEE_DAMAGE:
                case StatusEffectType.MEDIUM_MELEE_DAMAGE:
                case StatusEffectType.GREAT_MELEE_DAMAGE:
                    return new STATUS_MeleeDamage(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.MELEE_DAMAGE_PERCENT:
                    return new STATUS_MeleeDamagePercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.SLIGHT_RANGED_DAMAGE:
                case StatusEffectType.MEDIUM_RANGED_DAMAGE:
                case StatusEffectType.GREAT_RANGED_DAMAGE:
                    return new STATUS_RangedDamage(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.REDUCE_HEALTH_REGEN:
                    return new STATUS_ReduceHealthOverTime(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.THE_HUNGER:
                    return new STATUS_TheHunger(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_POISON_PERCENT:
                    return new STATUS_ResistPoisonPercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.VULNERABILITY:
                    return new STATUS_Vulnerability(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.PROTECTION:
                    return new STATUS_Protection(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.POISON:
                    return new STATUS_Poison(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.DODGE_SPEED:
                    return new STATUS_DodgeSpeed(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RESIST_XENITE_PERCENT:
                    return new STATUS_ResistXeitePercent(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.CHARGE_ALIEN_ENERGY:
                    return new STATUS_XeniteEnergyRegen(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.CURE:
                    return new STATUS_Cure(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.RIDICULOUSLY_FULL:
                    return new Status_RidiculouslyFull(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.PARASITE_PHASE_ONE:
                    return new STATUS_ParasitePhaseOne(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                case StatusEffectType.IMPROVED_WELL_FED:
                    return new STATUS_ImprovedWellFed(affectedLivingEntity, effectType, duration, intensity, stacks, fromArmor);
                // Types with no template and no case here return null, including NULL and any type
                // not listed above. Callers must check for null before using the result.
                default:
                    return null;
            }
        }
    }
}
