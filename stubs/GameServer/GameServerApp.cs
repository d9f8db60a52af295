// Stands in for the game's server: answers login, join-game and leave-game with JSON on 127.0.0.1.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
    public static class GameServerApp
    {
        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 2022;
            var listener = Start(port);
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            Task.Run(() => { while (Console.In.ReadLine() != null) { } done.Set(); });
            done.Wait();
            listener.Stop();
        }

        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Answer(context));
                }
            });
            return listener;
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var fields = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            object data = Reply(request.Url.AbsolutePath.Trim('/'), fields);
            byte[] body = JsonSerializer.SerializeToUtf8Bytes(data == null ? (object)new { status = 0 } : new { status = 1, data }, json);
            var response = context.Response;
            response.StatusCode = data == null ? 404 : 200;
            response.ContentType = "application/json";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        private static object Reply(string path, NameValueCollection fields)
        {
            switch (path)
            {
                case "login":
                    return new
                    {
                        userInfor = new { guid = fields["guid"], nickname = fields["nickname"] },
                        userData = new { },
                        gameList = new[] { new { type = "1", name = "Classic" }, new { type = "2", name = "Survival" } }
                    };
                case "join-game":
                    string gameType = fields["gameType"];
                    int.TryParse(gameType, out int type);
                    return new
                    {
                        gameType,
                        tables = Enumerable.Range(1, 3).Select(i => new
                        {
                            tableGuid = gameType + "-" + i,
                            name = "Table " + i,
                            gold = (1000 * i).ToString(),
                            count = i - 1,
                            max = 4,
                            type
                        }).ToArray()
                    };
                case "leave-game":
                    return new { };
            }
            return null;
        }
    }
}
