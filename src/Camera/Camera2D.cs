#region using

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace SignsOfLife.Camera
{
    /// <summary>
    /// 2D camera: Pos is the world point shown at the screen centre, with zoom and rotation applied
    /// around it.
    /// </summary>
    public class Camera2D
    {
        #region Properties

        // camera position(middle of the screen)
        public Vector2 _pos = Vector2.Zero;

        /// <summary>
        /// Pos and _pos are the same value; the field is public too, so writing it directly skips
        /// the setter.
        /// </summary>
        public Vector2 Pos
        {
            get { return _pos; }
            set { _pos = value; }
        }

        // Moves the camera's position by this amount
        public void Move(Vector2 amount)
        {
            _pos += amount;
        }

        // current zoom of the camera
        protected float _zoom;

        public float Zoom
        {
            get { return _zoom; }
            set
            {
                // Any value below 0.1 is stored as 0.1, so the zoom is never zero or negative and
                // the divisions in GetCameraViewRect stay finite.
                _zoom = value;

                // Don't Allow Zoom Below 10%
                if (_zoom < 0.1f)
                    _zoom = 0.1f;
            }
        }

        // current rotation of the camera
        protected float _rotation;

        // direction the camera is looking in
        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value;}
        }

        // rotation and zoom-matrix of the camera for drawing purpose
        public Matrix _transform;

        /// <summary>
        /// While DoOverrideTransformation is set, every conversion below uses this matrix instead
        /// of Pos, Rotation and Zoom.
        /// </summary>
        public Matrix OverrideTransformation = Matrix.Identity;
        public bool DoOverrideTransformation = false;

        #endregion Properties

        #region constructors

        public Camera2D()
        {
            _zoom = 1;
            _rotation = 0;

            _pos = Vector2.Zero;
        }

        #endregion constructors

        #region functionality

        /// <summary>
        /// returns the position converted from screen-space to world-space
        /// </summary>
        /// <param name="onScreen">Position on screen i.e. mouse</param>
        public Vector2 ScreenToWorld(Vector2 onScreen)
        {
            Matrix inverseTransformMatrix = Matrix.Invert(this.get_transformation());
            return Vector2.Transform(onScreen, inverseTransformMatrix);
        }

        /// <summary>
        /// returns a rectangle from screen-space to world-space.
        /// </summary>
        /// <param name="screenRect">A rectangle in screen-space</param>
        public Rectangle ScreenToWorld(Rectangle screenRect)
        {
            // The corner is moved half a pixel before the transform so the pixel centre is mapped.
            Vector2 topLeftCorner = new Vector2(screenRect.X + 0.5f, screenRect.Y + 0.5f);

            Matrix tempTransform = Matrix.Invert(this.get_transformation());

            Vector2 sourceCorner = Vector2.Transform(topLeftCorner, tempTransform);

            
            // The size is divided by Zoom and ignores rotation, so the result only matches
            // the transform when rotation is zero.
            return new Rectangle((int)sourceCorner.X, (int)sourceCorner.Y, (int)((float)screenRect.Width / this.Zoom), (int)((float)screenRect.Height / this.Zoom));
        }

        /// <summary>
        /// returns the position converted from world-space to screen-space
        /// </summary>
        /// <param name="onWorld">Position in world-space</param>
        public Vector2 WorldToScreen(Vector2 onWorld)
        {
            return Vector2.Transform(onWorld, this.get_transformation());
        }

        /// <summary>
        /// returns a rectangle converted from world-space to screen-space
        /// </summary>
        /// <param name="worldRect">A rectangle in world space</param>
        public Rectangle WorldToScreen(Rectangle worldRect)
        {
            Vector2 topLeftCorner = new Vector2(worldRect.X + 0.5f, worldRect.Y + 0.5f);


            Vector2 sourceCorner = Vector2.Transform(topLeftCorner, this.get_transformation());

            return new Rectangle((int)sourceCorner.X, (int)sourceCorner.Y, (int)((float)worldRect.Width * this.Zoom), (int)((float)worldRect.Height * this.Zoom));
        }

        /// <summary>
        /// Calculates the intersection of a given world rectangle to the worlds current screen rectangle.  Result is in screen space.
        /// </summary>
        public Rectangle GetScreenIntersection(Rectangle globalRect)
        {
            Rectangle viewRect = this.GetCameraViewRect();
            // This converts through the global camera from SpaceGame rather than this instance;
            // viewRect is computed but never used.
            Camera2D cameraRef = SpaceGame.GetCamera();

            Rectangle localRect = cameraRef.WorldToScreen(globalRect);
            return Rectangle.Intersect(SpaceGame.GetScreenRect(), localRect);
        }

        /// <summary>
        /// Updates the matrix Used for Transform
        /// </summary>
        public Matrix get_transformation()
        {
            if (this.DoOverrideTransformation)
            {
                return this.OverrideTransformation;
            }
            else
            {
                // The order matters: move Pos to the origin, rotate, scale, then move to the
                // screen centre. Pos is cut to whole pixels first, so sub-pixel camera movement
                // does not make the picture shimmer.
                this._transform = Matrix.CreateTranslation(new Vector3(-(int)this._pos.X, -(int)this._pos.Y, 0)) *
                                             Matrix.CreateRotationZ(Rotation) *
                                             Matrix.CreateScale(new Vector3(Zoom, Zoom, 1)) *
                                             Matrix.CreateTranslation(new Vector3(SpaceGame.SCREEN_WIDTH * 0.5f, SpaceGame.SCREEN_HEIGHT * 0.5f, 0));
                return this._transform;
            }
        }


        public Rectangle GetCameraViewRect()
        {
            // The world area visible with no rotation. For example, an 800-pixel-wide screen at
            // zoom 2 shows 400 world units, starting 200 to the left of Pos.
            return new Rectangle((int)(Pos.X - SpaceGame.SCREEN_WIDTH / 2 / Zoom), (int)(Pos.Y - SpaceGame.SCREEN_HEIGHT / 2 / Zoom), (int)(SpaceGame.SCREEN_WIDTH / Zoom), (int)(SpaceGame.SCREEN_HEIGHT / Zoom));
        }

        #endregion functionality
    }
}
