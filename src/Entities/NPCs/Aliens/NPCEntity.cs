/*
 * Sets up a humanoid mob on the human rig and draws it sprite by sprite. The constructor loads the
 * rig's clips and a default skin, and SetSkin turns gender and colour into the body texture-name
 * fields. DrawInWorld then paints those sprites bone by bone, with the worn pieces layered between
 * them. DrawSkin reads the animation player's current keyframe and bone transforms, so each frame
 * shows whatever clip the base mob logic last started.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Armor;
using SignsOfLife.Entities.Items.Armor.Clothing;
using SignsOfLife.Entities.Mobs;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.NPCs.Aliens
{
    /// <summary>
    /// A human NPC on the player's rig, in the player's skin sprites and wearing the same armour
    /// and clothing pieces a player can. It wanders peaceably and fights back when attacked.
    /// </summary>
    class NPCEntity : RiggedMob
    {
        /// <summary>
        /// Only SetSkin reads this, so changing it afterwards leaves the body sprites as they were
        /// until SetSkin is called again.
        /// </summary>
        public PlayerGender PlayerGender = PlayerGender.MALE;

        /// <summary>
        /// Any worn slot may be null, and DrawInWorld skips an empty one through its
        /// null-conditional calls.
        /// </summary>
        public HelmetArmor Helmet;
        public TorsoArmor Torso;
        public ArmArmor Arms;
        public GloveArmor Gloves;
        public LegArmor Legs;
        public BootArmor Boots;
        public BackArmor Back;
        public HatClothing Hat;
        public ShirtClothing Shirt;
        public PantsClothing Pants;

        private const string ANIMATION_PATH = "Animations/HumanMale/humanMale_";
        private const string TEXTURE_DICTIONARY_PATH = "Animations/HumanMale/humanMale_Dict";

        public NPCEntity()
            : base("Human", 37, 112, 10f)
        {
            _livingEntityType = LivingEntityType.NPC_HUMAN;
            AddAnimation("idle", ContentHandler.GetAnimation(ANIMATION_PATH + "idle"));
            AddAnimation("walk", ContentHandler.GetAnimation(ANIMATION_PATH + "walk"));
            AddAnimation("run", ContentHandler.GetAnimation(ANIMATION_PATH + "run"));
            // The rig's "attack" and "die" keys are bound to the kick and faceplant clips, so code
            // that asks for those keys plays these clips.
            AddAnimation("attack", ContentHandler.GetAnimation(ANIMATION_PATH + "kick"));
            AddAnimation("die", ContentHandler.GetAnimation(ANIMATION_PATH + "faceplant"));
            // Idle is both started and played as the persistent clip, so a current animation
            // exists from the start and DrawInWorld's empty-name guard does not skip the first
            // frames.
            StartAnimation("idle");
            PlayPersistentAnimation("idle", _defaultTransitionTime);
            // DrawInWorld adds these offsets to DisplayPos to place the rig origin, 18 px right
            // and 56 px down.
            _animationOffsetX += 18;
            _animationOffsetY += 56;
            _wanderAttackRange = 40f;
            fp = 0.35f;
            HostileToPlayer = false;
            AddBoneCollisionPoint(_frontFootBoneName);
            // This runs while PlayerGender still has its MALE default, so a new NPC gets the male
            // tan set until SetSkin is called again.
            SetSkin("tan");
        }

        /// <summary>Picks the body sprites of the player texture dictionary for a skin colour.</summary>
        public void SetSkin(string colorName)
        {
            // For example, FEMALE with "tan" gives "female_head_tan", "female_neck_tan" and so on.
            // A name that is not in the texture dictionary is skipped at draw time without an
            // error.
            string gender = PlayerGender == PlayerGender.MALE ? "male" : "female";
            _curHeadTextureName = gender + "_head_" + colorName;
            _curNeckTextureName = gender + "_neck_" + colorName;
            _curTorsoTextureName = gender + "_torso_" + colorName;
            _curPelvisTextureName = gender + "_pelvis_" + colorName;
            _curUpperarmTextureName = gender + "_upperarm_" + colorName;
            _curForearmTextureName = gender + "_forearm_" + colorName;
            _curHandTextureName = gender + "_hand_" + colorName;
            _curThighTextureName = gender + "_thigh_" + colorName;
            _curLowerlegTextureName = gender + "_lowerleg_" + colorName;
            _curFootTextureName = gender + "_foot_" + colorName;
        }

        /// <summary>
        /// Draws the body back to front, each part followed by what is worn over it, in the
        /// rig's own space (mirrored when facing right).
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            // Nothing is drawn once the mob is dead, or while no clip is current.
            if (IsDead || string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
                return;

            TextureDictionary dictionary = ContentHandler.getTextureDictionary(TEXTURE_DICTIONARY_PATH);
            Animation animation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];
            // The map supplies a horizontal loop offset for this entity; without a map the offset
            // is 0.
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            Vector2 position = new Vector2(offsetX + DisplayPos.X + _animationOffsetX, DisplayPos.Y + _animationOffsetY);

            // The matrices apply left to right. The mirror scale flips the rig about its own
            // origin before it is moved to the screen position and through the camera, so facing
            // right flips the rig in place. Deferred sorting draws in call order, so each later
            // call below paints over the earlier ones.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null,
                Matrix.CreateScale(IsRigMirrored() ? -1 : 1, 1, 1) * Matrix.CreateTranslation(position.X, position.Y, 0f) * SpaceGame.GetCamera().get_transformation());

            // The back arm comes first because it sits furthest behind; its sleeve, armour and
            // glove follow so they cover it.
            DrawSkin(spriteBatch, dictionary, animation, _backUpperArmBoneName, _curUpperarmTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _backForearmBoneName, _curForearmTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _backHandBoneName, _curHandTextureName);
            Shirt?.DrawBackArm(spriteBatch, this, _animationPlayer, animation);
            Arms?.DrawBackArm(spriteBatch, this, _animationPlayer, animation);
            Gloves?.DrawBackGlove(spriteBatch, this, _animationPlayer, animation);

            DrawSkin(spriteBatch, dictionary, animation, _backThighBoneName, _curThighTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _backLowerLegBoneName, _curLowerlegTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _backFootBoneName, _curFootTextureName);
            Pants?.DrawBackLeg(spriteBatch, this, animation);
            Legs?.DrawBackLeg(spriteBatch, this, animation);
            Boots?.DrawBackBoot(spriteBatch, this, animation);
            Back?.DrawBack(spriteBatch, this, animation);

            // The body and head skins go down before the clothing and armour on them, so the hat
            // and helmet end up on top of this group.
            DrawSkin(spriteBatch, dictionary, animation, _pelvisBoneName, _curPelvisTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _ribcageBoneName, _curTorsoTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _neckBoneName, _curNeckTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _headBoneName, _curHeadTextureName);
            Pants?.DrawPelvis(spriteBatch, this, animation);
            Legs?.DrawPelvis(spriteBatch, this, animation);
            Shirt?.DrawTorso(spriteBatch, this, animation);
            Torso?.DrawTorso(spriteBatch, this, animation);
            Helmet?.DrawHelmet(spriteBatch, this, animation);
            Hat?.DrawHat(spriteBatch, this, animation);

            // The front leg and front arm are drawn last so they overlap the torso and whatever
            // covers it.
            DrawSkin(spriteBatch, dictionary, animation, _frontThighBoneName, _curThighTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _frontLowerLegBoneName, _curLowerlegTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _frontFootBoneName, _curFootTextureName);
            Pants?.DrawFrontLeg(spriteBatch, this, animation);
            Legs?.DrawFrontLeg(spriteBatch, this, animation);
            Boots?.DrawFrontBoot(spriteBatch, this, animation);

            DrawSkin(spriteBatch, dictionary, animation, _frontUpperArmBoneName, _curUpperarmTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _frontForearmBoneName, _curForearmTextureName);
            DrawSkin(spriteBatch, dictionary, animation, _frontHandBoneName, _curHandTextureName);
            Shirt?.DrawFrontArm(spriteBatch, this, _animationPlayer, animation);
            Arms?.DrawFrontArm(spriteBatch, this, _animationPlayer, animation, false);
            Gloves?.DrawFrontGlove(spriteBatch, this, _animationPlayer, animation);

            spriteBatch.End();
        }

        /// <summary>
        /// Draws one body sprite on one bone. It takes the hidden and flip flags from the current
        /// keyframe, and position, rotation and scale from the player's bone transforms. It returns
        /// without drawing if the name, dictionary, texture key or bone is missing, or if the
        /// keyframe index is past the clip's end.
        /// </summary>
        private void DrawSkin(SpriteBatch spriteBatch, TextureDictionary dictionary, Animation animation, string boneName, string textureName)
        {
            if (textureName == null || dictionary == null || !dictionary.TextureCollection.ContainsKey(textureName))
                return;
            int boneIndex = _animationPlayer.GetBoneTransformIndex(boneName);
            if (boneIndex < 0 || _animationPlayer.CurrentKeyframeIndex >= animation.Keyframes.Count)
                return;
            Bone bone = animation.Keyframes[_animationPlayer.CurrentKeyframeIndex].Bones[boneIndex];
            if (bone.Hidden)
                return;
            BoneTransformation transform = _animationPlayer.BoneTransformations[boneIndex];
            Vector2 scale = transform.Scale;
            // Flips are made by negating the scale rather than by SpriteEffects. A transform scale
            // of (1, 1) with a horizontal flip draws at (-1, 1) around the texture's origin.
            if (bone.TextureFlipHorizontal) scale.X *= -1;
            if (bone.TextureFlipVertical) scale.Y *= -1;
            TextureBounds bounds = dictionary.TextureCollection[textureName];
            spriteBatch.Draw(dictionary.Texture, transform.Position, bounds.Location, _drawColor, transform.Rotation, bounds.Origin, scale, SpriteEffects.None, 0f);
        }

        protected override void StartDeath()
        {
            // Base death handling runs before the DIE action is requested.
            base.StartDeath();
            PerformAction(LivingEntityAction.DIE, 0, 0);
        }
    }
}
