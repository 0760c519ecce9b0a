/*
 * Defines flint as a stackable throwable that is tagged for the excavator and deals a fixed 3
 * damage to mobs.
 */
using SignsOfLife.Entities.Items.HeldItems.Throwables;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Items.Materials.MetalIngots
{
    internal class MaterialFlint : Throwable
    {
        public MaterialFlint() 
            : base ("flint")
        {
            Name = "Flint";
            Description = "A hard rough stone.";
            NewInventoryItemType = InventoryItemType.FLINT;
            Stackable = true;
            AutoOrganizeString = "excavator";
            MinDamage = 3;
            MaxDamage = 3;
            _hitsMobs = true;
        }
        /// <summary>
        /// On contact, the base hit handling runs first. If the flint was thrown, it then clears
        /// the thrown and spin flags, deals MinDamage of physical damage credited to the player,
        /// and calls the base Collided with tile (-1,-1) and BoxSide.BOTTOM.
        /// </summary>
        protected override void HitLivingEntity(LivingEntity livingEntity)
        {
            base.HitLivingEntity(livingEntity);
            // Clearing _thrown before dealing damage means a repeat call skips this block unless
            // something sets _thrown again.
            if (_thrown)
            {
                _thrown = false;
                _itsSpinnin = false;
                livingEntity.DamagedByDirectDamage(SpaceGame._playerEntity, 1f, CurGlobalCenter, MinDamage, DamageType.PHYSICAL, null, null, 0f);
                base.Collided(new IntPoint(-1,-1), BoxSide.BOTTOM, _lastVel, CurGlobalCenter);
            }
        }
    }
}
