// Stand-in for ProjectMercury's modifier collection (ProjectMercury.Modifiers): the modifiers of an
// emitter.
using System.Collections.Generic;

namespace ProjectMercury.Modifiers
{
    public class ModifierCollection : List<Modifier>
    {
    }
}
