/*
 * Keeps data derived from source objects, such as thumbnails or waveforms, in a memory map and in
 * "*.cache" files under Directory, so a request reuses the last made item instead of making it
 * again. RequestData does the work on the caller's thread. RequestDataAsync queues the request and
 * starts thread pool workers, which drain the queue. Work carries each request through its steps:
 * find the generator, build the key, get the item from memory or file, let the generator update
 * it, keep and save the result, then deliver it. _lock guards every collection and the worker
 * count, but generator calls and file access run outside it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The caches' working: finds the generator for the source, takes the item from memory or the
    /// cache folder, has it made anew where the generator says so, and delivers it to the target.
    /// Asynchronous requests are worked on by WorkerThreadCount threads, high priority first.
    /// </summary>
    internal class Cache : IThumbnailCache, IWaveformCache
    {
        /// <summary>
        /// The handle returned to the caller. Work sets State when it finishes, on whichever thread
        /// ran the request.
        /// </summary>
        private class Request : ICacheRequest
        {
            public object Source;
            public ICacheDataTarget Target;
            public object Props;
            public CacheRequestState State { get; set; }
            public object AsyncState { get; set; }
        }

        /// <summary>
        /// Taken briefly around collection access only, so a slow generator or disk never blocks
        /// other requests.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Keyed by the exact registered type. FindGenerator also matches base classes and
        /// interfaces.
        /// </summary>
        private readonly Dictionary<Type, ICacheDataGenerator> _generators = new Dictionary<Type, ICacheDataGenerator>();
        private readonly Dictionary<CacheKey, ICacheItem> _items = new Dictionary<CacheKey, ICacheItem>();
        /// <summary>
        /// Holds the same keys as _items, most recently used first. Keep evicts from the back.
        /// </summary>
        private readonly LinkedList<CacheKey> _recent = new LinkedList<CacheKey>();
        /// <summary>
        /// High priority requests go to the front, so the newest high request runs first: if high A
        /// is queued and then high B, B runs before A.
        /// </summary>
        private readonly LinkedList<Request> _queue = new LinkedList<Request>();
        /// <summary>
        /// Raised under the lock before a worker is scheduled and lowered only when that worker
        /// finds the queue empty. A request being worked on therefore still counts as busy.
        /// </summary>
        private int _busyWorkers;

        public Cache()
        {
            // Counts items, not bytes. Keep treats any value below 1 as 1.
            MemCacheKeepRequestsCount = 500;
            WorkerThreadCount = 1;
        }

        /// <summary>
        /// When null or empty, PathOf gives null, so nothing is read from or written to disk and
        /// Clear deletes no files.
        /// </summary>
        public string Directory { get; set; }

        public int MemCacheKeepRequestsCount { get; set; }

        public int WorkerThreadCount { get; set; }

        /// <summary>
        /// Counts only asynchronous work. A synchronous RequestData running on another thread does
        /// not make this false.
        /// </summary>
        public bool IsIdle
        {
            get
            {
                lock (_lock)
                {
                    return _queue.Count == 0 && _busyWorkers == 0;
                }
            }
        }

        /// <summary>
        /// Registering the same source type again replaces the earlier generator.
        /// </summary>
        public void RegisterGenerator<TSource>(ICacheDataGenerator generator)
        {
            lock (_lock)
            {
                _generators[typeof(TSource)] = generator;
            }
        }

        /// <summary>
        /// Memory is emptied under the lock, but files are deleted after it is released. An item
        /// being made at that moment can still be kept and saved afterwards. Only "*.cache" files
        /// in the folder itself are deleted, not those in subfolders.
        /// </summary>
        public void Clear()
        {
            lock (_lock)
            {
                _items.Clear();
                _recent.Clear();
            }
            string directory = Directory;
            if (!string.IsNullOrEmpty(directory) && System.IO.Directory.Exists(directory))
            {
                foreach (string file in System.IO.Directory.GetFiles(directory, "*.cache"))
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// State is final when this returns. Exceptions from the generator or file access reach the
        /// caller, because nothing here catches them.
        /// </summary>
        public ICacheRequest RequestData(object srcObject, ICacheDataTarget target, object requestProps, CacheOptions options)
        {
            Request request = new Request { Source = srcObject, Target = target, Props = requestProps };
            Work(request);
            return request;
        }

        public ICacheRequest RequestDataAsync(object srcObject, ICacheDataTarget target, object requestProps, CacheRequestPriority priority, CacheOptions options, object state)
        {
            Request request = new Request { Source = srcObject, Target = target, Props = requestProps, AsyncState = state };
            // An Instant hint skips the queue whatever the priority, so the work is done before
            // this returns.
            if (target != null && (target.CreationHints & CacheItemCreationHints.Instant) != 0)
            {
                Work(request);
                return request;
            }
            lock (_lock)
            {
                if (priority == CacheRequestPriority.High)
                {
                    _queue.AddFirst(request);
                }
                else
                {
                    _queue.AddLast(request);
                }
                // Example: WorkerThreadCount 2 and three requests in quick succession start two
                // workers. The third request waits until one of them takes it.
                if (_busyWorkers < Math.Max(1, WorkerThreadCount))
                {
                    _busyWorkers++;
                    ThreadPool.QueueUserWorkItem(delegate { WorkQueue(); });
                }
            }
            return request;
        }

        private void WorkQueue()
        {
            while (true)
            {
                Request request;
                lock (_lock)
                {
                    if (_queue.Count == 0)
                    {
                        // Lowered under the same lock as the empty check, so a request queued
                        // right after this sees the lower count and starts a new worker.
                        _busyWorkers--;
                        return;
                    }
                    request = _queue.First.Value;
                    _queue.RemoveFirst();
                }
                try
                {
                    // A throwing request is marked Failed and logged, and the loop goes on, so one
                    // bad source does not stop the worker.
                    Work(request);
                }
                catch (Exception ex)
                {
                    request.State = CacheRequestState.Failed;
                    ResDebug.wPrintf(206u, 0u, "Cache: request failed: " + ex.Message + "\n");
                }
            }
        }

        /// <summary>
        /// The item may be null when nothing is cached yet. NeedUpdate then decides whether the
        /// generator makes one. UpdateCacheData can replace the item through ref, and only a
        /// non-null result is kept and saved.
        /// </summary>
        private void Work(Request request)
        {
            ICacheDataGenerator generator = FindGenerator(request.Source);
            if (generator == null)
            {
                request.State = CacheRequestState.Failed;
                return;
            }
            if (request.Target != null)
            {
                request.Target.NotifyNewRequest(request);
            }
            CacheKey key = generator.CreateCacheKey(request.Source, request.Props);
            ICacheItem item = GetItem(generator, key, request.Props);
            if (generator.NeedUpdate(request.Source, request.Props, item))
            {
                generator.UpdateCacheData(request.Source, request.Props, ref item);
                if (item != null)
                {
                    Keep(key, item);
                    Save(key, item, request.Props);
                }
            }
            // If no item exists after the update step, the request fails without calling Deliver.
            bool delivered = item != null && generator.Deliver(request, request.Source, request.Props, item, request.Target);
            request.State = delivered ? CacheRequestState.Complete : CacheRequestState.Failed;
        }

        /// <summary>
        /// Walks the class chain from the source's own type upward, so a generator for the exact
        /// type wins over one for a base class. Only then does it try every registered type, such
        /// as an interface, in dictionary order. A null source matches nothing and gives null.
        /// </summary>
        private ICacheDataGenerator FindGenerator(object source)
        {
            lock (_lock)
            {
                for (Type type = source == null ? null : source.GetType(); type != null; type = type.BaseType)
                {
                    ICacheDataGenerator generator;
                    if (_generators.TryGetValue(type, out generator))
                    {
                        return generator;
                    }
                }
                foreach (KeyValuePair<Type, ICacheDataGenerator> entry in _generators)
                {
                    if (entry.Key.IsInstanceOfType(source))
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// A memory hit moves the key to the front. On a miss, an empty item from the generator
        /// reads the file, by stream or by path as it chooses. A failed read gives null, which lets
        /// NeedUpdate have it made anew.
        /// </summary>
        private ICacheItem GetItem(ICacheDataGenerator generator, CacheKey key, object props)
        {
            lock (_lock)
            {
                ICacheItem item;
                if (_items.TryGetValue(key, out item))
                {
                    _recent.Remove(key);
                    _recent.AddFirst(key);
                    return item;
                }
            }
            string path = PathOf(key);
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            ICacheItem loaded = generator.CreateCacheItem();
            bool read;
            if (loaded.CanHandleStream)
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    read = loaded.Read(stream, props);
                }
            }
            else
            {
                read = loaded.Read(path, props);
            }
            if (!read)
            {
                return null;
            }
            Keep(key, loaded);
            return loaded;
        }

        private void Keep(CacheKey key, ICacheItem item)
        {
            lock (_lock)
            {
                _recent.Remove(key);
                _recent.AddFirst(key);
                _items[key] = item;
                // Example: with the default 500, keeping a 501st distinct key removes the least
                // recently used one.
                while (_recent.Count > Math.Max(1, MemCacheKeepRequestsCount))
                {
                    _items.Remove(_recent.Last.Value);
                    _recent.RemoveLast();
                }
            }
        }

        private void Save(CacheKey key, ICacheItem item, object props)
        {
            string path = PathOf(key);
            // Items that are not persistable stay in memory only.
            if (path == null || !item.IsPersistable)
            {
                return;
            }
            System.IO.Directory.CreateDirectory(Directory);
            if (item.CanHandleStream)
            {
                // File.Create truncates an existing file, so a changed item overwrites its old
                // file.
                using (FileStream stream = File.Create(path))
                {
                    item.Write(stream, props);
                }
            }
            else
            {
                item.Write(path, props);
            }
        }

        private string PathOf(CacheKey key)
        {
            string directory = Directory;
            // The file name is the key's text plus ".cache", so two keys with the same text share
            // one file.
            return string.IsNullOrEmpty(directory) ? null : Path.Combine(directory, key + ".cache");
        }
    }
}
