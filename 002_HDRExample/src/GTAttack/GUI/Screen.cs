using System;
using System.Collections.Generic;
using GTAttack.Core;
using GTAttack.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.GUI
{
    /// <summary>
    /// A container of controls, drawn by the GUI manager with its Alpha. Children are placed
    /// relative to the screen's X and Y and are not clipped to its size. One focusable screen at a
    /// time has the focus; it takes its PlayerInput from the GUI manager.
    /// </summary>
    public class Screen : Control
    {
        /// <summary>
        /// The screen that has the focus, or null.
        /// </summary>
        public static Screen _focusedScreen;

        /// <summary>
        /// Released by the callers when they drop a screen. This GUI draws the controls directly,
        /// so it leaves the field null.
        /// </summary>
        public RenderTarget2D _renderTarget2D;

        private readonly List<Control> _controls = new List<Control>();
        private readonly bool _isFocusable;

        public Screen(bool isVisible, bool isFocusable)
            : this(isVisible, isFocusable, null)
        {
        }

        /// <summary>
        /// A screen the size of the back buffer.
        /// </summary>
        public Screen(bool isVisible, bool isFocusable, PlayerInput playerInput)
            : this(isVisible, isFocusable, playerInput,
                   Application.Graphics.PreferredBackBufferWidth, Application.Graphics.PreferredBackBufferHeight)
        {
        }

        /// <summary>
        /// isFocusable false makes SetFocus do nothing; playerInput is the input the screen takes
        /// while it has the focus (null only for screens that are not focusable).
        /// </summary>
        public Screen(bool isVisible, bool isFocusable, PlayerInput playerInput, int width, int height)
        {
            IsVisible = isVisible;
            _isFocusable = isFocusable;
            PlayerInput = playerInput;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Raised when B is pressed while the screen has the focus.
        /// </summary>
        public event EventHandler BackButtonPressed;

        /// <summary>
        /// Multiplies the colour of everything on the screen; 0 is invisible, 1 opaque.
        /// </summary>
        public float Alpha { get; set; } = 1f;

        public PlayerInput PlayerInput { get; }

        public bool HasFocus
        {
            get { return _focusedScreen == this; }
            set
            {
                if (value)
                {
                    SetFocus();
                }
                else
                {
                    LoseFocus();
                }
            }
        }

        /// <summary>
        /// The button that up/down moved to, drawn Selected; null until the screen first has a
        /// visible button and the focus.
        /// </summary>
        internal Button FocusedButton { get; set; }

        /// <summary>
        /// Takes the focus from any other screen. The focused button stays the one it was, or
        /// becomes the first visible button.
        /// </summary>
        public void SetFocus()
        {
            if (!_isFocusable)
            {
                return;
            }
            _focusedScreen = this;
            MoveFocus(0);
        }

        public void LoseFocus()
        {
            if (_focusedScreen == this)
            {
                _focusedScreen = null;
            }
        }

        /// <summary>
        /// Adds a control at the end; buttons take the focus in the order they were added. A
        /// control already on this screen stays where it is.
        /// </summary>
        public void Add(Control control)
        {
            if (control.Parent == this)
            {
                return;
            }
            control.Parent = this;
            _controls.Add(control);
        }

        public void Remove(Control control)
        {
            if (_controls.Remove(control))
            {
                if (FocusedButton == control)
                {
                    FocusedButton = null;
                }
                control.Parent = null;
            }
        }

        /// <summary>
        /// Removes every control and clears the memory of the buttons among them.
        /// </summary>
        public void RemoveAll()
        {
            foreach (Control control in _controls)
            {
                control.Parent = null;
                if (control is Button button)
                {
                    button.ClearMemory();
                }
            }
            _controls.Clear();
            FocusedButton = null;
        }

        /// <summary>
        /// Called by the GUI manager every frame while the screen is visible.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Focuses the visible button step places after the focused one, wrapping around; step 0
        /// keeps the focused button if it is still visible, else focuses the first one.
        /// </summary>
        internal void MoveFocus(int step)
        {
            var buttons = new List<Button>();
            foreach (Control control in _controls)
            {
                if (control is Button button && button.IsVisible)
                {
                    buttons.Add(button);
                }
            }
            if (buttons.Count == 0)
            {
                return;
            }

            int index = buttons.IndexOf(FocusedButton);
            index = index < 0 ? 0 : (index + step + buttons.Count) % buttons.Count;
            if (FocusedButton != buttons[index])
            {
                FocusedButton = buttons[index];
                FocusedButton.AcquireFocus();
            }
        }

        internal void RaiseBackButtonPressed()
        {
            if (BackButtonPressed != null)
            {
                BackButtonPressed(this, EventArgs.Empty);
            }
        }

        internal override void Draw(SpriteBatch spriteBatch, BasicEffect effect, Matrix parentTransform, float alpha)
        {
            if (!IsVisible)
            {
                return;
            }

            Matrix transform = Transform * parentTransform;
            foreach (Control control in _controls.ToArray())
            {
                control.Draw(spriteBatch, effect, transform, alpha * Alpha);
            }
        }
    }
}
