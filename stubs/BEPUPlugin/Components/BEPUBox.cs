// Stand-in for the BEPUPlugin box body (BEPUPlugin.Components): a box entity for a scene object,
// e.g. a car's hull.
using BEPUphysics.Entities;
using BEPUphysics.Entities.Prefabs;
using Microsoft.Xna.Framework;

namespace BEPUPlugin.Components
{
    /// <summary>
    /// A dynamic box. Its shape is centred at Offset from the scene object's origin; its centre of
    /// mass lies CenterOfMassOffset from the shape's centre.
    /// </summary>
    public class BEPUBox : BaseBEPUEntity
    {
        private Vector3 _dimensions = Vector3.One;
        private Vector3 _offset;
        private Vector3 _centerOfMassOffset;
        // The prefabs that would give each body its mass are not written, so boxes start with a
        // car's order of mass.
        private float _mass = 1000;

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

        public Vector3 Offset
        {
            get { return _offset; }
            set
            {
                _offset = value;
                UpdateCenter();
            }
        }

        public Vector3 CenterOfMassOffset
        {
            get { return _centerOfMassOffset; }
            set
            {
                _centerOfMassOffset = value;
                UpdateCenter();
            }
        }

        public float Mass
        {
            get { return _mass; }
            set
            {
                _mass = value;
                if (_PhysicsEntity != null)
                    PhysicsEntity.Mass = value;
            }
        }

        protected override Entity CreateEntity()
        {
            Box box = new Box(Vector3.Zero, _dimensions.X, _dimensions.Y, _dimensions.Z, _mass);
            box.CollisionInformation.LocalPosition = -_centerOfMassOffset;
            return box;
        }

        private void UpdateCenter()
        {
            _CenterOffset = _offset + _centerOfMassOffset;
            if (_PhysicsEntity != null)
                PhysicsEntity.CollisionInformation.LocalPosition = -_centerOfMassOffset;
            PlaceAgain();
        }
    }
}
