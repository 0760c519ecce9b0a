/*
 * Hosts a scrollable list of spell panels inside an option box and draws its up and down arrow
 * sprites from the artifact sprite sheet. The nested panel box owns the panels and the arrow hit
 * areas, and this class feeds it input and asks it for hover state. Update turns the screen mouse
 * into coordinates relative to the parent and forwards a press or release to the panel box before
 * updating it. Draw picks each arrow sprite from that hover state and the live left button, then
 * ends the caller's sprite batch around the panel box's own drawing.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Entities.Items.HeldItems.Xenoid.Spells;
using SignsOfLife.UI.Gumps;

namespace SignsOfLife.UI.Menus
{
    internal class SpellBoxHolder : OptionBox
    {
        /// <summary>
        /// Receives every spell added through AddPanel, and answers the hit tests for this holder.
        /// </summary>
        public SpellPanelBox _panelBox;

        /// <summary>
        /// These offsets match the up and down arrow rectangles handed to the panel box, so each
        /// drawn sprite sits exactly over the area the panel box tests for hover.
        /// </summary>
        private Vector2 _upArrowPosition;
        private Vector2 _downArrowPosition;
        private Vector2 _scrollBarPosition;
        private Vector2 _scrollBarScale;

        private Rectangle _upArrowBounds;
        private Rectangle _downArrowBounds;
        private Rectangle _scrollBarBounds;

        private Rectangle _upArrowHoverBounds;
        private Rectangle _upArrowPressBounds;

        private Rectangle _downArrowHoverBounds;
        private Rectangle _downArrowPressBounds;

        public XeniteSymbol ElementSymbol;

        // Artifact texture
        private static string _artifactSpriteSheetPath = "SpriteSheets/Gumps/xenite_artifactCompiled";
        private static string _artifactSpriteSheetMapPath = "SpriteSheets/Gumps/xenite_artifactMap";
        private Texture2D _artifactTexture;

        private SpriteFontBase _font;

        public SpellBoxHolder(Vector2 localPosition, int width, int height, XeniteSymbol elementSymbol) : base(localPosition, width, height, "SPELLBOX")
        {
            ElementSymbol = elementSymbol;

            // With localPosition (10,20), width 200 and height 150, the panel starts at (26,68)
            // and is 126 high. Its width is 170 here, and 154 after the later subtraction of 16.
            int panelX = (int)localPosition.X + 16;
            int panelY = (int)localPosition.Y + 48;
            int panelWidth = width - 30;
            int panelHeight = height - 24;

            _panelBox = new SpellPanelBox(
                new Rectangle(panelX, panelY, panelWidth - 16, panelHeight),
                new Rectangle(150, 174, 28, 38),
                new Rectangle(150, 270, 28, 38),
                new Rectangle(150, 174, 28, 134),
                new Rectangle(150, 211, 28, 60)
                );

            _upArrowPosition = new Vector2(150, 174);
            _downArrowPosition = new Vector2(150, 270);
            _scrollBarPosition = new Vector2(panelX + panelWidth - 16 + 5 + 8, panelY + 16);
            _scrollBarScale = new Vector2(1, panelHeight - 32);

            _upArrowBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "upArrowXeno");
            _downArrowBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "downArrowXeno");
            _scrollBarBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "scrollBarMarkerXeno");
            _upArrowHoverBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "upArrowXeno_hover");
            _upArrowPressBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "upArrowXeno_press");
            _downArrowHoverBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "downArrowXeno_hover");
            _downArrowPressBounds = ContentHandler.GetCompiledRectangle(_artifactSpriteSheetMapPath, "downArrowXeno_press");

            _scrollBarBounds.Y += 1;
            _scrollBarBounds.Height = 1;

            // Loaded per instance. All seven arrow and marker rectangles index into this one
            // texture.
            _artifactTexture = ContentHandler.GetTexture(_artifactSpriteSheetPath);

            SetFont(ContentHandler.SpriteFont);
        }

        /// <summary>
        /// The coordinates must be relative to the same parent position that Update uses, since the
        /// panel box keeps its rectangles in that space.
        /// </summary>
        public bool IsButtonAtPoint(float localMouseX, float localMouseY)
        {
            if (_panelBox.IsButtonAtPoint(localMouseX, localMouseY) == true)
            {
                return true;
            }

            return false;
        }

        public void AddPanel(Spell spell, GUMP_XeniteArtifact artifact)
        {
            _panelBox.AddPanel(spell, artifact);
        }

        public override void Update(GameTime gameTime, Vector2 parentPosition, UIElement artifactGump)
        {
            base.Update(gameTime, parentPosition, artifactGump);

            // Subtracting the parent position puts the mouse in the same space as the panel
            // rectangles and arrow offsets.
            float localMouseX = GameInput._currentMouseState.X - parentPosition.X;
            float localMouseY = GameInput._currentMouseState.Y - parentPosition.Y;

            // The press is forwarded on every frame the button is held, not only on the frame it
            // goes down. The release is sent on every frame the button is up.
            if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed)
            {
                _panelBox.MousePressed(localMouseX, localMouseY);
            }
            else
            {
                _panelBox.MouseReleased();
            }

            // Runs after the press or release call, so the panel box updates with this frame's
            // button state already applied.
            _panelBox.Update(gameTime, localMouseX, localMouseY, artifactGump);
        }

        public void SetFont(SpriteFontBase font)
        {
            _font = font;
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            // Hover comes from the panel box state left by the last Update. The pressed sprite
            // shows only while the mouse hovers and the left button is held.
            if (_panelBox.IsUpHover() == true)
            {
                if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed)
                {
                    spriteBatch.Draw(_artifactTexture, parentPosition + _upArrowPosition, _upArrowPressBounds, Color.White);
                }
                else
                {
                    spriteBatch.Draw(_artifactTexture, parentPosition + _upArrowPosition, _upArrowHoverBounds, Color.White);
                }
            }
            else
            {
                spriteBatch.Draw(_artifactTexture, parentPosition + _upArrowPosition, _upArrowBounds, Color.White);
            }

            if (_panelBox.IsDownHover() == true)
            {
                if (GameInput._currentMouseState.LeftButton == ButtonState.Pressed)
                {
                    spriteBatch.Draw(_artifactTexture, parentPosition + _downArrowPosition, _downArrowPressBounds, Color.White);
                }
                else
                {
                    spriteBatch.Draw(_artifactTexture, parentPosition + _downArrowPosition, _downArrowHoverBounds, Color.White);
                }
            }
            else
            {
                spriteBatch.Draw(_artifactTexture, parentPosition + _downArrowPosition, _downArrowBounds, Color.White);
            }
            // Ends the caller's batch before the panel box draws, so the caller must have Begin
            // active when Draw is called.
            spriteBatch.End();

            _panelBox.Draw(spriteBatch, parentPosition);
            // Hands the caller a fresh immediate-mode batch with the scissor rasterizer. The
            // caller's earlier batch settings are not carried over.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.Default, Graphics._scissorRasterizerState);
        }
    }
}
