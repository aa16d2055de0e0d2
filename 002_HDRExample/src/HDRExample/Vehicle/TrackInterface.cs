/*
 * Marks a cross-section of the track: a point on the parent entity with a direction and width that
 * fix left and right wall points, plus three race-line nodes placed between the walls at fractions
 * T0, T1 and T2, each with its own speed and merge settings. When submitted to an ObjectManager it
 * computes the walls and nodes and registers itself with the TrackManager, and each update
 * rebuilds them if the parent has moved. Interfaces order by Index, and GetMatchingRaceLineNode
 * follows a merged node to the node it merges into. The editable values round-trip through
 * GetObjectData and SetObjectData.
 */
using System;
using System.Runtime.Serialization;

using Microsoft.Xna.Framework;

using SynapseGaming.LightingSystem.Components;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Serialization;
using SynapseGaming.LightingSystem.Editor;

namespace HDRExample.Vehicle
{
    public class TrackInterface : BaseComponentManualSerialization<ISceneEntity> , IComparable<TrackInterface>
    {
        /// <summary>
        /// Shared by all instances and incremented by each constructor call; it seeds the default
        /// Index.
        /// </summary>
        private static int Count = 0;
        private bool firstupdate = true;

        #region Properties

        /// <summary>
        /// Field initializers run before the constructor body, so a new instance's default Index is
        /// the number of interfaces built before it: the third one created gets 2.
        /// </summary>
        private int _index = TrackInterface.Count;
        [EditorNumberPadOptions(0, 0, 200, 1)]
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
            }
        }
        /// <summary>
        /// With the default width of 1, each wall point sits 0.5 from the parent's position.
        /// </summary>
        private float _width = 1;
        [EditorNumberPadOptions(2, 1, 500, 0.1f)]
        public float Width
        {
            get { return _width; }
            set
            {
                _width = value;
            }
        }
        private float _radius = 5;
        [EditorNumberPadOptions(2, 0, 99999, 0.1f)]
        public float Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;
            }
        }
        private Vector3 _direction = Vector3.Forward;
        [EditorNumberPadOptions(3, -1, 1, 0.01f)]
        public Vector3 Direction
        {
            get { return _direction; }
            // Direction is stored at unit length, whatever the length of the assigned vector.
            set
            {
                _direction = value;
                _direction.Normalize();
            }
        }

        /// <summary>
        /// Race-line nodes for lanes 0, 1 and 2, filled by InstantiateNode; the entries stay null
        /// until the walls are first computed on submission.
        /// </summary>
        public RaceTrackManager_RaceLineNode[] nodes = new RaceTrackManager_RaceLineNode[3];

        /// <summary>
        /// T0, T1 and T2 are fractions across the track, from the left wall (0) to the right wall
        /// (1); the 0.5 defaults put all three nodes in the middle.
        /// </summary>
        private float _t0 = 0.5f;
        [EditorNumberPadOptions(3, 0, 1, 0.01f)]
        public float T0
        {
            get { return _t0; }
            set
            {
                _t0 = value;
            }
        }
        /// <summary>
        /// Speed0, Speed1 and Speed2 are passed unchanged into the matching node.
        /// </summary>
        private float _speed0 = 30.0f;
        [EditorNumberPadOptions(2, 0, 300, 0.1f)]
        public float Speed0
        {
            get { return _speed0; }
            set
            {
                _speed0 = value;
            }
        }
        /// <summary>
        /// Each lane's DoMerge and LaneToMergeTo values go to its node as merge settings; they have
        /// no editor attribute and are backed by the fields declared further down.
        /// </summary>
        public bool DoMerge0
        {
            get { return _doMerge0; }
            set
            {
                _doMerge0 = value;
            }
        }
        public Lane_Merge LaneToMergeTo0
        {
            get { return _laneToMergeTo0; }
            set
            {
                _laneToMergeTo0 = value;
            }
        }

        private float _t1 = 0.5f;
        [EditorNumberPadOptions(3, 0, 1, 0.01f)]
        public float T1
        {
            get { return _t1; }
            set
            {
                _t1 = value;
            }
        }
        private float _speed1 = 30.0f;
        [EditorNumberPadOptions(2, 0, 300, 0.1f)]
        public float Speed1
        {
            get { return _speed1; }
            set
            {
                _speed1 = value;
            }
        }
        public bool DoMerge1
        {
            get { return _doMerge1; }
            set
            {
                _doMerge1 = value;
            }
        }
        public Lane_Merge LaneToMergeTo1
        {
            get { return _laneToMergeTo1; }
            set
            {
                _laneToMergeTo1 = value;
            }
        }

        private float _t2 = 0.5f;
        [EditorNumberPadOptions(3, 0, 1, 0.01f)]
        public float T2
        {
            get { return _t2; }
            set
            {
                _t2 = value;
            }
        }
        private float _speed2 = 30.0f;
        [EditorNumberPadOptions(2, 0, 300, 0.1f)]
        public float Speed2
        {
            get { return _speed2; }
            set
            {
                _speed2 = value;
            }
        }
        public bool DoMerge2
        {
            get { return _doMerge2; }
            set
            {
                _doMerge2 = value;
            }
        }
        public Lane_Merge LaneToMergeTo2
        {
            get { return _laneToMergeTo2; }
            set
            {
                _laneToMergeTo2 = value;
            }
        }

        #endregion

        /// <summary>
        /// By default no node merges, and each node's merge target is lane zero.
        /// </summary>
        private bool _doMerge0 = false;
        private Lane_Merge _laneToMergeTo0 = Lane_Merge.Lane_Merge_Zero;

        private bool _doMerge1 = false;
        private Lane_Merge _laneToMergeTo1 = Lane_Merge.Lane_Merge_Zero;

        private bool _doMerge2 = false;
        private Lane_Merge _laneToMergeTo2 = Lane_Merge.Lane_Merge_Zero;

        /// <summary>
        /// World-space wall points on either side of the parent, recalculated by
        /// CalculateWallNodes; both are zero until it first runs.
        /// </summary>
        public Vector3 LeftWallNode = Vector3.Zero;
        public Vector3 RightWallNode = Vector3.Zero;

        TrackManager trackmanager = null;

        #region TrackDistance

        /// <summary>
        /// Distance along the track, assigned from outside through SetTrackDistance.
        /// </summary>
        private float TrackDistance = 0;

        #endregion

        #region Constructor

        public TrackInterface()
            : base()
        {
            TrackInterface.Count++;
        }

        #endregion

        /// <summary>
        /// Builds the node for lane m at LeftWallNode plus T times the vector between the walls:
        /// with the left wall at (0,0,0), the right wall at (10,0,0) and T 0.3, the node lands at
        /// (3,0,0). Any value other than Lane_Merge_Zero or Lane_Merge_One falls into the default
        /// branch and fills nodes[2], which is how Lane_Merge_Two is built.
        /// </summary>
        private void InstantiateNode(Lane_Merge m)
        {
            Vector3 Interface = RightWallNode - LeftWallNode;
            switch (m)
            {
                default:
                    {
                        this.nodes[2] = new RaceTrackManager_RaceLineNode(T2, LeftWallNode + Interface * T2, Speed2, this.DoMerge2, this.LaneToMergeTo2); break;
                    }
                case Lane_Merge.Lane_Merge_Zero:
                    {
                        this.nodes[0] = new RaceTrackManager_RaceLineNode(T0, LeftWallNode + Interface * T0, Speed0, this.DoMerge0, this.LaneToMergeTo0); break;
                    }
                case Lane_Merge.Lane_Merge_One:
                    {
                        this.nodes[1] = new RaceTrackManager_RaceLineNode(T1, LeftWallNode + Interface * T1, Speed1, this.DoMerge1, this.LaneToMergeTo1); break;
                    }
            }
        }
        /// <summary>
        /// Last parent MoveId seen; it starts at 0, so a parent whose MoveId is already nonzero
        /// triggers a rebuild on the first update.
        /// </summary>
        private int moveid = 0;
        /// <summary>
        /// Crossing Direction with Up gives the sideways vector, and each wall lies half the Width
        /// along it. With Direction Forward (0,0,-1), the cross product is (1,0,0), so a width of 4
        /// at the origin gives a left wall at (-2,0,0) and a right wall at (2,0,0).
        /// </summary>
        private void CalculateWallNodes()
        {
            Vector3 position = ParentObject.World.Translation;
            Vector3 d = Vector3.Cross(Direction, Vector3.Up);
            LeftWallNode.X = position.X - (d.X * (Width * 0.5f));
            LeftWallNode.Y = position.Y - (d.Y * (Width * 0.5f));
            LeftWallNode.Z = position.Z - (d.Z * (Width * 0.5f));
            RightWallNode.X = position.X + (d.X * (Width * 0.5f));
            RightWallNode.Y = position.Y + (d.Y * (Width * 0.5f));
            RightWallNode.Z = position.Z + (d.Z * (Width * 0.5f));
        }

        #region Update

        public override void OnUpdate(GameTime gametime)
        {
            base.OnUpdate(gametime);
            // MoveId changes when the parent is moved, so the walls and then the nodes are rebuilt
            // at the new placement.
            if (ParentObject.MoveId != moveid)
            {
                // The new MoveId is recorded before rebuilding, so the rebuild runs once per move
                // rather than every frame.
                moveid = ParentObject.MoveId;
                firstupdate = true;
                CalculateWallNodes();
                InstantiateNode(Lane_Merge.Lane_Merge_Zero);
                InstantiateNode(Lane_Merge.Lane_Merge_One);
                InstantiateNode(Lane_Merge.Lane_Merge_Two);
            }
        }
        #endregion

        /// <summary>
        /// Setup happens only for an ObjectManager. The TrackManager is fetched first, and the
        /// walls and nodes are computed from the current placement before Submit, so the
        /// TrackManager receives an interface whose nodes are already filled.
        /// </summary>
        public override void OnSubmittedToManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            if (manager is ObjectManager)
            {
                this.trackmanager = GTAttack.Core.Application.SunBurn.GetManager<TrackManager>(true);
                base.OnSubmittedToManager(manager);
                this.CalculateWallNodes();

                this.InstantiateNode(Lane_Merge.Lane_Merge_Zero);
                this.InstantiateNode(Lane_Merge.Lane_Merge_One);
                this.InstantiateNode(Lane_Merge.Lane_Merge_Two);

                this.trackmanager.Submit(this);
            }
        }

        public override void OnRemovedFromManager(SynapseGaming.LightingSystem.Core.IManagerService manager)
        {
            base.OnRemovedFromManager(manager);
            if (manager is ObjectManager)
            {
                // The reference is dropped so that a later submission fetches the TrackManager
                // again.
                this.trackmanager = null;
            }
        }

        #region create destroy

        /// <summary>
        /// Both overrides are empty and don't call their base implementations.
        /// </summary>
        public override void OnRemovedFromParentObject() { }

        public override void OnAddedToParentObject() { }
        #endregion

        #region Track Distance

        public void SetTrackDistance(float distance)
        {
            // Negative distances are clamped: -5 is stored as 0.
            if (distance < 0)
            {
                distance = 0;
            }

            this.TrackDistance = distance;
        }

        public float GetTrackDistance()
        {
            return TrackDistance;
        }

        #endregion

        /// <summary>
        /// Returns the node itself when it isn't merged. Otherwise it returns the node at the
        /// position given by casting NodeToMergeTo to int, and only one step is taken: the target's
        /// own merge is not followed. index must be 0 to 2, and the nodes must already be built.
        /// </summary>
        public RaceTrackManager_RaceLineNode GetMatchingRaceLineNode(int index)
        {
            if (!this.nodes[index].isMerged)
            {
                return this.nodes[index];
            }
            return this.nodes[(int)this.nodes[index].NodeToMergeTo];
        }

        /// <summary>
        /// Same lookup as GetMatchingRaceLineNode, but it returns the position instead of the node.
        /// </summary>
        public int GetMatchingRaceLineNodeIndex(int index)
        {
            if (!this.nodes[index].isMerged)
            {
                return index;
            }

            return (int)this.nodes[index].NodeToMergeTo;
        }

        #region Comparision

        /// <summary>
        /// Compare By Index
        /// </summary>
        /// <param name="compareInterface"></param>
        /// <returns></returns>
        public int CompareTo(TrackInterface compareInterface)
        {
            // Any instance sorts after null, and equal Index values compare as 0, so interfaces
            // with duplicate indices have no fixed order under the unstable List.Sort.
            if (compareInterface == null)
            {
                return 1;
            }
            return (this.Index.CompareTo(compareInterface.Index));
        }

        #endregion

        #region GetObjectData

        /// <summary>
        /// Writes the editable values under fixed names that SetObjectData reads back. The nodes,
        /// wall points and track distance are not written; the nodes and walls are recomputed when
        /// the interface is next submitted to an ObjectManager.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            SerializationHelper.SerializeFieldOrEnum<int>(ref this._index, info, "Index");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._width, info, "Width");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._radius, info, "Radius");
            SerializationHelper.SerializeFieldOrEnum<Vector3>(ref this._direction, info, "Direction");

            SerializationHelper.SerializeFieldOrEnum<Lane_Merge>(ref this._laneToMergeTo0, info, "LaneToMergeTo0");
            SerializationHelper.SerializeFieldOrEnum<bool>(ref this._doMerge0, info, "DoMerge0");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._speed0, info, "Speed0");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._t0, info, "T0");

            SerializationHelper.SerializeFieldOrEnum<Lane_Merge>(ref this._laneToMergeTo1, info, "LaneToMergeTo1");
            SerializationHelper.SerializeFieldOrEnum<bool>(ref this._doMerge1, info, "DoMerge1");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._speed1, info, "Speed1");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._t1, info, "T1");

            SerializationHelper.SerializeFieldOrEnum<Lane_Merge>(ref this._laneToMergeTo2, info, "LaneToMergeTo2");
            SerializationHelper.SerializeFieldOrEnum<bool>(ref this._doMerge2, info, "DoMerge2");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._speed2, info, "Speed2");
            SerializationHelper.SerializeFieldOrEnum<float>(ref this._t2, info, "T2");
        }

        #endregion

        #region SetObjectData

        /// <summary>
        /// Reads back the same names, with lane targets through DeserializeEnum and the rest
        /// through DeserializeField. Loaded values replace the fields directly, so nodes built
        /// earlier keep their old settings until the next recompute.
        /// </summary>
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
            SerializationHelper.DeserializeField<int>(ref this._index, info, "Index", false);
            SerializationHelper.DeserializeField<float>(ref this._width, info, "Width", false);
            SerializationHelper.DeserializeField<float>(ref this._radius, info, "Radius", false);
            SerializationHelper.DeserializeField<Vector3>(ref this._direction, info, "Direction", false);

            SerializationHelper.DeserializeEnum<Lane_Merge>(ref this._laneToMergeTo0, info, "LaneToMergeTo0", false);
            SerializationHelper.DeserializeField<bool>(ref this._doMerge0, info, "DoMerge0", false);
            SerializationHelper.DeserializeField<float>(ref this._speed0, info, "Speed0", false);
            SerializationHelper.DeserializeField<float>(ref this._t0, info, "T0", false);

            SerializationHelper.DeserializeEnum<Lane_Merge>(ref this._laneToMergeTo1, info, "LaneToMergeTo1", false);
            SerializationHelper.DeserializeField<bool>(ref this._doMerge1, info, "DoMerge1", false);
            SerializationHelper.DeserializeField<float>(ref this._speed1, info, "Speed1", false);
            SerializationHelper.DeserializeField<float>(ref this._t1, info, "T1", false);

            SerializationHelper.DeserializeEnum<Lane_Merge>(ref this._laneToMergeTo2, info, "LaneToMergeTo2", false);
            SerializationHelper.DeserializeField<bool>(ref this._doMerge2, info, "DoMerge2", false);
            SerializationHelper.DeserializeField<float>(ref this._speed2, info, "Speed2", false);
            SerializationHelper.DeserializeField<float>(ref this._t2, info, "T2", false);
        }
        #endregion
    }
}
