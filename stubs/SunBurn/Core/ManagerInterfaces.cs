// Stand-in for SunBurn's manager interfaces (SynapseGaming.LightingSystem.Core): the services a
// scene interface holds, updates, renders, clears and unloads.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SynapseGaming.LightingSystem.Core
{
    /// <summary>
    /// Anything that can be registered with a scene interface.
    /// </summary>
    public interface IManagerService
    {
        /// <summary>
        /// Type the manager is known by.
        /// </summary>
        Type ManagerType { get; }

        /// <summary>
        /// Lower values are updated first.
        /// </summary>
        int ManagerProcessOrder { get; set; }
    }

    /// <summary>
    /// A manager owned by a scene interface.
    /// </summary>
    public interface IManager : IManagerService
    {
        IGraphicsDeviceService GraphicsDeviceManager { get; }

        IManagerServiceProvider OwnerSceneInterface { get; }

        void ApplyPreferences(ISystemPreferences preferences);

        /// <summary>
        /// Removes the scene content the manager holds.
        /// </summary>
        void Clear();

        /// <summary>
        /// Removes the content and releases the resources the manager holds.
        /// </summary>
        void Unload();
    }

    /// <summary>
    /// A manager updated once per SceneInterface.Update.
    /// </summary>
    public interface IUpdatableManager : IManager
    {
        void Update(GameTime gametime);
    }

    /// <summary>
    /// A manager told when a frame's rendering begins and ends.
    /// </summary>
    public interface IRenderableManager : IManager
    {
        void BeginFrameRendering(ISceneState scenestate);

        void EndFrameRendering();
    }

    /// <summary>
    /// Something that releases its resources on Unload.
    /// </summary>
    public interface IUnloadable
    {
        void Unload();
    }

    /// <summary>
    /// Finds registered managers by type.
    /// </summary>
    public interface IManagerServiceProvider
    {
        /// <summary>
        /// The first registered manager that is a T, or null when none is and required is false.
        /// </summary>
        T GetManager<T>(bool required = false) where T : class;

        /// <summary>
        /// The first registered manager assignable to managertype, or null when none is and
        /// required is false.
        /// </summary>
        object GetManager(Type managertype, bool required);
    }
}
