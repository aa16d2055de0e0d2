// Stand-in for ProjectMercury's emitter collection (ProjectMercury.Emitters): the emitters of an
// effect.
using System.Collections.Generic;

namespace ProjectMercury.Emitters
{
    public class EmitterCollection : List<Emitter>
    {
    }
}
