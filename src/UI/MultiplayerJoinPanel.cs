/*
 * A menu panel that shows one Steam friend's session as an avatar, a name, a version, a ping and a
 * player count, with a join button in its bottom-right corner. Ping and player count show
 * "Retrieving..." text until SetPing and SetNumPlayers replace it and re-measure it. Update sets
 * the pressed state that the following Draw uses to pick the button sprite, and on a fresh click
 * over the button it asks SteamNetworkClient to join the stored SteamID.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Network;
using SignsOfLife.Utils;
using Steamworks;
using System;
using SignsOfLife.UI.MenuControls;

namespace SignsOfLife.UI
{
    class MultiplayerJoinPanel : Panel
    {
        /// <summary>
        /// Both hold -1 until SetNumPlayers or SetPing stores a value.
        /// </summary>
        int _numPlayers = -1;
        int _ping = -1;
        string _friendName;
        string _versionString;
        Texture2D _avatarImage;

        string _pingString = "Ping: Retrieving...";
        string _numPlayersString = "Players: Retrieving...";

        Vector2 _nameSize;
        Vector2 _numPlayersSize;
        Vector2 _pingSize;
        Vector2 _versionSize;

        public CSteamID SteamID;

        Rectangle _joinButtonBounds;
        Rectangle _joinButtonPressBounds;

        bool _pressing;

        public MultiplayerJoinPanel(FontStashSharp.SpriteFontBase spriteFont, string friendName, int width, int height, Texture2D avatarImage, string versionString, CSteamID steamID) : base (spriteFont, width, height)
        {
            _friendName = friendName;
            _versionString = "Version: " + versionString;
            _versionSize = ContentHandler.SpriteFontSmall.MeasureString(versionString);
            _pingSize = ContentHandler.SpriteFontSmall.MeasureString(_pingString);
            _numPlayersSize = ContentHandler.SpriteFontSmall.MeasureString(_numPlayersString);
            SteamID = steamID;

            _avatarImage = avatarImage;
            string originalName;
            // copiedName ends up with the same characters as the name passed in, and an empty name
            // gives an empty string.
            string copiedName = "";
            {
                originalName = _friendName;
                for (int i = 0; i < originalName.Length; i++)
                {
                    char character = originalName[i];
                    copiedName = copiedName + character.ToString();
                }
            }
            _friendName = copiedName;
            _nameSize = ContentHandler.SpriteFontLarge.MeasureString(_friendName);

            // Both rectangles are source regions in the HUD sprite sheet, and only the normal
            // button's size is used for placement, so the pressed sprite is drawn at the same
            // spot.
            _joinButtonBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "joinButton");
            _joinButtonPressBounds = ContentHandler.GetCompiledRectangle(_hudSpriteSheetMapPath, "joinButtonPress");

        }

        public void JoinButtonPressed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The value is appended as it is, so 42 gives "Ping: 42", and the size is re-measured
        /// because Draw stacks the lines by their measured heights.
        /// </summary>
        public void SetPing(int ping)
        {
            _ping = ping;
            _pingString = "Ping: " + ping;
            _pingSize = ContentHandler.SpriteFontSmall.MeasureString(_pingString);
        }

        public void SetNumPlayers (int numPlayers)
        {
            _numPlayers = numPlayers;
            _numPlayersString = "Players: " + numPlayers;
            _numPlayersSize = ContentHandler.SpriteFontSmall.MeasureString(_numPlayersString);
        }

        public override void Update(GameTime gameTime, float localMouseX, float localMouseY, Vector2 parentPosition)
        {
            base.Update(gameTime, localMouseX, localMouseY, parentPosition);

            // This resets every frame, so the pressed sprite shows only while the button is held
            // over the button.
            _pressing = false;

            if (Input.CurrentMouseState.LeftButton == ButtonState.Pressed)
            {
                // The hit box is measured from _lastPosition with a 5 pixel margin, so a 400 wide
                // panel with a 64 wide button puts its left edge 331 pixels in, against raw mouse
                // coordinates.
                if (GeomUtils.IsWithinBounds(Input.CurrentMouseState.X, Input.CurrentMouseState.Y, new Rectangle(
                (int)(_lastPosition.X + Width - _joinButtonBounds.Width - 5),
                (int)(_lastPosition.Y + Height - _joinButtonBounds.Height - 5),
                _joinButtonBounds.Width,
                _joinButtonBounds.Height)))
                {
                    _pressing = true;
                    // A request is sent only on the frame the button goes down, so holding it does
                    // not repeat the join.
                    if (Input.OldMouseState.LeftButton != ButtonState.Pressed)
                    {
                        SteamNetworkClient.RichPresenceJoinRequested(SteamID);
                    }
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, float localX, float localY)
        {
            base.Draw(spriteBatch, position, color, localX, localY);

            if (_pressing)
            {
                // This uses the same offset as the hit box in Update, so the sprite and the click
                // area line up when position matches _lastPosition.
                spriteBatch.Draw(Graphics._hudTexture, position + new Vector2(
                Width - _joinButtonBounds.Width - 5,
                Height - _joinButtonBounds.Height - 5),
                _joinButtonPressBounds, Color.White);
            }
            else
            {
                spriteBatch.Draw(Graphics._hudTexture, position + new Vector2(
                Width - _joinButtonBounds.Width - 5,
                Height - _joinButtonBounds.Height - 5),
                _joinButtonBounds, Color.White);
            }

            if (_avatarImage != null)
            {
                // The avatar is drawn unscaled at (5, 5), and the text column starts at x 73.
                spriteBatch.Draw(_avatarImage, position + new Vector2(5, 5), _avatarImage.Bounds, Color.White, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 0.0f);
            }
            Graphics.DrawString(spriteBatch, _friendName, position + new Vector2(73, 5), DrawStringParams.Create(false, color, ContentHandler.SpriteFontLarge, ""));
            // Each line goes below the previous one's measured height, so a 30 pixel tall name
            // puts the version at y 35.
            int currentHeightOffset = 5 + (int)_nameSize.Y;
            Graphics.DrawString(spriteBatch, _versionString, position + new Vector2(73, currentHeightOffset), DrawStringParams.Create(false, color, ContentHandler.SpriteFontSmall, ""));
            currentHeightOffset += (int)_versionSize.Y;
            Graphics.DrawString(spriteBatch, _pingString, position + new Vector2(73, currentHeightOffset), DrawStringParams.Create(false, color, ContentHandler.SpriteFontSmall, ""));
            currentHeightOffset += (int)_pingSize.Y;
            Graphics.DrawString(spriteBatch, _numPlayersString, position + new Vector2(73, currentHeightOffset), DrawStringParams.Create(false, color, ContentHandler.SpriteFontSmall, ""));

        }
    }
}
