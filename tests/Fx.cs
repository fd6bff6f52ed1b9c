/*
 * Gives every test an isolated environment and the inputs it scans. The static constructor wipes
 * the fx folder and points Mono's registry into it before any test touches the registry. Home()
 * then runs the previous test's undo actions and hands the new test fresh user, desktop, Windows
 * and fake-tool folders through environment variables and the current directory. Registry writes
 * and other changes made outside a test's folder queue undo actions, which Home() or process exit
 * run. The rest builds archives and weapon files, fakes command-line tools with shell scripts,
 * drives WinForms controls without real input, and starts a local webhook receiver.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace WeldaZa.Tests
{
    // Shared fixture: fresh user folders (XDG_*), a private LocalMachine registry, RPF7 writer, UI pumping.
    static class Fx
    {
        /// <summary>
        /// Root for everything the tests write, next to the test binaries; it is wiped on first use
        /// of the class, so files from an earlier run never leak in.
        /// </summary>
        public static readonly string Base = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fx");

        /// <summary>
        /// PATH as it was at startup, so each Home() prepends only its own bin folder instead of
        /// stacking the folders of earlier tests.
        /// </summary>
        static readonly string Path0 = Environment.GetEnvironmentVariable("PATH");
        /// <summary>
        /// Cleanup actions in the order they were added; Later fills it and Undo empties it.
        /// </summary>
        static readonly List<Action> undo = new List<Action>();
        /// <summary>
        /// Fake-tool folder of the current test; Tool writes there, so Home() must run before any
        /// Tool call.
        /// </summary>
        static string bin;

        static Fx()
        {
            if (Directory.Exists(Base)) Directory.Delete(Base, true);
            // Must happen before the first registry access in the process, which is why it sits in
            // the static constructor; together with the deletion above, the registry store under
            // fx/hklm starts empty.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Base, "hklm"));
            // Covers the last test, whose undo actions no later Home() would run.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Undo();
        }

        // Runs at the next Home() or at exit: undoes what a test left outside its own folder.
        public static void Later(Action a) { undo.Add(a); }
        static void Undo()
        {
            // Each action gets its own try, so one failing cleanup does not stop the rest.
            foreach (var a in undo) try { a(); } catch { }
            undo.Clear();
        }

        // New user folders (LocalApplicationData, ApplicationData, Desktop), Windows folder (the current
        // directory) and fake-tool folder at the front of PATH, for one test; returns its folder.
        public static string Home()
        {
            // Cleans up after the previous test first, so registry values it set cannot affect
            // this one.
            Undo();
            // Eight hex characters of a new GUID keep each test's folder apart under Base.
            string d = Path.Combine(Base, Guid.NewGuid().ToString("N").Substring(0, 8));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(d, "local")).FullName);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(Path.Combine(d, "roam")).FullName);
            // Desktop has no variable of its own; it is read from user-dirs.dirs in the config
            // folder, so this line makes DesktopDirectory resolve to d/desk.
            File.WriteAllText(Path.Combine(d, "roam", "user-dirs.dirs"), "XDG_DESKTOP_DIR=\"" + Path.Combine(d, "desk") + "\"\n");
            bin = Directory.CreateDirectory(Path.Combine(d, "bin")).FullName;
            // ':' is the Unix PATH separator; putting bin first makes a fake tool win over any
            // real program of the same name.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + Path0);
            // Win() builds paths from the current directory, so a test must not change it.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(d, "win")).FullName;
            return d;
        }

        /// <summary>
        /// Win, Roam and Desk resolve against the folders Home() set, so they only make sense after
        /// it has run.
        /// </summary>
        public static string Win(string rel) { return Path.Combine(Environment.CurrentDirectory, rel); }
        public static string Roam(string rel) { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), rel); }
        public static string Desk(string rel) { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), rel); }

        // A fake Windows tool on PATH: its n-th run prints outputs[n-1] (the first one again past the end).
        public static void Tool(string name, params string[] outputs)
        {
            string p = Path.Combine(bin, name);
            for (int i = 0; i < outputs.Length; i++) File.WriteAllText(p + "." + (i + 1), outputs[i]);
            // The script keeps its run count in '<name>.n', increments it and prints '<name>.<n>',
            // falling back to '<name>.1' when that file is missing; with outputs A and B, the runs
            // print A, B, A, A.
            File.WriteAllText(p, "#!/bin/sh\nn=$(cat \"$0.n\" 2>/dev/null || echo 0); n=$((n+1)); echo $n > \"$0.n\"\n"
                + "[ -f \"$0.$n\" ] || n=1; cat \"$0.$n\"\n");
            // Sets the exec bit so the script can be started as a program.
            Process.Start("chmod", "+x " + p).WaitForExit();
        }

        public static void Reg(RegistryHive hive, string path, string name, object value)
        {
            var root = RegistryKey.OpenBaseKey(hive, RegistryView.Registry64);
            using (var k = root.CreateSubKey(path)) k.SetValue(name, value);
            // Removes only the value and leaves the key created above; the false argument keeps a
            // value that is already gone from throwing.
            Later(() => { using (var k = root.OpenSubKey(path, true)) k.DeleteValue(name, false); });
        }

        public static string Local(string rel) { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), rel); }

        public static string Put(string path, byte[] data)
        {
            // Creates missing parent folders so callers can write deep paths in one call; the path
            // comes back for chaining.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return path;
        }
        public static string Put(string path, string text) { return Put(path, Encoding.UTF8.GetBytes(text)); }

        /// <summary>
        /// First finding of that category and level, or null when there is none; tests use it to
        /// assert a hit and also to assert that none exists.
        /// </summary>
        public static Finding Hit(Scanner s, string cat, string level) { return s.Findings.FirstOrDefault(f => f.Cat == cat && f.Level == level); }
        /// <summary>
        /// Names come from WeldaZa.Cheats.From, so tests check the grouped result rather than the
        /// raw findings.
        /// </summary>
        public static List<string> Cheats(Scanner s) { return WeldaZa.Cheats.From(s.Findings).Select(c => c.Name).ToList(); }
        public static List<string> Susp(Scanner s) { return WeldaZa.Cheats.Suspicious(s.Findings).Select(c => c.Name).ToList(); }

        /// <summary>
        /// Values for the archive's encryption field; the tests expect Open to read back as "OPEN"
        /// with its contents scanned, and expect nothing to be reported from inside an Ng archive.
        /// </summary>
        public const uint Open = 0x4E45504F, Ng = 0x0FEFFFFF;

        // RPF7 archive: root directory holding the files; a name ending in '~' is stored deflated.
        public static byte[] Rpf(uint enc, params Tuple<string, byte[]>[] files)
        {
            // The name table starts with one zero byte, which is the root directory's name at
            // offset 0.
            var names = new MemoryStream(); names.WriteByte(0);
            var data = new List<byte[]>(); var entries = new List<ulong[]>();
            // The entry count includes the root directory entry.
            int count = files.Length + 1;
            // First data block: a 16-byte header, 16 bytes per entry and the name table, rounded
            // up to 512-byte blocks. For names of 12, 9 and 9 characters this is 16 + 64 + 33 + 1
            // = 114 bytes, so data starts at block 1.
            long block = (16 + count * 16 + files.Sum(f => f.Item1.Length + 1) + 1 + 511) / 512;
            foreach (var f in files)
            {
                bool deflate = f.Item1.EndsWith("~");
                string nm = f.Item1.TrimEnd('~');
                // The entry records the name's offset in the table, taken before the name is
                // appended.
                long off = names.Length; var nb = Encoding.ASCII.GetBytes(nm + "\0"); names.Write(nb, 0, nb.Length);
                byte[] stored = f.Item2;
                if (deflate)
                {
                    var ms = new MemoryStream();
                    using (var ds = new DeflateStream(ms, CompressionMode.Compress, true)) ds.Write(f.Item2, 0, f.Item2.Length);
                    stored = ms.ToArray();
                }
                // Entry word: name offset in the low 16 bits, stored size from bit 16 (zero when
                // not deflated), first 512-byte block from bit 40.
                ulong v = (ulong)off | ((ulong)(deflate ? stored.Length : 0) << 16) | ((ulong)block << 40);
                // The second value is the original length, written as the entry's next four bytes.
                entries.Add(new[] { v, (ulong)f.Item2.Length });
                data.Add(stored);
                // Each file takes whole blocks; 513 stored bytes, for example, take two.
                block += (stored.Length + 511) / 512;
            }
            var o = new MemoryStream(); var w = new BinaryWriter(o);
            // Header: magic value, entry count, name table length, then the encryption value.
            w.Write(0x52504637u); w.Write(count); w.Write((int)names.Length); w.Write(enc);
            // Root directory entry: name offset 0, a fixed marker, first child at entry index 1,
            // then the file count.
            w.Write(0u); w.Write(0x7FFFFF00u); w.Write(1); w.Write(files.Length);
            foreach (var e in entries) { w.Write(e[0]); w.Write((uint)e[1]); w.Write(0u); }
            w.Write(names.ToArray());
            // Pads to the next 512-byte boundary before each file, so every file starts exactly at
            // the block its entry records.
            foreach (var d in data) { w.Write(new byte[(512 - o.Length % 512) % 512]); w.Write(d); }
            return o.ToArray();
        }
        /// <summary>
        /// A '~' at the end of the name makes Rpf store the entry deflated.
        /// </summary>
        public static Tuple<string, byte[]> F(string name, string text) { return Tuple.Create(name, Encoding.UTF8.GetBytes(text)); }
        public static Tuple<string, byte[]> F(string name, byte[] data) { return Tuple.Create(name, data); }

        // weapons.meta with guns given as (name, recoil, spread, lockOn, reloadRate)
        public static string Weapons(params string[] guns)
        {
            var b = new StringBuilder("<CWeaponInfoBlob><Infos><Item><Infos>");
            foreach (var g in guns)
            {
                var p = g.Split(',');
                // Each gun string is split on commas into format arguments in the order name,
                // recoil, spread, lock-on, reload; a string with fewer than five parts throws a
                // FormatException.
                b.AppendFormat("<Item type=\"CWeaponInfo\"><Name>{0}</Name><FireType>INSTANT_HIT</FireType><AccuracySpread value=\"{2}\" />"
                    + "<RecoilShakeAmplitude value=\"{1}\" /><LockOnRange value=\"{3}\" /><AnimReloadRate value=\"{4}\" /></Item>", p);
            }
            return b.Append("</Infos></Item></Infos></CWeaponInfoBlob>").ToString();
        }

        public static IEnumerable<Control> All(Control root)
        {
            // Depth-first, with each parent before its children; root's direct children are
            // included, root itself is not.
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (var x in All(c)) yield return x;
            }
        }
        public static T Find<T>(Control root, Func<T, bool> pred = null) where T : Control
        {
            // Returns the first match in that order, or null; a null predicate takes the first
            // control of type T.
            return All(root).OfType<T>().FirstOrDefault(c => pred == null || pred(c));
        }

        // Runs the message loop until the condition holds or the time is up.
        public static bool Pump(Func<bool> until, int ms = 20000)
        {
            var sw = Stopwatch.StartNew();
            // The condition is checked once before the loop, so a condition that already holds
            // returns without processing any messages.
            bool ok = until();
            var ctx = new ApplicationContext();
            // A WinForms timer ticks on this thread inside the message loop, so the condition is
            // checked between UI messages every 20 ms.
            var t = new Timer { Interval = 20 };
            // The loop also ends once ms milliseconds have passed; the method then returns the
            // condition's last value.
            t.Tick += (s, e) => { if ((ok = until()) || sw.ElapsedMilliseconds > ms) { t.Stop(); ctx.ExitThread(); } };
            if (!ok) { t.Start(); Application.Run(ctx); }
            t.Dispose();
            return ok;
        }

        public static void Click(Control c)
        {
            // Raises Click through the protected OnClick method, which runs the handlers without a
            // real mouse event.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty });
        }

        // The webhook stand-in on a free port, with webhook.txt beside the executable pointing at it.
        public sealed class Hook : IDisposable
        {
            public static string Txt { get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "webhook.txt"); } }
            /// <summary>
            /// The stub writes what it receives here; a new random name per hook keeps runs apart.
            /// </summary>
            public readonly string Dir = Path.Combine(Base, "hook" + Guid.NewGuid().ToString("N").Substring(0, 6));
            readonly WebhookStub.Server srv;
            public readonly int Port;
            public Hook(string token = "tok")
            {
                var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                // Binding to port 0 lets the OS pick a free port; the listener is released at once
                // so the stub can bind that port.
                l.Start(); Port = ((System.Net.IPEndPoint)l.LocalEndpoint).Port; l.Stop();
                // The stub is built with id 42 and token "tok"; Point can write a different token
                // into the URL, which the retry test uses to make a send fail.
                srv = new WebhookStub.Server(Port, "42", "tok", Dir);
                Point(token);
            }
            public void Point(string token) { File.WriteAllText(Txt, "http://127.0.0.1:" + Port + "/api/webhooks/42/" + token); }
            /// <summary>
            /// Returns the received files by name in ordinal order, so tests get a stable sequence.
            /// </summary>
            public string[] Files() { return Directory.GetFiles(Dir).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).ToArray(); }
            public Dictionary<string, object> Embed(int n)
            {
                // Reads the n-th received JSON message and returns its first embed; it throws if
                // the file is missing or has no embed.
                var m = (Dictionary<string, object>)new System.Web.Script.Serialization.JavaScriptSerializer().DeserializeObject(File.ReadAllText(Path.Combine(Dir, n + ".json")));
                return (Dictionary<string, object>)((object[])m["embeds"])[0];
            }
            /// <summary>
            /// Deleting webhook.txt keeps a later test from sending to a port nobody serves any
            /// more.
            /// </summary>
            public void Dispose() { srv.Dispose(); File.Delete(Txt); }
        }

        // Main form shown with the splash run through to the start screen.
        public static MainForm Start()
        {
            var f = new MainForm();
            f.Show();
            // Waits up to Pump's default 20 s for the key input to appear, so a failure here
            // points at the start-up sequence rather than at the test.
            Xunit.Assert.True(Pump(() => Find<FInput>(f) != null), "start screen never appeared");
            return f;
        }
    }
}
