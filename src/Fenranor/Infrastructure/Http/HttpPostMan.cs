/*
 * Wraps UnityWebRequest POST and GET calls as coroutines that report the response body or the
 * error text through callbacks. Each method must be run as a coroutine. It sends the request,
 * waits for it to finish, calls onFail or onSuccess, and disposes the request in a finally block.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace Fenranor.Infrastructure.Http
{
    public static class HttpPostMan
    {
        public static IEnumerator Post(string api, WWWForm www, Action<string> onSuccess, Action<string> onFail, int timeoutSeconds = 0)
        {
            var request = UnityWebRequest.Post(api, www);

            try
            {
                // Zero or a negative value leaves the request's timeout at its default.
                if (timeoutSeconds > 0)
                {
                    request.timeout = timeoutSeconds;
                }

                yield return request.SendWebRequest();

                // Connection, data processing and protocol errors go to onFail with request.error;
                // every other result passes the downloaded text to onSuccess.
                if (request.result is UnityWebRequest.Result.ConnectionError or UnityWebRequest.Result.DataProcessingError or UnityWebRequest.Result.ProtocolError)
                {
                    onFail?.Invoke(request.error);
                }
                else
                {
                    onSuccess?.Invoke(request.downloadHandler.text);
                }
            }
            finally
            {
                // The finally block also runs if the iterator is disposed before the request
                // finishes.
                if (request != null)
                {
                    request.Dispose();
                }
            }
        }

        public static IEnumerator Get(string api, Action<string> onSuccess, Action<string> onFail, int timeoutSeconds = 0)
        {
            var request = UnityWebRequest.Get(api);

            try
            {
                if (timeoutSeconds > 0)
                {
                    request.timeout = timeoutSeconds;
                }

                yield return request.SendWebRequest();

                if (request.result is UnityWebRequest.Result.ConnectionError or UnityWebRequest.Result.DataProcessingError or UnityWebRequest.Result.ProtocolError)
                {
                    onFail?.Invoke(request.error);
                }
                else
                {
                    onSuccess?.Invoke(request.downloadHandler.text);
                }
            }
            finally
            {
                if (request != null)
                {
                    request.Dispose();
                }
            }
        }
    }
}
