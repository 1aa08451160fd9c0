// Stand-in for UnityEngine.WWW (Unity engine): an HTTP request over System.Net.Http, GET or POST with the given body
// and headers; a coroutine waits on it until it is done; error is set when the server fails or nothing answers.
// The request goes to the server named by the setting GAME_FILE_SERVER (this machine), never to the host in the URL.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : IEnumerator
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Task _request;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _request = Send(url, postData, headers);
        }

        public bool isDone => _request.IsCompleted;
        public string text { get; private set; } = "";
        public string error { get; private set; }

        private async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var server = Environment.GetEnvironmentVariable("GAME_FILE_SERVER") ?? throw new HttpRequestException("no server: GAME_FILE_SERVER is not set");
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, new Uri(new Uri(server), new Uri(url).PathAndQuery));
                if (postData != null) request.Content = new ByteArrayContent(postData);
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                        request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        // A coroutine that yields this waits while the request runs.
        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !isDone;
        void IEnumerator.Reset() { }
    }
}
