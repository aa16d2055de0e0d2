// Stand-in for the BEPUPlugin box trigger (BEPUPlugin.Components): a kinematic box that follows its
// scene object and reports what enters and leaves it.
using BEPUphysics;
using BEPUphysics.Collidables;
using BEPUphysics.Collidables.Events;
using BEPUphysics.Collidables.MobileCollidables;
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUPlugin.Components
{
    public class BEPUBoxTrigger : BaseBEPUEntity
    {
        private Vector3 _dimensions = Vector3.One;

        public BEPUBoxTrigger()
        {
            IsDynamic = false;
        }

        /// <summary>
        /// Width (X), height (Y) and length (Z) of the box.
        /// </summary>
        public Vector3 Dimensions
        {
            get { return _dimensions; }
            set
            {
                _dimensions = value;
                if (_PhysicsEntity != null)
                {
                    Box box = (Box)PhysicsEntity;
                    box.Width = value.X;
                    box.Height = value.Y;
                    box.Length = value.Z;
                }
            }
        }

        /// <summary>
        /// Raised when a reported pair with the trigger ends.
        /// </summary>
        public event CollisionEndedEventHandler<EntityCollidable> CollisionEnded;

        public override ISpaceObject InitializePhysicsEntity()
        {
            Entity entity = (Entity)base.InitializePhysicsEntity();
            entity.CollisionInformation.Events.CollisionEnded += OnEntityCollisionEnded;
            return entity;
        }

        protected override Entity CreateEntity()
        {
            return new Box(Vector3.Zero, _dimensions.X, _dimensions.Y, _dimensions.Z, 0);
        }

        private void OnEntityCollisionEnded(EntityCollidable sender, Collidable other, CollidablePairHandler pair)
        {
            if (CollisionEnded != null)
                CollisionEnded(sender, other, pair);
        }
    }
}
