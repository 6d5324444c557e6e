#if !BESTHTTP_DISABLE_CACHING
using System;
using System.Collections.Generic;

namespace BestHTTP.Caching
{
    /// <summary>
    /// internal use only. The lock objects returned by Acquire are shared between threads and cannot used to sync the read/write operations!
    /// </summary>
    internal sealed class HTTPCacheFileLock
    {
        private static Dictionary<Uri, object> FileLocks = new Dictionary<Uri, object>();
        private static object SyncRoot = new object();
        
        /// <summary>
        /// Returns a lock object for the given uri.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        internal static object Acquire(Uri uri)
        {
            lock (SyncRoot)
            {
                object @lock;
                if (!FileLocks.TryGetValue(uri, out @lock))
                    FileLocks.Add(uri, @lock = new object());
                return @lock;
            }
        }
        
        /// <summary>
        /// Remove the lock for the given uri.
        /// </summary>
        /// <param name="uri"></param>
        internal static void Remove(Uri uri)
        {
            lock (SyncRoot)
            {
                if (FileLocks.ContainsKey(uri))
                    FileLocks.Remove(uri);
            }
        }

        /// <summary>
        /// Removes all locks.
        /// </summary>
        internal static void Clear()
        {
            lock (SyncRoot)
                FileLocks.Clear();
        }
    }
}
#endif
