/*
 * Gathers traces of cheat tools on a Windows PC and records them as findings graded HILE, SUPHE or
 * BILGI. Most public methods each read one source, such as running processes, services, registry
 * artifacts, log files, browser data, Defender, game folders, process memory or RPF archives.
 * Names found there go through Classify and CheckName into Add, which drops duplicates by category
 * and item under a lock and then raises FindingAdded. Several sources put executables, zips and
 * RPF files they meet into queues through Queue; ContentAnalysis and RpfScan read those queues, so
 * they only see files that earlier steps queued. StepFrac and Current are progress fields written
 * by whichever step is running. Verdict and Sorted read the finished list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace WeldaZa
{
    /// <summary>
    /// Holds the state of one scan: the findings, the dedupe set, the content queues and the
    /// progress fields. Callers invoke the step methods in turn and read the results.
    /// </summary>
    internal class Scanner
    {
        /// <summary>
        /// Rank and Verdict compare levels by string equality, so every finding level has to be
        /// exactly one of these three values. Rank puts HILE first, SUPHE second and anything else
        /// last.
        /// </summary>
        public const string HILE = "HİLE", SUPHE = "ŞÜPHELİ", BILGI = "BİLGİ";
        /// <summary>
        /// Add is the only method that appends here, and it does so under lk. Sorted copies the
        /// list under the same lock before it orders it, so it never enumerates the list while Add
        /// may be changing it.
        /// </summary>
        public readonly List<Finding> Findings = new List<Finding>();
        /// <summary>
        /// SystemInfo fills this list in display order. The list is not locked.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> Info = new List<KeyValuePair<string, string>>();
        /// <summary>
        /// Keys have the form "category|item" and are compared without case. A path reported twice
        /// under one category gives a single finding, and the detail of the first report is the one
        /// kept.
        /// </summary>
        private readonly HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards Findings, seen, the three queues and queued. ReportRpf and Verdict also read
        /// Findings while holding or sharing it.
        /// </summary>
        private readonly object lk = new object();
        private readonly Action<string> log;
        private readonly string selfPath;
        public readonly bool Admin, Deep;
        /// <summary>
        /// Invoked after the finding is stored and outside the lock, on whatever thread called Add.
        /// It is not raised for duplicates.
        /// </summary>
        public Action<Finding> FindingAdded;
        /// <summary>
        /// A 0..1 fraction for the step that is running. Each step sets it from its own loop
        /// counters, so the value only means something relative to the current step.
        /// </summary>
        public volatile float StepFrac;
        public volatile string Current = "";
        /// <summary>
        /// fileCount counts every file name that Walk visits. contentCount counts zips, binaries
        /// and RPF archives that were actually opened for analysis.
        /// </summary>
        private int fileCount, contentCount;
        private readonly List<string> contentQueue = new List<string>();
        private readonly List<string> zipQueue = new List<string>();
        private readonly List<string> rpfQueue = new List<string>();
        /// <summary>
        /// Records every path ever passed to Queue, even one whose extension went to no list. A
        /// file that several sources find is therefore queued and analysed only once.
        /// </summary>
        private readonly HashSet<string> queued = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Code page 28591 maps each byte to the char with the same code. ReadAllShared uses it so
        /// that 8-bit paths survive whether or not the bytes are valid UTF-8.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        /// <summary>
        /// Read from outside while a scan runs. The plain int can lag behind the value that Walk is
        /// incrementing.
        /// </summary>
        public int FileCount { get { return fileCount; } }
        public int ContentCount { get { return contentCount; } }

        /// <summary>
        /// Stores the mode and the logger, resolves the scanner's own executable path for IsSelf,
        /// and works out whether the current token is in the Administrators role. Any failure
        /// counts as not admin.
        /// </summary>
        public Scanner(bool deep, Action<string> log)
        {
            Deep = deep; this.log = log;
            // Full path of the running executable. IsSelf compares against it without case so the
            // scanner never reports itself.
            selfPath = Path.GetFullPath(System.Windows.Forms.Application.ExecutablePath);
            try
            {
                var p = new System.Security.Principal.WindowsPrincipal(
                    System.Security.Principal.WindowsIdentity.GetCurrent());
                Admin = p.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch { Admin = false; }
        }

        // -------------------- classification --------------------
        // Returns HILE / SUPHE / null. kw = matched keyword.
        public static string Classify(string name, bool allowWeak, out string kw)
        {
            // Strong keywords are tested first on norm, the lowercased name with everything but
            // ASCII letters and digits removed, so "My_Tool-v2.exe" is searched as "mytoolv2exe".
            // A strong match returns HILE even if a tool keyword also matches. Weak keywords are
            // tested on the lowercased name with punctuation kept, and only when the caller allows
            // them. Because the text is lowercased first, a keyword holding uppercase letters
            // could never match.
            string low = (name ?? "").ToLowerInvariant();
            string norm = Regex.Replace(low, "[^a-z0-9]", "");
            foreach (var k in Cfg.Strong)
                if (norm.Contains(k)) { kw = k; return HILE; }
            foreach (var k in Cfg.Tools)
                if (norm.Contains(k)) { kw = k; return SUPHE; }
            if (allowWeak)
                foreach (var k in Cfg.Weak)
                    if (Regex.IsMatch(low, "(?<![a-z])" + Regex.Escape(k))) { kw = k; return SUPHE; }
            kw = null;
            return null;
        }

        /// <summary>
        /// Directories always allow weak keywords. Files allow them only when their extension is in
        /// Cfg.NameExt. If GetExtension throws on a malformed name, weak matching is turned off.
        /// </summary>
        private static bool WeakAllowed(string name, bool isDir)
        {
            if (isDir) return true;
            try { return Cfg.NameExt.Contains(Path.GetExtension(name)); }
            catch { return false; }
        }

        private void Log(string m) { if (log != null) log(m); }

        /// <summary>
        /// Builds the finding and appends it under the lock. It then notifies and logs outside the
        /// lock, so a slow FindingAdded handler does not block other threads that are adding.
        /// </summary>
        private void Add(string level, string cat, string item, string detail = "")
        {
            Finding f;
            lock (lk)
            {
                // A repeated category|item key returns here. It creates no finding, raises no
                // event and writes no log line.
                if (!seen.Add(cat + "|" + item)) return;
                f = new Finding { Level = level, Cat = cat, Item = item, Detail = detail ?? "" };
                Findings.Add(f);
            }
            if (FindingAdded != null) FindingAdded(f);
            Log("  [" + level + "] " + item + "  " + detail);
        }

        private bool IsSelf(string full)
        {
            try { return string.Equals(Path.GetFullPath(full), selfPath, StringComparison.OrdinalIgnoreCase); }
            catch { return false; }
        }

        /// <summary>
        /// Skips empty names and the scanner's own file. The finding's item is the full path when
        /// one is given, otherwise the bare name. The detail starts with "[kw] " and is trimmed, so
        /// an empty detail becomes just "[kw]".
        /// </summary>
        private void CheckName(string cat, string name, string full = null, string detail = "", bool isDir = false)
        {
            if (string.IsNullOrEmpty(name)) return;
            if (full != null && IsSelf(full)) return;
            string kw;
            // WeakAllowed decides from the bare name whether weak keywords count. For a file this
            // depends on its extension.
            string lvl = Classify(name, WeakAllowed(name, isDir), out kw);
            if (lvl != null) Add(lvl, cat, full ?? name, ("[" + kw + "] " + detail).Trim());
        }

        // -------------------- process helpers --------------------
        private static string Run(string file, string args, Encoding enc, int timeoutMs = 60000)
        {
            // Starts the tool hidden, with both streams redirected. Standard output is read
            // asynchronously and standard error is drained too, so neither pipe can fill and stall
            // the child. On timeout the child is killed and the output read gets five more
            // seconds. Any exception returns an empty string, which callers treat as "nothing
            // found".
            try
            {
                var psi = new ProcessStartInfo(file, args)
                {
                    UseShellExecute = false, CreateNoWindow = true,
                    RedirectStandardOutput = true, RedirectStandardError = true,
                    StandardOutputEncoding = enc
                };
                using (var p = Process.Start(psi))
                {
                    var t = p.StandardOutput.ReadToEndAsync();
                    p.StandardError.ReadToEndAsync();
                    if (!p.WaitForExit(timeoutMs)) { try { p.Kill(); } catch { } }
                    return t.Wait(5000) ? t.Result : "";
                }
            }
            catch { return ""; }
        }

        /// <summary>
        /// Console tools such as driverquery, schtasks and fsutil write in the OEM code page.
        /// Decoding with it keeps non-ASCII names intact. If the lookup fails, Encoding.Default is
        /// used instead.
        /// </summary>
        private static Encoding Oem()
        {
            try { return Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage); }
            catch { return Encoding.Default; }
        }

        /// <summary>
        /// Forces UTF-8 console output so it matches the UTF-8 decoding that Run is given. The
        /// script is passed as base64 of UTF-16LE text, which is what -EncodedCommand expects, so
        /// quotes and pipes in the script need no escaping.
        /// </summary>
        private static string PS(string script, int timeoutMs = 90000)
        {
            script = "[Console]::OutputEncoding=[Text.Encoding]::UTF8;" + script;
            var b64 = Convert.ToBase64String(Encoding.Unicode.GetBytes(script));
            return Run("powershell.exe", "-NoProfile -ExecutionPolicy Bypass -EncodedCommand " + b64,
                       Encoding.UTF8, timeoutMs);
        }

        /// <summary>
        /// Always opens the 64-bit view, so a 32-bit build still sees native keys. WOW6432Node
        /// paths therefore have to be named explicitly. Returns null when the key is missing or
        /// cannot be opened, and the caller must dispose the result.
        /// </summary>
        private static RegistryKey Open(RegistryHive hive, string path)
        {
            try { return RegistryKey.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(path); }
            catch { return null; }
        }

        /// <summary>
        /// Returns null for a missing key, a missing value or a read error. Callers cast with "as",
        /// so a value of an unexpected type also ends up null.
        /// </summary>
        private static object RegGet(RegistryHive hive, string path, string name)
        {
            using (var k = Open(hive, path))
            {
                try { return k?.GetValue(name); } catch { return null; }
            }
        }

        // -------------------- device map (\Device\HarddiskVolume3 -> C:) --------------------
        private static Dictionary<string, string> DeviceMap()
        {
            // QueryDosDevice maps "C:" to an NT device name such as \Device\HarddiskVolume3. The
            // map is stored inverted so Bam can turn device paths back into drive-letter paths. A
            // and B are not queried.
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            var sb = new StringBuilder(1024);
            foreach (char c in "CDEFGHIJKLMNOPQRSTUVWXYZ")
            {
                sb.Clear();
                try
                {
                    if (Native.QueryDosDevice(c + ":", sb, 1024) > 0)
                        map[sb.ToString()] = c + ":";
                }
                catch { }
            }
            return map;
        }

        /// <summary>
        /// Trailing separators are removed so that a folder path yields the folder's name, e.g.
        /// "C:\Games\Tool\" gives "Tool". If GetFileName throws, the input comes back unchanged.
        /// </summary>
        private static string SafeName(string path)
        {
            try { return Path.GetFileName(path.TrimEnd(new[] { '\\', '/' })); }
            catch { return path; }
        }

        /// <summary>
        /// A plain substring test on the lowercased path. A segment only matches with backslashes
        /// on both sides, so "C:\Users" alone does not match; Walk appends a backslash to
        /// directories for that reason. A path containing any of these segments anywhere counts.
        /// </summary>
        private static bool IsUserWritable(string path)
        {
            string low = (path ?? "").ToLowerInvariant();
            return low.Contains("\\users\\") || low.Contains("\\temp\\")
                || low.Contains("\\downloads\\") || low.Contains("\\desktop\\");
        }

        /// <summary>
        /// An iterator, so the drives are listed lazily each time it is enumerated. DriveType and
        /// IsReady can throw for drives that vanish, so each drive is checked inside its own try.
        /// </summary>
        private static IEnumerable<DriveInfo> FixedDrives()
        {
            DriveInfo[] all;
            try { all = DriveInfo.GetDrives(); }
            catch { yield break; }
            foreach (var d in all)
            {
                bool ok = false;
                try { ok = d.DriveType == DriveType.Fixed && d.IsReady; } catch { }
                if (ok) yield return d;
            }
        }

        /// <summary>
        /// UserAssist stores its value names ROT13-encoded. Only ASCII letters are rotated, so
        /// "P:\" becomes "C:\" while digits and punctuation stay as they are. Applying it twice
        /// gives back the input.
        /// </summary>
        private static string Rot13(string s)
        {
            var chars = s.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                char c = chars[i];
                if (c >= 'a' && c <= 'z') chars[i] = (char)('a' + (c - 'a' + 13) % 26);
                else if (c >= 'A' && c <= 'Z') chars[i] = (char)('A' + (c - 'A' + 13) % 26);
            }
            return new string(chars);
        }

        /// <summary>
        /// A quote only toggles quoting and is dropped, so commas inside quotes stay in the field.
        /// For example "\"a,b\",c" gives ["a,b","c"]. A doubled quote inside a field toggles twice
        /// and disappears. The result always has at least one field, so an empty line gives [""].
        /// </summary>
        private static List<string> CsvSplit(string line)
        {
            var fields = new List<string>();
            var sb = new StringBuilder();
            bool inQuotes = false;
            foreach (char c in line)
            {
                if (c == '"') inQuotes = !inQuotes;
                else if (c == ',' && !inQuotes) { fields.Add(sb.ToString().Trim()); sb.Clear(); }
                else sb.Append(c);
            }
            fields.Add(sb.ToString().Trim());
            return fields;
        }

        /// <summary>
        /// Ignores paths whose extension is empty or cannot be read. The first call for a path,
        /// compared without case, claims it in queued. After that, .zip and .rpf go to their own
        /// queues, and any other extension goes to contentQueue only if Cfg.ContentExt lists it.
        /// </summary>
        private void Queue(string path)
        {
            string ext;
            try { ext = Path.GetExtension(path); }
            catch { return; }
            if (string.IsNullOrEmpty(ext)) return;
            lock (lk)
            {
                if (!queued.Add(path)) return;
                if (ext.Equals(".zip", StringComparison.OrdinalIgnoreCase)) zipQueue.Add(path);
                else if (ext.Equals(".rpf", StringComparison.OrdinalIgnoreCase)) rpfQueue.Add(path);
                else if (Cfg.ContentExt.Contains(ext)) contentQueue.Add(path);
            }
        }

        // -------------------- system --------------------
        public void SystemInfo()
        {
            // Each value is read through the 64-bit view. A missing value becomes null, which
            // shows as "-" for HWID or as an empty piece of the Windows string.
            string hwid = RegGet(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Cryptography", "MachineGuid") as string;
            string prod = RegGet(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName") as string;
            string disp = RegGet(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion") as string;
            string build = RegGet(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild") as string;
            double up = -1;
            // GetTickCount64 is in milliseconds since boot, and dividing by 60000 gives minutes.
            // For example 5,400,000 ms becomes 90. On failure up stays -1, which skips both the
            // display and the reboot check.
            try { up = Native.GetTickCount64() / 60000.0; } catch { }
            DateTime? inst = null;
            try
            {
                var v = RegGet(RegistryHive.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallDate");
                // InstallDate is a DWORD that comes back as int. Casting to uint keeps values
                // above int.MaxValue positive before they are added to the 1970 epoch. The epoch
                // DateTime has Kind Unspecified, which ToLocalTime treats as UTC.
                if (v is int) inst = new DateTime(1970, 1, 1).AddSeconds((uint)(int)v).ToLocalTime();
            }
            catch { }
            Info.Add(new KeyValuePair<string, string>("PC", Environment.MachineName));
            Info.Add(new KeyValuePair<string, string>("Kullanıcı", Environment.UserName));
            Info.Add(new KeyValuePair<string, string>("Windows", prod + " " + disp + " (Build " + build + ")"));
            Info.Add(new KeyValuePair<string, string>("HWID", hwid ?? "-"));
            Info.Add(new KeyValuePair<string, string>("Yönetici", Admin ? "Evet" : "Hayır"));
            Info.Add(new KeyValuePair<string, string>("Açık kalma", up >= 0 ? string.Format("{0} dk", (int)up) : "-"));
            Info.Add(new KeyValuePair<string, string>("Windows kurulum", T(inst)));
            foreach (var kv in Info) Log("  " + kv.Key + ": " + kv.Value);

            // Adds three system hints, each at SUPHE: running without admin, an uptime under 15
            // minutes, and a Windows install under 3 days old.
            if (!Admin) Add(SUPHE, "Sistem", "Yönetici izni yok", "Bazı kontroller yapılamadı");
            if (up >= 0 && up < 15) Add(SUPHE, "Sistem", "Bilgisayar yeni yeniden başlatılmış",
                string.Format("{0} dk önce (kalıntı temizliği olabilir)", (int)up));
            if (inst.HasValue && (DateTime.Now - inst.Value).TotalDays < 3)
                Add(SUPHE, "Sistem", "Windows yeni kurulmuş", "Kurulum: " + T(inst));
        }

        /// <summary>
        /// Formats as day.month.year with a 24-hour clock. A missing value becomes "-".
        /// </summary>
        private static string T(DateTime? dt)
        {
            return dt.HasValue ? dt.Value.ToString("dd.MM.yyyy HH:mm") : "-";
        }

        // -------------------- processes + modules --------------------
        public void Processes()
        {
            // The snapshot is taken once. Processes that exit during the loop simply fail the
            // later queries, which are all guarded.
            var procs = Process.GetProcesses();
            Log(string.Format("  {0} işlem bulundu", procs.Length));
            int i = 0;
            foreach (var pr in procs)
            {
                // This part uses only 0..0.6 of progress. For example, process 50 of 200 gives
                // 0.15.
                StepFrac = (float)(++i) / procs.Length * 0.6f;
                string p = pr.ProcessName + ".exe";
                string path = null;
                try
                {
                    // Opens with limited query access, which is enough for
                    // QueryFullProcessImageName. When the open fails, path stays null and only the
                    // process name is checked.
                    IntPtr h = Native.OpenProcess(0x1000, false, pr.Id);
                    if (h != IntPtr.Zero)
                    {
                        var sb = new StringBuilder(1024);
                        int sz = sb.Capacity;
                        // sz goes in as the buffer capacity and comes back as the number of
                        // characters written.
                        if (Native.QueryFullProcessImageName(h, 0, sb, ref sz)) path = sb.ToString();
                        Native.CloseHandle(h);
                    }
                }
                catch { }
                Current = path ?? p;
                // Always checks the process name with ".exe" appended, so processes whose path
                // could not be read are still classified.
                CheckName("Çalışan program", p, path, "şu an çalışıyor", false);
                if (path != null)
                {
                    string kw;
                    // The folder holding the executable is classified as well, with weak keywords
                    // allowed as they are for directories. It is reported under the executable's
                    // full path, so if the name check already reported that path, this finding is
                    // dropped as a duplicate.
                    var lv = Classify(SafeName(Path.GetDirectoryName(path) ?? ""), true, out kw);
                    if (lv != null) Add(lv, "Çalışan program", path, "[" + kw + "] klasör adı");
                    // Running executables in user-writable locations are queued for
                    // ContentAnalysis. The scanner's own executable is excluded.
                    if (IsUserWritable(path) && !IsSelf(path)) Queue(path);
                }

                string nm = pr.ProcessName.ToLowerInvariant();
                // Only processes whose names start with these prefixes have their loaded modules
                // listed. Any exception while listing them ends that process's module check
                // silently.
                if (nm.StartsWith("fivem") || nm.StartsWith("gta5") || nm.StartsWith("gtavlauncher"))
                {
                    try
                    {
                        foreach (ProcessModule mod in pr.Modules)
                        {
                            string mp = mod.FileName ?? "";
                            CheckName("Oyun modülü", SafeName(mp), mp, pr.ProcessName + " içine yüklenmiş", false);
                            string ml = mp.ToLowerInvariant();
                            if (ml.Contains("\\temp\\") || ml.Contains("\\downloads\\")
                                || ml.Contains("\\desktop\\") || ml.Contains("\\documents\\"))
                            {
                                // A module loaded from temp, downloads, desktop or documents is
                                // reported as HILE when Native.IsSigned returns false for it. It
                                // is queued for content analysis either way.
                                if (!Native.IsSigned(mp))
                                    Add(HILE, "Oyun modülü", mp, "[enjekte] " + pr.ProcessName
                                        + " sürecine imzasız DLL enjekte edilmiş");
                                Queue(mp);
                            }
                        }
                    }
                    catch { }
                }
            }
        }

        // -------------------- services and drivers --------------------
        public void DriversServices()
        {
            // /nh drops the header row. The first CSV field is used as the module name, with
            // ".sys" added, and the second field is used as the detail.
            var csv = Run("driverquery.exe", "/fo csv /nh", Oem(), 60000);
            int dc = 0;
            foreach (var line in csv.Split('\n'))
            {
                var f = CsvSplit(line.Trim());
                // Lines with fewer than two fields or an empty first field are skipped. This
                // covers the empty piece after the final newline.
                if (f.Count < 2 || f[0].Length == 0) continue;
                dc++;
                CheckName("Sürücü", f[0] + ".sys", null, f[1], false);
            }
            Log(string.Format("  {0} sürücü", dc));

            // Drivers take 0..0.3 of progress and services take the rest.
            StepFrac = 0.3f;
            using (var root = Open(RegistryHive.LocalMachine, @"SYSTEM\CurrentControlSet\Services"))
            {
                if (root == null) return;
                var names = root.GetSubKeyNames();
                int i = 0;
                foreach (var svc in names)
                {
                    // For example, service 100 of 400 gives 0.3 + 0.7 × 100/400 = 0.475.
                    StepFrac = 0.3f + 0.7f * (++i) / names.Length;
                    try
                    {
                        using (var k = root.OpenSubKey(svc))
                        {
                            string img = k?.GetValue("ImagePath") as string ?? "";
                            // Type is a DWORD. When it is missing or not an int it becomes 0,
                            // which skips the user-folder driver check below.
                            int type = k?.GetValue("Type") is int ? (int)k.GetValue("Type") : 0;
                            CheckName("Servis", svc, null, img, false);
                            if (img.Length > 0)
                            {
                                // Takes the first run of characters that holds no backslash or
                                // quote and ends in .exe, .sys or .dll. For example,
                                // "\"C:\X\svc.exe\" -k net" gives "svc.exe". If nothing matches,
                                // Value is empty.
                                string m = Regex.Match(img, @"([^\\""]+\.(exe|sys|dll))", RegexOptions.IgnoreCase).Groups[1].Value;
                                if (m.Length > 0) CheckName("Servis", m, null, "servis: " + svc, false);
                                // Service types 1 and 2 are kernel and file-system drivers. An
                                // image path in a user-writable folder is reported for these types
                                // only.
                                if ((type == 1 || type == 2) && IsUserWritable(img))
                                    Add(SUPHE, "Sürücü", img, "'" + svc + "' sürücüsü kullanıcı klasöründen yükleniyor");
                            }
                        }
                    }
                    catch { }
                }
                Log(string.Format("  {0} servis", names.Length));
            }
        }

        // -------------------- startup and scheduled tasks --------------------
        public void StartupTasks()
        {
            // Reads the Run and RunOnce keys for both hives. Open always uses the 64-bit view, so
            // the 32-bit machine Run key has to be listed through its WOW6432Node path.
            var runKeys = new[] {
                Tuple.Create(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Run"),
                Tuple.Create(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\RunOnce"),
                Tuple.Create(RegistryHive.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\Run"),
                Tuple.Create(RegistryHive.LocalMachine, @"Software\Microsoft\Windows\CurrentVersion\RunOnce"),
                Tuple.Create(RegistryHive.LocalMachine, @"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Run")
            };
            foreach (var r in runKeys)
            {
                using (var k = Open(r.Item1, r.Item2))
                {
                    if (k == null) continue;
                    // Both the value name and the executable name pulled from its command line are
                    // checked. Either one may hold the keyword.
                    foreach (var n in k.GetValueNames())
                    {
                        string v = k.GetValue(n) as string ?? "";
                        CheckName("Başlangıç", n, null, v, false);
                        string m = Regex.Match(v, @"([^\\""]+\.(exe|bat|cmd|vbs|ps1|jar))", RegexOptions.IgnoreCase).Groups[1].Value;
                        if (m.Length > 0) CheckName("Başlangıç", m, null, v, false);
                    }
                }
            }
            // The per-user and all-users Startup folders. A missing or unreadable folder throws
            // and is skipped.
            var dirs = new[] {
                Environment.GetFolderPath(Environment.SpecialFolder.Startup),
                Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup)
            };
            foreach (var d in dirs)
            {
                try
                {
                    foreach (var f in Directory.GetFiles(d))
                        CheckName("Başlangıç", Path.GetFileName(f), f, "", false);
                }
                catch { }
            }

            // Scheduled tasks start at 0.3 of progress. The value is not advanced further in this
            // step.
            StepFrac = 0.3f;
            var tasks = Run("schtasks.exe", "/query /fo csv /v", Oem(), 90000);
            int count = 0;
            foreach (var line in tasks.Split('\n'))
            {
                var f = CsvSplit(line.Trim());
                // Rows with fewer than three fields are skipped. The second column is taken as the
                // task name, which looks like "\Folder\Task", so SafeName yields its last segment.
                if (f.Count < 3) continue;
                count++;
                string tn = f[1];
                CheckName("Zamanlanmış görev", SafeName(tn), tn, "görev adı", false);
                // Every cell of the row is searched for an executable or script name. This catches
                // programs named in command or action columns, whichever position they have in the
                // verbose output.
                foreach (var cell in f)
                {
                    string m = Regex.Match(cell, @"([^\\""]+\.(exe|bat|cmd|vbs|ps1|jar))", RegexOptions.IgnoreCase).Groups[1].Value;
                    if (m.Length > 0) CheckName("Zamanlanmış görev", m, null, "görev: " + tn, false);
                }
            }
            Log(string.Format("  {0} zamanlanmış görev satırı", count));
        }

        // -------------------- prefetch --------------------
        public void Prefetch()
        {
            // Prefetch files are named like "NOTEPAD.EXE-1A2B3C4D.pf". Reading the folder usually
            // needs admin rights, so a failure is logged and the step ends.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Prefetch");
            string[] files;
            try { files = Directory.GetFiles(dir, "*.pf"); }
            catch { Log("  Prefetch okunamadı"); return; }

            Log(string.Format("  {0} prefetch kaydı", files.Length));
            // Fewer than 15 prefetch files is reported as SUPHE.
            if (files.Length < 15)
                Add(SUPHE, "Prefetch", "Prefetch klasörü neredeyse boş",
                    string.Format("{0} kayıt (temizlenmiş olabilir)", files.Length));
            var pp = RegGet(RegistryHive.LocalMachine, @"SYSTEM\CurrentControlSet\Control\Session Manager\Memory Management\PrefetchParameters", "EnablePrefetcher");
            // EnablePrefetcher set to 0 is reported as SUPHE. A missing value or one of another
            // type is ignored.
            if (pp is int && (int)pp == 0)
                Add(SUPHE, "Prefetch", "Prefetch kapatılmış", "EnablePrefetcher = 0");

            try
            {
                DateTime ct = Directory.GetCreationTime(dir);
                // A Prefetch folder created less than two days ago is reported as SUPHE.
                if ((DateTime.Now - ct).TotalDays < 2)
                    Add(SUPHE, "Prefetch", "Prefetch klasörü yeniden oluşturulmuş",
                        "Oluşturulma: " + T(ct));
            }
            catch { }

            foreach (var f in files)
            {
                string name = Path.GetFileName(f);
                // Cuts at the last dash, so "MY-TOOL.EXE-1A2B3C4D.pf" keeps "MY-TOOL.EXE". A name
                // with no dash, or one that starts with a dash, is used whole.
                int dash = name.LastIndexOf('-');
                string exe = dash > 0 ? name.Substring(0, dash) : name;
                DateTime? last = null;
                // The .pf file's last write time is shown as the last run time.
                try { last = File.GetLastWriteTime(f); } catch { }
                CheckName("Prefetch", exe, null, "son çalıştırma: " + T(last), false);
            }
        }

        // -------------------- BAM --------------------
        public void Bam()
        {
            // Built once per call. It rewrites \Device\HarddiskVolumeN prefixes into drive letters
            // for every BAM value.
            var map = DeviceMap();
            int n = 0;
            var now = DateTime.Now;
            // Both locations are read and a missing key is skipped, so whichever layout the system
            // uses is covered.
            foreach (var root in new[] {
                @"SYSTEM\CurrentControlSet\Services\bam\State\UserSettings",
                @"SYSTEM\CurrentControlSet\Services\bam\UserSettings" })
            {
                using (var k = Open(RegistryHive.LocalMachine, root))
                {
                    if (k == null) continue;
                    foreach (var sid in k.GetSubKeyNames())
                    {
                        using (var skey = k.OpenSubKey(sid))
                        {
                            if (skey == null) continue;
                            foreach (var vn in skey.GetValueNames())
                            {
                                // Only values whose names are device paths are processed. Other
                                // values under the SID key are skipped.
                                if (!vn.StartsWith(@"\Device\", StringComparison.OrdinalIgnoreCase)) continue;
                                n++;
                                DateTime? ts = null;
                                var bytes = skey.GetValue(vn) as byte[];
                                // The first 8 bytes are read as a UTC FILETIME. Shorter or
                                // non-binary data leaves the time unknown.
                                if (bytes != null && bytes.Length >= 8)
                                    try { ts = DateTime.FromFileTimeUtc(BitConverter.ToInt64(bytes, 0)).ToLocalTime(); }
                                    catch { }
                                string path = vn;
                                // For example, "\Device\HarddiskVolume3\Tools\a.exe" becomes
                                // "C:\Tools\a.exe" when Volume3 maps to C:. The backslash added to
                                // the prefix test keeps Volume1 from matching Volume10. Device
                                // paths with no mapped drive keep their raw form.
                                foreach (var kv in map)
                                    if (vn.StartsWith(kv.Key + @"\", StringComparison.OrdinalIgnoreCase))
                                    { path = kv.Value + vn.Substring(kv.Key.Length); break; }

                                CheckName("BAM (çalıştırılan)", SafeName(path), path, "son çalıştırma: " + T(ts), false);

                                // Only paths rewritten to a drive letter can count as existing.
                                // Raw device paths are therefore never queued and never reported
                                // as deleted.
                                bool exists = path.Length > 2 && path[1] == ':' && File.Exists(path);
                                if (exists && IsUserWritable(path)) Queue(path);
                                // A drive-letter path that no longer exists but ran within the
                                // last 7 days, and is not under temp, Windows or ProgramData, is
                                // reported as BILGI.
                                if (!exists && ts.HasValue && (now - ts.Value).TotalDays < 7 && path.Length > 2 && path[1] == ':')
                                {
                                    string lw = path.ToLowerInvariant();
                                    if (!lw.Contains("\\temp\\") && !lw.Contains("\\windows\\")
                                        && !lw.Contains("\\programdata\\"))
                                        Add(BILGI, "Silinmiş exe", path,
                                            "son 7 günde çalıştırılıp silinmiş (" + T(ts) + ")");
                                }
                            }
                        }
                    }
                }
            }
            Log(string.Format("  {0} BAM kaydı", n));
        }

        // -------------------- UserAssist --------------------
        public void UserAssist()
        {
            // Each GUID subkey of UserAssist has a Count subkey that holds the entries. A GUID
            // without Count is skipped.
            int n = 0;
            using (var root = Open(RegistryHive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Explorer\UserAssist"))
            {
                if (root == null) return;
                foreach (var g in root.GetSubKeyNames())
                {
                    using (var k = root.OpenSubKey(g + @"\Count"))
                    {
                        if (k == null) continue;
                        foreach (var vn in k.GetValueNames())
                        {
                            n++;
                            // Decodes the ROT13 value name into the program path or identifier.
                            string path = Rot13(vn);
                            int runs = 0;
                            DateTime? ts = null;
                            var bytes = k.GetValue(vn) as byte[];
                            // Data of at least 68 bytes is read with the run count at offset 4 and
                            // a FILETIME at offset 60. Shorter entries show 0 runs and "-". A
                            // FILETIME of zero or less leaves the time unknown.
                            if (bytes != null && bytes.Length >= 68)
                            {
                                runs = BitConverter.ToInt32(bytes, 4);
                                try
                                {
                                    long ft = BitConverter.ToInt64(bytes, 60);
                                    if (ft > 0) ts = DateTime.FromFileTimeUtc(ft).ToLocalTime();
                                }
                                catch { }
                            }
                            CheckName("UserAssist", SafeName(path), path,
                                string.Format("{0} kez açılmış, son: {1}", runs, T(ts)), false);
                        }
                    }
                }
            }
            Log(string.Format("  {0} UserAssist kaydı", n));
        }

        // -------------------- ShimCache --------------------
        public void ShimCache()
        {
            // The cache is one binary value. A missing value or one shorter than 64 bytes ends the
            // step with a log line.
            var bytes = RegGet(RegistryHive.LocalMachine,
                @"SYSTEM\CurrentControlSet\Control\Session Manager\AppCompatCache", "AppCompatCache") as byte[];
            if (bytes == null || bytes.Length < 64) { Log("  ShimCache okunamadı"); return; }

            // The first Int32 is used as the offset of the first entry. Outside 1..256 it falls
            // back to 52.
            int pos = BitConverter.ToInt32(bytes, 0);
            if (pos <= 0 || pos > 256) pos = 52;
            int n = 0;
            // Stops as soon as an entry lacks the four ASCII bytes '1','0','t','s', or when fewer
            // than 15 bytes remain.
            while (pos + 14 < bytes.Length)
            {
                if (bytes[pos] != '1' || bytes[pos + 1] != '0' || bytes[pos + 2] != 't' || bytes[pos + 3] != 's') break;
                // Each entry gives its size at +8 and its path length in bytes at +12, and the
                // UTF-16 path starts at +14. The next entry begins at pos + 12 + entrySize, so an
                // entry at 52 with size 200 is followed by one at 264.
                int entrySize = BitConverter.ToInt32(bytes, pos + 8);
                int pathLen = BitConverter.ToUInt16(bytes, pos + 12);
                if (pathLen > 0 && pos + 14 + pathLen <= bytes.Length)
                {
                    string p = Encoding.Unicode.GetString(bytes, pos + 14, pathLen);
                    n++;
                    bool exists = false;
                    try { exists = File.Exists(p); } catch { }
                    CheckName("ShimCache", SafeName(p), p, exists ? "" : "dosya artık yok (silinmiş)", false);
                }
                // A size of zero or less would keep pos from moving, so the loop stops there.
                if (entrySize <= 0) break;
                pos += 12 + entrySize;
            }
            Log(string.Format("  {0} ShimCache kaydı", n));
        }

        // -------------------- MuiCache --------------------
        public void MuiCache()
        {
            // Each value name is a program path followed by a suffix. Missing key means the step
            // does nothing.
            using (var k = Open(RegistryHive.CurrentUser, @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache"))
            {
                if (k == null) return;
                var names = k.GetValueNames();
                Log(string.Format("  {0} MuiCache kaydı", names.Length));
                foreach (var n in names)
                {
                    // For example, "C:\T\x.exe.FriendlyAppName" becomes "C:\T\x.exe". Names
                    // without either suffix are used as they are.
                    string path = Regex.Replace(n, @"\.(FriendlyAppName|ApplicationCompany)$", "", RegexOptions.IgnoreCase);
                    bool exists = false;
                    try { exists = File.Exists(path); } catch { }
                    // Files that still exist in user-writable folders are queued. The others are
                    // reported with a note that the file is gone, if their name matches.
                    if (exists && IsUserWritable(path)) Queue(path);
                    CheckName("MuiCache", SafeName(path), path,
                        exists ? "" : "dosya şu an yok (silinmiş)", false);
                }
            }
        }

        // -------------------- recent items, file dialogs, Explorer history --------------------
        public void Recent()
        {
            // The Recent folder holds one .lnk per recently opened item. If it cannot be read, the
            // whole step ends, including the registry part below.
            string recentDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Microsoft\Windows\Recent");
            string[] lnks;
            try { lnks = Directory.GetFiles(recentDir, "*.lnk"); }
            catch { return; }

            Log(string.Format("  {0} son açılan kayıt", lnks.Length));
            foreach (var l in lnks)
            {
                string name = Path.GetFileNameWithoutExtension(l);
                DateTime? ts = null;
                try { ts = File.GetLastWriteTime(l); } catch { }
                // "report.docx.lnk" leaves "report.docx", which has an extension and is checked as
                // a file. "Tools.lnk" leaves "Tools", which has none and is checked as a folder,
                // so weak keywords count.
                bool dir = string.IsNullOrEmpty(Path.GetExtension(name));
                CheckName("Son açılanlar", name, null, "açılma: " + T(ts), dir);
            }

            foreach (var key in new[] {
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\TypedPaths",
                @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU" })
            {
                using (var k = Open(RegistryHive.CurrentUser, key))
                {
                    if (k == null) continue;
                    foreach (var vn in k.GetValueNames())
                    {
                        string v = k.GetValue(vn) as string;
                        if (string.IsNullOrEmpty(v)) continue;
                        // Trailing backslashes and '1' characters are trimmed before the last
                        // segment is taken, so the RunMRU entry "cmd\1" gives "cmd". The isDir
                        // flag is set, so weak keywords count for these typed entries.
                        CheckName("Explorer geçmişi", SafeName(v.TrimEnd('\\', '1')), v, "elle yazılmış yol/komut", true);
                    }
                }
            }
        }

        // -------------------- recycle bin --------------------
        public void RecycleBin()
        {
            // Walks $Recycle.Bin on every fixed drive, one folder per user SID. Unreadable folders
            // are skipped.
            int n = 0;
            foreach (var d in FixedDrives())
            {
                string bin = Path.Combine(d.RootDirectory.FullName, "$Recycle.Bin");
                string[] sids;
                try { sids = Directory.GetDirectories(bin); }
                catch { continue; }
                foreach (var sid in sids)
                {
                    string[] metas;
                    try { metas = Directory.GetFiles(sid, "$I*"); }
                    catch { continue; }
                    foreach (var m in metas)
                    {
                        try
                        {
                            byte[] b = File.ReadAllBytes(m);
                            if (b.Length < 28) continue;
                            // The version is at offset 0 and the deletion FILETIME at 16. Version
                            // 2 stores a character count at 24 and the name from 28, so a count of
                            // 20 reads 40 bytes, clamped to the file size. Other versions read up
                            // to 520 bytes from 24 and stop at the first NUL.
                            long ver = BitConverter.ToInt64(b, 0);
                            DateTime del = DateTime.FromFileTimeUtc(BitConverter.ToInt64(b, 16)).ToLocalTime();
                            string orig = ver == 2
                                ? Encoding.Unicode.GetString(b, 28, Math.Min(BitConverter.ToInt32(b, 24) * 2, b.Length - 28)).TrimEnd('\0')
                                : Encoding.Unicode.GetString(b, 24, Math.Min(520, b.Length - 24)).Split('\0')[0];
                            n++;
                            CheckName("Geri dönüşüm", SafeName(orig), orig, "silinme: " + T(del), false);
                            // Each "$IXXXXXX.ext" has its deleted content in "$RXXXXXX.ext" in the
                            // same folder. That file is queued when it is present.
                            string r = Path.Combine(sid, "$R" + Path.GetFileName(m).Substring(2));
                            if (File.Exists(r)) Queue(r);
                        }
                        catch { }
                    }
                    try
                    {
                        DateTime last = Directory.GetLastWriteTime(sid);
                        if (metas.Length == 0 && (DateTime.Now - last).TotalHours < 24)
                            Add(BILGI, "Geri dönüşüm", sid, "Son 24 saatte boşaltılmış: " + T(last));
                    }
                    catch { }
                }
            }
            Log(string.Format("  {0} silinmiş dosya", n));
        }

        // -------------------- USN journal --------------------
        public void UsnJournal()
        {
            // Only NTFS volumes are checked. A drive whose format cannot be read is left out.
            var drives = FixedDrives().Where(d => { try { return d.DriveFormat == "NTFS"; } catch { return false; } }).ToList();
            int di = 0;
            foreach (var d in drives)
            {
                // "C:\" becomes "C:", the form fsutil takes.
                string dr = d.Name.Substring(0, 2);

                string q = Run("fsutil.exe", "usn queryjournal " + dr, Oem(), 20000);
                // The first 16-digit hex number in the queryjournal output is used as the journal
                // ID and read as a FILETIME. An ID under 3 days old is reported as SUPHE. If there
                // is no such number, the journal counts as off or unreadable.
                var cm = Regex.Match(q, "0x([0-9a-fA-F]{16})");
                if (cm.Success)
                {
                    try
                    {
                        DateTime created = DateTime.FromFileTimeUtc(
                            Convert.ToInt64(cm.Groups[1].Value, 16)).ToLocalTime();
                        Log("  " + dr + " günlük oluşturulma: " + T(created));
                        if ((DateTime.Now - created).TotalDays < 3)
                            Add(SUPHE, "USN günlüğü", dr + " sürücüsü",
                                "USN günlüğü yakın zamanda silinip yeniden oluşturulmuş: " + T(created));
                    }
                    catch { }
                }
                else Add(SUPHE, "USN günlüğü", dr + " sürücüsü", "USN günlüğü kapalı veya okunamadı (silinmiş olabilir)");

                try
                {
                    // readjournal output can run to millions of lines, so it is streamed line by
                    // line instead of being collected by Run. Standard error is drained
                    // asynchronously.
                    var psi = new ProcessStartInfo("fsutil.exe", "usn readjournal " + dr + " csv")
                    {
                        UseShellExecute = false, CreateNoWindow = true,
                        RedirectStandardOutput = true, RedirectStandardError = true,
                        StandardOutputEncoding = Oem()
                    };
                    using (var p = Process.Start(psi))
                    {
                        var err = p.StandardError.ReadToEndAsync();
                        long n = 0;
                        string line;
                        var sw = Stopwatch.StartNew();
                        while ((line = p.StandardOutput.ReadLine()) != null)
                        {
                            n++;
                            // Every 4096 lines, progress and the time limit are updated. Each
                            // drive's share grows as n/1.5e6, capped at 0.95; for example, drive 1
                            // of 2 at 750,000 lines gives (0 + 0.5)/2 = 0.25. After 8 minutes on
                            // one drive, fsutil is killed.
                            if ((n & 4095) == 0)
                            {
                                StepFrac = (di + Math.Min(0.95f, n / 1.5e6f)) / drives.Count;
                                Current = dr + " USN kaydı: " + n.ToString("N0");
                                if (sw.Elapsed.TotalMinutes > 8) { try { p.Kill(); } catch { } break; }
                            }
                            // The file name is taken from the first quoted field. The full CSV
                            // split only runs for lines whose name matches, so most lines never
                            // get split.
                            int q1 = line.IndexOf('"');
                            if (q1 < 0) continue;
                            int q2 = line.IndexOf('"', q1 + 1);
                            if (q2 <= q1) continue;
                            string name = line.Substring(q1 + 1, q2 - q1 - 1);
                            string kw;
                            string lv = Classify(name, WeakAllowed(name, false), out kw);
                            if (lv == null) continue;
                            var f = CsvSplit(line);
                            string path = f.Count > 4 ? f[4] : "";
                            string reason = f.Count > 5 ? f[5] : "";
                            // Fields 4 and 5 go into the detail. The item holds the drive and
                            // name, so repeated records for one name on one drive give one
                            // finding.
                            Add(lv, "USN günlüğü", dr + " " + name, "[" + kw + "] " + path + " • " + reason);
                        }
                        Log(string.Format("  {0} {1} USN kaydı incelendi", dr, n.ToString("N0")));
                    }
                }
                catch (Exception e) { Log("  USN okunamadı: " + e.Message); }
                di++;
            }
        }

        // -------------------- network traces --------------------
        public void Network()
        {
            // The DNS cache listing is lowercased and every token shaped like a host name is
            // collected once.
            string dns = Run("ipconfig.exe", "/displaydns", Oem(), 30000).ToLowerInvariant();
            var hosts = new HashSet<string>();
            foreach (Match m in Regex.Matches(dns, @"\b([a-z0-9-]+\.)+[a-z]{2,}\b")) hosts.Add(m.Value);
            Log(string.Format("  {0} DNS kaydı", hosts.Count));
            foreach (var h in hosts) CheckSite("DNS önbelleği", h, "yakın zamanda bağlanılmış");

            try
            {
                string hosts2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"drivers\etc\hosts");
                foreach (var ln in File.ReadAllLines(hosts2))
                {
                    string t = ln.Trim();
                    if (t.Length == 0 || t.StartsWith("#")) continue;
                    // Non-comment hosts lines that mention these domains are reported as SUPHE. If
                    // the file cannot be read, this check is skipped silently.
                    if (Regex.IsMatch(t.ToLowerInvariant(), @"cfx\.re|fivem|rockstargames|priverio"))
                        Add(SUPHE, "Hosts dosyası", t, "Oyun/anticheat adresi yönlendirilmiş");
                }
            }
            catch { }
        }

        /// <summary>
        /// Plain substring match on text that is already lowercased. The first HILE keyword wins,
        /// then the first SUPHE keyword, and there is at most one finding per text. The item is the
        /// keyword, not the host, so several hosts with one keyword merge into a single finding.
        /// </summary>
        private void CheckSite(string cat, string text, string detail)
        {
            foreach (var k in Cfg.SitesHile)
                if (text.Contains(k)) { Add(HILE, cat, k, detail); return; }
            foreach (var k in Cfg.SitesSuphe)
                if (text.Contains(k)) { Add(SUPHE, cat, k, detail); return; }
        }

        // -------------------- browser history --------------------
        public void Browsers()
        {
            // Collects Chromium History databases from each profile subfolder and from the
            // user-data root, plus Firefox places.sqlite per profile. Each path is tagged with a
            // browser label.
            string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string roam = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var files = new List<Tuple<string, string>>();

            // Adds to the files list of the enclosing method. A missing root or an unreadable
            // folder simply adds nothing.
            Action<string, string> chromium = (name, root) =>
            {
                if (!Directory.Exists(root)) return;
                try
                {
                    foreach (var prof in Directory.GetDirectories(root))
                    {
                        var h = Path.Combine(prof, "History");
                        if (File.Exists(h)) files.Add(Tuple.Create(name, h));
                    }
                    var h2 = Path.Combine(root, "History");
                    if (File.Exists(h2)) files.Add(Tuple.Create(name, h2));
                }
                catch { }
            };
            chromium("Chrome", Path.Combine(local, @"Google\Chrome\User Data"));
            chromium("Edge", Path.Combine(local, @"Microsoft\Edge\User Data"));
            chromium("Brave", Path.Combine(local, @"BraveSoftware\Brave-Browser\User Data"));
            chromium("Yandex", Path.Combine(local, @"Yandex\YandexBrowser\User Data"));
            chromium("Opera", Path.Combine(roam, @"Opera Software\Opera Stable"));
            chromium("Opera GX", Path.Combine(roam, @"Opera Software\Opera GX Stable"));
            chromium("Vivaldi", Path.Combine(local, @"Vivaldi\User Data"));

            try
            {
                var ff = Path.Combine(roam, @"Mozilla\Firefox\Profiles");
                if (Directory.Exists(ff))
                    foreach (var prof in Directory.GetDirectories(ff))
                    {
                        var p = Path.Combine(prof, "places.sqlite");
                        if (File.Exists(p)) files.Add(Tuple.Create("Firefox", p));
                    }
            }
            catch { }

            Log(string.Format("  {0} tarayıcı profili", files.Count));
            int i = 0;
            foreach (var f in files)
            {
                // Progress counts profiles. Max keeps the division safe, though the loop does not
                // run when the list is empty.
                StepFrac = (float)(++i) / Math.Max(1, files.Count);
                Current = f.Item2;
                var found = new HashSet<string>();
                // Reads up to 512 MiB of the database as raw bytes through ScanFileText. The
                // lowercasing and NUL dropping make URLs in the database searchable as ASCII.
                ScanFileText(f.Item2, 512 * 1024 * 1024, s =>
                {
                    foreach (var k in Cfg.SitesHile)
                        if (s.IndexOf(k, StringComparison.Ordinal) >= 0) found.Add("H|" + k);
                    foreach (var k in Cfg.SitesSuphe)
                        if (s.IndexOf(k, StringComparison.Ordinal) >= 0) found.Add("S|" + k);
                    // Always returns false so the whole file is scanned and every keyword is
                    // collected.
                    return false;
                });
                // The "H|" or "S|" prefix picks the level and Substring(2) recovers the keyword.
                // Since the item is the keyword, a site seen in two browsers is reported only for
                // the first.
                foreach (var fnd in found)
                    Add(fnd[0] == 'H' ? HILE : SUPHE, "Tarayıcı geçmişi", fnd.Substring(2), f.Item1 + " geçmişinde ziyaret izi");
            }
        }

        /// <summary>
        /// Reads 1 MiB blocks with read, write and delete sharing, so files that other programs
        /// hold open can still be read. Zero bytes are dropped, which turns ASCII stored as
        /// UTF-16LE into plain text, and ASCII capitals are lowercased. The last 96 characters are
        /// carried into the next chunk, so a keyword of up to 97 characters that straddles a block
        /// boundary is still found. Every error is swallowed.
        /// </summary>
        private static void ScanFileText(string path, long maxBytes, Func<string, bool> onChunk)
        {
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete, 65536))
                {
                    int block = 1024 * 1024;
                    var buf = new byte[block];
                    var tcbuf = new char[block];
                    string tail = "";
                    long total = 0;
                    int n;
                    // maxBytes is checked before each read, so up to one extra block past the
                    // limit can be processed.
                    while ((n = fs.Read(buf, 0, block)) > 0 && total < maxBytes)
                    {
                        total += n;
                        int c = 0;
                        for (int j = 0; j < n; j++)
                        {
                            byte b = buf[j];
                            if (b == 0) continue;
                            if (b >= 'A' && b <= 'Z') b += 32;
                            tcbuf[c++] = (char)b;
                        }
                        string s = tail + new string(tcbuf, 0, c);
                        // The callback returns true to stop early. Callers use this when they have
                        // seen enough.
                        if (onChunk(s)) return;
                        tail = s.Length > 96 ? s.Substring(s.Length - 96) : s;
                    }
                }
            }
            catch { }
        }

        // -------------------- Defender --------------------
        public void Defender()
        {
            // Exclusion paths are printed first, then a "---" marker, then excluded processes. The
            // marker switches the wording of the detail.
            var pref = PS("$p=Get-MpPreference; $p.ExclusionPath; '---'; $p.ExclusionProcess", 90000);
            bool procs = false;
            foreach (var ln in pref.Split('\n'))
            {
                string t = ln.Trim();
                if (t.Length == 0) continue;
                if (t == "---") { procs = true; continue; }
                // Lines containing "N/A" or "administrator" are skipped, so placeholder and
                // message lines are not reported as exclusions.
                if (t.Contains("N/A") || t.ToLowerInvariant().Contains("administrator")) continue;
                string kw;
                string nm = SafeName(t);
                string lv = Classify(string.IsNullOrEmpty(nm) ? t : nm, true, out kw);
                // Every remaining exclusion is reported. A keyword match sets its level, otherwise
                // it is SUPHE, with a detail that names the kind of exclusion.
                Add(lv ?? SUPHE, "Defender istisnası", t,
                    kw != null ? "[" + kw + "]" : "Defender bu " + (procs ? "programı" : "klasörü") + " taramıyor");
            }

            StepFrac = 0.4f;
            // Each detection becomes one line of the form "threat name|first detection
            // time|resources joined by ';'".
            var hist = PS("Get-MpThreatDetection | ForEach-Object { $t=Get-MpThreat -ThreatID $_.ThreatID; '{0}|{1}|{2}' -f $t.ThreatName, $_.InitialDetectionTime, ($_.Resources -join ';') }", 90000);
            foreach (var ln in hist.Split('\n'))
            {
                // Splits into at most three parts, so resource lists that contain '|' stay whole.
                var f = ln.Trim().Split(new[] { '|' }, 3);
                if (f.Length < 3 || f[0].Length == 0) continue;
                // Only detections whose threat name holds one of these words are reported.
                // Everything else is skipped.
                bool hacktool = Regex.IsMatch(f[0], @"hacktool|gamehack|cheat|inject|autoclick", RegexOptions.IgnoreCase);
                if (!hacktool) continue;
                string lvl = SUPHE;
                foreach (var r in f[2].Split(';'))
                {
                    string kw;
                    // For example, "file:_C:\x\y.exe" keeps the text after the last "->", drops
                    // "file:_" and gives "y.exe". A single resource name that classifies as HILE
                    // raises the finding from SUPHE to HILE.
                    string nm = SafeName(r.Split(new[] { "->" }, StringSplitOptions.None).Last().Replace("file:_", ""));
                    if (Classify(nm, true, out kw) == HILE) lvl = HILE;
                }
                // The resource list in the detail is cut to 150 characters.
                string det = f[2].Length > 150 ? f[2].Substring(0, 150) : f[2];
                Add(lvl, "Defender geçmişi", f[0], f[1] + " | " + det);
            }

            StepFrac = 0.8f;
            // Only a literal "False" is reported. Empty output, which is what Run returns on
            // failure, adds nothing.
            string rt = PS("(Get-MpComputerStatus).RealTimeProtectionEnabled", 90000).Trim();
            if (rt.Equals("False", StringComparison.OrdinalIgnoreCase))
                Add(BILGI, "Defender", "Gerçek zamanlı koruma kapalı", "Windows Defender devre dışı bırakılmış");
        }

        // -------------------- event logs --------------------
        public void EventLogs()
        {
            // Each pair is a log name and the ID of the event written when that log is cleared.
            // Security logs 1102 in itself; other clears are 104 in System, naming the log in Channel.
            // Only the newest matching event is fetched.
            foreach (var log in new[] { Tuple.Create("System", 104), Tuple.Create("Security", 1102), Tuple.Create("Application", 104) })
            {
                // /rd:true with /c:1 returns only the newest matching event as XML.
                string xml = Run("wevtutil.exe",
                    string.Format(log.Item2 == 104
                        ? "qe System /q:\"*[System[(EventID={1})]] and *[UserData[LogFileCleared[Channel='{0}']]]\" /c:1 /rd:true /f:xml"
                        : "qe {0} /q:\"*[System[(EventID={1})]]\" /c:1 /rd:true /f:xml", log.Item1, log.Item2),
                    Encoding.UTF8, 60000);
                // Takes the first SystemTime attribute, parses it as UTC and converts it to local
                // time.
                var m = Regex.Match(xml, @"SystemTime=[""']([^""']+)[""']");
                DateTime ts;
                if (m.Success && DateTime.TryParse(m.Groups[1].Value, CultureInfo.InvariantCulture,
                        DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out ts))
                {
                    DateTime local = ts.ToLocalTime();
                    // Whole days, truncated. Under 7 days gives SUPHE, older gives BILGI.
                    int ago = (int)(DateTime.Now - local).TotalDays;
                    Add(ago < 7 ? SUPHE : BILGI, "Olay günlüğü", log.Item1 + " günlüğü temizlenmiş",
                        string.Format("{0} ({1} gün önce)", T(local), ago));
                }
            }
            // Counts up to the 5 newest 4616 events by their opening tags. Any count above zero is
            // reported as BILGI.
            string s = Run("wevtutil.exe", "qe Security /q:\"*[System[(EventID=4616)]]\" /c:5 /rd:true /f:xml",
                           Encoding.UTF8, 60000);
            int n = Regex.Matches(s, "<Event ").Count;
            if (n > 0)
                Add(BILGI, "Olay günlüğü", "Sistem saati değiştirilmiş", "son kayıtlarda " + n + " saat değişikliği");
        }

        // -------------------- FiveM / GTA V artifacts --------------------
        public void FiveM()
        {
            // Without the FiveM.app folder the step records BILGI and returns, which also skips
            // the GTA V folder checks further down.
            string app = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"FiveM\FiveM.app");
            if (!Directory.Exists(app))
            {
                Add(BILGI, "FiveM", "FiveM klasörü bulunamadı", app);
                return;
            }

            string plugins = Path.Combine(app, "plugins");
            if (Directory.Exists(plugins))
            {
                foreach (var f in Directory.GetFileSystemEntries(plugins))
                {
                    string nm = Path.GetFileName(f), kw;
                    string lv = Classify(nm, true, out kw);
                    string ex = Path.GetExtension(nm).ToLowerInvariant();
                    // Plugin entries are graded in this order: a keyword match takes its level,
                    // names in Cfg.FivemPluginOk are BILGI, other .dll and .asi files are SUPHE,
                    // and everything else is BILGI. Files, not folders, are queued.
                    if (lv != null) Add(lv, "FiveM plugins", f, "[" + kw + "]");
                    else if (Cfg.FivemPluginOk.Contains(nm)) Add(BILGI, "FiveM plugins", f, "eklenti dosyası");
                    else if (ex == ".dll" || ex == ".asi") Add(SUPHE, "FiveM plugins", f, "bilinmeyen DLL/ASI eklentisi");
                    else Add(BILGI, "FiveM plugins", f, "eklenti dosyası");
                    if (File.Exists(f)) Queue(f);
                }
            }

            string mods = Path.Combine(app, "mods");
            if (Directory.Exists(mods))
            {
                var items = Directory.GetFileSystemEntries(mods);
                // Records the number of entries in the mods folder once, then checks each entry's
                // name.
                if (items.Length > 0) Add(BILGI, "FiveM mods", mods, items.Length + " mod dosyası");
                foreach (var f in items) CheckName("FiveM mods", Path.GetFileName(f), f, "", false);
            }

            // The FiveM checks cover 0..0.7 of progress and the GTA V folders the rest.
            StepFrac = 0.4f;
            string logs = Path.Combine(app, "logs");
            if (Directory.Exists(logs))
            {
                // Scans the newest 5 log files, or 25 in deep mode, up to 64 MiB each. Because the
                // item is the log file name, only one of several keywords found in the same log
                // survives deduplication.
                foreach (var fi in new DirectoryInfo(logs).GetFiles().OrderByDescending(x => x.LastWriteTime).Take(Deep ? 25 : 5))
                {
                    Current = fi.FullName;
                    var hits = new HashSet<string>();
                    ScanFileText(fi.FullName, 64 * 1024 * 1024, s =>
                    {
                        foreach (var k in Cfg.Strong)
                            if (s.IndexOf(k, StringComparison.Ordinal) >= 0) hits.Add(k);
                        foreach (var k in Cfg.ContentBrand)
                            if (s.IndexOf(k, StringComparison.Ordinal) >= 0) hits.Add(k);
                        return false;
                    });
                    foreach (var h in hits)
                        Add(HILE, "FiveM log", fi.Name, "logda '" + h + "' geçiyor (" + T(fi.LastWriteTime) + ")");
                }
            }

            string crashes = Path.Combine(app, "crashes");
            if (Directory.Exists(crashes))
                foreach (var f in Directory.GetFiles(crashes))
                    CheckName("FiveM crash", Path.GetFileName(f), f, "", false);

            try
            {
                // Top-level .asi and .dll files in FiveM.app are name-checked and queued for
                // content analysis.
                foreach (var f in Directory.GetFiles(app))
                {
                    string nm = Path.GetFileName(f), ex = Path.GetExtension(nm).ToLowerInvariant();
                    if (ex == ".asi" || ex == ".dll")
                    {
                        CheckName("FiveM klasörü", nm, f, "", false);
                        Queue(f);
                    }
                }
            }
            catch { }

            StepFrac = 0.7f;
            // For each install folder, top-level .asi, .dll and .lua files are name-checked, and
            // so are the files under three known script folders down to depth 3.
            foreach (var dir in GtaDirs())
            {
                Log("  GTA V: " + dir);
                try
                {
                    foreach (var f in Directory.GetFiles(dir))
                    {
                        string nm = Path.GetFileName(f), ex = Path.GetExtension(nm).ToLowerInvariant();
                        if (ex == ".asi" || ex == ".dll" || ex == ".lua")
                            CheckName("GTA V klasörü", nm, f, "", false);
                    }
                    foreach (var sub in new[] { "scripts", "mods", "menyooStuff" })
                    {
                        string sp = Path.Combine(dir, sub);
                        if (!Directory.Exists(sp)) continue;
                        foreach (var f in SafeEnum(sp, 3))
                            CheckName("GTA V klasörü", Path.GetFileName(f), f, "", false);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Depth-first walk with an explicit stack. The root is depth 0, and folders are pushed
        /// only while the current depth is below maxDepth, so maxDepth 3 reaches files three levels
        /// down. Reparse points are never entered, which keeps the walk out of junction loops. A
        /// folder's files are yielded before its subfolders are visited.
        /// </summary>
        private IEnumerable<string> SafeEnum(string root, int maxDepth)
        {
            var stack = new Stack<Tuple<string, int>>();
            stack.Push(Tuple.Create(root, 0));
            while (stack.Count > 0)
            {
                var cur = stack.Pop();
                string[] files = null, dirs = null;
                try { files = Directory.GetFiles(cur.Item1); } catch { }
                try { dirs = Directory.GetDirectories(cur.Item1); } catch { }
                if (files != null) foreach (var f in files) yield return f;
                if (dirs != null && cur.Item2 < maxDepth)
                    foreach (var d in dirs)
                    {
                        try { if ((File.GetAttributes(d) & FileAttributes.ReparsePoint) != 0) continue; }
                        catch { continue; }
                        stack.Push(Tuple.Create(d, cur.Item2 + 1));
                    }
            }
        }

        // -------------------- generic file tree --------------------
        public void FileSystem()
        {
            // Deep mode walks every fixed drive to depth 64. Quick mode walks user folders at
            // depth 3 to 5 and each drive root at depth 2.
            string profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            var roots = new List<Tuple<string, int>>();
            if (Deep)
                foreach (var d in FixedDrives()) roots.Add(Tuple.Create(d.RootDirectory.FullName, 64));
            else
            {
                roots.Add(Tuple.Create(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), 5));
                roots.Add(Tuple.Create(Path.Combine(profile, "Downloads"), 5));
                roots.Add(Tuple.Create(Environment.GetFolderPath(Environment.SpecialFolder.Personal), 4));
                roots.Add(Tuple.Create(Path.Combine(profile, "OneDrive"), 4));
                roots.Add(Tuple.Create(Path.GetTempPath(), 4));
                roots.Add(Tuple.Create(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), 3));
                roots.Add(Tuple.Create(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), 3));
                foreach (var d in FixedDrives())
                    roots.Add(Tuple.Create(d.RootDirectory.FullName, 2));
            }

            string winDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows).TrimEnd('\\');
            var done = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            int ri = 0;
            foreach (var r in roots)
            {
                ri++;
                // Empty, missing or already-walked roots are skipped. Roots count as the same only
                // when their strings match without case.
                if (string.IsNullOrEmpty(r.Item1) || !Directory.Exists(r.Item1) || !done.Add(r.Item1)) continue;
                Log("  Taranıyor: " + r.Item1);
                // Each root gets an equal slice of progress. Root 3 of 10 starts at 0.2 and spans
                // 0.1.
                Walk(r.Item1, 0, r.Item2, winDir, (float)(ri - 1) / roots.Count, 1.0f / roots.Count);
            }
            Log(string.Format("  {0:N0} dosya adı kontrol edildi", fileCount));
            Log(string.Format("  İçerik analizi kuyruğu: {0:N0} program, {1:N0} zip",
                contentQueue.Count, zipQueue.Count));
        }

        private void Walk(string dir, int depth, int max, string winDir, float baseFrac, float span)
        {
            // Quick mode stops descending once 600,000 files have been seen. The check runs per
            // folder, so the last folder can push the count past the limit.
            if (!Deep && fileCount > 600000) return;
            Current = dir;
            string[] files = null, dirs = null;
            try { files = Directory.GetFiles(dir); } catch { }
            try { dirs = Directory.GetDirectories(dir); } catch { }
            bool userish = IsUserWritable(dir + "\\");

            if (files != null)
                foreach (var f in files)
                {
                    fileCount++;
                    // Every 2048 files, progress moves to the middle of the current slice, capped
                    // at 0.99.
                    if ((fileCount & 2047) == 0) StepFrac = Math.Min(0.99f, baseFrac + span * 0.5f);
                    string name = Path.GetFileName(f), ext = Path.GetExtension(name), kw;
                    // A cheap Classify runs first. CheckName runs only on a match, which adds the
                    // self check and the timestamp.
                    string lv = Classify(name, WeakAllowed(name, false), out kw);
                    if (lv != null)
                    {
                        DateTime? ts = null;
                        try { ts = File.GetLastWriteTime(f); } catch { }
                        CheckName("Dosya", name, f, "değiştirilme: " + T(ts), false);
                    }
                    if (ext.Length > 0)
                    {
                        // Content, zip and RPF files are queued in deep mode, in user-writable
                        // folders, or whenever the name matched a keyword.
                        if ((Cfg.ContentExt.Contains(ext) || ext.Equals(".zip", StringComparison.OrdinalIgnoreCase) || ext.Equals(".rpf", StringComparison.OrdinalIgnoreCase)) && (Deep || userish || lv != null))
                            Queue(f);
                    }
                }
            if (dirs == null) return;
            for (int i = 0; i < dirs.Length; i++)
            {
                var d = dirs[i];
                string name = Path.GetFileName(d);
                // Every subfolder name is checked, including those at the depth limit that are not
                // entered.
                CheckName("Klasör", name, d, "klasör", true);
                // With max 2 from a drive root, the root's files and its direct subfolders' files
                // are read. Names of folders one level deeper are checked but not entered.
                if (depth + 1 >= max) continue;
                bool skip = Deep ? Cfg.DeepSkip.Contains(name) : Cfg.QuickSkip.Contains(name);
                // Folders on the skip list for the mode, and the Windows folder itself, are not
                // entered.
                if (skip || string.Equals(d.TrimEnd('\\'), winDir, StringComparison.OrdinalIgnoreCase)) continue;
                try { if ((File.GetAttributes(d) & FileAttributes.ReparsePoint) != 0) continue; }
                catch { continue; }
                // At depth 0 each subfolder gets span/dirs.Length of progress. Deeper levels pass
                // their parent's slice on unchanged.
                float step = span / dirs.Length;
                if (depth == 0) StepFrac = Math.Min(0.99f, baseFrac + step * i);
                Walk(d, depth + 1, max, winDir, depth == 0 ? baseFrac + step * i : baseFrac, depth == 0 ? step : span);
            }
        }

        // -------------------- content analysis --------------------
        public void ContentAnalysis()
        {
            // Snapshots both queues under the lock, so files queued later in the scan are not
            // analysed by this call.
            List<string> files, zips;
            lock (lk) { files = contentQueue.ToList(); zips = zipQueue.ToList(); }
            // Binaries larger than 96 MiB in deep mode, or 40 MiB in quick mode, are skipped.
            long maxBin = Deep ? 96L * 1024 * 1024 : 40L * 1024 * 1024;
            int todo = files.Count + zips.Count, done = 0;
            Log(string.Format("  {0:N0} program, {1:N0} zip incelenecek", files.Count, zips.Count));
            var sw = Stopwatch.StartNew();
            // The time limit applies only to the program loop. All zips are always processed
            // first.
            double cap = Deep ? 40 : 10; // dakika

            foreach (var z in zips)
            {
                StepFrac = (float)(++done) / Math.Max(1, todo);
                Current = z;
                AnalyzeZip(z);
                contentCount++;
            }
            foreach (var f in files)
            {
                StepFrac = (float)(++done) / Math.Max(1, todo);
                if (sw.Elapsed.TotalMinutes > cap)
                {
                    Log(string.Format("  Süre sınırına ulaşıldı ({0} dk), kalan {1:N0} dosya atlandı",
                        cap, files.Count - (done - zips.Count) + 1));
                    break;
                }
                if (IsSelf(f)) continue;
                Current = f;
                long size;
                try { size = new FileInfo(f).Length; } catch { continue; }
                string ext = Path.GetExtension(f).ToLowerInvariant();
                // Scripts need at least 16 bytes and other files 512 bytes. Files that cannot be
                // sized are skipped.
                long min = (ext == ".ahk" || ext == ".lua" || ext == ".bat" || ext == ".ps1") ? 16L : 512L;
                if (size < min || size > maxBin) continue;
                AnalyzeBinary(f);
                contentCount++;
            }
        }

        /// <summary>
        /// Scans the whole file, since ContentAnalysis has already limited its size. Keyword sets
        /// are gathered first and a level is chosen afterwards.
        /// </summary>
        private void AnalyzeBinary(string f)
        {
            var brands = new HashSet<string>();
            var feats = new HashSet<string>();
            bool self = false, recoil = false, mouse = false;
            string ext = Path.GetExtension(f).ToLowerInvariant();
            // Only .ahk and .lua files are checked for recoil plus mouse-movement words. .bat and
            // .ps1 go through the keyword checks only.
            bool script = (ext == ".ahk" || ext == ".lua");

            ScanFileText(f, long.MaxValue, s =>
            {
                if (script)
                {
                    if (s.IndexOf("recoil", StringComparison.Ordinal) >= 0) recoil = true;
                    if (s.IndexOf("mouse_event", StringComparison.Ordinal) >= 0
                        || s.IndexOf("mousemove", StringComparison.Ordinal) >= 0
                        || s.IndexOf("movemouserelative", StringComparison.Ordinal) >= 0) mouse = true;
                }
                foreach (var k in Cfg.SelfMarkers)
                    if (s.IndexOf(k, StringComparison.Ordinal) >= 0) { self = true; return true; }
                foreach (var k in Cfg.ContentBrand)
                    if (s.IndexOf(k, StringComparison.Ordinal) >= 0) brands.Add(k);
                foreach (var k in Cfg.ContentFeatures)
                    if (s.IndexOf(k, StringComparison.Ordinal) >= 0) feats.Add(k);
                return false;
            });
            if (self) return;

            // A script that has both the recoil word and a mouse-movement call is reported as
            // HILE, and the hash and keyword checks are skipped.
            if (script && recoil && mouse)
            {
                Add(HILE, "Makro", f, "[norecoil] " + (ext == ".ahk" ? "AutoHotkey" : "Lua") + " geri tepme makrosu");
                return;
            }

            // Hashing runs only when Cfg.BadHashes holds entries. The digest is compared as
            // lowercase hex with no dashes, so "AB-CD" becomes "abcd".
            if (Cfg.BadHashes.Count > 0)
            {
                try
                {
                    using (var sha = SHA256.Create())
                    using (var fs = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        string hs = BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
                        if (Cfg.BadHashes.Contains(hs))
                            Add(HILE, "Hash eşleşmesi", f, "bilinen hile dosyası (SHA-256)");
                    }
                }
                catch { }
            }

            // A brand keyword gives HILE and lists up to 4 of them. Without one, at least 3
            // feature keywords are needed: unsigned files with 5 or more give HILE, unsigned files
            // with 3 or 4 give SUPHE, signed files with 6 or more give SUPHE, and signed files
            // with 3 to 5 give nothing.
            if (brands.Count > 0)
                Add(HILE, "İçerik imzası", f, "içinde: " + string.Join(", ", brands.Take(4)));
            else if (feats.Count >= 3)
            {
                bool signed = Native.IsSigned(f);
                string lst = string.Join(", ", feats.Take(6));
                if (feats.Count >= 5 && !signed)
                    Add(HILE, "İçerik analizi", f, feats.Count + " hile özelliği: " + lst);
                else if (!signed)
                    Add(SUPHE, "İçerik analizi", f, feats.Count + " hile özelliği: " + lst);
                else if (feats.Count >= 6)
                    Add(SUPHE, "İçerik analizi", f, "imzalı ama " + feats.Count + " hile özelliği: " + lst);
            }
        }

        /// <summary>
        /// Checks at most 5000 entry names. An entry with an empty Name is a folder and uses its
        /// full name without the trailing slash. The first match reports the archive and stops, so
        /// a zip yields at most one finding. Unreadable archives are ignored.
        /// </summary>
        private void AnalyzeZip(string f)
        {
            try
            {
                using (var fs = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var zip = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    int listed = 0;
                    foreach (var e in zip.Entries)
                    {
                        if (++listed > 5000) break;
                        string nm = e.Name.Length > 0 ? e.Name : e.FullName.TrimEnd('/');
                        string kw;
                        string lv = Classify(nm, WeakAllowed(nm, e.Name.Length == 0), out kw);
                        if (lv != null)
                        {
                            Add(lv, "Arşiv içeriği", f, "[" + kw + "] içinde: " + e.FullName);
                            return;
                        }
                    }
                }
            }
            catch { }
        }

        // -------------------- process memory --------------------
        public void MemoryScan()
        {
            // Tries to enable the debug privilege for reading other processes. Failure is ignored,
            // and later opens may then fail.
            try { Process.EnterDebugMode(); } catch { }

            var targets = new List<Tuple<int, string>>();
            try
            {
                // Every Explorer instance is a target.
                foreach (var p in Process.GetProcessesByName("explorer"))
                    targets.Add(Tuple.Create(p.Id, "Explorer"));
            }
            catch { }

            // Maps service names that tasklist reports for svchost to the labels used in findings.
            var svcLabels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase){{"PcaSvc","PcaSvc"},{"DPS","DPS"},{"DiagTrack","DiagTrack"},{"SysMain","SysMain"},{"Appinfo","AppInfo"},{"Schedule","Görev Zamanlayıcı"},{"BAM","BAM"},{"EventLog","EventLog"}};
            string svcList = Run("tasklist.exe", "/svc /fo csv /nh", Oem(), 30000);
            var seenPid = new HashSet<int>();
            foreach (var ln in svcList.Split('\n'))
            {
                var f = CsvSplit(ln.Trim());
                int pid;
                if (f.Count >= 3 && f[0].Equals("svchost.exe", StringComparison.OrdinalIgnoreCase)
                    && int.TryParse(f[1], out pid))
                    foreach (var svc in f[2].Split(','))
                    {
                        string lab;
                        // seenPid.Add runs only after a label matches, so a svchost hosting two
                        // listed services is scanned once, labelled with the first match.
                        if (svcLabels.TryGetValue(svc.Trim(), out lab) && seenPid.Add(pid))
                            targets.Add(Tuple.Create(pid, lab));
                    }
            }
            Log(string.Format("  {0} süreç belleği incelenecek", targets.Count));

            // The number of bytes read per process: 1 GiB in deep mode, 384 MiB in quick mode.
            long cap = Deep ? 1024L * 1024 * 1024 : 384L * 1024 * 1024;
            for (int i = 0; i < targets.Count; i++)
            {
                StepFrac = (float)i / Math.Max(1, targets.Count);
                Current = targets[i].Item2 + " belleği";
                ScanProcessMemory(targets[i].Item1, targets[i].Item2, cap);
            }
        }

        /// <summary>
        /// Walks the user address space region by region with VirtualQueryEx, reads the qualifying
        /// regions in 4 MiB pieces, and searches each piece for the keywords. The handle is always
        /// closed in finally. Findings are added only after the walk ends.
        /// </summary>
        private void ScanProcessMemory(int pid, string label, long cap)
        {
            // Requests query-information and VM-read access. If the open fails, the process is
            // skipped.
            IntPtr h = Native.OpenProcess(0x0400 | 0x0010, false, pid);
            if (h == IntPtr.Zero) return;
            string[] needles = Cfg.Strong.Concat(Cfg.ContentBrand).Distinct().ToArray();
            var hits = new Dictionary<string, string>();
            try
            {
                long addr = 0, total = 0;
                // The upper bound of user-mode addresses for the pointer size of the running
                // build.
                long maxAddr = IntPtr.Size == 8 ? 0x7FFFFFFFFFFFL : 0x7FFFFFFFL;
                const int BUFSZ = 4 * 1024 * 1024;
                var buf = new byte[BUFSZ];
                var ch = new char[BUFSZ];
                var mbi = new Native.MBI();
                int mbiSize = Marshal.SizeOf(typeof(Native.MBI));

                while (addr < maxAddr && total < cap)
                {
                    if (Native.VirtualQueryEx(h, new IntPtr(addr), out mbi, new IntPtr(mbiSize)) == IntPtr.Zero) break;
                    long baseA = mbi.BaseAddress.ToInt64();
                    long size = mbi.RegionSize.ToInt64();
                    if (size <= 0) break;
                    // Only committed private memory of at most 256 MiB is read. Guard and
                    // no-access pages are excluded, and the page protection has to include one of
                    // the read-only, read-write or write-copy bits.
                    if (mbi.State == 0x1000 && mbi.Type == 0x20000
                        && (mbi.Protect & 0x100) == 0 && (mbi.Protect & 0x01) == 0
                        && (mbi.Protect & 0x0E) != 0
                        && size <= 256L * 1024 * 1024)
                    {
                        long off = 0;
                        while (off < size && total < cap)
                        {
                            // Partial reads count the bytes actually read. A failed read skips
                            // that piece.
                            int want = (int)Math.Min(BUFSZ, size - off);
                            IntPtr got;
                            if (Native.ReadProcessMemory(h, new IntPtr(baseA + off), buf, new IntPtr(want), out got))
                            {
                                int n = (int)got.ToInt64();
                                if (n > 0)
                                {
                                    total += n;
                                    int c = 0;
                                    for (int j = 0; j < n; j++)
                                    {
                                        byte b = buf[j];
                                        if (b == 0) continue;
                                        if (b >= 'A' && b <= 'Z') b += 32;
                                        ch[c++] = (char)b;
                                    }
                                    // Bytes are normalised the same way as in ScanFileText. Each
                                    // piece is searched on its own, without a tail carried over.
                                    string s = new string(ch, 0, c);
                                    foreach (var nd in needles)
                                    {
                                        // Only the first occurrence of each keyword per process is
                                        // kept.
                                        if (hits.ContainsKey(nd)) continue;
                                        int k = s.IndexOf(nd, StringComparison.Ordinal);
                                        if (k >= 0)
                                        {
                                            // Looks up to 200 characters before the hit for a
                                            // drive path that ends right at the keyword, then
                                            // extends over up to 120 path-like characters after
                                            // it. For example, "c:\tools\" + "kw" + "loader.exe"
                                            // gives "c:\tools\kwloader.exe".
                                            int a = Math.Max(0, k - 200);
                                            var pm = PathAround.Match(s.Substring(a, k - a));
                                            int e = k + nd.Length;
                                            while (e < s.Length && e - k < 120 && "abcdefghijklmnopqrstuvwxyz0123456789 _-.()[]".IndexOf(s[e]) >= 0) e++;
                                            hits[nd] = ((pm.Success ? pm.Value : "") + s.Substring(k, e - k)).Trim();
                                        }
                                    }
                                }
                            }
                            // The offset moves by a full buffer even after a short or failed read.
                            off += BUFSZ;
                        }
                    }
                    // Moves to the end of the current region whether or not it was read. A
                    // zero-length region ends the walk.
                    addr = baseA + size;
                }
            }
            catch { }
            finally { Native.CloseHandle(h); }

            // The item is the captured context when it is longer than 3 characters, otherwise the
            // bare keyword. The detail names the process label.
            foreach (var kv in hits)
                Add(HILE, "Bellek izi", kv.Value.Length > 3 ? kv.Value : kv.Key,
                    "[" + kv.Key + "] " + label + " belleğinde çalıştırma izi");
        }

        // -------------------- jump lists --------------------
        private static string ReadAllShared(string path, int max = 16 * 1024 * 1024)
        {
            // Reads at most 16 MiB and returns the same bytes decoded three ways: UTF-16 on an
            // even byte count, byte-per-char Latin-1, and UTF-8. Paths stored in any of these
            // encodings can then match WinPath.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete))
            {
                int n = (int)Math.Min(fs.Length, max);
                var b = new byte[n];
                int r = 0;
                while (r < n)
                {
                    int x = fs.Read(b, r, n - r);
                    if (x <= 0) break;
                    r += x;
                }
                return Encoding.Unicode.GetString(b, 0, r & ~1) + "\n"
                    + Latin1.GetString(b, 0, r) + "\n"
                    + Encoding.UTF8.GetString(b, 0, r);
            }
        }

        /// <summary>
        /// The local set removes paths repeated within one file. Add removes duplicates across
        /// files and steps.
        /// </summary>
        private void PathsFrom(string file, string cat, string detail)
        {
            string s;
            try { s = ReadAllShared(file); }
            catch { return; }
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (Match m in WinPath.Matches(s))
            {
                string p = m.Value.Trim();
                if (seen.Add(p))
                    CheckName(cat, SafeName(p), p, detail, false);
            }
        }

        /// <summary>
        /// Extracts program paths from the Windows PCA text files and then from jump lists and
        /// shortcuts.
        /// </summary>
        public void ExecutionTraces()
        {
            string win = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            foreach (var f in new[] {
                @"appcompat\pca\PcaAppLaunchDic.txt",
                @"appcompat\pca\PcaGeneralDb0.txt",
                @"appcompat\pca\PcaGeneralDb1.txt" })
            {
                string p = Path.Combine(win, f);
                if (File.Exists(p))
                {
                    Current = p;
                    PathsFrom(p, "PCA kaydı", "Windows program çalıştırma kaydı");
                }
            }

            StepFrac = 0.3f;
            string recent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"Microsoft\Windows\Recent");
            var jl = new List<string>();
            foreach (var sub in new[] { "AutomaticDestinations", "CustomDestinations" })
            {
                try { jl.AddRange(Directory.GetFiles(Path.Combine(recent, sub))); }
                catch { }
            }
            try { jl.AddRange(Directory.GetFiles(recent, "*.lnk")); } catch { }
            Log(string.Format("  {0} jump list / kısayol dosyası", jl.Count));
            for (int i = 0; i < jl.Count; i++)
            {
                // Jump lists cover 0.3..1.0 of progress.
                StepFrac = 0.3f + 0.7f * i / Math.Max(1, jl.Count);
                Current = jl[i];
                PathsFrom(jl[i], "Jump list", "son kullanılanlarda kayıtlı");
            }
        }

        // -------------------- macros --------------------
        public void Macros()
        {
            // Collects Logitech G Hub and Logitech Gaming Software settings, scripts and profiles.
            // Each file is then scanned for mouse-movement scripting words.
            string app = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var cands = new List<Tuple<string, string>>();
            foreach (var p in new[] { @"LGHUB\settings.db", @"LGHUB\settings.json" })
                cands.Add(Tuple.Create("Logitech G Hub", Path.Combine(app, p)));
            try
            {
                foreach (var f in Directory.GetFiles(Path.Combine(app, @"LGHUB\scripts"), "*", SearchOption.AllDirectories))
                    cands.Add(Tuple.Create("Logitech G Hub", f));
            }
            catch { }
            try
            {
                foreach (var f in Directory.GetFiles(Path.Combine(app, @"Logitech\Logitech Gaming Software\profiles"), "*.xml"))
                    cands.Add(Tuple.Create("Logitech Gaming Software", f));
            }
            catch { }

            foreach (var c in cands)
            {
                if (!File.Exists(c.Item2)) continue;
                Current = c.Item2;
                bool move = false, pressed = false, recoil = false;
                // Stops scanning once all three words have appeared.
                ScanFileText(c.Item2, 256 * 1024 * 1024, s =>
                {
                    if (s.IndexOf("movemouserelative", StringComparison.Ordinal) >= 0) move = true;
                    if (s.IndexOf("ismousebuttonpressed", StringComparison.Ordinal) >= 0) pressed = true;
                    if (s.IndexOf("recoil", StringComparison.Ordinal) >= 0) recoil = true;
                    return move && pressed && recoil;
                });
                // A file needs both the relative mouse move and the button-pressed check to be
                // reported. The recoil word only changes the item text, so matching files from one
                // product merge into at most two findings.
                if (move && pressed)
                    Add(HILE, "Makro", c.Item1 + (recoil ? " recoil script" : " script"),
                        "[norecoil] Mouse tuşu basılıyken imleci aşağı çeken makro");
            }
        }

        // -------------------- RPF archives --------------------
        public static List<string> GtaDirs()
        {
            // Collects GTA V install folders from registry entries, Steam libraries and common
            // paths on fixed drives. Only folders that contain GTA5.exe are kept, and Try swallows
            // any path errors.
            var list = new List<string>();
            Action<string> Try = k =>
            {
                try
                {
                    if (!string.IsNullOrEmpty(k) && File.Exists(Path.Combine(k, "GTA5.exe")))
                        list.Add(k.TrimEnd('\\'));
                }
                catch { }
            };
            foreach (var k in new[] {
                Tuple.Create(@"SOFTWARE\WOW6432Node\Rockstar Games\Grand Theft Auto V", "InstallFolder"),
                Tuple.Create(@"SOFTWARE\Rockstar Games\Grand Theft Auto V", "InstallFolder"),
                Tuple.Create(@"SOFTWARE\WOW6432Node\Rockstar Games\GTAV", "InstallFolderEpic"),
                Tuple.Create(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\Steam App 271590", "InstallLocation") })
                Try(RegGet(RegistryHive.LocalMachine, k.Item1, k.Item2) as string);
            try
            {
                // When the registry has no Steam path, the default Program Files (x86) location is
                // tried.
                string steamroot = RegGet(RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Valve\Steam", "InstallPath") as string ?? @"C:\Program Files (x86)\Steam";
                string vdf = Path.Combine(steamroot, @"steamapps\libraryfolders.vdf");
                var libs = new List<string> { steamroot };
                if (File.Exists(vdf))
                    foreach (Match m in Regex.Matches(File.ReadAllText(vdf), "\"path\"\\s+\"([^\"]+)\""))
                        libs.Add(m.Groups[1].Value.Replace(@"\\", @"\"));
                foreach (var l in libs) Try(Path.Combine(l, @"steamapps\common\Grand Theft Auto V"));
            }
            catch { }
            foreach (var d in FixedDrives())
            {
                string root = d.RootDirectory.FullName;
                foreach (var p in new[] { @"Program Files\Rockstar Games\Grand Theft Auto V",
                    @"Program Files\Epic Games\GTAV", @"SteamLibrary\steamapps\common\Grand Theft Auto V",
                    @"Games\Grand Theft Auto V", @"Grand Theft Auto V", @"Epic Games\GTAV" })
                    Try(Path.Combine(root, p));
            }
            // Trailing backslashes were trimmed, so the same folder found in two ways merges under
            // a case-insensitive Distinct.
            return list.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Passed to Rpf.Analyze as the name test. Weak keywords are off, and only HILE matches
        /// return their keyword; everything else returns null.
        /// </summary>
        private string RpfCheatName(string fileName)
        {
            string kw;
            return Classify(fileName, false, out kw) == HILE ? kw : null;
        }

        /// <summary>
        /// W strips the "WEAPON_" prefix and shows up to 6 names. F shows up to 4 file names.
        /// Archives not marked Modified are ignored.
        /// </summary>
        private void ReportRpf(RpfReport r, string label)
        {
            Func<List<string>, string> W = l => string.Join(", ", l.Take(6).Select(w => w.Replace("WEAPON_", "")));
            Func<List<string>, string> F = l => string.Join(", ", l.Take(4).Select(SafeName));
            if (!r.Modified) return;
            Log(string.Format("  Değiştirilmiş RPF ({0}): {1} • {2} dosya", r.Encryption, r.Path, r.Files.Count));
            bool vanilla = label == "GTA V";
            // before is compared with Findings.Count afterwards to learn whether this archive
            // added anything. Duplicates rejected by Add do not count.
            int before = Findings.Count;
            foreach (var h in r.CheatFiles.Take(5))
            {
                // Each cheat-file entry is "inner path|keyword". The part after the first '/' is
                // shown, so "x.rpf/data/a.asi|kw" gives "data/a.asi". With no slash, the whole
                // path is shown.
                var parts = h.Split('|');
                Add(HILE, "RPF", r.Path + " › " + parts[0].Substring(parts[0].IndexOf('/') + 1), "[" + parts[1] + "] " + label + " arşivi içinde hile dosyası");
            }
            // Each weapon tweak is reported only when at least 3 weapons show it.
            if (r.NoRecoil.Count >= 3) Add(HILE, "RPF", r.Path + " #norecoil", string.Format("[rpfnorecoil] {0} silahta geri tepme sıfırlanmış: {1}", r.NoRecoil.Count, W(r.NoRecoil)));
            if (r.NoSpread.Count >= 3) Add(HILE, "RPF", r.Path + " #nospread", string.Format("[rpfnospread] {0} silahta sekme sıfırlanmış: {1}", r.NoSpread.Count, W(r.NoSpread)));
            if (r.LockOn.Count >= 3) Add(HILE, "RPF", r.Path + " #aim", string.Format("[rpfaim] {0} silahta kilitlenme menzili artırılmış: {1}", r.LockOn.Count, W(r.LockOn)));
            if (r.FastReload.Count >= 3) Add(HILE, "RPF", r.Path + " #reload", string.Format("[rpfreload] {0} silahta şarjör hızı artırılmış: {1}", r.FastReload.Count, W(r.FastReload)));
            foreach (var kv in r.TextHits.Take(6))
                Add(HILE, "RPF", r.Path + " #k" + kv.Key, "[rpfkelime] '" + kv.Key + "' ifadesi bulundu: " + SafeName(kv.Value));

            // Stock GTA V archives get only the cheat-file, weapon and text checks. If none of
            // them added anything, a single HILE finding marks the archive as modified.
            if (vanilla)
            {
                if (Findings.Count == before)
                    Add(HILE, "RPF", r.Path, string.Format("[rpfdegisik] Oyun arşivi OpenIV ile değiştirilmiş ({0} dosya)", r.Files.Count));
                return;
            }
            if (r.FastEnter.Count > 0) Add(HILE, "RPF", r.Path + " #binme", "[rpfhizlibinme] Araç biniş animasyonları değiştirilmiş: " + F(r.FastEnter));
            if (r.Stamina.Count > 0) Add(HILE, "RPF", r.Path + " #stamina", "[rpfstamina] Stamina/can ayarları değiştirilmiş: " + F(r.Stamina));
            if (r.WeaponAnim.Count > 0) Add(HILE, "RPF", r.Path + " #anim", "[rpfanim] Silah animasyonları değiştirilmiş: " + F(r.WeaponAnim));
            if (r.Ragdoll.Count > 0) Add(HILE, "RPF", r.Path + " #ragdoll", "[rpfragdoll] Ragdoll (düşme) ayarları değiştirilmiş: " + F(r.Ragdoll));
            if (r.AimCam.Count > 0) Add(HILE, "RPF", r.Path + " #kamera", "[rpfkamera] Nişan/kamera ayarları değiştirilmiş: " + F(r.AimCam));
            if (r.Explosion.Count > 0) Add(HILE, "RPF", r.Path + " #patlama", "[rpfpatlama] Patlama ayarları değiştirilmiş: " + F(r.Explosion));
            if (r.Effects.Count > 0) Add(HILE, "RPF", r.Path + " #efekt", string.Format("[rpfefekt] Efekt dosyası içeriyor ({0}): {1}", r.Effects.Count, F(r.Effects)));
            if (r.Visual.Count > 0) Add(HILE, "RPF", r.Path + " #gorus", "[rpfgorus] Görüş/ışık ayarı içeriyor: " + F(r.Visual));
            // Weapon files are reported on their own only when none of the four weapon groups
            // reached the threshold of 3.
            if (r.WeaponMetas.Count > 0 && r.NoRecoil.Count < 3 && r.NoSpread.Count < 3 && r.LockOn.Count < 3 && r.FastReload.Count < 3)
                Add(HILE, "RPF", r.Path + " #silah", "[rpfsilah] Silah dosyası içeriyor: " + F(r.WeaponMetas));
            // A mod archive with no other finding is reported as SUPHE, listing its files.
            if (Findings.Count == before)
                Add(SUPHE, "RPF", r.Path, string.Format("[rpfmod] Mod arşivi ({0} dosya): {1}", r.Files.Count, F(r.Files)));
        }

        /// <summary>
        /// Gathers RPF archives from GTA V folders, excluding their mods subfolder, from the FiveM
        /// mods folder, and from the queue. It analyses each one and then checks loose meta files
        /// under FiveM's citizen folder.
        /// </summary>
        public void RpfScan()
        {
            var targets = new List<Tuple<string, string>>();
            foreach (var dir in GtaDirs())
            {
                Log("  GTA V: " + dir);
                foreach (var f in SafeEnum(dir, 8))
                    if (f.EndsWith(".rpf", StringComparison.OrdinalIgnoreCase) && f.IndexOf(@"\mods\", dir.Length, StringComparison.OrdinalIgnoreCase) < 0)
                        targets.Add(Tuple.Create(f, "GTA V"));
            }
            string app = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"FiveM\FiveM.app");
            string mods = Path.Combine(app, "mods");
            if (Directory.Exists(mods))
                foreach (var f in SafeEnum(mods, 6))
                    if (f.EndsWith(".rpf", StringComparison.OrdinalIgnoreCase))
                        targets.Add(Tuple.Create(f, "FiveM mods"));
            var dirs = GtaDirs();
            lock (lk)
            {
                foreach (var f in rpfQueue)
                {
                    string d = dirs.FirstOrDefault(x => f.StartsWith(x + "\\", StringComparison.OrdinalIgnoreCase));
                    // A queued RPF inside a GTA V folder is added unless it lies under that
                    // folder's mods. Queued RPFs outside every GTA V folder get a generic label.
                    if (d == null || f.IndexOf(@"\mods\", d.Length, StringComparison.OrdinalIgnoreCase) < 0)
                        targets.Add(Tuple.Create(f, d != null ? "GTA V" : "RPF dosyası"));
                }
            }
            // Keeps the first entry for each path, so the label from the folder walk wins over the
            // one from the queue.
            targets = targets.GroupBy(t => t.Item1, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
            Log(string.Format("  {0} RPF arşivi incelenecek", targets.Count));
            int mod = 0;
            for (int i = 0; i < targets.Count; i++)
            {
                // Archives take 0..0.85 of progress and the citizen folder the rest.
                StepFrac = 0.85f * i / Math.Max(1, targets.Count);
                Current = targets[i].Item1;
                var r = Rpf.Analyze(targets[i].Item1, RpfCheatName);
                contentCount++;
                if (r.Modified) { mod++; ReportRpf(r, targets[i].Item2); }
            }
            Log(string.Format("  {0} değiştirilmiş (OpenIV) RPF bulundu", mod));

            string cz = Path.Combine(app, "citizen");
            if (Directory.Exists(cz))
                foreach (var f in SafeEnum(cz, 8))
                {
                    string nm = Path.GetFileName(f);
                    // Weapon meta files go through the weapon analysis with the same threshold of
                    // 3 weapons. Other .meta and .xml files get a keyword scan that reports up to
                    // 3 hits.
                    if (Rpf.IsWeaponMeta(nm))
                    {
                        string txt; try { txt = File.ReadAllText(f); } catch { continue; }
                        var noRecoil = new List<string>(); var noSpread = new List<string>();
                        Rpf.AnalyzeWeapons(txt, noRecoil, noSpread);
                        var lockOn = new List<string>(); var fastReload = new List<string>();
                        Rpf.AnalyzeWeapons(txt, noRecoil, noSpread, lockOn, fastReload);
                        noRecoil = noRecoil.Distinct().ToList(); noSpread = noSpread.Distinct().ToList();
                        if (noRecoil.Count >= 3) Add(HILE, "RPF", f + " #norecoil",
                            string.Format("[rpfnorecoil] citizen klasöründe {0} silahta geri tepme sıfırlanmış", noRecoil.Count));
                        if (noSpread.Count >= 3) Add(HILE, "RPF", f + " #nospread",
                            string.Format("[rpfnospread] citizen klasöründe {0} silahta sekme sıfırlanmış", noSpread.Count));
                        if (lockOn.Count >= 3) Add(HILE, "RPF", f + " #aim",
                            string.Format("[rpfaim] citizen klasöründe {0} silahta kilitlenme menzili artırılmış", lockOn.Count));
                        if (fastReload.Count >= 3) Add(HILE, "RPF", f + " #reload",
                            string.Format("[rpfreload] citizen klasöründe {0} silahta şarjör hızı artırılmış", fastReload.Count));
                        continue;
                    }
                    if (!(nm.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || nm.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))) continue;
                    var one = new RpfReport { Path = f };
                    try { Rpf.KeywordScan(File.ReadAllText(f), one.Path, one); }
                    catch { }
                    foreach (var kv in one.TextHits.Take(3))
                        Add(HILE, "RPF", f + " #k" + kv.Key, "[rpfkelime] citizen dosyasında '" + kv.Key + "' ifadesi");
                }
            StepFrac = 1f;
        }

        // -------------------- summary --------------------
        public string Verdict()
        {
            // Any HILE finding decides the verdict. Otherwise the result is SUPHE when
            // Cheats.Suspicious returns a non-empty list, and clean when it does not.
            lock (lk)
            {
                if (Findings.Any(f => f.Level == HILE)) return "HİLE TESPİT EDİLDİ";
                if (Cheats.Suspicious(Findings).Count > 0) return SUPHE;
                return "TEMİZ";
            }
        }

        /// <summary>
        /// Copies under the lock and then sorts the copy. OrderBy is stable, so findings of the
        /// same level keep the order in which they were added.
        /// </summary>
        public IEnumerable<Finding> Sorted()
        {
            List<Finding> copy;
            lock (lk) copy = Findings.ToList();
            return copy.OrderBy(f => Rank(f.Level));
        }

        /// <summary>
        /// Lowercase only, because memory text is lowercased first. The $ anchor makes it match
        /// only a path that ends right where the keyword starts.
        /// </summary>
        private static readonly Regex PathAround = new Regex(@"[a-z]:\\[a-z0-9 _\-\.\\\(\)\[\]]{1,240}$", RegexOptions.Compiled);
        /// <summary>
        /// Lazily matches 2 to 250 characters that are legal in paths, up to the first listed
        /// extension. Text in the other decodings that ReadAllShared returns can also match.
        /// </summary>
        private static readonly Regex WinPath = new Regex(@"[A-Za-z]:\\[^\0<>""|?*\r\n]{2,250}?\.(exe|dll|asi|bat|ahk|lua|zip|rar|7z)\b",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Sort key: HILE is 0, SUPHE is 1 and any other level is 2.
        /// </summary>
        internal static int Rank(string l) { return l == HILE ? 0 : (l == SUPHE ? 1 : 2); }
    }
}
