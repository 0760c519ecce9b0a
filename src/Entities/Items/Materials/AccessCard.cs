/*
 * An access card item whose level, from 0 to 2, picks its sprite and rewrites its name and
 * description. SetLevel is the single place that changes the level, and both network and XML
 * loading go through it, so the sprite and text stay in step with the stored number. A separate
 * outline timer is set from outside through the public fields. Update counts that timer down, and
 * DrawInWorld overlays a faded outline sprite while time remains.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Misc;



namespace SignsOfLife.Entities.Items.Materials
{
    class AccessCard : InventoryItem
    {
        /// <summary>
        /// Starts at 0, which matches the level 0 sprite and plain Multipass text set in the
        /// constructor.
        /// </summary>
        int _level;
        Rectangle _level0Sprite;
        Rectangle _level1Sprite;
        Rectangle _level2Sprite;

        /// <summary>
        /// Milliseconds the outline stays visible. Update counts it down, and it may end slightly
        /// below zero, which still hides the outline.
        /// </summary>
        public float _outlineTimeMS;
        Rectangle _outlineBounds;
        public float _outlineAlpha;

        public AccessCard()
            : base(0, 0, ContentHandler.GetItemTextureBounds("access_card"))
        {
            Category = "MEG Equipment";

            Name = "Multipass";
            Description = "A basic access card for low level personnel. Opens level 0 doors.";
            NewInventoryItemType = InventoryItemType.ACCESS_CARD;

            _level0Sprite = ContentHandler.GetItemTextureBounds("access_card");
            _level1Sprite = ContentHandler.GetItemTextureBounds("access_card_level_1");
            _level2Sprite = ContentHandler.GetItemTextureBounds("access_card_level_2");

            _outlineBounds = ContentHandler.GetItemTextureBounds("access_card_outline");

            IsKeyItem = true;
        }

        public override void Update(GameTime gameTime, SignsOfLife.Maps.Map map)
        {
            base.Update(gameTime, map);

            if (_outlineTimeMS > 0)
            {
                _outlineTimeMS -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            if (_outlineTimeMS > 0)
            {
                // The outline is drawn 2 units up and left of the item position, at the opacity
                // held in _outlineAlpha.
                spriteBatch.Draw(ga, this.Pos + new Vector2(-2, -2), _outlineBounds, Color.White * _outlineAlpha);
            }
        }

        /// <summary>
        /// Values other than 0, 1 or 2 keep the previous sprite but still rewrite the name and
        /// description. For example, SetLevel(2) gives the name Multipass - Level 2.
        /// </summary>
        public void SetLevel(int level)
        {
            this._level = level;

            switch (_level)
            {
                case 0:
                    _spriteBounds = _level0Sprite;
                    break;

                case 1:
                    _spriteBounds = _level1Sprite;
                    break;

                case 2:
                    _spriteBounds = _level2Sprite;
                    break;
            }

            this.Name = "Multipass - Level " + GetLevel();
            this.Description = "An access card that has been coded for level " + GetLevel() + " personnel. Can be securely equipped in the MEG tool.";
        }

        public int GetLevel()
        {
            return this._level;
        }

        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
            // Written after the base fields, and NetworkDeserialize reads the same Int32 in the
            // same order.
            outmsg.Write(GetLevel());
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
            SetLevel(inmsg.ReadInt32());
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            xmlWriter.WriteStartAttribute("Level");
            xmlWriter.WriteString(GetLevel().ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            // Without a Level attribute the card keeps its constructor state of level 0 and the
            // plain Multipass text.
            if (itemXMLData.Attribute("Level") != null)
            {
                int readVal = Int32.Parse(itemXMLData.Attribute("Level").Value, System.Globalization.CultureInfo.InvariantCulture);
                SetLevel(readVal);
            }
        }
    }
}
