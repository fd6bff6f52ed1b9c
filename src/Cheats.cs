/*
 * Turns scan findings into a merged list of cheat entries for display and reporting. Build keeps
 * findings of one level and gives each a display name (NameOf through PrettyName), a short file
 * label (FileOf) and a source label (SourceOf). Findings that share a key are merged into one
 * Cheat, and its Sources collects each distinct origin. From works on "HİLE" findings. Suspicious
 * works on "ŞÜPHELİ" findings and drops any entry whose file label already appears among the HİLE
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldaZa
{
    // Her hile bir kez sayılır. Detaydaki "[isim]" / dosya / kaynak kısa özetlenir.
    internal class Cheat
    {
        /// <summary>
        /// Name is the display label and File is the shortened file label used as the merge key for
        /// most findings. FullPath keeps the raw Item of the first finding merged in, and Detail is
        /// an optional one-line explanation.
        /// </summary>
        public string Name, File, FullPath, Detail;
        /// <summary>
        /// Build always overwrites this default with the level it is filtering on.
        /// </summary>
        public string Level = "HİLE";
        // 2 = genel "Hile", 1 = bilinmeyen menü, 0 = belirli isim
        public int Rank;
        /// <summary>
        /// Holds distinct source labels in first-seen order, because Build adds each label only
        /// once.
        /// </summary>
        public readonly List<string> Sources = new List<string>();
        /// <summary>
        /// Joins the sources with a bullet, e.g. ["Diskte", "Silinmiş"] gives "Diskte • Silinmiş".
        /// </summary>
        public string Where { get { return string.Join(" • ", Sources); } }
    }

    internal static class Cheats
    {
        /// <summary>
        /// Lookup ignores case, so "EULEN" and "eulen" both give "Eulen". Several keys share one
        /// value, e.g. three spoofer spellings all give "HWID Spoofer".
        /// </summary>
        static readonly Dictionary<string, string> Pretty = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "eulen", "Eulen" }, { "eulen.cc", "Eulen" },
            { "redengine", "RedEngine" },
            { "skriptgg", "Skript.gg" }, { "skript.gg", "Skript.gg" },
            { "hammafia", "HamMafia" }, { "lynxmenu", "Lynx Menu" }, { "lynxrevolution", "Lynx Revolution" },
            { "tzproject", "TZ Project" }, { "tzxmenu", "TZX Menu" }, { "desudo", "Desudo" },
            { "brutan", "Brutan" }, { "absolutemenu", "Absolute Menu" }, { "dopaminemenu", "Dopamine Menu" },
            { "kiddion", "Kiddion's Menu" }, { "2take1", "2Take1" }, { "cherax", "Cherax" }, { "maestromenu", "Maestro Menu" }, { "falloutmenu", "Fallout Menu" },
            { "fivemexecutor", "FiveM Executor" }, { "luaexecutor", "Lua Executor" },
            { "fivemcheat", "FiveM Cheat" }, { "fivemhack", "FiveM Hack" }, { "fivemmenu", "FiveM Menu" }, { "modmenu", "Mod Menu" },
            { "kdmapper", "KDMapper" }, { "yimmenu", "YimMenu" }, { "ozarkmenu", "Ozark" },
            { "phantomx", "Phantom-X" },
            { "norecoil", "No-Recoil Makrosu" }, { "enjekte", "Enjekte Edilmiş DLL" },
            { "hwidspoofer", "HWID Spoofer" }, { "fivemspoofer", "HWID Spoofer" }, { "spooferfivem", "HWID Spoofer" },
            { "fivembypass", "FiveM Bypass" }, { "resourcestopper", "Resource Stopper" }, { "luainjector", "Lua Injector" }, { "fivemmodmenu", "FiveM Mod Menu" }, { "fivemtrainer", "FiveM Trainer" },
            { "rpfnorecoil", "RPF No-Recoil" }, { "rpfnospread", "RPF No-Spread" }, { "rpfefekt", "RPF Efekt Modu" }, { "rpfgorus", "RPF Görüş Modu" }, { "rpfsilah", "RPF Silah Modu" }, { "rpfdegisik", "Değiştirilmiş Oyun Arşivi" }, { "rpfaim", "RPF Aimbot / Lock-On" },
            { "rpfreload", "RPF Hızlı Şarjör" }, { "rpfhizlibinme", "RPF Hızlı Binme" }, { "rpfstamina", "RPF No-Stamina" }, { "rpfanim", "RPF Silah Animasyonu" }, { "rpfragdoll", "RPF Anti-Ragdoll" }, { "rpfkamera", "RPF Nişan Kamerası" }, { "rpfpatlama", "RPF Patlama Modu" }, { "rpfkelime", "RPF Hile İmzası" }, { "rpfmod", "RPF Mod Arşivi" },
            { "nostamina", "No-Stamina" }, { "infinitestamina", "Sınırsız Stamina" }, { "unlimitedstamina", "Sınırsız Stamina" },
            { "fastrun", "Fast Run" }, { "superjump", "Super Jump" }, { "fastreload", "Hızlı Şarjör" }, { "aimlock", "Aim Lock" }, { "noragdoll", "Anti-Ragdoll" },
            { "fastenter", "Hızlı Binme" }, { "hizlibinme", "Hızlı Binme" }, { "acbypass", "Anticheat Bypass" }, { "anticheatbypass", "Anticheat Bypass" },
            { "screensharebypass", "Screenshare Bypass" }, { "ssbypass", "Screenshare Bypass" }, { "ssremover", "Screenshare Temizleyici" },
            { "volumeid", "VolumeID (seri no değiştirici)" }, { "amidewin", "AMIDEWIN (BIOS seri değiştirici)" },
            { "amideefi", "AMIDEEFI (BIOS seri değiştirici)" }, { "tmac", "TMAC (MAC değiştirici)" },
            { "macchanger", "MAC Değiştirici" }, { "serialchanger", "Seri No Değiştirici" },
            { "lastactivityview", "LastActivityView" }, { "shellbagsview", "ShellBagsView" },
            { "privazer", "PrivaZer (iz temizleyici)" }, { "bleachbit", "BleachBit (iz temizleyici)" },
            { "prefetchcleaner", "Prefetch Temizleyici" }, { "usnjournalcleaner", "USN Temizleyici" },
            { "eventlogcleaner", "Olay Günlüğü Temizleyici" }, { "historycleaner", "Geçmiş Temizleyici" }, { "cleaner", "Temizleyici" },
            { "stamina", "Stamina" }, { "cheatengine", "Cheat Engine" }, { "processhacker", "Process Hacker" },
            { "systeminformer", "System Informer" }, { "extremeinjector", "Extreme Injector" },
            { "xenos", "Xenos Injector" }, { "ksdumper", "KsDumper" }, { "x64dbg", "x64dbg" }, { "reclass", "ReClass" },
            { "dbk64", "Cheat Engine Sürücüsü" }, { "iqvw64e", "Intel Sürücüsü (kdmapper)" },
            { "injector", "Injector" }, { "spoofer", "Spoofer" }, { "executor", "Executor" }, { "bypass", "Bypass" }, { "cheat", "Cheat" },
            { "hack", "Hack" }, { "aimbot", "Aimbot" }, { "triggerbot", "Triggerbot" }, { "wallhack", "Wallhack" }, { "silentaim", "Silent Aim" },
            { "aimbotexe", "Aimbot" }, { "triggerbotexe", "Triggerbot" }
        };

        /// <summary>
        /// A blank or null keyword gives "Hile", the generic name that Build ranks lowest. Other
        /// keywords are trimmed and looked up, and unknown ones are title-cased.
        /// </summary>
        public static string PrettyName(string kw)
        {
            if (string.IsNullOrWhiteSpace(kw)) return "Hile";
            kw = kw.Trim();
            string v; if (Pretty.TryGetValue(kw, out v)) return v;
            // Lowercasing first matters because ToTitleCase leaves all-caps words unchanged. For
            // example, "SOME MENU" becomes "Some Menu".
            return System.Globalization.CultureInfo.GetCultureInfo("en-US").TextInfo.ToTitleCase(kw.ToLowerInvariant());
        }

        static readonly HashSet<string> SysCats = new HashSet<string>
        { "Sistem", "Prefetch", "Olay günlüğü", "USN günlüğü", "Defender", "Hosts dosyası", "Defender geçmişi" };

        /// <summary>
        /// Patterns are tried against Detail in a fixed order and the first match wins: a leading
        /// bracketed tag, text after "içinde: ", text after "hile istemcisi: ", then the first
        /// single-quoted text. For example, "[eulen] found" gives "Eulen". Cat is expected to be
        /// non-null.
        /// </summary>
        static string NameOf(Finding f)
        {
            string d = f.Detail ?? "";
            Match m;
            if ((m = Regex.Match(d, @"^\[([^\]]+)\]")).Success) return PrettyName(m.Groups[1].Value);
            // Captures up to the first comma, so "içinde: eulen, x" yields "eulen".
            if ((m = Regex.Match(d, @"içinde: ([^,]+)")).Success) return PrettyName(m.Groups[1].Value);
            if ((m = Regex.Match(d, @"hile istemcisi: ([^,]+)")).Success) return PrettyName(m.Groups[1].Value);
            if ((m = Regex.Match(d, @"'([^']+)'")).Success) return PrettyName(m.Groups[1].Value);
            if (d.Contains("hile özelliği")) return "Bilinmeyen hile menüsü";
            if (f.Cat.Contains("Hash")) return "Bilinen hile dosyası";
            // For browser and DNS findings, the URL or domain in Item is itself passed to
            // PrettyName.
            if (f.Cat.Contains("Tarayıcı") || f.Cat.Contains("DNS")) return PrettyName(f.Item);
            return "Hile";
        }

        /// <summary>
        /// Cleans Item into a short label: it strips a leading "X: " drive tag and a trailing "
        /// #tag" suffix, then reduces a path to its file name.
        /// </summary>
        static string FileOf(Finding f)
        {
            string it = f.Item ?? "";
            it = Regex.Replace(it, @"^[A-Z]: ", "");          // "C: " etiketini kaldır
            it = Regex.Replace(it, @" #[a-z]+$", "");          // hash sonekini kaldır
            int i = it.IndexOf(" › ");
            // When " › " separates an outer archive path from an inner entry, only the archive's
            // file name is kept, e.g. "E:\x\pack.rpf › mods\a.meta" becomes "pack.rpf ›
            // mods\a.meta". The offset i + 3 skips the three-character separator.
            if (i > 0)
            {
                try { return System.IO.Path.GetFileName(it.Substring(0, i)) + " › " + it.Substring(i + 3); } catch {}
            }
            // URLs and domains are kept whole, since GetFileName would cut them at the last slash.
            if (f.Cat.Contains("Tarayıcı") || f.Cat.Contains("DNS")) return it; // URL / alan adı
            // TrimEnd lets a folder path such as "C:\tools\" yield "tools" instead of an empty
            // name. If GetFileName throws, the cleaned Item is returned.
            try { string fn = System.IO.Path.GetFileName(it.TrimEnd('\\', '/')); if (!string.IsNullOrEmpty(fn)) return fn; } catch {}
            return it;
        }

        /// <summary>
        /// Maps a category to a readable source label by substring checks, and the first match
        /// wins. An exact "RPF" is checked first, and an unmatched category gives "Diskte". Several
        /// categories share one label, so Build records it only once per entry.
        /// </summary>
        static string SourceOf(Finding f)
        {
            string cat = f.Cat ?? "";
            if (cat == "RPF") return "RPF analizi";
            if (cat.Contains("Bellek")) return "Bellekte iz";
            if (cat.Contains("Makro")) return "Aktif makro";
            if (cat.Contains("PCA")) return "Çalıştırılmış";
            if (cat.Contains("Jump")) return "Yakın zamanda açılmış";
            if (cat.Contains("GTA V")) return "GTA V klasörü";
            if (cat.Contains("Çalışan")) return "Şu an çalışıyor";
            if (cat.Contains("Oyun modülü")) return "FiveM'e yüklenmiş";
            if (cat.Contains("Prefetch") || cat.Contains("BAM") || cat.Contains("UserAssist")
                || cat.Contains("ShimCache") || cat.Contains("MuiCache")) return "Çalıştırılmış";
            if (cat.Contains("USN") || cat.Contains("Geri dönüşüm")) return "Silinmiş";
            if (cat.Contains("İçerik") || cat.Contains("Hash")) return "Dosya analizi";
            if (cat.Contains("Tarayıcı")) return "Tarayıcı geçmişi";
            if (cat.Contains("DNS")) return "Bağlantı izi";
            // Checked after "Oyun modülü", so a category containing both gets "FiveM'e yüklenmiş".
            if (cat.Contains("FiveM")) return "FiveM klasörü";
            if (cat.Contains("Defender")) return "Defender kaydı";
            if (cat.Contains("Sürücü") || cat.Contains("Servis")) return "Sürücü/servis";
            if (cat.Contains("Başlangıç") || cat.Contains("görev")) return "Başlangıçta çalışıyor";
            if (cat.Contains("Arşiv")) return "Arşiv içinde";
            if (cat.Contains("Son açılan") || cat.Contains("Explorer")) return "Yakın zamanda açılmış";
            return "Diskte";
        }

        public static List<Cheat> From(IEnumerable<Finding> findings)
        {
            return Build(findings, "HİLE");
        }

        /// <summary>
        /// The findings are copied once so both Build passes read the same list. A suspicious entry
        /// is dropped when its File matches a HİLE entry's file, ignoring case: with a cheat file
        /// "a.exe", a suspect "A.EXE" is removed.
        /// </summary>
        public static List<Cheat> Suspicious(IEnumerable<Finding> findings)
        {
            List<Finding> all = new List<Finding>(findings);
            HashSet<string> cheatFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Cheat c in From(all)) cheatFiles.Add(c.File);
            List<Cheat> susp = Build(all, "ŞÜPHELİ");
            susp.RemoveAll(c => cheatFiles.Contains(c.File));
            return susp;
        }

        static List<Cheat> Build(IEnumerable<Finding> findings, string level)
        {
            Dictionary<string, Cheat> map = new Dictionary<string, Cheat>(StringComparer.OrdinalIgnoreCase);
            foreach (Finding f in findings)
            {
                // Exact, case-sensitive comparison on the level string.
                if (f.Level != level) continue;
                // System-trace findings (SysCats categories) are handled separately only on the
                // ŞÜPHELİ level.
                bool drv = level == "ŞÜPHELİ" && (SysCats.Contains(f.Cat)
                    || (f.Cat == "USN günlüğü" && (f.Item ?? "").EndsWith("sürücüsü")));
                string file, name; int rank = 0;
                if (drv)
                {
                    // USN, Defender-history and hosts findings get fixed names. Other system
                    // categories use Item as the name.
                    name = f.Cat == "USN günlüğü" ? "USN günlüğü silinmiş"
                        : f.Cat == "Defender geçmişi" ? "Defender hile tespiti"
                        : f.Cat == "Hosts dosyası" ? "Hosts yönlendirmesi" : f.Item;
                    // Only USN, Defender and hosts entries keep a file label. The others get "—",
                    // which Webhook renders as name only.
                    file = (f.Cat == "USN günlüğü" || f.Cat.StartsWith("Defender") || f.Cat == "Hosts dosyası") ? FileOf(f) : "—";
                }
                else
                {
                    file = FileOf(f); name = NameOf(f);
                    rank = name == "Hile" ? 2 : name == "Bilinmeyen hile menüsü" ? 1 : 0;
                    // The rank is computed before renaming, so a generic suspicious finding keeps
                    // rank 2 under its category name.
                    if (level == "ŞÜPHELİ" && name == "Hile") name = f.Cat;                 // genel ifadeler
                    if (level == "ŞÜPHELİ" && name == "Bilinmeyen hile menüsü") name = "Şüpheli program";
                }
                // RPF findings are keyed by file and name, so "pack.rpf|RPF No-Recoil" and
                // "pack.rpf|RPF Aimbot / Lock-On" stay separate entries. System findings are keyed
                // by name and file. Any other finding is keyed by file alone, so all findings
                // about one file merge.
                string key = f.Cat == "RPF" ? (file + "|" + name) : drv ? (name + "|" + file) : file;
                Cheat c;
                // For example, if the first finding named "Hile" (rank 2) and a later one "Eulen"
                // (rank 0), the entry becomes "Eulen".
                if (!map.TryGetValue(key, out c))
                {
                    c = new Cheat { Name = name, File = file, FullPath = f.Item, Level = level, Rank = rank };
                    map[key] = c;
                }
                else if (rank < c.Rank) { c.Name = name; c.Rank = rank; } // daha net özelliği seç
                // sistem, RPF, makro ve içerik bulgularında ilk detay gösterilir
                if (c.Detail == null && (drv || f.Cat == "RPF" || f.Cat == "Makro" || f.Cat.Contains("İçerik")))
                    c.Detail = Regex.Replace(f.Detail ?? "", @"^\[[^\]]+\]\s*", "");
                // System entries use the raw category as their source. Other findings use
                // SourceOf.
                string src = drv ? f.Cat : SourceOf(f);
                if (!c.Sources.Contains(src)) c.Sources.Add(src);
            }
            // Sorted by name, then file label, with the default string comparer.
            return map.Values.OrderBy(c => c.Name).ThenBy(c => c.File).ToList();
        }
    }
}
