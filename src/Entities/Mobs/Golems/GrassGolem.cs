/*
 * Sets up a grass-covered golem on top of MaterialGolem. The constructor names its sprites and
 * points every skeleton bone and the three emerge-effect bones at them. It then attaches five
 * weapon collision points to the golem_weapon bone and sets the tile type, the covering, full
 * health and the weapon flag. UnEquipWeapon undoes the weapon points, and GetBoneCritLevel marks
 * the eye and core bones.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Types;
using SignsOfLife.Utils;
using System.Collections.Generic;

namespace SignsOfLife.Entities.Mobs.Golems
{
    class GrassGolem : MaterialGolem
    {
        /// <summary>
        /// Scratch reference used while the points are built; after the constructor it refers to
        /// the last one added.
        /// </summary>
        BoneCollisionPoint weaponCollisionPoint;

        public GrassGolem() : base("Grass Golem")
        {
            _livingEntityType = LivingEntityType.GOLEM_GRASS;
            _golemHeadSpriteName = "golem_grass_head";
            _golemBodySpriteName = "golem_grass_body";
            _golemBackFootSpriteName = "golem_grass_footLeft";
            _golemFrontFootSpriteName = "golem_grass_footRight";
            _golemCoreSpriteName = "golem_grass_xenite";
            _golemFinger0SpriteName = "golem_grass_finger0";
            _golemFinger1SpriteName = "golem_grass_finger1";
            _golemFinger2SpriteName = "golem_grass_finger2";
            _golemHandSpriteName = "golem_grass_hand";

            // The back and front hand and finger bones share one sprite each, so both sides of the
            // body use the same art.
            _animationPlayer.AddBoneTextureOverride("golem_head", _golemHeadSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_body", _golemBodySpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_foot_left", _golemBackFootSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_foot_right", _golemFrontFootSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_xenite_core", _golemCoreSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger0_back", _golemFinger0SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger1_back", _golemFinger1SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger2_back", _golemFinger2SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger0_front", _golemFinger0SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger1_front", _golemFinger1SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger2_front", _golemFinger2SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_hand_back", _golemHandSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_hand_front", _golemHandSpriteName);

            //FX
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_left", "golem_grass_chunk_left");
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_center", "golem_grass_chunk_center");
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_right", "golem_grass_chunk_right");

            // weaponCollisionPoints
            weaponCollisionPoint = new BoneCollisionPoint();
            // Each point is a new object, so the list ends up with five separate points on the
            // same bone at different texture offsets.
            weaponCollisionPoint.BoneName = "golem_weapon";
            weaponCollisionPoint.CollisionPointTextureOffset = new Vector2(-28, 90);
            _weaponCollisionPoints.Add(weaponCollisionPoint);

            weaponCollisionPoint = new BoneCollisionPoint();
            weaponCollisionPoint.BoneName = "golem_weapon";
            weaponCollisionPoint.CollisionPointTextureOffset = new Vector2(-49, 108);
            _weaponCollisionPoints.Add(weaponCollisionPoint);

            weaponCollisionPoint = new BoneCollisionPoint();
            weaponCollisionPoint.BoneName = "golem_weapon";
            weaponCollisionPoint.CollisionPointTextureOffset = new Vector2(-17, 70);
            _weaponCollisionPoints.Add(weaponCollisionPoint);

            weaponCollisionPoint = new BoneCollisionPoint();
            weaponCollisionPoint.BoneName = "golem_weapon";
            weaponCollisionPoint.CollisionPointTextureOffset = new Vector2(-10, 47);
            _weaponCollisionPoints.Add(weaponCollisionPoint);

            weaponCollisionPoint = new BoneCollisionPoint();
            weaponCollisionPoint.BoneName = "golem_weapon";
            weaponCollisionPoint.CollisionPointTextureOffset = new Vector2(-38, 100);
            _weaponCollisionPoints.Add(weaponCollisionPoint);

            //GrassGolem
            _tileTypeID = 2;
            // Only this golem sets a covering; StoneGolem and XeniteGolem leave _coveringType as
            // the base sets it.
            _coveringType = CoveringType.GRASS;
            // Chained assignment: MaxHealth becomes 100 first, then Health takes the same value,
            // so the golem starts at full health.
            this.Health = this.MaxHealth = 100;
            // Marks the golem as armed, matching the points added above.
            this._hasWeapon = true;
        }
        /// <summary>
        /// Removes every weapon collision point, from both BoneCollisionPoints and
        /// _weaponCollisionPoints.
        /// </summary>
        public void UnEquipWeapon()
        {
            // Must run before Clear, which would drop the references needed to find these points;
            // a second call finds the list empty and removes nothing.
            foreach (BoneCollisionPoint point in _weaponCollisionPoints)
                this.BoneCollisionPoints.Remove(point);
            _weaponCollisionPoints.Clear();
        }

        //eyes (or the effect of the eyes..)
        protected override int GetBoneCritLevel(Demina.Bone bone, string boneName)
        {
            //eyes, core.. 
            if ((bone != null) && (bone.Name == _eyeString || bone.Name == _coreString))
            {
                // Returns -1 for a bone named like the eye or core string; every other bone, and a
                // null bone, gets 0. Only bone.Name decides the result, not boneName.
                return -1;
            }

            return 0;
        }

    }
}
