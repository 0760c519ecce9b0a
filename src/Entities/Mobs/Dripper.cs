/*
 * Sets up a mob that hangs from ceilings. Hang sets _hanging and plays the drip animation. While
 * that flag holds, the AI looks for a player below and lets go when it finds one; after that, only
 * the base AI drives it.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using SignsOfLife.Maps;
using SignsOfLife.Network;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs
{
    /// <summary>
    /// Clings to a ceiling until prey passes beneath, then drops on it and fights on the ground.
    /// </summary>
    class Dripper : SimpleRiggedMob
    {
        /// <summary>
        /// True from Hang until prey is found below. While it is true, UpdateWithAI adds nothing to
        /// the base logic except the watch for a player.
        /// </summary>
        private bool _hanging;

        public Dripper()
            : base("Dripper", 36, 36, 6f)
        {
            _livingEntityType = LivingEntityType.DRIPPER;
            AddAnimation("idle", ContentHandler.GetAnimation("Animations/Mobs/Dripper/dripper_idle"));
            AddAnimation("walk", ContentHandler.GetAnimation("Animations/Mobs/Dripper/dripper_walk"));
            AddAnimation("attack", ContentHandler.GetAnimation("Animations/Mobs/Dripper/dripper_attack"));
            AddAnimation("drip", ContentHandler.GetAnimation("Animations/Mobs/Dripper/dripper_drip"));
            AddAnimation("die", ContentHandler.GetAnimation("Animations/Mobs/Dripper/dripper_die"));
            StartIdle();
            _wanderAttackRange = 30f;
            HostileToPlayer = true;
            AddBoneCollisionPoint("dripper_body");
        }

        public override void Hang()
        {
            base.Hang();
            _hanging = true;
            PlayPersistentAnimation("drip", _defaultTransitionTime);
        }

        /// <summary>While hanging it waits for prey to pass below, then lets go.</summary>
        protected override void UpdateWithAI(GameTime gameTime)
        {
            base.UpdateWithAI(gameTime);
            if (!_hanging)
                return;
            fn = 0f;
            foreach (PlayerEntity player in _map.Players)
            {
                // A player counts when valid, lower than the dripper's centre, within 40 px
                // horizontally and in sight. A dripper at (500, 200) and a player at (530, 400)
                // give 30 < 40, so it drops.
                if (player.IsValidTarget() && player.CurGlobalCenter.Y > CurGlobalCenter.Y && System.Math.Abs(player.CurGlobalCenter.X - CurGlobalCenter.X) < 40f
                    && _map.IsLineOfSight(CurGlobalCenter, player.CurGlobalCenter, null, false))
                {
                    _hanging = false;
                    // Letting go resets the hanging rotation and returns to normal movement with
                    // that player as target. The break stops at the first matching player.
                    Rotation = 0f;
                    MovementState = MovementState.NORMAL;
                    Target = player;
                    PlayPersistentAnimation("idle", _defaultTransitionTime);
                    break;
                }
            }
        }

        protected override void InitializeDrops()
        {
            AddDrop(InventoryItemType.ANT_ICHOR, 0, 1, 0.5f);
        }
    }
}
