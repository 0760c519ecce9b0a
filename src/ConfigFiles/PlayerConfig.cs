/*
 * Player tuning numbers for health, stamina, energy, jumping and drain modifiers, held as settable
 * properties on the empty ConfigFile base with no logic of their own.
 */
namespace SignsOfLife.ConfigFiles
{
    internal class PlayerConfig : ConfigFile
    {
        public PlayerConfig()
        {

        }

        /// <summary>
        /// Every property starts at -1, so a value still at -1 has not been assigned; a real
        /// setting of -1 would look the same.
        /// </summary>
        public float BaseHealth { get; set; } = -1;
        public float BaseHealthRegenPerSecond { get; set; } = -1;
        public float BaseStamina { get; set; } = -1;
        public float BaseStaminaRegenPerSecond { get; set; } = -1;
        public float BaseShieldStaminaRegenPerSecond { get; set; } = -1;
        public float BaseShieldStaminaBlockCost { get; set; } = -1;
        public float BaseStaminaRecoveryThreshhold { get; set; } = -1;
        public float BaseEnergy { get; set; } = -1;
        public float BaseEnergyRegenPerSecond { get; set; } = -1;
        public float BasePoweredEnergyRegenPerSecond { get; set; } = -1;
        /// <summary>
        /// Alien energy is the one whole-number value; all other properties here are floats.
        /// </summary>
        public int BaseAlienEnergy { get; set; } = -1;
        public float BaseMinJumpHeight { get; set; } = -1;
        public float BaseMaxJumpHeight { get; set; } = -1;
        public float StaminaDrainPerSecond_Run { get; set; } = -1;
        public float StaminaDrain_Jump { get; set; } = -1;
        public float StaminaDrain_DodgeRoll { get; set; } = -1;
        public float StaminaDrain_BackJump { get; set; } = -1;
        public float StaminaExhaustTimeMS { get; set; } = -1;
        public float StaminaConsumptionRegenDelayMS { get; set; } = -1;
        public float StaminaDrainMeleeDefault { get; set; } = -1;
        public float StaminaDrainAimPerSecond { get; set; } = -1;
        /// <summary>
        /// BatteryDrainModifier also exists on WorldConfig; the two are separate properties.
        /// </summary>
        public float BatteryDrainModifier { get; set; } = -1;
        public float CapacitorDrainModifier { get; set; } = -1;
    }
}
