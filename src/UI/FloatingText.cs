/*
 * Shows a damage value as text that rises 20 pixels and fades out over 2000 ms of game time. The
 * text is positioned in world space and mapped to the screen through the camera transform. Update
 * advances the timer and marks the text dead when time runs out, and Draw renders it.
 */
using SignsOfLife.Maps;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace SignsOfLife.UI
{
    internal class FloatingText
    {
        public Vector2 _emitGlobalPosition;
        public Vector2 _emitOffset;

        private float _alpha = 1.0f;

        private Vector2 _emitStartOffset = Vector2.Zero;
        private Vector2 _emitEndOffset = new Vector2(0, -20);

        public string _label;
        public float _damageVal;
        private Color _color;

        private bool _fadedIn;
        public float _curTime 	;
        private float _lifeTime = 2000;
        public bool _isDead;
        private Vector2 _labelSize;

        private Map _map;

        public FloatingText(Map map, Vector2 emitGlobalPosition, float damageVal, Color color)
        {
            _map = map;
            _emitGlobalPosition = emitGlobalPosition;
            _color = color;

            _damageVal = damageVal;
            SetDamageVal(damageVal);
        }

        public void SetDamageVal(float damageVal)
        {
            _damageVal = damageVal;
            // Below 3 the value keeps one decimal; otherwise it is shown as a whole number, so
            // 2.46 shows as 2.5 and 7.6 as 8. The label is measured in the large font so Draw can
            // centre it.
            if (_damageVal < 3.0f)
            {
                _label = Math.Round(damageVal, 1).ToString();
            }
            else
            {
                _label = Math.Round(damageVal).ToString();
            }
            _labelSize = ContentHandler.SpriteFontLarge.MeasureString(_label);
        }

        public void Update(GameTime gameTime)
        {
            _curTime += (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // lerp runs from 0 to 1 across the lifetime. At 500 ms it is 0.25, which gives an
            // alpha of 0.75 and an offset of (0, -5).
            float lerp = _curTime / _lifeTime;
            _alpha = 1.0f - lerp;
            _emitOffset = Vector2.Lerp(_emitStartOffset, _emitEndOffset, lerp);

            if (_curTime >= _lifeTime)
            {
                _isDead = true;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Values under 1 are never drawn, though they still time out.
            if (_damageVal < 1.0f)
            {
                return;
            }
            if(_map == null)
            {
                return;
            }
            // Centres the label on the emit point, adds the rise offset, then maps from world to
            // screen with the camera transform; the colour is scaled by alpha so the text fades.
            Vector2 drawPosition = _emitGlobalPosition - new Vector2(_labelSize.X / 2, _labelSize.Y / 2) + _emitOffset;
            Graphics.DrawString(spriteBatch, _label, Vector2.Transform(drawPosition, SpaceGame.GetCamera().get_transformation()), DrawStringParams.Create(false, _color * _alpha, ContentHandler.SpriteFontLarge));
        }
    }
}
