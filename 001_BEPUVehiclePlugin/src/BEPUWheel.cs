using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using BEPUphysics;
using BEPUphysics.Vehicle;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Effects;
using SynapseGaming.LightingSystem.Rendering;
using System.Runtime.Serialization;
using SynapseGaming.LightingSystem.Serialization;

namespace BEPUVehiclePlugin
{
    /// <summary>
    /// Object that models a single wheel of a vehicle.
    /// Wheels are simple cylindrical vehicle shapes.
    /// </summary>
    [Serializable]
    public abstract class BEPUWheel : SceneObject
    {
        /// <summary>
        /// Applied between the scale and the physics shape transform, so a mesh modelled in another
        /// rest pose can be lined up with the shape.
        /// </summary>
        internal Matrix _orientationOffset = Matrix.Identity;
        private BEPUVehicle _vehicleComponent;
        /// <summary>
        /// Filled by InitializeWheel from the World matrix at the moment the wheel joins a vehicle.
        /// </summary>
        private Vector3 _position;//Position of the static wheel (doesn't end up being the final position)
        /// <summary>
        /// Overwritten by InitializeWheel, so this value only applies before the wheel is attached.
        /// </summary>
        private Vector3 _scale = new Vector3(5);
        private Quaternion _rotation;//Quaternion representing the rest orientation of the wheel.
        private bool _steerable;
        private bool _isMotorActive = true;
        /// <summary>
        /// Kept here as well as on the suspension, so the value survives serialization and can be
        /// set before the suspension exists.
        /// </summary>
        private Vector3 _localAttachPoint;//Attach point relative to the body root

        private LineRenderHelper _lineRenderHelper;
	    
        //Actual wheel data
        protected WheelShape _WheelShape;
        protected WheelSuspension _Suspension;
        protected WheelDrivingMotor _Motor;
        protected WheelBrake _Brake;
        protected WheelSlidingFriction _SlidingFriction;
        protected Wheel _Wheel;

        /// <summary>
        /// Settings that a subclass passes to the physics parts when it builds them.
        /// </summary>
        protected SuspensionProperties _SuspensionProperties;
        protected DrivingMotorProperties _DrivingMotorProperties;
        protected WheelBrakeProperties _WheelBrakeProperties;
        protected SlidingFrictionProperties _SlidingFrictionProperties;
              
        public BEPUWheel()
        {
            CommonConstructor();
        }

        public BEPUWheel(MeshData meshdata)
            : base(meshdata)
        {
            CommonConstructor();
        }

        public BEPUWheel(Model model)
            : base(model)
        {
            CommonConstructor();
        }

        public BEPUWheel(ModelMesh mesh)
            : base(mesh)
        {
            CommonConstructor();
        }

        public BEPUWheel(MeshData meshdata, string name)
            : base(meshdata, name)
        {
            CommonConstructor();
        }

        public BEPUWheel(Model model, string name)
            : base(model, name)
        {
            CommonConstructor();
        }

        public BEPUWheel(ModelMesh modelmesh, string name)
            : base(modelmesh, name)
        {
            CommonConstructor();
        }

        public BEPUWheel(string name, bool infinitebounds)
            : base(name, infinitebounds)
        {
            CommonConstructor();
        }

        public BEPUWheel(Model model, Effect overrideeffect, string name)
            : base(model, overrideeffect, name)
        {
            CommonConstructor();
        }

        public BEPUWheel(ModelMesh modelmesh, Effect overrideeffect, string name)
            : base(modelmesh, overrideeffect, name)
        {
            CommonConstructor();
        }

        public BEPUWheel(Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, VertexBuffer vertexbuffer, PrimitiveType primitivetype, int primitivecount, int vertexstart, int vertexstreamoffset)
            : base(effect, meshboundingsphere, meshboundingbox, objectspace, vertexbuffer, primitivetype, primitivecount, vertexstart, vertexstreamoffset)
        {
            CommonConstructor();
        }

        public BEPUWheel(string name, bool infinitebounds, Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, VertexBuffer vertexbuffer, PrimitiveType primitivetype, int primitivecount, int vertexstart, int vertexstreamoffset)
            : base(name, infinitebounds, effect, meshboundingsphere, meshboundingbox, objectspace, vertexbuffer, primitivetype, primitivecount, vertexstart, vertexstreamoffset)
        {
            CommonConstructor();
        }

        public BEPUWheel(Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, IndexBuffer indexbuffer, VertexBuffer vertexbuffer, int indexstart, PrimitiveType primitivetype, int primitivecount, int vertexbase, int vertexcount, int vertexstreamoffset)
            : base(effect, meshboundingsphere, meshboundingbox, objectspace, indexbuffer, vertexbuffer, indexstart, primitivetype, primitivecount, vertexbase, vertexcount, vertexstreamoffset)
        {
            CommonConstructor();
        }

        public BEPUWheel(string name, bool infinitebounds, Effect effect, BoundingSphere meshboundingsphere, BoundingBox meshboundingbox, Matrix objectspace, IndexBuffer indexbuffer, VertexBuffer vertexbuffer, int indexstart, PrimitiveType primitivetype, int primitivecount, int vertexbase, int vertexcount, int vertexstreamoffset)
            : base(name, infinitebounds, effect, meshboundingsphere, meshboundingbox, objectspace, indexbuffer, vertexbuffer, indexstart, primitivetype, primitivecount, vertexbase, vertexcount, vertexstreamoffset)
        {
            CommonConstructor();
        }
        /// <summary>
        /// Every constructor funnels here, so all wheels are updated before the GPU pass.
        /// </summary>
        private void CommonConstructor()
        {
            // Runs before GPU work so a World matrix copied from physics is current when the frame
            // is drawn.
            UpdateType = UpdateType.BeforeGPU;
        }

        /// <summary>
        /// Get or set the BEPUVehicle that this wheel is a part of
        /// </summary>
        public BEPUVehicle VehicleComponent
        {
            get { return _vehicleComponent; }
            set
            {
                if (value == null)//Removed from a vehicle
                {
                    // Runs while the old vehicle is still stored, because RemoveFromVehicle only
                    // acts when _vehicleComponent is non-null.
                    RemoveFromVehicle();
                    _vehicleComponent = value;
                }
                else
                {
                    // Assigned before InitializeWheel so overrides can reach the new vehicle.
                    _vehicleComponent = value;
                    InitializeWheel();
                }
            }
        }

        /// <summary>
        /// Get or set whether the wheel should change in direction when the vehicle is turning.
        /// </summary>
        [EditorProperty(true, MajorGrouping = 20, MinorGrouping = 1)]
        public bool Steerable
        {
            get { return _steerable; }
            set { _steerable = value; }
        }

        /// <summary>
        /// Get or set whether the wheel uses the motor 
        /// </summary>
        [EditorProperty(true, Description = "Motor Active", MajorGrouping = 20, MinorGrouping = 2)]
        public bool IsMotorActive
        {
            get { return _isMotorActive; }
            set { _isMotorActive = value; }
        }

        /// <summary>
        /// Get the PhysicsWheel model data
        /// </summary>
        public Wheel Wheel
        {
            get { return _Wheel; }
        }

        /// <summary>
        /// Get or set the 'anchor' for the wheel relative to the vehicle root
        /// </summary>
        [EditorNumberPadOptions(2, -99999, 99999, .1f)]
        [EditorProperty(true, Description = "Attach point", MajorGrouping = 21, MinorGrouping = 1)]
        public Vector3 LocalAttachmentPoint
        {
            get { return _localAttachPoint; }
            set
            {
                _localAttachPoint = value;
                // Before the physics wheel is built, only the field is stored.
                if (_Suspension != null)
                    _Suspension.LocalAttachmentPoint = value;
            }
        }

        /// <summary>
        /// Structure containing needed data for a physics wheel suspension
        /// </summary>
        public struct SuspensionProperties
        {
            /// <summary>
            /// K spring constant. 35000 or so.
            /// </summary>
            public float StiffnessConstant;

            /// <summary>
            /// Acts as a dampener, like a shock absorber. 4500 or so
            /// </summary>
            public float DampingConstant;

            /// <summary>
            /// The resting length of the spring in the 'y' dimension when the wheel is located at the suspension attachment
            /// </summary>
            public float RestLength;

        }
        /// <summary>
        /// Structure containing needed data for a physics wheel motor
        /// </summary>
        public struct DrivingMotorProperties
        {
            /// <summary>
            /// At what point the wheel starts to slip
            /// </summary>
            public float GripFriction;
            /// <summary>
            /// Maximum force applied to the direction the wheel is facing when the wheel isn't slipping forward
            /// </summary>
            public float MaximumForwardForce;
            /// <summary>
            /// Maximum force to apply to the opposite direction the wheel is facing when the wheel isn't slipping backward
            /// </summary>
            public float MaximumBackwardForce;
        }

        /// <summary>
        /// Structure that contains needed data for the wheel brakes
        /// </summary>
        public struct WheelBrakeProperties
        {
            /// <summary>
            /// Friction the brake uses when the wheel is slipping. Adds a 'go' away from skidding behavior.
            /// </summary>
            public float KineticBrakingFrictionCoefficient;
            /// <summary>
            /// Friction the brake uses when the wheel is not slipping
            /// </summary>
            public float StaticBrakingFrictionCoefficient;
            /// <summary>
            /// Friction applied to the wheel regardless of the brake being applied.
            /// </summary>
            public float RollingFrictionCoefficient;
        }

        /// <summary>
        /// Structure that contains needed data for the wheel sliding friction
        /// </summary>
        public struct SlidingFrictionProperties
        {

            /// <summary>
            /// Sideways friction when the wheel is slipping sideways
            /// </summary>
            public float KineticCoefficient;

            /// <summary>
            /// Sideways friction when the wheel is not slipping sideways
            /// </summary>
            public float StaticCoefficient;

        }

        /// <summary>
        /// Captures the editor pose as rest scale, rotation and position. Overrides should call
        /// this before building physics parts that use those values.
        /// </summary>
        protected virtual void InitializeWheel()
        {
            World.Decompose(out _scale, out _rotation, out _position);
        }

        /// <summary>
        /// Remove this wheel from the vehicle this is attached to. This wheel will not be usable anymore in the vehicle until it re-added.
        /// </summary>
        public virtual void RemoveFromVehicle()
        {
            // With no vehicle or no physics wheel there is nothing to remove, so the call does
            // nothing.
            if (_vehicleComponent != null && _Wheel != null)
            {
                _vehicleComponent.RemoveWheel(this);
            }
        }

        protected override void CalculateWorldBounds(ref BoundingBox worldboundingbox, ref BoundingSphere worldboundingsphere, bool alreadymoved)
        {
            base.CalculateWorldBounds(ref worldboundingbox, ref worldboundingsphere, alreadymoved);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Keys must match those read in SetObjectData, or saved scenes lose these settings.
            SerializationHelper.SerializeFieldOrEnum(ref _steerable, info, "Steerable");
            SerializationHelper.SerializeFieldOrEnum(ref _isMotorActive, info, "IsMotorActive");
            SerializationHelper.SerializeFieldOrEnum(ref _localAttachPoint, info, "LocalAttachPoint");
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            SerializationHelper.DeserializeField(ref _steerable, info, "Steerable", true);
            SerializationHelper.DeserializeField(ref _isMotorActive, info, "IsMotorActive", false);
            SerializationHelper.DeserializeField(ref _localAttachPoint, info, "LocalAttachPoint", false);
        }

        /// <summary>
        /// Update the position of this wheel. This is called by the BEPUVehicle during its update cycle
        /// </summary>
        public void UpdateWheelTransform()
        {
            // Until the wheel is attached and built, World keeps its editor value rather than
            // following physics.
            if (_Wheel != null && _Wheel.Shape != null && _Wheel.Vehicle != null)
                World = Matrix.Identity * Matrix.CreateScale(_scale) * _orientationOffset * _Wheel.Shape.WorldTransform;
        }

        /// <summary>
        /// Render debugging elements for the wheel.
        /// </summary>
        public override void RenderEditorIcon(ISceneState scenestate, BoundingBoxRenderHelper renderhelper, bool highlighted, bool selected, bool sceneoccludedpass)
        {
            // Guide lines are drawn only in the normal pass, not the occluded pass.
            if (!sceneoccludedpass)
            {
                if (_Wheel != null && _vehicleComponent != null)
                {
                    //Render a direction indicator
                    if (_lineRenderHelper == null)
                        _lineRenderHelper = new LineRenderHelper();
                    // The effect is created on demand, and again after Unload or a detached wheel
                    // has disposed it.
                    if (BEPUVehiclePlugin.DefaultBasicEffect == null || BEPUVehiclePlugin.DefaultBasicEffect.IsDisposed)
                    {
                        BEPUVehiclePlugin.DefaultBasicEffect = new SunBurnBasicEffect(SunBurnCoreSystem.Instance.GraphicsDeviceManager.GraphicsDevice);
                        BEPUVehiclePlugin.DefaultBasicEffect.VertexColorEnabled = true;
                    }

                    // Lines from the previous frame are cleared so they do not build up.
                    _lineRenderHelper.Clear();

                    BEPUVehiclePlugin.DefaultBasicEffect.Projection = scenestate.Projection;
                    BEPUVehiclePlugin.DefaultBasicEffect.View = scenestate.View;
                    // Line endpoints are already in world space, so the world matrix is identity.
                    BEPUVehiclePlugin.DefaultBasicEffect.World = Matrix.Identity;

                    // Yellow line from the wheel centre along its forward direction, one radius
                    // long. For example, a radius of 0.5 gives a line 0.5 units long.
                    _lineRenderHelper.Submit(World.Translation, World.Translation + _Wheel.WorldForwardDirection * _WheelShape.Radius, Color.Yellow);//A direction
                    // For example, an attach point of (0,1,0), a rest length of 0.6 and a
                    // direction of (0,-1,0) give restEnd = (0,0.4,0).
                    Vector3 restEnd = _Wheel.Suspension.WorldAttachmentPoint + _Wheel.Suspension.RestLength * _Wheel.Suspension.WorldDirection;
                    _lineRenderHelper.Submit(_Wheel.Suspension.WorldAttachmentPoint, restEnd, Color.Red);//The length of the suspension spring
                    // Short tick one unit long at the rest end, pointing forward.
                    _lineRenderHelper.Submit(restEnd, restEnd + _Wheel.WorldForwardDirection, Color.Red);

                    _lineRenderHelper.Render(BEPUVehiclePlugin.DefaultBasicEffect);
                }
                else
                {
                    // The helper exists only if this wheel drew lines before. The shared effect
                    // disposed here is recreated by the check above on the next attached draw.
                    if (_lineRenderHelper != null)
                    {
                        _lineRenderHelper.Clear();
                        BEPUVehiclePlugin.DefaultBasicEffect.Dispose();
                    }
                }
            }
            // The base icon is drawn in every pass, whether or not guide lines were drawn.
            base.RenderEditorIcon(scenestate, renderhelper, highlighted, selected, sceneoccludedpass);
        }
    }
}
