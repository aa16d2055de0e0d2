/*
 * Global memory counters for debug display. ManagedMemoryUsed reads the heap size through
 * GC.GetTotalMemory without forcing a collection, and only code in this assembly can set
 * GarbageCollections.
 */
using System;

namespace PerformanceUtility.GameDebugTools
{
    public static class Statistics
    {
        public static long GarbageCreated = 0;
        public static int GarbageCollections { get; internal set; }

        public static long ManagedMemoryUsed
        {
            get
            {
                return GC.GetTotalMemory(false);
            }
        }

        internal static void InitStatistics()
        {
            GarbageCollector.CreateWeakReference();
        }

        static float framePerSecondTimeHelper = 0f;
    }
}
