/*
 * Drives the main window end to end: the start screen, key checks, the start button's refusals,
 * and a full quick scan whose result goes to the local webhook. xUnit builds a new instance for
 * each test, so the constructor's Fx.Home() gives every test fresh folders.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WeldaZa.Tests
{
    public class ProgramTests
    {
        public ProgramTests() { Fx.Home(); }

        [Fact]
        public void SplashEndsOnStartScreen()
        {
            using (var f = Fx.Start())
            {
                Assert.Null(Fx.Find<Splash>(f));
                Assert.Equal(2, Fx.All(f).OfType<ModeCard>().Count());
                Assert.NotNull(Fx.Find<FToggle>(f));
                Assert.NotNull(Fx.Find<FButton>(f, b => b.Text == "TARAMAYI BAŞLAT"));
            }
        }

        [Fact]
        public void KeyCheckRules()
        {
            string code;
            // Validate returns null for a good key and an error message otherwise; blank input is
            // refused.
            Assert.NotNull(KeyCheck.Validate("  ", out code));
            Assert.NotNull(KeyCheck.Validate("ELD-ABCD-EFG1", out code));   // 1 is not in the alphabet
            Assert.NotNull(KeyCheck.Validate("XYZ-ABCD-EFGH", out code));
            // Spaces are trimmed and letters upper-cased, and the normalized key comes back
            // through code.
            Assert.Null(KeyCheck.Validate(" eld-abcd-efgh ", out code));
            Assert.Equal("ELD-ABCD-EFGH", code);
            KeyCheck.MarkUsed(code);
            // After MarkUsed, the same key is refused with a message that the assertion below
            // shows differs from the format error.
            string used = KeyCheck.Validate("ELD-ABCD-EFGH", out code);
            Assert.NotNull(used);
            Assert.NotEqual(KeyCheck.Validate("ELD-ABCD-EFG1", out code), used);
            // A key that differs by one letter is still valid, so only the exact code is marked as
            // used.
            Assert.Null(KeyCheck.Validate("ELD-ABCD-EFGJ", out code));
        }

        [Fact]
        public void StartButtonRefusesBadKeyAndMissingConsent()
        {
            using (var f = Fx.Start())
            {
                var box = Fx.Find<FInput>(f).Box;
                var start = Fx.Find<FButton>(f, b => b.Text == "TARAMAYI BAŞLAT");
                string code, bad = KeyCheck.Validate("ELD-12", out code);
                box.Text = "ELD-12";
                Fx.Click(start);
                // The label must show exactly the text that Validate returns for that key.
                Assert.NotNull(Fx.Find<Label>(f, l => l.Text == bad));

                box.Text = "ELD-WXYZ-2345";
                Fx.Click(start);
                Assert.NotNull(Fx.Find<Label>(f, l => l.Text == "Devam etmek için onay anahtarını aç."));
                // With consent off nothing starts, so no Ring appears on the form.
                Assert.Null(Fx.Find<Ring>(f));
                // A refused start must leave the key unused.
                Assert.Null(KeyCheck.Validate("ELD-WXYZ-2345", out code));
            }
        }

        // The user's way through: key, quick card, consent, start; every step runs and the result is sent.
        static MainForm Scan(string key)
        {
            var f = Fx.Start();
            Fx.Find<FInput>(f).Box.Text = key;
            // Mode cards are told apart by their Title.
            Fx.Click(Fx.Find<ModeCard>(f, m => m.Title == "Hızlı tarama"));
            Fx.Click(Fx.Find<FToggle>(f));
            Fx.Click(Fx.Find<FButton>(f, b => b.Text == "TARAMAYI BAŞLAT"));
            // Allows up to ten minutes, since every step of a real scan runs here.
            Assert.True(Fx.Pump(() => Fx.Find<BrandHeader>(f, b => b.Sub == "TARAMA TAMAMLANDI") != null, 600000), "scan never ended");
            return f;
        }

        [Fact]
        public void WholeQuickScanIsSent()
        {
            // Gives the quick scan a file it must report, so the sent report has content to check.
            Fx.Put(Fx.Desk("tzxmenu_loader.exe"), "x");
            using (var h = new Fx.Hook())
            using (var f = Scan("ELD-SCAN-2345"))
            {
                Assert.NotNull(Fx.Find<Label>(f, l => l.Text == "Sonucun yetkililere iletildi."));
                Assert.NotNull(Fx.Find<Label>(f, l => l.Text == "ELD-SCAN-2345"));
                // The report arrives in the hook folder under a name built from the key.
                Assert.Contains("tzxmenu_loader.exe", File.ReadAllText(Path.Combine(h.Dir, "1-rapor_ELD-SCAN-2345.txt")));
            }
        }

        [Fact]
        public void FailedSendIsRetriedFromDoneScreen()
        {
            // The hook URL carries a wrong token, so the stub refuses the automatic send.
            using (var h = new Fx.Hook("wrong"))
            using (var f = Scan("ELD-SCAN-2346"))
            {
                Assert.NotNull(Fx.Find<Label>(f, l => l.Text == "Sonuç gönderilemedi. Tekrar dene."));
                var retry = Fx.Find<FButton>(f, b => b.Text == "TEKRAR GÖNDER");
                // Pointing the URL back at the right token before the click lets the retry get
                // through.
                h.Point("tok");
                Fx.Click(retry);
                Assert.True(Fx.Pump(() => retry.Text == "GÖNDERİLDİ ✓"));
                Assert.True(File.Exists(Path.Combine(h.Dir, "1.json")));
            }
        }
    }
}
