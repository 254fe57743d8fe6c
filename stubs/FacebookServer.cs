// Stand-in for Facebook's servers, a sign-in service that can't be had here: the OAuth, feed and
// apprequests dialogs and the Graph API, for one user, on a free loopback port. Point
// FACEBOOK_SERVER at Address so that the Facebook stand-in client talks to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Facebook
{
    public sealed class FacebookServer : IDisposable
    {
        public const string UserId = "100001";

        private readonly HttpListener _listener = new HttpListener();
        private readonly HashSet<string> _tokens = new HashSet<string>();
        private int _lastId;

        public FacebookServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Address);
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public string Address { get; private set; }

        public void Dispose()
        {
            _listener.Close();
        }

        private void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(ar);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            lock (_tokens)
            {
                using (HttpListenerResponse response = context.Response)
                    Answer(context.Request, response);
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            string form = request.HasEntityBody ? new StreamReader(request.InputStream).ReadToEnd() : "";
            Dictionary<string, string> values = FacebookClient.Decode(request.Url.Query.TrimStart('?') + "&" + form);
            string redirect, to;
            values.TryGetValue("redirect_uri", out redirect);
            switch (path)
            {
                case "dialog/oauth":
                    string clientId;
                    if (!values.TryGetValue("client_id", out clientId) || clientId.Length == 0)
                    {
                        Write(response, 200, "text/html", "<html><body>Invalid app id: the client_id parameter is missing.</body></html>");
                        return;
                    }
                    // The dialog redirects at once with a new token, while Facebook first shows
                    // its login and consent page; each token here lasts a fixed hour.
                    string token = Guid.NewGuid().ToString("N");
                    _tokens.Add(token);
                    response.Redirect(redirect + "#access_token=" + token + "&expires_in=3600");
                    return;
                case "dialog/feed":
                    // The feed dialog skips the user and answers straight away with a new post id,
                    // such as 100001_1.
                    response.Redirect(redirect + "?post_id=" + UserId + "_" + ++_lastId + "#_=_");
                    return;
                case "dialog/apprequests":
                    if (!values.TryGetValue("to", out to) || to.Length == 0)
                    {
                        response.Redirect(redirect + "#_=_");
                        return;
                    }
                    string[] ids = to.Split(',');
                    response.Redirect(redirect + "?request=" + ++_lastId + string.Concat(ids.Select((id, i) => "&to%5B" + i + "%5D=" + Uri.EscapeDataString(id.Trim()))) + "#_=_");
                    return;
            }

            string accessToken;
            if (!values.TryGetValue("access_token", out accessToken) || !_tokens.Contains(accessToken))
            {
                Write(response, 400, "application/json", "{\"error\":{\"message\":\"Invalid OAuth access token.\",\"type\":\"OAuthException\"}}");
                return;
            }
            values.Remove("access_token");
            object answer;
            if (request.HttpMethod == "POST")
                answer = new Dictionary<string, object> { { "id", UserId + "_" + ++_lastId } };
            else if (request.HttpMethod == "DELETE")
                answer = new Dictionary<string, object> { { "success", true } };
            else
                answer = new Dictionary<string, object> { { "id", UserId }, { "path", path }, { "parameters", values } };
            Write(response, 200, "application/json", JsonSerializer.Serialize(answer));
        }

        private static void Write(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
