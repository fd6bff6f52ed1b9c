namespace WeldaZa
{
    // Tek bir bulgu: seviye (HİLE / ŞÜPHELİ / BİLGİ), kategori, öğe ve detay
    internal class Finding
    {
        public string Level, Cat, Item, Detail;
    }
}
