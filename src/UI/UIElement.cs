using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Audio;
using SignsOfLife.Utils;
using log4net.Plugin;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Containers;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI
{
    /// <summary>
    /// Base for on-screen elements. It holds position, size, sprite bounds, small labels, tooltip
    /// regions and an optional minimize button, and it keeps itself clamped to the screen each
    /// update.
    /// </summary>
    class UIElement
    {
        protected static string _simpleSpriteSheetPath = "SpriteSheets/Gumps/simpleInventoryCompiled";
        protected static string _simpleSpriteSheetMapPath = "SpriteSheets/Gumps/simpleInventoryDict";
        //A region is a tooltip that uses the mouse as its position to trigger a tooltip on hover.
        protected List<TooltipRegion> _tooltipRegions = new List<TooltipRegion>();

        //This is mostly used to check what whether an item appears in the game world when dropped.
        //There are some UI elements that you may not want to show up if you drop an item near them
        //like paperdolls on top of the player.  By default this is turned on.
        public bool AllowShiftItems = true;

        //This is the scale vector for the gump.  It may be scaled for certain gumps like the
        //container ones.
        public static Vector2 UIELEMENT_SCALE_VECTOR = new Vector2(1f, 1f);

        public static Texture2D UI_ELEMENT_TEXTURE
        {
            get { return ContentHandler.LargeItemTileSheet; }
        }

        //SMALL LABELS
        private List<string> _smallLabels = new List<string>();
        private List<Vector2> _smallLabelLocalCenterLocations = new List<Vector2>();
        private List<Color> _smallLabelColors = new List<Color>();

        //A draggable element is an element you can click on and drag around the screen.  Examples
        //include the radar screen and paper doll of the player.  By default it is draggable.
        protected bool _draggable = true;

        //This is the X and Y position of the ENTIRE UI ELEMENT.
        protected float _x;
        protected float _y;
        

        //Width and Height of the UI Element.
        protected int _width;
        protected int _height;

        //The name of the GUMP
        protected string _name = "Default";

        //The rectangle of the gump on the sprite sheet.
        protected Rectangle _spriteBounds;

        //Is this thing a permanent UI element?  If so, we cannot delete it.  We'd want this
        //for things like the toolbar (the hotkeys on the bottom).  Only primarily GUMP graphics
        //would be permanent (typically GumpUs are addons to GampGs with additional functionality).
        protected bool _permanent;

        //Is this ui element hidden?  If so, we wont be able to update it or draw it (and we sure
        //dont want to be able to click it).
        protected bool _hidden;

        //Did closing already play its sound? Need to do this in case the ui element is removed
        //during the HUD UPDATE phase (of GAME UPDATE) and the container sounds could be played repeatedly.
        protected bool _isDead;

        //Is this gump a pending removal from the HudDisplay.  
        protected bool _isRemoving;

        //The graphical button for minimizing containers.  Note that it may not
        //be always assigned.
        protected GraphicalButton _minimizeButton;
        
        //The texture sheet the gump is on.
        protected Texture2D _texture;

        //Title fields
        protected Rectangle _titleBoxMidBounds;
        protected Rectangle _titleBoxEndBounds;
        protected Rectangle _inventoryItemBounds;
        protected Vector2 _titleBoxStart = new Vector2(30, 15);
        protected Texture2D _headingTexture;

        //Closing sound types defined here so derivative classes can utilize it.
        public ContainerSoundType _containerSoundType;

        protected Rectangle _inventoryRectangle = Rectangle.Empty;
        public bool ShowOutOfMenu = false;

        //The constructors.
        public UIElement(int posX, int posY)
        {
            _x = posX;
            _y = posY;
        }
        public UIElement(int posX, int posY, Texture2D texture, Rectangle spriteBounds)
        {
            _x = posX;
            _y = posY;
            _texture = texture;
            _spriteBounds = spriteBounds;
            _width = spriteBounds.Width;
            _height = spriteBounds.Height;
            LoadHeadingSprites();
        }
        private void LoadHeadingSprites()
        {
            _headingTexture = ContentHandler.GetTexture("SpriteSheets/Gumps/simpleInventoryCompiled");
            _titleBoxMidBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "titleBoxMid");
            // The mid strip is shifted one pixel in and narrowed to a single column, so it can be
            // stretched horizontally to any width without its edges smearing.
            _titleBoxMidBounds.X++;
            _titleBoxMidBounds.Width = 1;
            _titleBoxEndBounds = ContentHandler.GetCompiledRectangle(_simpleSpriteSheetMapPath, "titleBoxEnd");
        }
        public UIElement(int posX, int posY, Texture2D texture, Rectangle spriteBounds, string name, bool draggable, bool permanent)
        {
            _x = posX;
            _y = posY;
            _texture = texture;
            _spriteBounds = spriteBounds;
            _width = _spriteBounds.Width;
            _height = _spriteBounds.Height;
            _name = name;
            _draggable = draggable;
            _permanent = permanent;
        }
        public UIElement(int posX, int posY, Rectangle spriteBounds, string name, bool draggable, bool permanent)
        {
            _x = posX;
            _y = posY;
            _texture = ContentHandler.GetTexture("UISpriteSheet");
            _spriteBounds = spriteBounds;
            _width = _spriteBounds.Width;
            _height = _spriteBounds.Height;
            _name = name;
            _draggable = draggable;
            _permanent = permanent;
        }

        //The Setters and Getters
        public float X
        {
            get { return _x; }
            set { _x = value; }
        }
        public float Y
        {
            get { return _y; }
            set { _y = value; }
        }
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public bool Draggable
        {
            get { return _draggable; }
            set { _draggable = value; }
        }
        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; }
        }
        public bool Permanent
        {
            get { return _permanent; }
            set { _permanent = value; }
        }

        public bool IsDead
        {
            get { return _isDead; }
            set { _isDead = value; }
        }

        public bool IsRemoving
        {
            get { return _isRemoving; }
            set { _isRemoving = value; }
        }

        // The tool tip regions...
        public List<TooltipRegion> TooltipRegions
        {
            get { return _tooltipRegions; }
            set { _tooltipRegions = value; }
        }

        //Heading functions
        public void DrawHeading(SpriteBatch spriteBatch, string label, InventoryItem physicalItem, Rectangle containerImageBounds)
        {
            // The label starts past half the icon's width plus 4 pixels, because the icon is
            // centred on the box start. For a 24 px icon and an 80 px label: offset 16, box width
            // 96.
            Vector2 containerLabelDimensions = ContentHandler.SpriteFontLarge.MeasureString(label);
            int labelStartOffset = 0;
            if (physicalItem != null)
            {
                labelStartOffset = physicalItem.Width / 2 + 4;
            }
            else if (this is Inventory)
            {
                labelStartOffset = _inventoryItemBounds.Width / 2 + 4;
            }
            else
            {
                labelStartOffset = containerImageBounds.Width / 2 + 4;
            }
            int containerBoxWidth = (int)containerLabelDimensions.X + labelStartOffset;
            // The scale's X of containerBoxWidth stretches the one-pixel mid column across the
            // whole label box; the end cap is then drawn right after it.
            spriteBatch.Draw(_headingTexture, new Vector2(X + _titleBoxStart.X, Y + _titleBoxStart.Y), _titleBoxMidBounds, Color.White, 0f, new Vector2(0, 0), new Vector2(containerBoxWidth, 1), SpriteEffects.None, 0f);
            spriteBatch.Draw(_headingTexture, new Vector2(X + _titleBoxStart.X + containerBoxWidth, Y + _titleBoxStart.Y), _titleBoxEndBounds, Color.White);
            if (physicalItem != null)
            {
                physicalItem.DrawScreenCentered(spriteBatch, X + _titleBoxStart.X, Y + _titleBoxStart.Y + (_titleBoxMidBounds.Height / 2), 1f, 1f, 0f);
            }
            else if (this is Inventory)
            {
                spriteBatch.Draw(_headingTexture, new Vector2(X + _titleBoxStart.X, Y + _titleBoxStart.Y + _titleBoxMidBounds.Height / 2), _inventoryItemBounds, Color.White, 0f, new Vector2(_inventoryItemBounds.Width / 2, _inventoryItemBounds.Height / 2), Vector2.One, SpriteEffects.None, 0f);
            }
            else
            {
                spriteBatch.Draw(_headingTexture, new Vector2(X + _titleBoxStart.X, Y + _titleBoxStart.Y + _titleBoxMidBounds.Height / 2), containerImageBounds, Color.White, 0f, new Vector2(containerImageBounds.Width / 2, containerImageBounds.Height / 2), Vector2.One, SpriteEffects.None, 0f);
            }
            // The text is drawn centred, so its centre is start + offset + half the label width.
            // It is cast to int to land on whole pixels.
            Graphics.DrawString(spriteBatch, label, new Vector2((int)(X + _titleBoxStart.X + containerLabelDimensions.X / 2 + labelStartOffset), (int)(Y + _titleBoxStart.Y + _titleBoxMidBounds.Height / 2)), DrawStringParams.Create(true, Color.Cyan, ContentHandler.SpriteFontLarge));
        }
        public virtual void InitializeTooltips()
        {
            _tooltipRegions.Clear();
        }

        /// <summary>
        /// Labels live in three parallel lists that are only appended to, so the returned index
        /// stays valid for GetLabel and SetLabel.
        /// </summary>
        public int AddLabel(string label, Color color, Vector2 localCenterPosition)
        {
            _smallLabels.Add(label);
            _smallLabelColors.Add(color);
            _smallLabelLocalCenterLocations.Add(localCenterPosition);
            return _smallLabels.Count - 1;
        }
        /// <summary>
        /// The index must be one returned by AddLabel; anything else throws.
        /// </summary>
        public string GetLabel(int labelIndex)
        {
            return _smallLabels[labelIndex];
        }
        public void SetLabel(int index, string label)
        {
            _smallLabels[index] = label;
        }

        public virtual void MouseMove(float localMouseX, float localMouseY)
        {
            if (_minimizeButton != null)
            {
                _minimizeButton.MouseMove(localMouseX, localMouseY);
            }
        }
        public virtual void MousePressed(float localMouseX, float localMouseY)
        {
            if (_minimizeButton != null)
            {
                _minimizeButton.MouseDown(localMouseX, localMouseY);
            }
           
        }
        public virtual void MouseUp(float localMouseX, float localMouseY)
        {
            if (_minimizeButton != null)
            {
                _minimizeButton.MouseUp(localMouseX, localMouseY);
            }
        }
        public virtual bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (_minimizeButton != null && _minimizeButton.IsAtPoint(localMouseX, localMouseY))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Marks the element for removal and plays the close sound. The soft sound here differs
        /// from the one in Close. An Inventory also toggles the player menu, and a Container tells
        /// its physical item it was closed.
        /// </summary>
        protected void MinimizeButtonPressed(object sender, EventArgs e)
        {
            _isRemoving = true;
            switch (_containerSoundType)
            {
                case (ContainerSoundType.SOFT):
                    AudioHandler.PlaySoundFX("soft_container_close");
                    break;
                case (ContainerSoundType.HARD):
                    AudioHandler.PlaySoundFX("rigid_container_close");
                    break;
            }
            // Close the inventory!
            if (this is Inventory)
            {
                GameInput.toggleMenu(SpaceGame._playerEntity);
            }

            Container cont = this as Container;
            if (cont != null)
            {
                ContainerItem contItem = cont.GetPhysicalItem() as ContainerItem;
                if (contItem != null)
                {
                    contItem.Closed();
                }
            }
        }

        public virtual void Touched(float mouseX, float mouseY)
        {

        }
        public virtual void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            // Each element begins and ends its own batch, so callers must not have the batch
            // already begun.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
            spriteBatch.Draw(_texture, new Vector2(_x, _y), _spriteBounds, Color.White);
            if (_minimizeButton != null)
            {
                _minimizeButton.Draw(spriteBatch, X, Y, 1f);
            }
            DrawLabels(spriteBatch);
            spriteBatch.End();
        }

        public virtual void DrawLabels(SpriteBatch spriteBatch)
        {
            int smallLabelCount = _smallLabels.Count;
            for (int i = 0; i < smallLabelCount; i++)
            {
                Vector2 localCenterPos = _smallLabelLocalCenterLocations[i];
                Vector2 dimensions = ContentHandler.SpriteFont.MeasureString(_smallLabels[i]);
                Color labelColor = _smallLabelColors[i];
                // The stored label position is its centre; half the text height is added before
                // the centred draw.
                Graphics.DrawString(spriteBatch, _smallLabels[i], new Vector2(X + localCenterPos.X, Y + localCenterPos.Y + dimensions.Y / 2), DrawStringParams.Create(true, labelColor));
            }
        }

        /// <summary>
        /// The right and bottom clamps run before the left and top ones. An element larger than the
        /// screen therefore ends up at 0 on that axis.
        /// </summary>
        public virtual void Update(GameTime gameTime, Hud hud)
        {
            //First, keep this thing on the screen, yo.
            if (X + Width > SpaceGame.SCREEN_WIDTH)
            {
                X = SpaceGame.SCREEN_WIDTH - Width;
            }
            if (X < 0)
            {
                X = 0;
            }
            if (Y + Height > SpaceGame.SCREEN_HEIGHT)
            {
                Y = SpaceGame.SCREEN_HEIGHT - Height;
            }
            if (Y < 0)
            {
                Y = 0;
            }
            if (!Hidden)
            {
                // Only a visible element clears the pending-removal flag; a hidden one keeps it.
                _isRemoving = false;//We are no longer pending removal
                // The mouse is made local to the element before it is handed to the minimize
                // button.
                float mouseX = GameInput._currentMouseState.X - X;
                float mouseY = GameInput._currentMouseState.Y - Y;
                //Update the minimize button
                if (_minimizeButton != null)
                {
                    _minimizeButton.Update(gameTime, mouseX, mouseY);
                }
            }
        }

        //Used for toolbar mainly-may have overlaps with other elements. Should always draw ones with hovers on top.
        public virtual bool IsAtPoint(int screenX, int screenY)
        {
            // Reading pixels from a disposed texture would fail, so the element is reported as not
            // hit.
            if (_texture.IsDisposed)
            {
                Logger.Warn("Texture disposed for element \"{0}\" ({1})", Name, GetType());
                return false;
            }

            // Maps screen coordinates to a pixel on the sprite sheet. With scale 2, a click 10 px
            // right of X lands 5 px into the sprite cell.
            int x = (int)((screenX - X) / UIELEMENT_SCALE_VECTOR.X + _spriteBounds.X);//Bounds are sprite CELLS
            int y = (int)((screenY - Y) / UIELEMENT_SCALE_VECTOR.Y + _spriteBounds.Y);

            // A hit only counts where the sprite pixel is not transparent, so clicks on
            // see-through areas miss this element.
            return !TextureUtils.IsPixelOnTextureTransparent(_texture, x, y);
        }
        /// <summary>
        /// IsDead makes the sound play at most once. The sound is only for temporary, visible
        /// elements, but IsDead is set in every case.
        /// </summary>
        public void Close(Hud hud, bool playSound=true)
        {
            if (!IsDead && playSound && hud.IsTempUIElement(this) && !this.Hidden)
            {
                switch (_containerSoundType)
                {
                    case (ContainerSoundType.SOFT):
                        AudioHandler.PlaySoundFX("inventory_rustle");
                        break;
                    case (ContainerSoundType.HARD):
                        AudioHandler.PlaySoundFX("rigid_container_close");
                        break;
                }
            }
            IsDead = true;
        }

        public virtual void ScrollUp()
        {
        }
        public virtual void ScrollDown()
        {
        }
    }
}
