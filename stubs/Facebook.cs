// Stand-in for the Facebook SDK (namespace Facebook), which no registry here serves: a small client
// that builds the dialogs' addresses, reads the OAuth dialog's redirect and sends real requests to
// the Graph API. The environment variable FACEBOOK_SERVER (such as http://127.0.0.1:PORT/), when
// set, replaces the dialogs' and the Graph API's hosts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Facebook
{
    public sealed class HttpWebRequestWrapper
    {
        internal readonly HttpWebRequest Request;

        public HttpWebRequestWrapper(HttpWebRequest request)
        {
            Request = request;
        }

        public IWebProxy Proxy
        {
            get { return Request.Proxy; }
            set { Request.Proxy = value; }
        }
    }

    public sealed class FacebookOAuthResult
    {
        public bool IsSuccess { get; internal set; }
        public string AccessToken { get; internal set; }
        public DateTime Expires { get; internal set; }
    }

    public sealed class FacebookApiEventArgs : EventArgs
    {
        private readonly JsonElement _result;

        internal FacebookApiEventArgs(Exception error, JsonElement result)
        {
            Error = error;
            _result = result;
        }

        public Exception Error { get; private set; }

        /// <summary>
        /// Gives a boxed JsonElement, or a default one when the body was not JSON; the SDK gives
        /// its own parsed JSON object or array instead.
        /// </summary>
        public object GetResultData()
        {
            return _result;
        }
    }

    public sealed class FacebookClient
    {
        private static Func<Uri, HttpWebRequestWrapper> s_RequestFactory;

        public FacebookClient()
        {
        }

        public FacebookClient(string accessToken)
        {
            AccessToken = accessToken;
        }

        public string AppId { get; set; }
        public string AppSecret { get; set; }
        public string AccessToken { get; set; }

        public event EventHandler<FacebookApiEventArgs> GetCompleted;
        public event EventHandler<FacebookApiEventArgs> PostCompleted;
        public event EventHandler<FacebookApiEventArgs> DeleteCompleted;

        public static void SetDefaultHttpWebRequestFactory(Func<Uri, HttpWebRequestWrapper> factory)
        {
            s_RequestFactory = factory;
        }

        public Uri GetLoginUrl(IDictionary<string, object> parameters)
        {
            return GetDialogUrl("oauth", parameters);
        }

        public Uri GetDialogUrl(string dialog, IDictionary<string, object> parameters)
        {
            return new Uri(Host("www.facebook.com") + "dialog/" + dialog + "?" + Encode(parameters));
        }

        /// <summary>
        /// Reads access_token and expires_in, or error, from the fragment or the query; false when
        /// the address carries neither.
        /// </summary>
        public bool TryParseOAuthCallbackUrl(Uri url, out FacebookOAuthResult result)
        {
            Dictionary<string, string> values = Decode(url.Query.TrimStart('?') + "&" + url.Fragment.TrimStart('#'));
            result = null;
            string token, expiresIn;
            if (values.TryGetValue("access_token", out token) && values.TryGetValue("expires_in", out expiresIn))
                result = new FacebookOAuthResult { IsSuccess = true, AccessToken = token, Expires = DateTime.UtcNow.AddSeconds(double.Parse(expiresIn)) };
            else if (values.ContainsKey("error"))
                result = new FacebookOAuthResult();
            return result != null;
        }

        public void GetAsync(string path, IDictionary<string, object> parameters = null)
        {
            Send("GET", path, parameters, () => GetCompleted);
        }

        public void PostAsync(string path, IDictionary<string, object> parameters)
        {
            Send("POST", path, parameters, () => PostCompleted);
        }

        /// <summary>
        /// userState is ignored here, while the SDK hands it back on the completed event's
        /// arguments.
        /// </summary>
        public void DeleteAsync(string path, IDictionary<string, object> parameters, object userState)
        {
            Send("DELETE", path, parameters, () => DeleteCompleted);
        }

        private void Send(string method, string path, IDictionary<string, object> parameters, Func<EventHandler<FacebookApiEventArgs>> completed)
        {
            var all = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            if (!all.ContainsKey("access_token") && !string.IsNullOrEmpty(AccessToken))
                all["access_token"] = AccessToken;
            string query = Encode(all);
            Task.Run(() =>
            {
                FacebookApiEventArgs args;
                try
                {
                    string address = Host("graph.facebook.com") + path;
                    if (method != "POST")
                        address += (path.Contains("?") ? "&" : "?") + query;
                    Uri uri = new Uri(address);
                    HttpWebRequest request = s_RequestFactory != null ? s_RequestFactory(uri).Request : (HttpWebRequest)WebRequest.Create(uri);
                    request.Method = method;
                    if (method == "POST")
                    {
                        request.ContentType = "application/x-www-form-urlencoded";
                        byte[] body = Encoding.UTF8.GetBytes(query);
                        using (Stream stream = request.GetRequestStream())
                            stream.Write(body, 0, body.Length);
                    }
                    args = new FacebookApiEventArgs(null, ReadJson(request.GetResponse()));
                }
                catch (WebException e) when (e.Response != null)
                {
                    JsonElement answer = ReadJson(e.Response);
                    JsonElement error, message = default(JsonElement);
                    bool fromServer = answer.ValueKind == JsonValueKind.Object && answer.TryGetProperty("error", out error) && error.TryGetProperty("message", out message);
                    // Errors come as a plain Exception that carries the server's message, while
                    // the SDK raises its own exception types, such as FacebookOAuthException.
                    args = new FacebookApiEventArgs(new Exception(fromServer ? message.GetString() : e.Message), answer);
                }
                catch (Exception e)
                {
                    args = new FacebookApiEventArgs(e, default(JsonElement));
                }
                EventHandler<FacebookApiEventArgs> handler = completed();
                if (handler != null)
                    handler(this, args);
            });
        }

        private static JsonElement ReadJson(WebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                try
                {
                    return JsonDocument.Parse(reader.ReadToEnd()).RootElement.Clone();
                }
                catch (JsonException)
                {
                    return default(JsonElement);
                }
            }
        }

        private static string Host(string realHost)
        {
            string server = Environment.GetEnvironmentVariable("FACEBOOK_SERVER");
            return string.IsNullOrEmpty(server) ? "https://" + realHost + "/" : server.TrimEnd('/') + "/";
        }

        private static string Encode(IDictionary<string, object> parameters)
        {
            return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(Convert.ToString(p.Value))));
        }

        internal static Dictionary<string, string> Decode(string query)
        {
            var values = new Dictionary<string, string>();
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                values[WebUtility.UrlDecode(key)] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return values;
        }
    }
}
