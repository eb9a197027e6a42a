/*
 * Downloads the remote JSON config and parses it into launcher versions keyed by platform and app
 * configs keyed by id plus platform, then raises a success or failure event. PostVersion starts a
 * coroutine that tries up to maxAttemptCount GETs, each with a timeout and with a back‑off between
 * them. Optional polling calls PostVersion again every pollingIntervalMinutes. Start must run
 * before any parse or lookup, because the dictionaries are created there. DetectResolution is
 * independent: it saves the current screen resolution and windowed mode only where no value is
 * stored yet.
 */
using Launcher.Scripts.Domain.Intro.Model;
using Fenranor.Infrastructure.Http;
using Fenranor.Infrastructure.Singleton;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Launcher.Scripts.Saving;
using Launcher.Utils;
using UnityEngine.Events;

namespace Launcher.Scripts.Config
{
    public class GameConfigManager : FNSingletonBehaviorBase<GameConfigManager>
    {
        [SerializeField]
        private string apiUrl = "https://storage.googleapis.com/launcher-assets.example/launcher/config.json";

        [SerializeField]
        private int requestTimeoutSeconds = 15;

        [SerializeField]
        private int maxAttemptCount = 3;

        [SerializeField]
        private float retryBackoffSeconds = 3f;

        private Dictionary<string, LauncherVersion> _launcher;

        private Dictionary<string, AppConfig> _apps;

        [SerializeField] private bool enablePolling;

        [SerializeField] private int pollingIntervalMinutes;

        private int _defaultAppId;

        public event UnityAction onVersionCheckSuccessful;


        public event UnityAction<String> onVersionCheckFailed;

        private WaitForSeconds _waitForSeconds;

        private void Start()
        {
            _launcher = new Dictionary<string, LauncherVersion>();
            _apps = new Dictionary<string, AppConfig>();
            // The interval is turned into seconds once, for example 5 minutes gives 300 s; later
            // edits to pollingIntervalMinutes are not picked up.
            _waitForSeconds = new WaitForSeconds(pollingIntervalMinutes * 60);
            if (enablePolling)
            {
                StartCoroutine(EPolling());
            }
        }

        public void PostVersion()
        {
            StartCoroutine(EPostVersion());
        }

        private IEnumerator EPostVersion()
        {
            var url = ResolveConfigUrl();
            if (string.IsNullOrEmpty(url))
            {
                OnVersionCheckFailed("找不到本地設定檔");
                yield break;
            }

            // Clamped so there is at least one attempt even if maxAttemptCount is 0 or negative.
            var maxAttempts = Mathf.Max(1, maxAttemptCount);
            for (var attempt = 1; attempt <= maxAttempts; attempt++)
            {
                Debug.LogFormat("PostVersion (第 {0}/{1} 次): {2}", attempt, maxAttempts, url);

                string response = null;
                string error = null;

                // Success is judged only by whether the success callback set response, so an empty
                // string still counts as a successful reply.
                yield return HttpPostMan.Get(url, (obj) => { response = obj; },
                    (err) => { error = err; },
                    requestTimeoutSeconds);
                
                if (response != null)
                {
                    OnVersionCheckSuccessful(response);
                    yield break;
                }

                Debug.LogErrorFormat("Get version fail (第 {0}/{1} 次): {2}", attempt, maxAttempts, error);
                
                // With 3 attempts and a 3 s back‑off, the first two failures each wait 3 s; the
                // third failure raises onVersionCheckFailed and stops.
                if (attempt < maxAttempts)
                {
                    yield return new WaitForSeconds(retryBackoffSeconds);
                }
                else
                {
                    Debug.LogErrorFormat("Get version fail (已重試 {0} 次仍失敗): {1}", maxAttempts, error);
                    OnVersionCheckFailed(error);
                    yield break;
                }
            }
        }

        private string ResolveConfigUrl()
        {
            return apiUrl;
        }

        private void OnVersionCheckFailed(string error)
        {
            onVersionCheckFailed?.Invoke(error);
        }

        private void OnVersionCheckSuccessful(string obj)
        {
            Debug.LogFormat("Get version success: {0}", obj);
            // Parsing happens before the event fires, so listeners can read the lookups right
            // away.
            ParseByJson(obj);
            onVersionCheckSuccessful?.Invoke();
        }

        private IEnumerator EPolling()
        {
            while (true)
            {
                yield return _waitForSeconds;
                // Each tick starts its own EPostVersion coroutine and does not wait for an earlier
                // one to finish.
                PostVersion();
            }
        }

        private void ParseByJson(string jsonStr)
        {
            // Both tables are emptied first, so a refresh replaces all old entries rather than
            // merging with them.
            _launcher.Clear();
            _apps.Clear();
            // The same JSON is read twice into two wrapper types; each picks up only its own
            // fields.
            var launcherList = JsonUtility.FromJson<LauncherVersionList<LauncherVersion>>(jsonStr);
            var appList = JsonUtility.FromJson<AppConfigList<AppConfig>>(jsonStr);
            _defaultAppId = launcherList.defaultAppId;
            foreach (var obj in launcherList.launcher)
            {
                // Dictionary.Add throws on a repeated platform key.
                _launcher.Add(obj.platform, obj);
            }

            foreach (var obj in appList.apps)
            {
                // An int plus a string concatenates, for example id 3 and "Windows" give
                // "3Windows". GetAppConfig builds its key in the same form.
                var key = obj.id + obj.operationType;
                Debug.LogFormat("key: {0}", key);
                _apps.Add(key, obj);
            }
        }

        public int GetDefaultAppId()
        {
            return _defaultAppId;
        }

        public LauncherVersion GetLauncherVersion(string platform)
        {
            // The indexer throws KeyNotFoundException for an unknown platform, or before any
            // successful parse.
            return _launcher[platform];
        }

        public LauncherVersion GetCurrentLauncher()
        {
            return _launcher[Constants.PlatformName()];
        }

        public AppConfig GetAppConfig(int id)
        {
            // Matches the key form built in ParseByJson, so only apps whose operationType equals
            // the current platform name can be found.
            var key = id + Constants.PlatformName();
            return _apps[key];
        }

        public List<AppConfig> GetAppsConfig()
        {
            var result = new List<AppConfig>();
            foreach (var obj in _apps.Values)
            {
                // Keeps only apps for the current platform, in dictionary enumeration order.
                if (obj.operationType.Equals(Constants.PlatformName()))
                {
                    result.Add(obj);
                }
            }

            return result;
        }

        public static void DetectResolution()
        {
            var defaultResolution = FindDefaultResolution();
            // 設置解析度
            if (!UserSaving.HasResolution())
            {
                UserSaving.SetResolution(defaultResolution);
            }

            if (!UserSaving.HasFullScreen())
            {
                UserSaving.SetFullScreen(false);
            }
        }

        private static Vector2Int FindDefaultResolution()
        {
            return new Vector2Int(Screen.currentResolution.width, Screen.currentResolution.height);
        }
    }
}
