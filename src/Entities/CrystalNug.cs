/*
 * Defines a passive creature whose host-side AI draws weighted random pastimes or runs from a set
 * Target. Update skips everything once Dying, and runs the AI only on the host when PooBrain is
 * off. PerformActionHelper adds the play and sleep actions on top of the base ones, and StartDeath
 * starts the DIE action.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Entities.Mobs.Actions;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities
{
    /// <summary>
    /// A harmless crystal creature that wanders, plays and sleeps, and runs off when hurt.
    /// </summary>
    class CrystalNug : RiggedMob
    {
        /// <summary>
        /// Chains to the full constructor with the default size of 24 by 30 and a jump height of 0.
        /// </summary>
        public CrystalNug()
            : this("Crystal Nug", 24, 30, 0)
        {
        }

        public CrystalNug(string name, int width, int height, float jumpHeight)
            : base(name, width, height, jumpHeight)
        {
            // LoadAnimations is virtual and called from this constructor, so a subclass override
            // runs before that subclass's own constructor body; it must not rely on fields set
            // there.
            _livingEntityType = LivingEntityType.CRYSTAL_NUG;
            LoadAnimations();
            StartAnimation("idle");
            PlayPersistentAnimation("idle", 0.25f);
            // The offset is moved by half the width and the full height; for the default 24 by 30
            // that is 12 and 30, and an odd width such as 25 gives 12.
            _animationOffsetX += width / 2;
            _animationOffsetY += height;
            fp = 0.3f;
            fo = 1.2f;
            HostileToPlayer = false;
            // Each action is tagged "idle", the same tag UpdateWithAI passes to GetRandomAction,
            // so these five form the pool it draws from; play always lasts 2000 ms and sleep 4000
            // to 8000 ms.
            AddRandomAction(LivingEntityAction.IDLE, 2f, 1000, 3000, "idle");
            AddRandomAction(LivingEntityAction.WALK_LEFT, 1f, 1000, 3000, "idle");
            AddRandomAction(LivingEntityAction.WALK_RIGHT, 1f, 1000, 3000, "idle");
            AddRandomAction(LivingEntityAction.PLAY, 0.5f, 2000, 2000, "idle");
            AddRandomAction(LivingEntityAction.SLEEP, 0.5f, 4000, 8000, "idle");
        }

        /// <summary>Adds the five animations: idle, walk, play, sleep and die.</summary>
        protected virtual void LoadAnimations()
        {
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_walk"));
            AddAnimation("play", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_play"));
            AddAnimation("sleep", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_sleep"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/CrystalNug/crystal_nugger_death"));
        }

        public override void Update(GameTime gameTime, Map map)
        {
            base.Update(gameTime, map);
            if (Dying)
                return;
            // Awareness is updated on every peer, but only the host makes AI decisions.
            UpdateAwareness(gameTime);
            if (NetworkUtils.IsHost && !PooBrain)
                UpdateWithAI(gameTime);
        }

        /// <summary>Picks a random pastime; once hurt it runs from whoever hurt it.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            // Nothing new is chosen until fn reaches fm, so the current action runs its full
            // length.
            if (fn < fm)
                return;

            // The nug runs away from a valid Target within ViewRange: with the Target at x 500 and
            // the nug at 300 it runs left for 1000 to 2000 ms.
            if (Target != null && TargetStillValid(Target) && GeomUtils.isWithin(Target.CurGlobalCenter, CurGlobalCenter, ViewRange))
            {
                PerformAction(Target.CurGlobalCenter.X > CurGlobalCenter.X ? LivingEntityAction.RUN_LEFT : LivingEntityAction.RUN_RIGHT, 1000, 2000);
                return;
            }
            // Any Target that is invalid or out of view is dropped here, so the next decision is a
            // random pastime.
            Target = null;
            RandomAction action = GetRandomAction("idle");
            // GetRandomAction can return null, and then no action is started.
            if (action != null)
                PerformAction(action.LivingEntityAction, action.MinDurationMS, action.MaxDurationMS);
        }

        /// <summary>
        /// Play and sleep stop movement and loop their own animation; every other action goes to
        /// the base class.
        /// </summary>
        protected override void PerformActionHelper(LivingEntityAction livingEntityAction)
        {
            switch (livingEntityAction)
            {
                case LivingEntityAction.PLAY:
                    isMoving = false;
                    PlayPersistentAnimation("play", 0.25f);
                    break;
                case LivingEntityAction.SLEEP:
                    isMoving = false;
                    PlayPersistentAnimation("sleep", 0.25f);
                    break;
                default:
                    base.PerformActionHelper(livingEntityAction);
                    break;
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.XENITE_CRYSTALFORM, 1, 2, 1f);
        }

        protected override void StartDeath()
        {
            base.StartDeath();
            // DIE is started with zero durations, and PerformActionHelper hands it on to the base
            // class.
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
