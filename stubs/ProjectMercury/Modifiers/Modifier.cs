// Stand-in for ProjectMercury's Modifier (ProjectMercury.Modifiers): a setting applied to an
// emitter's particles over their life; the stand-in keeps the settings only.
namespace ProjectMercury.Modifiers
{
    public abstract class Modifier
    {
        /// <summary>
        /// Returns a copy with the same settings.
        /// </summary>
        public Modifier DeepCopy()
        {
            return (Modifier)MemberwiseClone();
        }
    }
}
