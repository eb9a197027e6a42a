using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests
{
    /// <summary>
    /// One test's world: the engine's state reset, PlayerPrefs and the install folder in a temporary folder,
    /// and a CDN on 127.0.0.1 (an HttpListener) holding a config, an Addressables catalog and game zips.
    /// </summary>
    public sealed class World : IDisposable
    {
        /// <summary>
        /// A fresh folder per world keeps one test's installs and prefs out of the next.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-test-" + Guid.NewGuid().ToString("N"));
        public readonly Cdn Cdn = new Cdn();

        /// <summary>
        /// xunit runs a test on a pool thread, which the frame loop then holds: with the pool at its two-core minimum, a web
        /// request's continuation waits for the pool to grow (half a second and more) while game time runs on 100 times as fast.
        /// </summary>
        static World() => ThreadPool.SetMinThreads(16, 16);

        public World()
        {
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Application.persistentDataPath = Path.Combine(Root, "data");
            Player.Reset();
        }

        /// <summary>
        /// This path sits under the config folder that XDG_CONFIG_HOME points to in the
        /// constructor.
        /// </summary>
        public string AppFolder(int appId) => Path.Combine(Root, "config", "ZALRORA", "Fenranor", "Apps", appId.ToString());

        /// <summary>Starts the launcher as example/LauncherHost does, against this world's CDN.</summary>
        public void Start() => LauncherHost.Scenes.Start(Cdn.Url("config.json"));

        /// <summary>Runs frames (0.1 s of game time each) until the condition holds; false after 20 s of real time.</summary>
        public static bool Until(Func<bool> condition, float seconds = 20) => Player.RunUntil(condition, seconds, 0.1f);

        public static string Shown(string name) => GameObject.Find(name)?.GetComponent<Text>()?.text;

        public static bool Active(string name) => GameObject.Find(name) != null;

        public static void Input(string line) => LauncherHost.Program.Input(line);

        public void Dispose()
        {
            Player.Reset();
            Cdn.Dispose();
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>The stand-in for the remote CDN in tests: what each path answers is set by the test.</summary>
    public sealed class Cdn : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, (int status, byte[] body)> _files = new Dictionary<string, (int, byte[])>();
        public readonly int Port;
        public int Requests;

        public Cdn()
        {
            // HttpListener cannot take port 0, so a free loopback port is borrowed from the OS and
            // released just before the listener binds it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            // Every world starts with a valid config. A test overrides it by calling Config again,
            // since Set replaces the entry for a path.
            Config();
            Set("addressables/catalog.json", Json(new { keys = new Dictionary<string, string[]>
            {
                ["default"] = new[] { "http://localhost/HostingServicePort/StandaloneOSX/lobby/news.txt" },
                ["battle-maps/1_1_1.tmx.xml"] = new[] { "http://localhost/HostingServicePort/StandaloneOSX/battle-maps/1_1_1.tmx.xml" }
            } }));
            Set("addressables/StandaloneOSX/lobby/news.txt", "最新消息");
        }

        public string Url(string path) => $"http://127.0.0.1:{Port}/{path}";

        public void Set(string path, string text, int status = 200) => Set(path, Encoding.UTF8.GetBytes(text), status);

        public void Set(string path, byte[] body, int status = 200)
        {
            lock (_files) _files["/" + path] = (status, body);
        }

        /// <summary>config.json: the launcher at the given version, two apps for StandaloneOSX (kalo first by orderId) and one for Windows.</summary>
        public void Config(string launcherVersion = "1.0.0", string kaloVersion = "1.0.0", int defaultAppId = 2)
        {
            // exeName equals name, so it matches the NAME.app/Contents/MacOS/NAME layout that Game
            // writes.
            object App(int id, string name, string platform, int order, string version) => new
            {
                id, name, exeName = name, operationType = platform, orderId = order, version,
                downloadUrl = Url($"games/{name}.zip"), podBannerPath = $"banner_{name}", gameName = name.ToUpperInvariant()
            };

            Set("config.json", Json(new
            {
                defaultAppId,
                launcher = new[]
                {
                    new { platform = "StandaloneOSX", version = launcherVersion, code = 7, url = Url("download.html"), addressable = Url("addressables") },
                    new { platform = "StandaloneWindows64", version = "9.9.9", code = 9, url = Url("win.html"), addressable = Url("addressables") }
                },
                apps = new[]
                {
                    App(1, "saba", "StandaloneOSX", 1, "1.0.0"), App(2, "kalo", "StandaloneOSX", 2, kaloVersion),
                    App(3, "wina", "StandaloneWindows64", 3, "1.0.0")
                }
            }));
        }

        /// <summary>games/NAME.zip holding NAME.app/Contents/MacOS/NAME, a shell script.</summary>
        public void Game(string name, string script)
        {
            using var stream = new MemoryStream();
            // The archive must be disposed before ToArray, since the zip's central directory is
            // only written on dispose. The writer inside is closed first, at the end of this
            // block.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                var entry = zip.CreateEntry($"{name}.app/Contents/MacOS/{name}");
                using var writer = new StreamWriter(entry.Open());
                writer.Write("#!/bin/sh\n" + script + "\n");
            }

            Set($"games/{name}.zip", stream.ToArray());
        }

        public static string Json(object value) => JsonSerializer.Serialize(value);

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                // Tests read Requests from another thread, so it is counted atomically.
                Interlocked.Increment(ref Requests);
                (int status, byte[] body) file;
                // Tests call Set from their own thread while this thread reads, so both sides take
                // the same lock.
                lock (_files)
                {
                    // AbsolutePath starts with a slash, which is why Set stores keys as "/" +
                    // path. Any path never set answers 404.
                    if (!_files.TryGetValue(context.Request.Url.AbsolutePath, out file)) file = (404, Encoding.UTF8.GetBytes("not found"));
                }

                context.Response.StatusCode = file.status;
                context.Response.ContentLength64 = file.body.Length;
                // A HEAD answer carries the Content-Length a GET would get, but no body.
                if (context.Request.HttpMethod != "HEAD") context.Response.OutputStream.Write(file.body);
                context.Response.Close();
            }
        }

        public void Dispose() => _listener.Close();
    }
}
