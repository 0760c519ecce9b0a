using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items.HeldItems;
using SignsOfLife.Utils;

namespace SignsOfLife.Prefabs.StaticPrefabs
{
    /// <summary>
    /// Charging station with a battery compartment. While switched on it moves charge from the
    /// battery in its compartment into the battery of a player standing at it.
    /// </summary>
    class SP_ChargingStation : RiggedStaticPrefab
    {
        private const float CHARGE_PER_SECOND = 10f;
        private const float CHARGE_RANGE = 96f;

        private static int[,] _tileData = new int[3, 2] { { 0, 0 }, { 0, 0 }, { 999, 999 } };

        public SP_ChargingStation() : base("Charging Station", _tileData, StaticPrefabType.POWERED_CHARGING_STATION)
        {
            AddAnimations("Animations/Prefabs/StaticPrefabs/ChargingStation/charging_station_", "idle", "active");
            Pin(new PinnedPowerSocket(this), "charging_station_batteryCompartment");
            HasCursorOverride = true;
            State = "idle";
            Description = "A station that recharges the battery of anyone standing at it.";
            CodexCategory = "Human Technology";
        }

        public override void OnPowerStarted(object sender, EventArgs e)
        {
            SetState("active", true);
        }

        public override void OnPowerStopped(object sender, EventArgs e)
        {
            SetState("idle", true);
        }

        public override void OnPowerInterrupted(object sender, EventArgs e)
        {
            SetState("idle", true);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (State != "active" || SpaceGame._playerEntity == null || !GeomUtils.isWithin(SpaceGame._playerEntity.CurGlobalCenter, GlobalCenter, CHARGE_RANGE))
            {
                return;
            }
            NewBattery playerBattery = SpaceGame._playerEntity.Equipment.Battery as NewBattery;
            if (playerBattery == null || playerBattery.BatteryCharge >= playerBattery.BatteryCapacity)
            {
                return;
            }
            float charge = Math.Min(CHARGE_PER_SECOND * (float)gameTime.ElapsedGameTime.TotalSeconds, playerBattery.BatteryCapacity - playerBattery.BatteryCharge);
            if (_pinnedPowerSocket.HasPower(charge))
            {
                _pinnedPowerSocket.ConsumePower(charge);
                playerBattery.BatteryCharge += charge;
            }
        }
    }
}
