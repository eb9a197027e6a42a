/*
 * Builds each launcher scene in code. Every object is a new GameObject with one component, and
 * Wire is given a field name and the value for it, so the links a scene file would hold are set by
 * hand. Start registers a builder for each of the four scenes with Player, waits for the
 * Addressables catalog that sits beside the config URL, then loads IntroScene. The other three
 * builders run only when Player loads their scene. Within each builder the parts are made before
 * the component that receives them, so a view or handler already exists when its owner is wired.
 */
using System;
using Fenranor.AddressableBridge;
using Fenranor.CUI.Widget;
using Fenranor.Infrastructure.Addressable;
using Fenranor.Infrastructure.SceneManagement;
using Fenranor.Infrastructure.Utils;
using Launcher.Scripts.Component;
using Launcher.Scripts.Config;
using Launcher.Scripts.DialogSystem;
using Launcher.Scripts.DialogSystem.Bubble.Views;
using Launcher.Scripts.DialogSystem.Dialog.Views;
using Launcher.Scripts.DialogSystem.Handler;
using Launcher.Scripts.Domain.Intro;
using Launcher.Scripts.Domain.Intro.View;
using Launcher.Scripts.Domain.Lobby;
using Launcher.Scripts.Domain.Lobby.Launcher;
using Launcher.Scripts.Domain.Lobby.Launcher.View;
using Launcher.Scripts.Domain.Lobby.Launcher.View.State;
using Launcher.Scripts.Domain.Lobby.News;
using Launcher.Scripts.Domain.Lobby.Pod;
using Launcher.Scripts.Domain.Lobby.Pod.FSM;
using Launcher.Scripts.Domain.Lobby.Pod.View;
using Launcher.Scripts.Domain.Lobby.Setting;
using Launcher.Scripts.Domain.Lobby.Setting.Resolution;
using Launcher.Scripts.Domain.Preload;
using Launcher.Scripts.Domain.Preload.Handler;
using Launcher.Scripts.Domain.Share;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LauncherHost
{
    /// <summary>The launcher's four scenes, built as their scene files would build them, with the fields they wire.</summary>
    public static class Scenes
    {
        /// <summary>Registers the scenes, loads the Addressables catalog beside the config, then loads IntroScene.</summary>
        public static void Start(string configUrl)
        {
            Application.version = "1.0.0";
            // IntroScene's builder is a lambda so that configUrl can reach BuildIntro; the other
            // builders take no argument and are passed as method groups.
            Player.RegisterScene(CustomScene.IntroScene, () => BuildIntro(configUrl));
            Player.RegisterScene(CustomScene.PreloadScene, BuildPreload);
            Player.RegisterScene(CustomScene.LobbyScene, BuildLobby);
            Player.RegisterScene(CustomScene.SettingScene, BuildSetting);
            // The catalog address is resolved against the config URL by standard URI rules. A
            // config URL ending ".../launcher/config.json" gives
            // ".../launcher/addressables/catalog.json", but one ending ".../launcher" with no
            // trailing slash gives ".../addressables/catalog.json". configUrl must be an absolute
            // URI, or the Uri constructor throws.
            var catalog = Addressables.LoadContentCatalogAsync(new Uri(new Uri(configUrl), "addressables/catalog.json").ToString());
            // The intro is loaded only after this wait ends, either because the catalog handle is
            // done or because RunUntil's limit of 30 is reached. In the second case IntroScene
            // starts while the catalog is still loading.
            Player.RunUntil(() => catalog.IsDone, 30);
            Player.LoadScene(CustomScene.IntroScene, LoadSceneMode.Single);
        }

        public static void BuildIntro(string configUrl)
        {
            // AddressableManager goes on the bridge's own GameObject, and the bridge is given that
            // same instance.
            var bridgeObject = new GameObject(nameof(AddressableBridge));
            var bridge = bridgeObject.AddComponent<AddressableBridge>()
                .Wire("addressableManager", bridgeObject.AddComponent<AddressableManager>());
            // The update message is set as three literal texts, one per language field, along with
            // the Text and Button objects the view shows.
            var view = Add<LauncherVersionView>("LauncherVersionView")
                .Wire("messageLanTw", "有新版本的啟動器，請下載更新")
                .Wire("messageLanEn", "A new launcher version is available, please update")
                .Wire("messageLanJp", "新しいランチャーがあります。更新してください")
                .Wire("message", Add<Text>("txtVersionMessage"))
                .Wire("code", Add<Text>("txtVersionCode"))
                .Wire("btn", Add<Button>("btnLauncherUpdate"));
            // IntroMain receives the bridge and the version view built above, so those two must be
            // created before it.
            Add<IntroMain>(nameof(IntroMain))
                .Wire("forceDebug", false)
                .Wire("addressableBridge", bridge)
                .Wire("messageView", view);
            // apiUrl is the same configUrl that Start resolved the catalog against.
            Add<GameConfigManager>(nameof(GameConfigManager)).Wire("apiUrl", configUrl);
            Add<LoadingSceneManager>(nameof(LoadingSceneManager));
            Add<MainThreadDispatcher>(nameof(MainThreadDispatcher));
            BuildDialogs();
        }

        private static void BuildDialogs()
        {
            // DialogManager's transform is the parent of every dialog object below, and its
            // GameObject also takes the Canvas at the end.
            var manager = Add<DialogManager>(nameof(DialogManager));
            var root = manager.transform;
            var pop = Add<PopHandler>(nameof(PopHandler), root)
                .Wire("view", Add<PopView>(nameof(PopView), root).Wire("txtMessage", Add<Text>("txtPopMessage", root)));
            var dialog3 = Add<DialogView3>(nameof(DialogView3), root)
                .Wire("btnConfirm", Add<Button>("btnConfirm", root))
                .Wire("btnCancel", Add<Button>("btnCancel", root));
            // The array order sets each view's id in the loop below: DialogView1 gets EViewId 1,
            // DialogView2 gets 2 and DialogView3 gets 3. Reordering the array changes which view
            // answers to which id.
            var views = new Launcher.Scripts.DialogSystem.Dialog.Views.Base.DialogView[]
            {
                Add<DialogView1>(nameof(DialogView1), root),
                Add<DialogView2>(nameof(DialogView2), root).Wire("btnConfirm", Add<Button>("btnDialog2Confirm", root)),
                dialog3
            };
            for (var i = 0; i < views.Length; i++)
            {
                // Each view also gets its own message Text, named by position: txtDialog1Message,
                // txtDialog2Message and txtDialog3Message.
                views[i].Wire("viewId", (DialogHandler.EViewId)(i + 1)).Wire("txtMessage", Add<Text>($"txtDialog{i + 1}Message", root));
            }

            manager.Wire("popHandler", pop)
                .Wire("dialogHandler", Add<DialogHandler>(nameof(DialogHandler), root).Wire("views", views))
                .Wire("canvas", manager.gameObject.AddComponent<Canvas>());
        }

        public static void BuildPreload()
        {
            // The progress widgets are made first so the download handler can be given them, and
            // PreloadMain in turn is given the handler.
            var progress = Add<UILoadingProgress>(nameof(UILoadingProgress))
                .Wire("txtDownloadSize", Add<TextMeshProUGUI>("txtDownloadSize"))
                .Wire("txtDownloadProgress", Add<TextMeshProUGUI>("txtDownloadProgress"))
                .Wire("downloadProgressSlider", Add<Slider>("sldDownloadProgress"));
            Add<PreloadMain>(nameof(PreloadMain))
                .Wire("downloadAssetHandler", Add<DownloadAssetHandler>(nameof(DownloadAssetHandler)).Wire("loadingProgress", progress));
        }

        public static void BuildLobby()
        {
            Add<LobbyMain>(nameof(LobbyMain)).Wire("btnSetting", Add<Button>("btnSetting"));

            var window = Add<LobbyGUIWindow>(nameof(LobbyGUIWindow));
            // Panel objects are named after the EPanel members (LaunchPadPanel, NewsPanel), and
            // those names become the keys in the window's StringUIPanelDict below. An object's
            // name and its enum member must therefore stay equal.
            var launchPad = Add<LaunchPadHandler>(nameof(LobbyGUIMain.EPanel.LaunchPadPanel), window.transform);
            var news = Add<NewsHandler>(nameof(LobbyGUIMain.EPanel.NewsPanel), window.transform)
                .Wire("btnClose", Add<Button>("btnCloseNews"));
            // The dictionary is taken from the window's own GameObject, and both panels are added
            // under their GameObject names.
            var panels = window.GetComponent<StringUIPanelDict>();
            panels.Add(launchPad.name, launchPad);
            panels.Add(news.name, news);
            Add<LobbyGUIMain>(nameof(LobbyGUIMain)).Wire("window", window);

            var pad = launchPad.transform;
            // The download and update buttons both carry EPodFSMState.Downloadable, and the play
            // button carries Play. The running and downloading states are separate components, and
            // the downloading one has its own progress image and text.
            var buttons = Add<PodLaunchBtnStateHandler>(nameof(PodLaunchBtnStateHandler), pad)
                .Wire("btnDownload", Add<PodStaticButtonState>("btnDownload", pad).Wire("state", EPodFSMState.Downloadable))
                .Wire("btnPlay", Add<PodStaticButtonState>("btnPlay", pad).Wire("state", EPodFSMState.Play))
                .Wire("btnUpdate", Add<PodStaticButtonState>("btnUpdate", pad).Wire("state", EPodFSMState.Downloadable))
                .Wire("goRunning", Add<PodStaticNoneState>("goRunning", pad))
                .Wire("podStaticDownloadingState", Add<PodStaticDownloadingState>("goDownloading", pad)
                    .Wire("progressBar", Add<Image>("imgDownloadProgress", pad))
                    .Wire("progressText", Add<TextMeshProUGUI>("txtDownloadingProgress", pad)));

            // Templates is deactivated before the template is added under it, so the template Pod
            // is inactive in the hierarchy while it serves as a pattern.
            var templates = new GameObject("Templates");
            templates.SetActive(false);
            var template = Add<Pod>("PodTemplate", templates.transform);
            template.Wire("txtGameName", Add<Text>("txtGameName", template.transform));
            // podParent is a new root object, PodList, not a child of the launch pad.
            var podHandler = Add<PodHandler>(nameof(PodHandler), pad)
                .Wire("podTemplate", template)
                .Wire("podParent", new GameObject("PodList").transform);

            var content = new GameObject("RepositoryContent");
            // One Image per app config is made under RepositoryContent and named by its
            // podBannerPath; with no apps, the content object stays empty.
            foreach (var app in GameConfigManager.Instance.GetAppsConfig())
            {
                // The placeholder is a 1×1 texture with a sprite covering all of it and its pivot
                // at the bottom-left corner (0, 0). The sprite is also named after the banner
                // path.
                var placeholder = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0, 0));
                placeholder.name = app.podBannerPath;
                Add<Image>(app.podBannerPath, content.transform).Wire("m_Sprite", placeholder);
            }

            // The launch pad is wired last, once its button handler, pod handler, banner view and
            // repository all exist.
            launchPad.Wire("podLaunchBtnStateHandler", buttons)
                .Wire("podHandler", podHandler)
                .Wire("bannerView", Add<PodBannerView>(nameof(PodBannerView)).Wire("imgBanner", Add<Image>("imgBanner")))
                .Wire("repository", Add<Repository>(nameof(Repository)).Wire("content", content));
        }

        public static void BuildSetting()
        {
            var view = Add<GameResolutionView>(nameof(GameResolutionView))
                .Wire("fullScreenToggle", Add<Toggle>("tglFullScreen"))
                .Wire("resolutionDropdown", Add<TMP_Dropdown>("ddResolution"));
            Add<SettingMain>(nameof(SettingMain))
                .Wire("btnClose", Add<Button>("btnCloseSetting"))
                .Wire("gameResolutionView", view);
        }

        /// <summary>
        /// Creates a new GameObject with the given name and one component T, and returns that
        /// component. Every call makes a separate object, even when names are equal.
        /// </summary>
        private static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // With worldPositionStays false the new object keeps its local transform as created; a
            // null parent leaves the object at the scene root.
            go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }
    }
}
