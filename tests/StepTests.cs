/*
 * Runs the scan steps one at a time on a fresh Scanner, feeding each step the input it reads:
 * registry values in the Mono registry, files in the Home() folders, and fake tools that print
 * fixed text in place of a Windows command. Deep mode is off unless a test passes true. Registry
 * values go away at the next Home(), and any other change outside the test folder is queued with
 * Fx.Later.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace WeldaZa.Tests
{
    // Each scan step as MainForm.ScanThread runs it, on input made here.
    public class StepTests
    {
        const RegistryHive LM = RegistryHive.LocalMachine, CU = RegistryHive.CurrentUser;
        public StepTests() { Fx.Home(); }

        /// <summary>
        /// Builds a scanner with the given depth, runs the step on it and returns it so the test
        /// can read its findings.
        /// </summary>
        static Scanner Run(Action<Scanner> step, bool deep = false) { var s = new Scanner(deep, null); step(s); return s; }
        /// <summary>
        /// Returns a zeroed buffer of len bytes with the time stored as a UTC FILETIME at offset
        /// at; (t, 60, 72) puts the eight bytes at 60 to 67.
        /// </summary>
        static byte[] FileTime(DateTime t, int at, int len) { var b = new byte[len]; BitConverter.GetBytes(t.ToFileTimeUtc()).CopyTo(b, at); return b; }

        [Fact]
        public void SystemInfoRowsAndFreshInstall()
        {
            const string nt = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            Fx.Reg(LM, nt, "ProductName", "Windows 11 Pro");
            Fx.Reg(LM, nt, "DisplayVersion", "23H2");
            Fx.Reg(LM, nt, "CurrentBuild", "22631");
            // Install time as Unix seconds one day back, recent enough to count as a fresh
            // install.
            Fx.Reg(LM, nt, "InstallDate", (int)(DateTime.UtcNow.AddDays(-1) - new DateTime(1970, 1, 1)).TotalSeconds);
            Fx.Reg(LM, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid", "1234-abcd");
            var s = Run(x => x.SystemInfo());
            Assert.Contains(s.Info, kv => kv.Key == "Windows" && kv.Value == "Windows 11 Pro 23H2 (Build 22631)");
            Assert.Contains(s.Info, kv => kv.Key == "HWID" && kv.Value == "1234-abcd");
            Assert.Contains("Windows yeni kurulmuş", Fx.Susp(s));
        }

        [Fact]
        public void ProcessNamedAfterCheat()
        {
            string exe = Path.Combine(Fx.Base, "redengine");
            // A copy of sleep run under a cheat's name gives a live process with that name for 30
            // s; the finally block kills it even when the assert fails.
            File.Copy("/bin/sleep", exe, true);
            using (var p = System.Diagnostics.Process.Start(exe, "30"))
                try { Assert.Contains("RedEngine", Fx.Cheats(Run(x => x.Processes()))); }
                finally { p.Kill(); }
        }

        [Fact]
        public void DriverListAndUserFolderDriver()
        {
            // CSV in driverquery's layout: module name, display name, type and link date; only the
            // first row names a cheat.
            Fx.Tool("driverquery.exe", "\"kdmapper\",\"KD Mapper\",\"Kernel \",\"1.01.2020 00:00:00\"\r\n\"disk\",\"Disk Driver\",\"Kernel \",\"\"\r\n");
            Fx.Reg(LM, @"SYSTEM\CurrentControlSet\Services\vbox1", "ImagePath", @"C:\Users\ali\Downloads\drv.sys");
            // Type 1 is a kernel driver; with its image under a user's Downloads folder, it is
            // reported as suspicious with the image path as the item.
            Fx.Reg(LM, @"SYSTEM\CurrentControlSet\Services\vbox1", "Type", 1);
            var s = Run(x => x.DriversServices());
            Assert.Contains("KDMapper", Fx.Cheats(s));
            Assert.Equal(@"C:\Users\ali\Downloads\drv.sys", Fx.Hit(s, "Sürücü", Scanner.SUPHE).Item);
        }

        [Fact]
        public void RunValueAndScheduledTask()
        {
            // The command is quoted and has arguments, and the test expects the name to be found
            // inside it.
            Fx.Reg(CU, @"Software\Microsoft\Windows\CurrentVersion\Run", "Updater", @"""C:\Users\ali\AppData\hammafia.exe"" -silent");
            // CSV as schtasks prints it, header row first; the task's command names the second
            // cheat.
            Fx.Tool("schtasks.exe", "\"HostName\",\"TaskName\",\"Next Run Time\",\"Status\",\"Task To Run\"\r\n"
                + "\"PC\",\"\\Updater\",\"N/A\",\"Ready\",\"C:\\Tools\\tzproject.exe /s\"\r\n");
            var names = Fx.Cheats(Run(x => x.StartupTasks()));
            Assert.Contains("HamMafia", names);
            Assert.Contains("TZ Project", names);
        }

        [Fact]
        public void PrefetchEntryAndNearlyEmptyFolder()
        {
            // A single prefetch file named with a hash suffix; so few files also raise the
            // nearly-empty finding.
            Fx.Put(Fx.Win("Prefetch/EULEN.EXE-1A2B3C4D.pf"), "x");
            var s = Run(x => x.Prefetch());
            Assert.Contains("Eulen", Fx.Cheats(s));
            Assert.Contains("Prefetch klasörü neredeyse boş", Fx.Susp(s));
        }

        [Fact]
        public void BamEntry()
        {
            // The value name is the program's device path, and the data is a 24-byte block with
            // the last-run time at offset 0.
            Fx.Reg(LM, @"SYSTEM\CurrentControlSet\Services\bam\State\UserSettings\S-1-5-21-1", @"\Device\HarddiskVolume3\Users\ali\Desktop\cherax.exe", FileTime(DateTime.Now, 0, 24));
            Assert.Contains("Cherax", Fx.Cheats(Run(x => x.Bam())));
        }

        [Fact]
        public void UserAssistRot13NameRunsAndTime()
        {
            var t = new DateTime(2026, 11, 2, 14, 30, 0);
            // A 72-byte entry with the last-run time at offset 60 and the run count 7 at offset 4;
            // the value name is stored in ROT13, and the finding shows it decoded.
            var b = FileTime(t, 60, 72);
            BitConverter.GetBytes(7).CopyTo(b, 4);
            Fx.Reg(CU, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist\{CEBFF5CD}\Count", @"P:\Hfref\nyv\Qrfxgbc\2gnxr1.rkr", b);
            var s = Run(x => x.UserAssist());
            var f = Fx.Hit(s, "UserAssist", Scanner.HILE);
            Assert.Equal(@"C:\Users\ali\Desktop\2take1.exe", f.Item);
            // The time is written in UTC and shown back in local time, so the text matches t.
            Assert.Equal("[2take1] 7 kez açılmış, son: 02.11.2026 14:30", f.Detail);
        }

        [Fact]
        public void ShimCacheEntries()
        {
            var ms = new MemoryStream(); var w = new BinaryWriter(ms);
            // Header: its own length, 52, then zeros to fill it.
            w.Write(52); w.Write(new byte[48]);
            foreach (var p in new[] { @"C:\Windows\notepad.exe", @"C:\Games\kiddion.exe" })
            {
                var pb = Encoding.Unicode.GetBytes(p);
                // Each entry has a signature, a zero int, the byte count of everything after that
                // count, the path's byte length, the UTF-16 path and 12 zero bytes.
                w.Write(Encoding.ASCII.GetBytes("10ts")); w.Write(0); w.Write(2 + pb.Length + 12); w.Write((ushort)pb.Length); w.Write(pb); w.Write(new byte[12]);
            }
            Fx.Reg(LM, @"SYSTEM\CurrentControlSet\Control\Session Manager\AppCompatCache", "AppCompatCache", ms.ToArray());
            var s = Run(x => x.ShimCache());
            // Only the second path is reported; the system program is not.
            Assert.Equal(new[] { "Kiddion's Menu" }, Fx.Cheats(s));
            Assert.Equal(@"C:\Games\kiddion.exe", Fx.Hit(s, "ShimCache", Scanner.HILE).Item);
        }

        [Fact]
        public void MuiCacheEntry()
        {
            // MuiCache value names are the program path plus .FriendlyAppName; the item has the
            // suffix removed.
            Fx.Reg(CU, @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache", @"C:\x\yimmenu.exe.FriendlyAppName", "Yim");
            var f = Fx.Hit(Run(x => x.MuiCache()), "MuiCache", Scanner.HILE);
            Assert.Equal(@"C:\x\yimmenu.exe", f.Item);
        }

        [Fact]
        public void PcaFileAndJumpList()
        {
            // Here File.Exists looks for the relative backslash path as a literal name, and reading maps it to folders.
            string pca = Fx.Put(Fx.Win("appcompat/pca/PcaAppLaunchDic.txt"), @"C:\Users\ali\Downloads\fivemcheat.exe|2026-12-01 10:00:00.000");
            System.Diagnostics.Process.Start("cp", pca + " " + Fx.Win(@"appcompat\\pca\\PcaAppLaunchDic.txt")).WaitForExit();
            // Jump-list file: two bytes, then the path in UTF-16 with no terminator.
            Fx.Put(Fx.Roam("Microsoft/Windows/Recent/AutomaticDestinations/1b4dd67f.automaticDestinations-ms"),
                new byte[] { 1, 0 }.Concat(Encoding.Unicode.GetBytes(@"D:\Games\luaexecutor.exe")).ToArray());
            var s = Run(x => x.ExecutionTraces());
            Assert.Equal(@"C:\Users\ali\Downloads\fivemcheat.exe", Fx.Hit(s, "PCA kaydı", Scanner.HILE).Item);
            Assert.Equal(@"D:\Games\luaexecutor.exe", Fx.Hit(s, "Jump list", Scanner.HILE).Item);
        }

        [Fact]
        public void RecentShortcutAndRunMru()
        {
            // Only the shortcut's name matters; its content is a single byte of text.
            Fx.Put(Fx.Roam("Microsoft/Windows/Recent/desudo.exe.lnk"), "x");
            // A RunMRU entry whose name sits in a folder part of the path.
            Fx.Reg(CU, @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU", "a", @"C:\Tools\brutan\1");
            var names = Fx.Cheats(Run(x => x.Recent()));
            Assert.Contains("Desudo", names);
            Assert.Contains("Brutan", names);
        }

        [Fact]
        public void RecycleBinVersion2Entry()
        {
            // Created at the filesystem root, as on a Windows drive; if the bin folder already
            // existed, only the SID folder is removed afterwards.
            string bin = Path.Combine("/", "$Recycle.Bin"), sid = Path.Combine(bin, "S-1-5-21-test");
            bool had = Directory.Exists(bin);
            Fx.Later(() => Directory.Delete(had ? sid : bin, true));
            var b = new MemoryStream(); var w = new BinaryWriter(b);
            string orig = @"C:\Users\ali\absolutemenu.exe";
            // Version 2 record: version, original size, deletion FILETIME, path length in
            // characters including the terminator, then the UTF-16 path.
            w.Write(2L); w.Write(100L); w.Write(DateTime.Now.ToFileTimeUtc()); w.Write(orig.Length + 1); w.Write(Encoding.Unicode.GetBytes(orig + "\0"));
            Fx.Put(Path.Combine(sid, "$IAB12CD.exe"), b.ToArray());
            Assert.Equal(orig, Fx.Hit(Run(x => x.RecycleBin()), "Geri dönüşüm", Scanner.HILE).Item);
        }

        [Fact]
        public void DnsCacheAndHostsRedirect()
        {
            // DNS cache listing as printed; the cheat domain shows up as both a heading and a
            // record name, yet the test expects only one cheat.
            Fx.Tool("ipconfig.exe", "Windows IP Configuration\r\n\r\n    auth.eulen.cc\r\n    ----------------------------------------\r\n    Record Name . . . . . : auth.eulen.cc\r\n");
            Fx.Put(Fx.Win("drivers/etc/hosts"), "# hosts\r\n127.0.0.1 localhost\r\n0.0.0.0 runtime.fivem.net\r\n");
            var s = Run(x => x.Network());
            Assert.Equal(new[] { "Eulen" }, Fx.Cheats(s));
            Assert.Equal(new[] { "Hosts yönlendirmesi" }, Fx.Susp(s));
        }

        [Fact]
        public void BrowserHistoryHoldsCheatSite()
        {
            // Binary bytes before a URL, as in a database file; the step must find the site in raw
            // bytes.
            Fx.Put(Fx.Local("Google/Chrome/User Data/Default/History"), new byte[] { 0, 7, 0 }.Concat(Encoding.ASCII.GetBytes("https://Skript.gg/shop")).ToArray());
            Assert.Equal(new[] { "Skript.gg" }, Fx.Cheats(Run(x => x.Browsers())));
        }

        [Fact]
        public void DefenderExclusionsThreatAndRealTimeOff()
        {
            // One output per run, in the order the step calls PowerShell: exclusions (paths, ---,
            // then processes), threat history as name|time|resource, then the real-time protection
            // state.
            Fx.Tool("powershell.exe", "C:\\Games\r\n---\r\nredengine.exe\r\n",
                "HackTool:Win32/Injector|01.12.2026 10:00:00|file:_C:\\Users\\ali\\Downloads\\eulen.exe\r\n", "False\r\n");
            var s = Run(x => x.Defender());
            // An excluded process with a cheat name counts as a cheat, while a plain excluded
            // folder is only suspicious.
            Assert.Equal("redengine.exe", Fx.Hit(s, "Defender istisnası", Scanner.HILE).Item);
            Assert.Equal(@"C:\Games", Fx.Hit(s, "Defender istisnası", Scanner.SUPHE).Item);
            Assert.Equal("HackTool:Win32/Injector", Fx.Hit(s, "Defender geçmişi", Scanner.HILE).Item);
            Assert.Equal("Gerçek zamanlı koruma kapalı", Fx.Hit(s, "Defender", Scanner.BILGI).Item);
        }

        [Fact]
        public void ClearedLogAndClockChanges()
        {
            // An ISO UTC time two days back, used as a recent time for every event.
            string t = DateTime.UtcNow.AddDays(-2).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
            string ev = "<Event xmlns='http://schemas.microsoft.com/win/2004/08/events/event'><System><EventID>{0}</EventID><TimeCreated SystemTime='{1}'/></System></Event>";
            // Four runs: a 104 event (log cleared), two empty logs, then two 4616 events (system
            // time changed), which are counted as two clock changes.
            Fx.Tool("wevtutil.exe", string.Format(ev, 104, t), "", "", string.Format(ev, 4616, t) + string.Format(ev, 4616, t));
            var s = Run(x => x.EventLogs());
            Assert.Equal("System günlüğü temizlenmiş", Fx.Hit(s, "Olay günlüğü", Scanner.SUPHE).Item);
            Assert.Equal("son kayıtlarda 2 saat değişikliği", Fx.Hit(s, "Olay günlüğü", Scanner.BILGI).Detail);
        }

        [Fact]
        public void GHubRecoilScript()
        {
            // A script whose text mentions recoil and moves the mouse while a button is held.
            Fx.Put(Fx.Local("LGHUB/scripts/7/script.lua"), "-- recoil\nif IsMouseButtonPressed(1) then MoveMouseRelative(0, 4) end");
            Assert.Equal(new[] { "No-Recoil Makrosu" }, Fx.Cheats(Run(x => x.Macros())));
        }

        [Fact]
        public void FiveMFolderMissing()
        {
            // A fresh Home() has no client folder, and the step reports that as info rather than
            // as a problem.
            Assert.Equal("FiveM klasörü bulunamadı", Fx.Hit(Run(x => x.FiveM()), "FiveM", Scanner.BILGI).Item);
        }

        [Fact]
        public void FiveMPluginModLogAndCrash()
        {
            // Each file is caught by a different rule: plugin name, mod archive name, log content
            // or crash dump name.
            Fx.Put(Fx.Local("FiveM/FiveM.app/plugins/helper.dll"), "x");
            Fx.Put(Fx.Local("FiveM/FiveM.app/plugins/ReShade.ini"), "x");
            Fx.Put(Fx.Local("FiveM/FiveM.app/mods/lynxmenu.rpf"), "x");
            Fx.Put(Fx.Local("FiveM/FiveM.app/logs/CitizenFX.log"), "[script] loaded EULEN build 7");
            Fx.Put(Fx.Local("FiveM/FiveM.app/crashes/dopaminemenu.dmp"), "x");
            var s = Run(x => x.FiveM());
            Assert.Equal(new[] { "Dopamine Menu", "Eulen", "Lynx Menu" }, Fx.Cheats(s).OrderBy(n => n).ToArray());
            Assert.Equal(new[] { "FiveM plugins" }, Fx.Susp(s));
            // The suspicious plugin finding names the unknown DLL.
            Assert.EndsWith("helper.dll", Fx.Hit(s, "FiveM plugins", Scanner.SUPHE).Item);
        }

        [Fact]
        public void DeepScanReadsMoreLogs()
        {
            string logs = Fx.Local("FiveM/FiveM.app/logs/");
            for (int i = 0; i < 6; i++)
                File.SetLastWriteTime(Fx.Put(logs + "CitizenFX_" + i + ".log", i == 0 ? "redengine loaded" : "ok"), DateTime.Now.AddHours(i - 10));
            // The quick scan does not reach the oldest log, while the deep scan does.
            Assert.Null(Fx.Hit(Run(x => x.FiveM()), "FiveM log", Scanner.HILE));
            Assert.Equal("CitizenFX_0.log", Fx.Hit(Run(x => x.FiveM(), true), "FiveM log", Scanner.HILE).Item);
        }

        [Fact]
        public void QuickFileWalkFindsNamesUnderDesktop()
        {
            Fx.Put(Fx.Desk("tools/tzxmenu.exe"), "x");
            // An empty folder whose name holds a cheat word is flagged as a suspicious folder.
            Directory.CreateDirectory(Fx.Desk("aimbot_configs"));
            var s = Run(x => x.FileSystem());
            Assert.Contains("TZX Menu", Fx.Cheats(s));
            Assert.Contains(s.Findings, f => f.Cat == "Klasör" && f.Level == Scanner.SUPHE && f.Item.EndsWith("aimbot_configs"));
        }

        [Fact]
        public void ContentOfQueuedFiles()
        {
            string pl = Fx.Local("FiveM/FiveM.app/plugins/");
            // 600 dots place each marker after a block of filler.
            string pad = new string('.', 600);
            Fx.Put(pl + "brand.dll", pad + "Hammafia v3");
            Fx.Put(pl + "common.dll", Encoding.ASCII.GetBytes(pad + "TimeoutOverride\0SudoEnvironment\0entered\0engine::\0")
                .Concat(Encoding.Unicode.GetBytes("SharedEngineDisabled")).ToArray());
            Fx.Put(pl + "feat.dll", pad + "Aimbot|TriggerBot|Wallhack|NoClip|GodMode");
            Fx.Put(pl + "rc.ahk", "; recoil\nMouseMove, 0, 3, 0, R");
            // Holds only filler and is caught solely because its hash is added to BadHashes.
            string hashed = Fx.Put(pl + "plain.dll", pad);
            // A copy of the scanner's own assembly, which must raise no cheat finding.
            File.Copy(typeof(Scanner).Assembly.Location, pl + "copy.exe");
            var zip = new MemoryStream();
            using (var z = new ZipArchive(zip, ZipArchiveMode.Create, true)) z.CreateEntry("bin/eulen.exe");
            Fx.Put(Fx.Desk("cheat_pack.zip"), zip.ToArray());
            // BadHashes is a shared static set; the finally clears it so other tests see no extra
            // hashes.
            Cfg.BadHashes.Add(Report.Sha256(hashed));
            try
            {
                // FiveM() and FileSystem() find the files first and ContentAnalysis then reads
                // them, which is why the three run in this order.
                var s = Run(x => { x.FiveM(); x.FileSystem(); x.ContentAnalysis(); });
                Func<string, Finding> at = n => s.Findings.FirstOrDefault(f => f.Level == Scanner.HILE && f.Item.EndsWith(n));
                Assert.Equal("içinde: hammafia", at("brand.dll").Detail);
                Assert.DoesNotContain(s.Findings, f => f.Cat == "İçerik imzası" && f.Item.EndsWith("common.dll"));
                Assert.StartsWith("5 hile özelliği", at("feat.dll").Detail);
                Assert.Equal("Makro", at("rc.ahk").Cat);
                Assert.Equal("Hash eşleşmesi", at("plain.dll").Cat);
                // A zip archive is judged by the names of its entries.
                Assert.Equal("[eulen] içinde: bin/eulen.exe", at("cheat_pack.zip").Detail);
                Assert.Null(at("copy.exe"));
            }
            finally { Cfg.BadHashes.Clear(); }
        }
    }
}
