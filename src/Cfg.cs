using System;
using System.Collections.Generic;

namespace WeldaZa
{
    // Tespit verileri (küçük harf)
    internal static class Cfg
    {
        // HİLE: adın a-z0-9 dışı karakterleri atılmış halinde aranır
        public static readonly string[] Strong = {
            "eulen", "redengine", "skriptgg", "hammafia", "lynxmenu", "lynxrevolution", "tzproject", "tzxmenu", "desudo",
            "brutan", "absolutemenu", "dopaminemenu", "kiddion", "2take1", "cherax", "maestromenu", "falloutmenu",
            "fivemexecutor", "luaexecutor", "fivemcheat", "fivemhack", "fivemmenu", "modmenu", "kdmapper", "yimmenu",
            "ozarkmenu", "phantomx", "hwidspoofer", "fivemspoofer", "spooferfivem", "fivembypass", "resourcestopper",
            "luainjector", "fivemmodmenu", "fivemtrainer", "norecoil", "nostamina", "infinitestamina", "unlimitedstamina",
            "fastrun", "superjump", "fastreload", "aimlock", "noragdoll", "fastenter", "hizlibinme", "acbypass",
            "anticheatbypass", "screensharebypass", "ssbypass", "ssremover", "aimbotexe", "triggerbotexe" };

        // ŞÜPHELİ araçlar
        public static readonly string[] Tools = {
            "volumeid", "amidewin", "amideefi", "macchanger", "serialchanger", "lastactivityview", "shellbagsview",
            "privazer", "bleachbit", "prefetchcleaner", "usnjournalcleaner", "eventlogcleaner", "historycleaner",
            "cheatengine", "processhacker", "systeminformer", "extremeinjector", "xenos", "ksdumper", "x64dbg",
            "dbk64", "iqvw64e" };

        // ŞÜPHELİ; yalnız ad başında veya harf olmayan karakterden sonra
        public static readonly string[] Weak = {
            "injector", "spoofer", "executor", "bypass", "cheat", "hack", "aimbot", "triggerbot", "wallhack", "silentaim",
            "cleaner", "stamina", "tmac", "reclass" };

        /// <summary>
        /// Every set built here ignores case, so ".EXE" and ".exe" match the same entry.
        /// </summary>
        static HashSet<string> Set(params string[] s) { return new HashSet<string>(s, StringComparer.OrdinalIgnoreCase); }

        // adı Weak ile eşleşebilecek dosya uzantıları
        public static readonly HashSet<string> NameExt = Set(".exe", ".dll", ".sys", ".asi", ".lua", ".ahk", ".bat", ".cmd",
            ".ps1", ".vbs", ".jar", ".zip", ".rar", ".7z", ".rpf");

        // içerik analizine alınan uzantılar
        public static readonly HashSet<string> ContentExt = Set(".exe", ".dll", ".sys", ".asi", ".ahk", ".lua", ".bat", ".ps1");

        /// <summary>
        /// Entries mix full domains with bare brand words, and all are lowercase.
        /// </summary>
        public static readonly string[] SitesHile = {
            "eulen.cc", "skript.gg", "redengine", "hammafia", "lynxmenu", "tzproject", "desudo", "absolutemenu",
            "dopaminemenu", "2take1", "cherax", "kiddion", "yimmenu", "maestromenu", "falloutmenu" };

        /// <summary>
        /// These sites are treated as suspicious rather than as cheat sources.
        /// </summary>
        public static readonly string[] SitesSuphe = { "unknowncheats", "mpgh.net", "elitepvpers", "guidedhacking", "ownedcore" };

        // ikili dosya içinde hile markası
        public static readonly string[] ContentBrand = {
            "eulen.cc", "skript.gg", "hammafia", "lynx menu", "lynx revolution", "tz project", "tzx menu",
            "absolute menu", "dopamine menu", "kiddion", "2take1", "cherax", "maestro menu", "fallout menu",
            "yimmenu", "ozark menu", "phantom-x" };

        // hile özelliği dizeleri
        public static readonly string[] ContentFeatures = {
            "aimbot", "triggerbot", "silent aim", "wallhack", "esp box", "noclip", "godmode", "no recoil", "no spread",
            "infinite ammo", "super jump", "fast run", "teleport to waypoint", "spawn vehicle", "magic bullet",
            "lua executor", "resource stopper" };

        // programın kendi exe'sinde geçen dize: kopyası işaretlenmez
        public static readonly string[] SelfMarkers = { "weldaza pc check self marker" };

        // FiveM plugins klasöründe zararsız dosyalar (ReShade, ENB)
        public static readonly HashSet<string> FivemPluginOk = Set("reshade.ini", "reshadepreset.ini", "reshade.log",
            "reshade-shaders", "dxgi.dll", "d3d11.dll", "enbseries.ini", "enblocal.ini", "enbseries", "d3dcompiler_46e.dll");

        // bilinen hile dosyalarının SHA-256 değerleri (liste yok)
        public static readonly HashSet<string> BadHashes = new HashSet<string>();

        /// <summary>
        /// Folder names skipped in a deep scan.
        /// </summary>
        public static readonly HashSet<string> DeepSkip = Set("WinSxS", "System Volume Information", "$Recycle.Bin",
            "node_modules", ".git", "$WinREAgent", "Config.Msi");

        /// <summary>
        /// Contains every DeepSkip name plus cache, crash-dump and package folder names, so a quick
        /// scan never enters more folders than a deep one.
        /// </summary>
        public static readonly HashSet<string> QuickSkip = Set("WinSxS", "System Volume Information", "$Recycle.Bin",
            "node_modules", ".git", "$WinREAgent", "Config.Msi", "Cache", "Code Cache", "GPUCache", "ShaderCache",
            "Service Worker", "CrashDumps", "Packages");
    }
}
