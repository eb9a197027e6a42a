/*
 * Downloads one remote file to a local path with UnityWebRequest, as a coroutine on a
 * MonoBehaviour the caller supplies, and extracts zip archives. Progress, start, completion and
 * failure are reported through events. A failed download deletes the partial file and raises
 * OnError, with an extra hint when the response is a Cloudflare challenge. Extraction first runs
 * the system unzip with a five-minute timeout, then falls back to .NET's ZipFile. Only when both
 * fail is the archive deleted, so a later run can download it again. ExtractZipFile runs
 * synchronously on the calling thread, so callers subscribe to the events before calling Download
 * or ExtractZipFile.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

using Debug = UnityEngine.Debug;
using Path = System.IO.Path;

namespace Launcher.Scripts.Tools
{
    public class PodDownloader
    {
        /// <summary>
        /// Desktop browser User-Agent value, set on every download request in ApplyDownloadHeaders.
        /// </summary>
        private const string BrowserUserAgent =
            "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_15_7) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/124.0.0.0 Safari/537.36";

        /// <summary>
        /// 300000 ms is 300 s. The unzip process is killed after that long, and the error message
        /// shows it as 300s.
        /// </summary>
        private const int ExtractTimeoutMilliseconds = 300000;

        private readonly string _remoteFileURL;
        private readonly string _storedFileName;

        public event UnityAction OnDownloaded;
        public event UnityAction OnExtractionDone;
        public event UnityAction<float> OnProgress;
        public event UnityAction OnStartDownload;
        public event UnityAction<string> OnError;

        public PodDownloader(string remoteFileURL, string storedFileName)
        {
            _remoteFileURL = remoteFileURL;
            _storedFileName = storedFileName;

            Debug.LogFormat("Remote file url: {0}", _remoteFileURL);
        }

        /// <summary>
        /// Does nothing for a missing path. Unlike TryDeleteFile, this lets exceptions from
        /// File.Delete reach the caller.
        /// </summary>
        public void Delete(string fileName)
        {
            if (!File.Exists(fileName))
                return;

            File.Delete(fileName);
            Debug.LogFormat("Delete file: {0}", fileName);
        }

        public void Download(MonoBehaviour monoBehaviour)
        {
            // The coroutine belongs to the given MonoBehaviour. Destroying it or deactivating its
            // GameObject stops the download with no event raised.
            monoBehaviour.StartCoroutine(EDownload());
        }

        private IEnumerator EDownload()
        {
            // The request is disposed when the iterator leaves the method, including through the
            // error branch's yield break.
            using var request = UnityWebRequest.Get(_remoteFileURL);
            ApplyDownloadHeaders(request);
            // DownloadHandlerFile writes the response body straight to _storedFileName instead of
            // keeping it in memory.
            request.downloadHandler = new DownloadHandlerFile(_storedFileName);

            OnStartDownload?.Invoke();
            var webRequestAsyncOperation = request.SendWebRequest();

            // Reports downloadProgress (0 to 1) once per frame while the request runs.
            while (!webRequestAsyncOperation.isDone)
            {
                OnProgress?.Invoke(request.downloadProgress);
                yield return null;
            }

            // Covers every non-success result, whether a connection failure or an HTTP error
            // status such as 404 or 403.
            if (request.result != UnityWebRequest.Result.Success)
            {
                var message = CreateDownloadError(request);
                Debug.LogError(message);
                // Removes whatever the file handler already wrote, so no partial file is left at
                // the target path.
                TryDeleteFile(_storedFileName);
                OnError?.Invoke(message);
                yield break;
            }

            File.SetAttributes(_storedFileName, FileAttributes.Normal);
            // The loop exits as soon as isDone is true, so the last progress it reported may be
            // below 1. This call makes 1 the final value before OnDownloaded.
            OnProgress?.Invoke(1);
            OnDownloaded?.Invoke();
        }

        private static void ApplyDownloadHeaders(UnityWebRequest request)
        {
            request.SetRequestHeader("User-Agent", BrowserUserAgent);
            request.SetRequestHeader("Accept", "application/zip,application/octet-stream,*/*");
            request.SetRequestHeader("Accept-Language", "zh-TW,zh;q=0.9,en-US;q=0.8,en;q=0.7");
        }

        /// <summary>
        /// 組出可判斷的錯誤訊息；Cloudflare 的 challenge 回應代表 CDN 授權但 WAF/JS 檢查把 Unity 擋下。
        /// </summary>
        private string CreateDownloadError(UnityWebRequest request)
        {
            var message = $"下載失敗: {request.error} (HTTP {request.responseCode}) url={_remoteFileURL}";

            // A 403 without the cf-mitigated: challenge header keeps only the basic message. The
            // header value is compared without regard to case.
            if (request.responseCode == 403 &&
                string.Equals(request.GetResponseHeader("cf-mitigated"), "challenge",
                    System.StringComparison.OrdinalIgnoreCase))
            {
                message +=
                    "。伺服器回傳 Cloudflare challenge，UnityWebRequest 無法通過瀏覽器 JS 驗證；請在 Cloudflare 對此下載路徑建立 Skip/Bypass WAF rule，或改用不受 challenge 保護的檔案/CDN URL。";
            }

            return message;
        }

        public void ExtractZipFile(string sourceArchiveFileName, string destinationDirectoryName)
        {
            // The system tool's error text is kept in error and reused in the final message if the
            // .NET fallback also fails.
            if (TryExtractWithSystemTool(sourceArchiveFileName, destinationDirectoryName, out var error))
            {
                OnExtractionDone?.Invoke();
                return;
            }

            Debug.LogWarning($"系統 unzip 解壓失敗，改用 .NET 內建重試: {sourceArchiveFileName}, {error}");

            // An UnauthorizedAccessException rethrown by TryExtractWithDotNet leaves this method,
            // so the archive isn't deleted and OnError isn't raised.
            if (TryExtractWithDotNet(sourceArchiveFileName, destinationDirectoryName))
            {
                OnExtractionDone?.Invoke();
                return;
            }

            // 下載檔保證可用 -> 判定為壓縮檔結構本身有問題 -> 刪除下次重啟可重新下載
            var message =
                $"解壓縮失敗（系統工具與 .NET 皆無法處理）: {sourceArchiveFileName}, {error}";
            Debug.LogError(message);
            // Deletion happens only after both extractors have failed.
            TryDeleteFile(sourceArchiveFileName);
            OnError?.Invoke(message);
        }

        private bool TryExtractWithDotNet(string sourceArchiveFileName, string destinationDirectoryName)
        {
            try
            {
                // overwriteFiles: true matches unzip -o, so extracting over an existing folder
                // replaces files instead of throwing.
                System.IO.Compression.ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName,
                    overwriteFiles: true);
                return true;
            }
            catch (System.IO.InvalidDataException e)
            {
                Debug.LogWarning($".NET 無法處理此壓縮檔結構: {sourceArchiveFileName}, {e.Message}");
                return false;
            }
            catch (System.IO.IOException e)
            {
                Debug.LogWarning($".NET 無法處理此壓縮檔結構: {sourceArchiveFileName}, {e.Message}");
                return false;
            }
            catch (System.UnauthorizedAccessException e)
            {
                // 寫入權限問題不是壓縮檔本身壞掉 -> 保留檔案，交給外層提示
                Debug.LogError($"解壓縮失敗（權限不足）.{e.Message}");
                throw;
            }
        }

        /// <summary>
        /// macOS 內建的 unzip 使用 OS 原生路徑解壓縮，對權限與非 UTF-8 檔名有較佳相容性
        /// </summary>
        private bool TryExtractWithSystemTool(string sourceArchiveFileName, string destinationDirectoryName,
            out string error)
        {
            error = string.Empty;
            // Makes sure the destination exists before unzip runs. Does nothing if the directory
            // is already there.
            System.IO.Directory.CreateDirectory(destinationDirectoryName);
            // -o overwrites without prompting, -q suppresses the file list, and -d sets the
            // target. With maxTolerableExitCode 1, exit codes 0 and 1 count as success and 2 or
            // higher as failure.
            return RunExtractProcess("/usr/bin/unzip",
                $"-o -q {PodCommandUtils.QuoteArgument(sourceArchiveFileName)} -d {PodCommandUtils.QuoteArgument(destinationDirectoryName)}",
                maxTolerableExitCode: 1, out error);
        }

        /// <summary>
        /// 執行解壓程序；<paramref name="maxTolerableExitCode"/> 之下的結束碼（如 unzip 1 代表只有警告）視為成功
        /// </summary>
        private bool RunExtractProcess(string fileName, string arguments, int maxTolerableExitCode, out string error)
        {
            error = string.Empty;

            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = fileName,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using var process = new Process();
                process.StartInfo = startInfo;
                // Stderr lines are collected for the error message. Stdout is drained and dropped
                // by the handler below.
                var stderrBuilder = new System.Text.StringBuilder();
                process.ErrorDataReceived += (_, e) =>
                {
                    if (e.Data != null) stderrBuilder.AppendLine(e.Data);
                };
                process.OutputDataReceived += (_, _) => { /* 丟棄 stdout 避免管線阻塞 */ };

                process.Start();
                // Asynchronous reading starts right after Start, so neither pipe fills up while
                // WaitForExit blocks.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                // On timeout the process is killed, and any error from Kill is ignored. Returning
                // false lets ExtractZipFile fall back to .NET.
                if (!process.WaitForExit(ExtractTimeoutMilliseconds))
                {
                    try { process.Kill(); } catch (System.Exception) { /* ignored */ }
                    error = $"系統解壓工具逾時（{ExtractTimeoutMilliseconds / 1000}s）";
                    return false;
                }

                // 確保非同步輸出讀取完成後再檢查結束碼
                process.WaitForExit();

                // Exit code 0 returns true silently, exit code 1 returns true with a logged
                // warning, and 2 or higher returns false with stderr in error.
                if (process.ExitCode > maxTolerableExitCode)
                {
                    error = $"系統解壓工具（{fileName}）回傳結束碼 {process.ExitCode}: {stderrBuilder}";
                    return false;
                }

                if (process.ExitCode != 0)
                {
                    Debug.LogWarning(
                        $"系統解壓工具（{fileName}）回傳結束碼 {process.ExitCode}，視為解壓成功但有警告: {stderrBuilder}");
                }

                return true;
            }
            catch (System.Exception e)
            {
                error = $"無法啟動系統解壓工具（{fileName}）: {e.Message}";
                return false;
            }
        }

        /// <summary>
        /// Never throws and only logs a failure, so a cleanup problem doesn't replace the error
        /// being reported.
        /// </summary>
        private static void TryDeleteFile(string path)
        {
            try
            {
                if (File.Exists(path)) File.Delete(path);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"清除損毀檔失敗: {path}, {e.Message}");
            }
        }
    }
}
