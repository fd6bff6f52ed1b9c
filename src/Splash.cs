/*
 * Draws a timed boot animation: a glowing logo, rotating arcs, a rising title and subtitle, and a
 * progress bar with status messages. Its only state is T, which each Tick call advances by 0.016
 * s. The host must call Tick on a timer and check Done (T ≥ 2.4) to dismiss the screen. Opacity
 * comes from ease-out curves of T multiplied by a fade that drops to zero over the last 0.35 s.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace WeldaZa {
  // ===== Başlangıç ekranı — App Boot (geniş PRIVERIO yazı + logo + ilerleme) =====
  internal class Splash : FControl {
    static readonly string[] Msgs = { "Modüller yükleniyor", "Hile imza veritabanı hazırlanıyor", "Sistem kontrol ediliyor", "Hazır" };
    public const float Duration = 2.4f;

    public float T;                       // 0→Duration saniye
    public bool Done { get { return T >= Duration; } }
    /// <summary>
    /// Each Tick assumes a 16 ms frame rather than measuring elapsed time, so about 150 ticks reach
    /// Duration and the timer rate sets the real length.
    /// </summary>
    public void Tick() { T += 0.016f; Invalidate(); }

    /// <summary>
    /// Cubic ease-out clamped to 0..1: it moves fast at first and settles slowly, e.g. x = 0.5
    /// gives 1 − 0.125 = 0.875.
    /// </summary>
    static float Ease(float x) { x = Math.Max(0, Math.Min(1, x)); return 1f - (float)Math.Pow(1 - x, 3); }

    protected override void OnPaint(PaintEventArgs e) {
      Graphics g = e.Graphics;
      Th.HQ(g);
      float iEase = Ease(T / 0.8f);
      // Fade stays 1 until T passes 2.05, then falls linearly to 0 at T = 2.4, e.g. T = 2.2 gives
      // 0.2 / 0.35 ≈ 0.57.
      float fade = T > Duration - 0.35f ? Math.Max(0f, (Duration - T) / 0.35f) : 1f;
      float alpha = iEase * fade;
      const float lw = 150f;
      float cx = Width / 2f, cy = Height / 2f - 70f;

      // ===== MARKA AMBLEMİ — logo =====
      float ls = lw + 30 * iEase;                               // açılışta hafif büyür
      RectangleF logoR = new RectangleF(cx - ls / 2f, cy - ls / 2f, ls, ls);
      // amblemin etrafına beyaz ışık saçan katmanlı parlama
      for (int i = 10; i >= 1; i--) {
        // Ten rounded layers run from the outermost (i = 10, 60 px out) inward, with opacity
        // rising from 2 to 16.4 times alpha, so stacked fills brighten toward the logo.
        using (var glow = Th.Round(RectangleF.Inflate(logoR, i * 6, i * 6), ls * 0.16f + i * 6))
        using (var b = new SolidBrush(Color.FromArgb((int)((2f + (10 - i) * 1.6f) * alpha), 255, 255, 255))) g.FillPath(b, glow);
      }
      // logo resmini yuvarlatılmış kırpma içinde, alfa ile soldurarak çiz
      if (Th.Logo != null)
        using (var clip = Th.Round(logoR, ls * 0.16f))
        using (var ia = new ImageAttributes()) {
          // Matrix33 scales the image's alpha channel, so the logo fades with the same alpha as
          // its glow.
          var cm = new ColorMatrix { Matrix33 = alpha };    // fade-in/out alfa
          ia.SetColorMatrix(cm);
          // Saving and restoring the state confines the rounded clip to the image draw, so the
          // edge, arcs and text after it are not clipped.
          GraphicsState gs = g.Save();
          g.SetClip(clip, CombineMode.Intersect);
          g.DrawImage(Th.Logo, Rectangle.Round(logoR), 0, 0, Th.Logo.Width, Th.Logo.Height, GraphicsUnit.Pixel, ia);
          g.Restore(gs);
          using (var edge = new Pen(Color.FromArgb((int)(120 * alpha), 255, 255, 255), 1.4f)) g.DrawPath(edge, clip);
        }

      // döner parlama halkaları
      float rot = T * 240f;
      RectangleF arcR = RectangleF.Inflate(logoR, 34, 34);
      // rot = T × 240 turns the arcs 240 degrees per second; the fainter second arc sits opposite,
      // at +180.
      using (var arc = new Pen(Color.FromArgb((int)(160 * alpha), 255, 255, 255), 1.6f) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(arc, arcR, rot, 70);
      using (var arc2 = new Pen(Color.FromArgb((int)(70 * alpha), 255, 255, 255), 1.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(arc2, arcR, rot + 180, 40);

      // aşağıdan kayarak gelen PRIVERIO yazı
      float textA = Ease((T - 0.35f) / 0.6f) * fade;
      // The title starts easing in at T = 0.35 over 0.6 s and slides up 12 px as textA goes from 0
      // to 1; the gradient rectangle is fixed, so only the glyphs move.
      using (var gp = new GraphicsPath()) {
        using (var sf = new StringFormat { Alignment = StringAlignment.Center })
          gp.AddString("WELDAZA", Th.Family, (int)FontStyle.Bold, 44, new RectangleF(0, cy + lw / 2f + 40f - (1f - textA) * 12f, Width, 60), sf);
        using (var tb = new LinearGradientBrush(new RectangleF(0, cy + lw / 2f + 40f, Width, 56), Color.FromArgb((int)(255 * textA), 255, 255, 255), Color.FromArgb((int)(255 * textA), 150, 150, 150), 90f)) g.FillPath(tb, gp);
      }
      Th.Text(g, "F I V E M   P C   C H E C K", Th.F(9.5f, FontStyle.Bold), Color.FromArgb((int)(200 * textA), 160, 160, 160), new RectangleF(0, cy + lw / 2f + 100, Width, 22), StringAlignment.Center);

      // ilerleme çubuğu + mesaj
      float bw = 280, bx = cx - bw / 2f, by = cy + lw / 2f + 148;
      // Progress reaches 1 at T = 2.1, 0.3 s before the end, so the bar is full before the fade
      // finishes.
      float prog = Ease(T / (Duration - 0.3f));
      using (var bar = new SolidBrush(Color.FromArgb((int)(40 * textA), 255, 255, 255))) g.FillRectangle(bar, bx, by, bw, 2);
      using (var barF = new SolidBrush(Color.FromArgb((int)(255 * textA), 255, 255, 255))) g.FillRectangle(barF, bx, by, bw * prog, 2);
      // The index is prog × 4 floored and capped at 3, e.g. prog 0.6 gives 2, while prog 1 would
      // give 4 and is held at the last message.
      int mi = Math.Min(Msgs.Length - 1, (int)(prog * Msgs.Length));
      Th.Text(g, Msgs[mi], Th.F(8.75f, FontStyle.Regular), Color.FromArgb((int)(180 * textA), 140, 140, 140), new RectangleF(0, by + 12, Width, 20), StringAlignment.Center);
    }
  }
}
