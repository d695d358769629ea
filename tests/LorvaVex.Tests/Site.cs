using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// The tests share one site and one database, and one turns the debug user's administrator flag off for a moment.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorvaVex.Tests
{
    /// <summary>
    /// The site as scripts/test.sh starts it (scripts/start.sh), reached over HTTP with a
    /// cookie-keeping client: LORVAVEX_URL, else http://127.0.0.1:8080/.
    /// </summary>
    public static class Site
    {
        public static readonly Uri Url = new Uri(Environment.GetEnvironmentVariable("LORVAVEX_URL") ?? "http://127.0.0.1:8080/");

        /// <summary>A client with its own session; signed in (as the debug user) when asked.</summary>
        public static HttpClient Client(bool signIn = true, Uri url = null)
        {
            var handler = new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true };
            var client = new HttpClient(handler) { BaseAddress = url ?? Url };
            if (signIn)
                client.GetString("Home/Index");
            return client;
        }

        public static string GetString(this HttpClient client, string path)
        {
            return client.GetStringAsync(path).Result;
        }

        /// <summary>Posts form fields, with the anti-forgery token of the page at tokenPage when given.</summary>
        public static HttpResponseMessage Post(this HttpClient client, string path, IDictionary<string, string> fields, string tokenPage = null)
        {
            var form = new List<KeyValuePair<string, string>>(fields);
            if (tokenPage != null)
            {
                var html = client.GetString(tokenPage);
                var token = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
                form.Add(new KeyValuePair<string, string>("__RequestVerificationToken", token));
            }
            return client.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        }

        public static string PostString(this HttpClient client, string path, IDictionary<string, string> fields, string tokenPage = null)
        {
            return client.Post(path, fields, tokenPage).Content.ReadAsStringAsync().Result;
        }
    }
}
