// Stand-in for the game's server: the start. Listens on 127.0.0.1 and answers, by Host header and
// path, the hosts that the client names (the game API under kimura-app.example/v2/ and
// game-server.example/v3/, the PIN check, the expansion-file host and the connection check).
// Everything is kept in memory for as long as the process runs.
//
//   dotnet run --project stubs/GameServer -- --port 5080      (or MMAF_SERVER_PORT; default 5080)
//   optional: --pin 1234 (or MMAF_PIN, read at each check), the PIN that the PIN check lets through
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 5080;

        private static readonly object m_Lock = new object();
        private static Api m_Api;
        private static string m_Pin;

        public static void Main(string[] args)
        {
            int port = int.Parse(Setting(args, "--port", "MMAF_SERVER_PORT") ?? DefaultPort.ToString());
            m_Pin = Setting(args, "--pin", "MMAF_PIN");
            m_Api = new Api();

            var builder = WebApplication.CreateBuilder(new string[0]);
            builder.Logging.ClearProviders();
            WebApplication app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);
            app.Run(Handle);

            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + " (client: MMAF_HOST=127.0.0.1:" + port + ")");
            app.Run();
        }

        private static string Setting(string[] args, string name, string env)
        {
            int i = Array.IndexOf(args, name);
            if (i >= 0 && i + 1 < args.Length)
            {
                return args[i + 1];
            }
            string value = Environment.GetEnvironmentVariable(env);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        private static async Task Handle(HttpContext ctx)
        {
            HttpRequest req = ctx.Request;
            string host = req.Host.Host.ToLowerInvariant();
            string path = req.Path.Value ?? "/";
            // The client's HTTP stand-in sends PUT as a form POST carrying this header.
            string method = req.Headers["X-Unity-Override"].ToString();
            if (method == string.Empty)
            {
                method = req.Method;
            }

            var form = new Dictionary<string, string>();
            if (req.HasFormContentType)
            {
                foreach (var field in await req.ReadFormAsync())
                {
                    form[field.Key] = field.Value.ToString();
                }
            }

            Answer answer;
            lock (m_Lock)
            {
                answer = Route(host, method, path, req, form);
            }

            Console.WriteLine(method + " " + host + path + " -> " + answer.Status);
            ctx.Response.StatusCode = answer.Status;
            ctx.Response.Headers["X-Powered-By"] = "GameServer stand-in";
            if (answer.Body != null && answer.Status != 204 && !HttpMethods.IsHead(req.Method))
            {
                ctx.Response.ContentType = "application/json";
                await ctx.Response.WriteAsync(answer.Body, Encoding.UTF8);
            }
        }

        private static Answer Route(string host, string method, string path, HttpRequest req, Dictionary<string, string> form)
        {
            switch (host)
            {
                case "kimura-app.example":
                    return Api("/v2/", method, path, req, form);
                case "game-server.example":
                    return Api("/v3/", method, path, req, form);
                case "auth.pin-service.example":
                case "auth.example":
                    return path == "/pin.php" ? CheckPin(req.Query["pin"].ToString()) : Answer.Error(404, "no route");
                case "www.google.com":
                    // The client's connection check: a HEAD that only needs a good status.
                    return new Answer(200, null);
                case "obb.example":
                    return Answer.Error(404, "no expansion files are kept");
                default:
                    return Answer.Error(404, "unknown host " + host);
            }
        }

        private static Answer Api(string version, string method, string path, HttpRequest req, Dictionary<string, string> form)
        {
            if (!path.StartsWith(version, StringComparison.Ordinal) && path + "/" != version)
            {
                return Answer.Error(404, "no route");
            }
            string rest = path.Length > version.Length ? path.Substring(version.Length) : string.Empty;
            var call = new Call(method.ToUpperInvariant(), rest.Split('/'), form, name => req.Headers[name].ToString());
            return m_Api.Handle(call);
        }

        private static Answer CheckPin(string pin)
        {
            // Without --pin, MMAF_PIN is read at each check, so a PIN set later applies.
            string wanted = m_Pin ?? Setting(new string[0], "--pin", "MMAF_PIN");
            if (wanted == null)
            {
                return new Answer(200, "{\"return\":\"fail\",\"reason\":\"No PIN is set on this server\"}");
            }
            if (pin != wanted)
            {
                return new Answer(200, "{\"return\":\"fail\",\"reason\":\"Wrong PIN\"}");
            }
            return new Answer(200, "{\"return\":\"pass\"}");
        }
    }
}
