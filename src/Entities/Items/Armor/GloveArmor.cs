/*
 * Base class for glove items. It stores hand and forearm texture names for male and female
 * characters, fills the GLOVE equip slot, and draws the back or front arm of a player or an NPC.
 * Each draw method chooses male textures when the entity's gender is MALE and female ones
 * otherwise, then draws the forearm bone and after it the hand bone through DrawBone. The player
 * overloads tint through the shared Graphics.ColorShader and reset it before returning; the NPC
 * overloads leave the shader untouched. Subclasses only choose one of the two constructors and
 * pass names.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;
using Demina;

namespace SignsOfLife.Entities.Items.Armor
{
    // Base class for glove armor 
    class GloveArmor : ArmorItem
    {
        /// <summary>
        /// Equip and unequip both use this constant, so they always address the same slot.
        /// </summary>
        private const EquipSlot EQUIP_SLOT = EquipSlot.GLOVE;

        /// <summary>
        /// This hand texture is drawn on both hand bones of male characters. Unlike the forearm
        /// fields, it is public.
        /// </summary>
        public string _ItemAnimationTextureName;
        public string _femaleItemAnimationTextureName;
        /// <summary>
        /// The forearm names are also exposed through the properties at the end of the class, whose
        /// setters are protected.
        /// </summary>
        private string _frontLowerArmTextureName;
        private string _backLowerArmTextureName;
        private string _femaleFrontLowerArmTextureName;
        private string _femaleBackLowerArmTextureName;

        /// <summary>
        /// Single-gender form: the female fields get the same names as the male ones, so a
        /// character of any gender draws the same glove and forearm textures. For example,
        /// Hephaestus gloves draw h_mining_forearm on all four forearm slots.
        /// </summary>
        public GloveArmor(string itemTextureName, string itemAnimationTextureName, string itemName, string frontLowerArmTextureName, string backLowerArmTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.GLOVE, itemName, true)
        {
            Category = "Glove Armor";

            _ItemAnimationTextureName = _femaleItemAnimationTextureName = itemAnimationTextureName;
            _frontLowerArmTextureName = frontLowerArmTextureName;
            _backLowerArmTextureName = backLowerArmTextureName;
            _femaleFrontLowerArmTextureName = frontLowerArmTextureName;
            _femaleBackLowerArmTextureName = backLowerArmTextureName;
        }

        /// <summary>
        /// Gendered form: each hand and forearm texture has both a male and a female name.
        /// </summary>
        public GloveArmor(string itemTextureName, string itemAnimationTextureName, string femaleItemAnimationTextureName, string itemName,
                          string frontLowerArmTextureName, string backLowerArmTextureName, string femaleFrontLowerArmTextureName, string femaleBackLowerArmTextureName)
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.GLOVE, itemName, true)
        {
            Category = "Glove Armor";

            _ItemAnimationTextureName = itemAnimationTextureName;
            _femaleItemAnimationTextureName = femaleItemAnimationTextureName;
            // This chained assignment first puts the male names into the female forearm fields.
            // The two assignments below then replace them with the female arguments, so the female
            // values are the ones kept.
            _frontLowerArmTextureName = _femaleFrontLowerArmTextureName = frontLowerArmTextureName;
            _backLowerArmTextureName = _femaleBackLowerArmTextureName = backLowerArmTextureName;
            
            _femaleFrontLowerArmTextureName = femaleFrontLowerArmTextureName;
            _femaleBackLowerArmTextureName = femaleBackLowerArmTextureName;
        }

        /// <summary>
        /// Puts this item into the player's GLOVE slot before the base method runs, so the slot is
        /// already filled when the base call runs.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EQUIP_SLOT);
          
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Clears the GLOVE slot by slot alone, without naming this item, and then calls the base
        /// method.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EQUIP_SLOT);

            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draws the arm behind the body for a player: the back forearm first, then the back hand.
        /// The shader parameters it sets are shared, so it resets them before it returns.
        /// </summary>
        public void DrawBackGlove(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            // Tinting happens only when the item can be hued and its hue is not Color.Transparent.
            // Blend then gets a texture of the hue color, and desaturation gets 1.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }

            // Gender is tested only for MALE, so any other value selects the female textures.
            if (playerEntity._playerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, ref _backLowerArmTextureName, ref playerEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backForearmBoneName, ref _femaleBackLowerArmTextureName, ref playerEntity);

            // The hand is drawn after the forearm, so in a batch that keeps call order it is drawn
            // over the forearm.
            if (playerEntity._playerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backHandBoneName, ref _ItemAnimationTextureName, ref playerEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backHandBoneName, ref _femaleItemAnimationTextureName, ref playerEntity);

            // Resets blend to the transparent texture and desaturation to 0 even when no tint was
            // set. This keeps a glove's hue from carrying over to later draws that use the same
            // shader.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// Follows the same steps as the player DrawBackGlove, but with the front forearm and front
        /// hand bones.
        /// </summary>
        public void DrawFrontGlove(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            } 
            
            if (playerEntity._playerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, ref _frontLowerArmTextureName, ref playerEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontForearmBoneName, ref _femaleFrontLowerArmTextureName, ref playerEntity);

            if (playerEntity._playerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontHandBoneName, ref _ItemAnimationTextureName, ref playerEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontHandBoneName, ref _femaleItemAnimationTextureName, ref playerEntity);

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
        }

        /// <summary>
        /// NPC overload: reads gender from the PlayerGender property and makes no shader changes,
        /// so HueColor is never applied here.
        /// </summary>
        public void DrawBackGlove(SpriteBatch spriteBatch, NPCEntity npcEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backForearmBoneName, ref _backLowerArmTextureName, ref npcEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backForearmBoneName, ref _femaleBackLowerArmTextureName, ref npcEntity);

            if (npcEntity.PlayerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backHandBoneName, ref _ItemAnimationTextureName, ref npcEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backHandBoneName, ref _femaleItemAnimationTextureName, ref npcEntity);
        }

        /// <summary>
        /// Front-arm counterpart of the NPC DrawBackGlove, with the same gender rule and no tint.
        /// </summary>
        public void DrawFrontGlove(SpriteBatch spriteBatch, NPCEntity npcEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontForearmBoneName, ref _frontLowerArmTextureName, ref npcEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontForearmBoneName, ref _femaleFrontLowerArmTextureName, ref npcEntity);
            
            if (npcEntity.PlayerGender == PlayerGender.MALE)
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontHandBoneName, ref _ItemAnimationTextureName, ref npcEntity);
            else
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontHandBoneName, ref _femaleItemAnimationTextureName, ref npcEntity);
        }

        /// <summary>
        /// Protected setters let subclasses swap forearm textures after construction. The draw
        /// methods read the fields on each call, so a change takes effect on the next draw.
        /// </summary>
        public string FrontLowerArmTextureName
        {
            get { return _frontLowerArmTextureName; }
            protected set { _frontLowerArmTextureName = value; }
        }

        public string BackLowerArmTextureName
        {
            get { return _backLowerArmTextureName; }
            protected set { _backLowerArmTextureName = value; }
        }

        public string FemaleFrontLowerArmTextureName
        {
            get { return _femaleFrontLowerArmTextureName; }
            protected set { _femaleFrontLowerArmTextureName = value; }
        }

        public string FemaleBackLowerArmTextureName
        {
            get { return _femaleBackLowerArmTextureName; }
            protected set { _femaleBackLowerArmTextureName = value; }
        }
    }
}
