using System;
using System.Collections.Generic;
using GTAttack.Core;
using GTAttack.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.GUI
{
    /// <summary>
    /// Holds the screens, hands the focused screen its player's input and draws the visible
    /// screens in the order they were added. Up/down (D-pad or left stick) move the focus between
    /// the screen's visible buttons, A clicks the focused button, left/right raise its
    /// InputLeft/InputRight and B raises the screen's BackButtonPressed.
    /// </summary>
    public class GuiManager : IGuiManager, IUpdatableManager
    {
        /// <summary>
        /// How far the left stick must be pushed to count as a D-pad press.
        /// </summary>
        private const float StickThreshold = 0.5f;

        private readonly List<Screen> _screens = new List<Screen>();
        private SpriteBatch _spriteBatch;
        private BasicEffect _effect;
        private Vector2 _previousLeftStick;

        public GuiManager(IManagerServiceProvider sceneinterface)
        {
            OwnerSceneInterface = sceneinterface;
            GraphicsDeviceManager = Application.Graphics;
        }

        public Type ManagerType
        {
            get { return typeof(IGuiManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public IGraphicsDeviceService GraphicsDeviceManager { get; private set; }

        public IManagerServiceProvider OwnerSceneInterface { get; private set; }

        public void AddScreen(Screen screen)
        {
            if (!_screens.Contains(screen))
            {
                _screens.Add(screen);
            }
        }

        public void RemoveScreen(Screen screen)
        {
            _screens.Remove(screen);
        }

        public void Clear()
        {
            _screens.Clear();
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        public void Unload()
        {
            Clear();
        }

        /// <summary>
        /// Passes the input to the focused screen (if this manager holds it and it is visible),
        /// then updates the visible screens.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            Screen focused = Screen._focusedScreen;
            if (focused != null && focused.IsVisible && _screens.Contains(focused))
            {
                HandleInput(focused, focused.PlayerInput);
            }

            foreach (Screen screen in _screens.ToArray())
            {
                if (screen.IsVisible)
                {
                    screen.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Draws the visible screens over the viewport, first added first.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            GraphicsDevice device = Application.Graphics.GraphicsDevice;
            if (_spriteBatch == null)
            {
                _spriteBatch = new SpriteBatch(device);
                _effect = new BasicEffect(device) { TextureEnabled = true, VertexColorEnabled = true };
            }

            // The same projection SpriteBatch uses by itself: pixels, origin at the top left.
            Viewport viewport = device.Viewport;
            _effect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, -1);

            foreach (Screen screen in _screens.ToArray())
            {
                screen.Draw(_spriteBatch, _effect, Matrix.Identity, 1f);
            }
        }

        private void HandleInput(Screen screen, PlayerInput input)
        {
            Vector2 stick = input.ThumbSticks.LeftStick;
            bool up = input.Buttons.DpadUp.IsPressed || (stick.Y > StickThreshold && _previousLeftStick.Y <= StickThreshold);
            bool down = input.Buttons.DpadDown.IsPressed || (stick.Y < -StickThreshold && _previousLeftStick.Y >= -StickThreshold);
            bool left = input.Buttons.DpadLeft.IsPressed || (stick.X < -StickThreshold && _previousLeftStick.X >= -StickThreshold);
            bool right = input.Buttons.DpadRight.IsPressed || (stick.X > StickThreshold && _previousLeftStick.X <= StickThreshold);
            _previousLeftStick = stick;

            screen.MoveFocus(up ? -1 : down ? 1 : 0);

            Button button = screen.FocusedButton;
            if (button != null)
            {
                if (left)
                {
                    button.RaiseInputLeft();
                }
                else if (right)
                {
                    button.RaiseInputRight();
                }

                if (input.Buttons.A.IsPressed)
                {
                    button.OnClicked();
                }
            }

            if (input.Buttons.B.IsPressed)
            {
                screen.RaiseBackButtonPressed();
            }
        }
    }
}
