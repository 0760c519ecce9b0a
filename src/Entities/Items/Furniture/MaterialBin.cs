/*
 * A bin that holds a count of one item type and gives them out one at a time when used. Use goes
 * through DoItemAction. When not connected to a remote server, DoItemAction lowers the count and
 * pops a new item out from the bin's horizontal centre. On a client connected to a remote server,
 * it takes the count sent with the action instead. The count is saved as an XML attribute and in
 * network state. Once it reaches zero, the use cursor is swapped for the default.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SignsOfLife.Maps;
using SignsOfLife.Entities.Items;

namespace SignsOfLife.Entities.Items.Furniture
{
    class MaterialBin : FurnitureItem
    {
        Rectangle _materialSpriteBounds;
        InventoryItemType _containedType;
        /// <summary>
        /// Every new bin starts with 10. The count also sets the height of the material sprite in
        /// DrawInWorld.
        /// </summary>
        int _quantity = 10;
        public MaterialBin(Rectangle materialSpriteBounds, InventoryItemType containedType) : base("tech_material_bin")
        {
            _materialSpriteBounds = materialSpriteBounds;
            _containedType = containedType;
            Name = "Material Bin";
            Description = "A large bin designed to hold construction materials.";

            StandOn = false;
            StandOnOptional = false;
            IsFlippable = true;

            //this inventory item is always a button.
            WorldCursorOverrideType = CursorType.USE;
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            if (_quantity > 0)
            {
                // The material sprite sinks as the bin empties, since the y offset is 10 minus the
                // count. With 10 items it draws at Pos, and with 3 it draws 7 pixels lower. It is
                // drawn before the bin so the bin frame covers it.
                spriteBatch.Draw(Texture, Pos + new Vector2(0, 10f - _quantity), _materialSpriteBounds, Color.White);
            }
            base.DrawInWorld(spriteBatch);
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if (_quantity > 0)
            {
                // The current count goes along as additionalInt. On a client connected to a remote
                // server, DoItemAction sets the count to this value instead of lowering it.
                DoItemAction(ItemAction.EJECT_ITEMS, false, Vector2.Zero, _quantity);
            } else
            {
                // An empty bin only draws a remark from the local player's AIEntity when
                // CanInterrupt allows it.
                if (SpaceGame._playerEntity.AIEntity.CanInterrupt())
                {
                    SpaceGame._playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_NORMAL, "Looks like that bin is empty.", 1.0f);

                }
            }
        }

        public override void RightClicked(Vector2 globalMousePoint)
        {
            base.RightClicked(globalMousePoint);
        }

        public override void DoItemAction(ItemAction itemAction, bool fromServer, Vector2 additionalVector, int additionalInt, PlayerEntity fromPlayer = null)
        {
            if (!SignsOfLife.Network.NetworkUtils.IsConnectedToRemoteServer)
            {
                if (itemAction == ItemAction.EJECT_ITEMS)
                {
                    if (_quantity > 0)
                    {
                        _quantity -= 1;
                        // Each call gives out exactly one freshly created item of the contained
                        // type, whatever additionalInt holds. Emptying the bin takes one use per
                        // item.
                        _map.PopItemAt(Pos.X + (Width / 2), Pos.Y + 29, InventoryItemHandler.GetNewItemByItemType(_containedType), 5.0f, 8.0f);
                    }
                }
            } else
            {
                // This branch copies the count as is for any action type, with no range check.
                _quantity = additionalInt;
            }

            if (_quantity <= 0)
            {
                // This runs after either branch, so an empty bin loses the use cursor both locally
                // and on clients.
                WorldCursorOverrideType = CursorType.DEFAULT;
            }

            base.DoItemAction(itemAction, fromServer, additionalVector, additionalInt);
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("Quantity");
            // Invariant culture keeps the saved number readable the same way under any locale.
            xmlWriter.WriteString(_quantity.ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            // A save without this attribute keeps the starting count of 10. A value that is not a
            // valid integer makes int.Parse throw.
            if (itemXMLData.Attribute("Quantity") != null)
            {
                _quantity = int.Parse(itemXMLData.Attribute("Quantity").Value, CultureInfo.InvariantCulture);
            }

            if (_quantity <= 0)
            {
                WorldCursorOverrideType = CursorType.DEFAULT;
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            
            // The count is written after the base state, so NetworkDeserialize must read it at the
            // same point.
            outmsg.Write(_quantity);
        }
        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
           

            // The base state is read first to match the write order in NetworkSerialize.
            _quantity = inmsg.ReadInt32();

            if (_quantity <= 0)
            {
                WorldCursorOverrideType = CursorType.DEFAULT;
            }
        }
    }
}
