/*
 * Tests that Webhook.Send returns null on success and an error message otherwise, checking the
 * sent embed and attached files against the verdict. A scanner with one HILE-level finding makes
 * the message carry the report file. An empty scanner sends only the logo and the JSON.
 */
using System.IO;
using Xunit;

namespace WeldaZa.Tests
{
    public class WebhookTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one.
        /// </summary>
        public WebhookTests() { Fx.Home(); }

        static Scanner WithCheat()
        {
            // Starts empty and adds a single HILE-level finding, so Verdict reflects only that
            // finding.
            var s = new Scanner(false, null);
            s.Findings.Add(new Finding { Level = Scanner.HILE, Cat = "Dosya", Item = "/x/eulen.exe", Detail = "[eulen] değiştirilme: -" });
            return s;
        }

        [Fact]
        public void CheatVerdictArrivesWithReportAndLogo()
        {
            using (var h = new Fx.Hook())
            {
                var s = WithCheat();
                string v = s.Verdict(), rep = Report.Build(s, "ELD-AAAA-BBBB", v, 61);
                Assert.Null(Webhook.Send(s, "ELD-AAAA-BBBB", v, 61, rep));
                var e = h.Embed(1);
                Assert.Contains(v, (string)e["title"]);
                Assert.Contains("Eulen", (string)e["description"]);
                // The exact order matters, and every name carries the message number 1.
                Assert.Equal(new[] { "1-logo.png", "1-rapor_ELD-AAAA-BBBB.txt", "1.json" }, h.Files());
                // The attached report must equal the Report.Build text exactly.
                Assert.Equal(rep, File.ReadAllText(Path.Combine(h.Dir, "1-rapor_ELD-AAAA-BBBB.txt")));
            }
        }

        [Fact]
        public void CleanVerdictArrivesWithoutReport()
        {
            using (var h = new Fx.Hook())
            {
                var s = new Scanner(false, null);
                Assert.Null(Webhook.Send(s, "ELD-AAAA-CCCC", "TEMİZ", 5, Report.Build(s, "ELD-AAAA-CCCC", "TEMİZ", 5)));
                Assert.Contains("TEMİZ", (string)h.Embed(1)["title"]);
                Assert.Equal(new[] { "1-logo.png", "1.json" }, h.Files());
            }
        }

        [Fact]
        public void WrongTokenAndMissingSetting()
        {
            var s = WithCheat();
            using (var h = new Fx.Hook("wrong"))
                Assert.Equal("Webhook silinmiş veya link yanlış (404)", Webhook.Send(s, "ELD-AAAA-BBBB", s.Verdict(), 1, "r"));
            // Runs after the hook is disposed, and expects the not-configured message.
            Assert.Equal("Webhook ayarlı değil", Webhook.Send(s, "ELD-AAAA-BBBB", s.Verdict(), 1, "r"));
        }
    }
}
