/*
 * A container item holding a fullness value from 0 up to 100, drawn as part of a full sprite laid
 * over its empty sprite. AddFullness raises the value and caps it at the maximum, and
 * EmptyFullness resets it to zero. Each draw override turns the fill ratio into a pixel height of
 * the full sprite to overlay. The value is saved as an XML attribute, while the network overrides
 * only pass through to the base.
 */
using System;
using System.Xml.Linq;
using System.Xml;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Entities.Items.Misc;
using SignsOfLife.UI.Containers;


namespace SignsOfLife.Entities.Items.Materials
{
    class SoulVessel : InventoryItem
    {
        /// <summary>
        /// Sprite region of the full vessel, of which only part of the height is drawn, according
        /// to the fill ratio.
        /// </summary>
        Rectangle _fullBounds;

        float _curFullness = 0;
        float _maxFullness = 100;

        public SoulVessel()
            : base(0, 0, ContentHandler.GetItemTextureBounds("soulVessel_standard_empty"))
        {
            Category = "Misc";
            
            Name = "Soul Vessel";
            Description = "A weird piece of ghost-based technology. Apparently, it fills up as you kill creatures with a ghost blade.";
            NewInventoryItemType = InventoryItemType.SOUL_VESSEL;

            _fullBounds = ContentHandler.GetItemTextureBounds("soulVessel_standard_full");
        }

        public float GetFullness()
        {
            return _curFullness;
        }

        public float GetMaxFullness()
        {
            return _maxFullness;
        }

        /// <summary>
        /// Only the upper bound is enforced here. For example, at 90, adding 25 gives 100.
        /// </summary>
        public void AddFullness(float amount)
        {
            _curFullness += amount;
            if (_curFullness > _maxFullness)
            {
                _curFullness = _maxFullness;
            }
        }

        public void EmptyFullness()
        {
            _curFullness = 0;
        }

        public override void DrawInWorld(SpriteBatch spriteBatch)
        {
            base.DrawInWorld(spriteBatch);

            // A full sprite 32 high at fullness 50 gives a ratio of 0.5 and a fillHeight of 16. At
            // fullness 0 the cast gives 0 and nothing is drawn.
            float fillRatio = _curFullness / _maxFullness;

            int fillHeight = (int)((float)_fullBounds.Height * fillRatio);

            if (fillHeight > 0)
            {
                // Horizontal offset the map gives for this entity, added to the drawing position.
                float loopOffsetX = _map.DetermineEntityLoopOffsetX(this);

                // Drawn at the entity's centre with a centre origin, so it rotates by _rotation
                // about that point. The source rectangle takes the top fillHeight rows of the full
                // sprite.
                spriteBatch.Draw(ga, new Vector2(loopOffsetX + this.DisplayPos.X + this.Width / 2, this.DisplayPos.Y + this.Height / 2),
                new Rectangle(_fullBounds.X, _fullBounds.Y, _fullBounds.Width, fillHeight), Color.White * this.ObjAlpha, this._rotation, new Vector2(this.Width / 2, this.Height / 2), 1f,
                             SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// Overload taking one colour, which draws the same bottom-aligned fill as the tint
        /// overload below.
        /// </summary>
        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color color)
        {
            base.DrawInGridlessContainer(spriteBatch, container, color);

            float fillRatio = _curFullness / _maxFullness;

            int fillHeight = (int)((float)_fullBounds.Height * fillRatio);
            if (fillHeight > 0)
            {
                // Takes the bottom fillHeight rows of the full sprite and shifts the draw down by
                // the unfilled rows, so the vessel fills from the bottom. For example, height 32
                // with a fill of 16 starts 16 rows down.
                spriteBatch.Draw(ga, new Vector2(_localPosX * UI.UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                    (_localPosY + (_fullBounds.Height - fillHeight)) * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y),
                    new Rectangle(_fullBounds.X, _fullBounds.Y + _fullBounds.Height - fillHeight, _fullBounds.Width, fillHeight), color, 0f,
                    new Vector2(0, 0), UI.UIElement.UIELEMENT_SCALE_VECTOR * this.Scale, SpriteEffects.None, 0);
            }
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint)
        {
            base.DrawInGridlessContainer(spriteBatch, container, tintColor, behindTint);

            float fillRatio = _curFullness / _maxFullness;

            int fillHeight = (int)((float)_fullBounds.Height * fillRatio);
            if (fillHeight > 0)
            {
                spriteBatch.Draw(ga, new Vector2(_localPosX * UI.UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                    (_localPosY + (_fullBounds.Height - fillHeight)) * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y),
                    new Rectangle(_fullBounds.X, _fullBounds.Y + _fullBounds.Height - fillHeight, _fullBounds.Width, fillHeight), tintColor, 0f,
                    new Vector2(0, 0), UI.UIElement.UIELEMENT_SCALE_VECTOR * this.Scale, SpriteEffects.None, 0);
            }
        }

        public override void DrawInSimpleContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint, Rectangle localItemCellBounds)
        {
            base.DrawInSimpleContainer(spriteBatch, container, tintColor, behindTint, localItemCellBounds);

            // Fits the sprite to a 40 by 40 cell, where the smaller ratio wins and the scale is
            // never above 1.
            float scaleFactor = 1;

            // Scale down accordingly
            float desiredWidth = 40f;
            float desiredHeight = 40f;
            float widthRatio = desiredWidth / this.Width;
            float heightRatio = desiredHeight / this.Height;
            if (widthRatio < heightRatio)
            {
                scaleFactor = widthRatio;
            }
            else
            {
                scaleFactor = heightRatio;
            }

            // Dont scale up
            if (scaleFactor > 1)
            {
                scaleFactor = 1;
            }

            float fillRatio = _curFullness / _maxFullness;

            int fillHeight = (int)((float)_fullBounds.Height * fillRatio);
            if (fillHeight > 0)
            {
                // Centres the scaled sprite in the cell and takes the bottom fillHeight rows. It
                // then pushes the draw down by Height minus fillHeight, added after the UI
                // scaling.
                spriteBatch.Draw(ga, new Vector2(((localItemCellBounds.X + (localItemCellBounds.Width / 2)) - (this.Width * scaleFactor) / 2) * UI.UIElement.UIELEMENT_SCALE_VECTOR.X + container.X,
                    ((localItemCellBounds.Y + (localItemCellBounds.Height / 2)) - (this.Height * scaleFactor) / 2) * UI.UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y + (this.Height - fillHeight)),
                    new Rectangle(_fullBounds.X, _fullBounds.Y + _fullBounds.Height - fillHeight, _fullBounds.Width, fillHeight), tintColor, 0f,
                    new Vector2(0, 0), UI.UIElement.UIELEMENT_SCALE_VECTOR * scaleFactor, SpriteEffects.None, 0);
            }
        }

        // Serialize
        public override void NetworkSerialize(BinaryWriter outmsg)
        {
            base.NetworkSerialize(outmsg);
        }

        public override void NetworkDeserialize(BinaryReader inmsg)
        {
            base.NetworkDeserialize(inmsg);
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter)
        {
            base.WriteXMLAttributes(xmlWriter);

            xmlWriter.WriteStartAttribute("Fullness");
            // Written with the invariant culture, so the decimal separator matches the invariant
            // parse in ReadXMLAttributes.
            xmlWriter.WriteString(GetFullness().ToString(System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData)
        {
            base.ReadXMLAttributes(itemXMLData);

            // A missing attribute leaves the fullness at 0. A present one is assigned directly,
            // without going through AddFullness.
            if (itemXMLData.Attribute("Fullness") != null)
            {
                float readVal = float.Parse(itemXMLData.Attribute("Fullness").Value, System.Globalization.CultureInfo.InvariantCulture);
                _curFullness = readVal;
            }
        }



    }
}
