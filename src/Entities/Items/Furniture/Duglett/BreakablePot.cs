/*
 * A clay pot furniture piece that breaks. A melee hit, any projectile hit, and a hard collision at
 * speed 9 or more each call Break, which only requests the SHATTER item action. DoItemAction does
 * the shattering, whether the action starts locally or comes with fromServer set. It plays the
 * break sound, throws shard gibs and marks the pot dead, and on the host it also removes the pot
 * from the map. A flag limits this to one shatter per pot.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Network;

namespace SignsOfLife.Entities.Items.Furniture.Duglett
{
    /// <summary>
    /// A clay pot that shatters when struck hard enough (a melee hit, a projectile or a hard
    /// landing), throwing shards and dropping what was inside.
    /// </summary>
    abstract class BreakablePot : FurnitureItem
    {
        /// <summary>
        /// Compared with the length of the impact velocity. Example: (6, 8) has length 10 and
        /// breaks the pot, while (3, 4) has length 5 and does not.
        /// </summary>
        const float BREAK_IMPACT_SPEED = 9f;

        /// <summary>
        /// Shard sprites and spread passed to EmitGibs; they are protected so subclasses can change
        /// them.
        /// </summary>
        protected List<string> _gibNames = new List<string>() { "duglette_pot_shard0", "duglette_pot_shard1", "duglette_pot_shard2" };
        protected float _gibAngleRange = (float)System.Math.PI / 2;
        protected float _minGibVelocity = 3;
        protected float _maxGibVelocity = 7;
        /// <summary>
        /// Set on the first SHATTER, so a repeated SHATTER action does nothing more.
        /// </summary>
        bool _broken;

        public BreakablePot(string itemSpriteName) : base(itemSpriteName)
        {
            Category = "furniture";
            CanBreak = true;
            CanHitWithMelee = true;
        }

        /// <summary>
        /// Any melee hit breaks the pot; pickPower is ignored.
        /// </summary>
        public override void Damage(Vector2 position, int pickPower)
        {
            Break();
        }

        public override void DamagedByProjectile(DynamicEntity entityDamager, Projectile projectile, Vector2 collisionPoint, DamageType damageType)
        {
            Break();
        }

        public override void CollidedHard(Utils.IntPoint collidedTileLoc, BoxSide collidedSide, Vector2 velocityAtImpact, Vector2 collisionPoint)
        {
            base.CollidedHard(collidedTileLoc, collidedSide, velocityAtImpact, collisionPoint);
            if (velocityAtImpact.Length() >= BREAK_IMPACT_SPEED)
            {
                Break();
            }
        }

        /// <summary>
        /// Shatters once, on every peer (through the SHATTER item action).
        /// </summary>
        public void Break()
        {
            // A pot that is already broken, or not in the world, ignores further hits.
            if (_broken || !IsInWorld)
            {
                return;
            }
            // Starts the action locally with fromServer false; the zero vector and zero int are
            // not used by SHATTER here.
            DoItemAction(ItemAction.SHATTER, false, Vector2.Zero, 0);
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            if (itemAction == ItemAction.SHATTER && !_broken)
            {
                _broken = true;
                AudioHandler.PlayPositionalSoundFX("pot_break", CurGlobalCenter);
                EmitGibs(_gibNames, _gibAngleRange, _minGibVelocity, _maxGibVelocity);
                IsDead = true;
                // Only the host removes the item from the world; other peers only mark it dead.
                if (NetworkUtils.IsHost && GetMap() != null)
                {
                    GetMap().RemoveItemFromWorld(this);
                }
            }
            // The base runs for every action, SHATTER included.
            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt, fromPlayer);
        }
    }
}
