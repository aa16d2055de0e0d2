// Stand-in for SunBurn's SceneEntity (SynapseGaming.LightingSystem.Rendering): a named object placed
// by World, with a unique id and a component collection. While it is submitted to the object manager
// its Update runs once per update and updates its components. Nothing is drawn.
using System.Runtime.Serialization;
using System.Threading;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace SynapseGaming.LightingSystem.Rendering
{
    /// <summary>
    /// A scene object as components see their parent.
    /// </summary>
    public interface ISceneEntity : IMovableObject
    {
        ComponentCollection Components { get; }

        string Name { get; }

        UpdateType UpdateType { get; set; }

        /// <summary>
        /// Changes every time World is set to a different matrix.
        /// </summary>
        int MoveId { get; }

        BoundingSphere WorldBoundingSphere { get; }
    }

    public class SceneEntity : ISceneEntity
    {
        private static int _lastUniqueId;

        private ComponentCollection _components;
        private Matrix _world = Matrix.Identity;
        private bool _infiniteBounds;

        public SceneEntity()
            : this(string.Empty, false)
        {
        }

        /// <summary>
        /// Creates the entity and runs Init with the name and bounds setting.
        /// </summary>
        protected SceneEntity(string name, bool infinitebounds)
        {
            UniqueId = Interlocked.Increment(ref _lastUniqueId);
            _components = new ComponentCollection(this);
            UpdateType = UpdateType.Automatic;
            Init(name, infinitebounds);
        }

        public Matrix World
        {
            get { return _world; }
            set
            {
                if (value != _world)
                    MoveId++;
                _world = value;
            }
        }

        public Matrix WorldToObject
        {
            get { return Matrix.Invert(_world); }
        }

        /// <summary>
        /// Bounds in object space.
        /// </summary>
        public BoundingBox ObjectBoundingBox { get; protected set; }

        public BoundingSphere WorldBoundingSphere
        {
            get
            {
                BoundingBox box = new BoundingBox();
                BoundingSphere sphere = new BoundingSphere();
                CalculateWorldBounds(ref box, ref sphere, false);
                return sphere;
            }
        }

        public ComponentCollection Components
        {
            get { return _components; }
        }

        public string Name { get; set; }

        /// <summary>
        /// Unique among all entities created in this process, clones included.
        /// </summary>
        public int UniqueId { get; private set; }

        public UpdateType UpdateType { get; set; }

        public int MoveId { get; private set; }

        /// <summary>
        /// The object manager the entity is submitted to, or null.
        /// </summary>
        internal ObjectManager SubmittedTo { get; set; }

        /// <summary>
        /// Called by every constructor.
        /// </summary>
        protected virtual void Init(string name, bool infinitebounds)
        {
            Name = name;
            _infiniteBounds = infinitebounds;
        }

        /// <summary>
        /// Places ObjectBoundingBox by World; infinite bounds cover everything.
        /// </summary>
        protected virtual void CalculateWorldBounds(ref BoundingBox worldboundingbox, ref BoundingSphere worldboundingsphere, bool alreadymoved)
        {
            if (_infiniteBounds)
            {
                worldboundingbox = new BoundingBox(new Vector3(float.MinValue), new Vector3(float.MaxValue));
                worldboundingsphere = new BoundingSphere(Vector3.Zero, float.MaxValue);
                return;
            }
            Vector3[] corners = ObjectBoundingBox.GetCorners();
            Vector3.Transform(corners, ref _world, corners);
            worldboundingbox = BoundingBox.CreateFromPoints(corners);
            worldboundingsphere = BoundingSphere.CreateFromBoundingBox(worldboundingbox);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        /// <summary>
        /// Updates the components that are still attached and submitted, in the order they were
        /// added.
        /// </summary>
        public virtual void Update(GameTime gametime)
        {
            foreach (IComponent component in _components.ToArray())
            {
                if (SubmittedTo == null)
                    return;
                if (_components.Contains(component))
                    component.OnUpdate(gametime);
            }
        }

        /// <summary>
        /// Editor icons are not drawn.
        /// </summary>
        public virtual void RenderEditorIcon(ISceneState scenestate, BoundingBoxRenderHelper renderhelper, bool highlighted, bool selected, bool sceneoccludedpass)
        {
        }

        /// <summary>
        /// A copy with a new UniqueId that is not submitted, holding a copy of every component.
        /// </summary>
        public virtual object Clone()
        {
            SceneEntity copy = (SceneEntity)MemberwiseClone();
            copy.UniqueId = Interlocked.Increment(ref _lastUniqueId);
            copy.SubmittedTo = null;
            copy.CopyOwnState();
            copy._components = new ComponentCollection(copy);
            foreach (IComponent component in _components)
                copy._components.Add(component.CloneComponent());
            return copy;
        }

        /// <summary>
        /// Lets a subclass give a fresh clone its own copies of shared state before components are
        /// added to it.
        /// </summary>
        internal virtual void CopyOwnState()
        {
        }
    }
}
