/*
 * Shared base for wearable armor and clothing: constructors pull stats from the armor config keyed
 * by item name, draw methods render the icon in the world and in containers, and Use puts the item
 * into the slot named by EquipSlot. Equipping goes Use, then UseEquipArmor, which moves items
 * between the equip window, inventory and containers and finally calls equipPlayer. Subclasses
 * override equipPlayer to fill their slot before the base sends the equipment over the network.
 * Each hue pass sets the color shader's blend and desaturation before a draw and resets them after
 * it. The weave type is added to network and XML data after the base item's fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Tools;
using SignsOfLife.Network;
using System.Globalization;
using SignsOfLife.UI.Containers;
using SignsOfLife.XML;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Maps;
using SignsOfLife.UI;
using Demina;
using SignsOfLife.Entities.Player;
using SignsOfLife.Particles;
using SignsOfLife.Audio;
using SignsOfLife.Entities.NPCs.Aliens;

namespace SignsOfLife.Entities.Items.Armor
{
    class ArmorItem : InventoryItem
    {
        readonly bool _ignoreThis;
        /// <summary>
        /// Texture dictionary path used for the item texture in the named constructor and for the
        /// shared static texture; subclasses such as BackArmor also pass it when looking up texture
        /// rectangles.
        /// </summary>
        protected const string ANIMATION_DICTIONARY_PATH = "Animations/HumanMale/humanMale_Dict";
        /// <summary>
        /// Loaded on the first construction of any armor item and then reused by every instance,
        /// because each constructor loads it only while it is still null.
        /// </summary>
        protected static Texture2D _ManCompiledTexture;
        private string _setString;
        private float _damageReductionPercent;
        private float _damageReductionFlat;
        private float _encumbrance;
        public bool _DrawSkinUnder;
        /// <summary>
        /// Selects which branch of Use runs and so which equipment slot the item goes into; a value
        /// with no case in Use equips nothing.
        /// </summary>
        public EquipSlot EquipSlot { get; set; }
        /// <summary>
        /// Filled from Config by Name in the two constructors that take a name; the parameterless
        /// constructor does not look it up.
        /// </summary>
        public XML.ArmorPieceData ArmorPieceData;
        /// <summary>
        /// Persisted as a single byte in both network and XML data, so its values must fit in a
        /// byte; in XML it is left out when it is NULL.
        /// </summary>
        public ArmorPatchType ArmorWeave;
        public bool Augmented;
        public float EnergyDrainPerSecond;
        /// <summary>
        /// Not created in this class; PlayParticleTriggers enumerates it directly, so it has to be
        /// assigned before that call, and the same holds for SoundFXTriggers with
        /// PlaySoundFXTriggers.
        /// </summary>
        public List<ArmorParticleTrigger> ParticleTriggers;
        public List<ArmorSoundTrigger> SoundFXTriggers;

        /// <summary>
        /// Passes no texture and empty bounds to the base and skips the config lookup, so name,
        /// stats and ArmorPieceData are left for the caller to set; it still sets up the shared
        /// texture, the equip cursor and hue support.
        /// </summary>
        public ArmorItem()
            : base(0, 0, null, Rectangle.Empty)
        {
            if(_ManCompiledTexture == null)
            {
                _ManCompiledTexture = ContentHandler.getTextureDictionary(ANIMATION_DICTIONARY_PATH).Texture;
            }
            InventoryCursorOverrideType = CursorType.EQUIP_ARMOR;
            CanHue = true;
        }

        /// <summary>
        /// Builds a piece whose icon is the spriteBounds region of the animation texture
        /// dictionary, then copies set, damage reduction, description and encumbrance from the
        /// config entry for name.
        /// </summary>
        public ArmorItem(Rectangle spriteBounds, EquipSlot slot, string name)
            : base(0, 0, ContentHandler.getTextureDictionary(ANIMATION_DICTIONARY_PATH).Texture, spriteBounds)
        {
            // Name is assigned before the config lookup below because the lookup is keyed on it.
            Name = name;
            Category = "Armor";
            EquipSlot = slot;

            ArmorPieceData = Config.GetArmorPieceConfigData(Name);
            SetString = ArmorPieceData.SetString;
            DamageReductionPercent = ArmorPieceData.DamageReductionPercent;
            DamageReductionFlat = ArmorPieceData.DamageReductionFlat;
            Description = ArmorPieceData.Description;
            // Encumbrance is stored in the inherited Weight, which the Encumbrance property reads
            // back.
            Weight = ArmorPieceData.Encumbrance;

            if(_ManCompiledTexture == null)
            {
                _ManCompiledTexture = ContentHandler.getTextureDictionary(ANIMATION_DICTIONARY_PATH).Texture;
            }
            InventoryCursorOverrideType = CursorType.EQUIP_ARMOR;
            CanHue = true;
        }

        /// <summary>
        /// Same config-driven setup as above, but through the base constructor that takes no
        /// texture; ignoreThis is only stored.
        /// </summary>
        public ArmorItem(Rectangle spriteBounds, EquipSlot slot, string name, bool ignoreThis)
            : base(0,0,spriteBounds)
        {
            _ignoreThis = ignoreThis;
            Name = name;
            Category = "armor";
            EquipSlot = slot;

            ArmorPieceData = Config.GetArmorPieceConfigData(Name);
            SetString = ArmorPieceData.SetString;
            DamageReductionPercent = ArmorPieceData.DamageReductionPercent;
            DamageReductionFlat = ArmorPieceData.DamageReductionFlat;
            Description = ArmorPieceData.Description;
            Weight = ArmorPieceData.Encumbrance;

            if (_ManCompiledTexture == null)
            {
                _ManCompiledTexture = ContentHandler.getTextureDictionary(ANIMATION_DICTIONARY_PATH).Texture;
            }
            InventoryCursorOverrideType = CursorType.EQUIP_ARMOR;
            CanHue = true;
        }

        /// <summary>
        /// Display name for a weave type; NULL and any value without its own case fall to "None".
        /// </summary>
        public static string GetArmorWeaveName(ArmorPatchType armorWeaveType)
        {
            switch (armorWeaveType)
            {
                case ArmorPatchType.OPTICAL_CAMO:
                    return "Optical Camo";
                case ArmorPatchType.CERAMIC_PLATES:
                    return "Ceramic Plates";
                case ArmorPatchType.CNT_MESH:
                    return "CNT Mesh";
                case ArmorPatchType.NULL:
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Fires every particle trigger whose TriggerType equals particleTrigger exactly. Each
        /// effect is placed at the attached bone's global position plus the trigger offset and
        /// turned by that bone's current rotation.
        /// </summary>
        public void PlayParticleTriggers(PlayerEntity playerEntity, string particleTrigger)
        {
            foreach (ArmorParticleTrigger triggerEntry in ParticleTriggers)
            {
                if (triggerEntry.TriggerType == particleTrigger)
                {
                    Vector2 particlePosition = playerEntity.GetGlobalBonePosition(triggerEntry.AttachedBone, new Vector2(triggerEntry.OffsetX, triggerEntry.OffsetY));
                    int boneIndex = playerEntity._animationPlayer.GetBoneTransformIndex(triggerEntry.AttachedBone);
                    // A trigger naming a bone whose index is not below the transform count is
                    // skipped instead of reading past the array.
                    if(playerEntity._animationPlayer.BoneTransformations.Length > boneIndex)
                    {
                        float rotation = playerEntity._animationPlayer.BoneTransformations[boneIndex].Rotation;
                        // When the player faces right the angle is mirrored to π − r, so a bone
                        // rotation of 0.3 becomes about 2.84; facing left uses it unchanged.
                        if (!playerEntity.FacingLeft)
                        {
                            rotation *= -1;
                            rotation += (float)Math.PI;
                        }
                        ParticleHandler.TriggerManagedOnce(triggerEntry.ParticlePath, particlePosition, ParticleDepth.OVER_LIGHTING, rotation);
                    }
                }
            }
        }

        /// <summary>
        /// Plays every sound trigger whose TriggerType equals the given string, each at the
        /// player's current center.
        /// </summary>
        public void PlaySoundFXTriggers(PlayerEntity playerEntity, string particleTrigger)
        {
            foreach (ArmorSoundTrigger triggerEntry in SoundFXTriggers)
            {
                if (triggerEntry.TriggerType == particleTrigger)
                {
                    Vector2 particlePosition = playerEntity.CurGlobalCenter;
                    AudioHandler.PlayPositionalSoundFX(triggerEntry.SoundFXName, particlePosition, 0f);
                }
            }
        }

        /// <summary>
        /// Per-frame hook for equipped pieces; it does nothing here and subclasses override it.
        /// </summary>
        public virtual void UpdateEquipped(GameTime gameTime, PlayerEntity playerEntity)
        {

        }

        /// <summary>
        /// Draws the icon at DisplayPos, rotated about its own center. The origin is the sprite's
        /// half size and the position is shifted by the same amount, so at zero rotation the
        /// top-left sits at DisplayPos. The halves come from integer division, so a width of 15
        /// gives 7.
        /// </summary>
        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            float midX = _spriteBounds.Width / 2;
            float midY = _spriteBounds.Height / 2;

            // Tint pass: the hue color's blend texture and full desaturation are set before the
            // draw and put back afterwards, so later draws are not tinted.
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            spriteBatch.Draw(Texture, new Vector2(DisplayPos.X +midX, DisplayPos.Y +midY),
                _spriteBounds, Color.White, Rotation, new Vector2(midX, midY), Vector2.One, SpriteEffects.None, 0f);
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
            }
        }

        /// <summary>
        /// Places the icon at its local position scaled by the UI scale vector and offset by the
        /// container origin, and draws it at the UI scale times the item's Scale.
        /// </summary>
        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
        {
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }
            spriteBatch.Draw(Texture, new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X, _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y),
                _spriteBounds, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * Scale, SpriteEffects.None, 0f);
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
            }
        }

        /// <summary>
        /// Fits the icon into a 40 by 40 box without enlarging it and centers it in the cell. The
        /// smaller of the two axis ratios wins and is capped at 1: an 80 by 20 icon gives 0.5 and
        /// 2, so 0.5, while a 20 by 20 icon gives 2 and is capped to 1.
        /// </summary>
        public override void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint, Rectangle localItemCellBounds)
        {
            float scale = 1f;
            float wScale = 40f / Width;
            float hScale = 40f / Height;
            if (wScale < hScale)
            {
                scale = wScale;
            }
            else
            {
                scale = hScale;
            }
            if (scale > 1f)
            {
                scale = 1f;
            }

            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics.GetColorTexture(HueColor));
                Graphics.ColorShader.Parameters["desaturation"].SetValue(1f);
            }

            // Centering is done in unscaled cell units before the UI scale and container offset
            // are applied; for a cell at X 0 of width 48 and an icon 80 wide at scale 0.5, X is 24
            // − 20 = 4.
            spriteBatch.Draw(Texture, new Vector2((localItemCellBounds.X + (localItemCellBounds.Width / 2) - (Width * scale / 2f)) * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                (localItemCellBounds.Y + (localItemCellBounds.Height / 2) - (Height * scale / 2f)) * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y), _spriteBounds, tintColor, 0f, 
                Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR * scale, SpriteEffects.None, 0f);
            if (CanHue && HueColor != Color.Transparent)
            {
                Graphics.ColorShader.Parameters["blend"].SetValue(Graphics._transparentTexture);
                Graphics.ColorShader.Parameters["desaturation"].SetValue(0f);
            }
        }

        /// <summary>
        /// Equips this item into the slot named by EquipSlot. Each case remembers the current
        /// occupant and the slot's equip-window bounds. It then writes this item into the slot with
        /// an as cast, so a piece that is not of the slot's subclass writes null, and lets
        /// UseEquipArmor do the moving.
        /// </summary>
        public virtual void Use(PlayerEntity playerEntity, Hud hud, Map map)
        {
            NewEquipWindow equipwindow = hud.getEquipWindow();
            ArmorItem possiblyDisplacedArmor = null;
            Rectangle displacedBounds;

            switch (EquipSlot)
            {
                case EquipSlot.HELMET:
                    possiblyDisplacedArmor = playerEntity.Equipment.Helmet;
                    displacedBounds = equipwindow._equipHelmetBounds;
                    // The slot is reassigned before UseEquipArmor. The displaced item's
                    // unEquipPlayer therefore runs after the assignment, and this item's
                    // equipPlayer runs after that, giving the subclass override the last word on
                    // the slot.
                    playerEntity.Equipment.Helmet = this as HelmetArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.TORSO:
                    possiblyDisplacedArmor = playerEntity.Equipment.Torso;
                    displacedBounds = equipwindow._equipTorsoBounds;
                    playerEntity.Equipment.Torso = this as TorsoArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.LEG:
                    possiblyDisplacedArmor = playerEntity.Equipment.Legs;
                    displacedBounds = equipwindow._equipLegBounds;
                    playerEntity.Equipment.Legs = this as LegArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.BOOT:
                    possiblyDisplacedArmor = playerEntity.Equipment.Boots;
                    displacedBounds = equipwindow._equipBootBounds;
                    playerEntity.Equipment.Boots = this as BootArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.GLOVE:
                    possiblyDisplacedArmor = playerEntity.Equipment.Gloves;
                    displacedBounds = equipwindow._equipGloveBounds;
                    playerEntity.Equipment.Gloves = this as GloveArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.ARM:
                    possiblyDisplacedArmor = playerEntity.Equipment.Arms;
                    displacedBounds = equipwindow._equipArmBounds;
                    playerEntity.Equipment.Arms = this as ArmArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.HAT:
                    possiblyDisplacedArmor = playerEntity.Equipment.Hat;
                    displacedBounds = equipwindow._equipHatBounds;
                    playerEntity.Equipment.Hat = this as Clothing.HatClothing;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.SHIRT:
                    possiblyDisplacedArmor = playerEntity.Equipment.Shirt;
                    displacedBounds = equipwindow._equipShirtBounds;
                    playerEntity.Equipment.Shirt = this as Clothing.ShirtClothing;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.PANTS:
                    possiblyDisplacedArmor = playerEntity.Equipment.Pants;
                    displacedBounds = equipwindow._equipPantsBounds;
                    playerEntity.Equipment.Pants = this as Clothing.PantsClothing;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.SHOES:
                    possiblyDisplacedArmor = playerEntity.Equipment.Shoes;
                    displacedBounds = equipwindow._equipShoesBounds;
                    playerEntity.Equipment.Shoes = this as Clothing.ShoesClothing;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.BELT:
                    possiblyDisplacedArmor = playerEntity.Equipment.Belt;
                    displacedBounds = equipwindow._equipBeltBounds;
                    playerEntity.Equipment.Belt = this as Clothing.BeltClothing;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
                case EquipSlot.BACK:
                    possiblyDisplacedArmor = playerEntity.Equipment.Back;
                    displacedBounds = equipwindow._equipBackBounds;
                    playerEntity.Equipment.Back = this as BackArmor;
                    UseEquipArmor(playerEntity, hud, map, ref possiblyDisplacedArmor, displacedBounds);
                    break;
            }
            // Runs after whichever case matched, or none, to clear the HUD's hovered item.
            hud.HoveringOverItem(null);
        }

        /// <summary>
        /// Swaps this item into the equip window. A displaced piece is taken out of the window and
        /// unequipped without a network message; only the local player's displaced piece goes back
        /// into the inventory. This item is then centered in the slot bounds, removed from its
        /// current container, added to the window and equipped with notify set, so one equipment
        /// message covers the swap. The ref argument is not reassigned and the return value is this
        /// item.
        /// </summary>
        protected virtual ArmorItem UseEquipArmor(PlayerEntity playerEntity, Hud hud, Map map, ref ArmorItem armor, Rectangle bounds)
        {
            NewEquipWindow equipWindow = hud.getEquipWindow();
            if (armor != null)
            {
                equipWindow.RemoveItem(armor, true, -1, false);
                armor.unEquipPlayer(playerEntity, false);
                if (playerEntity == SpaceGame._playerEntity)
                {
                    playerEntity.GetInventory().AddItemRandom(armor, false);
                }
            }
            // Centers the icon in the slot: bounds at X 10 with width 40 and an icon 20 wide give
            // 10 + 20 − 10 = 20.
            LocalX = ((bounds.X + (bounds.Width / 2)) - (Width / 2));
            LocalY = ((bounds.Y + (bounds.Height / 2)) - (Height / 2));
            // The item has to leave its old container before it is added to the equip window.
            if (getContainer() != null)
            {
                getContainer().RemoveItem(this, true, -1, false);
            }
            equipWindow.AddItem(this, -1);
            equipPlayer(playerEntity, true);
            return this;
        }

        /// <summary>
        /// Removes the item from the map when it is in the world and a map is given, otherwise from
        /// its container if it has one, otherwise does nothing.
        /// </summary>
        protected void RemoveItem(Hud hud, Map map)
        {
            if (IsInWorld && map != null)
            {
                map.RemoveItemFromWorld(this);
            }
            else if (getContainer() != null)
            {
                getContainer().RemoveItem(this, true, -1, false);
            }
        }

        /// <summary>
        /// The base equip only sends the player's equipment when notifyNetwork is set. Overrides
        /// update the slot first and then call this, as BackArmor does, so the message carries the
        /// new state.
        /// </summary>
        public virtual void equipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            if (notifyNetwork)
            {
                SteamNetworkClient.SendEquipment(playerEntity);
            }
        }

        /// <summary>
        /// Counterpart of equipPlayer for removal; UseEquipArmor calls it with notify off.
        /// </summary>
        public virtual void unEquipPlayer(PlayerEntity playerEntity, bool notifyNetwork)
        {
            if (notifyNetwork)
            {
                SteamNetworkClient.SendEquipment(playerEntity);
            }
        }

        /// <summary>
        /// Tints with the player's draw color, or white when the player is null, and hands off to
        /// the color overload.
        /// </summary>
        public void DrawBone(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref Animation animation, string boneName, ref string _textureName, ref PlayerEntity playerEntity)
        {
            Color playerdrawColor = Color.White;
            if(playerEntity != null)
            {
                playerdrawColor = playerEntity._drawColor;
            }
            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, boneName, ref _textureName, playerdrawColor);
        }

        /// <summary>
        /// Same as the previous overload but takes the texture name by value; the ref passed on
        /// refers to this local parameter.
        /// </summary>
        public void DrawBone(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref Animation animation, string boneName, string _textureName, ref PlayerEntity playerEntity)
        {
            Color playerdrawColor = Color.White;
            if (playerEntity != null)
            {
                playerdrawColor = playerEntity._drawColor;
            }
            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, boneName, ref _textureName, playerdrawColor);
        }

        /// <summary>
        /// NPC variant: the tint is the NPC's draw color, or white when the NPC is null.
        /// </summary>
        public void DrawBone(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref Animation animation, string boneName, ref string _textureName, ref NPCEntity npcEntity)
        {
            Color playerdrawColor = Color.White;
            if (npcEntity != null)
            {
                playerdrawColor = npcEntity._drawColor;
            }
            DrawBone(ref spriteBatch, ref animationPlayer, ref animation, boneName, ref _textureName, playerdrawColor);
        }

        /// <summary>
        /// Draws one texture on a bone of the current keyframe. Position, rotation and scale come
        /// from the animation player's transform for that bone. Flips are made by negating scale
        /// axes from the keyframe's flip flags, so the sprite effects stay None. The texture always
        /// comes from the player texture dictionary, for NPCs too, so _textureName must be a key in
        /// it.
        /// </summary>
        public void DrawBone(ref SpriteBatch spriteBatch, ref AnimationPlayer animationPlayer, ref Animation animation, 
            string boneName, ref string _textureName, Color color)
        {
            int boneIndex = animationPlayer.GetBoneTransformIndex(boneName);
            Bone bone = animation.Keyframes[animationPlayer.CurrentKeyframeIndex].Bones[boneIndex];
            SpriteEffects effects = SpriteEffects.None;
            Vector2 scale = animationPlayer.BoneTransformations[boneIndex].Scale;

            if (bone.TextureFlipHorizontal) scale.X *= -1;
            if (bone.TextureFlipVertical) scale.Y *= -1;
            TextureBounds nextBounds = PlayerEntity._playerTextureDictionary.TextureCollection[_textureName];
            spriteBatch.Draw(PlayerEntity._playerTextureDictionary.Texture, animationPlayer.BoneTransformations[boneIndex].Position, nextBounds.Location,
                color, animationPlayer.BoneTransformations[boneIndex].Rotation, nextBounds.Origin, scale, effects, 0f);
        }

        /// <summary>
        /// Set name copied from config; IsInSet reads it.
        /// </summary>
        public string SetString
        {
            get
            {
                return _setString;
            }
            set
            {
                _setString = value;
            }
        }
        public float DamageReductionPercent
        {
            get
            {
                return _damageReductionPercent;
            }
            set
            {
                _damageReductionPercent = value;
            }
        }
        public float DamageReductionFlat
        {
            get
            {
                return _damageReductionFlat;
            }
            set
            {
                _damageReductionFlat = value;
            }
        }
        /// <summary>
        /// Alias of the inherited Weight with no storage of its own.
        /// </summary>
        public float Encumbrance
        {
            get
            {
                return Weight;
            }
            set
            {
                Weight = value;
            }
        }
        /// <summary>
        /// Only null counts as not in a set; an empty string still counts as in one.
        /// </summary>
        public bool IsInSet()
        {
            return SetString != null;
        }

        /// <summary>
        /// Writes the base item's data, then one byte for the weave; NetworkDeserialize reads in
        /// the same order, so the two must change together.
        /// </summary>
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write((byte)ArmorWeave);
        }

        /// <summary>
        /// Adds the weave as its numeric byte value. NULL is not written, and ReadXMLAttributes
        /// leaves the field untouched when the attribute is missing.
        /// </summary>
        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            if (ArmorWeave != ArmorPatchType.NULL)
            {
                xmlWriter.WriteStartAttribute("ArmorWeave");
                xmlWriter.WriteString(((byte)ArmorWeave).ToString() ?? "");
                xmlWriter.WriteEndAttribute();
            }
        }

        /// <summary>
        /// Parses the numeric weave with the invariant culture; byte.Parse throws on a non-numeric
        /// value or one above 255.
        /// </summary>
        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("ArmorWeave") != null)
            {
                ArmorWeave = (ArmorPatchType)byte.Parse(itemXMLData.Attribute("ArmorWeave").Value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Reads the single weave byte that NetworkSerialize writes after the base data.
        /// </summary>
        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            ArmorWeave = (ArmorPatchType)inmsg.ReadByte();
        }
    }

    /// <summary>
    /// One particle effect of an armor piece. PlayParticleTriggers fires it when TriggerType
    /// matches, places ParticlePath at AttachedBone shifted by OffsetX and OffsetY, and turns it by
    /// that bone's rotation.
    /// </summary>
    class ArmorParticleTrigger
    {
        public string TriggerType;
        public string ParticlePath;
        public string AttachedBone;
        public float OffsetX;
        public float OffsetY;
        public float OffsetDegrees;
    }

    /// <summary>
    /// One sound of an armor piece, played at the player's center by PlaySoundFXTriggers when
    /// TriggerType matches.
    /// </summary>
    class ArmorSoundTrigger
    {
        public string TriggerType;
        public string SoundFXName;
        public float Volume = 1f;
    }
}
