/*
 * Shows the player's damage threshold and reduction, energy gain and drain rates, and an
 * encumbrance bar on a prefab gump. The constructor builds six text labels with placeholder values
 * and hands them to the gump through AddSimpleText. Update rewrites their text each frame from the
 * player entity. Draw paints only the encumbrance fill and the heavy-encumbrance marker, offset
 * from the parent position.
 */
using SignsOfLife.UI.Gumps;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SignsOfLife.Entities.Items;
using SignsOfLife.UI.Containers;

namespace SignsOfLife.UI
{
    class VitalStatsDisplay
    {
        /// <summary>
        /// Rates from the previous update; starting at -999 makes the first update build both
        /// strings unless a rate is exactly -999.
        /// </summary>
        private float _lastGainRate = -999;
        private float _lastDrainRate = -999;
        private Rectangle _heavyEncumbranceIndicatorBounds;
        /// <summary>
        /// Offset from the parent position and full size of the encumbrance bar; at an encumbrance
        /// of 100 the fill spans all 87 pixels.
        /// </summary>
        private Rectangle _encumbranceFullBounds = new Rectangle(41, 421, 87, 14);
        string _texturePath;
        string _textureMapPath;
        Texture2D _compiledTexture;

        SimpleText _dtLabel;
        SimpleText _drLabel;
        SimpleText _dtValue;
        SimpleText _drValue;
        SimpleText _energyGainRate;
        SimpleText _energyDrainRate;
        string _curGainString;
        string _curDrainString;

        public VitalStatsDisplay(PrefabGump gump, string texturePath, string textureMapPath)
        {
            _texturePath = texturePath;
            _textureMapPath = textureMapPath;
            _compiledTexture = ContentHandler.GetTexture(texturePath);
            _heavyEncumbranceIndicatorBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, "encumbranceThreshold");
            FontStashSharp.SpriteFontBase spriteFont = ContentHandler.SpriteFont;
            // These texts are placeholders that UpdateEnergyRateDisplay overwrites.
            _dtLabel = new SimpleText("DT", new Vector2(167, 409), spriteFont, Color.Cyan, true);
            _drLabel = new SimpleText("DR", new Vector2(239, 409), spriteFont, Color.Cyan, true);
            _dtValue = new SimpleText("15", new Vector2(167, 425), spriteFont, Color.Cyan, true);
            _drValue = new SimpleText("15%", new Vector2(239, 425), spriteFont, Color.Cyan, true);
            gump.AddSimpleText(_dtLabel);
            gump.AddSimpleText(_drLabel);
            gump.AddSimpleText(_dtValue);
            gump.AddSimpleText(_drValue);

            FontStashSharp.SpriteFontBase spriteFont2 = ContentHandler.SpriteFont;
            _energyGainRate = new SimpleText("+1.5", new Vector2(296, 428), spriteFont2, Color.LightGreen, true, true);
            _energyDrainRate = new SimpleText("-1.5", new Vector2(364, 428), spriteFont2, Color.Red, true, true);
            gump.AddSimpleText(_energyGainRate);
            gump.AddSimpleText(_energyDrainRate);
        }

        public void Update(GameTime gameTime)
        {
            UpdateEnergyRateDisplay();
        }
        private void UpdateEnergyRateDisplay()
        {
            //Handle the rate gain
            float playerEnergyRate = SpaceGame._playerEntity.GetTotalEnergyRegenRate();
            // The string is rebuilt only when the rate changes, so an unchanged rate allocates no
            // StringBuilder. G2 keeps two significant digits: 3.14159 becomes "+3.1", 12.345
            // becomes "+12", and zero gets no sign, giving "0".
            if (playerEnergyRate != _lastGainRate)
            {

                StringBuilder sb = new StringBuilder();
                if (playerEnergyRate > 0)
                {
                    sb.Append("+");
                }
                sb.Append(playerEnergyRate.ToString("G2"));
                _curGainString = sb.ToString();
                _lastGainRate = playerEnergyRate;
            }
            // The cached string is pushed every frame, even when it did not change.
            _energyGainRate.SetText(_curGainString);


            //Handle the rate drain
            float energyDrainRate = SpaceGame._playerEntity.Equipment.GetCyberneticEnergyDrain();
            // A positive drain gets a leading minus: 0.75 becomes "-0.75", while zero shows as
            // "0".
            if (energyDrainRate != _lastDrainRate)
            {
                StringBuilder sb = new StringBuilder();
                if (energyDrainRate > 0)
                {
                    sb.Append("-");
                }
                sb.Append(energyDrainRate.ToString("G2"));
                _curDrainString = sb.ToString();
                _lastDrainRate = energyDrainRate;
            }
            _energyDrainRate.SetText(_curDrainString);

            //Update the DT/DR displayed in the UI.
            int displayedDT = (int)SpaceGame._playerEntity.DamageReductionFlat;
            // The casts truncate: a percent of 0.157 gives 15.7, shown as "15%", and a flat value
            // of 4.9 shows as "4".
            int displayedDR = (int)(SpaceGame._playerEntity.DamageReductionPercent * 100);
            _dtValue.SetText(displayedDT.ToString());
            _drValue.SetText(displayedDR.ToString() + "%");
        }


        public void Draw(SpriteBatch spriteBatch, Vector2 parentPosition)
        {
            // The fill assumes a 0–100 encumbrance scale: 50 gives 50 / 100 * 87 = 43.5, truncated
            // to 43 pixels.
            int encumbranceWidth = (int)(SpaceGame._playerEntity.Equipment.Encumbrance / 100.0f * _encumbranceFullBounds.Width);
            Vector2 bounds = new Vector2(parentPosition.X + _encumbranceFullBounds.X, parentPosition.Y + _encumbranceFullBounds.Y);
            float percFromLeft = SpaceGame._playerEntity.Equipment.HeavyEncumbrance / SpaceGame._playerEntity.Equipment.MaxEncumbrance;
            // The marker is centered on the threshold fraction of the bar. For example, a fraction
            // of 0.75 puts it 65.25 pixels in, minus half the marker's width, and it is centered
            // vertically on the bar.
            Vector2 indicatorBounds = new Vector2((int)(bounds.X + percFromLeft * (_encumbranceFullBounds.Width) - _heavyEncumbranceIndicatorBounds.Width / 2), (int)(bounds.Y + _encumbranceFullBounds.Height / 2 - _heavyEncumbranceIndicatorBounds.Height / 2));
            Color barColor = Color.LightGreen;
            // The bar turns orange once encumbrance reaches the heavy threshold, the threshold
            // value included.
            if (SpaceGame._playerEntity.Equipment.Encumbrance >= SpaceGame._playerEntity.Equipment.HeavyEncumbrance)
            {
                barColor = Color.Orange;
            }
            // A single white pixel is stretched to encumbranceWidth by the bar height and tinted
            // with barColor.
            spriteBatch.Draw(Graphics._whiteSquare, bounds, new Rectangle(1, 1, 1, 1), barColor, 0f, Vector2.Zero, new Vector2(encumbranceWidth, _encumbranceFullBounds.Height), SpriteEffects.None, 0f);
            spriteBatch.Draw(_compiledTexture, indicatorBounds, _heavyEncumbranceIndicatorBounds, Color.White);
        }

    }
}
