/*
 * Provides the shared behaviour of dispensers that hold a refilling fluid amount, drawn as a
 * partly filled tank behind a glass overlay. Update sets the fluid to zero whenever the map is
 * unpowered, and otherwise refills it at one unit per second up to _maxFluidAmount.
 * _displayFluidAmount trails the real amount: it jumps up at once but drains at 100 units per
 * second, so spending shows as a falling bar. The amount travels in network messages and in a
 * FluidAmount XML attribute, and both readers snap the display value to it. Subclasses override
 * Use to spend _fluidAmount, and the base Use only has the AI remark when power is out.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;
using SignsOfLife.Particles;

namespace SignsOfLife.Entities.Items.Furniture.Tech {
    internal class TechDispenser : Placeable {
        // this is messy but I like the idea and haven't figured out a better model
        private Rectangle _fluidBounds;

        private Rectangle _overlayBounds;

        private float _displayFluidAmount;

        protected float _fluidAmount = 100;
        protected int _maxFluidAmount = 100;

        /// <summary>
        /// X and Y are the tank window's offset from the item position, and Width and Height are
        /// its size in pixels; the window is used both as the scissor area and as the top of the
        /// fluid sprite.
        /// </summary>
        Rectangle _fluidDrawBoundsOffset = new Rectangle(20, 29, 14, 27);
        Vector2 _overlayDrawPosition = new Vector2(20, 26);

        public TechDispenser(InventoryItemType itemType, string name, string baseSpriteName, Rectangle fluidBounds) : base(name, baseSpriteName) {

            Name = name;

            SetAllSprites(ContentHandler.GetItemTextureBounds(baseSpriteName));
            
            _fluidBounds = fluidBounds;

            _overlayBounds = ContentHandler.GetItemTextureBounds("tech_dispenser_glassOverlay");

            PlaceableLevel = PLACEABLE_LEVEL.STEEL;
            WorldCursorOverrideType = CursorType.USE;


        }

        public override void NetworkSerialize(BinaryWriter outmsg) {
            base.NetworkSerialize(outmsg);
            // Written after the base fields, so NetworkDeserialize must read it after the base
            // read.
            outmsg.Write(_fluidAmount);
        }

        public override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            _fluidAmount = inmsg.ReadSingle();

            _displayFluidAmount = _fluidAmount;
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("FluidAmount");
            // Invariant culture keeps the decimal separator fixed, so the value parses the same on
            // any locale, matching the parse in ReadXMLAttributes.
            xmlWriter.WriteString(_fluidAmount.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
            // Data without the attribute leaves the fluid at its initial 100.
            if (itemXMLData.Attribute("FluidAmount") != null) {
                _fluidAmount = float.Parse(itemXMLData.Attribute("FluidAmount").Value, System.Globalization.CultureInfo.InvariantCulture);
                _displayFluidAmount = _fluidAmount;
            }
        }

        public override void Update(GameTime gameTime, Map map) {
            base.Update(gameTime, map);
            if (!map.IsPowered()) {
                _fluidAmount = 0;
            } else {
                // Milliseconds divided by 1000 gives seconds, so a 16 ms frame adds 0.016 units,
                // and an empty 100-unit tank refills in 100 seconds.
                _fluidAmount += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0) * 1f;
                if (_fluidAmount > _maxFluidAmount) {
                    _fluidAmount = _maxFluidAmount;
                }
            }


            if (_displayFluidAmount < _fluidAmount) {
                _displayFluidAmount = _fluidAmount;
            } else if (_displayFluidAmount > _fluidAmount) {
                // Drains at 100 units per second, and the clamp below stops it from undershooting.
                // After a use drops the fluid from 100 to 40, the bar settles in 0.6 seconds.
                _displayFluidAmount -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000.0 * 100.0);
                if (_displayFluidAmount < _fluidAmount) {
                    _displayFluidAmount = _fluidAmount;
                }
            }

        }

        public override void DrawInWorld(SpriteBatch spriteBatch) {
            base.DrawInWorld(spriteBatch);
            // cut off the fluid at so we can do a partial fill
            Rectangle oldRect = spriteBatch.GraphicsDevice.ScissorRectangle;

            Rectangle fluidDrawDefaultRect = new Rectangle((int)(X + _fluidDrawBoundsOffset.X), (int)(Y + _fluidDrawBoundsOffset.Y), _fluidDrawBoundsOffset.Width, _fluidDrawBoundsOffset.Height);

            // The camera turns the tank window into the screen rectangle used as the scissor area.
            Rectangle fluidDrawFinalRect = SpaceGame.GetCamera().GetScreenIntersection(fluidDrawDefaultRect);


            if (fluidDrawFinalRect.Width > 0 || fluidDrawFinalRect.Height > 0) {
                spriteBatch.GraphicsDevice.ScissorRectangle = fluidDrawFinalRect;

                Vector2 lowestFluidPos = Pos + new Vector2(_fluidDrawBoundsOffset.X, _fluidDrawBoundsOffset.Y);

                // Pixels to push the fluid sprite below the window top. With display 25 of max 100
                // and a 27-pixel fluid sprite, (1 - 0.25) * 27 = 20.25, truncated to 20. The
                // scissor hides whatever falls below the window.
                int heightFromMax = (int)((1f - (_displayFluidAmount / _maxFluidAmount)) * _fluidBounds.Height);

                Vector2 displayFluidOffset = lowestFluidPos + new Vector2(0, heightFromMax);

                spriteBatch.Draw(ContentHandler.LargeItemTileSheet, displayFluidOffset,
                    _fluidBounds, Color.White);
                // Restored before the overlay so the glass is drawn whole rather than clipped to
                // the tank window.
                spriteBatch.GraphicsDevice.ScissorRectangle = oldRect;

                spriteBatch.Draw(ContentHandler.LargeItemTileSheet, Pos + _overlayDrawPosition,
                   _overlayBounds, Color.White);

            }

        }

        public override void Use(PlayerEntity playerEntity) {
            base.Use(playerEntity);

            // The base reacts only when power is out; subclasses do the dispensing when it is on.
            if (!playerEntity._map.IsPowered()) {
                if (playerEntity.AIEntity.CanInterrupt()) {
                    playerEntity.AIEntity.SayQuiet(AIEmotionalStateType.AI_DISTRESSED, "That device seems to be out of power.");
                }
            }
            
        }
    }
}
