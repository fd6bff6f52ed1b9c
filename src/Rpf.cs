using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace WeldaZa
{
    // RPF7 oyun arşivi okuyucu: şifresiz (OPEN / NONE) arşivlerin dosya tablosu ve içerikleri
    internal static class Rpf
    {
        /// <summary>
        /// Compared against the first uint read at the start of each archive, including nested
        /// ones.
        /// </summary>
        const uint Magic = 0x52504637;

        public static RpfReport Analyze(string path, Func<string, string> cheatName)
        {
            var r = new RpfReport { Path = path };
            try
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The prefix is the archive's file name, so entries are reported as
                    // "name.rpf/dir/file".
                    string enc = Read(fs, 0, Path.GetFileName(path), r, cheatName);
                    r.Encryption = enc ?? "?";
                    // Only NONE or OPEN counts as modified. Any failure resets this to false, and
                    // an unknown encryption is shown as "?".
                    r.Modified = enc == "OPEN" || enc == "NONE";
                }
            }
            catch { r.Modified = false; }
            return r;
        }

        // base konumundaki arşivi okur; şifreleme adını döner (RPF7 değilse null)
        static string Read(Stream s, long bas, string prefix, RpfReport r, Func<string, string> cheatName)
        {
            var br = new BinaryReader(s);
            s.Position = bas;
            if (br.ReadUInt32() != Magic) return null;
            // Header order: entry count, names-table length, then the encryption value.
            int count = br.ReadInt32(), namesLen = br.ReadInt32();
            uint e = br.ReadUInt32();
            string enc = e == 0 ? "NONE" : e == 0x4E45504F ? "OPEN" : e == 0x0FFFFFF9 ? "AES" : e == 0x0FEFFFFF ? "NG" : null;
            // For encrypted archives the tables are not read, so no entries are listed.
            if (enc != "NONE" && enc != "OPEN") return enc;
            // Each entry is 16 bytes. The names table follows the entry table directly.
            byte[] table = br.ReadBytes(count * 16), names = br.ReadBytes(namesLen);
            // Entry 0 is the root directory.
            Walk(s, bas, table, names, 0, prefix, r, cheatName);
            return enc;
        }

        static string Name(byte[] names, int off)
        {
            // Names end at a zero byte. A name without one runs to the end of the table.
            int end = Array.IndexOf(names, (byte)0, off);
            return Encoding.ASCII.GetString(names, off, (end < 0 ? names.Length : end) - off);
        }

        static void Walk(Stream s, long bas, byte[] t, byte[] names, int dir, string prefix, RpfReport r, Func<string, string> cheatName)
        {
            // In a directory entry, bytes 8..11 hold the first child's index and bytes 12..15 hold
            // the child count.
            int first = BitConverter.ToInt32(t, dir * 16 + 8), n = BitConverter.ToInt32(t, dir * 16 + 12);
            for (int i = first; i < first + n; i++)
            {
                int o = i * 16;
                // This value at offset 4 marks a directory entry.
                if (BitConverter.ToUInt32(t, o + 4) == 0x7FFFFF00)
                {
                    // The walk only recurses into entries after the current one, so a directory
                    // that lists itself or an earlier entry does not loop.
                    if (i > dir) Walk(s, bas, t, names, i, prefix + "/" + Name(names, BitConverter.ToInt32(t, o)), r, cheatName);
                    continue;
                }
                ulong v = BitConverter.ToUInt64(t, o);
                // The low 16 bits hold the name's offset in the names table.
                string name = Name(names, (int)(v & 0xFFFF)), full = prefix + "/" + name;
                r.Files.Add(full);
                ByName(name, full, r, cheatName);
                // The top bit marks a resource entry.
                if ((v >> 63) != 0) continue; // kaynak dosyası: içerik okunmaz
                // Bits 16..39 hold the stored size, where 0 means uncompressed. Bits 40..62 hold
                // the offset in 512-byte blocks, so block 3 starts at bas + 1536.
                long stored = (long)((v >> 16) & 0xFFFFFF), at = bas + (long)((v >> 40) & 0x7FFFFF) * 512;
                int size = BitConverter.ToInt32(t, o + 8);
                // The position is restored in finally, which also runs on the continue statements,
                // so the table walk is never disturbed.
                long keep = s.Position;
                try
                {
                    if (stored == 0)
                    {
                        s.Position = at;
                        var head = new byte[4];
                        if (s.Read(head, 0, 4) == 4 && BitConverter.ToUInt32(head, 0) == Magic)
                        {
                            // A nested archive is read at its own offset, with the entry's full
                            // path as its prefix.
                            Read(s, at, full, r, cheatName); // iç içe arşiv
                            continue;
                        }
                    }
                    string low = name.ToLowerInvariant();
                    // Only .meta, .xml and .dat entries have their content read.
                    if (!(low.EndsWith(".meta") || low.EndsWith(".xml") || low.EndsWith(".dat"))) continue;
                    s.Position = at;
                    // Uncompressed entries read size bytes. Compressed entries read the stored
                    // bytes and inflate them as raw deflate.
                    Stream data = stored == 0 ? (Stream)new MemoryStream(new BinaryReader(s).ReadBytes(size))
                        : new DeflateStream(new MemoryStream(new BinaryReader(s).ReadBytes((int)stored)), CompressionMode.Decompress);
                    string text;
                    // Disposing the reader also disposes the data stream.
                    using (var sr = new StreamReader(data, Encoding.UTF8)) text = sr.ReadToEnd();
                    if (IsWeaponMeta(name))
                    {
                        r.WeaponMetas.Add(full);
                        AnalyzeWeapons(text, r.NoRecoil, r.NoSpread, r.LockOn, r.FastReload);
                    }
                    KeywordScan(text, full, r);
                }
                catch { }
                finally { s.Position = keep; }
            }
        }

        static void ByName(string name, string full, RpfReport r, Func<string, string> cheatName)
        {
            // cheatName returns null for no match. Matches are stored as "path|keyword".
            string kw = cheatName(name), n = name.ToLowerInvariant();
            if (kw != null) r.CheatFiles.Add(full + "|" + kw);
            if (n.EndsWith(".ypt")) r.Effects.Add(full);
            if (n.Contains("timecycle") || n.Contains("visualsettings")) r.Visual.Add(full);
            if (n.StartsWith("veh@") || n.Contains("enter_exit")) r.FastEnter.Add(full);
            if (n.Contains("stamina") || n.Contains("pedhealth")) r.Stamina.Add(full);
            if (n == "weaponanimations.meta" || n.StartsWith("weapons@")) r.WeaponAnim.Add(full);
            if (n.Contains("ragdoll") || n.Contains("physicstasks")) r.Ragdoll.Add(full);
            if (n.Contains("camera")) r.AimCam.Add(full);
            if (n.Contains("explosion")) r.Explosion.Add(full);
        }

        public static bool IsWeaponMeta(string name)
        {
            string n = (name ?? "").ToLowerInvariant();
            // Three weapon-related meta files are excluded, so only actual weapon definitions
            // count.
            return n.StartsWith("weapon") && n.EndsWith(".meta") && n != "weaponanimations.meta"
                && n != "weaponarchetypes.meta" && n != "weaponcomponents.meta";
        }

        static double? Val(string item, string tag)
        {
            // Values are parsed with the invariant culture, so "0.5" reads the same on every
            // locale. A missing tag or bad number gives null.
            var m = Regex.Match(item, "<" + tag + @"\s+value=""([^""]+)""");
            double d;
            return m.Success && double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : (double?)null;
        }

        // silah ayarları: sıfır geri tepme / sekme, artırılmış kilitlenme menzili / şarjör hızı
        public static void AnalyzeWeapons(string text, List<string> noRecoil, List<string> noSpread,
            List<string> lockOn = null, List<string> fastReload = null)
        {
            // The text is split at each CWeaponInfo opening tag. Piece 0 is the text before the
            // first item and is skipped.
            var items = Regex.Split(text ?? "", @"<Item\s+type=""CWeaponInfo""[^>]*>");
            for (int i = 1; i < items.Length; i++)
            {
                string it = items[i];
                var nm = Regex.Match(it, @"<Name>\s*([^<]+?)\s*</Name>");
                // Only INSTANT_HIT weapons that have a name are checked.
                if (!nm.Success || !Regex.IsMatch(it, @"<FireType>\s*INSTANT_HIT\s*</FireType>")) continue;
                string w = nm.Groups[1].Value;
                // A null value never equals 0 or passes a greater-than test, so missing tags add
                // nothing.
                if (Val(it, "RecoilShakeAmplitude") == 0) noRecoil.Add(w);
                if (Val(it, "AccuracySpread") == 0) noSpread.Add(w);
                // A lock-on range above 150 or a reload rate above 1.5 counts as raised.
                if (lockOn != null && Val(it, "LockOnRange") > 150) lockOn.Add(w);
                if (fastReload != null && Val(it, "AnimReloadRate") > 1.5) fastReload.Add(w);
            }
        }

        // metinde hile kelimesi: TextHits[kelime] = ilk bulunduğu dosya
        public static void KeywordScan(string text, string path, RpfReport report)
        {
            string low = (text ?? "").ToLowerInvariant();
            foreach (var k in Cfg.Strong.Concat(Cfg.ContentBrand))
                if (!report.TextHits.ContainsKey(k) && low.Contains(k)) report.TextHits[k] = path;
            // Adds the character count of the lowered text.
            report.TextBytes += low.Length;
        }
    }
}
