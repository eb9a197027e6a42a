/*
 * Wraps one external application process tagged with an app id. Start launches the executable with
 * its own folder as working directory and redirects stdout and stderr. It then raises
 * OnProcessStarted, or OnProcessStartFailed with a readable reason if Process.Start throws.
 * Process events arrive on background threads. Output lines and the exit notice are therefore
 * forwarded through the MainThreadDispatcher, and exit becomes a coroutine on the given
 * MonoBehaviour that raises OnProcessExit after 0.1 s. Kill ends a running process. Dispose
 * detaches the handlers and releases the Process, after which _appProcess is null.
 */
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Path = System.IO.Path;
using UnityEngine;
using UnityEngine.Events;

using Fenranor.Infrastructure.Utils;

namespace Launcher.Scripts.Tools
{
    public class PodProcess
    {
        private readonly int _appId;
        private readonly MonoBehaviour _mono;
        private readonly string _appExecutablePath;
        private readonly MainThreadDispatcher _mainThreadDispatcher;

        /// <summary>
        /// Plain delegate fields the owner assigns before Start. OnProcessStarted and
        /// OnProcessStartFailed are invoked synchronously inside Start.
        /// </summary>
        public UnityAction<PodProcess> OnProcessExit;
        public UnityAction<PodProcess> OnProcessStarted;

        /// <summary>
        /// 啟動失敗（檔案不存在 / 沒有讀取權限 / 檔案不是合法可執行格式）
        /// </summary>
        public UnityAction<PodProcess, string> OnProcessStartFailed;

        public int AppId => _appId;
        /// <summary>
        /// Reads the live Process, so it works only between a successful Start and disposal.
        /// </summary>
        public int ProcessId => _appProcess.Id;

        private Process _appProcess;

        public PodProcess(int appId, MonoBehaviour mono, string appExecutablePath,
            MainThreadDispatcher mainThreadDispatcher)
        {
            _appId = appId;
            _mono = mono;
            _appExecutablePath = appExecutablePath;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public void Start()
        {
            Debug.LogFormat("App {0} 準備啟動", _appId);
            Debug.LogFormat("App {0} executable path: {1}", _appId, _appExecutablePath);
            _appProcess = new Process();

            var startInfo = new ProcessStartInfo();
            _appProcess.StartInfo = startInfo;
            _appProcess.StartInfo.FileName = _appExecutablePath;
            _appProcess.StartInfo.UseShellExecute = false;
            _appProcess.StartInfo.Arguments = "";
            _appProcess.StartInfo.RedirectStandardOutput = true;
            _appProcess.StartInfo.RedirectStandardError = true;
            _appProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(_appExecutablePath);
            _appProcess.StartInfo.CreateNoWindow = false;
            // Without EnableRaisingEvents, the Exited event is not raised, and OnProcessExit would
            // never fire.
            _appProcess.EnableRaisingEvents = true;
            _appProcess.OutputDataReceived += OnOutputDataReceived;
            _appProcess.ErrorDataReceived += AppProcessOnErrorDataReceived;
            _appProcess.Exited += OnExited;

            try
            {
                _appProcess.Start();
                // Line reading starts only after a successful Start. Lines then arrive through the
                // two DataReceived handlers.
                _appProcess.BeginOutputReadLine();
                _appProcess.BeginErrorReadLine();
            }
            catch (System.Exception e)
            {
                // The reason, whether the file exists, and its permission string are logged before
                // disposal, while the path is still at hand.
                var reason = DescribeStartFailure(e);
                Debug.LogErrorFormat("App {0} 啟動失敗: {1} | message={2} | path={3} | exists={4} | mode={5}", _appId,
                    reason, e.Message, _appExecutablePath, System.IO.File.Exists(_appExecutablePath),
                    ReadFileMode(_appExecutablePath));
                // Disposal comes before the callback, so the OnProcessStartFailed handler receives
                // an object that no longer holds a Process.
                Dispose();
                OnProcessStartFailed?.Invoke(this, reason);
                return;
            }

            OnProcessStarted?.Invoke(this);
        }

        private void OnExited(object sender, System.EventArgs e)
        {
            // Exited fires on a worker thread, and StartCoroutine must run on Unity's main thread,
            // so the coroutine start is queued on the dispatcher.
            _mainThreadDispatcher.Enqueue(() => { _mono.StartCoroutine(OnExit(sender, e)); });
        }

        private void AppProcessOnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null Data marks the end of the stream, so it is skipped. The string is copied into
            // a local before the lambda captures it.
            if (e.Data == null) return;
            var data = e.Data;
            _mainThreadDispatcher.Enqueue(() => { Debug.LogError(data); });
        }

        private void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            if (e.Data == null) return;
            var data = e.Data;
            _mainThreadDispatcher.Enqueue(() => { Debug.Log(data); });
        }

        public void Kill()
        {
            // Does nothing if Start never ran or the process is already disposed.
            if (_appProcess == null) return;

            try
            {
                // HasExited or Kill can throw InvalidOperationException when the process is gone.
                // The catch ignores it so Dispose still runs.
                if (!_appProcess.HasExited)
                {
                    Debug.LogFormat("App {0} killed", _appProcess.Id);
                    _appProcess.Kill();
                }
            }
            catch (System.InvalidOperationException)
            {
            }

            Dispose();
        }

        /// <summary>
        /// Doesn't check for null itself. Both callers reach it only while _appProcess is set.
        /// </summary>
        private void Dispose()
        {
            RemoveAllEventListeners();
            _appProcess.Dispose();
            _appProcess = null;
        }

        private IEnumerator OnExit(object sender, System.EventArgs e)
        {
            // Delays OnProcessExit by 0.1 s after the exit notice reaches the main thread.
            yield return new WaitForSeconds(0.1f);
            OnProcessExit?.Invoke(this);
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// 將啟動失敗的原因轉成易讀描述（POSIX errno -> 使用者看得懂的原因）
        /// </summary>
        private static string DescribeStartFailure(System.Exception e)
        {
            // Non-Win32 exceptions are described by their type name alone. Example: a
            // Win32Exception with code 2 gives the file-not-found text, 13 and 5 share the
            // permission text, and 8 gives 系統錯誤 (code=8).
            if (e is not System.ComponentModel.Win32Exception win32) return e.GetType().Name;

            switch (win32.NativeErrorCode)
            {
                case 2:
                    return "檔案不存在 (ENOENT)";
                case 13:
                case 5:
                    return "權限不足 (EACCES)";
                default:
                    return $"系統錯誤 (code={win32.NativeErrorCode})";
            }
        }

        /// <summary>
        /// 透過 stat 讀取檔案權限，協助判斷 Permission denied 的真正原因（例：quarantine / 內建目錄 read-only）
        /// </summary>
        private static string ReadFileMode(string path)
        {
            // A missing file returns "n/a" without running stat.
            if (!System.IO.File.Exists(path)) return "n/a";
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = "/usr/bin/stat",
                    Arguments = $"-f %Sp {PodCommandUtils.QuoteArgument(path)}",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };
                using var process = System.Diagnostics.Process.Start(startInfo);
                if (process == null) return "unknown";
                // Output is read to the end before waiting, and the wait is capped at 3000 ms.
                var output = process.StandardOutput.ReadToEnd().Trim();
                process.WaitForExit(3000);
                return string.IsNullOrEmpty(output) ? "unknown" : output;
            }
            catch (System.Exception)
            {
                // Every failure becomes "unknown", so this diagnostic never throws out of Start's
                // error handling.
                return "unknown";
            }
        }


        private void RemoveAllEventListeners()
        {
            // The null guard makes calls after disposal do nothing.
            if (_appProcess == null) return;
            _appProcess.OutputDataReceived -= OnOutputDataReceived;
            _appProcess.ErrorDataReceived -= AppProcessOnErrorDataReceived;
            _appProcess.Exited -= OnExited;
        }
    }
}
