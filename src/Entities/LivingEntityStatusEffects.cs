/*
 * Holds the sum of a living entity's status-effect modifiers, along with a few values that last
 * across frames. Reset brings the per-frame fields back to neutral, counts the millisecond timers
 * down and prunes dead goo strands. ApplyGrowth then reads ParasiteGrowthPerSecond. That rate is
 * zero straight after Reset, so ApplyGrowth only grows the parasite if an effect has set the rate
 * again in the same frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.StatusEffects;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// The modifiers that a living entity's status effects add up to. The per-frame values are
    /// put back to neutral before the effects run each frame, so they hold only while the effect
    /// that sets them lasts.
    /// </summary>
    class LivingEntityStatusEffects
    {
        // Additive values (neutral 0)
        public float Protection;
        public float Armored;
        public float FireResist;
        public float FireResistPercent;
        public float CorrosiveResistPercent;
        public float PoisonGasResistPercent;
        public float PoisonResistPercent;
        public float XeniteResistPercent;
        public float BleedResistPercent;
        public float MaxHealthMod;
        public float MaxEnergyMod;
        public float MaxStaminaMod;
        public float EnergyRegenAdditive;
        public float HealthRegenReduction;
        public float MeleeDamageBonus;
        public float RangedDamageBonus;
        public float ChargeOnStep;
        public float StaticCapacitorIntensity;
        public float ParasiteGrowthPerSecond;
        public bool LightAura;
        public bool XeniteInfused;

        // Multipliers (neutral 1)
        public float Vulnerability = 1f;
        public float SpeedMod = 1f;
        public float MeleeSpeedMod = 1f;
        public float MeleeDamagePercent = 1f;
        public float ThrowPowerModifier = 1f;
        public float SoulDrainMod = 1f;
        public float SoulEffectMod = 1f;
        public float SpellCost = 1f;
        public float SpellDamage = 1f;
        public float DodgeSpeedMod = 1f;
        public float JumpHeightModifier = 1f;
        public float AccuracyModifier = 1f;
        public float MeleeStaminaCostPercent = 1f;
        public float MovementStaminaCostPercent = 1f;
        public float FallDamageModifier = 1f;
        public float FullnessDrainMultiplier = 1f;
        public float WellFedModifier = 1f;
        public float SlowFactorThisFrame = 1f;

        // Lasting state
        public float _parasiteGrowthLevel;
        public bool steppedThisFrame;
        /// <summary>
        /// Each timer counts down in milliseconds in Reset and stops at zero.
        /// </summary>
        public int _hudMobHealthTime;
        public int _projectileRepulsorTime;
        public int _trajectoryComputerTime;
        /// <summary>
        /// Reset updates these strands every frame and drops the ones that report IsDead. Reset
        /// leaves the two lists below untouched.
        /// </summary>
        public List<AntGooStrand> _antGooStrands = new List<AntGooStrand>();
        public List<string> _antGooAttachBones = new List<string>();
        public List<Rectangle> _antGooAttachOffsetBounds = new List<Rectangle>();

        /// <summary>
        /// Puts the per-frame modifiers back to neutral and counts the effect timers down.
        /// </summary>
        public void Reset(GameTime gameTime)
        {
            // The cast truncates, so a 16.67 ms frame counts as 16 ms.
            int elapsedMS = (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            Protection = Armored = FireResist = FireResistPercent = CorrosiveResistPercent = 0f;
            PoisonGasResistPercent = PoisonResistPercent = XeniteResistPercent = BleedResistPercent = 0f;
            MaxHealthMod = MaxEnergyMod = MaxStaminaMod = EnergyRegenAdditive = HealthRegenReduction = 0f;
            MeleeDamageBonus = RangedDamageBonus = ChargeOnStep = StaticCapacitorIntensity = ParasiteGrowthPerSecond = 0f;
            LightAura = XeniteInfused = false;

            Vulnerability = SpeedMod = MeleeSpeedMod = MeleeDamagePercent = ThrowPowerModifier = 1f;
            SoulDrainMod = SoulEffectMod = SpellCost = SpellDamage = DodgeSpeedMod = 1f;
            JumpHeightModifier = AccuracyModifier = MeleeStaminaCostPercent = MovementStaminaCostPercent = 1f;
            FallDamageModifier = FullnessDrainMultiplier = WellFedModifier = SlowFactorThisFrame = 1f;

            steppedThisFrame = false;
            // With 100 ms left and 16 ms elapsed, the timer becomes 84. With 10 ms left it becomes
            // 0 instead of going negative.
            _hudMobHealthTime = _hudMobHealthTime > elapsedMS ? _hudMobHealthTime - elapsedMS : 0;
            _projectileRepulsorTime = _projectileRepulsorTime > elapsedMS ? _projectileRepulsorTime - elapsedMS : 0;
            _trajectoryComputerTime = _trajectoryComputerTime > elapsedMS ? _trajectoryComputerTime - elapsedMS : 0;

            foreach (AntGooStrand strand in _antGooStrands)
            {
                strand.Update(gameTime);
            }
            // Dead strands are removed after the loop, because changing a List during foreach
            // throws.
            _antGooStrands.RemoveAll(s => s.IsDead);
        }

        /// <summary>
        /// Grows a parasite by this frame's growth rate, up to full (1).
        /// </summary>
        public void ApplyGrowth(GameTime gameTime)
        {
            // A level that has already reached 1 is skipped, and so is a rate that is not
            // positive.
            if (ParasiteGrowthPerSecond > 0f && _parasiteGrowthLevel < 1f)
            {
                _parasiteGrowthLevel += ParasiteGrowthPerSecond * (float)gameTime.ElapsedGameTime.TotalSeconds;
                // At level 0.95 and rate 0.5 over 0.2 s, the level would reach 1.05, so it is
                // clamped to 1.
                if (_parasiteGrowthLevel > 1f)
                    _parasiteGrowthLevel = 1f;
            }
        }
    }
}
