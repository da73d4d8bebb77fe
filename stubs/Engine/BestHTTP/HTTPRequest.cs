// Stand-in for BestHTTP's HTTPRequest (namespace BestHTTP): real HTTP through one shared HttpClient. The request's
// path and query are sent unchanged to the server named by the environment setting GAME_SERVER_URL (default
// http://127.0.0.1:5080) instead of the host in its own URI. The request is sent asynchronously and the callback is
// run on the game thread (through UnityEngine.Engine.Post); when no response comes (connection refused, timeout)
// the callback gets a null response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        const string ServerUrlSetting = "GAME_SERVER_URL";
        const string DefaultServerUrl = "http://127.0.0.1:5080";

        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // Requests sent before an Engine.Reset deliver no callback after it.
        static int generation;

        static HTTPRequest()
        {
            UnityEngine.Engine.Resetting += () => generation++;
        }

        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            MethodType = methodType;
            this.callback = callback;
        }

        public HTTPMethods MethodType { get; set; }

        /// <summary>The body sent with the request; null sends none.</summary>
        public byte[] RawData { get; set; }

        /// <summary>Sets a header, replacing an earlier value of the same name.</summary>
        public void SetHeader(string name, string value)
        {
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void Send()
        {
            HttpRequestMessage message = BuildMessage();
            int sentGeneration = generation;
            UnityEngine.Engine.BeginWork();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    using (HttpResponseMessage answer = await client.SendAsync(message).ConfigureAwait(false))
                    {
                        byte[] data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        response = new HTTPResponse((int)answer.StatusCode, data);
                    }
                }
                catch (Exception)
                {
                    // No answer from the server: the callback gets a null response, as the library gives.
                    response = null;
                }
                finally
                {
                    message.Dispose();
                }
                UnityEngine.Engine.EndWork(() =>
                {
                    if (callback != null && sentGeneration == generation)
                    {
                        callback(this, response);
                    }
                });
            });
        }

        HttpRequestMessage BuildMessage()
        {
            string serverUrl = Environment.GetEnvironmentVariable(ServerUrlSetting);
            if (string.IsNullOrEmpty(serverUrl))
            {
                serverUrl = DefaultServerUrl;
            }
            Uri target = new Uri(serverUrl.TrimEnd('/') + uri.PathAndQuery);

            HttpMethod method = MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get;
            HttpRequestMessage message = new HttpRequestMessage(method, target);
            if (RawData != null)
            {
                message.Content = new ByteArrayContent(RawData);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                {
                    // Content headers such as Content-Type belong to the body.
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }
    }
}
