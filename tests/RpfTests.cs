/*
 * Tests the archive scan on archives that Fx.Rpf builds in memory and writes into the mods folder
 * under LocalApplicationData, plus plain weapon files. Scan() runs only RpfScan on a scanner that
 * is not in deep mode, and the assertions check the grouped cheat and suspicious names.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace WeldaZa.Tests
{
    public class RpfTests
    {
        readonly string mods;
        public RpfTests() { Fx.Home(); mods = Fx.Local("FiveM/FiveM.app/mods"); }

        static Scanner Scan() { var s = new Scanner(false, null); s.RpfScan(); return s; }

        /// <summary>
        /// Every gun has zero recoil, written once as 0.000; the other fields keep ordinary values.
        /// </summary>
        static readonly string ZeroRecoil = Fx.Weapons("WEAPON_PISTOL,0,1,50,1", "WEAPON_SMG,0,1,50,1", "WEAPON_RIFLE,0.000,1,50,1");

        [Fact]
        public void OpenModArchiveReportsWeaponsEffectsAndCheatFile()
        {
            Fx.Put(Path.Combine(mods, "pack.rpf"), Fx.Rpf(Fx.Open,
                Fx.F("weapons.meta", ZeroRecoil), Fx.F("blood.ypt", "x"), Fx.F("eulen.lua", "print(1)")));
            // Same cheat file name, but with the Ng encryption value; the test expects nothing
            // reported from this archive.
            Fx.Put(Path.Combine(mods, "vanilla.rpf"), Fx.Rpf(Fx.Ng, Fx.F("eulen.lua", "x")));
            var s = Scan();
            var names = Fx.Cheats(s);
            Assert.Equal(new[] { "Eulen", "RPF Efekt Modu", "RPF No-Recoil" }, names.OrderBy(n => n).ToArray());
            Assert.DoesNotContain(s.Findings, f => f.Item.Contains("vanilla.rpf"));
            // Entries inside an archive are named in the form archive › entry.
            Assert.Contains(s.Findings, f => f.Item.EndsWith("pack.rpf › eulen.lua"));
        }

        [Fact]
        public void DeflatedEntryAndNestedArchiveAreRead()
        {
            // Both weapon and timecycle entries are deflated, and the inner archive is stored as a
            // plain entry of the outer one.
            var inner = Fx.Rpf(Fx.Open, Fx.F("timecycle_mods.xml~", "<x/>"));
            Fx.Put(Path.Combine(mods, "outer.rpf"), Fx.Rpf(Fx.Open, Fx.F("weapons.meta~", ZeroRecoil), Fx.F("dlc.rpf", inner)));
            // Nested paths are listed with '/', starting from the outer file name.
            var r = Rpf.Analyze(Path.Combine(mods, "outer.rpf"), n => null);
            Assert.Equal("OPEN", r.Encryption);
            Assert.Contains("outer.rpf/dlc.rpf/timecycle_mods.xml", r.Files);
            var names = Fx.Cheats(Scan());
            Assert.Contains("RPF No-Recoil", names);
            Assert.Contains("RPF Görüş Modu", names);
        }

        [Fact]
        public void PlainArchivesInGameFolderAndModsFolder()
        {
            string gta = Path.Combine(Fx.Base, "gta" + System.Guid.NewGuid().ToString("N").Substring(0, 6));
            Fx.Put(Path.Combine(gta, "GTA5.exe"), "x");
            Fx.Put(Path.Combine(gta, "update", "update.rpf"), Fx.Rpf(Fx.Open, Fx.F("readme.txt", "x")));
            Fx.Put(Path.Combine(mods, "car.rpf"), Fx.Rpf(Fx.Open, Fx.F("car.yft", "x")));
            // The game folder is found only through this registry value, which Home() removes
            // before the next test.
            Fx.Reg(Microsoft.Win32.RegistryHive.LocalMachine, @"SOFTWARE\WOW6432Node\Rockstar Games\Grand Theft Auto V", "InstallFolder", gta);
            var s = Scan();
            // An archive in the game folder counts as a cheat, while one in the mods folder is
            // only suspicious.
            Assert.Equal(new[] { "Değiştirilmiş Oyun Arşivi" }, Fx.Cheats(s));
            Assert.Equal(new[] { "RPF Mod Arşivi" }, Fx.Susp(s));
        }

        [Fact]
        public void CitizenWeaponsWithLockOnAndFastReload()
        {
            Fx.Put(Fx.Local("FiveM/FiveM.app/citizen/common/data/ai/weapons.meta"),
                Fx.Weapons("WEAPON_PISTOL,1,1,500,3", "WEAPON_SMG,1,1,400,2", "WEAPON_RIFLE,1,1,300,1.6", "WEAPON_MG,1,1,100,1"));
            Assert.Equal(new[] { "RPF Aimbot / Lock-On", "RPF Hızlı Şarjör" }, Fx.Cheats(Scan()).OrderBy(n => n).ToArray());
        }
    }
}
