/*
 * Tests rules that need no system input: name classification, grouping findings into cheats,
 * report text and the overall verdict. F() builds findings by hand, and the tests add them
 * straight to a scanner's list.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace WeldaZa.Tests
{
    public class RulesTests
    {
        public RulesTests() { Fx.Home(); }

        static Finding F(string level, string cat, string item, string detail)
        { return new Finding { Level = level, Cat = cat, Item = item, Detail = detail }; }

        [Fact]
        public void ClassifyStrongToolWeak()
        {
            string kw;
            // Case and separators are ignored: "Red_Engine-v2" matches with the keyword
            // "redengine".
            Assert.Equal(Scanner.HILE, Scanner.Classify("Red_Engine-v2.EXE", false, out kw));
            Assert.Equal("redengine", kw);
            Assert.Equal(Scanner.SUPHE, Scanner.Classify("ProcessHacker.zip", false, out kw));
            Assert.Equal("processhacker", kw);
            // A weak word such as injector counts only when the second argument is true.
            Assert.Equal(Scanner.SUPHE, Scanner.Classify("my-injector.dll", true, out kw));
            Assert.Null(Scanner.Classify("my-injector.dll", false, out kw));
            Assert.Null(Scanner.Classify("shackle.dll", true, out kw));          // "hack" not at a word start
            Assert.Null(Scanner.Classify("notes.txt", true, out kw));
            Assert.Equal(Scanner.SUPHE, Scanner.Classify("TMAC_v6.exe", true, out kw));
            foreach (var n in new[] { "test_macholib.py", "TargetMachine.h", "SecureClassLoader.java", "firmware_class" })
                Assert.Null(Scanner.Classify(n, true, out kw));       // a short tool word across two words
            // kw is null after a name that matched nothing.
            Assert.Null(kw);
        }

        [Fact]
        public void CheatsGroupAndReportCounts()
        {
            var s = new Scanner(false, null);
            string exe = Fx.Put(Path.Combine(Fx.Base, "eulen.exe"), "x");
            // Two hits for the same keyword from different sources merge into one cheat whose
            // Where joins both sources.
            s.Findings.Add(F(Scanner.HILE, "Dosya", exe, "[eulen] değiştirilme: -"));
            s.Findings.Add(F(Scanner.HILE, "Prefetch", "EULEN.EXE", "[eulen] son çalıştırma: -"));
            s.Findings.Add(F(Scanner.SUPHE, "Klasör", Path.Combine(Fx.Base, "eulen.exe"), "[cheat] klasör"));
            s.Findings.Add(F(Scanner.SUPHE, "Sistem", "Windows yeni kurulmuş", "Kurulum: -"));
            s.Findings.Add(F(Scanner.BILGI, "FiveM", "FiveM klasörü bulunamadı", ""));

            var cheats = Cheats.From(s.Findings);
            Assert.Single(cheats);
            Assert.Equal("Eulen", cheats[0].Name);
            Assert.Equal("Diskte • Çalıştırılmış", cheats[0].Where);
            // Only the install finding is listed as suspicious; the folder finding and the info
            // line are not.
            Assert.Equal(new[] { "Windows yeni kurulmuş" }, Fx.Susp(s));

            // 125.7 seconds shows as 2 dk 5 sn, with the fraction dropped.
            string rep = Report.Build(s, "ELD-AAAA-BBBB", s.Verdict(), 125.7);
            Assert.Contains("(1 hile, 1 şüpheli)", rep);
            Assert.Contains("2 dk 5 sn", rep);
            // The report hashes the file the finding names, which is why exe was written to disk.
            Assert.Contains("SHA256 : " + Report.Sha256(exe), rep);
        }

        [Fact]
        public void Verdicts()
        {
            var s = new Scanner(false, null);
            Assert.Equal("TEMİZ", s.Verdict());
            // An info finding leaves the verdict clean; one suspicious finding raises it, and a
            // cheat finding outranks that.
            s.Findings.Add(F(Scanner.BILGI, "FiveM", "FiveM klasörü bulunamadı", ""));
            Assert.Equal("TEMİZ", s.Verdict());
            s.Findings.Add(F(Scanner.SUPHE, "Dosya", "/x/tool-cheat.exe", "[cheat]"));
            Assert.Equal("ŞÜPHELİ", s.Verdict());
            s.Findings.Add(F(Scanner.HILE, "Dosya", "/x/eulen.exe", "[eulen]"));
            Assert.Equal("HİLE TESPİT EDİLDİ", s.Verdict());
        }
    }
}
