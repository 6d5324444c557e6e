// Stand-in for BestHTTP's HTTPCacheService: a plain disk cache of GET replies under persistentDataPath/HTTPCache.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BestHTTP.Caching
{
    public static class HTTPCacheService
    {
        private static readonly object fileLock = new object();

        private static string CacheFolder { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "HTTPCache"); } }

        // Deletes every cached reply, off the calling thread. The folder is first moved out of
        // persistentDataPath (beside it), so no one there meets a half-deleted cache.
        public static void BeginClear()
        {
            string folder = CacheFolder;
            string trash = Path.Combine(Path.GetDirectoryName(UnityEngine.Application.persistentDataPath), "HTTPCache-" + Guid.NewGuid().ToString("N"));
            lock (fileLock)
            {
                try { if (!Directory.Exists(folder)) return; Directory.Move(folder, trash); }
                catch (Exception e) { Console.WriteLine("[http] cache clear failed: " + e.Message); return; }
            }
            Task.Run(() =>
            {
                try { Directory.Delete(trash, true); }
                catch (Exception e) { Console.WriteLine("[http] cache clear failed: " + e.Message); }
            });
        }

        internal static string FileFor(Uri uri)
        {
            byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(uri.AbsoluteUri));
            return Path.Combine(CacheFolder, Convert.ToHexString(hash));
        }

        internal static void Store(string file, byte[] data)
        {
            lock (fileLock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    File.WriteAllBytes(file, data);
                }
                catch (Exception) { }
            }
        }
    }
}
