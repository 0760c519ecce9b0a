/*
 * Defines an equippable arm armor item that sits in the ARM equipment slot and draws textures over
 * the upper-arm bones of an animated player or NPC skeleton. Each item holds four texture names: a
 * front and back pair for male wearers and a second pair for any other gender value. The shorter
 * constructor copies the one pair into both. The player draw methods tint through the shared
 * Graphics.ColorShader when the item is hueable and then reset it. The NPC overloads only pick the
 * texture and call DrawBone.
 */
using Demina;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.NPCs.Aliens;
using SignsOfLife.Entities.Player;

namespace SignsOfLife.Entities.Items.Armor
{
    internal class ArmArmor : ArmorItem
    {
        // Default textureNames of the arm's bones.
        private string _frontUpperArmTextureName, _backUpperArmTextureName;

        // The textureNames of the arm's bones when the PlayerEntity is female
        private string _femaleFrontUpperArmTextureName, _femaleBackUpperArmTextureName;

        /// <summary>
        /// Slot used by equipPlayer and unEquipPlayer; it has the same value as the EquipSlot.ARM
        /// literal both constructors pass to the base class.
        /// </summary>
        private const EquipSlot EQUIP_SLOT = EquipSlot.ARM;

        /// <summary>
        /// Single-pair constructor: the chained assignments copy the front and back names into the
        /// female fields too, so every wearer draws the same arm textures. The item icon bounds are
        /// looked up from itemTextureName as the base constructor argument.
        /// </summary>
        public ArmArmor(string itemTextureName, string itemName, string frontUpperArmTextureName, string backUpperArmTextureName) : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.ARM, itemName, true)
        {
            Category = "Arm Armor";
            _frontUpperArmTextureName = _femaleFrontUpperArmTextureName = frontUpperArmTextureName;
            _backUpperArmTextureName = _femaleBackUpperArmTextureName = backUpperArmTextureName;
        }

        /// <summary>
        /// Gendered constructor: the first pair is drawn for MALE wearers and the second pair for
        /// every other gender value.
        /// </summary>
        public ArmArmor(string itemTextureName, string itemName, string frontUpperArmTextureName, string backUpperArmTextureName, 
            string femaleFrontUpperArmTextureName, string femaleBackUpperArmTextureName) 
            : base(ContentHandler.GetItemTextureBounds(itemTextureName), EquipSlot.ARM, itemName, true)
        {
            Category = "Arm Armor";
            _frontUpperArmTextureName = frontUpperArmTextureName;
            _backUpperArmTextureName = backUpperArmTextureName;
            _femaleFrontUpperArmTextureName = femaleFrontUpperArmTextureName;
            _femaleBackUpperArmTextureName = femaleBackUpperArmTextureName;
        }

        /// <summary>
        /// Setters are protected, so only this class and subclasses can change textures after
        /// construction. The draw methods read the backing fields directly, so a changed name is
        /// used on the next draw.
        /// </summary>
        public string FrontUpperArmTextureName { get { return _frontUpperArmTextureName; } protected set { _frontUpperArmTextureName = value; } }

        public string BackUpperArmTextureName { get { return _backUpperArmTextureName; } protected set { _backUpperArmTextureName = value; } }

        public string FemaleFrontUpperArmTextureName { get { return _femaleFrontUpperArmTextureName; } protected set { _femaleFrontUpperArmTextureName = value; } }

        public string FemaleBackUpperArmTextureName { get { return _femaleBackUpperArmTextureName; } protected set { _femaleBackUpperArmTextureName = value; } }

        /// <summary>
        /// Registers this item in the wearer's ARM slot first, then lets the base class finish the
        /// equip with notifyNetwork passed through unchanged.
        /// </summary>
        public override void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.EquipArmor(this, EQUIP_SLOT);
            base.equipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Clears the ARM slot by slot rather than by item reference, then defers to the base
        /// class.
        /// </summary>
        public override void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            playerEntity.Equipment.UnequipSlot(EQUIP_SLOT);
            base.unEquipPlayer(playerEntity, notifyNetwork);
        }

        /// <summary>
        /// Draws the back upper-arm texture for a player. A tint is pushed only when CanHue is set
        /// and HueColor is not Transparent; for example, a hueable item with a red HueColor sets
        /// the blend parameter to a red color texture and desaturation to 1 before drawing.
        /// </summary>
        public void DrawBackArm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if(CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            // Only MALE selects the default textures; any other gender falls through to the female
            // pair. The backing fields are passed because C# cannot pass a property by ref.
            if(playerEntity._playerGender == PlayerGender.MALE)
            {   
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, ref _backUpperArmTextureName, ref playerEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._backUpperArmBoneName, ref _femaleBackUpperArmTextureName, ref playerEntity);
            }

            // This reset runs whether or not a tint was applied. It returns the shared ColorShader
            // to a transparent blend and zero desaturation, so the next user of the shader starts
            // from those values.
            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }

        /// <summary>
        /// Same tint, draw and reset sequence as the player DrawBackArm, but on the player's front
        /// upper-arm bone with the front texture pair.
        /// </summary>
        public void DrawFrontArm(SpriteBatch spriteBatch, PlayerEntity playerEntity, AnimationPlayer animationPlayer, Animation animation, bool forceMaleTextureNames)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1.0f);
            }

            if (playerEntity._playerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, ref _frontUpperArmTextureName, ref playerEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, playerEntity._frontUpperArmBoneName, ref _femaleFrontUpperArmTextureName, ref playerEntity);
            }

            Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
            Graphics.ColorShader.Parameters["desaturation"].SetValue(0.0f);
        }


        /// <summary>
        /// NPC overload: picks the back texture by the NPC's PlayerGender and draws it on the NPC's
        /// back upper-arm bone, setting no shader parameters.
        /// </summary>
        public void DrawBackArm(SpriteBatch spriteBatch, NPCEntity npcEntity, AnimationPlayer animationPlayer, Animation animation)
        {
            if(npcEntity.PlayerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backUpperArmBoneName, ref _backUpperArmTextureName, ref npcEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._backUpperArmBoneName, ref _femaleBackUpperArmTextureName, ref npcEntity);
            }
        }
        /// <summary>
        /// NPC overload for the front arm: picks the front texture by PlayerGender and draws it on
        /// the NPC's front upper-arm bone.
        /// </summary>
        public void DrawFrontArm(SpriteBatch spriteBatch, NPCEntity npcEntity, AnimationPlayer animationPlayer, Animation animation, bool forceMaleTextureNames)
        {
            if (npcEntity.PlayerGender == PlayerGender.MALE)
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontUpperArmBoneName, ref _frontUpperArmTextureName, ref npcEntity);
            }
            else
            {
                DrawBone(ref spriteBatch, ref animationPlayer, ref animation, npcEntity._frontUpperArmBoneName, ref _femaleFrontUpperArmTextureName, ref npcEntity);
            }
        }
    }
}
