/*
 * Counts garbage collections: each finalized instance increments Statistics.GarbageCollections and
 * allocates a replacement, so counting continues after every collection.
 */
using System;


namespace PerformanceUtility.GameDebugTools
{
    public sealed class GarbageCollector
    {
        ~GarbageCollector()
        {
            Statistics.GarbageCollections++;
            CreateWeakReference();
        }

        public static void CreateWeakReference()
        {
            new GarbageCollector();
        }

        internal static void CollectGarbage()
        {
            GC.Collect();
        }
    }
}
