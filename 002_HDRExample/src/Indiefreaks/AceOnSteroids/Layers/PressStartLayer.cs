/*
 * Shows a centered PRESS START label until a player logs in. The constructor builds the screen and
 * label, then waits for the game state's LoadingCompleted event. That handler positions the label,
 * adds the screen to the GUI and subscribes to the session manager's PlayerLogin. The first login
 * plays a click sound, ends player identification and hides the screen. LoadContent must have run
 * before that login, because PlayerLogin plays the sound instance LoadContent creates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using GTAttack.Core;
using GTAttack.GUI;
using GTAttack.Rendering;
using GTAttack.Sessions;

namespace Indiefreaks.AceOnSteroids.Layers
{
    public class PressStartLayer : Layer
    {
        private const string StartLabel = "PRESS START";

        private static readonly Color LabelNormalColor = Color.White;
        private static readonly Color LabelBlinkColor = Color.DarkOrange;

        private Label _pressStartLabel;
        public Screen _pressStartScreen;
        private SoundEffect _clickSound;
        private SoundEffectInstance _clickSoundInstance;

        public PressStartLayer(GameState gameState) : base(gameState)
        {
            _pressStartScreen = new Screen(true, false);
            _pressStartLabel = new Label("Fonts/GuiFont", StartLabel)
            {
                TextColor = LabelNormalColor
            };
            // Content comes from whichever of the game's two content managers HDRGame.Use1
            // selects.
            _pressStartLabel.LoadContent(null,HDRExample.HDRGame.Use1 ? HDRExample.HDRGame.CManager1 : HDRExample.HDRGame.CManager2);
            _pressStartScreen.Add(_pressStartLabel);

            GameState.LoadingCompleted += OnGameStateLoadingCompleted;
        }

        public float Alpha
        {
            get { return _pressStartScreen.Alpha; }
            set { _pressStartScreen.Alpha = value; }
        }

        private void OnGameStateLoadingCompleted(object sender, EventArgs e)
        {
            // One-shot handler: unsubscribing first keeps a later LoadingCompleted from adding the
            // screen and login handler again.
            GameState.LoadingCompleted -= OnGameStateLoadingCompleted;

            // Centers the label horizontally and places it 25 pixels below the vertical middle.
            // Example: a 1280 by 720 back buffer and a 200-pixel-wide label give X = 540 and Y =
            // 385.
            _pressStartLabel.X = Application.Graphics.PreferredBackBufferWidth/2 - _pressStartLabel.Width/2;
            _pressStartLabel.Y = Application.Graphics.PreferredBackBufferHeight/2 + 25;

            Application.SunBurn.GetManager<IGuiManager>().AddScreen(_pressStartScreen);

            var sessionManager = Application.SunBurn.GetManager<ISessionManager>();
            sessionManager.PlayerLogin += PlayerLogin;
        }

        public void RemovePlayerLogin()
        {
            var sessionManager = Application.SunBurn.GetManager<ISessionManager>();
            sessionManager.PlayerLogin -= PlayerLogin;
        }

        private void PlayerLogin(object sender, EventArgs e)
        {
            var sessionManager = Application.SunBurn.GetManager<ISessionManager>();
            // Unsubscribes before anything else, so only the first login is handled.
            RemovePlayerLogin();
            _clickSoundInstance.Play();
            sessionManager.EndPlayerIdentification();

            _pressStartLabel.TextColor = LabelNormalColor;
            _pressStartScreen.IsVisible = false;
            // The sound references are released after playing; the unsubscription above keeps any
            // later login from reaching these null fields.
            _clickSound = null;
            _clickSoundInstance = null;
        }

        public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
        {            
            _clickSound = manager.Load<SoundEffect>("CarSounds/MenuButtonClick");
            _clickSoundInstance = _clickSound.CreateInstance();
            _clickSoundInstance.IsLooped = false;
        }

        public void UnloadContent(IContentCatalogue catalogue)
        {
            // Taken off the GUI and off the login event, so a later login finds nothing unloaded.
            Application.SunBurn.GetManager<IGuiManager>().RemoveScreen(_pressStartScreen);
            RemovePlayerLogin();
            _pressStartScreen = null;
            _pressStartLabel = null;
            _clickSound = null;
            _clickSoundInstance = null;

        }

        ~PressStartLayer()
        {
        }
    }
}
