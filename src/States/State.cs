using Microsoft.Xna.Framework;

namespace SignsOfLife.States
{
    /// <summary>
    /// One screen of the game (loading, start menu, map loading, in game). SpaceGame.SetState runs
    /// End and Dispose on the old state, then Initialize, LoadContent and Start on the new one.
    /// </summary>
    internal abstract class State
    {
        protected bool _started;
        protected bool _ended;

        public virtual void Initialize()
        {
        }

        public virtual void LoadContent()
        {
        }

        public virtual void Start()
        {
            _started = true;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// nextState is null when the game is closing.
        /// </summary>
        public virtual void End(State nextState)
        {
            _ended = true;
        }

        public virtual void Dispose()
        {
        }

        public virtual void ChangeResolution(int width, int height)
        {
        }

        public virtual void GraphicsDevice_DeviceResetting()
        {
        }

        public virtual void GraphicsDevice_DeviceReset()
        {
        }
    }
}
