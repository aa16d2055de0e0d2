using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BEPUphysics;
using BEPUphysics.Entities;
using BEPUphysics.Vehicle;
using BEPUPlugin;
using BEPUPlugin.Components;
using SynapseGaming.LightingSystem;
using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Editor;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Core;
using Microsoft.Xna.Framework;

namespace BEPUVehiclePlugin
{
    /// <summary>
    /// Turns a physics body component on the same scene object into a BEPUphysics vehicle. It
    /// steers, drives and brakes its wheels, and saves its wheel links by UniqueId.
    /// </summary>
    [Serializable]
    public class BEPUVehicle : BaseBEPUComponent
    {
        #region Actual component stuff

        public BEPUVehicle()
        {
            _wheels = new List<BEPUWheel>();
        }

        public BEPUVehicle(BaseBEPUEntity vehicleBodyPhysicsComponent)
        {
            _vehicleBodyPhysicsComponent = vehicleBodyPhysicsComponent;
            _wheels = new List<BEPUWheel>();
        }

        #endregion

        #region Wheel Stuff

        private BaseBEPUEntity _vehicleBodyPhysicsComponent;
        [EditorProperty(false)]
        public BaseBEPUEntity VehicleBodyPhysicsComponent
        {
            get { return _vehicleBodyPhysicsComponent; }
            // Takes the wheels off and the old physics entity out before swapping the body, then
            // rebuilds and submits it and puts the wheels back at their attachment points, so a
            // new vehicle is built around the new body with the same wheels.
            set
            {
                List<BEPUWheel> wheels = new List<BEPUWheel>(_wheels);
                foreach (BEPUWheel wheel in wheels)
                    RemoveWheel(wheel);
                OnRemovePhysicsEntity();
                _vehicleBodyPhysicsComponent = value;

                OnInitialize();
                OnSubmitPhysicsEntity();
                foreach (BEPUWheel wheel in wheels)
                    AddWheel(wheel, true);
            }
        }
        private string _physicsComponentType;

        private List<BEPUWheel> _wheels = new List<BEPUWheel>();

        private List<WheelInfo> _wheelData;
        /// <summary>
        /// Only a wheel's UniqueId is saved. The wheel objects are found again by id after loading.
        /// </summary>
        [Serializable]
        private struct WheelInfo
        {
            public int UniqueId;
        }

        /// <summary>
        /// Steers the character.  Only affects steerable wheels.
        /// </summary>
        float _steeringAngle;
        [EditorProperty(false)]
        public float SteeringAngle
        {
            get { return _steeringAngle; }
            // The clamp uses the current MaxTurnAngle. Lowering MaxTurnAngle later does not
            // re-clamp an angle already set. For example, with 25 degrees (about 0.436 rad), a
            // value of 1.0 is stored as about 0.436.
            set { _steeringAngle = MathHelper.Clamp(value, -_maxTurnAngle, _maxTurnAngle); }
        }

        float _speed;
        [EditorProperty(false)]
        public float Speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        [EditorProperty(false)]
        public bool IsBraking
        {
            get 
            {
                // True when at least one wheel is braking, not only when all of them are.
                if (_wheels != null)
                {
                    for (int i = 0; i < _wheels.Count; i++)
                        if (_wheels[i].Wheel.Brake.IsBraking)
                            return true;
                }
                return false;
            }
        }

        float _maxTurnAngle = MathHelper.ToRadians(25);
        /// <summary>
        /// The editor number pad ranges from 0 to 2π radians in steps of 0.174, about 10 degrees.
        /// </summary>
        [EditorNumberPadOptions(3, 0, Math.PI * 2, 0.174f)]
        [EditorProperty(true, Description = "Max. turn angle (radians)", MajorGrouping = 20, MinorGrouping = 1)]
        public float MaxTurnAngle
        {
            get { return _maxTurnAngle; }
            set { _maxTurnAngle = value; }
        }

        #region ADD Wheel

        public void AddWheel(BEPUWheel wheel)
        {
            AddWheel(wheel, false);
        }
        /// <summary>
        /// internalFlag is true when restoring after load. In that case the wheel keeps its saved
        /// LocalAttachmentPoint instead of getting a new one from its current placement.
        /// </summary>
        private void AddWheel(BEPUWheel wheel, bool internalFlag)
        {
            // Does nothing until the vehicle entity exists, and never adds the same wheel twice.
            if (_PhysicsEntity == null || _wheels.Contains(wheel))
                return;

            //Compute the localspace of the wheel with respect to the collidable.
            Vector3 tempScale = Vector3.Zero;
            //First, get the world space of the wheel instance.
            Matrix wheelWorld = wheel.World;
            //Second, get the world space of the collidable.
            Matrix entityWorld = MatrixHelper.SRTMatrixToRTMatrix((_PhysicsEntity as BEPUphysics.Vehicle.Vehicle).Body.WorldTransform, ref tempScale);
            // Scale is taken out of the body transform first, so the inverse maps into the body's
            // rotation-and-translation space only.
            Matrix entityInverse = Matrix.Invert(entityWorld);
            //Third, compute the localspace of the wheel object in terms of the collidable's space.
            //Wheel's WorldSpace * EntityInverseWorldSpace = ObjectInCollidableLocalSpace
            Matrix.Multiply(ref wheelWorld, ref entityInverse, out wheelWorld);
            // Only the wheel's rotation relative to the body is kept as its orientation offset.
            // Its position is carried by the attachment point.
            wheel._orientationOffset = MatrixHelper.SRTMatrixToRTMatrix(wheelWorld);
            wheel._orientationOffset.Translation = Vector3.Zero;

            if (!internalFlag)
            {
                //Wheel attachment point in local space of the collidable
                wheel.LocalAttachmentPoint = (wheelWorld.Translation + _CenterOffset) - (PhysicsEntity as BEPUphysics.Vehicle.Vehicle).Body.CollisionInformation.LocalPosition;
            }
            // Set before adding to the physics vehicle, because the wheel reads VehicleComponent
            // while it builds its physics parts.
            wheel.VehicleComponent = this;

            (PhysicsEntity as BEPUphysics.Vehicle.Vehicle).AddWheel(wheel.Wheel);
            _wheels.Add(wheel);

            //VERY IMPORTANT!  For wheels to update their positions correctly, the wheel shape must first have its UpdateWorldTransform 
            //called.  The reason it is not done automatically is to allow the parent entity's transform to change multiple times in 
            //a single frame before the wheels are updated outside of a multithreaded context.
            wheel.Wheel.Shape.UpdateWorldTransform();
        }

        #endregion

        #region REMOVE Wheel

        public void RemoveWheel(BEPUWheel wheel)
        {
            if (_PhysicsEntity == null)
                return;

            // Only removes a wheel that is both on this physics vehicle and in this component's
            // list, so foreign wheels are ignored.
            if (wheel.Wheel.Vehicle == PhysicsEntity && _wheels.Contains(wheel))
            {
                (PhysicsEntity as BEPUphysics.Vehicle.Vehicle).RemoveWheel(wheel.Wheel);
                _wheels.Remove(wheel);
                wheel.VehicleComponent = null;
            }
        }

        #endregion

        #region BRAKE Wheel

        /// <summary>
        /// Applies the brake to the character.
        /// </summary>
        public void ApplyBrake()
        {
            for (int i = 0; i < _wheels.Count; i++)
            {
                _wheels[i].Wheel.Brake.IsBraking = true;
            }
        }

        /// <summary>
        /// Releases the brake on the character.
        /// </summary>
        public void ReleaseBrake()
        {
            for (int i = 0; i < _wheels.Count; i++)
            {
                _wheels[i].Wheel.Brake.IsBraking = false;
            }
        }

        #endregion

        #region INITIALIZE

        #region InitializePhysicsEntity

        /// <summary>
        /// Returns null when there is no body component, or when its physics entity is not an
        /// Entity. In that case AddWheel and RemoveWheel do nothing.
        /// </summary>
        public override ISpaceObject InitializePhysicsEntity()
        {
            BEPUphysics.Vehicle.Vehicle returnEntity = null;

            if (_vehicleBodyPhysicsComponent != null && _vehicleBodyPhysicsComponent.PhysicsEntity is Entity)
            {

                if (returnEntity != null)
                {
                    returnEntity.Body = _vehicleBodyPhysicsComponent.PhysicsEntity as Entity;
                }
                else
                {
                    returnEntity = new BEPUphysics.Vehicle.Vehicle(_vehicleBodyPhysicsComponent.PhysicsEntity as Entity);
                }
            }

            return returnEntity;
        }

        #endregion

        #endregion

        #endregion

        #region COMP_TO_PHYS and PHYS_TO_COMP

        //This component has its BEPU entity as a property, instead of as a public field, so we don't need to sync anything here.
        protected override void SyncToParentObject()
        { }

        //Stuff that this component modifies will not be automatically copied.
        protected override void SyncToPhysicsEntity()
        {
        }

        #endregion

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            // Reset first so a vehicle without a body saves null rather than an earlier type name.
            // The body is saved as its type's full name and is matched again on load.
            _physicsComponentType = null;

            //VehicleBodyPhysicsComponent, an object, isn't supported by the serialization handler.  We'll make our own memory to store the new wheels.
            if (_vehicleBodyPhysicsComponent != null)
            {
                _physicsComponentType = _vehicleBodyPhysicsComponent.GetType().FullName;
            }
            SerializationHelper.SerializeFieldOrEnum(ref _physicsComponentType, info, "PhysicsComponentType");
            SerializationHelper.SerializeFieldOrEnum(ref _maxTurnAngle, info, "MaxTurnAngle");

            // Wheels are saved as their UniqueId values in list order.
            int length = _wheels.Count;
            SerializationHelper.SerializeFieldOrEnum(ref length, info, "NumWheels");
            _wheelData = new List<WheelInfo>();
            for (int i = 0; i < length; i++)
            {
                WheelInfo w;
                w.UniqueId = _wheels[i].UniqueId;
                _wheelData.Add(w);
            }
            SerializationHelper.SerializeFieldOrEnum(ref _wheelData, info, "WheelData");
        }
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            SerializationHelper.DeserializeField(ref _physicsComponentType, info, "PhysicsComponentType");
            SerializationHelper.DeserializeField(ref _maxTurnAngle, info, "MaxTurnAngle");
            
            // The wheel count is read to use the key, but the list is rebuilt from WheelData
            // alone.
            int length = 0;
            SerializationHelper.DeserializeField(ref length, info, "NumWheels");
            _wheelData = new List<WheelInfo>();
            SerializationHelper.DeserializeField(ref _wheelData, info, "WheelData");
        }

        
        public override void OnComponentsListChanged()
        {
            base.OnComponentsListChanged();
        }

        /// <summary>
        /// After loading, the body link is rebuilt by type name on the first update. The wheels are
        /// then re-added through the internal path, so their saved attachment points are kept.
        /// </summary>
        public override void OnUpdate(GameTime gametime)
        {
            //If deserialized, it is necessary to try to retrieve the associated objects.
            if (IsDeserialized && _vehicleBodyPhysicsComponent == null && !String.IsNullOrEmpty(_physicsComponentType))
            {

                //Retrieve the associated component.
                for (int i = 0; i < ParentObject.Components.Components.Count; i++)
                {
                    // When more than one component matches the type, the last match wins, and each
                    // match rebuilds the physics entity.
                    if (ParentObject.Components.Components[i].GetType().FullName == _physicsComponentType)
                    {
                        //From the parent scene entity, the component is retrieved.  The component then has its object set to the retrieved reference.  
                        //This completes the link between the parent object and the component.  At this point, the component has a valid reference.
                        this.VehicleBodyPhysicsComponent = ParentObject.Components.Components[i] as BaseBEPUEntity;
                    }
                }

                //Retrieve any wheels, too.
                for (int i = 0; i < _wheelData.Count; i++)
                {
                    BEPUWheel wheel = null;
                    // Wheels not found by UniqueId are skipped without error.
                    if (SceneInterface.ActiveSceneInterface.ObjectManager.Find(_wheelData[i].UniqueId, ref wheel))
                        AddWheel(wheel, true);
                }
            }

            //Update wheel settings
            for (int i = 0; i < _wheels.Count; i++)
            {
                if (_wheels[i].Steerable)
                    _wheels[i].Wheel.Shape.SteeringAngle = SteeringAngle;
                if (_wheels[i].IsMotorActive)
                {
                    var motor = _wheels[i].Wheel.DrivingMotor;
                    if(motor != null)
                        motor.TargetSpeed = Speed;
                }
            }

            base.OnUpdate(gametime);
        }

        /// <summary>
        /// Wheel transforms are updated after the base synchronize, so they follow the body's
        /// latest pose.
        /// </summary>
        public override void Synchronize()
        {
            base.Synchronize();
            for (int i = 0; i < _wheels.Count; i++)
                _wheels[i].UpdateWheelTransform();
        }
    }
}
