/*
 * Draws one mod's name and, for a panel that is not simple, its description, which is wrapped once
 * at construction. On a left press that lands inside both the list's visible text area and the
 * panel's own bounds, it tells the mods menu to select this mod. The mods menu is looked up from
 * the current game state on each update and draw. A panel shown anywhere else therefore neither
 * selects nor highlights.
 */
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Modding;
using SignsOfLife.States;
using SignsOfLife.UI.MenuControls;
using SignsOfLife.UI.Menus;
using SignsOfLife.Utils;

namespace SignsOfLife.UI
{
    /// <summary>
    /// One mod in the mods list: its name and, unless simple, its description. Clicking it picks
    /// the mod in the mods menu.
    /// </summary>
    class ModPanel : Panel
    {
        private PanelBox _panelBox;
        private ModInfo _modInfo;
        private SpriteFontBase _spriteFont;
        private bool _isSimple;
        private string _wrappedDescription;

        public ModPanel(PanelBox panelBox, SpriteFontBase spriteFont, int width, int height, ModInfo modInfo, bool isSimple) : base(spriteFont, width, height)
        {
            _panelBox = panelBox;
            _modInfo = modInfo;
            _spriteFont = spriteFont;
            _isSimple = isSimple;
            // 32 px less than the panel width leaves 16 px on each side, matching the 16 px left
            // offset the text is drawn at. A missing description wraps as empty.
            _wrappedDescription = StringUtils.WrapText3(spriteFont, modInfo.Description ?? "", width - 32);
        }

        private ModsMenu GetModsMenu()
        {
            StartMenuState startMenuState = SpaceGame.GetState() as StartMenuState;
            // Null unless the game state is the start menu and its current menu is a mods menu;
            // both callers check for null.
            return startMenuState == null ? null : startMenuState._curMenu as ModsMenu;
        }

        public override void Update(GameTime gameTime, float localMouseX, float localMouseY, Vector2 parentPosition)
        {
            base.Update(gameTime, localMouseX, localMouseY, parentPosition);
            if (!Input.LeftMouseButtonPressed)
            {
                return;
            }
            // Rebuilds the mouse point in the parent's space by adding the parent position to the
            // local mouse coordinates.
            Vector2 mouse = parentPosition + new Vector2(localMouseX, localMouseY);
            Rectangle visible = new Rectangle((int)(parentPosition.X + _panelBox._textBounds.X), (int)(parentPosition.Y + _panelBox._textBounds.Y), _panelBox._textBounds.Width, _panelBox._textBounds.Height);
            // The point must also lie inside the panel box's text bounds. A click on a panel
            // scrolled partly or fully out of view is ignored even when the panel's own rectangle
            // is under the mouse.
            if (visible.Contains(mouse) && mouse.X >= DrawPosition.X && mouse.X < DrawPosition.X + Width && mouse.Y >= DrawPosition.Y && mouse.Y < DrawPosition.Y + Height)
            {
                ModsMenu modsMenu = GetModsMenu();
                if (modsMenu != null)
                {
                    modsMenu.SelectMod(_modInfo);
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY)
        {
            base.Draw(spriteBatch, position, color, localX, localY);
            ModsMenu modsMenu = GetModsMenu();
            // The selected mod is drawn in white and all others in the colour passed in.
            bool selected = modsMenu != null && modsMenu.GetCurrentModInfo() == _modInfo;
            Color textColor = selected ? Color.White : color;
            Vector2 textPosition = position + new Vector2(16, 8);
            // Falls back to the unique mod name when there is no display name.
            Graphics.DrawString(spriteBatch, _modInfo.DisplayName ?? _modInfo.UniqueModName, textPosition, DrawStringParams.Create(false, textColor, ContentHandler.SpriteFont));
            if (!_isSimple)
            {
                Vector2 nameSize = _spriteFont.MeasureString(_modInfo.DisplayName ?? "");
                // The description sits under the name, offset by the name's measured height plus 4
                // px.
                Graphics.DrawString(spriteBatch, _wrappedDescription, textPosition + new Vector2(0, nameSize.Y + 4), DrawStringParams.Create(false, textColor, ContentHandler.SpriteFontSmall));
            }
        }
    }
}
