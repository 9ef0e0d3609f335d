// Stand-in for the engine's WWW and WWWForm (UnityEngine): real HTTP through System.Net.Http on a background task.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A GET, or a POST when post data is given, sent at once; a coroutine yielding it waits until it is done.
    /// error is null on success, else the transport failure or the status line of a non-2xx answer.
    /// </summary>
    public sealed class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        volatile bool finished;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Task.Run(() => Send(url, postData, headers));
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                    foreach (var h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            contentType = h.Value;
                        else
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using (var response = await client.SendAsync(request))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode)
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            finished = true;
        }

        public override bool keepWaiting { get { return !finished; } }

        public string error { get { return finished ? failure : null; } }

        public string text { get { return finished ? Encoding.UTF8.GetString(body) : ""; } }

        /// <summary>Takes the size of a downloaded PNG; the pixels stay blank.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            byte[] b = finished ? body : new byte[0];
            if (b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
                texture.Resize(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
        }

        /// <summary>Nothing native is held.</summary>
        public void Dispose()
        {
        }
    }

    public sealed class WWWForm { }
}
