/*
 * Defines a stationary hostile spike creature through constructor settings and a drop list.
 * Without a walk animation, and unable to be shoved or teleported, it relies on the inherited
 * attack within a 60 px range. Its ViewRange is 150 px.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A buried spike beast that never moves: it impales whatever steps within its reach.
    /// </summary>
    class Impaler : SimpleRiggedMob
    {
        public Impaler()
            : base("Impaler", 40, 40, 0f)
        {
            _livingEntityType = LivingEntityType.IMPALER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Impaler/impaler_idle"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Impaler/impaler_attack"));
            // Only idle, attack and die are loaded; there is no walk animation.
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Impaler/impaler_die"));
            StartIdle();
            _wanderAttackRange = 60f;
            fp = 0f;
            // It can be neither shoved nor teleported, so it stays where it was placed.
            _canShoveAround = false;
            CanBeTeleported = false;
            HostileToPlayer = true;
            // It watches only 150 px, not much beyond its 60 px attack range.
            ViewRange = 150f;
            AddBoneCollisionPoint("impaler_spike");
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.CHITINOUS_PLATE, 0, 1, 0.5f);
        }
    }
}
