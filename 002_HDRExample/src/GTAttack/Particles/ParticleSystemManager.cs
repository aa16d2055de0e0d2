using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Renderers;
using SynapseGaming.LightingSystem.Core;

namespace GTAttack.Particles
{
    /// <summary>
    /// The engine manager that ages the particles of the systems submitted to it every frame and
    /// draws them at the end of each frame's rendering.
    /// </summary>
    public class ParticleSystemManager : IUpdatableManager, IRenderableManager
    {
        private readonly List<ParticleSystem> _particleSystems = new List<ParticleSystem>();
        private readonly ParticleRenderer _renderer = new ParticleRenderer();
        private ISceneState _sceneState;

        public ParticleSystemManager(IManagerServiceProvider sceneInterface)
        {
            OwnerSceneInterface = sceneInterface;
            GraphicsDeviceManager = SunBurnCoreSystem.Instance.GraphicsDeviceManager;
            ParticleSystems = _particleSystems.AsReadOnly();
        }

        /// <summary>
        /// The systems submitted so far.
        /// </summary>
        public ReadOnlyCollection<ParticleSystem> ParticleSystems { get; private set; }

        public Type ManagerType
        {
            get { return typeof(ParticleSystemManager); }
        }

        public int ManagerProcessOrder { get; set; }

        public IGraphicsDeviceService GraphicsDeviceManager { get; private set; }

        public IManagerServiceProvider OwnerSceneInterface { get; private set; }

        /// <summary>
        /// Adds the system; a system already submitted is not added twice.
        /// </summary>
        public void SubmitParticleSystem(ParticleSystem system)
        {
            // Components submit their system each time their car joins a race.
            if (!_particleSystems.Contains(system))
            {
                _particleSystems.Add(system);
            }
        }

        public void Update(GameTime gametime)
        {
            float dt = (float)gametime.ElapsedGameTime.TotalSeconds;
            foreach (ParticleSystem system in _particleSystems)
            {
                system.Effect.Update(dt);
            }
        }

        public void BeginFrameRendering(ISceneState scenestate)
        {
            _sceneState = scenestate;
        }

        public void EndFrameRendering()
        {
            Vector3 cameraPosition = Matrix.Invert(_sceneState.View).Translation;
            foreach (ParticleSystem system in _particleSystems)
            {
                _renderer.RenderEffect(system.Effect, system.World, _sceneState.View, _sceneState.Projection, cameraPosition);
            }
        }

        public void ApplyPreferences(ISystemPreferences preferences)
        {
        }

        /// <summary>
        /// Keeps the systems: the pooled weapon effects submit theirs only once, when they are built.
        /// </summary>
        public void Clear()
        {
        }

        public void Unload()
        {
            _particleSystems.Clear();
        }
    }
}
