using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A soft sac creature that hangs from the ceiling and sways; it does nothing but burst when
    /// killed.
    /// </summary>
    class Pindlebag : SimpleRiggedMob
    {
        public Pindlebag()
            : base("Pindlebag", 30, 40, 0f)
        {
            _livingEntityType = LivingEntityType.PINDLEBAG;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Pindlebag/pindlebag_idle"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Pindlebag/pindlebag_die"));
            StartIdle();
            _wanderAttackRange = -1f;
            fp = 0f;
            _canShoveAround = false;
            HasFallDamage = false;
            BloodColor = new Color(204, 153, 153);
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.PLANT_FIBER, 1, 3, 1f);
        }
    }
}
