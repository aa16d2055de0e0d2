// Stand-in for BEPUphysics' Space (BEPUphysics): holds entities, vehicles and static meshes, moves
// them and reports the pairs whose bounding boxes overlap.
using System.Collections.Generic;
using BEPUphysics.Collidables;
using BEPUphysics.CollisionRuleManagement;
using BEPUphysics.Entities;
using BEPUphysics.NarrowPhaseSystems.Pairs;
using Microsoft.Xna.Framework;

namespace BEPUphysics
{
    /// <summary>
    /// The simulation. Update drives the vehicles, moves every entity by its velocities (no
    /// gravity, no damping, nothing pushed apart), then raises InitialCollisionDetected for every
    /// pair whose boxes begin to overlap and CollisionEnded for every pair that stops. A pair is
    /// reported unless the rule between the two collidables' groups is NoBroadPhase; two static
    /// meshes never pair.
    /// </summary>
    public class Space
    {
        private readonly List<Entity> _entities = new List<Entity>();
        private readonly List<Vehicle.Vehicle> _vehicles = new List<Vehicle.Vehicle>();
        private readonly List<StaticMesh> _staticMeshes = new List<StaticMesh>();
        private readonly Dictionary<(Collidable, Collidable), CollidablePairHandler> _pairs = new Dictionary<(Collidable, Collidable), CollidablePairHandler>();

        /// <summary>
        /// Adds an entity, vehicle or static mesh; adding one twice does nothing.
        /// </summary>
        public void Add(ISpaceObject spaceObject)
        {
            if (spaceObject is Entity entity && !_entities.Contains(entity))
                _entities.Add(entity);
            else if (spaceObject is Vehicle.Vehicle vehicle && !_vehicles.Contains(vehicle))
                _vehicles.Add(vehicle);
            else if (spaceObject is StaticMesh mesh && !_staticMeshes.Contains(mesh))
                _staticMeshes.Add(mesh);
        }

        /// <summary>
        /// Removes the object and forgets its pairs without raising events.
        /// </summary>
        public void Remove(ISpaceObject spaceObject)
        {
            Collidable collidable = null;
            if (spaceObject is Entity entity && _entities.Remove(entity))
                collidable = entity.CollisionInformation;
            else if (spaceObject is Vehicle.Vehicle vehicle)
                _vehicles.Remove(vehicle);
            else if (spaceObject is StaticMesh mesh && _staticMeshes.Remove(mesh))
                collidable = mesh;

            if (collidable != null)
            {
                List<(Collidable, Collidable)> gone = new List<(Collidable, Collidable)>();
                foreach ((Collidable, Collidable) key in _pairs.Keys)
                    if (key.Item1 == collidable || key.Item2 == collidable)
                        gone.Add(key);
                foreach ((Collidable, Collidable) key in gone)
                    _pairs.Remove(key);
            }
        }

        /// <summary>
        /// Advances the simulation by <paramref name="dt"/> seconds.
        /// </summary>
        public void Update(float dt)
        {
            foreach (Vehicle.Vehicle vehicle in _vehicles)
                vehicle.DriveBody(dt);
            foreach (Entity entity in _entities)
                entity.Integrate(dt);
            foreach (Vehicle.Vehicle vehicle in _vehicles)
                vehicle.UpdateWheelTransforms();
            UpdatePairs();
        }

        private void UpdatePairs()
        {
            List<Collidable> collidables = new List<Collidable>();
            foreach (Entity entity in _entities)
                collidables.Add(entity.CollisionInformation);
            collidables.AddRange(_staticMeshes);
            BoundingBox[] boxes = new BoundingBox[collidables.Count];
            for (int i = 0; i < boxes.Length; i++)
                boxes[i] = collidables[i].GetBoundingBox();

            // Events are raised after the pass, so handlers may add or remove objects.
            List<(Collidable, Collidable, CollidablePairHandler)> begun = new List<(Collidable, Collidable, CollidablePairHandler)>();
            List<(Collidable, Collidable, CollidablePairHandler)> ended = new List<(Collidable, Collidable, CollidablePairHandler)>();
            for (int i = 0; i < collidables.Count; i++)
            {
                for (int j = i + 1; j < collidables.Count; j++)
                {
                    Collidable a = collidables[i];
                    Collidable b = collidables[j];
                    if (a is StaticMesh && b is StaticMesh)
                        continue;
                    (Collidable, Collidable) key = a.Id < b.Id ? (a, b) : (b, a);
                    bool touching = boxes[i].Intersects(boxes[j])
                        && CollisionGroup.GetRule(a.CollisionRules.Group, b.CollisionRules.Group) != CollisionRule.NoBroadPhase;
                    CollidablePairHandler pair;
                    bool known = _pairs.TryGetValue(key, out pair);
                    if (touching && !known)
                    {
                        pair = new CollidablePairHandler();
                        _pairs.Add(key, pair);
                        begun.Add((key.Item1, key.Item2, pair));
                    }
                    else if (!touching && known)
                    {
                        _pairs.Remove(key);
                        ended.Add((key.Item1, key.Item2, pair));
                    }
                }
            }

            foreach ((Collidable a, Collidable b, CollidablePairHandler pair) in begun)
            {
                a.OnInitialCollisionDetected(b, pair);
                b.OnInitialCollisionDetected(a, pair);
            }
            foreach ((Collidable a, Collidable b, CollidablePairHandler pair) in ended)
            {
                a.OnCollisionEnded(b, pair);
                b.OnCollisionEnded(a, pair);
            }
        }
    }
}
