/*
 * Draws one row of the spell list: a bind icon followed by the spell's element, action and target
 * symbols. Update runs each frame and hit-tests the mouse against the rectangle that Draw last
 * drew at. A click is therefore tested against the previous frame's position, and until the first
 * Draw it is tested against the origin. On the frame the left button goes down over the row, and
 * only when the artifact gump is the topmost element under the pointer, the gump's three dials are
 * turned to this spell's symbols.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.UI.Gumps;
using SignsOfLife.Utils;
using System;

namespace SignsOfLife.UI
{
    class SpellPanel
    {
        int _width;
        int _height;

        protected static string _hudSpriteSheetPath = "SpriteSheets/Gumps/xenite_artifactCompiled";
        protected static string _hudSpriteSheetMapPath = "SpriteSheets/Gumps/xenite_artifactMap";

        protected Texture2D _alienTexture;

        Rectangle _joinButtonBounds;
        Rectangle _joinButtonPressBounds;

        bool _pressing;

        Rectangle _elementSmallSymbol;
        Rectangle _actionSmallSymbol;
        Rectangle _targetSmallSymbol;

        Spell _spell;

        /// <summary>
        /// This texture is static, so it is loaded by the first panel created and shared by every
        /// later one.
        /// </summary>
        private static Texture2D _inventoryTexture = null;

        /// <summary>
        /// This is the screen position from the latest Draw call; Update uses it as the row's
        /// top-left corner for hit tests.
        /// </summary>
        Vector2 lastPosition = Vector2.Zero;

        public SpellPanel(Spell spell, int width, int height, GUMP_XeniteArtifact artifactGump)
        {
            _spell = spell;
            _width = width;
            _height = height;

            _alienTexture = ContentHandler.GetTexture(_hudSpriteSheetPath);

            _joinButtonBounds = spell.BindIconBounds;
            // Both rectangles start from the same bind icon, so the pressed and normal draws show
            // the same region unless one of them is changed.
            _joinButtonPressBounds = spell.BindIconBounds;

            // The small symbol rectangles are looked up once, so later changes to the spell's
            // symbols do not reach this panel.
            _elementSmallSymbol = artifactGump.GetSmallSymbolBoundsBySymbol(spell.XeniteSymbolElement);
            _actionSmallSymbol = artifactGump.GetSmallSymbolBoundsBySymbol(spell.XeniteSymbolAction);
            _targetSmallSymbol = artifactGump.GetSmallSymbolBoundsBySymbol(spell.XeniteSymbolTarget);

            if (_inventoryTexture == null)
            {
                _inventoryTexture = ContentHandler.GetTexture("SpriteSheets/InventorySpriteSheet");
            }
        }

        public void JoinButtonPressed(object sender, EventArgs e) {

        }

        public void Update(GameTime gameTime, float parentX, float parentY, UIElement artifactGump)
        {
             // The flag is cleared every frame and set again only while the button is held over
             // the row, which drives the pressed sprite in Draw.
             _pressing = false;

            if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed)
            {
                // The mouse state holds screen coordinates, which is why the row's drawn position
                // is used rather than the parent offsets. The hit area is the row's width minus 16
                // pixels.
                if (GeomUtils.IsWithinBounds(GameInput._currentMouseState.X, GameInput._currentMouseState.Y, new Rectangle((int)lastPosition.X, (int)lastPosition.Y, (int)Width - 16, (int)Height)))
                {
                    _pressing = true;

                    // The old mouse state must not be pressed, so holding the button fires this
                    // only once, on the frame of the press.
                    if (GameInput._oldMouseState.LeftButton != ButtonState.Pressed)
                    {
                        // This check stops a click from turning the dials when another element
                        // lies on top of the gump at that point.
                        if (SpaceGame._hud.getUIElementAtPoint(GameInput._currentMouseState.X, GameInput._currentMouseState.Y) == artifactGump)
                        {
                            // If the element is not a GUMP_XeniteArtifact, the cast yields null
                            // and the press is ignored.
                            var f = artifactGump as GUMP_XeniteArtifact;
                            if (f != null)
                            {
                                f._elementDial.SetDestSelectedSymbol(_spell.XeniteSymbolElement);
                                f._actionDial.SetDestSelectedSymbol(_spell.XeniteSymbolAction);
                                f._targetDial.SetDestSelectedSymbol(_spell.XeniteSymbolTarget);
                            }
                        }
                    }
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY) {

            lastPosition = position;

            // The icon's centre sits 23 pixels in from the left; for a 28-high panel, Height/2 + 2
            // puts it at y = 16.
            var pos = new Vector2(23, (Height / 2) + 2);

            if (_pressing)
            {
                // The origin is half the icon's size, so the icon is centred on pos rather than
                // hung from its corner.
                spriteBatch.Draw(_inventoryTexture,
                      position + pos,
                      _joinButtonPressBounds,
                      Color.White,
                      0f,
                      new Vector2(_joinButtonPressBounds.Width / 2, _joinButtonPressBounds.Height / 2),
                       Vector2.One,
                       SpriteEffects.None,
                      0);
            }
            else
            {
                spriteBatch.Draw(_inventoryTexture,
                     position + pos,
                     _joinButtonBounds,
                     Color.White,
                     0f,
                     new Vector2(_joinButtonBounds.Width / 2, _joinButtonBounds.Height / 2),
                      Vector2.One,
                      SpriteEffects.None,
                     0);
            }

            // The symbols are centred by the (11, 11) origin and spaced 24 apart. For a 28-high
            // panel their centres sit at x + 48, 72 and 96 and y + 16, on the same line as the
            // icon.
            spriteBatch.Draw(_alienTexture,
            new Vector2(position.X + pos.X + 12 + 11 + 2, position.Y + pos.Y),
            _elementSmallSymbol,
            Color.White,
            0f,
            new Vector2(11, 11),
             Vector2.One,
             SpriteEffects.None,
            0);

            spriteBatch.Draw(_alienTexture,
                  new Vector2(position.X + pos.X + 12 + 11 + 2 + 24, position.Y + pos.Y),
                  _actionSmallSymbol,
                  Color.White,
                  0f,
                  new Vector2(11, 11),
                   Vector2.One,
                   SpriteEffects.None,
                  0);

            spriteBatch.Draw(_alienTexture,
                new Vector2(position.X + pos.X + 12 + 11 + 2 + 24 + 24, position.Y + pos.Y),
                _targetSmallSymbol,
                Color.White,
                0f,
                new Vector2(11, 11),
                 Vector2.One,
                 SpriteEffects.None,
                0);
        }

        public float Width { get { return _width; } }
        public float Height { get { return _height; } }
    }
}
