// Stand-in for Discord's webhook endpoint (Discord can't be reached here), for local runs and tests:
//   WebhookStub.exe <port> <webhook id> <token> <output folder>
// Listens on 127.0.0.1 only, checks a message as Discord would and writes each accepted one to the folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace WebhookStub
{
    public class Server : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        readonly string path, dir;
        int count;

        public Server(int port, string id, string token, string outDir)
        {
            path = "/api/webhooks/" + id + "/" + token;
            dir = outDir;
            Directory.CreateDirectory(dir);
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose() { try { http.Close(); } catch { } }

        void Loop()
        {
            while (http.IsListening)
            {
                HttpListenerContext c;
                try { c = http.GetContext(); } catch { return; }
                try { Handle(c); } catch (Exception e) { Answer(c, 500, Err(e.Message, 0)); }
            }
        }

        static string Err(string message, int code)
        {
            return new JavaScriptSerializer().Serialize(new Dictionary<string, object> { { "message", message }, { "code", code } });
        }

        static void Answer(HttpListenerContext c, int status, string json)
        {
            c.Response.StatusCode = status;
            if (json != null)
            {
                var b = Encoding.UTF8.GetBytes(json);
                c.Response.ContentType = "application/json";
                c.Response.OutputStream.Write(b, 0, b.Length);
            }
            c.Response.Close();
        }

        void Handle(HttpListenerContext c)
        {
            if (c.Request.HttpMethod != "POST" || c.Request.Url.AbsolutePath.TrimEnd('/') != path)
            { Answer(c, 404, Err("Unknown Webhook", 10015)); return; }
            var ms = new MemoryStream();
            c.Request.InputStream.CopyTo(ms);
            byte[] body = ms.ToArray();
            string type = c.Request.ContentType ?? "", json = null;
            var files = new List<KeyValuePair<string, byte[]>>();
            if (type.StartsWith("multipart/form-data"))
            {
                foreach (var part in Parts(body, Regex.Match(type, "boundary=\"?([^\";]+)").Groups[1].Value))
                {
                    string name = Regex.Match(part.Key, "name=\"([^\"]*)\"").Groups[1].Value;
                    var fn = Regex.Match(part.Key, "filename=\"([^\"]*)\"");
                    if (name == "payload_json") json = Encoding.UTF8.GetString(part.Value);
                    else if (name.StartsWith("files[") && fn.Success) files.Add(new KeyValuePair<string, byte[]>(fn.Groups[1].Value, part.Value));
                }
            }
            else if (type.StartsWith("application/json")) json = Encoding.UTF8.GetString(body);

            Dictionary<string, object> msg;
            try { msg = new JavaScriptSerializer().DeserializeObject(json ?? "") as Dictionary<string, object>; }
            catch { msg = null; }
            if (msg == null) { Answer(c, 400, Err("The request body contains invalid JSON.", 50109)); return; }
            string content = msg.ContainsKey("content") ? msg["content"] as string ?? "" : "";
            var embeds = (msg.ContainsKey("embeds") ? msg["embeds"] as IEnumerable : null)?.OfType<Dictionary<string, object>>().ToList()
                ?? new List<Dictionary<string, object>>();
            string bad = content.Length > 2000 ? "content: Must be 2000 or fewer in length."
                : embeds.Count > 10 ? "embeds: Must be 10 or fewer in length."
                : embeds.Any(e => Len(e, "title") > 256) ? "embeds.title: Must be 256 or fewer in length."
                : embeds.Any(e => Len(e, "description") > 4096) ? "embeds.description: Must be 4096 or fewer in length."
                : files.Count > 10 ? "files: Must be 10 or fewer in length." : null;
            if (bad != null) { Answer(c, 400, Err("Invalid Form Body (" + bad + ")", 50035)); return; }
            if (content.Length == 0 && embeds.Count == 0 && files.Count == 0) { Answer(c, 400, Err("Cannot send an empty message", 50006)); return; }

            int n = Interlocked.Increment(ref count);
            File.WriteAllText(Path.Combine(dir, n + ".json"), json, Encoding.UTF8);
            foreach (var f in files) File.WriteAllBytes(Path.Combine(dir, n + "-" + Path.GetFileName(f.Key)), f.Value);
            string title = embeds.Count > 0 ? embeds[0].ContainsKey("title") ? embeds[0]["title"] as string : "" : content;
            Console.WriteLine("#{0}: {1} ({2} dosya)", n, title, files.Count);
            Answer(c, 204, null);
        }

        static int Len(Dictionary<string, object> e, string key) { return e.ContainsKey(key) ? (e[key] as string ?? "").Length : 0; }

        // multipart parts as (headers, body)
        static IEnumerable<KeyValuePair<string, byte[]>> Parts(byte[] body, string boundary)
        {
            byte[] sep = Encoding.ASCII.GetBytes("--" + boundary);
            int at = Find(body, sep, 0);
            while (at >= 0)
            {
                int start = at + sep.Length;
                if (start + 2 > body.Length || (body[start] == '-' && body[start + 1] == '-')) yield break;
                int next = Find(body, sep, start);
                if (next < 0) yield break;
                int head = Find(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (head < 0 || head > next) yield break;
                int end = next - 2; // CRLF before the boundary
                yield return new KeyValuePair<string, byte[]>(Encoding.UTF8.GetString(body, start, head - start),
                    body.Skip(head + 4).Take(end - head - 4).ToArray());
                at = next;
            }
        }

        static int Find(byte[] b, byte[] p, int from)
        {
            for (int i = from; i <= b.Length - p.Length; i++)
            {
                int j = 0;
                while (j < p.Length && b[i + j] == p[j]) j++;
                if (j == p.Length) return i;
            }
            return -1;
        }

        static void Main(string[] args)
        {
            if (args.Length != 4) { Console.WriteLine("usage: WebhookStub.exe <port> <webhook id> <token> <output folder>"); Environment.Exit(2); }
            using (new Server(int.Parse(args[0]), args[1], args[2], args[3]))
            {
                Console.WriteLine("http://127.0.0.1:{0}/api/webhooks/{1}/{2} -> {3}", args[0], args[1], args[2], Path.GetFullPath(args[3]));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
