namespace SignsOfLife.Entities.Items.Armor.ArmorMods
{
    /// <summary>
    /// Ceramic plate patch: each patched piece resists heat by this many percent.
    /// </summary>
    static class PCH_CeramicPlates
    {
        public const float HeatResistancePercent = 5f;
    }
}
