// Replacement for Akavache (not served): the app's key-value cache. Only the members the app calls.
using System;

namespace Akavache
{
    /// <summary>
    /// The app's caches. Their files live under LocalApplicationData/ApplicationName, found anew at
    /// each call, so XDG_DATA_HOME moves them.
    /// </summary>
    public static class BlobCache
    {
        static readonly SecureBlobCache secure = new SecureBlobCache("secret.json");

        public static string ApplicationName { get; set; }

        /// <summary>
        /// The kind that dates read back from the cache are given; null keeps the kind they were
        /// written with.
        /// </summary>
        public static DateTimeKind? ForcedDateTimeKind { get; set; }

        public static SecureBlobCache Secure => secure;
    }
}
