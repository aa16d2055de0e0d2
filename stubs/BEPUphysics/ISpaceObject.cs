// Stand-in for BEPUphysics' ISpaceObject (BEPUphysics): anything a Space can hold (entities,
// vehicles, static meshes).
namespace BEPUphysics
{
    /// <summary>
    /// An object that can be added to and removed from a <see cref="Space"/>.
    /// </summary>
    public interface ISpaceObject
    {
    }
}
