using System;
using System.Runtime.InteropServices;
using System.Text;
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.Items;
using SignsOfLife.Prefabs.StaticPrefabs;
using SignsOfLife.Utils;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Tiles;
using System.Linq;

namespace SignsOfLife.Entities
{
    internal partial class PlayerEntity : RiggedEntity, IDisposable
    {
        //----------------------------------------------
        // Controller Functions
        //----------------------------------------------

        /// <summary>
        /// Decides whether to use the male or female pelvis, and whether to use stage two
        /// </summary>
        public void CompilePelvisTexturename()
        {
            // if the player has nude textures enabled
            if (DEFAULT_NUDE == true)
            {
                // new string builder for this method
                StringBuilder sb = new StringBuilder();

                // if the player is male, append a "male pelvis" string
                if (_playerGender == PlayerGender.MALE)
                {
                    // Both genders take the head's colour component, so CompileHeadTextureName's
                    // colour must already be set for the suffix to match the head.
                    sb.Append("male_pelvis_");
                }

                // otherwise, the player is female; append a "female pelvisNude" string
                else
                {
                    sb.Append("female_pelvisNude_");
                }

                // if the player has the parasite active (which is growing organs in their stomach), append "stage two" string
                if (LivingEntityStatusEffects._parasiteGrowthLevel > 0 && !(LivingEntityStatusEffects._parasiteGrowthLevel <= 0.4))
                {
                    sb.Append("stageTwo_");
                }

                // append the color and append it all together to finish building it
                sb.Append(_curHeadTextureName_colorComponent);
                // The result is gender part, optional "stageTwo_", then the head's colour
                // component. For a female at growth 0.5 it is "female_pelvisNude_stageTwo_" plus
                // that colour.
                _curPelvisTextureName = sb.ToString();
            }

            // otherwise, player does NOT have nude textures enabled; just use the default pelvis
            else
            {
                // set the current pelvis to be male
                if (_playerGender == PlayerGender.MALE)
                {
                    // set the pelvis as the default one
                    _curPelvisTextureName = "male_pelvis";
                }

                // set the current pelvis to be female
                else
                {
                    // set the pelvis as the default one
                    _curPelvisTextureName = "female_pelvis_" + _curHeadTextureName_colorComponent;
                }
            }
        }

        /// <summary>
        /// Sets the hair color.  Changes both the natural hair and then facial hair to match each other.
        /// </summary>
        /// <param name="hairColor"></param>
        public void SetHairColor(HairColor hairColor)
        {
            // change the hair color
            HairColor = hairColor;

            // and append the texture names
            switch (hairColor)
            {
                // auburn
                case HairColor.AUBURN:
                    // This string becomes the suffix for both the hair and the facial hair names.
                    // An enum value not listed keeps the previous colour string.
                    _curHairTextureName_colorComponent = "auburn";
                    break;

                // black
                case HairColor.BLACK:
                    _curHairTextureName_colorComponent = "black";
                    break;

                // blonde
                case HairColor.BLONDE:
                    _curHairTextureName_colorComponent = "blonde";
                    break;

                // brown
                case HairColor.BROWN:
                    _curHairTextureName_colorComponent = "brown";
                    break;

                // darkbrown
                case HairColor.DARKBROWN:
                    _curHairTextureName_colorComponent = "darkbrown";
                    break;

                // grey
                case HairColor.GREY:
                    _curHairTextureName_colorComponent = "grey";
                    break;

                // red
                case HairColor.RED:
                    _curHairTextureName_colorComponent = "red";
                    break;

                // white
                case HairColor.WHITE:
                    _curHairTextureName_colorComponent = "white";
                    break;
            }

            // update the texture name
            CompileHairTextureName();

            // finally, update the facial hair to match the hair
            CompileFacialHairTextureName();
        }

        /// <summary>
        /// Sets the face variation.  Used for the persistent collection options.
        /// </summary>
        /// <param name="variationString"></param>
        public void SetFaceVariation(string variationString)
        {
            // reset the variation string for the head
            _curHeadTextureName_variationComponent = variationString;

            // compile the head texturename
            CompileHeadTextureName();
        }

        /// <summary>
        /// Sets the variation for the character's hair.  Used for the persistent collection options.
        /// </summary>
        /// <param name="variationString"></param>
        public void SetHairVariation(string variationString)
        {
            // reset the variation string for the hair
            _curHairTextureName_variationComponent = variationString;

            // recompile the hair texturename
            CompileHairTextureName();
        }

        /// <summary>
        /// Sets the variation for the character's facial hair.  Used for the persistent collection options.
        /// </summary>
        /// <param name="variationString"></param>
        public void SetFacialHairVariation(string variationString)
        {
            // reset the variation string for the facial hair
            _curFacialHairTextureName_variationComponent = variationString;

            // recompile the facial hair texturename
            CompileFacialHairTextureName();
        }

        /// <summary>
        /// Calculates the inputted variables to complete the entire texture name.
        /// </summary>
        public void CompileHeadTextureName()
        {
            // if the player is male, set the head accordingly
            if (_playerGender == PlayerGender.MALE)
            {
                // The head name is base, colour and variation joined by underscores, e.g. base
                // "h", colour "c", variation "v" gives "h_c_v".
                _curHeadTextureName = _curHeadTextureName_base + "_" + _curHeadTextureName_colorComponent + "_" + _curHeadTextureName_variationComponent;
            }

            // otherwise, the player is female; set the head accordingly
            else
            {
                _curHeadTextureName = _curHeadTextureNameFemale_base + "_" + _curHeadTextureName_colorComponent + "_" + _curHeadTextureName_variationComponent;
            }
        }

        /// <summary>
        /// Prepares the hairstyle texture name.
        /// </summary>
        public void CompileHairTextureName()
        {
            // if the hair type is null
            if (_curHairTextureName_variationComponent == null)
            {
                // A null hair variation means no hair. DrawBone returns early on a null texture
                // name, so neither hair nor rat tail is drawn.
                _curHairTextureName = null;
                _curRatTailTextureName = null;
            }

            // otherwise, build the hair texture name
            else
            {
                // create the hair texturename
                _curHairTextureName = _curHairTextureName_variationComponent + "_" + _curHairTextureName_colorComponent;

                // create the rat tail texturename
                _curRatTailTextureName = "hair_male_rattail_" + _curHairTextureName_colorComponent;
            }
        }

        /// <summary>
        /// Prepares the facial hairstyle texture name.
        /// </summary>
        public void CompileFacialHairTextureName()
        {
            // if there is no facial hair, the facial hair texturename is null
            if (_curFacialHairTextureName_variationComponent == null)
            {
                // A null variation means no facial hair, and DrawFace then skips it through
                // DrawBone's null check.
                _curFacialHairTextureName = null;
            }

            // otherwise, build the facial hair textureName
            else
            {
                // build the texture name
                _curFacialHairTextureName = _curFacialHairTextureName_base + "_" + _curFacialHairTextureName_variationComponent + "_" + _curHairTextureName_colorComponent;
            }
        }

        /// <summary>
        /// Returns the texturename of the current skin, based on the bonename provided
        /// </summary>
        /// <param name="boneName"></param>
        public string GetCurSkinTextureName(string boneName)
        {
            // switch the boneName
            switch (boneName)
            {
                // torso
                case "man_torso":
                // Male and female bone names map to the same texture. Front and back limbs also
                // share one texture per limb.
                case "female_torso":
                    return _curTorsoTextureName;

                // neck
                case "man_neck":
                case _femaleNeckBoneName:
                    return _curNeckTextureName;

                // ribcage
                case "man_ribcage":
                case _femaleRibcageBoneName:
                    return _curRibcageTextureName;

                // stomach
                case "man_stomach":
                case _femaleStomachBoneName:
                    return _curStomachTextureName;

                // head
                case "man_head":
                case _femaleHeadBoneName:
                    return _curHeadTextureName;

                // pelvis
                case "man_pelvis":
                case _femalePelvisBoneName:
                    return _curPelvisTextureName;

                // back upperarm
                case "man_upperarm_back":
                case _femaleBackUpperArmBoneName:
                    return _curUpperarmTextureName;

                // back forearm
                case "man_forearm_back":
                case _femaleBackForearmBoneName:
                    return _curForearmTextureName;

                // front upperarm
                case "man_upperarm_front":
                case _femaleFrontUpperArmBoneName:
                    return _curUpperarmTextureName;

                // front forearm
                case "man_forearm_front":
                case _femaleFrontForearmBoneName:
                    return _curForearmTextureName;

                // front thigh
                case "man_thigh_front":
                case _femaleFrontThighBoneName:
                    return _curThighTextureName;

                // back thigh
                case "man_thigh_back":
                case _femaleBackThighBoneName:
                    return _curThighTextureName;

                // front lowerleg
                case "man_lowerleg_front":
                case _femaleFrontLowerLegBoneName:
                    return _curLowerlegTextureName;

                // back lowerleg
                case "man_lowerleg_back":
                case _femaleBackLowerLegBoneName:
                    return _curLowerlegTextureName;

                // back foot
                case "man_foot_back":
                case _femaleBackFootBoneName:
                    return _curFootTextureName;

                // front foot
                case "man_foot_front":
                case _femaleFrontFootBoneName:
                    return _curFootTextureName;

                // back hand
                case "man_hand_back":
                case _femaleBackHandBoneName:
                    return _curHandTextureName;

                // front hand
                case "man_hand_front":
                case _femaleFrontHandBoneName:
                    return _curHandTextureName;

                // back backpack base
                case "man_idleBackpackBase":
                    // Backpack parts have only male bone names, so a female bone name for them
                    // falls through to null.
                    return _curBackpackTextureName;

                // back backpack flap
                case "man_idleBackpackFlap":
                    return _curFlapTextureName;
            }

            // otherwise, return null
            return null;
        }

        //----------------------------------------------
        // Draw Functions
        //----------------------------------------------

        /// <summary>
        /// Draws the part of the backwards leg that is underneath the pelvis.
        /// This includes the thigh, the lower leg, and pants.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        private void DrawBackLeg(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation)
        {
            // draw the backwards thigh if we're supposed to
            if (IsBoneHidden(_backThighBoneName) == false)
            {
                // if the player has cybernetic legs, draw that. Drawing of the backLeg will still work normally.
                if (Equipment.LegsImplant != null)
                {
                    // An implant replaces the thigh skin even when trousers would show skin under
                    // them.
                    Equipment.LegsImplant.DrawBackLeg(spriteBatch, this, animation);
                }

                // otherwise, if the player has no pants, or they equip pants that draw their skin under them, draw the skin of the thighs.
                else if (Equipment.Legs == null || Equipment.Legs._DrawSkinUnder == true)
                {
                    // draw the backwards thigh
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _backThighBoneName, false);
                }
            }

            // draw the backwards lower leg if we're supposed to
            if (IsBoneHidden(_backLowerLegBoneName) == false)
            {
                // if the player has cybernetic legs, draw that. Drawing of the backLeg will still work normally.
                if (Equipment.LegsImplant != null)
                {
                    Equipment.LegsImplant.DrawBackLowerLeg(spriteBatch, this, animation);
                }

                // otherwise, if the player has no boots, or they equip boots that draw their skin under them, draw the skin of the lower legs.
                else if (Equipment.Boots == null || Equipment.Boots._DrawSkinUnder == true)
                {
                    // draw the backwards lower leg
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _backLowerLegBoneName, false);
                }

                // if the player has pants to draw
                if (Equipment.Pants != null)
                {
                    // Pants and legs equipment are drawn after the skin so they layer on top, and
                    // only when the back lower leg is visible.
                    Equipment.Pants.DrawBackLeg(spriteBatch, this, animation);
                }

                // if the player has legs to draw
                if (Equipment.Legs != null)
                {
                    Equipment.Legs.DrawBackLeg(spriteBatch, this, animation);
                }
            }
        }

        /// <summary>
        /// Draws the skin and shoes of the backwards foot.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animation"></param>
        private void DrawBackFoot(SpriteBatch spriteBatch, Animation animation)
        {
            // if we are supposed to draw the joint
            if (IsBoneHidden(_backFootBoneName) == false)
            {
                // if we have to draw the regular stuff because there are no boots on / they're drawing their skin under, then do so. The drawing of the backBoot will work anyway
                if (Equipment.Boots == null || Equipment.Boots._DrawSkinUnder == true)
                {
                    // if the player has cybernetic legs, draw that. Drawing of the backLeg will still work normally.
                    if (Equipment.LegsImplant != null)
                    {
                        // Skin and shoes are drawn only when boots are absent or show skin. Boots
                        // are drawn afterwards in either case.
                        Equipment.LegsImplant.DrawBackFoot(spriteBatch, this, animation);
                    }

                    // otherwise, just draw the skin.
                    else
                    {
                        // draw the backwards foot
                        DrawDefaultBone(spriteBatch, _animationPlayer, animation, _backFootBoneName, false);
                    }

                    // if the caster has shoes
                    if (Equipment.Shoes != null)
                    {
                        Equipment.Shoes.DrawBackFoot(spriteBatch, this, animation);
                    }
                }

                // if the caster has boots
                if (Equipment.Boots != null)
                {
                    Equipment.Boots.DrawBackBoot(spriteBatch, this, animation);
                }
            }
        }

        /// <summary>
        /// Draws the part of the frontwards leg that is ontop of the pelvis.
        /// This includes the pelvis, the thigh, the lower leg, pants.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        private void DrawFrontLegAndPelvis(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation)
        {
            // if the player has legs implant
            if (Equipment.LegsImplant != null)
            {
                // draw the pelvis
                DrawDefaultBone(spriteBatch, animationPlayer, animation, _pelvisBoneName, false);

                // draw the cybernetic socket overlay -- but ignore bone hiding because it won't do any good except for clipping weirdly
                DrawBone(spriteBatch, _animationPlayer, animation, "man_pelvis", "man_cyberneticSocketPelvisOverlay", 1f);

                // draw the frontwards leg if we're supposed to
                if (IsBoneHidden(_frontLowerLegBoneName) == false)
                {
                    // The implant's front leg depends on the lower leg's hidden flag, not the
                    // thigh's.
                    Equipment.LegsImplant.DrawFrontLeg(spriteBatch, this, animation);
                }
            }

            // otherwise, if the player has no pants, or they equip pants that draw their skin under them, draw the skin of the thighs.
            else if (Equipment.Legs == null || Equipment.Legs._DrawSkinUnder == true)
            {
                // draw the pelvis
                DrawDefaultBone(spriteBatch, animationPlayer, animation, _pelvisBoneName, false);

                // draw the frontwards thigh if we're supposed to
                if (IsBoneHidden(_frontThighBoneName) == false)
                {
                    // draw the frontwards thigh
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _frontThighBoneName, false);
                }
            }

            // draw the frontwards lower leg if we're supposed to
            if (IsBoneHidden(_frontLowerLegBoneName) == false)
            {
                // if the player has cybernetic legs, draw that.
                if (Equipment.LegsImplant != null)
                {
                    // The lower leg is drawn before pants and legs, so clothing covers it.
                    Equipment.LegsImplant.DrawFrontLowerLeg(spriteBatch, this, animation);
                }

                // otherwise, if the player has no boots, or they equip boots that draw their skin under them, draw skin
                else if (Equipment.Boots == null || Equipment.Boots._DrawSkinUnder == true)
                {
                    // draw the frontwards lower leg
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _frontLowerLegBoneName, false);
                }
            }

            // if the player has pants
            if (Equipment.Pants != null)
            {
                // draw the pants
                Equipment.Pants.DrawPelvis(spriteBatch, this, animation);

                // draw the frontwards leg if we're supposed to
                if (IsBoneHidden(_frontLowerLegBoneName) == false)
                {
                    // draw the pants
                    Equipment.Pants.DrawFrontLeg(spriteBatch, this, animation);
                }
            }

            // if the player has legs
            if (Equipment.Legs != null)
            {
                // draw the legs
                Equipment.Legs.DrawPelvis(spriteBatch, this, animation);

                // draw the frontwards leg if we're supposed to
                if (IsBoneHidden(_frontLowerLegBoneName) == false)
                {
                    // draw the legs
                    Equipment.Legs.DrawFrontLeg(spriteBatch, this, animation);
                }
            }

            // if the player has a bandage on their thigh, draw that
            if (_thighBandaged == true && _bandageAlpha > 0)
            {
                // draw by bandage alpha
                switch (_bandageType)
                {
                    // bandage
                    case InventoryItemType.BANDAGE_CLOTH:
                        // Only these bandage types draw anything. ALIEN_CORPSE and any unlisted
                        // type leave the thigh bare.
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_thigh_front", "bandage_thigh", _bandageAlpha);
                        break;

                    // primitive bandage
                    case InventoryItemType.BANDAGE_PRIMITIVE:
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_thigh_front", "bandage_primitive_thigh", _bandageAlpha);
                        break;

                    // alien corpse
                    case InventoryItemType.ALIEN_CORPSE:
                        // don't draw a bandage
                        break;

                    // cloth poultice
                    case InventoryItemType.POULTICE_CLOTH:
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_thigh_front", "bandage_poultice_thigh", _bandageAlpha);
                        break;
                }          
            }
        }

        /// <summary>
        /// Draws the skin and boots of the frontwards foot.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animation"></param>
        private void DrawFrontFoot(SpriteBatch spriteBatch, Animation animation)
        {
            // if we're supposed to draw the frontFoot
            if (!IsBoneHidden(_frontFootBoneName))
            {
                // if the player has boots, draw them INSTEAD
                if (Equipment.Boots != null)
                {
                    // Unlike the back foot, boots here replace skin and shoes entirely, even when
                    // they show skin under them.
                    Equipment.Boots.DrawFrontBoot(spriteBatch, this, animation);
                }

                // otherwise, do the default skin and shoes
                else
                {
                    // if the player has cybernetic legs, draw that.
                    if (Equipment.LegsImplant != null)
                    {
                        Equipment.LegsImplant.DrawFrontFoot(spriteBatch, this, animation);
                    }

                    // otherwise, just draw the skin.
                    else
                    {
                        // draw the frontwards foot
                        DrawDefaultBone(spriteBatch, _animationPlayer, animation, _frontFootBoneName, false);
                    }

                    // if the caster has shoes
                    if (Equipment.Shoes != null)
                    {
                        Equipment.Shoes.DrawFrontFoot(spriteBatch, this, animation);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the player's belt if they have one
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animation"></param>
        private void DrawBelt(SpriteBatch spriteBatch, Animation animation)
        {
            // if we have one to draw, do so
            if (Equipment.Belt != null)
            {
                Equipment.Belt.DrawBelt(spriteBatch, this, animation);
            }
        }

        /// <summary>
        /// Draws the player's backwards arm and hand
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        private void DrawBackArm(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation)
        {
            // draw the backwards upperarm if we're supposed to
            if (IsBoneHidden(_backUpperArmBoneName) == false)
            {
                // if the player has cybernetic arms, draw that INSTEAD
                if (Equipment.ArmsImplant != null)
                {
                    // An arm implant replaces the upper arm skin, whatever arms equipment is worn.
                    Equipment.ArmsImplant.DrawBackUpperarm(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, only do this if they don't have the top type equipped or they draw their skin under their stuff
                else if (Equipment.Arms == null || Equipment.Arms._DrawSkinUnder == true)
                {
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _backUpperArmBoneName, false);
                }
            }

            // draw the backwards forearm if we're supposed to
            if (IsBoneHidden(_backForearmBoneName) == false)
            {
                // if the player has cybernetic arms, draw that INSTEAD
                if (Equipment.ArmsImplant != null)
                {
                    Equipment.ArmsImplant.DrawBackForearm(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, only do this if they don't have the gloves type equipped or they draw their skins under
                else if (Equipment.Gloves == null || Equipment.Gloves._DrawSkinUnder == true)
                {
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _backForearmBoneName, false);
                }

                // if the player has a shirt
                if (Equipment.Shirt != null)
                {

                    // the shirt shows underneath the backHand
                    Equipment.Shirt.DrawBackArm(spriteBatch, this, animationPlayer, animation);
                }

                // if the player has an arms piece
                if (Equipment.Arms != null)
                {
                    // The shirt is drawn before the arms piece, so the outer top sits above it.
                    Equipment.Arms.DrawBackArm(spriteBatch, this, animationPlayer, animation);
                }
            }

            // if the player has a bandage on their upperArm, draw that
            if (_upperArmBandaged == true && _bandageAlpha > 0)
            {
                // draw by bandage alpha
                switch (_bandageType)
                {
                    // bandage
                    case InventoryItemType.BANDAGE_CLOTH:
                        // The upper arm bandage is drawn regardless of whether that bone is
                        // hidden.
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_upperarm_back", "bandage_upperArm", _bandageAlpha);
                        break;

                    // primitive bandage
                    case InventoryItemType.BANDAGE_PRIMITIVE:
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_upperarm_back", "bandage_primitive_upperArm", _bandageAlpha);
                        break;

                    // alien corpse
                    case InventoryItemType.ALIEN_CORPSE:
                        // don't draw a bandage
                        break;

                    // cloth poultice
                    case InventoryItemType.POULTICE_CLOTH:
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_upperarm_back", "bandage_poultice_upperArm", _bandageAlpha);
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the back hand, with gloves or cybernetic arms if equipped
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        private void DrawBackHand(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation)
        {
            // if we're supposed to draw the backHand
            if (IsBoneHidden(_backHandBoneName) == false)
            {
                // if the player has gloves
                if (Equipment.Gloves != null)
                {
                    Equipment.Gloves.DrawBackGlove(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, if they have cybernetic arms, draw their arms INSTEAD
                else if (Equipment.ArmsImplant != null)
                {
                    // Gloves take priority over an arm implant's hand.
                    Equipment.ArmsImplant.DrawBackGlove(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, just draw them plain
                else
                {
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _backHandBoneName, false);
                }
            }
        }

        /// <summary>
        /// Draws the front hand, with gloves or cybernetic arms if equipped
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        public void DrawFrontHand(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation)
        {
            // if we're supposed to draw the frontHand
            if (IsBoneHidden(_frontHandBoneName) == false)
            {
                // if the player has gloves
                if (Equipment.Gloves != null)
                {
                    Equipment.Gloves.DrawFrontGlove(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, if they have cybernetic arms, draw those INSTEAD
                else if (Equipment.ArmsImplant != null)
                {
                    Equipment.ArmsImplant.DrawFrontGlove(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, just draw them plain
                else
                {
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _frontHandBoneName, false);
                }
            }
        }

        /// <summary>
        /// Draws torso
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        private void DrawTorso(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation)
        {
            // if the player has no torso equipment OR they have torso equipment that draws their skin under it...
            if (Equipment.Torso == null || Equipment.Torso._DrawSkinUnder == true)
            {
                // draw the neck
                DrawDefaultBone(spriteBatch, animationPlayer, animation, _neckBoneName, false);

                // draw the stomach
                DrawDefaultBone(spriteBatch, animationPlayer, animation, _stomachBoneName, false);

                // draw the stomach implant overlay if we have one that is shown
                if (Equipment.StomachImplant != null && Equipment.StomachImplant.HideOnPlayer == false)
                {
                    // draw the stomach plate overlay
                    DrawBone(spriteBatch, _animationPlayer, animation, "man_stomach", "man_cyberneticStomachPlateOverlay", 1f);
                }

                // draw the ribcage
                DrawDefaultBone(spriteBatch, animationPlayer, animation, _ribcageBoneName, false);
            }

            // otherwise, if the player has stage two of the parasite, the player draw's their skin differently
            else if (LivingEntityStatusEffects._parasiteGrowthLevel >= 0.4)
            {
                // draw the stomach
                DrawDefaultBone(spriteBatch, animationPlayer, animation, _stomachBoneName, false);
            }

            // draw the chestplate
            if (Equipment.HeartImplant != null || (Equipment.LungsImplant != null && Equipment.LungsImplant.HideOnPlayer == false))
            {
                // draw the chestplate
                DrawBone(spriteBatch, _animationPlayer, animation, "man_ribcage", "man_cyberneticRibcagePlateOverlay", 1f);
            }

            // draw the socket in the chestplate if the player has arms implants
            if (Equipment.ArmsImplant != null)
            {
                // draw the chestplate socket overlay
                DrawBone(spriteBatch, _animationPlayer, animation, "man_ribcage", "man_cyberneticSocketRibcageOverlay", 1f);
            }

            // draw the shirt (if there is one equipped)
            if (Equipment.Shirt != null)
            {
                Equipment.Shirt.DrawTorso(spriteBatch, this, animation);
            }

            // draw the torso equipment (if there is one equipped)
            if (Equipment.Torso != null)
            {
                Equipment.Torso.DrawTorso(spriteBatch, this, animation);
            }

            // if the player has a bandage on their torso, draw that
            if (_torsoBandaged == true && _bandageAlpha > 0)
            {
                // draw by bandage alpha
                switch (_bandageType)
                {
                    // bandage
                    case InventoryItemType.BANDAGE_CLOTH:
                        // The torso bandage has no ALIEN_CORPSE case, so that type draws nothing
                        // here, the same as in the other bandage switches.
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_stomach", "bandage_stomach", _bandageAlpha);
                        break;

                    // primitive bandage
                    case InventoryItemType.BANDAGE_PRIMITIVE:
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_stomach", "bandage_primitive_stomach", _bandageAlpha);
                        break;

                    // poultice of cloth bandage
                    case InventoryItemType.POULTICE_CLOTH:
                        DrawBone(spriteBatch, _animationPlayer, animation, "man_stomach", "bandage_poultice_stomach", _bandageAlpha);
                        break;
                }
            }

            // if the player has a parasitic stomach burst
            if (_stomachBurst == true)
            {
                // draw stage three burst
                if (_stomachBurstPercent > 0.6)
                {
                    // Burst progress above 0.6 shows the stage-three overlay. At 0.6 or below, the
                    // regular one is used.
                    DrawBone(spriteBatch, _animationPlayer, animation, "man_stomach", "man_stomachBurstOverlay_stageThree", 1f);
                }

                // otherwise draw stage two burst
                else
                {
                    DrawBone(spriteBatch, _animationPlayer, animation, "man_stomach", "man_stomachBurstOverlay", 1f);
                }
            }
        }

        /// <summary>
        /// Draws back
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animation"></param>
        private void DrawBack(SpriteBatch spriteBatch, Animation animation)
        {
            // if the player has a back, draw it
            if (Equipment.Back != null)
            {
                Equipment.Back.DrawBack(spriteBatch, this, animation);
            }
        }

        /// <summary>
        /// Draws the player's frontwards arm and hand
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        /// <param name="forceMaleBoneNames"></param>
        public void DrawFrontArm(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation, bool forceMaleBoneNames)
        {
            // draw the frontwards upperarm if we're supposed to
            if (IsBoneHidden(_frontUpperArmBoneName) == false)
            {
                // if the player has cybernetic arms, draw that INSTEAD
                if (Equipment.ArmsImplant != null)
                {
                    Equipment.ArmsImplant.DrawFrontUpperarm(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, only do this if they don't have the top type equipped or they draw their skin under their stuff
                else if (Equipment.Arms == null || Equipment.Arms._DrawSkinUnder == true)
                {
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _frontUpperArmBoneName, false);
                }
            }

            // draw the frontwards forearm if we're supposed to
            if (IsBoneHidden(_frontForearmBoneName) == false)
            {
                // if the player has cybernetic arms, draw that INSTEAD
                if (Equipment.ArmsImplant != null)
                {
                    Equipment.ArmsImplant.DrawFrontForearm(spriteBatch, this, animationPlayer, animation);
                }

                // otherwise, only do this if they don't have the gloves type equipped or they draw their skins under
                else if (Equipment.Gloves == null || Equipment.Gloves._DrawSkinUnder == true)
                {
                    DrawDefaultBone(spriteBatch, animationPlayer, animation, _frontForearmBoneName, false);
                }

                // if the player has a shirt
                if (Equipment.Shirt != null)
                {
                    // draw the shirt forearm
                    Equipment.Shirt.DrawFrontArm(spriteBatch, this, animationPlayer, animation);
                }

                // if the player has an outer top
                if (Equipment.Arms != null)
                {
                    // draw the arms equipment forearm
                    Equipment.Arms.DrawFrontArm(spriteBatch, this, animationPlayer, animation, forceMaleBoneNames);
                }
            }
        }

        /// <summary>
        /// Draws the player's head
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animation"></param>
        private void DrawHead(SpriteBatch spriteBatch, Animation animation)
        {
            // if we're supposed to draw the face, draw the face first
            if (Equipment.Helmet == null || Equipment.Helmet._DrawSkinUnder == true)
            {
                DrawFace(spriteBatch, animation);
            }

            // if the player has a helmet, draw it now
            if (Equipment.Helmet != null)
            {
                Equipment.Helmet.DrawHelmet(spriteBatch, this, animation);
            }

            // if the player has a hat, draw that now
            if (Equipment.Hat != null)
            {
                Equipment.Hat.DrawHat(spriteBatch, this, animation);
            }
        }

        /// <summary>
        /// Draws only the player's head, including helmet and hat (lamp logic is already handled)
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void DrawHead(SpriteBatch spriteBatch)
        {
            // get the current animation
            Animation curAnimation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];

            // draw the head
            DrawHead(spriteBatch, curAnimation);
        }

        /// <summary>
        /// Draws the player's face
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animation"></param>
        private void DrawFace(SpriteBatch spriteBatch, Animation animation)
        {
            // draw the head
            DrawDefaultBone(spriteBatch, _animationPlayer, animation, _headBoneName, false);

            // if we're showing cybernetic eyes, draw that over the head
            if (Equipment.EyesImplant != null && Equipment.EyesImplant.HideOnPlayer == false)
            {
                DrawBone(spriteBatch, _animationPlayer, animation, _headBoneName, "man_cyberneticOcularPlateOverlay", 1f);
            }

            // if we're supposed to draw facial hair
            if (Equipment.Helmet == null || Equipment.Helmet.HidesFacialHair == false)
            {
                if (Equipment.Hat == null || Equipment.Hat.HidesFacialHair == false)
                {
                    DrawBone(spriteBatch, _animationPlayer, animation, _headBoneName, _curFacialHairTextureName, 1f);
                }
            }

            // if we're supposed to draw hair
            if (Equipment.Helmet == null || Equipment.Helmet.HidesHair == false)
            {
                if (Equipment.Hat == null || Equipment.Hat.HidesHair == false)
                {
                    // draw the hair
                    DrawBone(spriteBatch, _animationPlayer, animation, _headBoneName, _curHairTextureName, 1f);

                    // if the player has a rat tail
                    if (HasRatTail)
                    {
                        // draw the rat tail
                        DrawBone(spriteBatch, _animationPlayer, animation, _headBoneName, _curRatTailTextureName, 1f);
                    }
                }
            }
        }
        
        /// <summary>
        /// Draws player, uses pos to determine draw pos
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="position"></param>
        private void DrawPlayer(SpriteBatch spriteBatch, Vector2 position, bool flipHorizontal, bool flipVertical, float rotation, Color tintColor, Vector2 scale, Matrix cameraTransform)
        {
            // stop if the current animation is empty
            if (string.IsNullOrEmpty(_animationPlayer.CurrentAnimation))
            {
                // Without a current animation there is no key to look up in Animations.
                return;
            }

            // get the current animation
            Animation curAnimation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];

            // combine the inputted flips with the keyframe flips
            flipHorizontal |= curAnimation.Keyframes[_animationPlayer.CurrentKeyframeIndex].FlipHorizontally;
            // The flags are ORed, so a keyframe can add a flip but cannot undo one passed in.
            flipVertical |= curAnimation.Keyframes[_animationPlayer.CurrentKeyframeIndex].FlipVertically;

            // draw the player
            spriteBatch.Begin( SpriteSortMode.BackToFront, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, RasterizerState.CullNone, null,
                               Matrix.CreateScale(scale.X * (flipHorizontal ? -1 : 1), scale.Y * (flipVertical ? -1 : 1), 1) *
                               Matrix.CreateRotationZ(rotation) *
                               Matrix.CreateTranslation(position.X, position.Y, 0) * cameraTransform);

            // Position is zero because the translation is already in the batch matrix. Passing it
            // again would offset the player twice.
            Draw(spriteBatch, tintColor, new Vector2(0, 0));

            // end the spritebatch
            spriteBatch.End();
        }

        public void Draw(SpriteBatch spriteBatch, Color tintColor, Vector2 position)
        {
            // This assumes CurrentAnimation names an existing animation; unlike DrawPlayer, there
            // is no empty check here.
            Animation curAnimation = _animationPlayer.Animations[_animationPlayer.CurrentAnimation];

            // draw the animationPlayer
            for (int i = 0; i < curAnimation.Keyframes[0].Bones.Count; i++)
            {
                // The bone count is taken from keyframe 0, so every keyframe must hold at least
                // that many bones.
                Bone currentBone = curAnimation.Keyframes[_animationPlayer.CurrentKeyframeIndex].Bones[i];

                // don't draw hidden bones
                if (currentBone.Hidden)
                {
                    continue;
                }

                // Flips are applied through a negative scale, so SpriteEffects stays None.
                SpriteEffects spriteFlip = SpriteEffects.None;
                Vector2 scale = _animationPlayer.BoneTransformations[i].Scale;

                // compute the differences between the two flips
                if (currentBone.TextureFlipHorizontal)
                {
                    scale.X *= -1;
                }
                if (currentBone.TextureFlipVertical)
                {
                    scale.Y *= -1;
                }

                spriteBatch.Draw(
                    curAnimation.Textures[currentBone.TextureIndex].Texture,
                    position + _animationPlayer.BoneTransformations[i].Position,
                    curAnimation.Textures[currentBone.TextureIndex].TextureBounds.Location,
                    tintColor,
                    _animationPlayer.BoneTransformations[i].Rotation,
                    curAnimation.Textures[currentBone.TextureIndex].TextureBounds.Origin,
                    scale,
                    spriteFlip,
                    0.0f);
            }
        }

        /// <summary>
        /// Draws the bone of the player's skin
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="animationPlayer"></param>
        /// <param name="animation"></param>
        /// <param name="boneName"></param>
        /// <param name="_textureName"></param>
        /// <param name="alpha"></param>
        private void DrawBone(SpriteBatch spriteBatch, AnimationPlayer animationPlayer, Animation animation, string boneName, string _textureName, float alpha)
        {
            // The bone index is looked up before the keyframe check and is reused for both the
            // keyframe bones and the transforms.
            int boneIndex = animationPlayer.GetBoneTransformIndex(boneName);

            // if the player is animating a shaky attack that is over, don't draw
            if (animationPlayer.CurrentKeyframeIndex >= animation.Keyframes.Count)
            {
                // The keyframe index can run past the animation's end, and indexing the keyframe
                // list would then throw.
                return;
            }

            // only do things if the bone is NOT hidden
            Bone curBone = animation.Keyframes[animationPlayer.CurrentKeyframeIndex].Bones[boneIndex];

            // don't draw hidden bones or bones without a texturename
            if (curBone.Hidden || _textureName == null)
            {
                return;
            }

            SpriteEffects spriteFlip = SpriteEffects.None;

            // create the new scale vector
            Vector2 scale = animationPlayer.BoneTransformations[boneIndex].Scale;

            // compute the differences between the two flips
            if (curBone.TextureFlipHorizontal)
            {
                scale.X *= -1;
            }
            if (curBone.TextureFlipVertical)
            {
                scale.Y *= -1;
            }

            // capture the texture bounds for this bone's texture
            TextureBounds bounds = _playerTextureDictionary.TextureCollection[_textureName];

            spriteBatch.Draw(
                _playerTextureDictionary.Texture,
                animationPlayer.BoneTransformations[boneIndex].Position,
                bounds.Location,
                _drawColor * alpha,
                animationPlayer.BoneTransformations[boneIndex].Rotation,
                bounds.Origin,
                scale,
                spriteFlip,
                0.0f);
        }

        //----------------------------------------------
        // Respawn Functions
        //----------------------------------------------

        /// <summary>
        /// Clears all of the player's equipment, but keeps the gems, lens, battery, capacitor, keycard and scan target
        /// </summary>
        public void ClearEquipment()
        {
            // remember the items that survive the clearing
            InventoryItem grappleGem = _equipment.GrappleGem;
            // These must be read before _equipment is replaced, or they are lost with the old
            // instance.
            InventoryItem extractGem = _equipment.ExtractGem;
            InventoryItem illuminateGem = _equipment.IlluminateGem;
            InventoryItem manipulateGem = _equipment.ManipulateGem;
            InventoryItem scanGem = _equipment.ScanGem;
            InventoryItem lens = _equipment.Lens;
            InventoryItem battery = _equipment.Battery;
            InventoryItem capacitor = _equipment.Capacitor;
            InventoryItem keycard = _equipment.Keycard;
            InventoryItem scanTarget = _equipment.ScanTarget;

            // start with fresh equipment
            _equipment = new Equipment(this);

            // clear the equipment windows
            SpaceGame._hud._equipWindow.ClearAllEquipment();
            // The cybernetics are unequipped before the window is cleared.
            SpaceGame._hud._cyberneticsWindow.UnequipAllCybernetics();
            SpaceGame._hud._cyberneticsWindow.ClearAllEquipment();

            // put the remembered items back
            _equipment.GrappleGem = grappleGem;
            _equipment.ExtractGem = extractGem;
            _equipment.IlluminateGem = illuminateGem;
            _equipment.ManipulateGem = manipulateGem;
            _equipment.ScanGem = scanGem;
            _equipment.Lens = lens;
            _equipment.Battery = battery;
            _equipment.Capacitor = capacitor;
            _equipment.Keycard = keycard;
            _equipment.ScanTarget = scanTarget;
        }

        /// <summary>
        /// Resets the player's state after a simple respawn
        /// </summary>
        public void SimpleRespawned()
        {
            // cancel any grapple in progress
            if (_grappleLaser != null)
            {
                _grappleLaser.CancelGrapple(this);
            }

            // restore a quarter of the health and empty the stomach
            Health = MaxHealth / 4f;
            FullnessPercent = 0f;

            // reset the body damage
            _missingHead = false;
            _stomachBurst = false;
            _stomachBurstPercent = 0;
            // Growth is reset before the texture names are recompiled, so the stage-two pelvis and
            // stomach names are dropped.
            LivingEntityStatusEffects._parasiteGrowthLevel = 0;

            // the player is alive again
            Dying = false;
            IsDead = false;
            ClearStatusEffects();

            // rebuild the body texture names
            CompileStomachTexturename();
            // This must follow the resets above, since the names depend on parasite growth.
            CompilePelvisTexturename();
            CompileRibcageTexturename();

            // recalculate the equipment effects
            _equipment.CalculateEffects = true;

            // empty the hands
            _quickSlotHeldItem = null;
            _nextQuickSlotHeldItem = null;

            // face right and idle
            IsFlipped = true;
            // IsFlipped true together with Direction 1 is the facing-right state.
            Direction = 1;
            _animationPlayer.StartAnimation(_idleString, false);
        }

        /// <summary>
        /// Returns the nearest active xenolith on the map, or null if there is none
        /// </summary>
        /// <returns></returns>
        public SP_Xenolith GetNearestActiveXenolith()
        {
            SP_Xenolith nearestXenolith = null;
            // The starting value of 0 is never compared on its own, because the null check accepts
            // the first active xenolith.
            float nearestDistance = 0f;

            // go through all the xenoliths
            foreach (StaticPrefab staticPrefab in Map._xenoliths)
            {
                if (staticPrefab.StaticPrefabType == StaticPrefabType.XENOLITH)
                {
                    // The type check comes before the cast, so xenolith is not null for prefabs of
                    // the XENOLITH type.
                    SP_Xenolith xenolith = staticPrefab as SP_Xenolith;

                    // only active xenoliths count
                    if (xenolith.State == "active")
                    {
                        // Distance is measured between the xenolith's centre and the player's
                        // centre.
                        float distance = GeomUtils.distance(xenolith.X + xenolith.Width / 2, xenolith.Y + xenolith.Height / 2, CurGlobalCenter.X, CurGlobalCenter.Y);

                        // keep the closest one
                        if (nearestXenolith == null || nearestDistance > distance)
                        {
                            nearestXenolith = xenolith;
                            nearestDistance = distance;
                        }
                    }
                }
            }

            return nearestXenolith;
        }

        /// <summary>
        /// Returns the nearest of the player's spacetime totems, or null if there is none
        /// </summary>
        /// <returns></returns>
        public XenoidTotem GetNearestValidHomewardTotem()
        {
            XenoidTotem nearestTotem = null;
            // float.MaxValue makes any real distance smaller. A tie keeps the earlier totem.
            float nearestDistance = float.MaxValue;

            // go through all the pets
            foreach (LivingEntity pet in Pets)
            {
                if (pet.LivingEntityType == LivingEntityType.XENOID_TOTEM)
                {
                    // The null check covers a pet typed as totem that is not a XenoidTotem.
                    XenoidTotem totem = pet as XenoidTotem;

                    // only spacetime totems count
                    if (totem != null && totem.GetTotemElement() == XeniteSymbol.ELEMENT_SPACETIME)
                    {
                        float distance = GeomUtils.distance(CurGlobalCenter, new Vector2(totem.X + totem.Width / 2, totem.Y + totem.Height / 2));

                        // keep the closest one
                        if (nearestTotem == null || distance < nearestDistance)
                        {
                            nearestTotem = totem;
                            nearestDistance = distance;
                        }
                    }
                }
            }

            return nearestTotem;
        }
    }
}
