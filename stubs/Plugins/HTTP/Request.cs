// Replacement for the HTTP request plug-in: real requests through System.Net.Http, answered on the main thread.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    public class Request
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string method;
        private readonly string uri;
        private readonly byte[] bytes;

        /// <summary>
        /// Null when the request failed before an answer came (no connection, bad address...).
        /// </summary>
        public Response response;

        public Request(string method, string uri)
        {
            this.method = method;
            this.uri = uri;
        }

        public Request(string method, string uri, byte[] bytes) : this(method, uri)
        {
            this.bytes = bytes;
        }

        /// <summary>
        /// Sends on a background task; the callback runs in the dispatcher's Update.
        /// </summary>
        public void Send(Action<Request> callback)
        {
            ResponseCallbackDispatcher dispatcher = ResponseCallbackDispatcher.Singleton;
            Task.Run(async () =>
            {
                string error = null;
                try
                {
                    using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), uri))
                    {
                        if (bytes != null)
                        {
                            message.Content = new ByteArrayContent(bytes);
                            message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
                        }
                        using (HttpResponseMessage answer = await client.SendAsync(message))
                        {
                            response = new Response(await answer.Content.ReadAsStringAsync());
                        }
                    }
                }
                catch (Exception e)
                {
                    response = null;
                    error = e.Message;
                }
                dispatcher.Enqueue(() =>
                {
                    if (error != null)
                        Debug.LogWarning(string.Format("HTTP {0} {1} failed: {2}", method, uri, error));
                    if (callback != null)
                        callback(this);
                });
            });
        }
    }

    public class Response
    {
        public string Text { get; private set; }

        public Response(string text)
        {
            Text = text;
        }
    }

    /// <summary>
    /// Runs the answered requests' callbacks on the main thread; while it is disabled or inactive
    /// they wait.
    /// </summary>
    public class ResponseCallbackDispatcher : MonoBehaviour
    {
        private static ResponseCallbackDispatcher singleton;

        private readonly ConcurrentQueue<Action> callbacks = new ConcurrentQueue<Action>();

        public static ResponseCallbackDispatcher Singleton
        {
            get
            {
                if (singleton == null)
                {
                    GameObject holder = new GameObject("HTTPResponseCallbackDispatcher");
                    DontDestroyOnLoad(holder);
                    singleton = holder.AddComponent<ResponseCallbackDispatcher>();
                }
                return singleton;
            }
        }

        internal void Enqueue(Action callback)
        {
            callbacks.Enqueue(callback);
        }

        private void Update()
        {
            Action callback;
            while (callbacks.TryDequeue(out callback))
                callback();
        }
    }
}
