/*
 * World tuning: one battery drain modifier, -1 until assigned.
 */
namespace SignsOfLife.ConfigFiles
{
    internal class WorldConfig
    {
        public float BatteryDrainModifier { get; set; } = -1;
    }
}
