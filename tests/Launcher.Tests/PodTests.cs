using System.IO;
using Launcher.Scripts.Domain.Lobby.Saving;
using Launcher.Scripts.Saving;
using UnityEngine;
using Xunit;

namespace Launcher.Tests
{
    public class PodTests
    {
        private static void ToLobby(World world)
        {
            world.Start();
            Assert.True(World.Until(() => World.Active("kalo") && World.Active("btnDownload")));
        }

        [Fact]
        public void DownloadAndInstallAPod()
        {
            using var world = new World();
            world.Cdn.Game("kalo", "echo kalo");
            ToLobby(world);

            World.Input("click btnDownload");

            Assert.True(World.Until(() => World.Active("btnPlay")));
            var exe = Path.Combine(world.AppFolder(2), "kalo.app", "Contents", "MacOS", "kalo");
            Assert.True(File.Exists(exe));
            Assert.True(File.GetUnixFileMode(exe).HasFlag(UnixFileMode.UserExecute));
            Assert.False(File.Exists(world.AppFolder(2) + ".zip"));
            Assert.True(SaveManager.TryGet<PodInfoDataSet>("Launcher.Scripts.Saving.PodInfoDataSet", out var saved));
            Assert.Equal("1.0.0", saved.podsInfo.Find(p => p.id == 2).version);
        }
    }
}
