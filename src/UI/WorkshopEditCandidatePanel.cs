/*
 * Shows a Workshop candidate's title and wrapped description with an "Upload Data" button that
 * sends that candidate's data to the mod selected in the mods menu. Text is wrapped and measured
 * once at construction. Each Update keeps the button in the bottom-right corner and opens a
 * confirmation prompt on a fresh left click over it. Confirming shows an upload popup with no
 * buttons and passes the candidate to ModsMenu.ConfirmedEditItemWithCandidate. Clicks do anything
 * only while the start menu state shows a ModsMenu with a mod selected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Modding;
using SignsOfLife.States;
using SignsOfLife.UI.Menus;
using SignsOfLife.Utils;
using System;
using SignsOfLife.UI.MenuControls;

namespace SignsOfLife.UI
{
    class WorkshopEditCandidatePanel : Panel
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
        public WorkshopEditCandidatePanel(PanelBox panelBox, FontStashSharp.SpriteFontBase spriteFont, int width, int height, WorkshopCandidateInfo candidateInfo) : base(spriteFont, width, height)
        {
            _panelBox = panelBox;
            _workshopCandidateInfo = candidateInfo;
            _spriteFont = spriteFont;
            _fullTitle = "Title: " + candidateInfo.Title;
            string desc = "Short Description: " + candidateInfo.Description;
            // Wrapping at width - 32 leaves 16 pixels on each side, matching the 16-pixel text
            // offset in Draw; a 400-pixel panel wraps at 368.
            _wrappedDescription = StringUtils.WrapText3(spriteFont, desc, width - 32);

            _fullTitleSize = spriteFont.MeasureString(_fullTitle);
            _wrappedDescriptionSize = spriteFont.MeasureString(_wrappedDescription);
            _blankButtonBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "blankbutton");
            _useButton = new MenuButton(_blankButtonBounds, _blankButtonBounds, ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "blankButtonPress"), new Vector2(0, 0));
            _useButton.SetLabel("Upload Data", ContentHandler.SpriteFont);
        }

        public override void  Update(GameTime gameTime, float localMouseX, float localMouseY, Vector2 parentPosition)
        {
            base.Update(gameTime, localMouseX, localMouseY, parentPosition);
            // Repositioned every update, so the button stays 16 pixels from the bottom-right
            // corner if Width or Height change.
            _useButton.SetLocalPosition(new Vector2(Width - _blankButtonBounds.Width - 16, Height - _blankButtonBounds.Height - 16));
            _useButton.Update(gameTime, DrawPosition);

            // The reference is dropped once the prompt is dead. While a prompt is alive, clicks
            // are ignored, so a second prompt cannot be stacked on the first.
            if (_curPrompt != null && _curPrompt._isDead)
            {
                _curPrompt = null;
            }
            if (_curPrompt == null)
            {
                if (Input.LeftMouseButtonDown)
                {

                    // The click fires only on the frame the button goes from released to pressed,
                    // so holding it down does not retrigger.
                    if (Input.OldMouseState.LeftButton != ButtonState.Pressed)
                    {
                        // The hit test uses the mouse in the parent's space, the local mouse plus
                        // parentPosition.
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
            // If the state, the menu or the selected mod is missing, the click silently does
            // nothing.
            StartMenuState startMenuState = SpaceGame.GetState() as StartMenuState;
            if (startMenuState != null)
            {
                ModsMenu modsMenu = startMenuState._curMenu as ModsMenu;
                if (modsMenu != null)
                {
                    ModInfo curModInfo = modsMenu.GetCurrentModInfo();
                    if (curModInfo != null)
                    {
                        _curPrompt = new PromptMenu("Are you sure you want to upload the selected data for the Steam Workshop mod \"" + curModInfo.DisplayName + "\"?");
                        // ConfirmedUseCandidate runs only if the user confirms; cancelling just
                        // lets the prompt die.
                        _curPrompt.AttachConfirmPressedHandler(new ConfirmPressedHandler(ConfirmedUseCandidate));
                        startMenuState.AddPopup(_curPrompt);
                    }
                }
            }
        }
        private void ConfirmedUseCandidate(object sender, EventArgs e)
        {
            Logger.WriteLine("Confirmed Edit Item");
            StartMenuState startMenuState = SpaceGame.GetState() as StartMenuState;
            if (startMenuState != null)
            {
                ModsMenu modsMenu = startMenuState._curMenu as ModsMenu;
                if (modsMenu != null)
                {
                    PromptMenu _uploadMenu = new PromptMenu("Uploading data to Steam Workshop");
                    _uploadMenu.IsUploadingWorkshop = true;
                    // With both buttons hidden, the user cannot dismiss the upload popup from
                    // here.
                    _uploadMenu._showAcceptButton = false;
                    _uploadMenu._showCancelButton = false;
                    startMenuState.AddPopup(_uploadMenu);
                    // The popup is added before the upload call starts.
                    modsMenu.ConfirmedEditItemWithCandidate(_workshopCandidateInfo);

                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY)
        {
            base.Draw(spriteBatch, position, color, localX, localY);
            Vector2 textPosition = position + new Vector2(16, 16);
            Graphics.DrawString(spriteBatch, this._fullTitle, textPosition, DrawStringParams.Create(false, color, ContentHandler.SpriteFont));
            // The description starts below the title's measured height plus a 16-pixel gap.
            Vector2 descriptionPos = new Vector2(textPosition.X, textPosition.Y + _fullTitleSize.Y + 16);
            Graphics.DrawString(spriteBatch, this._wrappedDescription, descriptionPos, DrawStringParams.Create(false, color, ContentHandler.SpriteFont));
            _useButton.Draw(spriteBatch);
        }
    }
}
