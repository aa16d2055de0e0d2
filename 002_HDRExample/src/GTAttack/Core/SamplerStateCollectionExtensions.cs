namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>
    /// The XNA SamplerStateCollection.Reset() call, which MonoGame lacks.
    /// </summary>
    public static class SamplerStateCollectionExtensions
    {
        /// <summary>
        /// The number of texture samplers of a HiDef device.
        /// </summary>
        private const int SamplerCount = 16;

        /// <summary>
        /// Resets every sampler to its default state, LinearWrap, as the device has them at start.
        /// </summary>
        public static void Reset(this SamplerStateCollection samplerStates)
        {
            for (int i = 0; i < SamplerCount; i++)
            {
                samplerStates[i] = SamplerState.LinearWrap;
            }
        }
    }
}
