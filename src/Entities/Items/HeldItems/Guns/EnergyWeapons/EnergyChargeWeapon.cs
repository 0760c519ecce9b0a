/*
 * PrimaryAttackStart resets the charge. Each PrimaryAttackUpdate adds the elapsed milliseconds
 * while energy can be drained, up to MAX_CHARGE_MS. PrimaryAttackStop turns the charge into a
 * fraction from 0 to 1. For the local player, if that fraction is above 0.1, it adds an energy
 * projectile aimed from the wrist at the cursor and passes it 0.5 + charge.
 */
using System;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Maps;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.HeldItems.Guns.EnergyWeapons
{
    /// <summary>
    /// The charge shot an energy glove lends its wearer: holding the primary attack charges it
    /// (draining energy), releasing fires an energy ball whose damage grows with the charge.
    /// </summary>
    class EnergyChargeWeapon : HeldItem
    {
        const double MAX_CHARGE_MS = 1500;
        const float ENERGY_PER_SECOND = 20f;
        const float SHOT_SPEED = 12f;

        double _chargeTimeMS;
        bool _charging;

        public EnergyChargeWeapon() : base("energy_glove")
        {
            Name = "Energy Charge";
            Description = "Gather energy in your glove and let it go.";
            Category = "Ranged";
            NewInventoryItemType = InventoryItemType.ENERGY_CHARGE_WEAPON;
            _canEquip = false;
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStart(playerEntity);
            _charging = true;
            _chargeTimeMS = 0;
        }

        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.PrimaryAttackUpdate(gameTime, playerEntity);
            // Once the charge is full, no more energy is drained while the button is held.
            if (!_charging || _chargeTimeMS >= MAX_CHARGE_MS)
            {
                return;
            }
            // If the drain fails, the charge simply stops growing; it is not lost.
            if (AttemptDrainContinuousEnergy(gameTime, ENERGY_PER_SECOND))
            {
                _chargeTimeMS = Math.Min(MAX_CHARGE_MS, _chargeTimeMS + gameTime.ElapsedGameTime.TotalMilliseconds);
            }
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
            base.PrimaryAttackStop(playerEntity);
            if (!_charging)
            {
                return;
            }
            _charging = false;
            // For example, 750 ms gives 0.5, so the projectile receives 1.0. A full charge of 1500
            // ms gives 1.5.
            float charge = (float)(_chargeTimeMS / MAX_CHARGE_MS);
            _chargeTimeMS = 0;
            // A charge of 10% or less, up to 150 ms, fires nothing. The energy drained for it is
            // not refunded.
            if (charge <= 0.1f || playerEntity != SpaceGame._playerEntity || playerEntity._map == null)
            {
                return;
            }
            // This uses the same fallback from wrist to player centre as MegTool.GetWristPosition.
            Vector2 start = playerEntity._laserGlobalCenter == Vector2.Zero ? playerEntity.CurGlobalCenter : playerEntity._laserGlobalCenter;
            Vector2 direction = GetMouseGlobalPosition(playerEntity._map) - start;
            if (direction == Vector2.Zero)
            {
                return;
            }
            direction.Normalize();
            // The projectile's rotation is the direction's angle in radians, from Atan2.
            float rotation = (float)Math.Atan2(direction.Y, direction.X);
            EntityHandler.AddTopProjectile(playerEntity._map, new EnergyChargeProjectile(start.X, start.Y, 8, 8, rotation, playerEntity, direction * SHOT_SPEED, 0.5f + charge));
            AudioHandler.PlayPositionalSoundFX("energy_glove_fire", start);
        }
    }
}
