/*
 * Gun whose shots are paid from the holder's energy pool instead of ammo: the ammo checks compare
 * Energy with EnergyCostPerShot, the HUD ammo box is hidden, and the ammo string shows the cost of
 * one shot.
 */
namespace SignsOfLife.Entities.Items.HeldItems.Guns
{
    using SignsOfLife.Entities.Items.Weapons.Guns;
    using SignsOfLife.Entities.Items.Weapons.Guns.Projectiles;
    using SignsOfLife.Particles;
    using SignsOfLife.Utils;
    using Microsoft.Xna.Framework;

    internal class EnergyWeapon : SignsOfLife.Entities.HeldItems.Guns.Gun
    {
        public EnergyWeapon(string name, string gunItemTextureName) : base(name, gunItemTextureName)
        {
            this.AmmoBoxWidth = 50;
            this.DisplayHUDAmmo = false;
        }

        protected override bool HasAmmoInInventoryOrClip(PlayerEntity playerEntity)
        {
            // The gun counts as loaded when energy covers one shot. For example, Energy 10 with
            // cost 10 passes, and Energy 9 fails.
            if (playerEntity.Energy >= this.EnergyCostPerShot)
            {
                return true;
            }
            return false;
        }

        protected override bool AllowAttack(PlayerEntity playerEntity)
        {
            // Any entity other than the local player may always attack, so the energy gate applies
            // only to the local player.
            if (playerEntity != SpaceGame._playerEntity)
            {
                return true;
            }

            if (playerEntity.Energy >= this.EnergyCostPerShot)
            {
                return true;
            }

            return false;
        }

        protected void TakeEnergy(PlayerEntity playerEntity)
        {
            // Deducts one shot's cost from the holder's energy. The subtraction is not clamped.
            playerEntity.Energy -= this.EnergyCostPerShot;
        }

        public override string GetAmmoDisplayString()
        {
            return EnergyCostPerShot.ToString();
        }
    }
}
