/*
 * Checks the launcher from start-up to the lobby: the Addressables URL rewrite, the first-run and
 * saved screen settings, the preload download and its progress, the settings panel, the dialog
 * system, the news panel, a launcher version mismatch, and retries while the config server fails.
 * Each test builds its own World, starts it, and waits with World.Until for named objects to
 * become active or show text. Whether a panel or dialog is visible is read from its local
 * position, Vector3.zero when shown and Constants.HidePosition when hidden. Cached maps a file
 * name to its place in the Addressables cache under the persistent data path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Launcher.Scripts.DialogSystem;
using Launcher.Scripts.DialogSystem.Handler;
using Launcher.Scripts.Saving;
using Launcher.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.UI;
using Xunit;

namespace Launcher.Tests
{
    /// <summary>The start up to the lobby, the settings, the dialogs and the news panel.</summary>
    public class StartTests
    {
        /// <summary>
        /// This is the address the catalog points at; the launcher must rewrite it to the test
        /// Cdn's addressables URL.
        /// </summary>
        private const string CatalogNews = "http://localhost/HostingServicePort/StandaloneOSX/lobby/news.txt";

        [Fact]
        public void VersionCheckAtStart()
        {
            using var world = new World();
            world.Start();

            Assert.True(World.Until(() => World.Active("PreloadMain")));
            // InternalIdTransformFunc is the Addressables hook for rewriting load locations, and
            // it must already be installed once preload is active.
            Assert.Equal(world.Cdn.Url("addressables/StandaloneOSX/lobby/news.txt"),
                Addressables.InternalIdTransformFunc(new Location(CatalogNews)));
        }

        [Fact]
        public void ResolutionAtStart()
        {
            // The screen starts at 1280x720 full screen, yet a first run with nothing saved must
            // switch to 1920x1080 windowed and save that choice; HasFullScreen true with
            // GetFullScreen false means the windowed value was stored.
            Screen.SetResolution(1280, 720, true);
            using var world = new World();
            world.Start();

            Assert.Equal(new Vector2Int(1920, 1080), UserSaving.GetResolution());
            Assert.True(UserSaving.HasFullScreen());
            Assert.False(UserSaving.GetFullScreen());
            Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
        }

        [Fact]
        public void Preload()
        {
            using var world = new World();
            // Each file is 1536 × 1024 bytes; two of them make 3 × 1024 × 1024 bytes, which is
            // expected to display as 3.00 MB.
            var content = new string('x', 1536 * 1024);
            var banner = CatalogNews.Replace("news", "banner");
            // The catalog lists both files under the default key, so preload must download both.
            world.Cdn.Set("addressables/catalog.json", Cdn.Json(new { keys = new Dictionary<string, string[]> { ["default"] = new[] { CatalogNews, banner } } }));
            world.Cdn.Set("addressables/StandaloneOSX/lobby/news.txt", content);
            world.Cdn.Set("addressables/StandaloneOSX/lobby/banner.txt", content);
            world.Start();
            Assert.True(World.Until(() => World.Active("sldDownloadProgress")));
            var slider = GameObject.Find("sldDownloadProgress").GetComponent<Slider>();
            var progress = 0f;
            var size = "";

            // Keeps the largest slider value and the last size text seen on any frame, because
            // these are only readable while waiting for LobbyMain to become active.
            Assert.True(World.Until(() =>
            {
                progress = Math.Max(progress, slider.value);
                size = World.Shown("txtDownloadSize") ?? size;
                return World.Active("LobbyMain");
            }));
            Assert.Equal("3.00 MB", size);
            // Progress of at least one half must have been observed along the way.
            Assert.InRange(progress, 0.5f, 1f);
            // Both downloads must end up in the Addressables cache with their full content.
            Assert.Equal(content, File.ReadAllText(Cached("news.txt")));
            Assert.Equal(content, File.ReadAllText(Cached("banner.txt")));
        }

        [Fact]
        public void Settings()
        {
            using var world = new World();
            ToLobby(world);

            var dropdown = OpenSettings();
            // The option index is looked up by its text, so the test does not depend on the order
            // of the options.
            World.Input($"choose ddResolution {dropdown.options.FindIndex(o => o.text == "1280x720")}");
            World.Input("toggle tglFullScreen");

            // The choices take effect at once and are saved, before the panel is even closed.
            Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(new Vector2Int(1280, 720), UserSaving.GetResolution());
            Assert.True(UserSaving.GetFullScreen());
            World.Input("click btnCloseSetting");
            Assert.True(World.Until(() => !World.Active("SettingMain")));
            Assert.True(World.Active("LobbyMain"));
        }

        [Fact]
        public void Dialogs()
        {
            using var world = new World();
            ToLobby(world);
            var dialogs = DialogManager.Instance;
            var answers = new List<string>();

            // Each view is checked by position: the dialog view and the bubble show at zero while
            // the DialogHandler stays at HidePosition.
            dialogs.DoDialogMessage(DialogHandler.EViewId.Id01, "伺服器維護中");
            Assert.Equal("伺服器維護中", World.Shown("txtDialog1Message"));
            Assert.Equal(Vector3.zero, At("DialogView1"));
            dialogs.DoBubbleMessage("已是最新版本");
            Assert.Equal("已是最新版本", World.Shown("txtPopMessage"));
            Assert.Equal(Vector3.zero, At("PopHandler"));
            Assert.Equal(Constants.HidePosition, At("DialogHandler"));
            dialogs.DoDialogMessage(DialogHandler.EViewId.Id02, "下載失敗");
            Assert.Equal("下載失敗", World.Shown("txtDialog2Message"));
            // Confirming dialog 2 hides the handler and disables the DialogManager canvas.
            World.Input("click btnDialog2Confirm");
            Assert.Equal(Constants.HidePosition, At("DialogHandler"));
            Assert.False(GameObject.Find("DialogManager").GetComponent<Canvas>().enabled);
            // Each confirm dialog must run only the callback of the button clicked, so answers
            // ends as confirm then cancel.
            dialogs.DoConfirmMessage("確定刪除？", () => answers.Add("confirm"), () => answers.Add("cancel"));
            Assert.Equal("確定刪除？", World.Shown("txtDialog3Message"));
            World.Input("click btnConfirm");
            dialogs.DoConfirmMessage("確定刪除？", () => answers.Add("confirm"), () => answers.Add("cancel"));
            World.Input("click btnCancel");

            Assert.Equal(new[] { "confirm", "cancel" }, answers);
            Assert.Equal(Constants.HidePosition, At("DialogHandler"));
            Assert.Equal(Constants.HidePosition, At("PopHandler"));
            Assert.False(GameObject.Find("DialogManager").GetComponent<Canvas>().enabled);
        }

        [Fact]
        public void NewsPanel()
        {
            using var world = new World();
            ToLobby(world);
            Assert.Equal(Vector3.zero, At("NewsPanel"));

            World.Input("click btnCloseNews");

            Assert.Equal(Constants.HidePosition, At("NewsPanel"));
        }

        [Fact]
        public void AnotherLauncherVersionShowsTheUpdateMessage()
        {
            using var world = new World();
            world.Cdn.Config(launcherVersion: "2.0.0");
            // Console output is captured because the update button's URL opening is detected
            // through a printed line with the [OpenURL] prefix; the finally block restores the
            // console for the other tests.
            var printed = new StringWriter();
            var console = Console.Out;
            Console.SetOut(printed);
            try
            {
                world.Start();
                Assert.True(World.Until(() => World.Shown("txtVersionCode") == "7"));
                Assert.Equal(Vector3.zero, At("LauncherVersionView"));
                Assert.NotEmpty(World.Shown("txtVersionMessage"));

                World.Input("click btnLauncherUpdate");

                Assert.Contains("[OpenURL] " + world.Cdn.Url("download.html"), printed.ToString());
                // A launcher version mismatch must stop start-up before preload.
                Assert.False(World.Active("PreloadMain"));
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        [Fact]
        public void ConfigServerDownRetriesThenStartsOverAfterItsDelay()
        {
            using var world = new World();
            // A 404 config makes every config request during start-up fail.
            world.Cdn.Set("config.json", "not found", 404);
            world.Start();
            var before = world.Cdn.Requests;
            // Holds the time of each of four consecutive config requests.
            var at = new float[4];

            for (var i = 0; i < at.Length; i++)
            {
                var count = before + i + 1;
                Assert.True(World.Until(() => world.Cdn.Requests >= count));
                // Checking equality right after Until ensures the requests arrive one at a time
                // and not in a burst.
                Assert.Equal(count, world.Cdn.Requests);
                at[i] = Time.time;
            }

            // Retries must come between 2.99 and 7.9 s apart, while the gap before the fourth
            // request must be at least 7.99 s, which separates a fresh start from another retry.
            Assert.InRange(at[1] - at[0], 2.99f, 7.9f);
            Assert.InRange(at[2] - at[1], 2.99f, 7.9f);
            Assert.True(at[3] - at[2] >= 7.99f, $"started over after {at[3] - at[2]} s");
            Assert.False(World.Active("PreloadMain"));
            // Serving a config again lets a later attempt reach preload within the same World.
            world.Cdn.Config();
            Assert.True(World.Until(() => World.Active("PreloadMain")));
        }

        [Fact]
        public void NothingLeftToDownloadGoesStraightToTheLobby()
        {
            using var world = new World();
            // Filling the cache with news.txt before starting is expected to leave nothing to
            // download.
            Directory.CreateDirectory(Path.GetDirectoryName(Cached("news.txt")));
            File.WriteAllText(Cached("news.txt"), "最新消息");
            world.Start();
            var sizes = new List<string>();

            Assert.True(World.Until(() =>
            {
                // Any non-empty size text would mean a download step was shown.
                if (!string.IsNullOrEmpty(World.Shown("txtDownloadSize"))) sizes.Add(World.Shown("txtDownloadSize"));
                return World.Active("LobbyMain");
            }));
            Assert.Empty(sizes);
        }

        [Fact]
        public void LaterRunAppliesTheSavedResolutionAndListsEachSizeOnce()
        {
            using var world = new World();
            // These settings are saved before start, standing in for an earlier run.
            UserSaving.SetResolution(new Vector2Int(1280, 720));
            UserSaving.SetFullScreen(true);
            ToLobby(world);

            Assert.Equal((1280, 720, true), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal(new Vector2Int(1280, 720), UserSaving.GetResolution());
            var dropdown = OpenSettings();
            // Each resolution appears once, largest first, and index 2 is the saved 1280x720.
            Assert.Equal(new[] { "2560x1440", "1920x1080", "1280x720" }, dropdown.options.ConvertAll(o => o.text));
            Assert.Equal(2, dropdown.value);
            Assert.True(GameObject.Find("tglFullScreen").GetComponent<Toggle>().isOn);
        }

        private static void ToLobby(World world)
        {
            world.Start();
            Assert.True(World.Until(() => World.Active("kalo")));
        }

        private static TMP_Dropdown OpenSettings()
        {
            World.Input("click btnSetting");
            // The options fill in after the panel opens, so the test waits for a non-empty list;
            // the ?. covers frames where ddResolution cannot be found yet.
            Assert.True(World.Until(() => GameObject.Find("ddResolution")?.GetComponent<TMP_Dropdown>().options.Count > 0));
            return GameObject.Find("ddResolution").GetComponent<TMP_Dropdown>();
        }

        private static Vector3 At(string name) => GameObject.Find(name).transform.localPosition;

        private static string Cached(string file) =>
            Path.Combine(Application.persistentDataPath, "AddressablesCache", "addressables", "StandaloneOSX", "lobby", file);

        /// <summary>
        /// A minimal resource location that carries only an internal id, enough to pass to
        /// InternalIdTransformFunc.
        /// </summary>
        private sealed class Location : IResourceLocation
        {
            public Location(string id) => InternalId = id;

            public string InternalId { get; }
        }
    }
}
