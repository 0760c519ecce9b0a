/*
 * Gives edible items their shared behaviour. The primary button eats or drinks once, and the
 * secondary button hands off to the throw sequence inherited from the throwable base. Consuming
 * checks the holder's stomach room against the item's fullness share, adds that share, uses up one
 * piece, and drops the stack from the inventory when none are left. A glaze value rides along with
 * the stack through XML saves and network messages. GetGlazeTypeOfIngredient maps ingredient item
 * types to glaze flavours.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.Audio;
using SignsOfLife.Entities.Items.HeldItems.Throwables;

namespace SignsOfLife.Entities.Items.HeldItems.Consumables
{
    /// <summary>
    /// Food and drink. The primary attack eats (or drinks) one piece when the player has room
    /// for it in the stomach; the secondary attack throws one, like any throwable. A glaze from
    /// cooking is kept per stack.
    /// </summary>
    abstract class Consumable : Throwable
    {
        /// <summary>
        /// Subclasses switch this to DRINK, which only changes the sound played in Consume.
        /// </summary>
        protected ConsumeAction _consumeAction = ConsumeAction.EAT;
        /// <summary>
        /// The fraction of a full stomach, from 0 to 1, that one piece fills. For example, 0.15 is
        /// 15 percent.
        /// </summary>
        protected float _fullnessRequired;
        /// <summary>
        /// NULL means unglazed. That value is also what loading falls back to when no glaze
        /// attribute is present.
        /// </summary>
        GlazeType _glazeType = GlazeType.NULL;

        /// <summary>
        /// Unique id of the item left over after consuming (a core, a rind, an empty bottle...).
        /// </summary>
        public string ConsumeDropItemType { get; set; }

        public Consumable()
        {
            Category = "Consumable";
        }

        public Consumable(string itemSpriteName, float fullnessRequired) : base(itemSpriteName)
        {
            Category = "Consumable";
            _fullnessRequired = fullnessRequired;
        }

        public float FullnessRequired
        {
            get { return _fullnessRequired; }
            set { _fullnessRequired = value; }
        }

        public GlazeType GlazeType
        {
            get { return _glazeType; }
        }

        public void SetGlaze(GlazeType glazeType)
        {
            _glazeType = glazeType;
        }

        /// <summary>
        /// Lets a fading item (a smashed pumpkin) drop out of sight.
        /// </summary>
        public float FadeOutFactor
        {
            get { return ObjAlpha; }
            // Clamped so callers can step the fade past either end: 1.3 is stored as 1.
            set { ObjAlpha = MathHelper.Clamp(value, 0f, 1f); }
        }

        /// <summary>
        /// Fruit still hanging on its plant is growing, not lying about.
        /// </summary>
        public bool IsGrowing()
        {
            // Negative bush and tree IDs count as not attached.
            return _attachedToSpriterPlant != null || AttachedBushID >= 0 || AttachedTreeID >= 0;
        }

        /// <summary>
        /// The cooking ingredient flavour a glaze is made from.
        /// </summary>
        public static GlazeType GetGlazeTypeOfIngredient(InventoryItemType itemType)
        {
            switch (itemType)
            {
                case InventoryItemType.FRUIT_ORANGE:
                case InventoryItemType.FRUIT_CITRICA:
                    return GlazeType.CITRUS;
                case InventoryItemType.SALT:
                    return GlazeType.SAVORY;
                case InventoryItemType.BROWN_SUGAR_JAR:
                case InventoryItemType.SUGAR_BOWL:
                case InventoryItemType.SAP:
                case InventoryItemType.SPRINGTAIL_NECTAR:
                case InventoryItemType.FRUIT_SWEETY:
                    return GlazeType.SWEET;
                case InventoryItemType.BITTER_JELLY:
                    return GlazeType.TANGY;
                case InventoryItemType.FUNGI_TRUFFLE:
                    return GlazeType.UMAMI;
                case InventoryItemType.FUNGI_GREY_MUSHROOM:
                case InventoryItemType.FUNGI_SHORT_MUSHROOM:
                case InventoryItemType.FUNGI_TALL_MUSHROOM:
                case InventoryItemType.FUNGI_WIDE_MUSHROOM:
                    return GlazeType.EARTHY;
                case InventoryItemType.HERB_CATALYST:
                case InventoryItemType.HERB_REMEDIAL:
                    return GlazeType.PUNGEANT;
                case InventoryItemType.CORN:
                    return GlazeType.STARCHY;
                default:
                    // Any item type not listed is not a glaze ingredient.
                    return GlazeType.NULL;
            }
        }

        protected virtual bool CanConsume()
        {
            // Eating is refused if it would go over a full stomach. With fullness at 0.9 and a
            // 0.15 piece, the total is 1.05, so the error sound plays. At 0.85 the total is
            // exactly 1, which is still allowed.
            return _curPlayerEntity != null && _curPlayerEntity.FullnessPercent + _fullnessRequired <= 1f;
        }

        public override void PrimaryAttackStart(PlayerEntity playerEntity)
        {
            _curPlayerEntity = playerEntity;
            // The holder is stored before the check so Consume and CanConsume see it. Only the
            // local player's press goes on to eat.
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            if (CanConsume())
            {
                Consume();
            }
            else
            {
                AudioHandler.PlaySoundFX("ui_error");
            }
        }

        /// <summary>
        /// These empty overrides replace the base behaviour, so holding or releasing the primary
        /// button does nothing beyond the single consume at press.
        /// </summary>
        public override void PrimaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
        }

        public override void PrimaryAttackStop(PlayerEntity playerEntity)
        {
        }

        /// <summary>
        /// The throw runs as start, update and release of a pull, mirroring the three secondary
        /// attack calls.
        /// </summary>
        public override void SecondaryAttackStart(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStart(playerEntity);
            StartPull();
        }

        public override void SecondaryAttackUpdate(GameTime gameTime, PlayerEntity playerEntity)
        {
            base.SecondaryAttackUpdate(gameTime, playerEntity);
            UpdatePull(gameTime);
        }

        public override void SecondaryAttackStop(PlayerEntity playerEntity)
        {
            base.SecondaryAttackStop(playerEntity);
            ReleasePull(playerEntity);
        }

        /// <summary>
        /// Fills the stomach by the piece's share and uses one piece up; the last one leaves the
        /// inventory.
        /// </summary>
        protected virtual void Consume()
        {
            if (_curPlayerEntity == null)
            {
                return;
            }
            // The clamp only matters for subclasses whose CanConsume lets more through than the
            // base check does.
            _curPlayerEntity.FullnessPercent = MathHelper.Clamp(_curPlayerEntity.FullnessPercent + _fullnessRequired, 0f, 1f);
            AudioHandler.PlayPositionalSoundFX(_consumeAction == ConsumeAction.EAT ? "eat_food" : "drink_fluid", _curPlayerEntity.CurGlobalCenter);

            Amount -= 1;
            // Only the last piece removes the item object from the inventory. Before that, the
            // same stack stays held with a smaller Amount.
            if (Amount <= 0)
            {
                _curPlayerEntity.GetInventory().RemoveItem(this, true, -1, false);
            }
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            // The attribute is written only for glazed stacks. A missing attribute reads back as
            // NULL, so unglazed saves stay small.
            if (_glazeType != GlazeType.NULL)
            {
                xmlWriter.WriteStartAttribute("GlazeType");
                xmlWriter.WriteString(((int)_glazeType).ToString(CultureInfo.InvariantCulture));
                xmlWriter.WriteEndAttribute();
            }
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("GlazeType") != null)
            {
                _glazeType = (GlazeType)int.Parse(itemXMLData.Attribute("GlazeType").Value, CultureInfo.InvariantCulture);
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // The glaze is always written as an int after the base fields, and NetworkDeserialize
            // reads it in that same place. Both sides must keep this order.
            outmsg.Write((int)_glazeType);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            _glazeType = (GlazeType)inmsg.ReadInt32();
        }
    }
}
