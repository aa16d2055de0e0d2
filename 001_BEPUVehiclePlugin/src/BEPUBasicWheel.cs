/*
 * A vehicle wheel component that exposes suspension, driving motor, brake and sliding-friction
 * settings as editor properties, keeps them in the base class's settings holders, and feeds them
 * to the BEPUphysics wheel parts. Setters only store the value and raise one of four dirty flags,
 * one per settings group. Update copies each flagged group onto its live BEPU object and clears
 * the flag, so edits take effect on the next update rather than at once. Init fills in default
 * values and flags every group, and InitializeWheel builds the raycast wheel from the current
 * values, sizing its radius from the mesh bounds and world matrix. GetObjectData and SetObjectData
 * save and restore the same eleven values under fixed string keys.
 */
using System;
using System.Runtime.Serialization;
using BEPUphysics.Entities;
using BEPUphysics.Vehicle;
using BEPUPlugin;
using BEPUPlugin.Components;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Core;

namespace BEPUVehiclePlugin
{
    [Serializable]
    [EditorCreatedObject]
    public class BEPUBasicWheel : BEPUWheel
    {
        /// <summary>
        /// One flag per settings group. A setter raises its group's flag, and Update lowers it only
        /// after copying the group onto a BEPU object that exists, so a change made before the
        /// wheel parts are built stays pending until they are.
        /// </summary>
        bool _suspensionDirty;
        bool _drivingMotorDirty;
        bool _brakeDirty;
        bool _slidingFrictionDirty;

        /// <summary>
        /// MajorGrouping differs per settings group: 30 suspension, 31 driving motor, 32 brake, 33
        /// sliding friction.
        /// </summary>
        [EditorProperty(true, Description = "Suspension Stiffness", MajorGrouping = 30, MinorGrouping = 1)]
        public float SuspensionStiffness
        {
            get { return _SuspensionProperties.StiffnessConstant; }
            set
            {
                // The value goes only into the stored settings; the live suspension picks it up in
                // the next Update because the flag below is set.
                _SuspensionProperties.StiffnessConstant = value;
                _suspensionDirty = true;
            }
        }
        [EditorProperty(true, Description = "Suspension Damping", MajorGrouping = 30, MinorGrouping = 2)]
        public float SuspensionDamping
        {
            get { return _SuspensionProperties.DampingConstant; }
            set
            {
                _SuspensionProperties.DampingConstant = value;
                _suspensionDirty = true;
            }
        }
        [EditorProperty(true, Description = "Rest Length", MajorGrouping = 30, MinorGrouping = 3)]
        public float SuspensionRestLength
        {
            get { return _SuspensionProperties.RestLength; }
            set
            {
                _SuspensionProperties.RestLength = value;
                _suspensionDirty = true;
            }
        }

        /// <summary>
        /// Grip friction and the two force limits feed the driving motor, and Update copies all
        /// three together when any one of them changes.
        /// </summary>
        [EditorProperty(true, Description = "Grip Friction", MajorGrouping = 31, MinorGrouping = 1)]
        public float GripFriction
        {
            get { return _DrivingMotorProperties.GripFriction; }
            set
            {
                _DrivingMotorProperties.GripFriction = value;
                _drivingMotorDirty = true;
            }
        }
        [EditorProperty(true, Description = "Max. forward force", MajorGrouping = 31, MinorGrouping = 2)]
        public float MaximumForwardForce
        {
            get { return _DrivingMotorProperties.MaximumForwardForce; }
            set
            {
                _DrivingMotorProperties.MaximumForwardForce = value;
                _drivingMotorDirty = true;
            }
        }
        [EditorProperty(true, Description = "Max. reverse force", MajorGrouping = 31, MinorGrouping = 3)]
        public float MaximumBackwardForce
        {
            get { return _DrivingMotorProperties.MaximumBackwardForce; }
            set
            {
                _DrivingMotorProperties.MaximumBackwardForce = value;
                _drivingMotorDirty = true;
            }
        }

        /// <summary>
        /// The "Dynamic" in this label maps to the kinetic braking coefficient here, and to the
        /// "DynamicBrakingCoefficient" key in saved data.
        /// </summary>
        [EditorProperty(true, Description = "Dynamic braking coeff.", MajorGrouping = 32, MinorGrouping = 1)]
        public float DynamicBrakingCoefficient
        {
            get { return _WheelBrakeProperties.KineticBrakingFrictionCoefficient; }
            set
            {
                _WheelBrakeProperties.KineticBrakingFrictionCoefficient = value;
                _brakeDirty = true;
            }
        }
        [EditorProperty(true, Description = "Static braking coeff.", MajorGrouping = 32, MinorGrouping = 2)]
        public float StaticBrakingCoefficient
        {
            get { return _WheelBrakeProperties.StaticBrakingFrictionCoefficient; }
            set
            {
                _WheelBrakeProperties.StaticBrakingFrictionCoefficient = value;
                _brakeDirty = true;
            }
        }
        [EditorProperty(true, Description = "Rolling friction coeff.", MajorGrouping = 32, MinorGrouping = 3)]
        public float RollingFrictionCoefficient
        {
            get { return _WheelBrakeProperties.RollingFrictionCoefficient; }
            set
            {
                _WheelBrakeProperties.RollingFrictionCoefficient = value;
                _brakeDirty = true;
            }
        }

        /// <summary>
        /// Likewise, the dynamic sliding coefficient is the kinetic one, saved under the key
        /// "DynamicCoefficient".
        /// </summary>
        [EditorProperty(true, Description = "Dynamic sliding friction coeff.", MajorGrouping = 33, MinorGrouping = 1)]
        public float SlidingFrictionDynamicCoefficient
        {
            get { return _SlidingFrictionProperties.KineticCoefficient; }
            set
            {
                _SlidingFrictionProperties.KineticCoefficient = value;
                _slidingFrictionDirty = true;
            }
        }
        [EditorProperty(true, Description = "Static sliding friction coeff.", MajorGrouping = 33, MinorGrouping = 2)]
        public float SlidingFrictionStaticCoefficient
        {
            get { return _SlidingFrictionProperties.StaticCoefficient; }
            set
            {
                _SlidingFrictionProperties.StaticCoefficient = value;
                _slidingFrictionDirty = true;
            }
        }

        /// <summary>
        /// Every constructor passes its arguments unchanged to the matching base constructor and
        /// then calls CommonConstructor, so setup added there reaches all fourteen overloads.
        /// </summary>
        public BEPUBasicWheel()
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(MeshData meshdata)
            : base(meshdata)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(Model model)
            : base(model)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(ModelMesh mesh)
            : base(mesh)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(MeshData meshdata, string name)
            : base(meshdata, name)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(Model model, string name)
            : base(model, name)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(ModelMesh modelmesh, string name)
            : base(modelmesh, name)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(string name, bool infinitebounds)
            : base(name, infinitebounds)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(Model model, Effect overrideeffect, string name)
            : base(model, overrideeffect, name)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(ModelMesh modelmesh, Effect overrideeffect, string name)
            : base(modelmesh, overrideeffect, name)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, VertexBuffer vertexbuffer, PrimitiveType primitivetype, int primitivecount, int vertexstart, int vertexstreamoffset)
            : base(effect, meshboundingsphere, meshboundingbox, objectspace, vertexbuffer, primitivetype, primitivecount, vertexstart, vertexstreamoffset)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(string name, bool infinitebounds, Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, VertexBuffer vertexbuffer, PrimitiveType primitivetype, int primitivecount, int vertexstart, int vertexstreamoffset)
            : base(name, infinitebounds, effect, meshboundingsphere, meshboundingbox, objectspace, vertexbuffer, primitivetype, primitivecount, vertexstart, vertexstreamoffset)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, IndexBuffer indexbuffer, VertexBuffer vertexbuffer, int indexstart, PrimitiveType primitivetype, int primitivecount, int vertexbase, int vertexcount, int vertexstreamoffset)
            : base(effect, meshboundingsphere, meshboundingbox, objectspace, indexbuffer, vertexbuffer, indexstart, primitivetype, primitivecount, vertexbase, vertexcount, vertexstreamoffset)
        {
            CommonConstructor();
        }
        public BEPUBasicWheel(string name, bool infinitebounds, Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, IndexBuffer indexbuffer, VertexBuffer vertexbuffer, int indexstart, PrimitiveType primitivetype, int primitivecount, int vertexbase, int vertexcount, int vertexstreamoffset)
            : base(name, infinitebounds, effect, meshboundingsphere, meshboundingbox, objectspace, indexbuffer, vertexbuffer, indexstart, primitivetype, primitivecount, vertexbase, vertexcount, vertexstreamoffset)
        {
            CommonConstructor();
        }

        private void CommonConstructor()
        {

        }

        /// <summary>
        /// Overridable so a subclass can supply a different WheelShape. InitializeWheel calls it
        /// with the computed radius and an identity local graphic transform.
        /// </summary>
        protected virtual WheelShape CreateWheelShape(float wheelRadius, Matrix localGraphicTransform)
        {
            return new RaycastWheelShape(wheelRadius, localGraphicTransform);
        }

        /// <summary>
        /// Base Init runs first, so these defaults replace anything it stored in the same settings
        /// holders. All four flags are then raised, so the first Update after the parts exist
        /// copies the defaults onto them.
        /// </summary>
        protected override void Init(string name, bool infinitebounds)
        {
            base.Init(name, infinitebounds);
            _SuspensionProperties.DampingConstant = 100;
            _SuspensionProperties.RestLength = 0.8f;
            _SuspensionProperties.StiffnessConstant = 2000;
            _DrivingMotorProperties.GripFriction = 2.5f;
            _DrivingMotorProperties.MaximumBackwardForce = 10000;
            _DrivingMotorProperties.MaximumForwardForce = 30000;
            _WheelBrakeProperties.KineticBrakingFrictionCoefficient = 1.5f;
            _WheelBrakeProperties.StaticBrakingFrictionCoefficient = 2;
            _WheelBrakeProperties.RollingFrictionCoefficient = 0.02f;
            _SlidingFrictionProperties.KineticCoefficient = 4;
            _SlidingFrictionProperties.StaticCoefficient = 5;
            _brakeDirty = true;
            _drivingMotorDirty = true;
            _slidingFrictionDirty = true;
            _suspensionDirty = true;
        }

        protected override void InitializeWheel()
        {
            // Half the height of the object-space bounding box, pointing down. For example, a box
            // spanning Y from -0.4 to 0.4 gives (0, -0.4, 0).
            Vector3 springDown = Vector3.Down * (ObjectBoundingBox.Max.Y - ObjectBoundingBox.Min.Y) / 2;

            //Create the wheel shape first.
            // Moving the half-height through the wheel's world matrix and then taking away the
            // translation leaves only rotation and scale. Its length is the radius in world size,
            // so a uniform scale of 2 turns 0.4 into 0.8.
            Vector3 springLength = Vector3.Transform(springDown, World) - World.Translation;
            float localRadius = springLength.Length();

            _WheelShape = CreateWheelShape(localRadius, Matrix.Identity);
            // The suspension points straight down in the vehicle's local space and is anchored at
            // LocalAttachmentPoint, which the vehicle component's public AddWheel sets from where
            // the wheel sits relative to the body.
            _Suspension = new WheelSuspension(_SuspensionProperties.StiffnessConstant, _SuspensionProperties.DampingConstant, Vector3.Down, _SuspensionProperties.RestLength, LocalAttachmentPoint);
            // Each part is built from the stored settings as they are now, so any dirty flags
            // still raised only reapply these same values on the next Update.
            _Motor = new WheelDrivingMotor(_DrivingMotorProperties.GripFriction, _DrivingMotorProperties.MaximumForwardForce, _DrivingMotorProperties.MaximumBackwardForce);
            _Brake = new WheelBrake(_WheelBrakeProperties.KineticBrakingFrictionCoefficient, _WheelBrakeProperties.StaticBrakingFrictionCoefficient, _WheelBrakeProperties.RollingFrictionCoefficient);
            _SlidingFriction = new WheelSlidingFriction(_SlidingFrictionProperties.KineticCoefficient, _SlidingFrictionProperties.StaticCoefficient);

            // The five parts are combined into one BEPU wheel. _Wheel is the object the vehicle
            // component hands to the physics vehicle when the wheel is added.
            _Wheel = new Wheel(_WheelShape, _Suspension, _Motor, _Brake, _SlidingFriction);
            // XNA's Forward is negative Z, so the wheel drives along the object's local -Z axis.
            _Wheel.LocalForwardDirection = Vector3.Forward;
            // Halts the wheel's spin while its brake is active.
            _Wheel.Shape.FreezeWheelsWhileBraking = true;

            // Called last, after _Wheel and every part field have been assigned.
            base.InitializeWheel();
        }

        /// <summary>
        /// Writes the eleven settings after the base data under fixed keys. The keys do not all
        /// match the property names: for example, MaximumBackwardForce is stored as
        /// "MaxBackwardForce". SetObjectData must use the same strings.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.SerializeFieldOrEnum(ref _SuspensionProperties.StiffnessConstant, info, "SuspensionStiffness");
            SerializationHelper.SerializeFieldOrEnum(ref _SuspensionProperties.DampingConstant, info, "DampingConstant");
            SerializationHelper.SerializeFieldOrEnum(ref _SuspensionProperties.RestLength, info, "RestLength");
            SerializationHelper.SerializeFieldOrEnum(ref _DrivingMotorProperties.GripFriction, info, "GripFriction");
            SerializationHelper.SerializeFieldOrEnum(ref _DrivingMotorProperties.MaximumBackwardForce, info, "MaxBackwardForce");
            SerializationHelper.SerializeFieldOrEnum(ref _DrivingMotorProperties.MaximumForwardForce, info, "MaxForwardForce");
            SerializationHelper.SerializeFieldOrEnum(ref _WheelBrakeProperties.KineticBrakingFrictionCoefficient, info, "DynamicBrakingCoefficient");
            SerializationHelper.SerializeFieldOrEnum(ref _WheelBrakeProperties.RollingFrictionCoefficient, info, "RollingFrictionCoefficient");
            SerializationHelper.SerializeFieldOrEnum(ref _WheelBrakeProperties.StaticBrakingFrictionCoefficient, info, "StaticBrakingCoefficient");
            SerializationHelper.SerializeFieldOrEnum(ref _SlidingFrictionProperties.KineticCoefficient, info, "DynamicCoefficient");
            SerializationHelper.SerializeFieldOrEnum(ref _SlidingFrictionProperties.StaticCoefficient, info, "StaticCoefficient");
        }
        /// <summary>
        /// Restores the same eleven fields after the base data, by the keys written in
        /// GetObjectData.
        /// </summary>
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            SerializationHelper.DeserializeField(ref _SuspensionProperties.StiffnessConstant, info, "SuspensionStiffness");
            SerializationHelper.DeserializeField(ref _SuspensionProperties.DampingConstant, info, "DampingConstant");
            SerializationHelper.DeserializeField(ref _SuspensionProperties.RestLength, info, "RestLength");
            SerializationHelper.DeserializeField(ref _DrivingMotorProperties.GripFriction, info, "GripFriction");
            SerializationHelper.DeserializeField(ref _DrivingMotorProperties.MaximumBackwardForce, info, "MaxBackwardForce");
            SerializationHelper.DeserializeField(ref _DrivingMotorProperties.MaximumForwardForce, info, "MaxForwardForce");
            SerializationHelper.DeserializeField(ref _WheelBrakeProperties.KineticBrakingFrictionCoefficient, info, "DynamicBrakingCoefficient");
            SerializationHelper.DeserializeField(ref _WheelBrakeProperties.RollingFrictionCoefficient, info, "RollingFrictionCoefficient");
            SerializationHelper.DeserializeField(ref _WheelBrakeProperties.StaticBrakingFrictionCoefficient, info, "StaticBrakingCoefficient");
            SerializationHelper.DeserializeField(ref _SlidingFrictionProperties.KineticCoefficient, info, "DynamicCoefficient");
            SerializationHelper.DeserializeField(ref _SlidingFrictionProperties.StaticCoefficient, info, "StaticCoefficient");
        }

        /// <summary>
        /// Each block runs only when its group is flagged and its BEPU part exists. A null part
        /// leaves the flag raised, so the copy happens on a later Update. The blocks are
        /// independent of each other, and base.Update runs after all of them.
        /// </summary>
        public override void Update(GameTime gametime)
        {
            if (_brakeDirty && _Brake != null)
            {
                // All three brake values are copied even if only one changed, because a single
                // flag covers the whole group.
                _Brake.KineticBrakingFrictionCoefficient = _WheelBrakeProperties.KineticBrakingFrictionCoefficient;
                _Brake.StaticBrakingFrictionCoefficient = _WheelBrakeProperties.StaticBrakingFrictionCoefficient;
                _Brake.RollingFrictionCoefficient = _WheelBrakeProperties.RollingFrictionCoefficient;
                _brakeDirty = false;
            }

            if (_drivingMotorDirty && _Motor != null)
            {
                _Motor.GripFriction = _DrivingMotorProperties.GripFriction;
                _Motor.MaximumBackwardForce = _DrivingMotorProperties.MaximumBackwardForce;
                _Motor.MaximumForwardForce = _DrivingMotorProperties.MaximumForwardForce;
                _drivingMotorDirty = false;
            }

            if (_slidingFrictionDirty && _SlidingFriction != null)
            {
                _SlidingFriction.KineticCoefficient = _SlidingFrictionProperties.KineticCoefficient;
                _SlidingFriction.StaticCoefficient = _SlidingFrictionProperties.StaticCoefficient;
                _slidingFrictionDirty = false;
            }

            if (_suspensionDirty && _Suspension != null)
            {
                // Rest length sits on the suspension itself, while damping and stiffness live in
                // its SpringSettings.
                _Suspension.RestLength = _SuspensionProperties.RestLength;
                _Suspension.SpringSettings.DampingConstant = _SuspensionProperties.DampingConstant;
                _Suspension.SpringSettings.StiffnessConstant = _SuspensionProperties.StiffnessConstant;
                _suspensionDirty = false;
            }

            base.Update(gametime);
        }
    }
}
