/*
 * Sets up a charging mob whose movement actions are rerouted. While it has a target, each walk
 * request becomes the run action of the same side, so the registered "run" animation takes over
 * from walking.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// A heavy beast that charges at full run once it has a target and gores what it reaches.
    /// </summary>
    class Hog : SimpleRiggedMob
    {
        public Hog()
            : base("Hog", 70, 45, 6f)
        {
            _livingEntityType = LivingEntityType.HOG;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Hog/hog_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Hog/hog_walk"));
            // The run animation is needed only by the run actions that PerformActionHelper
            // substitutes for walks.
            AddAnimation("run", ContentHandler.GetAnimation("Animations/Mobs/Hog/hog_run"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Hog/hog_attack"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Hog/hog_die"));
            StartIdle();
            _wanderAttackRange = 35f;
            fp = 0.4f;
            fo = 2.2f;
            HostileToPlayer = true;
            KnockbackMultiplier = 1.5f;
            // The tusk bone carries the hit point of its gore.
            AddBoneCollisionPoint("hog_tusk");
        }

        /// <summary>Runs instead of walking while it has a target.</summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            // Only walks are rewritten: a WALK_LEFT with a target becomes RUN_LEFT. Idles, attacks
            // and any action without a target pass through unchanged to the base helper.
            if (Target != null && livingEntityAction == LivingEntityAction.WALK_LEFT)
                livingEntityAction = LivingEntityAction.RUN_LEFT;
            else if (Target != null && livingEntityAction == LivingEntityAction.WALK_RIGHT)
                livingEntityAction = LivingEntityAction.RUN_RIGHT;
            base.PerformActionHelper(livingEntityAction);
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.RAW_RED_MEAT, 1, 2, 1f);
            AddDrop(InventoryItemType.HIDE, 0, 1, 1f);
        }
    }
}
