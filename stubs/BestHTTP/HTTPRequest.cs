// Stands in for BestHTTP's HTTPRequest/HTTPResponse (the BestHTTP package's HTTP client).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public enum HTTPMethods { Get, Post }

    public class HTTPResponse
    {
        /// <summary>
        /// Only the body text is kept; BestHTTP's response also carries the status code, headers
        /// and raw data.
        /// </summary>
        public string DataAsText { get; }

        internal HTTPResponse(string dataAsText)
        {
            DataAsText = dataAsText;
        }
    }

    public class HTTPRequest
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        private static readonly ConcurrentQueue<Action> finished = new ConcurrentQueue<Action>();

        static HTTPRequest()
        {
            Host.Tick += () =>
            {
                while (finished.TryDequeue(out var deliver)) deliver();
            };
        }

        private readonly Uri uri;
        private readonly OnRequestFinishedDelegate callback;
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPMethods MethodType { get; set; } = HTTPMethods.Get;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public void Send()
        {
            var method = MethodType;
            var form = fields.ToList();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    HttpResponseMessage message;
                    if (method == HTTPMethods.Post)
                        message = await client.PostAsync(uri, new FormUrlEncodedContent(form));
                    else
                    {
                        string query = string.Join("&", form.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? "")));
                        var target = new UriBuilder(uri);
                        if (query.Length > 0)
                            target.Query = target.Query.Length > 1 ? target.Query.Substring(1) + "&" + query : query;
                        message = await client.GetAsync(target.Uri);
                    }
                    response = new HTTPResponse(await message.Content.ReadAsStringAsync());
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                }
                // On a timeout or network error the callback gets a null response. This request
                // keeps no State to tell why, unlike BestHTTP's.
                finished.Enqueue(() => callback?.Invoke(this, response));
            });
        }
    }
}
