// Stand-in for Unity's web requests (UnityEngine.Networking): real HTTP through HttpClient on a worker thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        internal static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        private readonly string _url;
        private readonly HttpMethod _method;
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private HttpContent _body;
        private HttpResponseMessage _response;

        private UnityWebRequest(string url, HttpMethod method)
        {
            _url = url;
            _method = method;
        }

        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public float downloadProgress { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, HttpMethod.Get);

        /// <summary>
        /// The WWWForm is ignored: every Post sends an empty form-urlencoded body, whereas Unity's
        /// Post sends the form's fields.
        /// </summary>
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, HttpMethod.Post)
        {
            _body = new StringContent(string.Empty, Encoding.UTF8, "application/x-www-form-urlencoded")
        };

        public void SetRequestHeader(string name, string value) => _headers[name] = value;

        public string GetResponseHeader(string name)
        {
            if (_response == null) return null;
            if (_response.Headers.TryGetValues(name, out var values)) return string.Join(", ", values);
            return _response.Content.Headers.TryGetValues(name, out values) ? string.Join(", ", values) : null;
        }

        /// <summary>
        /// Sending the same request again starts another send in this stub, while Unity throws when
        /// a UnityWebRequest is sent more than once.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation();
            Task.Run(async () =>
            {
                await Send();
                operation.Done = true;
            });
            return operation;
        }

        private async Task Send()
        {
            if (timeout > 0) _cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                var message = new HttpRequestMessage(_method, _url) { Content = _body };
                foreach (var header in _headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                _response = await Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token);
                responseCode = (long)_response.StatusCode;
                var length = _response.Content.Headers.ContentLength;
                await using (var source = await _response.Content.ReadAsStreamAsync(_cancel.Token))
                await using (var target = downloadHandler.Open())
                {
                    var buffer = new byte[81920];
                    long read = 0;
                    int n;
                    while ((n = await source.ReadAsync(buffer, _cancel.Token)) > 0)
                    {
                        await target.WriteAsync(buffer.AsMemory(0, n), _cancel.Token);
                        read += n;
                        if (length > 0) downloadProgress = (float)read / length.Value;
                    }
                }

                downloadProgress = 1;
                if (responseCode >= 400)
                {
                    error = $"HTTP/1.1 {responseCode} {_response.ReasonPhrase}";
                    result = Result.ProtocolError;
                }
                else
                {
                    result = Result.Success;
                }
            }
            catch (OperationCanceledException)
            {
                error = "Request timeout";
                result = Result.ConnectionError;
            }
            catch (System.Exception e)
            {
                error = $"Cannot connect to destination host ({e.Message})";
                result = Result.ConnectionError;
            }
        }

        public void Dispose()
        {
            _response?.Dispose();
            _cancel.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public abstract class DownloadHandler
    {
        public virtual string text => null;

        internal abstract Stream Open();
    }

    public class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream _data = new MemoryStream();

        public byte[] data => _data.ToArray();

        public override string text => Encoding.UTF8.GetString(_data.ToArray());

        /// <summary>A MemoryStream still gives its bytes after it is closed.</summary>
        internal override Stream Open() => _data;
    }

    /// <summary>Streams the body into a file, creating its folder.</summary>
    public class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;

        public DownloadHandlerFile(string path) => _path = path;

        internal override Stream Open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            return File.Create(_path);
        }
    }

    public class DownloadHandlerTexture : DownloadHandlerBuffer
    {
        /// <summary>
        /// Only PNG data is decoded here, while Unity's DownloadHandlerTexture also decodes JPG.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) => Texture2D.FromPng(((DownloadHandlerBuffer)www.downloadHandler).data);
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            var request = UnityWebRequest.Get(uri);
            request.downloadHandler = new DownloadHandlerTexture();
            return request;
        }
    }
}
