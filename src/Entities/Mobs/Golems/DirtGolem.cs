/*
 * Gives a material golem a dirt look and sets which of its bones take critical hits. The
 * constructor first fills the sprite-name fields, then maps bones of the main animation player and
 * of the emerge-effect player onto those sprites. It also sets the particle effect path, the tile
 * type and a starting health of 100. GetBoneCritLevel returns -1 for the eye and core bones and 0
 * for every other bone.
 */
using Microsoft.Xna.Framework;
using SignsOfLife.Entities.Items;
using Demina;

namespace SignsOfLife.Entities.Mobs.Golems
{
    class DirtGolem : MaterialGolem
    {
        /// <summary>
        /// Both names are matched against Bone.Name in GetBoneCritLevel. They are protected static,
        /// so every instance and any subclass share them.
        /// </summary>
        protected static string _eyeString = "golem_eye";
        protected static string _coreString = "golem_xenite_core";

        public DirtGolem()
            : base("Dirt Golem")
        {
            _livingEntityType = LivingEntityType.GOLEM_DIRT;

            _golemHeadSpriteName = "golem_dirt_head";
            _golemBodySpriteName = "golem_dirt_body";
            _golemBackFootSpriteName = "golem_dirt_footLeft";
            _golemFrontFootSpriteName = "golem_dirt_footRight";
            _golemCoreSpriteName = "golem_dirt_xenite";
            _golemFinger0SpriteName = "golem_dirt_finger0";
            _golemFinger1SpriteName = "golem_dirt_finger1";
            _golemFinger2SpriteName = "golem_dirt_finger2";
            _golemHandSpriteName = "golem_dirt_hand";

            _animationPlayer.AddBoneTextureOverride("golem_head", _golemHeadSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_body", _golemBodySpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_foot_left", _golemBackFootSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_foot_right", _golemFrontFootSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_xenite_core", _golemCoreSpriteName);
            // The three finger sprites and the hand sprite are each mapped onto both the back and
            // front bones, so the two limbs draw the same textures.
            _animationPlayer.AddBoneTextureOverride("golem_finger0_back", _golemFinger0SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger1_back", _golemFinger1SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger2_back", _golemFinger2SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger0_front", _golemFinger0SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger1_front", _golemFinger1SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_finger2_front", _golemFinger2SpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_hand_back", _golemHandSpriteName);
            _animationPlayer.AddBoneTextureOverride("golem_hand_front", _golemHandSpriteName);

            // These overrides go on the effects player, not the body player, so they only change
            // the chunks drawn while the golem emerges.
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_left", "golem_dirt_chunk_left");
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_center", "golem_dirt_chunk_center");
            _fxAnimationPlayer.AddBoneTextureOverride("golem_emergeMaterial_right", "golem_dirt_chunk_right");

            _particleString = "ParticleEffects/golem_emerge_dirtChunks";

            _tileTypeID = 2;

            // Health and MaxHealth both start at 100, so the golem spawns at full health.
            Health = MaxHealth = 100;
        }

        /// <summary>
        /// Only bone.Name is compared; boneName is not read. A null bone, or any bone other than
        /// "golem_eye" or "golem_xenite_core", returns 0.
        /// </summary>
        protected override int GetBoneCritLevel(Bone bone, string boneName)
        {
            if (bone != null)
            {
                if( bone.Name == _eyeString || bone.Name == _coreString)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
