/*
 * Builds a plain-text Turkish check report from a Scanner's findings, which Cheats splits into
 * confirmed cheats and suspicious items. It also SHA-256 hashes the flagged cheat files that still
 * exist on disk. Build writes a header with the key, date, scan mode, duration and file count. It
 * then lists each cheat with its file, path, status and hash, followed by each suspicious item,
 * and writes "Yok" under an empty section.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace WeldaZa {
  // Shared helpers
  internal static class Report {
    // SHA256 of a file — only files we flagged; capped so huge modules stay cheap
    public static string Sha256(string path) {
      try {
        // Missing files and files over 200 MiB (209,715,200 bytes) yield null, and any read or
        // hash error also yields null, so Build simply omits the hash line.
        if (!File.Exists(path) || new FileInfo(path).Length > 200L * 1024 * 1024) return null;
        // Opening with ReadWrite and Delete sharing avoids failing when another process already
        // holds the file open; the digest comes back as 64 lowercase hex characters.
        using (var sha = SHA256.Create())
        using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
          return BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "").ToLowerInvariant();
      } catch { return null; }
    }

    public static string Build(Scanner s, string discordId, string verdict, double secs) {
      var cheats = Cheats.From(s.Findings);
      var susp = Cheats.Suspicious(s.Findings);
      var ts = TimeSpan.FromSeconds(secs);
      var b = new StringBuilder();
      b.AppendLine("WELDAZA • FiveM PC CHECK RAPORU");
      b.AppendLine(new string('─', 56));
      b.AppendLine("Key        : " + discordId);
      b.AppendLine(string.Format("Tarih      : {0:dd.MM.yyyy HH:mm}", DateTime.Now));
      // Minutes are whole truncated minutes and Seconds the remainder, e.g. 125.7 s prints as "2
      // dk 5 sn".
      b.AppendLine(string.Format("Tarama     : {0} • {1} dk {2} sn • {3:N0} dosya", s.Deep ? "Derin" : "Hızlı", (int)ts.TotalMinutes, ts.Seconds, s.FileCount));
      b.AppendLine(string.Format("Sonuç      : {0}  ({1} hile, {2} şüpheli)", verdict, cheats.Count, susp.Count));
      b.AppendLine(new string('─', 56));
      b.AppendLine(string.Format("HİLELER ({0})", cheats.Count));
      if (cheats.Count == 0) b.AppendLine("  Yok");
      int k = 0;
      foreach (var c in cheats) {
        b.AppendLine();
        b.AppendLine(string.Format("{0,3}. {1}", ++k, c.Name));
        b.AppendLine("     Dosya  : " + c.File);
        b.AppendLine("     Yol    : " + c.FullPath);
        b.AppendLine("     Durum  : " + c.Where);
        if (!string.IsNullOrEmpty(c.Detail)) b.AppendLine("     Detay  : " + c.Detail);
        // SHA256 of the flagged file (primary path, strip " › c:path" container segment)
        var p = c.FullPath ?? "";
        // Only the text before the first " › " separator is hashed; gt > 0 means a path that
        // starts with the separator is kept whole.
        int gt = p.IndexOf(" › ");
        if (gt > 0) p = p.Substring(0, gt);
        p = System.Text.RegularExpressions.Regex.Replace(p, " #[a-z]+$", ""); // modlist virtual case tag, not a real path
        var hash = Sha256(p);
        if (hash != null) b.AppendLine("     SHA256 : " + hash);
      }
      b.AppendLine();
      b.AppendLine(new string('─', 56));
      b.AppendLine(string.Format("ŞÜPHELİ BULGULAR ({0})", susp.Count));
      if (susp.Count == 0) b.AppendLine("  Yok");
      k = 0;
      foreach (var c in susp) {
        b.AppendLine();
        b.AppendLine(string.Format("{0,3}. {1}", ++k, c.Name));
        // Suspicious items whose File is the placeholder "—" get no Dosya line, and unlike cheats
        // no path or hash is written for them.
        if (c.File != "—") b.AppendLine("     Dosya  : " + c.File);
        b.AppendLine("     Durum  : " + c.Where);
        if (!string.IsNullOrEmpty(c.Detail)) b.AppendLine("     Detay  : " + c.Detail);
      }
      return b.ToString();
    }
  }
}
