using Launcher.Scripts.Domain.Intro.Model;

namespace Launcher.Scripts.Domain.Lobby.Pod
{
    /// <summary>
    /// Copies an app config onto a pod view.
    /// </summary>
    public static class PodFactory
    {
        public static void Update(View.Pod pod, AppConfig appConfig)
        {
            pod.SetInfo(appConfig.id, appConfig.name, appConfig.exeName, appConfig.downloadUrl, appConfig.version,
                appConfig.podBannerPath, appConfig.gameName);
            // Also renames the GameObject after the app, which makes the pods identifiable in the
            // hierarchy.
            pod.name = appConfig.name;
        }
    }
}
