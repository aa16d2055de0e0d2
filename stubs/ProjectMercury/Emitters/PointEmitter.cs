// Stand-in for ProjectMercury's PointEmitter (ProjectMercury.Emitters): releases its particles at
// the trigger position.
namespace ProjectMercury.Emitters
{
    /// <summary>
    /// An emitter that releases from a single point.
    /// </summary>
    public class PointEmitter : Emitter
    {
    }
}
