/*
 * Exercises the launcher's and the library's parts the way a caller uses them: each xUnit test
 * builds its objects, drives them and asserts what a caller can see. Most tests open a disposable
 * World, register and load scenes and advance frames through Player, and wait with World.Until or
 * Player.RunUntil. They serve files from world.Cdn and set serialized private fields with Wire.
 * Tests that load through the bridge call StartBridge first, which loads the catalog and points
 * the HostingServicePort placeholder at the Cdn. The private classes at the end are caller-side
 * helpers: a Countdown wrapper, FSM states, a fake socket and a lobby GUI with one controller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Fenranor.Components.Widget.Banner;
using Fenranor.CUI.Exceptions;
using Fenranor.CUI.Views;
using Fenranor.CUI.Widget;
using Fenranor.Infrastructure.Addressable;
using Fenranor.Infrastructure.Collection;
using Fenranor.Infrastructure.Collections.Dictionaries.Modules;
using Fenranor.Infrastructure.Event;
using Fenranor.Infrastructure.Exceptions;
using Fenranor.Infrastructure.FSM;
using Fenranor.Infrastructure.FSM.State;
using Fenranor.Infrastructure.Net;
using Fenranor.Infrastructure.Parser.Tiled;
using Fenranor.Infrastructure.Schedule;
using Fenranor.Infrastructure.Schedule.Jobs;
using Fenranor.Infrastructure.SceneManagement;
using Fenranor.Infrastructure.SensitiveWord;
using Fenranor.Infrastructure.UI;
using Fenranor.Infrastructure.Utils;
using Launcher.Scripts.DialogSystem.Bubble.Controllers;
using Launcher.Scripts.DialogSystem.Bubble.Views;
using Launcher.Scripts.Domain.Lobby;
using Launcher.Scripts.Domain.Lobby.Base;
using Launcher.Scripts.Domain.Lobby.Base.Controller;
using Launcher.Scripts.Saving;
using Launcher.Utils;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Bridge = Fenranor.AddressableBridge.AddressableBridge;
using Downloader = Fenranor.Infrastructure.WebDownloader.WebDownloader;
using LauncherButtonScaling = Launcher.Scripts.Component.ButtonScaling;
using RepositoryHider = Launcher.Scripts.Component.RepositoryHider;
using WidgetButtonScaling = Fenranor.Components.Widget.ButtonScaling;

namespace Launcher.Tests
{
    /// <summary>The parts offered to callers, each used as a caller would use it.</summary>
    public class PartsTests
    {
        /// <summary>
        /// The layer's CSV holds two rows of three gids. The last one, 2147483750, is 2^31 + 102:
        /// gid 102 with the top bit set, which Tiled uses as a flip flag. By the firstgid values,
        /// gids 1 to 100 fall in floor.tsx and 101 upwards fall in wall.tsx.
        /// </summary>
        private const string MapXml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<map version=""1.2"" width=""3"" height=""2"">
 <tileset firstgid=""1"" source=""../floor.tsx""/>
 <tileset firstgid=""101"" source=""../wall.tsx""/>
 <layer name=""ground"" width=""3"" height=""2"">
  <data encoding=""csv"">
1,2,3,
101,0,2147483750
</data>
 </layer>
</map>";

        /// <summary>
        /// Tile 1 carries an int, a string and an untyped property; the tests expect the untyped
        /// one to read back as a string.
        /// </summary>
        private const string WallTsx = @"<tileset name=""wall"">
 <tile id=""0""/>
 <tile id=""1""><properties><property name=""hp"" type=""int"" value=""30""/><property name=""kind"" type=""string"" value=""stone""/><property name=""tint"" value=""grey""/></properties></tile>
</tileset>";

        /// <summary>
        /// This is where UIWindow and panel controllers are expected to park a hidden panel's
        /// localPosition; a shown panel sits at Vector3.zero instead.
        /// </summary>
        private static readonly Vector3 Hidden = Constants.HidePosition;

        /// <summary>
        /// Sensitive words come one per line, and both CRLF and LF breaks are expected to split
        /// them. Matching ignores case, so BAD becomes three stars and evil becomes four, one per
        /// letter.
        /// </summary>
        [Fact]
        public void SensitiveWordsAreReplaced()
        {
            var handler = new SensitiveWordHandler();
            handler.Parse(SensitiveWordHandler.EType.Sensitive, "bad\r\nevil\n");

            Assert.Equal("A *** and **** day", handler.Replace("A BAD and evil day"));
            Assert.True(handler.ContainSensitiveWord("so Evil"));
            Assert.False(handler.ContainSensitiveWord("a good day"));
        }

        /// <summary>
        /// Significant words shield any sensitive word inside them, so bad in badminton and ass in
        /// class stay as they are. A long match gets at most four stars: verybadword (11 letters)
        /// becomes ****, also when a letter comes right before it, as in xverybadword.
        /// </summary>
        [Fact]
        public void SignificantWordsAreExemptAndReplaceMaxLimitsTheMask()
        {
            var handler = new SensitiveWordHandler();
            handler.Parse(SensitiveWordHandler.EType.Sensitive, "bad\nass\nverybadword");
            handler.Parse(SensitiveWordHandler.EType.Significant, "badminton\nclass");

            Assert.Equal("badminton class", handler.Replace("badminton class"));
            Assert.False(handler.ContainSensitiveWord("badminton class"));
            Assert.Equal("a ****!", handler.Replace("a verybadword!"));
            Assert.Equal("x****", handler.Replace("xverybadword"));
        }

        [Fact]
        public void TiledMaps()
        {
            using var world = new World();
            // The file sits at the path the bridge is expected to request for the folder and name
            // given to LoadAssetAsync below.
            world.Cdn.Set("addressables/StandaloneOSX/battle-maps/1_1_1.tmx.xml", MapXml);
            var bridge = StartBridge(world);
            TextAsset map = null;

            bridge.LoadAssetAsync<TextAsset>("battle-maps/", "1_1_1.tmx.xml", asset => map = asset);

            Assert.True(World.Until(() => map != null));
            var parser = new TiledParser();
            parser.Parse(map);
            // GetTile(1, 2) is expected to give the last CSV cell: 2147483750 loses its flip bit
            // and reads as gid 102.
            var tile = parser.GetTmxLayers()["ground"].GetTile(1, 2);
            Assert.Equal(102, tile.Gid);
            // 102 lies above wall's firstgid of 101, so the wall tileset is found; its Source has
            // dropped the ../ prefix the map gives it.
            var tileSet = parser.FindTmxTileSetGid(tile.Gid);
            Assert.Equal("wall.tsx", tileSet.Source);
            // Index 1 is the second tileset in map order, wall. The parsed TSX is therefore
            // expected to fill the same object that tileSet already refers to.
            parser.ParseTmxTsxTileSet(1, new TextAsset(WallTsx));
            // The local tile id is the gid minus firstgid: 102 - 101 = 1, the tile with
            // properties. The props come back in document order.
            var props = tileSet.GetTsxTileById(tile.Gid - tileSet.FirstGid).GetTsxTileGroup().GetTileProps();
            Assert.Equal(30, props[0].GetValue<int>());
            Assert.Equal("stone", props[1].GetValue<string>());
            Assert.Equal("grey", props[2].GetValue<string>());
        }

        /// <summary>
        /// A gid belongs to the tileset with the greatest firstgid not above it, with no upper
        /// bound. So 100 still maps to floor, and 101 and 999 both map to wall.
        /// </summary>
        [Fact]
        public void FindTmxTileSetGidAcrossTwoTileSets()
        {
            using var world = new World();
            var parser = new TiledParser();
            parser.Parse(new TextAsset(MapXml));

            Assert.Equal("floor.tsx", parser.FindTmxTileSetGid(1).Source);
            Assert.Equal("floor.tsx", parser.FindTmxTileSetGid(100).Source);
            Assert.Equal("wall.tsx", parser.FindTmxTileSetGid(101).Source);
            Assert.Equal("wall.tsx", parser.FindTmxTileSetGid(999).Source);
        }

        /// <summary>
        /// In .NET, th-TH's default calendar is the Thai Buddhist one. Switching to it checks that
        /// parsing, the day comparisons and the timestamp format do not follow the current culture.
        /// The previous culture is restored in finally so later tests see it unchanged.
        /// </summary>
        [Fact]
        public void ServerDateTimeAnswersFromTheServersClock()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                ServerDateTime.Initialize("2024-03-10 12:00:00");

                Assert.Equal(new DateTime(2024, 3, 10, 12, 0, 0), ServerDateTime.Now());
                // Subtract gives the server's now minus its argument: 12:00 - 11:30 = 30 minutes.
                Assert.Equal(TimeSpan.FromMinutes(30), ServerDateTime.Subtract("2024-03-10 11:30:00"));
                // The day checks compare calendar dates, so 23:59:59 on the 10th is today,
                // 23:59:59 on the 9th is yesterday and midnight on the 11th is tomorrow.
                Assert.True(ServerDateTime.IsToday("2024-03-10 23:59:59"));
                Assert.True(ServerDateTime.IsYesterday("2024-03-09 23:59:59"));
                Assert.True(ServerDateTime.IsTomorrow("2024-03-11 00:00:00"));
                // The timestamp is month-day-year without leading zeros, then 24-hour time. It
                // keeps the Gregorian year 2024 despite the Thai culture set above.
                Assert.Equal("3-10-2024 12:00:00", ServerDateTime.TimestampStringFormat());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Before Initialize, every query throws ServerDateTimeException. Initialize itself rejects
        /// a string without the dash-separated date and time used above, with FormatException.
        /// xUnit runs the tests of one class one at a time, so resetting the static flag does not
        /// race the test above.
        /// </summary>
        [Fact]
        public void ServerDateTimeUsedBeforeInitializeThrows()
        {
            // As at the program's start: nothing initialized yet (the class is static, another test may have done it).
            typeof(ServerDateTime).GetField("_isActive", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

            Assert.Throws<ServerDateTimeException>(() => ServerDateTime.Now());
            Assert.Throws<ServerDateTimeException>(() => ServerDateTime.IsToday(DateTime.Now));
            Assert.Throws<FormatException>(() => ServerDateTime.Initialize("2024/03/10"));
            Assert.Throws<ServerDateTimeException>(() => ServerDateTime.Subtract(DateTime.Now));
        }

        /// <summary>
        /// maxBytes counts UTF-8 bytes. Once the space is filtered out, abc takes 3 and 中 takes 3,
        /// which reaches 6, so 文 is dropped and 0 bytes are reported left. The first report is the
        /// empty field with all 6 bytes left.
        /// </summary>
        [Fact]
        public void EmailValidatorAndCustomInputField()
        {
            using var world = new World();
            var go = new GameObject("inputEmail");
            var input = go.AddComponent<InputField>();
            input.textComponent = new GameObject("txtEmail").AddComponent<Text>();
            var field = go.AddComponent<FNCustomInputField>()
                .Wire("input", input).Wire("maxBytes", 6).Wire("filterWhiteSpace", true).Wire("sync", true);
            var reports = new List<(string, int)>();
            field.ContentChangedAction = (content, left) => reports.Add((content, left));
            Player.Step(0.02f);

            input.Append("ab c中文");

            Assert.Equal("abc中", field.GetMessage());
            Assert.Equal(("", 6), reports[0]);
            Assert.Equal(("abc中", 0), reports[^1]);
            // With abcd at 4 bytes, one more 中 would make 7, so the whole append is refused.
            field.SetMessage("abcd");
            input.Append("中");
            Assert.Equal("abcd", field.GetMessage());
            // Setting the text component and then deactivating the input is expected to pull that
            // text into the field's message.
            input.textComponent.text = "abc";
            input.DeactivateInputField();
            Assert.Equal("abc", field.GetMessage());
            // ValidateEmail is expected to require a dot in the domain, so kalo@mail fails.
            // Domains with several parts or a longer last part pass.
            input.contentType = InputField.ContentType.EmailAddress;
            field.SetMessage("kalo@mail");
            Assert.False(field.ValidateEmail());
            field.SetMessage("kalo.z@mail.com.tw");
            Assert.True(field.ValidateEmail());
            field.SetMessage("kalo@zalrora.info");
            Assert.True(field.ValidateEmail());
            Assert.True(EmailValidator.Validate("saba_1@zalrora.com"));
            Assert.True(EmailValidator.Validate("kalo@zalrora.games"));
            Assert.False(EmailValidator.Validate("saba@@zalrora.com"));
        }

        /// <summary>
        /// Sizes use 1024-based units and two decimals. 1536 / 1024 = 1.50 KB, 2 &lt;&lt; 30 is two
        /// times 2^30 and so 2.00 GB, and 5 &lt;&lt; 38 = 1.25 × 2^40 gives 1.25 TB.
        /// </summary>
        [Fact]
        public void HttpDataConverterFormatsSizes()
        {
            Assert.Equal("1.50 KB", HttpDataConverter.ConvertBytesToKilobytesString(1536));
            Assert.Equal("2.00 GB", HttpDataConverter.ConvertBytesToGigabytesString(2L << 30));
            Assert.Equal("1.25 TB", HttpDataConverter.ConvertBytesToTerabytesString(5L << 38));
        }

        /// <summary>
        /// Walk lasts two updates. The steps entry starts at 0, so Enter logs walk 0 and each
        /// update adds one. After the second update the state finishes, logs walk done and stops
        /// the machine with steps at 2. The later ChangeState enters Talk, which sees that 2.
        /// </summary>
        [Fact]
        public void GenericFsmStatesShareTheBlackboard()
        {
            var robot = new Robot();
            var fsm = new RobotFsm();
            fsm.Init(robot);

            fsm.ChangeState(Move.Walk);
            Assert.True(fsm.Running);
            fsm.DoUpdate(0.1f);
            fsm.DoUpdate(0.1f);

            Assert.False(fsm.Running);
            Assert.Equal(2, fsm.GetBlackboard<int>("steps"));
            fsm.ChangeState(Move.Talk);
            Assert.Equal(new[] { "walk 0", "walk done", "talk 2" }, robot.Log);
        }

        /// <summary>
        /// Append queues states, and the first becomes current at once. Steps run 0→2 in Walk, 2→3
        /// in Talk and 3→4 in Rest, which is why talk and rest report 2 and 3. The whole queue uses
        /// four of the at most ten updates.
        /// </summary>
        [Fact]
        public void FsmAppendQueueRunsStatesInOrder()
        {
            var robot = new Robot();
            var fsm = new RobotFsm();
            fsm.Init(robot);

            fsm.Append(Move.Walk);
            fsm.Append(Move.Talk);
            fsm.Append(Move.Rest);
            Assert.Equal(Move.Walk, fsm.CurrentStateName);
            for (var i = 0; i < 10 && fsm.Running; i++) fsm.DoUpdate(0.1f);

            Assert.False(fsm.Running);
            Assert.Equal(new[] { "walk 0", "walk done", "talk 2", "talk done", "rest 3", "rest done" }, robot.Log);
        }

        /// <summary>
        /// Listeners run in the order they were added, and an event with no listeners is ignored.
        /// During a dispatch a listener may remove itself and add another. The one added does not
        /// run until the next dispatch, so the last two dispatches log second, then second and
        /// first.
        /// </summary>
        [Fact]
        public void EventDispatcherReachesItsListeners()
        {
            var dispatcher = new EventDispatcher();
            var got = new List<string>();
            Action<EventBase> first = e => got.Add("first " + e.EventName);
            Action<EventBase> second = e => got.Add("second " + e.EventName);
            dispatcher.AddEventListener("podSelected", first);
            dispatcher.AddEventListener("podSelected", second);

            dispatcher.Dispatch(new EventBase("podSelected"));
            dispatcher.Dispatch(new EventBase("nobodyListens"));
            dispatcher.RemoveEventListener("podSelected", first);
            dispatcher.Dispatch(new EventBase("podSelected"));
            Action<EventBase> once = null;
            once = e =>
            {
                dispatcher.RemoveEventListener("podSelected", once);
                dispatcher.AddEventListener("podSelected", first);
            };
            dispatcher.AddEventListener("podSelected", once);
            dispatcher.Dispatch(new EventBase("podSelected"));
            dispatcher.Dispatch(new EventBase("podSelected"));

            Assert.Equal(new[] { "first podSelected", "second podSelected", "second podSelected", "second podSelected", "second podSelected", "first podSelected" }, got);
        }

        /// <summary>
        /// The test never adds a StringUIPanelDict or a Canvas, so UIWindow is expected to bring
        /// both. Change("Bag", false) shows Bag at Vector3.zero and parks Shop at Hidden, raising
        /// each panel's open or close event. HideAll parks every panel, and Hide disables the
        /// window's Canvas.
        /// </summary>
        [Fact]
        public void SerializableDictionaryWithUIWindow()
        {
            using var world = new World();
            UIWindow window = null;
            Panel shop = null, bag = null;
            Player.RegisterScene("Shop", () =>
            {
                window = new GameObject("Window").AddComponent<UIWindow>();
                shop = Child<Panel>("ShopPanel", window.transform);
                bag = Child<Panel>("BagPanel", window.transform);
                window.GetComponent<StringUIPanelDict>().Add("Shop", shop);
                window.GetComponent<StringUIPanelDict>().Add("Bag", bag);
            });
            Player.LoadScene("Shop", LoadSceneMode.Single);
            var events = new List<string>();
            // These handlers are added after the scene has loaded, once the Panels have run
            // DoAwake.
            bag.OpenRequested += _ => events.Add("bag opened");
            shop.CloseRequested += _ => events.Add("shop closed");

            window.Change("Bag", false);

            Assert.Equal(Vector3.zero, bag.transform.localPosition);
            Assert.Equal(Hidden, shop.transform.localPosition);
            Assert.Contains("bag opened", events);
            Assert.Contains("shop closed", events);
            Assert.Same(shop, window.Find<Panel>("Shop"));
            window.HideAll();
            Assert.Equal(Hidden, bag.transform.localPosition);
            window.Hide();
            Assert.False(window.GetComponent<Canvas>().enabled);
        }

        /// <summary>
        /// Setting through the indexer overwrites an existing key and adds a missing one. Reading a
        /// missing key throws SerializableDictionaryException, and so does Find after Remove;
        /// neither returns a default.
        /// </summary>
        [Fact]
        public void SerializableDictionaryMissingKeyThrows()
        {
            using var world = new World();
            var prices = new GameObject("prices").AddComponent<StringIntDictionary>();
            prices.Add("sword", 10);
            prices["sword"] = 12;

            Assert.Equal(12, prices["sword"]);
            Assert.Throws<SerializableDictionaryException>(() => prices["shield"]);
            prices["shield"] = 5;
            Assert.Equal(5, prices["shield"]);
            Assert.True(prices.Remove("sword"));
            Assert.Throws<SerializableDictionaryException>(() => prices.Find("sword"));
        }

        /// <summary>
        /// eType picks how hiding works. With 1 the GameObject is deactivated, and with 3 its
        /// Canvas is disabled. With 3 and no Canvas, both Show and Hide throw FenranorCUIException.
        /// </summary>
        [Fact]
        public void UIDisplaySwitcherModesAndCanvasModeWithoutCanvasThrows()
        {
            using var world = new World();
            UIDisplaySwitcher Switcher(string name, int eType) => new GameObject(name).AddComponent<UIDisplaySwitcher>().Wire("eType", eType);
            var hide = Switcher("hide", 1);
            var withCanvas = Switcher("withCanvas", 3);
            var canvas = withCanvas.gameObject.AddComponent<Canvas>();
            var bare = Switcher("bare", 3);

            hide.Hide(false);
            withCanvas.Hide(false);

            Assert.False(hide.gameObject.activeSelf);
            Assert.False(canvas.enabled);
            Assert.Throws<FenranorCUIException>(() => bare.Show(false));
            Assert.Throws<FenranorCUIException>(() => bare.Hide(false));
        }

        /// <summary>
        /// b is registered from inside a's first tick, which checks that the manager accepts a job
        /// while it is ticking. c is unregistered after about 1.5 s and must then neither complete
        /// nor keep running. a and b each complete once, with ticks that sum to their length.
        /// </summary>
        [Fact]
        public void TimerScheduleManagerTicksJobsWithRealSeconds()
        {
            using var world = new World();
            var manager = new GameObject("TimerScheduleManager").AddComponent<TimerScheduleManager>();
            var a = new Countdown(2);
            var b = new Countdown(3);
            var c = new Countdown(10);
            a.Job.TickAction += _ =>
            {
                if (a.Ticks.Count == 1) b.RegisterTo(manager);
            };

            a.RegisterTo(manager);
            c.RegisterTo(manager);
            // The second argument is a time limit in seconds, and the result tells whether the
            // condition was met within it.
            Assert.True(Player.RunUntil(() => b.Clock.Elapsed.TotalSeconds > 1.5, 10));
            manager.Unregister(c.Job);

            Assert.True(Player.RunUntil(() => a.Completed > 0 && b.Completed > 0, 10));
            a.AssertCompletedIn(2);
            b.AssertCompletedIn(3);
            Assert.Equal(0, c.Completed);
            Assert.False(c.Job.Running);
        }

        /// <summary>
        /// Time that passed before registration must not count: after 2.5 idle seconds, the first
        /// tick is still 0 or 1. Once the job completes it stops running, and 1.2 more seconds add
        /// no tick and no second completion.
        /// </summary>
        [Fact]
        public void CountdownReachingZeroRaisesCompleted()
        {
            using var world = new World();
            var manager = new GameObject("TimerScheduleManager").AddComponent<TimerScheduleManager>();
            var d = new Countdown(4);
            // A condition that never holds just lets 2.5 s of frames pass.
            Player.RunUntil(() => false, 2.5f);

            d.RegisterTo(manager);

            Assert.True(Player.RunUntil(() => d.Ticks.Count > 0, 10));
            Assert.InRange(d.Ticks[0], 0, 1);
            Assert.True(Player.RunUntil(() => d.Completed > 0, 10));
            Assert.False(d.Job.Running);
            Player.RunUntil(() => false, 1.2f);
            d.AssertCompletedIn(4);
        }

        /// <summary>
        /// If the countdown followed the capped game time, six waits of about 1.2 s each would take
        /// 7.2 s. The 6.8 s bound shows it keeps to real seconds instead.
        /// </summary>
        [Fact]
        public void CountdownKeepsToTheClockWhenEachWaitRunsLong()
        {
            using var world = new World();
            var manager = new GameObject("TimerScheduleManager").AddComponent<TimerScheduleManager>();
            var e = new Countdown(6);
            e.RegisterTo(manager);

            // Frames 0.3 s apart, of at most 0.25 s of game time each: every one-second wait lasts about 1.2 s.
            Assert.True(Player.RunUntil(() =>
            {
                System.Threading.Thread.Sleep(300);
                return e.Completed > 0;
            }, 12));
            e.AssertCompletedIn(6);
            Assert.True(e.CompletedAfter < 6.8, $"completed after {e.CompletedAfter:0.0} s");
        }

        /// <summary>
        /// The first action runs as soon as it is enqueued. Each later action waits for an Update,
        /// and OnDone has fired after the last by the second Update. The bubble moves its view
        /// linearly over the given seconds, so after half of 1 s it is at y = 50 of 100. At the end
        /// the view is back at Vector3.zero and Completed has fired once.
        /// </summary>
        [Fact]
        public void MessageQueueSystemAndBubbleViewController()
        {
            using var world = new World();
            var log = new List<string>();
            var queue = new MessageQueueSystem { OnDone = () => log.Add("done") };
            queue.Enqueue(() => log.Add("a"));
            queue.Enqueue(() => log.Add("b"));
            Assert.Equal(new[] { "a" }, log);
            queue.Update();
            queue.Update();
            Assert.Equal(new[] { "a", "b", "done" }, log);

            var view = new GameObject("PopView").AddComponent<PopView>().Wire("txtMessage", new GameObject("txtPopMessage").AddComponent<Text>());
            var bubble = new BubbleViewController(view);
            var completed = 0;
            bubble.Completed = () => completed++;
            bubble.Play("下載完成", Vector3.zero, new Vector3(0, 100, 0), 1f);
            Assert.Equal("下載完成", World.Shown("txtPopMessage"));
            Player.Step(0.5f);
            bubble.Update();
            Assert.Equal(new Vector3(0, 50, 0), view.transform.localPosition);
            Player.Step(0.5f);
            bubble.Update();
            Assert.Equal(Vector3.zero, view.transform.localPosition);
            Assert.Equal(1, completed);
        }

        /// <summary>
        /// FakeSocket holds its events until it is pumped, so the callbacks fire only when
        /// layer.Update drives it. Connect yields connected, login and the news:3 extension
        /// message, and Disconnect yields lost. After Destroy, a new Connect and Update add
        /// nothing.
        /// </summary>
        [Fact]
        public void SocketLayerOverACallersSocket()
        {
            var socket = new FakeSocket();
            var layer = new SocketLayer(socket);
            var got = new List<string>();
            layer.onConnected = () => got.Add("connected");
            layer.onLoginSuccessful = () => got.Add("login");
            layer.onLoseConnecting = () => got.Add("lost");
            layer.onExtensionHandler = (command, data) => got.Add($"{command}:{data}");

            layer.Connect();
            layer.Update();
            layer.Disconnect();
            layer.Update();
            layer.Destroy();
            layer.Connect();
            layer.Update();

            Assert.Equal(new[] { "connected", "login", "news:3", "lost" }, got);
        }

        /// <summary>
        /// Only a 24-byte PNG header is served for banner.png. The expected 64 by 32 rect shows
        /// that the sprite's size comes from that header alone.
        /// </summary>
        [Fact]
        public void WebDownloaderTextAndSprite()
        {
            using var world = new World();
            world.Cdn.Set("banner.png", new byte[]
            {
                0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32
            });
            var downloader = new Downloader(new GameObject("Downloader").AddComponent<Host>());
            string news = null;
            Sprite banner = null;

            // news.txt is never set in this test, so the World's Cdn is expected to serve it
            // already.
            downloader.Download(world.Cdn.Url("addressables/StandaloneOSX/lobby/news.txt"), (string text) => news = text);
            downloader.Download(world.Cdn.Url("banner.png"), (Sprite sprite) => banner = sprite);

            Assert.True(World.Until(() => news != null && banner != null));
            Assert.Equal("最新消息", news);
            Assert.Equal((64f, 32f), (banner.rect.width, banner.rect.height));
            news = null;
            banner = null;
            // For missing files neither callback is called, even after a second of frames, so both
            // values stay null.
            downloader.Download(world.Cdn.Url("missing.txt"), (string text) => news = text);
            downloader.Download(world.Cdn.Url("missing.png"), (Sprite sprite) => banner = sprite);
            Player.RunUntil(() => false, 1);
            Assert.Null(news);
            Assert.Null(banner);
        }

        /// <summary>
        /// An additive Load raises progress up to 1 and then LoadSceneCompletedAction with the
        /// scene name. The scene's root stays active until Unload, which raises UnloadSceneAction.
        /// </summary>
        [Fact]
        public void LoadingSceneManagerLoadsAndUnloadsAScene()
        {
            using var world = new World();
            var bridge = StartBridge(world);
            var scenes = LoadingSceneManager.Instance;
            scenes.Init(bridge);
            Player.RegisterScene("Arena", () => new GameObject("ArenaRoot"));
            var log = new List<string>();
            var progress = 0f;
            scenes.LoadingProgressAction += p => progress = p;
            scenes.LoadSceneCompletedAction += s => log.Add("loaded " + s);
            scenes.UnloadSceneAction += s => log.Add("unloaded " + s);

            scenes.Load("Arena", LoadSceneMode.Additive);
            Assert.True(World.Until(() => log.Count == 1));
            Assert.True(World.Active("ArenaRoot"));
            Assert.Equal(1f, progress);
            scenes.Unload("Arena");

            Assert.True(World.Until(() => log.Count == 2));
            Assert.False(World.Active("ArenaRoot"));
            Assert.Equal(new[] { "loaded Arena", "unloaded Arena" }, log);
        }

        /// <summary>
        /// Load before Init throws LoadingSceneException. A second Load while the first is still
        /// running is expected to wait rather than be dropped: both complete, in call order.
        /// </summary>
        [Fact]
        public void LoadingSceneManagerNeedsInitAndTakesOneLoadAtATime()
        {
            using var world = new World();
            var bridge = StartBridge(world);
            var scenes = LoadingSceneManager.Instance;
            Player.RegisterScene("Arena", () => new GameObject("ArenaRoot"));
            Player.RegisterScene("Shop", () => new GameObject("ShopRoot"));
            var loaded = new List<string>();
            scenes.LoadSceneCompletedAction += loaded.Add;

            Assert.Throws<LoadingSceneException>(() => scenes.Load("Arena", LoadSceneMode.Additive));
            scenes.Init(bridge);
            scenes.Load("Arena", LoadSceneMode.Additive);
            scenes.Load("Shop", LoadSceneMode.Additive);

            Assert.True(World.Until(() => loaded.Count == 2));
            Assert.Equal(new[] { "Arena", "Shop" }, loaded);
            Assert.True(World.Active("ArenaRoot") && World.Active("ShopRoot"));
        }

        /// <summary>
        /// UpdateCatalogs answers false while the served catalog is unchanged and true once it has
        /// changed. The follow-up wait calls it again and again until it answers false, which means
        /// the change has been taken in. The new entry uses the HostingServicePort placeholder that
        /// StartBridge maps to the Cdn.
        /// </summary>
        [Fact]
        public void AddressableBridgeInstantiatesAndUpdatesCatalogs()
        {
            using var world = new World();
            var bridge = StartBridge(world);
            GameObject made = null;
            bridge.GetComponent<AddressableManager>().InstanceAsync("default", go => made = go);
            Assert.True(World.Until(() => made != null));

            Assert.False(UpdateCatalogs(bridge));
            world.Cdn.Set("addressables/catalog.json", Cdn.Json(new
            {
                keys = new Dictionary<string, string[]> { ["lobby/banner.txt"] = new[] { "http://localhost/HostingServicePort/StandaloneOSX/lobby/banner.txt" } }
            }));
            Assert.True(UpdateCatalogs(bridge));
            Assert.True(World.Until(() => !UpdateCatalogs(bridge)));
        }

        /// <summary>
        /// SaveManager.Set is expected to write through PlayerPrefs under the same key, since all
        /// is read back with PlayerPrefs.GetString. TryGet returns false for a key that was never
        /// set. JsonHelper round-trips a top-level array and keeps its order.
        /// </summary>
        [Fact]
        public void SaveManagerJsonHelperAndUserSaving()
        {
            using var world = new World();

            SaveManager.Set("best", JsonUtility.ToJson(new Score { player = "kalo", points = 7 }));
            SaveManager.Set("all", JsonHelper.ToJson(new[] { new Score { player = "saba", points = 3 }, new Score { player = "kalo", points = 7 } }));

            Assert.True(SaveManager.TryGet<Score>("best", out var best));
            Assert.Equal(("kalo", 7), (best.player, best.points));
            Assert.False(SaveManager.TryGet<Score>("none", out _));
            var all = JsonHelper.FromJson<Score>(PlayerPrefs.GetString("all"));
            Assert.Equal(new[] { "saba", "kalo" }, Array.ConvertAll(all, s => s.player));
        }

        /// <summary>
        /// Pressing scales the launcher button to 0.8 and the widget button to 0.9. The widget also
        /// sets its image's raycast padding to minus half the width lost: 300 × (1 − 0.9) / 2 = 15,
        /// so −15, which in Unity enlarges the hit area on that side. Release eases both back
        /// within 0.3 s, and a button that is not interactable ignores the press.
        /// </summary>
        [Fact]
        public void WidgetButtonScalings()
        {
            using var world = new World();
            var plain = new GameObject("btnPlay").AddComponent<LauncherButtonScaling>();
            var wideObject = new GameObject("btnWide");
            ((RectTransform)wideObject.transform).sizeDelta = new Vector2(300, 100);
            var image = wideObject.AddComponent<Image>();
            var wide = wideObject.AddComponent<WidgetButtonScaling>();
            Player.Step(0.02f);
            var pointer = new PointerEventData();

            plain.OnPointerDown(pointer);
            wide.OnPointerDown(pointer);
            Assert.Equal(0.8f, plain.transform.localScale.x, 3);
            Assert.Equal(0.9f, wide.transform.localScale.x, 3);
            Assert.Equal(-15f, image.raycastPadding.x, 3);
            plain.OnPointerUp(pointer);
            wide.OnPointerUp(pointer);
            Frames(0.3f, 0.05f);

            Assert.Equal(Vector3.one, plain.transform.localScale);
            Assert.Equal(Vector3.one, wide.transform.localScale);
            Assert.Equal(0f, image.raycastPadding.x);
            wide.GetComponent<Button>().interactable = false;
            wide.OnPointerDown(pointer);
            Assert.Equal(Vector3.one, wide.transform.localScale);
        }

        /// <summary>
        /// With three pages, the positions are 0, 0.5 and 1. After 6 s the banner has moved one
        /// page. A drag released at 0.8 settles on the nearest page, 1, within 0.5 s, and after 6
        /// more seconds it wraps back to 0. A single page never moves.
        /// </summary>
        [Fact]
        public void WidgetBannerScrollsPages()
        {
            using var world = new World();
            var banner = new GameObject("Banner");
            var content = Child<RectTransform>("Content", banner.transform);
            for (var i = 0; i < 3; i++) Child<BannerView>("page" + i, content);
            var scroll = banner.AddComponent<ScrollRect>();
            scroll.content = content;
            var widget = banner.AddComponent<BannerWidget>().Wire("rect", scroll);
            Player.Step(0.1f);

            Frames(6f, 0.5f);
            Assert.Equal(0.5f, scroll.horizontalNormalizedPosition, 3);
            widget.OnPointerDown(new PointerEventData());
            scroll.horizontalNormalizedPosition = 0.8f;
            widget.OnPointerUp(new PointerEventData());
            Frames(0.5f, 0.5f);
            Assert.Equal(1f, scroll.horizontalNormalizedPosition, 3);
            Frames(6f, 0.5f);
            Assert.Equal(0f, scroll.horizontalNormalizedPosition, 3);
            var single = new GameObject("SingleBanner");
            var singleContent = Child<RectTransform>("Content", single.transform);
            Child<BannerView>("page0", singleContent);
            var singleScroll = single.AddComponent<ScrollRect>();
            singleScroll.content = singleContent;
            single.AddComponent<BannerWidget>().Wire("rect", singleScroll);
            Frames(1f, 0.5f);
            Assert.Equal(0f, singleScroll.horizontalNormalizedPosition);
        }

        /// <summary>
        /// Dragging moves the object with the pointer but keeps it 50 px inside the screen: a
        /// pointer at (5000, −40) gives (Screen.width − 50, 50). On release it slides to the side
        /// the pointer ended on, compared with where it was pressed, not to the nearer edge. A drag
        /// ending at x = 300 from 200 goes right, and one ending at 200 from 300 goes to x = 50; y
        /// is kept.
        /// </summary>
        [Fact]
        public void WidgetSnapToGrid()
        {
            using var world = new World();
            var go = new GameObject("snap");
            var snap = go.AddComponent<FNSnapToGrid>().Wire("interactiveArea", (RectTransform)go.transform);
            Player.Step(0.02f);
            var right = Screen.width - 50f;

            snap.OnPointerDown(new PointerEventData { position = new Vector2(200, 200) });
            snap.OnPointerMove(new PointerEventData { position = new Vector2(5000, -40) });
            Assert.Equal(new Vector3(right, 50, 0), go.transform.position);
            snap.OnPointerMove(new PointerEventData { position = new Vector2(300, 220) });
            snap.OnPointerUp(new PointerEventData { position = new Vector2(300, 220) });
            Frames(8f, 0.02f);

            Assert.InRange(go.transform.position.x, right - 5, right + 5);
            Assert.Equal(220f, go.transform.position.y);
            snap.OnPointerDown(new PointerEventData { position = new Vector2(300, 220) });
            snap.OnPointerUp(new PointerEventData { position = new Vector2(200, 220) });
            Frames(8f, 0.1f);
            Assert.Equal(50f, go.transform.position.x, 2);
        }

        /// <summary>
        /// The hider disables its own Canvas. Get with false hands back the child itself, while Get
        /// with true returns a different object.
        /// </summary>
        [Fact]
        public void WidgetRepositoryHider()
        {
            using var world = new World();
            var hider = new GameObject("Repository").AddComponent<RepositoryHider>();
            var image = Child<Image>("banner_kalo", hider.transform);
            Player.Step(0.02f);

            var copy = hider.Get<Image>("banner_kalo", true);

            Assert.False(hider.GetComponent<Canvas>().enabled);
            Assert.Same(image, hider.Get<Image>("banner_kalo", false));
            Assert.NotSame(image, copy);
        }

        /// <summary>
        /// Loading the scene wakes NewsGUI, which builds its handler and its one controller. The
        /// controller's Awake and Start run in that order. Start's HTTP get ends in a NewsEvent
        /// whose listener logs the text. DoHide on the controller parks its panel at Hidden.
        /// </summary>
        [Fact]
        public void LobbyGUIBaseWakesAndStartsItsControllers()
        {
            using var world = new World();
            NewsGUI gui = null;
            UIPanel panel = null;
            Player.RegisterScene("News", () =>
            {
                var window = new GameObject("Window").AddComponent<UIWindow>();
                panel = Child<UIPanel>("NewsPanel", window.transform);
                window.GetComponent<StringUIPanelDict>().Add(panel.name, panel);
                gui = new GameObject("NewsGUI").AddComponent<NewsGUI>()
                    .Wire("window", window).Wire("panel", panel)
                    .Wire("newsUrl", world.Cdn.Url("addressables/StandaloneOSX/lobby/news.txt"));
            });

            Player.LoadScene("News", LoadSceneMode.Single);

            Assert.True(World.Until(() => gui.Log.Count == 3));
            Assert.Equal(new[] { "awake", "start", "最新消息" }, gui.Log);
            gui.GetController<NewsController>("news").DoHide(false);
            Assert.Equal(Hidden, panel.transform.localPosition);
        }

        // ---- what a caller writes around the parts ----

        private static Bridge StartBridge(World world)
        {
            // Builds the scene a caller would: the bridge wired to its AddressableManager, and a
            // LoadingSceneManager object that LoadingSceneManager.Instance is then expected to
            // find.
            Player.RegisterScene("Parts", () =>
            {
                var go = new GameObject("AddressableBridge");
                go.AddComponent<Bridge>().Wire("addressableManager", go.AddComponent<AddressableManager>());
                new GameObject(nameof(LoadingSceneManager)).AddComponent<LoadingSceneManager>();
            });
            Player.LoadScene("Parts", LoadSceneMode.Single);
            // Loads the content catalog from the Cdn and waits until that is done, before any
            // asset is asked for.
            var catalog = Addressables.LoadContentCatalogAsync(world.Cdn.Url("addressables/catalog.json"));
            Assert.True(World.Until(() => catalog.IsDone));
            // Maps the HostingServicePort placeholder in catalog URLs to the Cdn's addressables
            // folder.
            Bridge.Instance.SetCustomUrl("HostingServicePort", world.Cdn.Url("addressables"), ".json");
            return Bridge.Instance;
        }

        /// <summary>
        /// Turns the callback into a blocking call: the nullable stays null until the bridge
        /// answers, and World.Until waits for that answer.
        /// </summary>
        private static bool UpdateCatalogs(Bridge bridge)
        {
            bool? result = null;
            bridge.UpdateCatalogs(r => result = r);
            Assert.True(World.Until(() => result != null));
            return result.Value;
        }

        /// <summary>
        /// Steps frames of deltaTime until seconds are covered. The half-step margin keeps float
        /// drift from adding a frame. For Frames(0.3f, 0.05f) the loop stops once t passes 0.275,
        /// after 6 steps, whereas t &lt; 0.3 alone could take a seventh if the sum landed just
        /// under 0.3.
        /// </summary>
        private static void Frames(float seconds, float deltaTime)
        {
            for (var t = 0f; t < seconds - deltaTime / 2; t += deltaTime) Player.Step(deltaTime);
        }

        private static T Child<T>(string name, Transform parent) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // A new GameObject may already have T, as it has the RectTransform in the banner test,
            // so the existing component is returned instead of adding another.
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        /// <summary>A countdown as a caller keeps one: its ticks, when it completed, and when it was registered.</summary>
        private sealed class Countdown
        {
            public readonly CountdownScheduleJob Job;
            public readonly List<int> Ticks = new List<int>();
            public readonly Stopwatch Clock = new Stopwatch();
            /// <summary>
            /// This is −1 until the job completes, and after that the real seconds from RegisterTo
            /// to completion.
            /// </summary>
            public double CompletedAfter = -1;
            public int Completed;

            public Countdown(int seconds)
            {
                Job = new CountdownScheduleJob(seconds) { Running = true };
                Job.TickAction += Ticks.Add;
                Job.CompletedAction += _ =>
                {
                    Completed++;
                    CompletedAfter = Clock.Elapsed.TotalSeconds;
                };
            }

            public void RegisterTo(TimerScheduleManager manager)
            {
                // The stopwatch starts at registration, so CompletedAfter and b's Elapsed count
                // from then, not from construction.
                Clock.Start();
                manager.Register(Job);
            }

            public void AssertCompletedIn(int seconds)
            {
                Assert.Equal(1, Completed);
                // Each tick reports whole seconds, so the ticks of one run must add up to its
                // length.
                Assert.Equal(seconds, Ticks.Sum());
                // Only a lower bound is checked, and it lets completion come up to a second before
                // the nominal length.
                Assert.True(CompletedAfter >= seconds - 1, $"completed after {CompletedAfter:0.0} s");
            }
        }

        /// <summary>
        /// Public fields under [Serializable] are the shape JsonUtility serializes.
        /// </summary>
        [Serializable]
        private class Score
        {
            public string player;
            public int points;
        }

        /// <summary>
        /// This empty MonoBehaviour only serves as the downloader's host component.
        /// </summary>
        private sealed class Host : MonoBehaviour
        {
        }

        private sealed class Panel : UIPanel
        {
            /// <summary>
            /// Runs DoAwake from Unity's Awake, so these panels are set up when the scene loads,
            /// before the test adds its handlers.
            /// </summary>
            private void Awake() => DoAwake();
        }

        private enum Move
        {
            Walk,
            Talk,
            Rest
        }

        private sealed class Robot
        {
            public readonly List<string> Log = new List<string>();
        }

        /// <summary>
        /// Registers three Act states: Walk runs two updates, and Talk and Rest run one each.
        /// </summary>
        private sealed class RobotFsm : FSM<Move, Robot>
        {
            protected override void InitState()
            {
                Add(Move.Walk, new Act(this, "walk", 2));
                Add(Move.Talk, new Act(this, "talk", 1));
                Add(Move.Rest, new Act(this, "rest", 1));
            }
        }

        /// <summary>Walks a number of frames, one step on the blackboard each; says on entering how many steps were taken.</summary>
        private sealed class Act : FsmState<Robot>
        {
            private readonly RobotFsm _fsm;
            private readonly string _name;
            private readonly int _frames;
            private int _left;

            public Act(RobotFsm fsm, string name, int frames)
            {
                _fsm = fsm;
                _name = name;
                _frames = frames;
            }

            protected override void Enter()
            {
                // Reset on each Enter, so the same Act works again when a later ChangeState or the
                // queue enters it.
                _left = _frames;
                // A steps entry never set reads as 0, as the walk 0 line shows.
                Target.Log.Add($"{_name} {_fsm.GetBlackboard<int>("steps")}");
            }

            protected override void DoUpdate(float deltaTime)
            {
                _left--;
                _fsm.SetBlackboard("steps", _fsm.GetBlackboard<int>("steps") + 1);
            }

            /// <summary>
            /// With two frames, this becomes true after the second DoUpdate.
            /// </summary>
            protected override bool IsFinished() => _left == 0;

            protected override void Exit() => Target.Log.Add(_name + " done");
        }

        private sealed class FakeSocket : ISocket
        {
            /// <summary>
            /// Events raised by Connect and Disconnect wait here until Update, so they reach
            /// listeners only when the socket is pumped.
            /// </summary>
            private readonly Queue<Action> _incoming = new Queue<Action>();

            public event Action onConnected;
            public event Action onLoginSuccessful;
            public event Action onLoseConnecting;
            public event Action<string, object> onExtensionHandler;

            public void Connect()
            {
                _incoming.Enqueue(() => onConnected?.Invoke());
                _incoming.Enqueue(() => onLoginSuccessful?.Invoke());
                _incoming.Enqueue(() => onExtensionHandler?.Invoke("news", 3));
            }

            public void Disconnect() => _incoming.Enqueue(() => onLoseConnecting?.Invoke());

            public void Update()
            {
                while (_incoming.Count > 0) _incoming.Dequeue()();
            }
        }

        /// <summary>
        /// Carries the downloaded text under the event name news, which NewsController listens for.
        /// </summary>
        private sealed class NewsEvent : EventBase
        {
            public readonly string Text;

            public NewsEvent(string text) : base("news") => Text = text;
        }

        private sealed class NewsController : LobbyViewController<UIPanel, UIWindow, EventDispatcher>
        {
            private readonly string _url;
            private readonly List<string> _log;

            public NewsController(UIPanel view, UIWindow window, EventDispatcher dispatcher, string url, List<string> log)
                : base(view, window, dispatcher)
            {
                _url = url;
                _log = log;
            }

            protected override void Awake()
            {
                _log.Add("awake");
                // The cast expects every news event dispatched here to be a NewsEvent.
                AddEventListener("news", e => _log.Add(((NewsEvent)e).Text));
            }

            protected override void Start()
            {
                _log.Add("start");
                // The text from the GET is dispatched as a NewsEvent, so it reaches the listener
                // added in Awake. An error is logged instead.
                HttpGetRequest(_url, text => Dispatch(new NewsEvent(text)), error => _log.Add(error));
            }
        }

        private sealed class NewsGUI : LobbyGUIBase<UIWindow, LobbyGUIHandler>
        {
            public readonly List<string> Log = new List<string>();
#pragma warning disable CS0649 // set by the scene, as in Unity
            [SerializeField] private UIWindow window;
            [SerializeField] private UIPanel panel;
            [SerializeField] private string newsUrl;
#pragma warning restore CS0649
            private LobbyGUIHandler _handler;

            protected override void InitHandler() => _handler = new LobbyGUIHandler();

            /// <summary>
            /// Builds the one controller, keyed news, from the wired window, panel and URL; the
            /// test fetches it back with GetController by that key.
            /// </summary>
            protected override void InitPanel() => AddController("news", new NewsController(panel, window, EventDispatcher, newsUrl, Log));

            protected override UIWindow GetWindow() => window;

            protected override LobbyGUIHandler GetHandler() => _handler;
        }
    }
}
