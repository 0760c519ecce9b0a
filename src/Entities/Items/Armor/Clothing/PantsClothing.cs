/*
 * Base class for pants items: it stores five male and five female texture names (pelvis plus back
 * and front thigh and lower leg), exposes them through overridden properties, puts the item in the
 * PANTS slot and draws the pieces onto an animated player or NPC skeleton. Each draw method picks
 * the male or female name by gender and hands it to DrawBone with the matching bone name. The
 * player overloads wrap drawing in a hue shader set-up and reset; the NPC overloads draw without
 * touching the shader.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor.Clothing
{
    class PantsClothing : LegArmorBase
    {
        /// <summary>
        /// Slot passed to the base constructor; equip and unequip use EquipSlot.PANTS directly.
        /// </summary>
        private static EquipSlot EQUIP_SLOT = EquipSlot.PANTS;


        /// <summary>
        /// Texture names used when the wearer's gender is MALE; passed by ref into DrawBone.
        /// </summary>
        private string _pelvisTextureName;
        private string _frontUpperlegTextureName;
        private string _backUpperlegTextureName;
        private string _frontLowerlegTextureName;
        private string _backLowerlegTextureName;

        /// <summary>
        /// Used for every gender other than MALE; the seven-argument constructor fills these with
        /// the male names.
        /// </summary>
        private string _femalePelvisTextureName;
        private string _femaleFrontUpperlegTextureName;
        private string _femaleBackUpperlegTextureName;
        private string _femaleFrontLowerlegTextureName;
        private string _femaleBackLowerlegTextureName;

        /// <summary>
        /// Short form for items with one texture set, taking pelvis, back thigh, back lower leg,
        /// front thigh and front lower leg in that order, so gender never changes what is drawn.
        /// </summary>
        public PantsClothing(string itemTextureName, string itemName,
            string pelvisTexturName, string backThighTextureName, string backLowerLegTextureName, string frontThighTextureName, string frontLowerLegTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EQUIP_SLOT, itemName,true)
        {
            // Chained assignment gives each male field and its female counterpart the same string.
            _pelvisTextureName = _femalePelvisTextureName = pelvisTexturName;
            _backUpperlegTextureName = _femaleBackUpperlegTextureName = backThighTextureName;
            _backLowerlegTextureName = _femaleBackLowerlegTextureName = backLowerLegTextureName;
            _frontUpperlegTextureName = _femaleFrontUpperlegTextureName = frontThighTextureName;
            _frontLowerlegTextureName = _femaleFrontLowerlegTextureName = frontLowerLegTextureName;

            // Both constructors set _DrawSkinUnder to true, so a subclass wanting false has to
            // assign it after base construction.
            _DrawSkinUnder = true;
        }

        /// <summary>
        /// Full form with a separate female set in the same five-part order; a subclass that passes
        /// one thigh and one lower-leg name twice, as PantsDenim does, gets identical back and
        /// front legs.
        /// </summary>
        public PantsClothing(string itemTextureName, string itemName,
            string pelvisTexturName, string backThighTextureName, string backLowerLegTextureName, string frontThighTextureName, string frontLowerLegTextureName,
            string femalePelvisTexturName, string femaleBackThighTextureName, string femaleBackLowerLegTextureName, string femaleFrontThighTextureName, string femaleFrontLowerLegTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EQUIP_SLOT, itemName, true)
        {
            _pelvisTextureName = pelvisTexturName;
            _backUpperlegTextureName = backThighTextureName;
            _backLowerlegTextureName = backLowerLegTextureName;
            _frontUpperlegTextureName = frontThighTextureName;
            _frontLowerlegTextureName = frontLowerLegTextureName;

            _femalePelvisTextureName = femalePelvisTexturName;
            _femaleBackUpperlegTextureName = femaleBackThighTextureName;
            _femaleBackLowerlegTextureName = femaleBackLowerLegTextureName;
            _femaleFrontUpperlegTextureName = femaleFrontThighTextureName;
            _femaleFrontLowerlegTextureName = femaleFrontLowerLegTextureName;

            _DrawSkinUnder = true;
        }

        /// <summary>
        /// Registers this item in the player's PANTS slot before the base equip logic runs.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EquipSlot.PANTS);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Clears the PANTS slot first, then defers to the base unequip with the same network flag.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EquipSlot.PANTS);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }


            // Properties

        public override string PelvisTextureName
        {
            // Each property below returns its backing field; the protected setter lets a subclass
            // swap a texture name after construction, and since the draw methods read the same
            // fields, the next draw uses the new name.
            get
            {
                return _pelvisTextureName;
            }
            protected set
            {
                _pelvisTextureName = value;
            }
        }

        public override string FrontUpperlegTextureName
        {
            get
            {
                return _frontUpperlegTextureName;
            }
            protected set
            {
                _frontUpperlegTextureName = value;
            }
        }

        public override string BackUpperlegTextureName
        {
            get
            {
                return _backUpperlegTextureName;
            }
            protected set
            {
                _backUpperlegTextureName = value;
            }
        }

        public override string FrontLowerlegTextureName
        {
            get
            {
                return _frontLowerlegTextureName;
            }
            protected set
            {
                _frontLowerlegTextureName = value;
            }
        }

        public override string BackLowerlegTextureName
        {
            get
            {
                return _backLowerlegTextureName;
            }
            protected set
            {
                _backLowerlegTextureName = value;
            }
        }

        /// <summary>
        /// Female properties read the fields that the short constructor sets equal to the male
        /// ones.
        /// </summary>
        public override string FemalePelvisTextureName
        {
            get
            {
                return _femalePelvisTextureName;
            }
            protected set
            {
                _femalePelvisTextureName = value;
            }
        }

        public override string FemaleFrontUpperlegTextureName
        {
            get
            {
                return _femaleFrontUpperlegTextureName;
            }
            protected set
            {
                _femaleFrontUpperlegTextureName = value;
            }
        }

        public override string FemaleBackUpperlegTextureName
        {
            get
            {
                return _femaleBackUpperlegTextureName;
            }
            protected set
            {
                _femaleBackUpperlegTextureName = value;
            }
        }

        public override string FemaleFrontLowerlegTextureName
        {
            get
            {
                return _femaleFrontLowerlegTextureName;
            }
            protected set
            {
                _femaleFrontLowerlegTextureName = value;
            }
        }

        public override string FemaleBackLowerlegTextureName
        {
            get
            {
                return _femaleBackLowerlegTextureName;
            }
            protected set
            {
                _femaleBackLowerlegTextureName = value;
            }
        }

        // Player overloads
        public void DrawPelvis(SpriteBatch spriteBatch, PlayerEntity playerEntity, Demina.Animation animation)
        {
            // When the item can be hued and has a non-transparent hue, the shader gets a texture
            // of that colour and full desaturation before drawing; otherwise the shader is left as
            // it is.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // Gender decides the texture set: MALE uses the male pelvis name, every other value
            // the female one; both draw on the same pelvis bone.
            if (playerEntity._playerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._pelvisBoneName, ref _pelvisTextureName, ref playerEntity);
            else
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._pelvisBoneName, ref _femalePelvisTextureName, ref playerEntity);

            // Reset to the transparent texture and zero desaturation so parts drawn later through
            // Graphics.ColorShader are not tinted; this runs whether or not the hue was applied.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// Renders the back leg texture
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="playerEntity"></param>
        /// <param name="animation"></param>
        public void DrawBackLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Demina.Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // Thigh first, then the lower leg on its own bone; a null lower-leg name leaves only
            // the thigh drawn, so a MALE player with a null back lower-leg name gets one DrawBone
            // call instead of two.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                // The bone name comes from the entity and the texture name from this item;
                // DrawBone also receives the animation player and the current animation.
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backThighBoneName, ref _backUpperlegTextureName, ref playerEntity);

                if (_backLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backLowerLegBoneName, ref _backLowerlegTextureName, ref playerEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backThighBoneName, ref _femaleBackUpperlegTextureName, ref playerEntity);

                if (_femaleBackLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._backLowerLegBoneName, ref _femaleBackLowerlegTextureName, ref playerEntity);
            }

            // Same reset as DrawPelvis, so each player draw method leaves the shader neutral
            // regardless of hue.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// Renders the front leg texture
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="playerEntity"></param>
        /// <param name="animation"></param>
        public void DrawFrontLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Demina.Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // Draws the front thigh, then the front lower leg, on the entity's front bone names.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontThighBoneName, ref _frontUpperlegTextureName, ref playerEntity);

                if (_backLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontLowerLegBoneName, ref _frontLowerlegTextureName, ref playerEntity);
            }
            else
            {
                // Wearers other than MALE get the female front thigh texture.
                DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontThighBoneName, ref _femaleFrontUpperlegTextureName, ref playerEntity);

                if (_femaleBackLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, playerEntity._frontLowerLegBoneName, ref _femaleFrontLowerlegTextureName, ref playerEntity);
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        // NPC overloads
        public void DrawPelvis(SpriteBatch spriteBatch, NPCEntity npcEntity, Demina.Animation animation)
        {
            // NPC overloads read gender through the PlayerGender property and pass the NPC itself
            // to DrawBone; they leave Graphics.ColorShader untouched, so no hue is applied.
            if (npcEntity.PlayerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._pelvisBoneName, ref _pelvisTextureName, ref npcEntity);
            else
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._pelvisBoneName, ref _femalePelvisTextureName, ref npcEntity);
        }

        /// <summary>
        /// Matches the player DrawBackLeg apart from the shader steps: thigh, then lower leg when
        /// its name is set.
        /// </summary>
        public void DrawBackLeg(SpriteBatch spriteBatch, NPCEntity npcEntity, Demina.Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                // As in the player version, the lower leg is drawn only when its texture name is
                // not null.
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backThighBoneName, ref _backUpperlegTextureName, ref npcEntity);
                if (_backLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backLowerLegBoneName, ref _backLowerlegTextureName, ref npcEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backThighBoneName, ref _femaleBackUpperlegTextureName, ref npcEntity);
                if (_femaleBackLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._backLowerLegBoneName, ref _femaleBackLowerlegTextureName, ref npcEntity);
            }
        }

        public void DrawFrontLeg(SpriteBatch spriteBatch, NPCEntity npcEntity, Demina.Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontThighBoneName, ref _frontUpperlegTextureName, ref npcEntity);

                if (_backLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontLowerLegBoneName, ref _frontLowerlegTextureName, ref npcEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontThighBoneName, ref _femaleFrontUpperlegTextureName, ref npcEntity);

                if (_femaleBackLowerlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation, npcEntity._frontLowerLegBoneName, ref _femaleFrontLowerlegTextureName, ref npcEntity);
            }
        }

    }
}
