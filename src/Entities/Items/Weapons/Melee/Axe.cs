/*
 * Adds plant chopping to a melee swing. While collisions are on, each nearby Spriter plant that
 * the swept collision points cross takes MaxDamage once per swing and plays a chop sound, and then
 * the base tile check runs. The list of chopped plants is emptied whenever a new weapon action
 * starts.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.HeldItems;
using SignsOfLife.Flora;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Items.Weapons.Melee
{
    /// <summary>
    /// A bladed swing that also chops the trees and plants its edge passes through (once per
    /// swing each).
    /// </summary>
    abstract class Axe : MeleeWeapon
    {
        List<SpriterPlant> _choppedThisSwing = new List<SpriterPlant>();

        public Axe(string itemName, string itemTextureName, string heldTextureName, string collisionBoneName) : base(itemName, itemTextureName, collisionBoneName)
        {
            IsBladed = true;
            // Loads axe_hold, axe_idle, axe_combo_1 and axe_combo_2 from the axe folder, and takes
            // the held sprite from axeDict.
            LoadSwingAnimationSet("Animations/Weapons/Melee/Axe/", "axe", heldTextureName, itemName);
        }

        protected override void PerformWeaponAction(PlayerEntity playerEntity, WeaponAction weaponAction, float transitionTime = 0.25f)
        {
            _choppedThisSwing.Clear();
            base.PerformWeaponAction(playerEntity, weaponAction, transitionTime);
        }

        protected override void checkTileCollisions(PlayerEntity playerEntity, Map map, List<Vector2> curGlobalCollisionPoints, List<Vector2> lastGlobalCollisonPoints)
        {
            if (playerEntity.CurChunk != null)
            {
                foreach (SpriterPlant spriterPlant in playerEntity.CurChunk.NearbySpriterPlants)
                {
                    // Keeps a plant from being chopped on every frame that the blade stays inside
                    // it.
                    if (_choppedThisSwing.Contains(spriterPlant))
                    {
                        continue;
                    }
                    Vector2? hitPoint = FindSweepHit(curGlobalCollisionPoints, lastGlobalCollisonPoints, point => spriterPlant.IsAtPoint(new Vector2(point.X, point.Y)));
                    if (hitPoint.HasValue)
                    {
                        _choppedThisSwing.Add(spriterPlant);
                        // Plants always take the full MaxDamage, not a random roll.
                        spriterPlant.Damage(this, MaxDamage);
                        AudioHandler.PlayPositionalSoundFX("axe_chop", hitPoint.Value);
                    }
                }
            }
            // Runs after the plants, so a swing that ends on a block still chops the plants it
            // crossed in this frame.
            base.checkTileCollisions(playerEntity, map, curGlobalCollisionPoints, lastGlobalCollisonPoints);
        }
    }
}
