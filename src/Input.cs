/*
 * Keeps mouse and keyboard state across frames in static fields, so all code reads the same
 * snapshot through the static properties. Each Update shifts the current states into the old ones,
 * samples new ones and derives the left-button flags and screen position from that pair. Update
 * should run once per frame before the properties are read, since a second call in one frame makes
 * old equal current and drops a click.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SignsOfLife.Utils;

namespace SignsOfLife
{
    //handed all the keyboard and mouse updating of the input manager 
    internal class Input
    {
        // Fields

        private static KeyboardState _oldKeyboardState;
        private static KeyboardState _currentKeyboardState;
        private static MouseState _oldMouseState;
        private static MouseState _currentMouseState;

        // Properties

        public static KeyboardState CurrentKeyboardState
        {
            get { return _currentKeyboardState; }
            set { _currentKeyboardState = value; }
        }

        public static bool LeftMouseButtonDown
        {
            get { return _leftMouseButtonDown; }
            set { _leftMouseButtonDown = value; }
        }

        public static bool LeftMouseButtonPressed
        {
            get { return _leftMouseButtonPressed; }
            set { _leftMouseButtonPressed = value; }
        }

        public static Vector2 ScreenMousePosition
        {
            get { return _screenMousePosition; }
            set { _screenMousePosition = value; }
        }

        public static MouseState OldMouseState
        {
            get { return _oldMouseState; }
            set { _oldMouseState = value; }
        }

        public static KeyboardState OldKeyboardState
        {
            get { return _oldKeyboardState; }
            set { _oldKeyboardState = value; }
        }

        public static MouseState CurrentMouseState
        {
            get { return _currentMouseState; }
            set { _currentMouseState = value; }
        }

        public Input()
        {
            // Only the current states are reset, to their released defaults; because the fields
            // are static, creating another Input also resets what every other reader sees.
            _currentKeyboardState = new KeyboardState();
            _currentMouseState = new MouseState();
        }

        public void Update(GameTime gameTime)
        {
            // Old must be copied before current is overwritten, otherwise both would hold the same
            // frame and no press could be detected.
            _oldMouseState = _currentMouseState;
            _currentMouseState = InputUtils.GetMouseState();

            _oldKeyboardState = _currentKeyboardState;
            _currentKeyboardState = Keyboard.GetState();

            HandleMouse();
            HandleKeyboard();
        }

        private void HandleMouse()
        {
            _leftMouseButtonDown = false;
            _leftMouseButtonPressed = false;

            _screenMousePosition.X = _currentMouseState.X;
            _screenMousePosition.Y = _currentMouseState.Y;

            if (_currentMouseState.LeftButton == ButtonState.Pressed)
            {
                _leftMouseButtonDown = true;
                // A press counts only on the frame the button goes from released to pressed: over
                // frames released, pressed, pressed, LeftMouseButtonPressed is true on the second
                // only, while LeftMouseButtonDown is true on the second and third.
                if (_oldMouseState.LeftButton == ButtonState.Released)
                {
                    _leftMouseButtonPressed = true;
                }
            }
        }

        private void HandleKeyboard()
        {
        }

        // Fields
        private static bool _leftMouseButtonPressed = false;
        private static bool _leftMouseButtonDown = false;
        private static Vector2 _screenMousePosition = new Vector2(0.0f, 0.0f);
    }
}
