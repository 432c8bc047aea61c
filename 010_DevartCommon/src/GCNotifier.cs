using System;

namespace Devart.Common
{
    /// <summary>
    /// Raises GarbageCollected after each garbage collection: a sentinel object with no references
    /// is finalized by every collection and sets up its successor.
    /// </summary>
    public static class GCNotifier
    {
        public static event EventHandler GarbageCollected;

        static GCNotifier()
        {
            new Sentinel();
        }

        private sealed class Sentinel
        {
            ~Sentinel()
            {
                if (Environment.HasShutdownStarted || AppDomain.CurrentDomain.IsFinalizingForUnload())
                    return;
                new Sentinel();
                EventHandler handler = GarbageCollected;
                if (handler != null)
                    handler(null, EventArgs.Empty);
            }
        }
    }
}
