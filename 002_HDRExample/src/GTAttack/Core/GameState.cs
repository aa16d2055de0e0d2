using System;
using System.Collections.Generic;
using GTAttack.Rendering;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.Core
{
    /// <summary>
    /// One screen of the game (introduction, menus, a race ...). Application.LoadGameState makes a
    /// state the active one and calls Initialize, then Load, then raises LoadingCompleted. Every
    /// frame the Application calls the active state's Update and then updates its layers, and calls
    /// its Draw and then draws its visible layers. The base Update and Draw do nothing, so a state
    /// need not call them.
    /// </summary>
    public abstract class GameState
    {
        private readonly List<Layer> _layers = new List<Layer>();

        /// <param name="name">The state's name; nothing reads it.</param>
        /// <param name="application">The running application.</param>
        /// <param name="width">Width the state is laid out for.</param>
        /// <param name="height">Height the state is laid out for.</param>
        /// <param name="lightingDetail">Detail asked for; the stand-in engine draws nothing, so it is not applied.</param>
        /// <param name="shadowDetail">Detail asked for; not applied either.</param>
        protected GameState(string name, Application application, int width, int height, DetailPreference lightingDetail, DetailPreference shadowDetail)
        {
            Application = application;
        }

        public Application Application { get; private set; }

        /// <summary>
        /// The engine interface of the application.
        /// </summary>
        public SunBurnInterface SunBurn
        {
            get { return Application.SunBurn; }
        }

        /// <summary>
        /// How far Load has got, in percent. A state loads within LoadGameState, before anything
        /// can read this, so it is always 100.
        /// </summary>
        public float LoadingPercentage
        {
            get { return 100f; }
        }

        /// <summary>
        /// Raised by Application.LoadGameState once Load has run.
        /// </summary>
        public event EventHandler LoadingCompleted;

        public virtual void Initialize()
        {
        }

        public virtual void Load()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Adds a layer on top of the layers added before.
        /// </summary>
        public void AddLayer(Layer layer)
        {
            _layers.Add(layer);
        }

        internal void OnLoadingCompleted()
        {
            if (LoadingCompleted != null)
            {
                LoadingCompleted(this, EventArgs.Empty);
            }
        }

        internal void UpdateLayers(GameTime gameTime)
        {
            // A copy, because a layer's update may load another state, which drops these layers.
            foreach (Layer layer in _layers.ToArray())
            {
                layer.Update(gameTime);
            }
        }

        internal void DrawLayers(GameTime gameTime)
        {
            foreach (Layer layer in _layers)
            {
                if (layer.IsVisible)
                {
                    layer.BeginDraw(gameTime);
                    layer.Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Drops the layers when the state stops being the active one.
        /// </summary>
        internal void Unload()
        {
            _layers.Clear();
        }
    }
}
