using System;
using GTAttack.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace GTAttack.GUI
{
    /// <summary>
    /// A focusable text button on a screen. The screen's focused button is drawn with Selected
    /// (Pressed while A is held on a focused screen), the others with Normal. The GUI manager
    /// raises Clicked on A and InputLeft/InputRight on left/right.
    /// </summary>
    public class Button : Control
    {
        public Button(string fontPath, string text)
        {
            Text = text;
            Normal = new ButtonSkin(null, fontPath);
            Selected = new ButtonSkin(null, fontPath);
            Pressed = new ButtonSkin(null, fontPath);
        }

        public event EventHandler Clicked;

        public event EventHandler InputLeft;

        public event EventHandler InputRight;

        public string Text { get; set; }

        public ButtonSkin Normal { get; }

        public ButtonSkin Selected { get; set; }

        public ButtonSkin Pressed { get; }

        /// <summary>
        /// True while this is its screen's focused button.
        /// </summary>
        private bool IsFocusedButton
        {
            get { return Parent is Screen screen && screen.FocusedButton == this; }
        }

        /// <summary>
        /// Stops being its screen's focused button; the screen focuses its first button next time.
        /// </summary>
        public void LoseFocus()
        {
            if (IsFocusedButton)
            {
                ((Screen)Parent).FocusedButton = null;
            }
        }

        /// <summary>
        /// Drops the event handlers; Screen.RemoveAll calls it for every button it removes.
        /// </summary>
        public virtual void ClearMemory()
        {
            Clicked = null;
            InputLeft = null;
            InputRight = null;
        }

        public virtual void OnClicked()
        {
            if (Clicked != null)
            {
                Clicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs when the button becomes its screen's focused button.
        /// </summary>
        protected virtual void OnFocusAcquired()
        {
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            Normal.LoadContent(manager);
            Selected.LoadContent(manager);
            Pressed.LoadContent(manager);
        }

        public override void Render(SpriteBatch spriteRenderer)
        {
            ButtonSkin skin = Normal;
            if (IsFocusedButton)
            {
                var screen = (Screen)Parent;
                skin = screen.HasFocus && screen.PlayerInput.Buttons.A.IsDown ? Pressed : Selected;
            }

            if (skin.BackgroundTexture != null)
            {
                spriteRenderer.Draw(skin.BackgroundTexture, Vector2.Zero, Color.White * skin.BackgroundTextureAlpha);
            }
            spriteRenderer.DrawString(skin.Font, Text, Vector2.Zero, skin.TextColor, 0f, skin.TextOffset, 1f, SpriteEffects.None, 0f);
        }

        internal void AcquireFocus()
        {
            OnFocusAcquired();
        }

        internal void RaiseInputLeft()
        {
            if (InputLeft != null)
            {
                InputLeft(this, EventArgs.Empty);
            }
        }

        internal void RaiseInputRight()
        {
            if (InputRight != null)
            {
                InputRight(this, EventArgs.Empty);
            }
        }
    }
}
