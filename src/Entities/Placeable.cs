/*
 * Models an inventory item that can be fixed to world tiles: it stores which side it is attached
 * to, stays still while attached, and comes loose once the supporting tile becomes air. The attach
 * direction is carried through network and XML serialization and reapplied through SetAttached.
 * PlacedInWorld then turns that direction into the static flag that Update checks each frame.
 * Several sprite rectangles share one texture; _currentBounds is the one drawn and hit-tested,
 * placed so its center lines up with that of _defaultBounds. Hit tests go down to single texture
 * pixels and honor horizontal and vertical flips.
 */
using System;
using System.Linq;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;
using System.Xml.Linq;
using SignsOfLife.Utils;
using SignsOfLife.UI;
using SignsOfLife.UI.Containers;
using log4net;
using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SignsOfLife.Entities.Items.Weapons.Melee;

namespace SignsOfLife.Entities {
    /// <summary>
    /// Derives from a melee weapon, so an unattached item uses the base class update and
    /// serialization.
    /// </summary>
    class Placeable : MeleeWeapon {
        protected AttachDirection _attachedDirection;

        protected Rectangle _defaultBounds;  // this is what is set in the spritesheet
        protected Rectangle _attachedBackgroundBounds;
        protected Rectangle _attachedGroundBounds;
        protected Rectangle _attachedRight;
        /// <summary>
        /// Source rectangle used for drawing and pixel hit tests; it returns to _defaultBounds when
        /// the item is detached or dropped in a bag.
        /// </summary>
        protected Rectangle _currentBounds;

        protected bool _flippedHoriz;
        protected bool _flippedVert;

        /// <summary>
        /// True while attached; Update then holds the item still instead of running the base
        /// update.
        /// </summary>
        public bool _isStatic;

        private int _maxCheckTreeAttachTime = 1000;

        [JsonConverter(typeof(StringEnumConverter))]
        public PLACEABLE_LEVEL PlaceableLevel { get; set; }

        private bool _canAttachTop;
        private bool _canAttachBottom;
        private bool _canAttachLeft;
        private bool _canAttachRight;
        private bool _canAttachBackground;
        private bool _canAttachCenter;
        private bool _canAttachTree;
        public int _horizDistFromDefault; // the distance from the default spot from a horizontal perspective
        public int _vertDistFromDefault;  // same thing but for the vertical component
        private int _nextCheckTreeAttachTime;

        public Placeable(string itemName, string sheetItemName)
            : base(itemName, sheetItemName, "club") {
            Category = "Placeable";
            _canEquip = false;
            // Starts from the sheet's sprite rectangle; SetAllSprites can replace it later.
            _currentBounds = SpriteBounds;
            PlaceableLevel = PLACEABLE_LEVEL.NULL;
            InventoryCursorOverrideType = CursorType.NULL;
        }

        /// <summary>
        /// Sets only the equip and cursor flags; bounds and PlaceableLevel keep their type
        /// defaults.
        /// </summary>
        public Placeable() {
            _canEquip = false;
            InventoryCursorOverrideType = CursorType.NULL;
        }

        public AttachDirection AttachedDirection {
            get { return _attachedDirection; }
            set { _attachedDirection = value; }
        }
        public bool CanAttachTop {
            get { return _canAttachTop; }
            set { _canAttachTop = value; }
        }
        public bool CanAttachBottom {
            get { return _canAttachBottom; }
            set { _canAttachBottom = value; }
        }
        public bool CanAttachRight {
            get { return _canAttachRight; }
            set { _canAttachRight = value; }
        }
        public bool CanAttachLeft {
            get { return _canAttachLeft; }
            set { _canAttachLeft = value; }
        }
        public bool CanAttachBackground {
            get { return _canAttachBackground; }
            set { _canAttachBackground = value; }
        }

        public bool CanAttachCenter {
            get { return _canAttachCenter; }
            set { _canAttachCenter = value; }
        }

        public bool CanAttachTree {
            get { return _canAttachTree; }
            set { _canAttachTree = value; }
        }

        public override void NetworkSerialize(BinaryWriter outmsg) {
            base.NetworkSerialize(outmsg);
            // Written after the base fields, so NetworkDeserialize must read it at the same point.
            outmsg.Write((int)AttachedDirection);
        }

        public override void NetworkDeserialize(BinaryReader inmsg) {
            base.NetworkDeserialize(inmsg);
            // Goes through SetAttached so that a NULL direction also clears the static flag.
            SetAttached((AttachDirection)inmsg.ReadInt32());
        }

        public override void WriteXMLAttributes(XmlWriter xmlWriter) {
            base.WriteXMLAttributes(xmlWriter);
            xmlWriter.WriteStartAttribute("AttachedDirection");
            // Stored as the enum's integer value, which ReadXMLAttributes parses back.
            xmlWriter.WriteString(((int)_attachedDirection).ToString());
            xmlWriter.WriteEndAttribute();
        }

        public override void ReadXMLAttributes(XElement itemXMLData) {
            base.ReadXMLAttributes(itemXMLData);
            // Parsed with the invariant culture; if the attribute is missing, Attribute returns
            // null and reading Value throws.
            AttachDirection attachDirection = (AttachDirection)int.Parse(itemXMLData.Attribute("AttachedDirection").Value, CultureInfo.InvariantCulture);
            SetAttached((AttachDirection)attachDirection);
        }

        /// <summary>
        /// Only clears _isStatic for NULL; setting it to true happens in PlacedInWorld.
        /// </summary>
        public virtual void SetAttached(AttachDirection attachDirection) {
            _attachedDirection = attachDirection;

            if (attachDirection == AttachDirection.NULL) {
                _isStatic = false;
            }
        }

        public override void DroppedInBag() {
            base.DroppedInBag();
            _currentBounds = _defaultBounds;
        }

        /// <summary>
        /// Resets the drawn rectangle and the direction but leaves _isStatic as it was.
        /// </summary>
        public virtual void SetDetached() {
            _currentBounds = _defaultBounds;
            _attachedDirection = AttachDirection.NULL;
        }

        /// <summary>
        /// Looks one offset away from the center in the attach direction and reports whether a
        /// non-air tile is there. For BACKGROUND it checks the center itself, first in the
        /// permanent background layer and, if that is air, in the modifiable one. Directions with
        /// no case, such as CENTER or TREE, leave the point at zero and return false.
        /// </summary>
        public bool CanStickToBlocks(Map map, Vector2 globalCenter, AttachDirection attachDirection) {
            Vector2 checkTilePoint = Vector2.Zero;
            switch (attachDirection) {
                case AttachDirection.LEFT:
                    checkTilePoint = globalCenter + leftOffset;
                    break;
                case AttachDirection.RIGHT:
                    checkTilePoint = globalCenter + rightOffset;
                    break;
                case AttachDirection.TOP:
                    checkTilePoint = globalCenter + topOffset;
                    break;
                case AttachDirection.BOTTOM:
                    checkTilePoint = globalCenter + bottomOffset;
                    break;
                case AttachDirection.BACKGROUND:
                    checkTilePoint = globalCenter;
                    break;
            }

            if (checkTilePoint != Vector2.Zero) {
                Tile tile = SpaceGame.DummyTile;
                if (attachDirection == AttachDirection.BACKGROUND) {
                    tile = map.GetPermanentBackgroundTileAtPoint(checkTilePoint);
                    if (tile.IsAir()) {
                        tile = map.GetModifiableBackgroundTileAtPoint(checkTilePoint);
                    }
                } else {
                    tile = map.GetTileAtPoint(checkTilePoint);
                }
                if (!tile.IsAir()) {
                    return true;
                }
            }
            return false;
        }

        public override void Update(GameTime gameTime, Map map) {
            // While static the item is pinned: velocities are zeroed and only position correction
            // runs, with no base update.
            if (!_isStatic) {
                base.Update(gameTime, map);
            } else {
                VelX = 0;
                VelY = 0;
                UpdatePositionCorrection(gameTime);
            }

            // detach the item when the block it is attached to is gone
            if (AttachedDirection != AttachDirection.NULL && !CanAttachTree && !CanStickToBlocks(map, CurGlobalCenter, AttachedDirection)) {
                // Tree attachments skip the block check. Clearing the direction and the static
                // flag here means the next Update runs the base update again.
                SetAttached(AttachDirection.NULL);
                _isStatic = false;
            }
        }

        public override void PlacedInWorld(Map map) {
            // Turns the stored direction into the static flag when the item enters the world.
            if (_attachedDirection == AttachDirection.NULL) {
                _isStatic = false;
            } else {
                _isStatic = true;
            }
        }

        public override bool IsAtPointInWorld(Map map, Vector2 mouseGlobalPoint) {
            // Aligns the center of the hit rectangle with the center of the default sprite.
            // Example: X = 100, current width 48 and default width 32 give startX = 100 - 24 + 16
            // = 92.
            float startX = X - _currentBounds.Width / 2 + _defaultBounds.Width / 2;
            float startY = Y - _currentBounds.Height / 2 + _defaultBounds.Height / 2;
            // Uses strict comparisons, so points exactly on an edge are not hits.
            if (mouseGlobalPoint.X > startX && mouseGlobalPoint.X < startX + _currentBounds.Width && mouseGlobalPoint.Y > startY && mouseGlobalPoint.Y < startY + _currentBounds.Height) {
                // Offsets are measured in world space so they count texture pixels regardless of the
                // camera zoom.
                Vector2 localPoint = mouseGlobalPoint;
                Vector2 topLeft = new Vector2(startX, startY);

                // get the offset from the mouse point from the sprite and also the width/height of the item
                // use these two to calc the pixel on the png to get
                int xOffset = (int)Math.Floor(localPoint.X - topLeft.X);
                int yOffset = (int)Math.Floor(localPoint.Y - topLeft.Y);

                // Mirrors the offset inside the rectangle so a flipped sprite samples the matching
                // texel; with width 48, an offset of 18 becomes 30.
                if (_flippedHoriz) {
                    xOffset = (int)(_currentBounds.Width - xOffset);
                }
                if (_flippedVert) {
                    yOffset = (int)(_currentBounds.Height - yOffset);
                }

                // Converts to texel coordinates in the whole texture; the point counts as a hit
                // only where that pixel is not transparent.
                int u = _currentBounds.X + xOffset;
                int v = _currentBounds.Y + yOffset;

                return !TextureUtils.IsPixelOnTextureTransparent(Texture, u, v);
            }
            return false;
        }

        /// <summary>
        /// Probe offsets used by CanStickToBlocks, 32 units from the center along each axis; top
        /// uses negative Y.
        /// </summary>
        static Vector2 leftOffset = new Vector2(-32, 0);
        static Vector2 rightOffset = new Vector2(32, 0);
        static Vector2 topOffset = new Vector2(0, -32);
        static Vector2 bottomOffset = new Vector2(0, +32);

        /// <summary>
        /// Points the base sprite and every attachment rectangle, including the current one, at the
        /// same region.
        /// </summary>
        protected void SetAllSprites(Rectangle spriteBounds) {
            _spriteBounds = spriteBounds;

            _defaultBounds = spriteBounds;
            _attachedBackgroundBounds = spriteBounds;
            _attachedGroundBounds = spriteBounds;
            _attachedRight = spriteBounds;
            _currentBounds = spriteBounds;
        }

        public override void DrawInGridlessContainer(SpriteBatch spriteBatch, Container container, Color tintColor, Color behindTint) {
            // Combines the two flip flags into SpriteEffects flags for both draw paths below.
            SpriteEffects spriteEffects = SpriteEffects.None;
            if (_flippedHoriz && _flippedVert) {
                spriteEffects = SpriteEffects.FlipHorizontally | SpriteEffects.FlipVertically;
            } else if (_flippedHoriz) {
                spriteEffects = SpriteEffects.FlipHorizontally;
            } else if (_flippedVert) {
                spriteEffects = SpriteEffects.FlipVertically;
            }

            // The position is the scaled local offset plus the container origin, shifted by half
            // the difference between the default and current widths so a resized sprite stays
            // centered. Example: with scale 2, default width 32 and current width 48, the shift is
            // -48 + 32 = -16 pixels.
            if (_amount == 1) {
                spriteBatch.Draw(Texture, new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X - _currentBounds.Width * UIElement.UIELEMENT_SCALE_VECTOR.X / 2.0f + (float)Math.Ceiling((float)(_defaultBounds.Width * UIElement.UIELEMENT_SCALE_VECTOR.X) / 2.0f), _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y - _currentBounds.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y / 2.0f + _defaultBounds.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y / 2.0f), _currentBounds, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, spriteEffects, 0f);
            } else {
                spriteBatch.Draw(Texture, new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X + MULTIPLE_QUANTITY_SHIFT * UIElement.UIELEMENT_SCALE_VECTOR.X - _currentBounds.Width * UIElement.UIELEMENT_SCALE_VECTOR.X / 2.0f + (float)Math.Ceiling((float)(_defaultBounds.Width * UIElement.UIELEMENT_SCALE_VECTOR.X) / 2.0f), _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y - _currentBounds.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y / 2.0f + _defaultBounds.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y / 2.0f), _currentBounds, behindTint, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, spriteEffects, 0f);
                spriteBatch.Draw(Texture, new Vector2(_localPosX * UIElement.UIELEMENT_SCALE_VECTOR.X + container.X - _currentBounds.Width * UIElement.UIELEMENT_SCALE_VECTOR.X / 2.0f + (float)Math.Ceiling((float)(_defaultBounds.Width * UIElement.UIELEMENT_SCALE_VECTOR.X) / 2.0f), _localPosY * UIElement.UIELEMENT_SCALE_VECTOR.Y + container.Y - _currentBounds.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y / 2.0f + _defaultBounds.Height * UIElement.UIELEMENT_SCALE_VECTOR.Y / 2.0f), _currentBounds, tintColor, 0f, Vector2.Zero, UIElement.UIELEMENT_SCALE_VECTOR, spriteEffects, 0f);
            }
        }
    }
}
