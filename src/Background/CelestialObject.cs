/*
 * Models a sky body that orbits a shared origin and draws itself in its own SpriteBatch passes.
 * Position is never advanced step by step. Update, UpdatePosition and SkipTimeForward each rotate
 * the fixed StartPosition around the origin by the current RotationDeg, so StartPosition is the
 * orbit's anchor and RotationDeg alone decides where on the circle the body sits. Draw centers the
 * sprite on Position and chooses an additive or a normal path from IsLightSource.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SignsOfLife.Maps;
using SignsOfLife.Tiles;
using SignsOfLife.Utils;

namespace SignsOfLife.Background
{
    class CelestialObject
    {
        private Texture2D _celestialObjectTexture;
        /// <summary>
        /// The main sprite region, drawn on every path.
        /// </summary>
        private Rectangle _spriteBounds1;
        /// <summary>
        /// The glow region drawn additively over the main sprite for bodies that are not light
        /// sources. The first constructor leaves it as an empty rectangle.
        /// </summary>
        private Rectangle _spriteBounds2;
        private Vector2 _position;
        private Color _color;
        private float _lightValue;
        private Vector2 _startPosition;
        private float _rotationDeg;
        /// <summary>
        /// Base orbit speed in degrees per second of game time.
        /// </summary>
        private float _rotationDegPerSecond = 0.5f;
        private float _scale = 1.0f;
        private bool _isLightSource;

        public CelestialObject(Texture2D celestialObjectTexture, Rectangle spriteBounds1, Vector2 position, Color color)
        {
            _celestialObjectTexture = celestialObjectTexture;
            _spriteBounds1 = spriteBounds1;

            _position = position;
            _startPosition = position;

            _color = color;
        }

        public CelestialObject(Texture2D celestialObjectTexture, Rectangle spriteBounds1, Rectangle spriteBounds2, Vector2 position, Color color)
        {
            _celestialObjectTexture = celestialObjectTexture;
            _spriteBounds1 = spriteBounds1;
            _spriteBounds2 = spriteBounds2;

            _position = position;
            _startPosition = position;

            _color = color;
        }

        public Vector2 Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }
        public float X
        {
            get
            {
                return _position.X;
            }
            set
            {
                _position.X = value;
            }
        }
        public float Y
        {
            get
            {
                return _position.Y;
            }
            set
            {
                _position.Y = value;
            }
        }

        public Vector2 StartPosition
        {
            get
            {
                return _startPosition;
            }
            set
            {
                _startPosition = value;
            }
        }
        public float StartX
        {
            get
            {
                return _startPosition.X;
            }
            set
            {
                _startPosition.X = value;
            }
        }
        public float StartY
        {
            get
            {
                return _startPosition.Y;
            }
            set
            {
                _startPosition.Y = value;
            }
        }

        public float LightValue
        {
            get
            {
                return _lightValue;
            }
            set
            {
                _lightValue = value;
            }
        }

        public float RotationDeg
        {
            get
            {
                return _rotationDeg;
            }
            set
            {
                _rotationDeg = value;
            }
        }
        public float RotationDegPerSecond
        {
            get
            {
                return _rotationDegPerSecond;
            }
            set
            {
                _rotationDegPerSecond = value;
            }
        }

        public float Scale
        {
            get
            {
                return _scale;
            }
            set
            {
                _scale = value;
            }
        }

        public bool IsLightSource
        {
            get
            {
                return _isLightSource;
            }
            set
            {
                _isLightSource = value;
            }
        }

        /// <summary>
        /// Advances the orbit by timeMS at the base speed, without the double-speed arc and without
        /// wrapping RotationDeg, then recomputes Position. For example, 60000 ms at 0.5 deg/s adds
        /// 30 degrees.
        /// </summary>
        public void SkipTimeForward(float timeMS, Vector2 starOrigin, Map _map)
        {
            RotationDeg += ((float)timeMS / 1000.0f) * RotationDegPerSecond;

            Position = GeomUtils.rotatePoint(_startPosition, starOrigin, (float)GeomUtils.DegreeToRadian(RotationDeg));
        }

        /// <summary>
        /// Places the body by screen fraction, so 0.5, 0.5 is the screen center. It leaves
        /// StartPosition alone, so the next Update or UpdatePosition puts the body back on its
        /// orbit.
        /// </summary>
        public void SetRelativePosition(float percentX, float percentY)
        {
            Position = new Vector2(SpaceGame.SCREEN_WIDTH * percentX, SpaceGame.SCREEN_HEIGHT * percentY);
        }

        /// <summary>
        /// Recomputes Position from the current angle without advancing it, for example after
        /// StartPosition or the origin has moved.
        /// </summary>
        public void UpdatePosition(Vector2 starOrigin)
        {
            Position = GeomUtils.rotatePoint(_startPosition, starOrigin, (float)GeomUtils.DegreeToRadian(RotationDeg));
        }

        public void Update(GameTime gameTime, Vector2 starOrigin, Map map)
        {
            // The 70-degree shift places the slow arc. With RotationDeg kept in [0, 360], speed
            // stays 1 below 160 or above 340 and doubles from 160 to 340. For example, 100 gives
            // 30 and speed 1, while 200 gives 130 and speed 2.
            float rotSimulation = RotationDeg - 70.0f;
            float speed = 2.0f;
            if (rotSimulation > 270 || rotSimulation < 90)
            {
                speed = 1.0f;
            }

            // A 16 ms frame at 0.5 deg/s and speed 2 adds 0.016 degrees.
            RotationDeg = RotationDeg + ((float)gameTime.ElapsedGameTime.Milliseconds / 1000.0f) * RotationDegPerSecond * speed;

            Position = GeomUtils.rotatePoint(_startPosition, starOrigin, (float)GeomUtils.DegreeToRadian(RotationDeg));

            // Wrapping after the position update does not move the body, because 361 and 1 degrees
            // are the same rotation. It keeps the speed test above in range.
            if (RotationDeg > 360)
            {
                RotationDeg -= 360;
            }
            if (RotationDeg < 0)
            {
                RotationDeg += 360;
            }
        }

        public void Draw(SpriteBatch spriteBatch, float lightPercent, Color tintColor)
        {
            // Bodies that do not emit light dim as the scene gets brighter, with a floor of 0.2:
            // lightPercent 0.5 gives 0.5 and 0.9 gives 0.2. Light sources ignore this and draw at
            // full strength and untinted.
            float lightMultipler = 1.0f - lightPercent;

            if (lightMultipler < 0.2f)
            {
                lightMultipler = 0.2f;
            }

            if (IsLightSource)
            {
                lightMultipler = 1.0f;
            }

            Color colorTint = Color.White;
            if (!IsLightSource)
            {
                colorTint = tintColor;
            }

            // additive
            if (IsLightSource)
            {
                // Each pass opens and closes its own batch, so Draw must be called while no other
                // Begin is active on this SpriteBatch. Drawing the same sprite three times with
                // additive blending stacks its brightness.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, null, null);
                spriteBatch.Draw(_celestialObjectTexture, new Vector2(Position.X - (_spriteBounds1.Width * _scale) * 0.5f, Position.Y - (_spriteBounds1.Height * _scale) * 0.5f), _spriteBounds1, colorTint * lightMultipler, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
                spriteBatch.Draw(_celestialObjectTexture, new Vector2(Position.X - (_spriteBounds1.Width * _scale) * 0.5f, Position.Y - (_spriteBounds1.Height * _scale) * 0.5f), _spriteBounds1, colorTint * lightMultipler, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
                spriteBatch.Draw(_celestialObjectTexture, new Vector2(Position.X - (_spriteBounds1.Width * _scale) * 0.5f, Position.Y - (_spriteBounds1.Height * _scale) * 0.5f), _spriteBounds1, colorTint * lightMultipler, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
                spriteBatch.End();
                return;
            }

            // normal
            spriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null);
            // Offsetting by half the scaled sprite size makes Position the sprite's center. For
            // example, a sprite 64 px wide at scale 2 starts 64 px left of Position.
            spriteBatch.Draw(_celestialObjectTexture, new Vector2(Position.X - (_spriteBounds1.Width * _scale) * 0.5f, Position.Y - (_spriteBounds1.Height * _scale) * 0.5f), _spriteBounds1, colorTint * lightMultipler, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
            spriteBatch.End();

            // additive
            if (_spriteBounds2 != null)
            {
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Additive, null, null, null, null);
                // The glow layer is added over the main sprite at 65% of its strength and centered
                // on the same point.
                spriteBatch.Draw(_celestialObjectTexture, new Vector2(Position.X - (_spriteBounds2.Width * _scale) * 0.5f, Position.Y - (_spriteBounds2.Height * _scale) * 0.5f), _spriteBounds2, colorTint * lightMultipler * 0.65f, 0, Vector2.Zero, _scale, SpriteEffects.None, 0);
                spriteBatch.End();
            }
            
        }
    }
}
