/*
 * Drives the launcher end to end through a World whose Cdn serves the config and the game
 * archives, then checks the lobby's pod list, banner, buttons, files on disk and the saved
 * PodInfoDataSet. Each test builds its own World in a using block, reaches the lobby with
 * world.Start, and sends clicks as text commands to World.Input. Install, Relaunch and
 * DownloadFails bundle recurring steps, while Exe, Banner, Selected and SavedVersion read back the
 * resulting state. The pod the tests install is kalo, which is saved under id 2 and lives in
 * world.AppFolder(2).
 */
using System.IO;
using System.Linq;
using Launcher.Scripts.Config;
using Launcher.Scripts.Domain.Lobby.Pod;
using Launcher.Scripts.Domain.Lobby.Pod.Controller;
using Launcher.Scripts.Domain.Lobby.Saving;
using Launcher.Scripts.Saving;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Launcher.Tests
{
    public class PodTests
    {
        /// <summary>
        /// Starts the launcher and waits until both the kalo pod and the download button are
        /// active, so callers begin in a lobby where the selected pod still needs downloading.
        /// </summary>
        private static void ToLobby(World world)
        {
            world.Start();
            Assert.True(World.Until(() => World.Active("kalo") && World.Active("btnDownload")));
        }

        [Fact]
        public void DownloadAndInstallAPod()
        {
            using var world = new World();
            // The second argument is the shell body of the game's executable; other tests use it
            // to leave traces such as a working directory or a process id.
            world.Cdn.Game("kalo", "echo kalo");
            ToLobby(world);

            World.Input("click btnDownload");

            Assert.True(World.Until(() => World.Active("btnPlay")));
            // The install is a macOS-style bundle, so the executable sits inside kalo.app under
            // app folder 2.
            var exe = Path.Combine(world.AppFolder(2), "kalo.app", "Contents", "MacOS", "kalo");
            Assert.True(File.Exists(exe));
            // Extraction must keep the user-execute bit;
            // AGameThatFailsToStartShowsItsReasonAndPlay shows that launching fails without it.
            Assert.True(File.GetUnixFileMode(exe).HasFlag(UnixFileMode.UserExecute));
            // The downloaded archive beside the folder must be removed once installing ends.
            Assert.False(File.Exists(world.AppFolder(2) + ".zip"));
            Assert.True(SaveManager.TryGet<PodInfoDataSet>("Launcher.Scripts.Saving.PodInfoDataSet", out var saved));
            Assert.Equal("1.0.0", saved.podsInfo.Find(p => p.id == 2).version);
        }

        [Fact]
        public void PodsInTheLobby()
        {
            using var world = new World();
            world.Cdn.Game("kalo", "echo hi; sleep 1");
            ToLobby(world);

            // Each child of PodList is named after its pod, and its first Text shows the display
            // name, in the order kalo then saba.
            var list = GameObject.Find("PodList").transform;
            Assert.Equal(new[] { "kalo KALO", "saba SABA" },
                Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name + " " + list.GetChild(i).GetComponentsInChildren<Text>()[0].text));
            // kalo is selected first, so its banner shows, and Install installs it before the
            // selection moves.
            Assert.Equal("banner_kalo", Banner());
            Install();

            World.Input("click saba");
            // saba is app id 1.
            Assert.Equal(1, Selected().GetAppId());
            Assert.Equal("banner_saba", Banner());
            // saba is not installed, so only download shows; switching back to kalo must show
            // play, which proves the buttons follow the selected pod's install state.
            Assert.True(World.Active("btnDownload") && !World.Active("btnPlay"));

            World.Input("click kalo");
            Assert.Equal("banner_kalo", Banner());
            Assert.True(World.Active("btnPlay") && !World.Active("btnDownload"));
        }

        [Fact]
        public void PlayAPod()
        {
            using var world = new World();
            var ran = Path.Combine(world.Root, "ran");
            // The game writes its working directory into ran, letting the test check that the
            // launcher starts it in the folder that holds the executable.
            world.Cdn.Game("kalo", $"pwd > '{ran}'; sleep 1");
            ToLobby(world);
            Install();

            World.Input("click btnPlay");

            // While the game runs, goRunning replaces btnPlay; the sleep keeps the process alive
            // long enough to observe this, and btnPlay returns once it exits.
            Assert.True(World.Until(() => World.Active("goRunning") && !World.Active("btnPlay")));
            Assert.True(World.Until(() => World.Active("btnPlay")));
            Assert.Equal(Path.GetDirectoryName(Exe(world)), File.ReadAllText(ran).Trim());
        }

        [Fact]
        public void UpdateAPod()
        {
            using var world = new World();
            world.Cdn.Game("kalo", "echo hi; sleep 1");
            ToLobby(world);
            Install();
            // A higher kaloVersion and a changed script are served, but only a fresh start is
            // expected to see them, hence Relaunch waiting for btnUpdate.
            world.Cdn.Config(kaloVersion: "1.1.0");
            world.Cdn.Game("kalo", "echo new");

            Relaunch(world, "btnUpdate");
            World.Input("click btnUpdate");

            Assert.True(World.Until(() => World.Active("btnPlay")));
            // The executable's content is the script itself, so finding the new text proves the
            // files were replaced.
            Assert.Contains("echo new", File.ReadAllText(Exe(world)));
            Assert.Equal("1.1.0", SavedVersion(2));
        }

        [Fact]
        public void DeleteAndRepairAPod()
        {
            using var world = new World();
            var pid = Path.Combine(world.Root, "pid");
            // The script records its process id and then execs sleep, so that same id belongs to
            // the long-running process.
            world.Cdn.Game("kalo", $"echo $$ > '{pid}'; exec sleep 30");
            ToLobby(world);
            Install();
            World.Input("click btnPlay");
            // Waiting for the trailing newline ensures the id is read only after echo has finished
            // writing it.
            Assert.True(World.Until(() => File.Exists(pid) && File.ReadAllText(pid).EndsWith("\n")));
            // On Linux every live process has a /proc directory named by its id, so that directory
            // vanishing shows Kill ended the game.
            var game = "/proc/" + File.ReadAllText(pid).Trim();

            Selected().Kill();
            Assert.True(World.Until(() => !Directory.Exists(game)));

            // A stray file in the app folder must be gone after Repair, showing that repair
            // rebuilds the folder instead of only rewriting the known files.
            var stale = Path.Combine(world.AppFolder(2), "stale");
            File.WriteAllText(stale, "");
            Selected().Repair();
            Assert.True(World.Until(() => World.Active("btnPlay") && File.Exists(Exe(world)) && !File.Exists(stale)));

            // A right click on the pod asks for confirmation, with the pod's display name in the
            // message.
            World.Input("rightclick kalo");
            Assert.Equal("確定要刪除「KALO」嗎？", World.Shown("txtDialog3Message"));
            World.Input("click btnConfirm");

            Assert.True(World.Until(() => World.Active("btnDownload")));
            // Deleting removes both the app folder and the saved version entry.
            Assert.False(Directory.Exists(world.AppFolder(2)));
            Assert.Null(SavedVersion(2));
        }

        [Fact]
        public void TheConfigsDefaultAppIsSelectedElseTheFirstPod()
        {
            using var world = new World();
            // defaultAppId 1 is saba; the relaunch uses 3, which matches neither pod, so selection
            // falls back to the first pod, kalo.
            world.Cdn.Config(defaultAppId: 1);
            ToLobby(world);
            Assert.Equal("banner_saba", Banner());

            world.Cdn.Config(defaultAppId: 3);
            Relaunch(world, "btnDownload");
            Assert.Equal("banner_kalo", Banner());
        }

        [Fact]
        public void AFailedDownloadOrABrokenZipShowsDownloadAgain()
        {
            using var world = new World();
            ToLobby(world);
            var zip = world.AppFolder(2) + ".zip";

            // No kalo game has been set on the Cdn, so this first download fails; the broken zip
            // below covers the extraction failure.
            DownloadFails(world);
            Assert.False(File.Exists(zip));

            world.Cdn.Set("games/kalo.zip", "not a zip");
            DownloadFails(world);
            Assert.False(File.Exists(zip));
            Assert.False(File.Exists(Exe(world)));
            // Neither failure may leave an archive, an executable or a saved version behind.
            Assert.Null(SavedVersion(2));
        }

        [Fact]
        public void AGameThatFailsToStartShowsItsReasonAndPlay()
        {
            using var world = new World();
            world.Cdn.Game("kalo", "echo hi");
            ToLobby(world);
            Install();
            // Removing the execute bit makes the launch fail with a permission error, which the
            // confirm dialog's message reports.
            File.SetUnixFileMode(Exe(world), UnixFileMode.UserRead | UnixFileMode.UserWrite);

            World.Input("click btnPlay");

            Assert.Equal("權限不足 (EACCES)", World.Shown("txtDialog3Message"));
            Assert.True(DialogShown() && World.Active("btnPlay") && !World.Active("goRunning"));
        }

        [Fact]
        public void ANewerVersionSeenInTheLobbyShowsUpdateForInstalledPodsOnly()
        {
            using var world = new World();
            world.Cdn.Game("kalo", "echo hi");
            ToLobby(world);
            Install();
            world.Cdn.Config(kaloVersion: "1.1.0");

            // Asking for the version again while in the lobby must surface the newer kaloVersion
            // without a restart, and saba, which is not installed, must still offer download.
            GameConfigManager.Instance.PostVersion();

            Assert.True(World.Until(() => World.Active("btnUpdate")));
            World.Input("click saba");
            Assert.True(World.Active("btnDownload"));
        }

        private static void Install()
        {
            World.Input("click btnDownload");
            Assert.True(World.Until(() => World.Active("btnPlay")));
            Player.Step(0.1f); // a frame passes before the user can click: the shown button's Start wires its click
        }

        private static void DownloadFails(World world)
        {
            // Comparing request counts ensures btnDownload is seen again only after a new request
            // was made, not while it is still showing from before the click.
            var before = world.Cdn.Requests;
            World.Input("click btnDownload");
            Assert.True(World.Until(() => world.Cdn.Requests > before && World.Active("btnDownload")));
        }

        /// <summary>Quits the launcher and starts it again in the same world (same saves, same installed games).</summary>
        private static void Relaunch(World world, string shown)
        {
            Player.Quit();
            Player.Reset();
            world.Start();
            Assert.True(World.Until(() => World.Active("kalo") && World.Active(shown)));
            // This is the same one-frame step as in Install, so the shown button is wired before
            // any click.
            Player.Step(0.1f);
        }

        private static string Exe(World world) => Path.Combine(world.AppFolder(2), "kalo.app", "Contents", "MacOS", "kalo");

        /// <summary>
        /// Null when the banner image has no sprite.
        /// </summary>
        private static string Banner() => GameObject.Find("imgBanner").GetComponent<Image>().sprite?.name;

        private static bool DialogShown() => GameObject.Find("DialogManager").GetComponent<Canvas>().enabled;

        private static PodController Selected() => GameObject.Find("PodHandler").GetComponent<PodHandler>().CurrentSelected;

        /// <summary>
        /// Null both when nothing is saved and when appId has no entry, which is how deleted or
        /// failed installs are checked.
        /// </summary>
        private static string SavedVersion(int appId) =>
            SaveManager.TryGet<PodInfoDataSet>("Launcher.Scripts.Saving.PodInfoDataSet", out var saved) ? saved.podsInfo.Find(p => p.id == appId)?.version : null;
    }
}
