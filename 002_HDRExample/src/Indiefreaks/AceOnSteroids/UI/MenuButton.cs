/*
 * Menu button that plays a focus sound when focused. On click it either raises Clicked at once, or
 * plays a click sound, blinks for one second and then raises Clicked. LoadContent loads the sounds
 * into static fields shared by all buttons and creates this button's own playing instances, which
 * click handling and ClearMemory need. CenterTextOnBackground also needs the font and the Selected
 * background loaded.
 */
using GTAttack.Core;
using GTAttack.GUI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Indiefreaks.AceOnSteroids.UI
{
    public class MenuButton : Button
    {
        static readonly Color NormalColor = Color.Red;
        static readonly Color BlinkColor = Color.DarkOrange;
        static SoundEffect _clickSound;
        static SoundEffect _focusSound;
        SoundEffectInstance _clickSoundInstance;
        SoundEffectInstance _focusSoundInstance;
        bool loseFocusOnClick = true;
        /// <summary>
        /// loseFocusOnClick true means a click plays a sound, blinks for 1 s, then raises Clicked;
        /// false raises Clicked at once and keeps the parent focused.
        /// </summary>
        public MenuButton(string text, bool loseFocusOnClick)
            : base("Fonts/GuiFont", text)
        {
            // Selected gets a background image, which CenterTextOnBackground measures and the
            // blink fades.
            Selected = new ButtonSkin("Images/MenuItemBackground", "Fonts/GuiFont") { TextColor = NormalColor };
            Normal.TextColor = NormalColor;

            this.loseFocusOnClick = loseFocusOnClick;
        }

        public override void ClearMemory()
        {
            base.ClearMemory();
            // Afterwards both instances are null, so LoadContent must run again before a click.
            if (_clickSoundInstance.State == SoundState.Playing)
            {
                _clickSoundInstance.Stop();
            }
            _clickSoundInstance.Dispose();
            _clickSoundInstance = null;

            if (_focusSoundInstance.State == SoundState.Playing)
            {
                _focusSoundInstance.Stop();
            }
            _focusSoundInstance.Dispose();
            _focusSoundInstance = null;
        }

        /// <summary>
        /// Parent must be a Screen for this cast; its focus is dropped when loseFocusOnClick is
        /// true and kept otherwise.
        /// </summary>
        public override void OnClicked()
        {
            ((Screen)Parent).HasFocus = !loseFocusOnClick;
            if (loseFocusOnClick)
            {
                // Casting before dividing keeps the fraction: a volume of 35 gives 0.35, not 0.
                _clickSoundInstance.Volume = (float)HDRExample.HDRGame.Volume / 100f;
                _clickSoundInstance.Play();

                float interval = 0.1f;
                bool looping = true;
                // Every 0.1 s the text swaps between red and dark orange, and the background alpha
                // flips between 0 and 1.
                Timer blinkTimer = Timer.Create(interval, looping, tick =>
                {
                    Selected.TextColor = Selected.TextColor == NormalColor ? BlinkColor : NormalColor;
                    Selected.BackgroundTextureAlpha = Selected.BackgroundTextureAlpha == 0 ? 1 : 0;
                    Invalidate();
                });
                // After 1 s: stop the blink, restore red text, then raise Clicked through the base
                // class.
                Timer.Create(1f, false, tick =>
                {
                    blinkTimer.Stop();
                    Selected.TextColor = NormalColor;
                    base.OnClicked();
                });
            }
            else
            {
                base.OnClicked();
            }
        }

        public void CenterTextOnBackground()
        {
            // The offset is minus half the size difference, with an extra -2 on Y; a 200x40
            // background with 80x20 text gives (-60, -12).
            Vector2 textSize = Normal.Font.MeasureString(Text);
            var textOffset = new Vector2
                (-(Selected.BackgroundTexture.Width / 2 - textSize.X / 2),
                 -(Selected.BackgroundTexture.Height / 2 - textSize.Y / 2) - 2);

            Normal.TextOffset = textOffset;
            Selected.TextOffset = textOffset;
            Pressed.TextOffset = textOffset;
        }

        protected override void OnFocusAcquired()
        {
            base.OnFocusAcquired();
            Invalidate();
            // The null check covers focus arriving before LoadContent or after ClearMemory.
            if (_focusSoundInstance != null)
            {
                _focusSoundInstance.Volume = (float)HDRExample.HDRGame.Volume / 100f;
                _focusSoundInstance.Play();
            }
        }

        public override void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {
            base.LoadContent(catalogue, manager);
             _clickSound = manager.Load<SoundEffect>("CarSounds/MenuButtonClick");
            _clickSoundInstance = _clickSound.CreateInstance();
            _clickSoundInstance.IsLooped = false;

            _focusSound = manager.Load<SoundEffect>("CarSounds/MenuButtonFocus");
            _focusSoundInstance = _focusSound.CreateInstance();
            _focusSoundInstance.IsLooped = false;
        }
    }
}
