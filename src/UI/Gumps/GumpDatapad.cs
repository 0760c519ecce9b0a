/*
 * Datapad gump that shows a block of text, which scrolls while the left button is held on its up
 * or down strip. SetTextID fetches the text entry for an id and copies its bestiary category and
 * title onto the datapad item. CleanText has to follow: it fills in bracketed name tokens, wraps
 * the text and measures its height. Draw renders the cleaned text in a clipped window shifted by
 * the scroll offset, and Update caps that offset with the measured height.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.Items;
using SignsOfLife.Entities.Items.Blueprints;
using SignsOfLife.Maps;
using SignsOfLife.Prefabs;
using SignsOfLife.States;
using SignsOfLife.UI.Menus;
using SignsOfLife.Utils;
using SignsOfLife.XML;

namespace SignsOfLife.UI.Gumps
{
    class GumpDatapad : UIElement
    {

        /// <summary>
        /// -1 until SetTextID stores an id.
        /// </summary>
        private int _textID = -1;
        /// <summary>
        /// Text as fetched, with [KEY] tokens; _text holds the filled-in, wrapped copy that Draw
        /// shows.
        /// </summary>
        private string _rawText;
        private string _text;

        /// <summary>
        /// Scroll in pixels; 0 shows the top of the text.
        /// </summary>
        private float offsetY = 0;
        private float textHeight;

        /// <summary>
        /// Scroll strips in gump-local pixels; Update's strict comparisons leave their edges out.
        /// </summary>
        private Rectangle _upButtonBounds = new Rectangle(407, 75, 17, 58);
        private Rectangle _downButtonBounds = new Rectangle(407, 167, 17, 58);


        public GumpDatapad(int posX, int posY)
            : base(posX, posY)
        {
            _texture = ContentHandler.GetTexture("Sprites/Gumps/gump_datapad");
            // The gump takes its size from the whole texture.
            _spriteBounds = _texture.Bounds;

            _width = _spriteBounds.Width;
            _height = _spriteBounds.Height;
        }

        public override void Update(GameTime gameTime, Hud hud)
        {
            base.Update(gameTime, hud);

            // Scrolling runs on every update while the button is held, not once per click.
            if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed)
            {
                int mouseX = GameInput._currentMouseState.X;
                int mouseY = GameInput._currentMouseState.Y;

                int localMouseX = mouseX - (int)X;
                int localMouseY = mouseY - (int)Y;

                // Scrolls only when this gump is the topmost draggable element under the pointer,
                // so a gump lying over it blocks scrolling.
                UIElement topElement = hud.getDraggableUIElementAtPoint(mouseX, mouseY);

                if (topElement == this)
                {

                    if (localMouseX > _upButtonBounds.X && localMouseX < _upButtonBounds.X + _upButtonBounds.Width && localMouseY > _upButtonBounds.Y && localMouseY < _upButtonBounds.Y + _upButtonBounds.Height)
                    {
                        // Rate is 100 px per second; a 16.7 ms update moves the text about 1.67
                        // px.
                        offsetY -= (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 100;
                        if (offsetY < 0)
                        {
                            offsetY = 0;
                        }
                    }
                    else if (localMouseX > _downButtonBounds.X && localMouseX < _downButtonBounds.X + _downButtonBounds.Width && localMouseY > _downButtonBounds.Y && localMouseY < _downButtonBounds.Y + _downButtonBounds.Height)
                    {
                        offsetY += (float)(gameTime.ElapsedGameTime.TotalMilliseconds / 1000) * 100;

                        // Text starts 15 px below the 180 px window's top (Y+75 against Y+60). At
                        // this cap the text ends at Y+235, 5 px above the window's bottom at
                        // Y+240.
                        if (offsetY > textHeight - 160)
                        {
                            offsetY = textHeight - 160;
                        }
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, InventoryItem item, bool selected)
        {
            base.Draw(spriteBatch, item, selected);

            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, null, null, Graphics._scissorRasterizerState, null, Matrix.Identity);

            Rectangle oldScissorRect = spriteBatch.GraphicsDevice.ScissorRectangle;
            // Text window 338 by 180 px at 51,60 in the gump.
            spriteBatch.GraphicsDevice.ScissorRectangle = new Rectangle((int)X + 51, (int)Y + 60, 338, 180);

            // Int casts keep the text on whole pixels while scrolling.
            Graphics.DrawString(spriteBatch, _text, new Vector2((int)(X + 75), (int)(Y + 75 - offsetY)), DrawStringParams.Create(false, Color.Cyan, ContentHandler.SpriteFont));

            spriteBatch.GraphicsDevice.ScissorRectangle = oldScissorRect;
            spriteBatch.End();
        }

        public void SetTextID(Datapad physicalDatapad, int id)
        {
            _textID = id;

            DatapadTextData datapadTextData = Config.GetDatapadTextDataByID(id);

            // An unknown id leaves _rawText and the datapad item unchanged.
            if (datapadTextData != null)
            {
                physicalDatapad.BestiaryCategory = datapadTextData.BestiaryCategory;
                physicalDatapad.BestiaryTitle = datapadTextData.BestiaryTitle;
                _rawText = datapadTextData._text;
            }
        }

        public void CleanText()
        {
            _text = _rawText;

            int textIDIndex = _text.IndexOf("[");

            // Each pass resumes the search at the current token, or just past it when the token
            // has no "]" or an unknown key and so stays in the text.
            while (textIDIndex != -1)
            {
                string previousText = _text;
                int indexTerminator = _text.IndexOf("]", textIDIndex);
                if (indexTerminator != -1)
                {
                    // The key leaves out both brackets: "[ENGINEER]" at index 4 with "]" at 13
                    // gives the 8 characters from index 5.
                    string key = _text.Substring(textIDIndex + 1, indexTerminator - textIDIndex - 1);

                    switch (key)
                    {
                        case "XENOBIOLOGIST":
                            // The map's flag picks which of the two spellings is used.
                            if (SpaceGame._playerEntity._map._berenstainUniverse)
                            {
                                _text = _text.Substring(0, textIDIndex) + "Berenstain" + _text.Substring(indexTerminator + 1, _text.Length - indexTerminator - 1);
                            }
                            else
                            {
                                _text = _text.Substring(0, textIDIndex) + "Berenstein" + _text.Substring(indexTerminator + 1, _text.Length - indexTerminator - 1);
                            }
                            break;
                        case "ENGINEER":
                            _text = _text.Substring(0, textIDIndex) + Map._engineerSurname + _text.Substring(indexTerminator + 1, _text.Length - indexTerminator - 1);
                            break;
                        case "CAPTAIN":
                            _text = _text.Substring(0, textIDIndex) + Map._captainSurname + _text.Substring(indexTerminator + 1, _text.Length - indexTerminator - 1);
                            break;
                        case "JANITOR":
                            _text = _text.Substring(0, textIDIndex) + Map._janitorSurname + _text.Substring(indexTerminator + 1, _text.Length - indexTerminator - 1);
                            break;
                    }
                }

                // ReferenceEquals shows whether a case replaced _text, since each replacement
                // builds a new string while an unknown key or a missing "]" keeps the same
                // instance.
                textIDIndex = _text.IndexOf("[", ReferenceEquals(previousText, _text) ? textIDIndex + 1 : textIDIndex);
            }

            // Wraps at 290 px, so text starting at X+75 ends by X+365, inside the window's right
            // edge at X+389.
            _text = StringUtils.WrapText3(ContentHandler.SpriteFont, _text, 290);

            // Height after wrapping, which sets Update's scroll cap.
            textHeight = ContentHandler.SpriteFont.MeasureString(_text).Y;
        }

        public int GetTextID()
        {
            return _textID;
        }
    }
}
