/*
 * Sets up a stone golem on MaterialGolem. The constructor names stone sprites and points the
 * skeleton bones and the three emerge-effect bones at them. It then sets tile type 3 and full
 * health of 100. Unlike GrassGolem, it adds no weapon collision points and sets no covering type.
 * GetBoneCritLevel gives the eye and core bones -1 and every other bone 0.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;
using SignsOfLife.Types;
using SignsOfLife.Utils;

namespace SignsOfLife.Entities.Mobs.Golems
{
    class StoneGolem : MaterialGolem
    {
        public StoneGolem() : base("Stone Golem")
        {
            _livingEntityType = LivingEntityType.GOLEM_STONE;
            _golemHeadSpriteName = "golem_stone_head";
            _golemBodySpriteName = "golem_stone_body";
            _golemBackFootSpriteName = "golem_stone_footLeft";
            _golemFrontFootSpriteName = "golem_stone_footRight";
            _golemCoreSpriteName = "golem_stone_xenite";
            _golemFinger0SpriteName = "golem_stone_finger0";
            _golemFinger1SpriteName = "golem_stone_finger1";
            _golemFinger2SpriteName = "golem_stone_finger2";
            _golemHandSpriteName = "golem_stone_hand";

            // Both hand bones and each front and back finger pair reuse one sprite, while the left
            // and right foot bones take the back and front foot sprites.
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
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_left", "golem_stone_chunk_left");
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_center", "golem_stone_chunk_center");
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_right", "golem_stone_chunk_right");

            //StoneGolem
            _tileTypeID = 3;
            // MaxHealth is assigned first and Health copies it, so the golem spawns at full
            // health.
            this.Health = this.MaxHealth = 100;
        }
        //eyes (or the effect of the eyes..)
        protected override int GetBoneCritLevel(Demina.Bone bone, string boneName)
        {
            //eyes, core.. 
            if ((bone != null) && (bone.Name == _eyeString || bone.Name == _coreString))
            {
                // Matches bone.Name against both strings; a null bone falls through to 0, and
                // boneName plays no part.
                return -1;
            }

            return 0;
        }

    }
}
