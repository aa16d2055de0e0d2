// Stand-in for the BEPUPlugin sphere trigger (BEPUPlugin.Components): a sphere that reports what it
// touches, e.g. a projectile.
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;

namespace BEPUPlugin.Components
{
    public class BEPUSphereTrigger : BaseBEPUEntity
    {
        private float _radius = 1;

        public float Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
                if (_PhysicsEntity != null)
                    ((Sphere)PhysicsEntity).Radius = value;
            }
        }

        /// <summary>
        /// Kept as data: the stand-in space has no gravity.
        /// </summary>
        public bool AffectedByGravity { get; set; }

        protected override Entity CreateEntity()
        {
            return new Sphere(Vector3.Zero, _radius, 0);
        }
    }
}
