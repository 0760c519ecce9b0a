/*
 * A datapad item whose text id is held by its own GumpDatapad window rather than by the item. When
 * the local player uses it, the window is centred on the screen and shown as a temporary HUD
 * element. If the id has text data, the datapad is also added to the bestiary. SetTextID is the
 * route taken by XML loading and network sync, so it also renames the item from BestiaryTitle. The
 * id is saved and sent as an integer.
 */
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using SignsOfLife.UI.Gumps;
using SignsOfLife.XML;

namespace SignsOfLife.Entities.Items
{
    /// <summary>
    /// A readable datapad: using it opens its text and downloads it into the bestiary.
    /// </summary>
    class Datapad : InventoryItem
    {
        /// <summary>
        /// One window per datapad, made in the constructor. GetTextID and SetTextID read and write
        /// the id through it.
        /// </summary>
        GumpDatapad _gumpDatapad;

        /// <summary>
        /// UNDEFINED marks a missing bestiary entry; while BestiaryTitle is still UNDEFINED,
        /// SetTextID names the item "Datapad".
        /// </summary>
        public string BestiaryCategory = "UNDEFINED";
        public string BestiaryTitle = "UNDEFINED";

        public Datapad() : base(0, 0, ContentHandler.GetItemTextureBounds("datapad"))
        {
            Name = "Datapad";
            Description = "A small handheld computer. It still holds some data.";
            Category = "datapads";
            NewInventoryItemType = InventoryItemType.DATAPAD;
            Stackable = false;
            InventoryCursorOverrideType = CursorType.USE;
            WorldCursorOverrideType = CursorType.USE;
            _gumpDatapad = new GumpDatapad(0, 0);
        }

        public int GetTextID()
        {
            return _gumpDatapad.GetTextID();
        }

        public void SetTextID(int id)
        {
            _gumpDatapad.SetTextID(this, id);
            // An id without text data leaves the text unset (an empty datapad).
            if (Config.GetDatapadTextDataByID(id) != null)
            {
                _gumpDatapad.CleanText();
            }
            // The name is read after the gump call, so a BestiaryTitle set by then is used.
            Name = BestiaryTitle != "UNDEFINED" ? BestiaryTitle : "Datapad";
        }

        public override void Use(PlayerEntity playerEntity)
        {
            base.Use(playerEntity);
            if (playerEntity != SpaceGame._playerEntity)
            {
                return;
            }
            // Centre of the viewport; the window's top-left is offset by half its size. Example: a
            // 1280x720 viewport and a 400x300 window give (440, 210).
            Vector2 center = new Vector2(SpaceGame.GetGraphicsDevice().Viewport.Width / 2f, SpaceGame.GetGraphicsDevice().Viewport.Height / 2f);
            _gumpDatapad.X = center.X - _gumpDatapad.Width / 2f;
            _gumpDatapad.Y = center.Y - _gumpDatapad.Height / 2f;
            SpaceGame._hud.AddTempUIElement(_gumpDatapad);
            // A datapad whose id has no text data still opens, but it is not added to the
            // bestiary.
            if (Config.GetDatapadTextDataByID(GetTextID()) != null)
            {
                SpaceGame._hud._bestiary.AddDatapad(this);
            }
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("TextID");
            xmlWriter.WriteString(GetTextID().ToString(CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);
            if (itemXMLData.Attribute("TextID") != null)
            {
                // The id goes through SetTextID, so a loaded datapad gets its text and name the
                // same way as a new one.
                SetTextID(int.Parse(itemXMLData.Attribute("TextID").Value, CultureInfo.InvariantCulture));
            }
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            outmsg.Write(GetTextID());
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            // Matches NetworkSerialize: base fields first, then one Int32 text id.
            SetTextID(inmsg.ReadInt32());
        }
    }
}
