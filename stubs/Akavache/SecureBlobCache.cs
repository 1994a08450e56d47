// Replacement for Akavache (not served): the secure key-value cache, kept as one JSON file. Each
// call does its work at once and hands back a completed observable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Akavache
{
    /// <summary>
    /// Values are stored as readable JSON text in a single file, whereas Akavache's secure cache
    /// encrypts what it stores.
    /// </summary>
    public class SecureBlobCache
    {
        static readonly object Gate = new object();
        readonly string fileName;

        public SecureBlobCache(string fileName)
        {
            this.fileName = fileName;
        }

        public IObservable<Unit> InsertObject<T>(string key, T value)
        {
            return Run(() =>
            {
                var entries = Load();
                entries[key] = new Entry { Type = typeof(T).FullName, Value = JsonConvert.SerializeObject(value) };
                Save(entries);
                return Unit.Default;
            });
        }

        /// <summary>
        /// A missing key, or one holding another type, fails with KeyNotFoundException.
        /// </summary>
        public IObservable<T> GetObject<T>(string key)
        {
            return Run(() =>
            {
                if (!Load().TryGetValue(key, out var entry) || entry.Type != typeof(T).FullName)
                    throw new KeyNotFoundException($"The given key '{key}' was not present in the cache.");
                return Read<T>(entry);
            });
        }

        /// <summary>
        /// Every stored object of type T, as a List.
        /// </summary>
        public IObservable<IEnumerable<T>> GetAllObjects<T>()
        {
            return Run<IEnumerable<T>>(() => Load().Values
                .Where(e => e.Type == typeof(T).FullName)
                .Select(Read<T>)
                .ToList());
        }

        public IObservable<Unit> InvalidateObject<T>(string key)
        {
            return Run(() =>
            {
                var entries = Load();
                if (entries.TryGetValue(key, out var entry) && entry.Type == typeof(T).FullName)
                {
                    entries.Remove(key);
                    Save(entries);
                }
                return Unit.Default;
            });
        }

        public IObservable<Unit> InvalidateAll()
        {
            return Run(() =>
            {
                Save(new Dictionary<string, Entry>());
                return Unit.Default;
            });
        }

        /// <summary>
        /// Every write is already on disk when its call returns, so there is nothing left to write.
        /// </summary>
        public IObservable<Unit> Flush()
        {
            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// The stored object, or else the fetched one, which is then stored under the key.
        /// </summary>
        public IObservable<T> GetOrFetchObject<T>(string key, Func<Task<T>> fetchFunc)
        {
            return GetOrFetch(key, fetchFunc).ToObservable();
        }

        public IObservable<Unit> SaveLogin(string user, string password, string host = "default")
        {
            return InsertObject("login:" + host, new LoginInfo(user, password));
        }

        public IObservable<LoginInfo> GetLoginAsync(string host = "default")
        {
            return GetObject<LoginInfo>("login:" + host);
        }

        async Task<T> GetOrFetch<T>(string key, Func<Task<T>> fetchFunc)
        {
            try
            {
                return await GetObject<T>(key);
            }
            catch (KeyNotFoundException)
            {
                var value = await fetchFunc();
                await InsertObject(key, value);
                return value;
            }
        }

        static IObservable<T> Run<T>(Func<T> work)
        {
            try
            {
                lock (Gate)
                {
                    return Observable.Return(work());
                }
            }
            catch (Exception ex)
            {
                return Observable.Throw<T>(ex);
            }
        }

        string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
            BlobCache.ApplicationName ?? string.Empty, fileName);

        Dictionary<string, Entry> Load()
        {
            return File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, Entry>>(File.ReadAllText(FilePath))
                : new Dictionary<string, Entry>();
        }

        void Save(Dictionary<string, Entry> entries)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(entries));
        }

        static T Read<T>(Entry entry)
        {
            var settings = new JsonSerializerSettings();
            if (BlobCache.ForcedDateTimeKind == DateTimeKind.Local)
                settings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
            else if (BlobCache.ForcedDateTimeKind == DateTimeKind.Utc)
                settings.DateTimeZoneHandling = DateTimeZoneHandling.Utc;
            return JsonConvert.DeserializeObject<T>(entry.Value, settings);
        }

        class Entry
        {
            public string Type { get; set; }
            public string Value { get; set; }
        }
    }
}
