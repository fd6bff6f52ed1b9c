using System.Collections.Generic;

namespace WeldaZa
{
    /// <summary>gta5.rpf analizinin sonuçları.</summary>
    internal class RpfReport
    {
        /// <summary>
        /// Holds the results of one archive analysis. Each list collects names of in-archive files
        /// that show the matching kind of change.
        /// </summary>
        public string Path;
        public bool Modified;
        public long TextBytes;
        public string Encryption = "?";
        public readonly List<string> Files = new List<string>();   // oyun içi dosya adları
        public readonly List<string> NoRecoil = new List<string>();// geri tepme özelliği
        public readonly List<string> NoSpread = new List<string>();// yayılma özelliği
        public readonly List<string> Effects = new List<string>(); // efekt özelliği
        public readonly List<string> Visual = new List<string>();  // görüş özelliği
        public readonly List<string> CheatFiles = new List<string>();// hile arşivleri (mods/menu)
        public readonly List<string> WeaponMetas = new List<string>();// değiştirilmiş silah ayar dosyaları
        public readonly List<string> LockOn = new List<string>();   // hedef kilitleme / aimbot
        public readonly List<string> FastReload = new List<string>();// hızlı şarjör
        public readonly List<string> FastEnter = new List<string>(); // otomatik binme
        public readonly List<string> Stamina = new List<string>();   // stamina
        public readonly List<string> WeaponAnim = new List<string>(); // silah animasyonu
        public readonly List<string> Ragdoll = new List<string>();    // ragdoll
        public readonly List<string> AimCam = new List<string>();     // nişan kamerası
        public readonly List<string> Explosion = new List<string>();  // patlama modu
        /// <summary>
        /// Maps each phrase found to the first file that held it. Keys are compared with the
        /// default case-sensitive rules.
        /// </summary>
        public readonly Dictionary<string, string> TextHits = new Dictionary<string, string>(); // desen → ilk bulunduğu dosya
    }
}
