// Stand-in for a ProjectMercury particle (ProjectMercury): where it was released and how long it
// has lived.
using Microsoft.Xna.Framework;

namespace ProjectMercury
{
    /// <summary>
    /// One live particle of an emitter.
    /// </summary>
    internal struct Particle
    {
        public Vector3 Position;
        public float Age;
    }
}
