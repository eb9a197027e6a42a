// Stand-in for Unity's Addressables and scene types: a JSON catalog ({"keys": {key or label: [internal ids]}}) loaded
// over HTTP, content fetched over HTTP into a local cache, scenes built by the builders that the start registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public interface IAssetBundleResource
    {
        AssetBundle GetAssetBundle();
    }

    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }

        public override string ToString() => Scene.name;
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public class AsyncOperationHandle<TObject> : IYieldWait
    {
        private Action<AsyncOperationHandle<TObject>> _completed;
        internal volatile float Progress;

        public TObject Result { get; private set; }
        public bool IsDone { get; private set; }
        public float PercentComplete => IsDone ? 1f : Progress;

        /// <summary>Raised on the main thread; a handle already done calls the new listener at once.</summary>
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (IsDone) value(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete(TObject result)
        {
            Result = result;
            IsDone = true;
            var completed = _completed;
            _completed = null;
            completed?.Invoke(this);
        }
    }

    public class AsyncOperationHandle : IYieldWait
    {
        private readonly AsyncOperationHandle<object> _operation;

        internal AsyncOperationHandle(AsyncOperationHandle<object> operation) => _operation = operation;

        public object Result => _operation.Result;
        public bool IsDone => _operation.IsDone;
        public float PercentComplete => _operation.PercentComplete;

        public event Action<AsyncOperationHandle> Completed
        {
            add => _operation.Completed += _ => value(this);
            // Removing a listener does nothing in this stub, unlike Unity, where -= unsubscribes
            // it.
            remove { }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>
        /// Only Union is defined here, and DownloadDependenciesAsync never reads the mode. Unity's
        /// MergeMode also has None, UseFirst and Intersection, which change how the locations of
        /// several keys are combined.
        /// </summary>
        public enum MergeMode
        {
            Union
        }

        private static readonly Dictionary<string, string> Catalogs = new Dictionary<string, string>();
        private static Dictionary<string, List<string>> _keys = new Dictionary<string, List<string>>();

        public static Func<IResourceLocation, string> InternalIdTransformFunc { get; set; }

        internal static string CachePath => Path.Combine(Application.persistentDataPath, "AddressablesCache");

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath) => Run<IResourceLocator>(async _ =>
        {
            Store(catalogPath, await FetchText(catalogPath));
            // The handle's Result is always null in this stub, unlike Unity, which gives the
            // IResourceLocator of the loaded catalog.
            return null;
        });

        public static AsyncOperationHandle<List<string>> CheckForCatalogUpdates(bool autoReleaseHandle = true) => Run<List<string>>(async _ =>
        {
            var changed = new List<string>();
            foreach (var catalog in Loaded())
            {
                if (await FetchText(catalog.Key) != catalog.Value) changed.Add(catalog.Key);
            }

            return changed;
        });

        public static AsyncOperationHandle<List<IResourceLocator>> UpdateCatalogs(IEnumerable<string> catalogs, bool autoReleaseHandle = true) =>
            Run<List<IResourceLocator>>(async _ =>
            {
                foreach (var url in catalogs.ToList()) Store(url, await FetchText(url));
                // The result is always an empty list here and autoReleaseHandle is ignored. Unity
                // returns the locators of the updated catalogs and releases the handle itself when
                // the flag is set.
                return new List<IResourceLocator>();
            });

        /// <summary>Bytes of the keys' content that the cache does not hold yet, asked over HTTP.</summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) => Run<long>(async _ =>
        {
            long size = 0;
            foreach (var url in Locations(keys).Where(u => !File.Exists(CacheFile(u))))
            {
                using var response = await UnityWebRequest.Client.SendAsync(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Head, url));
                response.EnsureSuccessStatusCode();
                size += response.Content.Headers.ContentLength ?? 0;
            }

            return size;
        });

        public static AsyncOperationHandle DownloadDependenciesAsync(IEnumerable keys, MergeMode mode, bool autoReleaseHandle = false)
        {
            return new AsyncOperationHandle(Run<object>(async handle =>
            {
                var urls = Locations(keys).ToList();
                var bundles = new List<IAssetBundleResource>();
                for (var i = 0; i < urls.Count; i++)
                {
                    await Fetch(urls[i]);
                    bundles.Add(new Bundle(Path.GetFileName(CacheFile(urls[i]))));
                    handle.Progress = (i + 1f) / urls.Count;
                }

                return bundles;
            }));
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) => Run<TObject>(async _ =>
        {
            var data = await Fetch(Locations(new[] { key }).First());
            var name = key.ToString();
            // Only a TextAsset, or else a Sprite decoded from PNG, is made here. Any other
            // requested type fails the cast and completes the handle with default, while Unity
            // loads an asset of the requested type.
            if (typeof(TObject) == typeof(TextAsset)) return (TObject)(object)new TextAsset(Encoding.UTF8.GetString(data)) { name = name };
            var texture = Texture2D.FromPng(data);
            return (TObject)(object)Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        });

        /// <summary>Fetches the key's content, then creates an object named after it (a prefab can't be had here).</summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key)
        {
            var handle = new AsyncOperationHandle<GameObject>();
            var fetch = Task.Run(() => Fetch(Locations(new[] { key }).First()));
            Player.Track(() => fetch.IsCompleted, () =>
            {
                if (fetch.IsFaulted) Debug.LogError(fetch.Exception.InnerException.Message);
                handle.Complete(fetch.IsFaulted ? null : new GameObject(Path.GetFileNameWithoutExtension(key.ToString())));
            });
            return handle;
        }

        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true)
        {
            var handle = new AsyncOperationHandle<SceneInstance>();
            Player.AtEndOfFrame(() =>
            {
                Player.LoadScene(key.ToString(), loadMode);
                handle.Complete(new SceneInstance { Scene = new Scene { name = key.ToString() } });
            });
            return handle;
        }

        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            var handle = new AsyncOperationHandle<SceneInstance>();
            Player.AtEndOfFrame(() =>
            {
                Player.UnloadScene(scene.Scene.name);
                handle.Complete(scene);
            });
            return handle;
        }

        internal static void Clear()
        {
            lock (Catalogs) Catalogs.Clear();
            _keys = new Dictionary<string, List<string>>();
            InternalIdTransformFunc = null;
        }

        /// <summary>Nothing is held in memory for a handle here, so there is nothing to free.</summary>
        public static void Release<TObject>(TObject obj)
        {
        }

        private static AsyncOperationHandle<T> Run<T>(Func<AsyncOperationHandle<T>, Task<T>> work)
        {
            var handle = new AsyncOperationHandle<T>();
            var task = Task.Run(() => work(handle));
            Player.Track(() => task.IsCompleted, () =>
            {
                if (task.IsFaulted) Debug.LogError($"Addressables: {task.Exception.InnerException.Message}");
                handle.Complete(task.IsFaulted ? default : task.Result);
            });
            return handle;
        }

        private static List<KeyValuePair<string, string>> Loaded()
        {
            lock (Catalogs) return Catalogs.ToList();
        }

        private static void Store(string url, string text)
        {
            lock (Catalogs)
            {
                Catalogs[url] = text;
                _keys = Catalogs.Values
                    .SelectMany(t => JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, List<string>>>>(t)["keys"])
                    .GroupBy(k => k.Key)
                    .ToDictionary(g => g.Key, g => g.SelectMany(k => k.Value).Distinct().ToList());
            }
        }

        /// <summary>The addresses of the keys' content, after InternalIdTransformFunc.</summary>
        private static IEnumerable<string> Locations(IEnumerable keys)
        {
            Dictionary<string, List<string>> known;
            lock (Catalogs) known = _keys;
            return keys.Cast<object>()
                .SelectMany(k => known.TryGetValue(k.ToString(), out var ids) ? ids : throw new KeyNotFoundException($"InvalidKeyException: {k}"))
                .Distinct()
                .Select(id => InternalIdTransformFunc?.Invoke(new Location(id)) ?? id);
        }

        private static string CacheFile(string url) => Path.Combine(CachePath, new Uri(url).AbsolutePath.TrimStart('/'));

        private static async Task<string> FetchText(string url) => await UnityWebRequest.Client.GetStringAsync(url);

        /// <summary>The content from the cache, else downloaded into it.</summary>
        private static async Task<byte[]> Fetch(string url)
        {
            var file = CacheFile(url);
            if (File.Exists(file)) return await File.ReadAllBytesAsync(file);
            var data = await UnityWebRequest.Client.GetByteArrayAsync(url);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            await File.WriteAllBytesAsync(file, data);
            return data;
        }

        private sealed class Location : IResourceLocation
        {
            public Location(string internalId) => InternalId = internalId;

            public string InternalId { get; }
        }

        private sealed class Bundle : IAssetBundleResource
        {
            private readonly string _name;

            public Bundle(string name) => _name = name;

            public AssetBundle GetAssetBundle() => new AssetBundle { name = _name };
        }
    }
}
