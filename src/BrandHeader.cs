using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeldaZa {
  // ===== Logo + büyük başlık (üst kısım) =====
  internal class BrandHeader : FControl {
    public float LogoSize = 128f;
    public string Sub = "FIVEM PC CHECK";     // alt başlık
    float pulse;
    /// <summary>
    /// Phase wraps at 2π so the float never grows without bound; one cycle takes about 180 ticks.
    /// </summary>
    public void Tick() { pulse = (pulse + 0.035f) % (float)(Math.PI * 2); Invalidate(); }
    protected override void OnPaint(PaintEventArgs e) {
      Graphics g = e.Graphics; Th.HQ(g);
      // nefes alan, pulse eden logo
      float pulseA = (float)(Math.Sin(pulse) * 0.5 + 0.5);     // 0..1 nefes
      float lw = LogoSize; float lx = (Width - lw) / 2f, ly = 42;
      RectangleF lr = new RectangleF(lx, ly, lw, lw);
      // logo nabza bağlı değerle çizilir
      Th.DrawLogo(g, lr, 0.6f + 0.4f * pulseA);
      // logo etrafında dönen beyaz arc halkaları
      RectangleF ring = RectangleF.Inflate(lr, 30, 30);
      using (var arc = new Pen(Color.FromArgb(120, 255, 255, 255), 1.6f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
        g.DrawArc(arc, ring, pulse * 57.3f, 60);
      using (var arc2 = new Pen(Color.FromArgb(55, 255, 255, 255), 1.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
        g.DrawArc(arc2, ring, pulse * 57.3f + 180, 40);
      // beyazdan griye geçişli WELDAZA başlığı
      using (var gp = new GraphicsPath()) {
        using (var sf = new StringFormat { Alignment = StringAlignment.Center })
          gp.AddString("WELDAZA", Th.Family, (int)FontStyle.Bold, 40, new RectangleF(0, lr.Bottom + 34, Width, 54), sf);
        using (var tb = new LinearGradientBrush(new RectangleF(0, lr.Bottom + 34, Width, 50), Color.White, Color.FromArgb(150, 150, 150), 90f)) g.FillPath(tb, gp);
      }
      // alt başlık — geniş harf aralıklı küçük yazı
      Th.Text(g, string.Join(" ", Sub.ToCharArray()), Th.F(9f, FontStyle.Bold), Th.Muted, new RectangleF(0, lr.Bottom + 88, Width, 22), StringAlignment.Center);
    }
  }
}
