using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Demina;
using SignsOfLife.Entities.Player;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Items.Armor
{
    /// <summary>
    /// Leg armor, including upper and lower leg and waist parts.
    /// </summary>
    class LegArmor : LegArmorBase
    {
        // Animation texture names for the different armor pieces.
        string _pelvisTextureName;
        /// <summary>
        /// Each upper-leg part can be null, and the draw methods then skip that bone, leaving the
        /// body part under it visible.
        /// </summary>
        string _frontUpperlegTextureName;
        string _backUpperlegTextureName;

        // Animation texture names for the different armor pieces for female characters if necessary.
        string _femalePelvisTextureName;
        string _femaleFrontUpperlegTextureName;
        string _femaleBackUpperlegTextureName;

        // Slot this equipment goes into.
        const EquipSlot EQUIP_SLOT = EquipSlot.LEG;

        /// <summary>
        /// The female texture names are copied from the male ones, so a set built with this
        /// constructor looks the same on both bodies.
        /// </summary>
        public LegArmor(string itemTextureName, string itemName, string pelvisTextureName, string frontUpperlegTextureName,
            string backUpperLegTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.LEG, itemName, true)
        {
            Category = "Leg Armor";
            // Chained assignment gives the female field the same reference as the male field, so a
            // null male name also leaves the female part undrawn.
            _pelvisTextureName = _femalePelvisTextureName = pelvisTextureName;
            _frontUpperlegTextureName = _femaleFrontUpperlegTextureName = frontUpperlegTextureName;
            _backUpperlegTextureName = _femaleBackUpperlegTextureName = backUpperLegTextureName;
        }

        /// <summary>
        /// A null female name skips that bone on female bodies even when the male name is set.
        /// </summary>
        public LegArmor(string itemTextureName, string itemName, string pelvisTextureName, string frontUpperlegTextureName,
            string backUpperLegTextureName, string femalePelvisTextureName, string femaleFrontUpperlegTextureName, 
            string femaleBackUpperLegTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.LEG, itemName, true)
        {
            Category = "Leg Armor";
            _pelvisTextureName = pelvisTextureName;
            _frontUpperlegTextureName = frontUpperlegTextureName;
            _backUpperlegTextureName = backUpperLegTextureName;
            _femalePelvisTextureName = femalePelvisTextureName;
            _femaleFrontUpperlegTextureName = femaleFrontUpperlegTextureName;
            _femaleBackUpperlegTextureName = femaleBackUpperLegTextureName;
        }

        /// <summary>
        /// Implementation to add a leg piece to the player equipment when equipping it.
        /// </summary>
        /// <param name="playerEntity"></param>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            // Equip the leg armor for the player.
            playerEntity.Equipment.EquipArmor(this, EQUIP_SLOT);
            // The slot is filled before the base call runs, so whatever the base does on equip
            // already sees this piece in place.
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Implementation to unequip a leg piece from the player equipment.
        /// </summary>
        /// <param name="playerEntity"></param>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            // Only the leg slot is cleared here; the base call then does the shared unequip work.
            playerEntity.Equipment.UnequipSlot(EQUIP_SLOT);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draw back upper leg only.
        /// </summary>
        public void DrawBackLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            // The shader tint is only set for hue-able items that have a non-transparent hue.
            // Otherwise the bone draws with the shader in its reset state.
            if (CanHue && HueColor != Color.Transparent)
            {
                // This writes shared global shader state. It has to be reset once this draw is
                // done, or every later draw will pick up this tint.
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // Any gender value other than MALE takes the female branch.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                // Draw armor bone.
                if (BackUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation, 
                        playerEntity._backThighBoneName, ref _backUpperlegTextureName, ref playerEntity);
            }
            // Female.
            else
            {
                // Draw armor bone.
                if (FemaleBackUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                        playerEntity._backThighBoneName, ref _femaleBackUpperlegTextureName, ref playerEntity);
            }

            // The reset runs even when no bone was drawn, so the shader is left with no tint and
            // no desaturation whichever branch ran.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Draw front upper leg only.
        /// </summary>
        public void DrawFrontLeg(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            // The tint and reset rules are the same as in DrawBackLeg: set for a visible hue,
            // always cleared after the draw.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // Any value other than MALE uses the female texture.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                // Draw armor bone.
                if (FrontUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                        playerEntity._frontThighBoneName, ref _frontUpperlegTextureName, ref playerEntity);
            }
            // Female.
            else
            {
                // Draw armor bone.
                if (FemaleFrontUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                        playerEntity._frontThighBoneName, ref _femaleFrontUpperlegTextureName, ref playerEntity);
            }

            // This puts the shared shader back to its untinted state for the next draw.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Draw pelvis only.
        /// </summary>
        public void DrawPelvis(SpriteBatch spriteBatch, PlayerEntity playerEntity, Animation animation)
        {
            // The tint and reset rules are the same as in DrawBackLeg: set for a visible hue,
            // always cleared after the draw.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // A null pelvis name leaves the body's own pelvis showing.
            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                // Draw armor bone.
                if (PelvisTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                        playerEntity._pelvisBoneName, ref _pelvisTextureName, ref playerEntity);
            }
            // Female.
            else
            {
                // Draw armor bone.
                if (FemalePelvisTextureName != null)
                    DrawBone(ref spriteBatch, ref playerEntity._animationPlayer, ref animation,
                        playerEntity._pelvisBoneName, ref _femalePelvisTextureName, ref playerEntity);
            }

            // The shader reset runs whether or not the pelvis was drawn.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Draw back upper leg only.
        /// </summary>
        public void DrawBackLeg(SpriteBatch spriteBatch, NPCEntity npcEntity, Animation animation)
        {
            // Draw male armor.
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                // Draw armor bone.
                if (BackUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                        npcEntity._backThighBoneName, ref _backUpperlegTextureName, ref npcEntity);
            }
            // Female.
            else
            {
                // Draw armor bone.
                if (FemaleBackUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                        npcEntity._backThighBoneName, ref _femaleBackUpperlegTextureName, ref npcEntity);
            }
        }

        /// <summary>
        /// Draw front upper leg only.
        /// </summary>
        public void DrawFrontLeg(SpriteBatch spriteBatch, NPCEntity npcEntity, Animation animation)
        {
            // Draw male armor.
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                // Draw armor bone.
                if (FrontUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                        npcEntity._frontThighBoneName, ref _frontUpperlegTextureName, ref npcEntity);
            }
            //Female.
            else
            {
                // Draw armor bone.
                if (FemaleFrontUpperlegTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                        npcEntity._frontThighBoneName, ref _femaleFrontUpperlegTextureName, ref npcEntity);
            }
        }

        /// <summary>
        /// Draw pelvis only.
        /// </summary>
        public void DrawPelvis(SpriteBatch spriteBatch, NPCEntity npcEntity, Animation animation)
        {
            // Draw male armor.
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                // Draw armor bone.
                if (PelvisTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                        npcEntity._pelvisBoneName, ref _pelvisTextureName, ref npcEntity);
            }
            // Female.
            else
            {
                // Draw armor bone.
                if (FemalePelvisTextureName != null)
                    DrawBone(ref spriteBatch, ref npcEntity._animationPlayer, ref animation,
                        npcEntity._pelvisBoneName, ref _femalePelvisTextureName, ref npcEntity);
            }
        }

        /// <summary>
        /// Returns the animation name of the armor pelvis.
        /// </summary>
        public override string PelvisTextureName
        {
            // The draw methods pass the backing field by ref, not this property, so an override of
            // this getter would change the null check but not which texture is drawn.
            get { return _pelvisTextureName; }
            protected set { _pelvisTextureName = value; }
        }

        /// <summary>
        /// Returns the animation name of the armor front upper leg.
        /// </summary>
        public override string FrontUpperlegTextureName
        {
            // Only the null check reads this property; the draw itself uses
            // _frontUpperlegTextureName directly.
            get { return _frontUpperlegTextureName; }
            protected set { _frontUpperlegTextureName = value; }
        }

        /// <summary>
        /// Returns the animation name of the armor back upper leg.
        /// </summary>
        public override string BackUpperlegTextureName
        {
            // Only the null check reads this property; the draw itself uses
            // _backUpperlegTextureName directly.
            get { return _backUpperlegTextureName; }
            protected set { _backUpperlegTextureName = value; }
        }

        /// <summary>
        /// Returns the animation name of the armor pelvis.
        /// </summary>
        public override string FemalePelvisTextureName
        {
            // Only the null check reads this property; the draw itself uses
            // _femalePelvisTextureName directly.
            get { return _femalePelvisTextureName; }
            protected set { _femalePelvisTextureName = value; }
        }

        /// <summary>
        /// Returns the animation name of the armor front upper leg.
        /// </summary>
        public override string FemaleFrontUpperlegTextureName
        {
            // Only the null check reads this property; the draw itself uses
            // _femaleFrontUpperlegTextureName directly.
            get { return _femaleFrontUpperlegTextureName; }
            protected set { _femaleFrontUpperlegTextureName = value; }
        }

        /// <summary>
        /// Returns the animation name of the armor back upper leg.
        /// </summary>
        public override string FemaleBackUpperlegTextureName
        {
            // Only the null check reads this property; the draw itself uses
            // _femaleBackUpperlegTextureName directly.
            get { return _femaleBackUpperlegTextureName; }
            protected set { _femaleBackUpperlegTextureName = value; }
        }

        /// <summary>
        /// <para> Always empty for LegArmor. </para>
        /// Returns the animation name of the armor lower front lower leg.
        /// </summary>
        public override string FrontLowerlegTextureName
        {
            // Lower-leg parts belong to boots, so leg armor always returns null here and any value
            // set is thrown away.
            get { return null; }
            protected set { }
        }

        /// <summary>
        /// <para> Always empty for LegArmor. </para>
        /// Returns the animation name of the armor lower back lower leg.
        /// </summary>
        public override string BackLowerlegTextureName
        {
            // This always returns null, and the empty setter throws away any value set.
            get { return null; }
            protected set { }
        }

        /// <summary>
        /// <para> Always empty for LegArmor. </para>
        /// Returns the animation name of the armor lower front lower leg for female characters.
        /// </summary>
        public override string FemaleFrontLowerlegTextureName
        {
            // This always returns null for female bodies as well.
            get { return null; }
            protected set { }
        }

        /// <summary>
        /// <para> Always empty for LegArmor. </para>
        /// Returns the animation name of the armor lower back lower leg for female characters.
        /// </summary>
        public override string FemaleBackLowerlegTextureName
        {
            // This always returns null, and the empty setter throws away any value set.
            get { return null; }
            protected set { }
        }
    }
}
