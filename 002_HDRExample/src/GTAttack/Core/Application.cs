using System;
using GTAttack.Camera;
using GTAttack.GUI;
using GTAttack.Input;
using GTAttack.Storage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.Core
{
    /// <summary>
    /// The game: owns the graphics device manager, the engine interface, the input, the storage
    /// and the active game state.
    /// Each frame Update reads the game pads, advances the timers, the interpolators and the fade,
    /// updates the engine's managers, then the active state and its layers. Draw clears the device
    /// when EnableClearDevice is set, draws the active state and its visible layers between the
    /// engine's BeginFrameRendering and EndFrameRendering (for the camera manager's active camera),
    /// then the GUI, then the game components and last the fade overlay. When the camera manager
    /// has a second camera, the state, its layers and the GUI are drawn twice, once for each camera,
    /// each time into a screen-sized target that is then shown squeezed into its half of the
    /// screen: the first camera on top, the second below.
    /// </summary>
    public class Application : Game
    {
        private readonly GraphicsDeviceManager _graphics;
        private readonly InputManager _input;
        private readonly StorageManager _storage;
        private SunBurnInterface _sunBurn;
        private GameState _gameState;

        private SpriteBatch _spriteBatch;
        private Texture2D _pixel;
        private RenderTarget2D[] _splitScreenTargets;

        private bool _fadeRunning;
        private Color _fadeColor;
        private float _fadeFrom;
        private float _fadeTo;
        private float _fadeDuration;
        private float _fadeDelay;
        private float _fadeTime;
        private float _fadeAlpha;

        /// <param name="name">The window title.</param>
        /// <param name="contentRoot">The folder content is loaded from.</param>
        public Application(string name, string contentRoot)
        {
            Instance = this;
            Window.Title = name;
            Content.RootDirectory = contentRoot;
            _graphics = new GraphicsDeviceManager(this);
            _input = new InputManager();
            _storage = new StorageManager();
        }

        /// <summary>
        /// The running application.
        /// </summary>
        public static Application Instance { get; private set; }

        public static GraphicsDeviceManager Graphics
        {
            get { return Instance._graphics; }
        }

        /// <summary>
        /// The application's own content manager.
        /// </summary>
        public static ContentManager ContentManager
        {
            get { return Instance.Content; }
        }

        /// <summary>
        /// The engine interface, created on first use.
        /// </summary>
        public static SunBurnInterface SunBurn
        {
            get
            {
                if (Instance._sunBurn == null)
                {
                    Instance._sunBurn = new SunBurnInterface(Instance._graphics);
                }
                return Instance._sunBurn;
            }
        }

        public static InputManager Input
        {
            get { return Instance._input; }
        }

        public static StorageManager Storage
        {
            get { return Instance._storage; }
        }

        /// <summary>
        /// The active game state, the same as ActiveGameState.
        /// </summary>
        public static GameState GameState
        {
            get { return Instance._gameState; }
        }

        /// <summary>
        /// The active game state, the same as GameState.
        /// </summary>
        public GameState ActiveGameState
        {
            get { return _gameState; }
        }

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return _graphics; }
        }

        /// <summary>
        /// When set, Draw clears the device to black before drawing anything.
        /// </summary>
        public bool EnableClearDevice { get; set; }

        /// <summary>
        /// Makes gameState the active state: the previous state's layers are dropped and the fade
        /// is cleared, then the new state's Initialize and Load run and its LoadingCompleted is raised.
        /// </summary>
        /// <param name="gameState">The state to load.</param>
        /// <param name="loadingGameState">A state to show while loading; states load at once, so it is not used.</param>
        public void LoadGameState(GameState gameState, GameState loadingGameState = null)
        {
            if (_gameState != null)
            {
                _gameState.Unload();
            }

            _fadeRunning = false;
            _fadeAlpha = 0f;

            // Active before it loads, because what it loads may already ask for the active state.
            _gameState = gameState;
            gameState.Initialize();
            gameState.Load();
            gameState.OnLoadingCompleted();
        }

        /// <summary>
        /// Covers the screen with the colour and fades it away: the overlay's opacity stays 1 for
        /// the delay, then goes down to 0 over the duration.
        /// </summary>
        public static void FadeIn(Color color, float duration, float delay = 0f)
        {
            Instance.StartFade(color, 1f, 0f, duration, delay);
        }

        /// <summary>
        /// Fades the screen out to the colour: the overlay's opacity goes from 0 to 1 over the
        /// duration and stays 1 until the next fade or state.
        /// </summary>
        public static void FadeOut(Color color, float duration = 1f)
        {
            Instance.StartFade(color, 0f, 1f, duration, 0f);
        }

        /// <summary>
        /// Adds the engine's managers and sets the engine up; called from Initialize, once the
        /// graphics device exists.
        /// </summary>
        protected virtual void InitializeSunBurn()
        {
        }

        /// <summary>
        /// Called when the game is exiting.
        /// </summary>
        protected virtual void OnExiting(object sender, EventArgs args)
        {
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            OnExiting(sender, (EventArgs)args);
            base.OnExiting(sender, args);
        }

        protected override void Initialize()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _pixel = new Texture2D(GraphicsDevice, 1, 1);
            _pixel.SetData(new[] { Color.White });

            InitializeSunBurn();
            // The back buffer size chosen in InitializeSunBurn takes effect now.
            _graphics.ApplyChanges();

            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            _input.Update();
            Timer.Update(dt);
            Interpolator.Update(dt);
            UpdateFade(dt);

            SunBurn.Update(gameTime);

            GameState gameState = _gameState;
            gameState.Update(gameTime);
            gameState.UpdateLayers(gameTime);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (EnableClearDevice)
            {
                GraphicsDevice.Clear(Color.Black);
            }

            CameraManager cameraManager = SunBurn.GetManager<CameraManager>();
            if (cameraManager.SecondCamera == null)
            {
                DrawView(cameraManager.ActiveCamera, gameTime);
            }
            else
            {
                DrawSplitScreen(cameraManager.ActiveCamera, cameraManager.SecondCamera, gameTime);
            }

            base.Draw(gameTime);

            if (_fadeAlpha > 0f)
            {
                _spriteBatch.Begin();
                _spriteBatch.Draw(_pixel, GraphicsDevice.Viewport.Bounds, _fadeColor * _fadeAlpha);
                _spriteBatch.End();
            }
        }

        /// <summary>
        /// Draws the active state and its layers as seen by the camera, then the GUI.
        /// </summary>
        private void DrawView(Camera3D camera, GameTime gameTime)
        {
            if (camera != null)
            {
                SunBurn.BeginFrameRendering(camera.SceneState);
            }

            _gameState.Draw(gameTime);
            _gameState.DrawLayers(gameTime);

            if (camera != null)
            {
                SunBurn.EndFrameRendering();
            }

            SunBurn.GetManager<GuiManager>().Draw(gameTime);
        }

        private void DrawSplitScreen(Camera3D top, Camera3D bottom, GameTime gameTime)
        {
            PresentationParameters parameters = GraphicsDevice.PresentationParameters;
            if (_splitScreenTargets == null)
            {
                _splitScreenTargets = new RenderTarget2D[2];
                for (int i = 0; i < _splitScreenTargets.Length; i++)
                {
                    _splitScreenTargets[i] = new RenderTarget2D(GraphicsDevice, parameters.BackBufferWidth,
                        parameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
                }
            }

            GraphicsDevice.SetRenderTarget(_splitScreenTargets[0]);
            GraphicsDevice.Clear(Color.Black);
            DrawView(top, gameTime);

            GraphicsDevice.SetRenderTarget(_splitScreenTargets[1]);
            GraphicsDevice.Clear(Color.Black);
            DrawView(bottom, gameTime);

            GraphicsDevice.SetRenderTarget(null);

            // Each half has the full width and half the height; the cameras of a split screen
            // are made with twice the screen's aspect ratio for this.
            int width = parameters.BackBufferWidth;
            int halfHeight = parameters.BackBufferHeight / 2;
            _spriteBatch.Begin();
            _spriteBatch.Draw(_splitScreenTargets[0], new Rectangle(0, 0, width, halfHeight), Color.White);
            _spriteBatch.Draw(_splitScreenTargets[1], new Rectangle(0, halfHeight, width, halfHeight), Color.White);
            _spriteBatch.End();
        }

        private void StartFade(Color color, float from, float to, float duration, float delay)
        {
            _fadeColor = color;
            _fadeFrom = from;
            _fadeTo = to;
            _fadeDuration = duration;
            _fadeDelay = delay;
            _fadeTime = 0f;
            _fadeAlpha = from;
            _fadeRunning = true;
        }

        private void UpdateFade(float dt)
        {
            if (!_fadeRunning)
            {
                return;
            }

            _fadeTime += dt;
            float amount = MathHelper.Clamp((_fadeTime - _fadeDelay) / _fadeDuration, 0f, 1f);
            _fadeAlpha = MathHelper.Lerp(_fadeFrom, _fadeTo, amount);
            if (amount >= 1f)
            {
                _fadeRunning = false;
            }
        }
    }
}
