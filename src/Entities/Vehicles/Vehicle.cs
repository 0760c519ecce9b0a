using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SignsOfLife.Maps;

namespace SignsOfLife.Entities.Vehicles
{
    /// <summary>
    /// Something that carries passengers (the escape pods). Passengers ride at a fixed offset in
    /// the vehicle; the vehicle falls and collides like any body, draws its sprite and reports
    /// its landing.
    /// </summary>
    abstract class Vehicle : DynamicEntity
    {
        protected const string _texturePath = "SpriteSheets/prefabSpriteSheet";
        protected const string _textureMapPath = "SpriteSheets/prefabSpriteSheetMap";

        protected Texture2D _texture;
        protected Rectangle _spriteBounds;
        protected bool _landed;
        private List<DynamicEntity> _passengers = new List<DynamicEntity>();
        private List<Vector2> _passengerOffsets = new List<Vector2>();

        public Vehicle(Map map, Vector2 position, int width, int height, string spriteName)
            : base(position.X, position.Y, width, height)
        {
            _map = map;
            _texture = ContentHandler.GetTexture(_texturePath);
            _spriteBounds = ContentHandler.GetCompiledRectangle(_textureMapPath, spriteName);
        }

        public bool HasPassengers
        {
            get { return _passengers.Count > 0; }
        }

        /// <summary>Seats an entity at the given offset from the vehicle's corner.</summary>
        public void AddPassenger(DynamicEntity passenger, Vector2 offset)
        {
            _passengers.Add(passenger);
            _passengerOffsets.Add(offset);
            passenger.SetVehicle(this);
            PlacePassengers();
        }

        /// <summary>Lets every passenger out where they sit.</summary>
        public void RemovePassengers()
        {
            foreach (DynamicEntity passenger in _passengers)
            {
                passenger.SetVehicle(null);
                passenger.VelX = VelX;
                passenger.VelY = 0f;
            }
            _passengers.Clear();
            _passengerOffsets.Clear();
        }

        public bool IsPassenger(DynamicEntity entity)
        {
            return _passengers.Contains(entity);
        }

        /// <summary>Where the passenger sits, from the vehicle's corner.</summary>
        public Vector2 GetPassengerPositionOffset(DynamicEntity entity)
        {
            int index = _passengers.IndexOf(entity);
            return index >= 0 ? _passengerOffsets[index] : Vector2.Zero;
        }

        private void PlacePassengers()
        {
            for (int i = 0; i < _passengers.Count; i++)
            {
                _passengers[i].X = X + _passengerOffsets[i].X;
                _passengers[i].Y = Y + _passengerOffsets[i].Y;
                _passengers[i].VelX = 0f;
                _passengers[i].VelY = 0f;
            }
        }

        public virtual void Update(GameTime gameTime)
        {
            Update(gameTime, _map);
        }

        /// <summary>Moves under its own physics and notices its landing; passengers follow it.</summary>
        public override void Update(GameTime gameTime, Map map)
        {
            // Above the top of the map (a pod coming in from orbit) there is nothing to meet, and
            // DynamicEntity would count the vehicle lost off the top, so it only falls.
            if (Y + Height / 2f < 0)
            {
                X += VelX;
                Y += VelY;
                DisplayX = X;
                DisplayY = Y;
                return;
            }
            base.Update(gameTime, map);
            if (!_landed && IsOnGround())
            {
                _landed = true;
                Landed();
            }
        }

        /// <summary>Runs once, when the vehicle first comes to rest on the ground.</summary>
        protected virtual void Landed()
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            DrawSprite(spriteBatch, _spriteBounds);
        }

        /// <summary>What shows behind the world's background layers (trails seen from afar).</summary>
        public virtual void DrawBelowBackground(SpriteBatch spriteBatch)
        {
        }

        protected void DrawSprite(SpriteBatch spriteBatch, Rectangle bounds)
        {
            if (IsDead || bounds.Width == 0)
                return;
            float offsetX = _map != null ? _map.DetermineEntityLoopOffsetX(this) : 0f;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, SpaceGame.GetCamera().get_transformation());
            spriteBatch.Draw(_texture, new Vector2(offsetX + DisplayX + Width / 2, DisplayY + Height / 2), bounds, Color.White, _rotation,
                new Vector2(bounds.Width / 2, bounds.Height / 2), 1f, SpriteEffects.None, 0f);
            spriteBatch.End();
        }
    }
}
