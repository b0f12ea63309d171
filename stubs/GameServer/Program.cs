// Stand-in for the game's backend server: answers the addresses the client calls (service urls,
// login, start-up data, command collections, any other POST) on this machine, and prints one line
// per request. Usage: GameServer <port>; it serves localhost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalleMex.GameServer
{
    public class Server
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, int> _playerIds = new Dictionary<string, int>();
        private readonly Dictionary<string, string> _loginTokens = new Dictionary<string, string>();
        private readonly string _baseUrl;

        /// <summary>
        /// Every request as its method, path and body, in order of arrival.
        /// </summary>
        public readonly List<string> Received = new List<string>();

        public Server(int port)
        {
            _baseUrl = "http://localhost:" + port + "/";
            _listener.Prefixes.Add(_baseUrl);
        }

        public static void Main(string[] args)
        {
            var server = new Server(int.Parse(args[0]));
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server._baseUrl + "urls");
            Console.Out.Flush();
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            _listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }

            HttpListenerRequest request = context.Request;
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            string path = request.Url.AbsolutePath.Trim('/');
            string line = request.HttpMethod + " /" + path + (body.Length > 0 ? " " + body : string.Empty);
            lock (Received)
            {
                Received.Add(line + " player=" + request.Headers["x-player-id"] + " token=" + request.Headers["x-authentication-token"]);
            }
            Console.WriteLine(line);

            int status = 200;
            JObject reply;
            lock (_playerIds)
            {
                reply = Answer(request, path, body, ref status);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private JObject Answer(HttpListenerRequest request, string path, string body, ref int status)
        {
            switch (request.HttpMethod + " " + path)
            {
                case "GET urls":
                    var urls = new Dictionary<string, string>
                    {
                        { "LOGIN", "login" }, { "COMMANDS", "commands" }, { "TRANSACTIONS", "transactions" },
                        { "dwh_events", "events/:event_name:" }, { "error_logs", "logs" }
                    };
                    return Reply(new JObject { ["Urls"] = new JArray(urls.Select(u => new JObject { ["Name"] = u.Key, ["Url"] = _baseUrl + u.Value })) });
                case "POST login":
                    return Login(JObject.Parse(body), ref status);
                case "GET data/player_profile":
                    string name = "Player " + request.Headers["x-player-id"];
                    return Reply(new JArray(new JObject { ["Type"] = "player_profile", ["data"] = new JObject { ["Name"] = name } }));
                case "GET data/progress":
                    return Reply(new JArray());
                case "POST commands":
                    JObject collection = JObject.Parse(body);
                    Console.WriteLine("commands collection " + collection["Id"] + " with " + ((JArray)collection["Commands"]).Count + " commands");
                    return Reply(null);
            }
            if (request.HttpMethod == "POST")
            {
                return Reply(null);
            }
            status = 404;
            return Error(404, "Unknown address " + path);
        }

        /// <summary>
        /// A guest is known by its device id, a saved login by a token this server issued; any
        /// other token is refused with code 2.
        /// </summary>
        private JObject Login(JObject login, ref int status)
        {
            string identity = (string)login["Identity"];
            string loginType = (string)login["LoginType"];
            if (loginType == "login_token")
            {
                if (!_loginTokens.TryGetValue(identity, out identity))
                {
                    status = 500;
                    return Error(2, "Login token was not issued here");
                }
            }
            if (!_playerIds.TryGetValue(identity, out int playerId))
            {
                playerId = 1000 + _playerIds.Count + 1;
                _playerIds.Add(identity, playerId);
            }
            string loginToken = "login-" + Guid.NewGuid().ToString("N");
            _loginTokens[loginToken] = identity;
            return Reply(new JObject
            {
                ["PlayerId"] = playerId.ToString(),
                ["AuthenticationToken"] = "auth-" + playerId + "-" + Guid.NewGuid().ToString("N"),
                ["LoginToken"] = loginToken,
                ["DeviceId"] = loginType == "guest" ? identity : string.Empty,
                ["InitialDataUrls"] = new JArray(new JArray(_baseUrl + "data/player_profile"), new JArray(_baseUrl + "data/progress"))
            });
        }

        private static JObject Reply(JToken data)
        {
            return new JObject { ["Success"] = true, ["Time"] = DateTime.UtcNow, ["Data"] = data };
        }

        private static JObject Error(int code, string message)
        {
            return new JObject { ["Success"] = false, ["Time"] = DateTime.UtcNow, ["Error"] = new JObject { ["Code"] = code, ["Message"] = message } };
        }
    }
}
