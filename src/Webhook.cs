/*
 * Posts a scan verdict and summary to a Discord webhook. Send lists entries from Cheats.From and
 * Cheats.Suspicious inside a size budget. It first posts an embed with the report and logo
 * attached as multipart, then retries without the logo, and finally sends plain JSON text. Post
 * performs each HTTP request and returns null on success or an error message. Every attempt is
 * logged to a file under AppData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace WeldaZa
{
    internal static class Webhook
    {
        /// <summary>
        /// MaxJsonLength is raised so that long payloads do not hit the serializer's default length
        /// limit.
        /// </summary>
        static readonly JavaScriptSerializer Js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        const string Embedded = "";

        /// <summary>Webhook URL'i: önce sabit değere, o boşsa exe'nin yanındaki webhook.txt'ye bakılır.</summary>
        public static string Url
        {
            get
            {
                // A non-blank embedded value takes priority over the file and is trimmed.
                if (!string.IsNullOrWhiteSpace(Embedded)) return Embedded.Trim();
                try
                {
                    // The webhook.txt file next to the executable is read fresh on each access.
                    // Any exception is swallowed and gives "", which Send and Test report as not
                    // configured.
                    string p = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "webhook.txt");
                    if (File.Exists(p)) return File.ReadAllText(p).Trim();
                }
                catch { }
                return "";
            }
        }

        /// <summary>
        /// Null or empty text gives "-". Longer text is cut to n-1 characters plus an ellipsis, so
        /// Cut("abcdef", 4) gives "abc…".
        /// </summary>
        static string Cut(string s, int n)
        {
            if (string.IsNullOrEmpty(s)) return "-";
            return s.Length <= n ? s : s.Substring(0, n - 1) + "…";
        }

        /// <summary>Gömülü logo.</summary>
        static byte[] Logo()
        {
            try
            {
                // A missing resource gives a null stream, so CopyTo throws. The catch then returns
                // null and no logo is attached.
                using (Stream st = typeof(Webhook).Assembly.GetManifestResourceStream("WeldaZa.logo.png"))
                using (MemoryStream ms = new MemoryStream())
                {
                    st.CopyTo(ms);
                    return ms.ToArray();
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns null on success, otherwise an error string. "TEMİZ" gives a light color,
        /// "ŞÜPHELİ" amber, and any other verdict red.
        /// </summary>
        public static string Send(Scanner s, string discordId, string verdict, double secs, string report)
        {
            string url = Url;
            if (string.IsNullOrEmpty(url)) return "Webhook ayarlı değil";

            bool clean = verdict == "TEMİZ";
            bool susp = verdict == "ŞÜPHELİ";
            int color = clean ? 0xF5F5F5 : susp ? 0xF5A524 : 0xFF3B4A;
            string icon = clean ? "✅" : susp ? "⚠️" : "⛔";
            List<Cheat> cheats = Cheats.From(s.Findings);
            List<Cheat> suspects = Cheats.Suspicious(s.Findings);

            // For example, 125 seconds gives "2 dk 5 sn", because the cast truncates TotalMinutes.
            TimeSpan ts = TimeSpan.FromSeconds(secs);
            string footer = string.Format("{0} • {1} dk {2} sn • {3:N0} dosya",
                s.Deep ? "Derin tarama" : "Hızlı tarama", (int)ts.TotalMinutes, ts.Seconds, s.FileCount);

            StringBuilder sb = new StringBuilder();
            sb.Append("**Key:** `" + discordId + "`\n");
            if (clean) sb.Append("\nBilgisayarında hile veya şüpheli bir şey bulunamadı.");
            if (cheats.Count > 0)
            {
                sb.Append(string.Format("\n**⛔ HİLELER ({0})**\n", cheats.Count));
                int shown = 0;
                foreach (Cheat c in cheats)
                {
                    // Backticks in the file label become apostrophes so they cannot close the
                    // inline code span.
                    string block = "\n**" + Cut(c.Name, 40) + "**\n`" + Cut(c.File, 60).Replace("`", "'") + "` — " + c.Where + "\n";
                    if (!string.IsNullOrEmpty(c.Detail)) block += "└ " + Cut(c.Detail, 140) + "\n";
                    // Cheat blocks stop at 3,500 characters to leave room for suspects, which stop
                    // at 3,900, under Discord's 4,096-character description limit. With 10 cheats
                    // and 7 shown, the note reads "… ve 3 hile daha".
                    if (sb.Length + block.Length > 3500)
                    { sb.Append(string.Format("*… ve {0} hile daha (ekteki raporda)*\n", cheats.Count - shown)); break; }
                    sb.Append(block); shown++;
                }
            }
            if (suspects.Count > 0)
            {
                sb.Append(string.Format("\n**⚠️ ŞÜPHELİ ({0})**\n", suspects.Count));
                int shown = 0;
                foreach (Cheat c in suspects)
                {
                    // Entries with file "—" are system traces, so only their name is shown.
                    string block = c.File == "—" ? "• " + Cut(c.Name, 60) : "• **" + Cut(c.Name, 40) + "** — `" + Cut(c.File, 50).Replace("`", "'") + "`";
                    block += " (" + Cut(c.Where, 40) + ")\n";
                    if (sb.Length + block.Length > 3900)
                    { sb.Append(string.Format("*… ve {0} şüpheli daha (ekteki raporda)*", suspects.Count - shown)); break; }
                    sb.Append(block); shown++;
                }
            }
            string desc = sb.ToString();

            // ── mesaj: büyük başlık, logo, rapor ekli ──
            Dictionary<string, object> first = new Dictionary<string, object>
            {
                { "username", "WELDAZA" },
                { "content", "🛡️ **Yeni PC Check** • `" + discordId + "` • " + icon + " **" + verdict + "**" },
                { "allowed_mentions", new Dictionary<string, object> { { "parse", new string[0] } } },
                { "embeds", new object[] {
                    new Dictionary<string, object>
                    {
                        { "author", new Dictionary<string, object> { { "name", "WELDAZA • PC Check" }, { "icon_url", "attachment://logo.png" } } },
                        { "title", icon + "  " + verdict },
                        { "description", desc },
                        { "color", color },
                        { "thumbnail", new Dictionary<string, object> { { "url", "attachment://logo.png" } } },
                        { "footer", new Dictionary<string, object> { { "text", footer }, { "icon_url", "attachment://logo.png" } } },
                        { "timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ") }
                    } } }
            };
            if (clean) report = null;          // temiz tarama: rapor dosyası yok

            byte[] logo = Logo();
            string err = PostMultipart(url, Js.Serialize(first), discordId, report, logo);
            if (err == null) return null;

            // ── yedek: aynı mesaj, sade ve logosuz ──
            Dictionary<string, object> embed = (Dictionary<string, object>)((object[])first["embeds"])[0];
            embed.Remove("thumbnail");
            embed["author"] = new Dictionary<string, object> { { "name", "WELDAZA • PC Check" } };
            embed["footer"] = new Dictionary<string, object> { { "text", "WELDAZA v11.0.0" } };
            if (PostMultipart(url, Js.Serialize(first), discordId, report, null) == null) return null;

            // ── son çare: DÜZ YAZI (embed değil, rol etiketleme yok) ──
            string plain = "🛡️ `" + discordId + "` " + icon + " **" + verdict + "**\n"
                + string.Join("\n", cheats.Select(c => "⛔ **" + c.Name + "** — `" + c.File + "` (" + c.Where + ")"))
                + "\n" + string.Join("\n", suspects.Select(c => "⚠️ " + c.Name + " — " + c.File));
            // The last attempt sends plain JSON with no attachments and content cut to 1,990
            // characters, under Discord's 2,000 limit. An empty "parse" list stops Discord from
            // turning text into mentions.
            Dictionary<string, object> plainMsg = new Dictionary<string, object>
            {
                { "username", "WELDAZA" },
                { "content", Cut(plain, 1990) },
                { "allowed_mentions", new Dictionary<string, object> { { "parse", new string[0] } } }
            };
            if (PostJson(url, Js.Serialize(plainMsg)) == null) return null;
            // If all three attempts fail, the error from the first attempt is returned.
            return err;
        }

        /// <summary>
        /// Sends a short text message naming this machine and uses the same null-on-success
        /// convention.
        /// </summary>
        public static string Test()
        {
            string url = Url;
            if (string.IsNullOrEmpty(url)) return "Webhook ayarlı değil";
            return PostJson(url, Js.Serialize(new Dictionary<string, object>
            {
                { "username", "WELDAZA" },
                { "content", "🧪 WELDAZA bağlantı testi • " + Environment.MachineName + " • v11.0.0" },
                { "allowed_mentions", new Dictionary<string, object> { { "parse", new string[0] } } }
            }));
        }

        /// <summary>
        /// Appends a timestamped line to gonderim_log.txt. Any failure is ignored so that logging
        /// cannot break sending.
        /// </summary>
        static void Log(string line)
        {
            try
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WeldaZa");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "gonderim_log.txt"), string.Format("[{0:dd.MM.yyyy HH:mm:ss}] {1}\r\n", DateTime.Now, line));
            }
            catch { }
        }

        /// <summary>JSON + isteğe bağlı dosyalar (rapor, logo) ile tek bir POST.</summary>
        static string PostMultipart(string url, string json, string discordId, string report, byte[] logo)
        {
            // A random GUID in the boundary makes it unlikely to appear inside the JSON or the
            // report.
            string b = "----PRIVERIO" + Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            Action<string> W = delegate(string x) { byte[] e = Encoding.UTF8.GetBytes(x); body.Write(e, 0, e.Length); };
            Action<byte[]> Bin = delegate(byte[] x) { body.Write(x, 0, x.Length); };

            // Discord reads the message from the payload_json part and attachments from the
            // files[n] parts.
            W("--" + b + "\r\nContent-Disposition: form-data; name=\"payload_json\"\r\nContent-Type: application/json\r\n\r\n");
            W(json);
            // File parts are numbered in order, so the logo is files[0] without a report and
            // files[1] with one.
            int n = 0;
            if (report != null)
            {
                W("\r\n--" + b + "\r\nContent-Disposition: form-data; name=\"files[" + (n++) + "]\"; filename=\"rapor_" + discordId + ".txt\"\r\nContent-Type: text/plain\r\n\r\n");
                Bin(Encoding.UTF8.GetBytes(report));
            }
            if (logo != null)
            {
                W("\r\n--" + b + "\r\nContent-Disposition: form-data; name=\"files[" + (n++) + "]\"; filename=\"logo.png\"\r\nContent-Type: image/png\r\n\r\n");
                Bin(logo);
            }
            // The closing boundary ends in "--".
            W("\r\n--" + b + "--\r\n");
            return Post(url, body.ToArray(), "multipart/form-data; boundary=" + b);
        }

        static string PostJson(string url, string json)
        {
            return Post(url, Encoding.UTF8.GetBytes(json), "application/json");
        }

        static string Post(string url, byte[] data, string contentType)
        {
            try
            {
                // If setting TLS 1.2 and 1.3 together throws, TLS 1.2 alone is used. This is a
                // process-wide setting.
                try { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13; }
                catch { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; }
                // The body is sent at once, without waiting for a 100-Continue reply.
                ServicePointManager.Expect100Continue = false;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                req.ContentType = contentType;
                req.UserAgent = "DiscordBot (https://pccheck.example, 11.0.0) WELDAZA";
                req.Accept = "application/json";
                req.KeepAlive = false;
                req.Timeout = 60000;
                req.ReadWriteTimeout = 60000;
                req.ContentLength = data.Length;
                using (Stream rs = req.GetRequestStream()) rs.Write(data, 0, data.Length);
                // The response is only used for logging the status and is disposed right away.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    Log(string.Format("OK {0} ({1} bayt)", (int)resp.StatusCode, data.Length));
                return null;
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse r)
            {
                // HTTP error statuses arrive as a WebException that carries a response. Its body
                // is read and cut to 300 characters for the log and the message.
                string b = ""; try { using (StreamReader sr = new StreamReader(r.GetResponseStream())) b = sr.ReadToEnd(); } catch { }
                if (b.Length > 300) b = b.Substring(0, 300);
                Log(string.Format("HATA {0}: {1}", (int)r.StatusCode, b));
                // A 404 or 401 is reported as a deleted webhook or a wrong link. Any other status
                // returns the status and the body.
                if (r.StatusCode == HttpStatusCode.NotFound || r.StatusCode == HttpStatusCode.Unauthorized)
                    return "Webhook silinmiş veya link yanlış (" + ((int)r.StatusCode) + ")";
                return "Discord hatası " + ((int)r.StatusCode) + ": " + b;
            }
            catch (Exception ex)
            {
                // Other failures, such as DNS, timeout or TLS errors, also include the inner
                // exception's message.
                string det = ex.InnerException != null ? " / " + ex.InnerException.Message : "";
                Log("BAĞLANTI HATASI: " + ex.Message + det);
                return "Bağlantı hatası: " + ex.Message + det;
            }
        }
    }
}
