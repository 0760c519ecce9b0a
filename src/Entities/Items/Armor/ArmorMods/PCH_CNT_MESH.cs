namespace SignsOfLife.Entities.Items.Armor.ArmorMods
{
    /// <summary>
    /// Carbon nanotube mesh weave: each patched piece adds this to both its percent (whole
    /// percent) and its flat damage reduction.
    /// </summary>
    static class PCH_CNT_MESH
    {
        public const float ArmorIncrease = 2f;
    }
}
