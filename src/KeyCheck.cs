using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace WeldaZa
{
    // Tek kullanımlık key kontrolü: biçim (ELD-XXXX-XXXX) ve bu PC'de kullanılmış key listesi
    internal static class KeyCheck
    {
        /// <summary>
        /// The alphabet leaves out I, O, 0 and 1. Lowercase input passes because Validate
        /// uppercases it first.
        /// </summary>
        static readonly Regex Form = new Regex("^ELD-[ABCDEFGHJKLMNPQRSTUVWXYZ23456789]{4}-[ABCDEFGHJKLMNPQRSTUVWXYZ23456789]{4}$");

        static string UsedFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "WeldaZa", "kullanilan_keyler.txt"); }
        }

        // null: key kullanılabilir (code = düzeltilmiş key); değilse hata mesajı
        public static string Validate(string text, out string code)
        {
            // Both the key and code get the trimmed, uppercased form, so the caller receives the
            // normalized key even when validation fails.
            string key = code = (text ?? "").Trim().ToUpperInvariant();
            if (code.Length == 0) return "Önce yetkiliden aldığın key'i yapıştır.";
            if (!Form.IsMatch(code)) return "Key geçersiz. Yetkiliden aldığın key'i kontrol et.";
            try
            {
                // Stored lines are trimmed and compared by exact case. MarkUsed stores the form
                // Validate produced.
                if (File.Exists(UsedFile) && File.ReadAllLines(UsedFile).Any(l => l.Trim() == key))
                    return "Bu key daha önce kullanılmış.";
            }
            catch { }
            // If the used-key file cannot be read, the key counts as unused.
            return null;
        }

        public static void MarkUsed(string code)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(UsedFile));
                // One key per line, each followed by CRLF.
                File.AppendAllText(UsedFile, code + "\r\n");
            }
            catch { }
        }
    }
}
