/*
 * Shows a Workshop candidate's title and wrapped description with an "Upload Data" button that
 * passes the candidate to the current ModsMenu's ConfirmUpload. Text is wrapped and measured once
 * in the constructor. Each Update pins the button to the bottom-right corner and reacts to a fresh
 * left click over it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Modding;
using SignsOfLife.States;
using SignsOfLife.UI.Menus;
using SignsOfLife.Utils;
using SignsOfLife.UI.MenuControls;

namespace SignsOfLife.UI
{
    class WorkshopNewCandidatePanel : Panel
    {
        WorkshopCandidateInfo _workshopCandidateInfo;
        FontStashSharp.SpriteFontBase _spriteFont;
        string _fullTitle;
        Vector2 _fullTitleSize;
        string _wrappedDescription;
        Vector2 _wrappedDescriptionSize;

        MenuButton _useButton;
        Rectangle _blankButtonBounds;
        PromptMenu _curPrompt;
        PanelBox _panelBox;
        public WorkshopNewCandidatePanel(PanelBox panelBox, FontStashSharp.SpriteFontBase spriteFont, int width, int height, WorkshopCandidateInfo candidateInfo) : base(spriteFont, width, height)
        {
            _panelBox = panelBox;
            _workshopCandidateInfo = candidateInfo;
            _spriteFont = spriteFont;
            _fullTitle = "Title: " + candidateInfo.Title;
            string desc = "Short Description: " + candidateInfo.Description;
            // Wrapping at width - 32 leaves a 16-pixel margin on each side, matching Draw's
            // 16-pixel text offset.
            _wrappedDescription = StringUtils.WrapText3(spriteFont, desc, width-32);

            _fullTitleSize = spriteFont.MeasureString(_fullTitle);
            _wrappedDescriptionSize = spriteFont.MeasureString(_wrappedDescription);
            _blankButtonBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "blankbutton");
            _useButton = new MenuButton(_blankButtonBounds, _blankButtonBounds, ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "blankButtonPress"), new Vector2(0, 0));
            _useButton.SetLabel("Upload Data", ContentHandler.SpriteFont);

        }

        public override void Update(GameTime gameTime, float localMouseX, float localMouseY, Vector2 parentPosition)
        {
            base.Update(gameTime, localMouseX, localMouseY, parentPosition);
            // Recomputed every frame, so the button stays 16 pixels inside the bottom-right corner
            // even if the panel's size changes.
            _useButton.SetLocalPosition(new Vector2(Width - _blankButtonBounds.Width - 16, Height - _blankButtonBounds.Height - 16));
            _useButton.Update(gameTime, DrawPosition);

            // A dead prompt is released so clicks are handled again.
            if (_curPrompt != null && _curPrompt._isDead)
            {
                _curPrompt = null;
            }
            if (_curPrompt == null)
            {
                if (Input.LeftMouseButtonDown)
                {

                    // Only a press that was not already held on the previous frame counts, so one
                    // click triggers once.
                    if (Input.OldMouseState.LeftButton != ButtonState.Pressed)
                    {
                        // The button is tested against the mouse in the parent's space,
                        // parentPosition plus the local mouse.
                        if (_useButton.IsAtPoint(parentPosition + new Vector2(localMouseX, localMouseY)))
                        {
                            UseCandidatePressed();
                        }
                    }
                }
            }
        }

        private void UseCandidatePressed()
        {
            // The candidate is passed on only while the current state is the start menu showing a
            // ModsMenu; otherwise the click is ignored.
            StartMenuState startMenuState = SpaceGame.GetState() as StartMenuState;
            if (startMenuState != null)
            {
                ModsMenu modsMenu = startMenuState._curMenu as ModsMenu;
                if (modsMenu != null)
                {
                    modsMenu.ConfirmUpload(_workshopCandidateInfo);
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY)
        {
            base.Draw(spriteBatch, position, color, localX, localY);
            Vector2 textPosition = position + new Vector2(16, 16);
            Graphics.DrawString(spriteBatch, this._fullTitle, textPosition, DrawStringParams.Create(false, color, ContentHandler.SpriteFont));
            // The description is placed below the title by the title's measured height plus 16
            // pixels.
            Vector2 descriptionPos = new Vector2(textPosition.X, textPosition.Y + _fullTitleSize.Y + 16);
            Graphics.DrawString(spriteBatch, this._wrappedDescription, descriptionPos, DrawStringParams.Create(false, color, ContentHandler.SpriteFont));
            _useButton.Draw(spriteBatch);
        }
    }
}
