/*
 * Runs UnityWebRequest downloads as coroutines on a caller-supplied MonoBehaviour and hands either
 * the response text or a Sprite built from a downloaded texture to a callback. The coroutines
 * belong to that behaviour, so StopAllDownload also stops any other coroutine it runs, and
 * disabling or destroying it ends pending downloads without a callback. Failures only log the
 * error and the callback is not called. WebDownloaderTest creates one on itself and logs the text
 * fetched from a URL joined from three serialized parts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Fenranor.Infrastructure.WebDownloader
{
    public class WebDownloader
    {
        private readonly MonoBehaviour _target;

        public WebDownloader(MonoBehaviour target)
        {
            _target = target;
        }

        public void StopAllDownload()
        {
            _target.StopAllCoroutines();
        }

        public void Download(string path, UnityAction<string> onCompleted)
        {
            _target.StartCoroutine(SendWebRequest(path, onCompleted));
        }

        public void Download(string path, UnityAction<Sprite> onCompleted)
        {
            _target.StartCoroutine(SendWebRequest(path, onCompleted));
        }

        private static IEnumerator SendWebRequest(string path, UnityAction<string> onCompleted)
        {
            // The using declaration disposes the request when the coroutine runs to its end.
            using var www = UnityWebRequest.Get(path);
            yield return www.SendWebRequest();

            // Only Success delivers; connection, protocol and data-processing errors are just
            // logged.
            if (www.result == UnityWebRequest.Result.Success)
            {
                onCompleted?.Invoke(www.downloadHandler.text);
            }
            else
            {
                Debug.Log(www.error);
            }
        }

        private static IEnumerator SendWebRequest(string path, UnityAction<Sprite> onCompleted)
        {
            using var www = UnityWebRequestTexture.GetTexture(path);
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                var texture2D = DownloadHandlerTexture.GetContent(www);
                // The rect covers the whole texture and pivot (0, 0) anchors the sprite at its
                // bottom-left corner.
                var sprite = Sprite.Create(texture2D, new Rect(0, 0, texture2D.width, texture2D.height),
                    new Vector2(0, 0));
                onCompleted.Invoke(sprite);
            }
            else
            {
                Debug.Log(www.error);
            }
        }
    }

    public class WebDownloaderTest : MonoBehaviour
    {
        [SerializeField] private Image image;
        [SerializeField] private string url;
        [SerializeField] private string folder;
        [SerializeField] private string fileName;

        private WebDownloader _downloader;

        private void Awake()
        {
            _downloader = new WebDownloader(this);
        }

        private void OnDestroy()
        {
            // Stops downloads started on this object when it is destroyed.
            _downloader.StopAllDownload();
        }

        private void Start()
        {
            // The three parts are joined with slashes as given, so a trailing slash on url or
            // folder produces a double slash.
            var path = $"{url}/{folder}/{fileName}";
            _downloader.Download(path, OnDownloadContentCompleted);
        }

        private void OnDownloadSpriteCompleted(Sprite sp)
        {
            image.overrideSprite = sp;
        }

        private void OnDownloadContentCompleted(string content)
        {
            Debug.Log("xml:" + content);
        }
    }
}
