/*
 * Owner-drawn WinForms controls for a scan screen, each painting itself from a few public fields
 * (ListView rows in OnDrawSubItem, the rest in OnPaint). Assigning those fields does not repaint,
 * so a change shows only after the owner calls Invalidate or another repaint happens. StepList,
 * VerdictBadge and Hero animate through Tick, which advances a private phase and invalidates, so
 * they move only while something keeps calling Tick. FTab, WinBtn and ModeCard keep an over flag
 * that is set on mouse enter and cleared on leave, repainting each time so their hover look
 * follows the pointer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace WeldaZa
{
    // ----------------- adim listesi --------------------------------
    internal class StepList : FControl
    {
        /// <summary>
        /// Rows in display order; row i is painted from y = i * RowH, so index 2 with RowH 21
        /// starts at y 42. The control does not resize to the count, so rows beyond its height fall
        /// outside the client area.
        /// </summary>
        public readonly List<Step> Steps = new List<Step>();
        /// <summary>
        /// Static, so a change affects every StepList at once; the icon position, highlight and tag
        /// pill are all derived from it.
        /// </summary>
        public static int RowH = 21;
        /// <summary>
        /// Start angle in degrees of the spinner arc for state 1 rows, kept in [0, 360) by Tick.
        /// </summary>
        private float spin;
        /// <summary>
        /// State as painted: 0 an empty ring with muted text, 1 a highlight, spinner and bold name,
        /// 3 a dash with muted text, and any other value a check mark. Hits and SHits choose the
        /// check colour and, only for state 2, the tag.
        /// </summary>
        public class Step { public string Name; public int State; public int Hits; public int SHits; }
        /// <summary>
        /// Each call turns the spinner 9 degrees, so 40 calls make a full turn; the whole list
        /// repaints, not just state 1 rows.
        /// </summary>
        public void Tick() { spin = (spin + 9f) % 360f; Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            for (int i = 0; i < Steps.Count; i++)
            {
                Step st = Steps[i]; float y = i * RowH;
                // The highlight is inset one pixel at top and bottom, so neighbouring rows keep a
                // 2 pixel gap.
                if (st.State == 1)
                {
                    using (GraphicsPath pp = Th.Round(new RectangleF(0, y + 1, Width - 1, RowH - 2), 6))
                    using (SolidBrush b = new SolidBrush(Th.A(Th.Blue, 30))) g.FillPath(b, pp);
                }
                // Centres a 13 pixel icon vertically in the row: with RowH 21, cy = y + 4.
                float cy = y + (RowH - 13) / 2f; RectangleF ico = new RectangleF(10, cy, 13, 13);
                if (st.State == 3)
                {
                    // The dash sits at 6.5, half the icon height, with 2 pixels trimmed from each
                    // end.
                    using (Pen p = new Pen(Th.Dim, 1.6f)) g.DrawLine(p, ico.X + 2, ico.Y + 6.5f, ico.Right - 2, ico.Y + 6.5f);
                }
                else if (st.State == 0)
                {
                    using (Pen p = new Pen(Th.Dim, 1.6f)) g.DrawEllipse(p, ico);
                }
                else if (st.State == 1)
                {
                    using (Pen p = new Pen(Th.A(Th.Blue, 60), 2.2f)) g.DrawEllipse(p, ico);
                    // A 100 degree arc starting at spin is drawn over the fainter full ring, so
                    // successive Tick calls make it circle the ring.
                    using (Pen p = new Pen(Th.Cyan, 2.2f) { StartCap = LineCap.Round, EndCap = LineCap.Round }) g.DrawArc(p, ico, spin, 100);
                }
                else
                {
                    // Hits takes precedence: red whenever Hits > 0, amber only when Hits is 0 and
                    // SHits > 0, text colour otherwise; e.g. Hits 0, SHits 2 gives amber.
                    Color ck = st.Hits > 0 ? Th.Red : (st.SHits > 0 ? Th.Amber : Th.Txt);
                    using (SolidBrush b = new SolidBrush(Th.A(ck, 50))) g.FillEllipse(b, ico);
                    using (Pen p = new Pen(ck, 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                        g.DrawLines(p, new[] { new PointF(ico.X + 3.5f, ico.Y + 7.5f), new PointF(ico.X + 6, ico.Y + 10), new PointF(ico.X + 10.5f, ico.Y + 4.5f) });
                }
                // The name box starts at x 32 and ends at Width - 118, leaving the right side for
                // the tag pill.
                Th.Text(g, st.Name, st.State == 1 ? Th.F(8.5f, FontStyle.Bold) : Th.F(8.5f, FontStyle.Regular), (st.State == 0 || st.State == 3) ? Th.Muted : Th.Txt, new RectangleF(32, y, Width - 150, RowH), StringAlignment.Near, StringAlignment.Center, false);
                // A null tag means no pill is drawn: that is the case for state 0, for state 2
                // with no hits of either kind, and for any state outside 1 to 3.
                string tag = null; Color tc = Th.Muted;
                if (st.State == 1) { tag = "taranıyor..."; tc = Th.Cyan; }
                else if (st.State == 3) { tag = "atlandı"; tc = Th.Dim; }
                else if (st.State == 2 && st.Hits > 0) { tag = st.Hits + " hile"; tc = Th.Red; }
                else if (st.State == 2 && st.SHits > 0) { tag = st.SHits + " şüpheli"; tc = Th.Amber; }
                if (tag != null)
                {
                    Font f = Th.F(7.5f, FontStyle.Bold); SizeF sz = g.MeasureString(tag, f);
                    // The pill is text width + 14 wide and ends 10 pixels from the right edge,
                    // giving 7 pixels of padding each side; e.g. 50 pixel text on a 300 pixel
                    // control spans x 226 to 290.
                    RectangleF rr = new RectangleF(Width - sz.Width - 24, y + 3, sz.Width + 14, RowH - 6);
                    using (GraphicsPath pp = Th.Round(rr, 9))
                    {
                        using (SolidBrush b = new SolidBrush(Th.A(tc, 30))) g.FillPath(b, pp);
                        using (Pen p = new Pen(Th.A(tc, 90))) g.DrawPath(p, pp);
                    }
                    Th.Text(g, tag, f, tc, rr, StringAlignment.Center, StringAlignment.Center, false);
                }
            }
        }
    }

    // ----------------- sekme ---------------------------------------
    internal class FTab : FControl
    {
        /// <summary>
        /// Nothing in this class changes it on click; the owner sets it and repaints.
        /// </summary>
        public bool Selected;
        /// <summary>
        /// Drawn after Text with three spaces between, in one centred string.
        /// </summary>
        public string Count = "";
        /// <summary>
        /// Used only while Selected: it sets the gradient ends and, through Th.OnColor, the label
        /// colour.
        /// </summary>
        public Color Accent = Th.Blue;
        private bool over;
        public FTab()
        {
            Cursor = Cursors.Hand;
            Font = Th.F(9.5f, FontStyle.Bold);
        }
        protected override void OnMouseEnter(EventArgs e) { over = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { over = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            RectangleF r = new RectangleF(1, 1, Width - 2.5f, Height - 2.5f);
            // A radius of Height / 2 - 1 is about half the path height, so the ends come out
            // nearly semicircular.
            using (GraphicsPath p = Th.Round(r, Height / 2f - 1))
            {
                if (Selected)
                {
                    // secili sekme: aksan renginden gradyan
                    using (LinearGradientBrush b = new LinearGradientBrush(r, Th.Lerp(Accent, Color.Black, 0.10f), Th.Lerp(Accent, Color.White, 0.20f), 0f)) g.FillPath(b, p);
                }
                else
                {
                    // Hover changes only unselected tabs; a selected tab looks the same with or
                    // without the pointer.
                    using (SolidBrush b = new SolidBrush(over ? Th.Card2 : Th.A(Th.Card, 200))) g.FillPath(b, p);
                    using (Pen pen = new Pen(Th.Border)) g.DrawPath(pen, p);
                }
            }
            Th.Text(g, Text + "   " + Count, Font, Selected ? Th.OnColor(Accent) : Th.Muted, new RectangleF(0, 0, Width, Height), StringAlignment.Center, StringAlignment.Center, false);
        }
    }

    // ----------------- sonuc balonu --------------------------------
    internal class VerdictBadge : FControl
    {
        public Color Accent = Th.Green;
        /// <summary>
        /// Selects the glyph: 0 a check mark, 1 a vertical bar with a short dot segment below it,
        /// any other value a cross.
        /// </summary>
        public int Kind;
        private float pulse;
        public VerdictBadge() { }
        /// <summary>
        /// The phase in radians wraps at 2π, so the glow brightness completes one cycle about every
        /// 126 calls.
        /// </summary>
        public void Tick() { pulse = (pulse + 0.05f) % 6.2831855f; Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            // The diameter is the smaller side minus 20, and the outermost glow ring grows by 4 *
            // 2.5 = 10 on each side, so the rings exactly fill that margin.
            float m = Math.Min(Width, Height) - 20;
            RectangleF r = new RectangleF((Width - m) / 2, (Height - m) / 2, m, m);
            // Maps the sine of the phase into 0 to 1.
            float b = (float)(Math.Sin(pulse) * 0.5 + 0.5);
            // Rings are drawn outermost first so inner ones cover them. The value given to Th.A
            // rises from 10 at i = 4 to 28 at i = 1 and is scaled by 0.6 to 1.0 with the pulse;
            // e.g. i = 1 gives 28 at the peak and 16 at the low point.
            for (int i = 4; i >= 1; i--)
            {
                using (SolidBrush br = new SolidBrush(Th.A(Accent, (int)(((10 + (4 - i) * 6)) * (0.6f + 0.4f * b))))) g.FillEllipse(br, RectangleF.Inflate(r, i * 2.5f, i * 2.5f));
            }
            using (SolidBrush br = new SolidBrush(Th.Lerp(Th.Card, Accent, 0.22f))) g.FillEllipse(br, r);
            using (Pen p = new Pen(Accent, 2.5f)) g.DrawEllipse(p, r);
            // Every glyph coordinate scales with s, a sixth of the diameter, and the pen width is
            // an eleventh of it, so each mark keeps its proportions at any size.
            float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2, s = r.Width / 6f;
            using (Pen p = new Pen(Accent, r.Width / 11f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
            {
                if (Kind == 0) g.DrawLines(p, new[] { new PointF(cx - s * 1.3f, cy + s * .1f), new PointF(cx - s * .3f, cy + s * 1.1f), new PointF(cx + s * 1.5f, cy - s * .9f) });
                else if (Kind == 1) { g.DrawLine(p, cx, cy - s * 1.4f, cx, cy + s * .3f); g.DrawLine(p, cx, cy + s * 1.35f, cx, cy + s * 1.4f); }
                else { g.DrawLine(p, cx - s, cy - s, cx + s, cy + s); g.DrawLine(p, cx + s, cy - s, cx - s, cy + s); }
            }
        }
    }

    // ----------------- sonuc listesi (owner-draw) ------------------
    internal class FList : ListView
    {
        public FList()
        {
            // OwnerDraw plus an empty OnDrawItem leaves all row painting in Details view to
            // OnDrawSubItem.
            DoubleBuffered = true; OwnerDraw = true; View = View.Details;
            FullRowSelect = true; HeaderStyle = ColumnHeaderStyle.None; BorderStyle = BorderStyle.None;
            BackColor = Th.Card; ForeColor = Th.Txt; Font = Th.F(9.25f, FontStyle.Regular);
            MultiSelect = false; ShowItemToolTips = true;
            // In Details view the row height follows the small image size, so this 1 by 40 list
            // gives 40 pixel rows without any images being added.
            SmallImageList = new ImageList { ImageSize = new Size(1, 40) };
            Win.DarkScroll(this);
        }
        /// <summary>
        /// Left empty so no default item drawing runs beneath the sub-items.
        /// </summary>
        protected override void OnDrawItem(DrawListViewItemEventArgs e) { }
        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e) { e.DrawDefault = true; }
        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            Graphics g = e.Graphics;
            // Every cell paints its own background: a blue-mixed colour when the row is selected,
            // otherwise Th.Card for even rows and a Th.Lerp of Th.Card and Th.Card2 for odd rows,
            // which gives stripes.
            using (SolidBrush b = new SolidBrush(e.Item.Selected ? Th.Lerp(Th.Card, Th.Blue, 0.22f) : (e.ItemIndex % 2 == 0 ? Th.Card : Th.Lerp(Th.Card, Th.Card2, 0.55f)))) g.FillRectangle(b, e.Bounds);
            if (e.ColumnIndex == 0)
            {
                Th.HQ(g);
                // An item whose Tag is not a Cheat gets a text-coloured dot; a Cheat gets amber
                // only when Level matches that exact string, and red for any other Level.
                string t = e.SubItem.Text; Cheat c = e.Item.Tag as Cheat;
                Color col = c == null ? Th.Txt : (c.Level == "ŞÜPHELİ" ? Th.Amber : Th.Red);
                // An 8 pixel dot centred vertically in the cell, with a fainter disc 3 pixels
                // larger drawn behind it.
                RectangleF dot = new RectangleF(e.Bounds.X + 14, e.Bounds.Y + e.Bounds.Height / 2f - 4, 8, 8);
                using (SolidBrush b = new SolidBrush(Th.A(col, 60))) g.FillEllipse(b, RectangleF.Inflate(dot, 3, 3));
                using (SolidBrush b = new SolidBrush(col)) g.FillEllipse(b, dot);
                TextRenderer.DrawText(g, t, Th.F(9.5f, FontStyle.Bold), new Rectangle(e.Bounds.X + 30, e.Bounds.Y, e.Bounds.Width - 36, e.Bounds.Height), Th.Txt, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
                // A selected row also gets a 3 pixel bar at the left edge of column 0, inset 4
                // pixels at top and bottom.
                if (e.Item.Selected) using (SolidBrush b = new SolidBrush(Th.Txt)) g.FillRectangle(b, e.Bounds.X, e.Bounds.Y + 4, 3, e.Bounds.Height - 8);
            }
            else
            {
                // Column 1 uses the normal text colour and its own font; every later column is
                // muted and uses the control's Font.
                Color col = e.ColumnIndex == 1 ? Th.Txt : Th.Muted;
                Rectangle rr = new Rectangle(e.Bounds.X + 8, e.Bounds.Y, e.Bounds.Width - 14, e.Bounds.Height);
                TextRenderer.DrawText(g, e.SubItem.Text, e.ColumnIndex == 1 ? Th.F(9.25f, FontStyle.Regular) : Font, rr, col, TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.PathEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
        }
    }

    // ----------------- WinBtn -------------------------------------
    internal class WinBtn : FControl
    {
        /// <summary>
        /// True draws a cross with a Th.Red hover fill; false draws a single horizontal bar with a
        /// Th.Card2 hover fill. No click behaviour is defined here.
        /// </summary>
        public bool Close;
        private bool over;
        public WinBtn() { Cursor = Cursors.Hand; }
        protected override void OnMouseEnter(EventArgs e) { over = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { over = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            if (over) using (SolidBrush b = new SolidBrush(Close ? Th.Red : Th.Card2)) g.FillRectangle(b, ClientRectangle);
            // Both glyphs are 10 pixels across, centred in the button.
            float cx = Width / 2f, cy = Height / 2f;
            using (Pen p = new Pen(over ? Color.White : Th.Muted, 1.4f))
            {
                if (Close) { g.DrawLine(p, cx - 5, cy - 5, cx + 5, cy + 5); g.DrawLine(p, cx + 5, cy - 5, cx - 5, cy + 5); }
                else g.DrawLine(p, cx - 5, cy, cx + 5, cy);
            }
        }
    }

    // ----------------- ust cubuk -----------------------------------
    internal class TitleBar : FControl
    {
        /// <summary>
        /// Drawn only when non-empty, at a fixed x of 230 in a box Width - 400 wide.
        /// </summary>
        public string Status = "";
        public TitleBar() { BackColor = Th.A(Th.Title, 230); Height = 42; Win.Drag(this); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            Th.DrawLogo(g, new RectangleF(14, 8, 26, 26), 0f);
            // The heading is measured so that the second label starts 8 pixels after it whatever
            // the font size.
            Font f1 = Th.F(10.5f, FontStyle.Bold); float w1 = g.MeasureString("WELDAZA", f1).Width;
            Th.Text(g, "WELDAZA", f1, Th.Txt, new RectangleF(48, 0, w1 + 4, Height), StringAlignment.Near, StringAlignment.Center, false);
            Th.Text(g, "PC CHECK", Th.F(8.5f, FontStyle.Bold), Th.Cyan, new RectangleF(48 + w1 + 8, 1, 90, Height), StringAlignment.Near, StringAlignment.Center, false);
            if (!string.IsNullOrEmpty(Status)) Th.Text(g, Status, Th.F(8.5f, FontStyle.Regular), Th.Muted, new RectangleF(230, 1, Width - 400, Height), StringAlignment.Near, StringAlignment.Center, false);
            using (Pen p = new Pen(Th.A(Th.Border, 200))) g.DrawLine(p, 0, Height - 1, Width, Height - 1);
        }
    }

    // ----------------- hero (logolu donus) -------------------------
    internal class Hero : FControl
    {
        private float pulse;
        /// <summary>
        /// 0.04 radians per call gives one cycle about every 157 calls; the same phase drives both
        /// the logo value and the rotation of the halo arcs.
        /// </summary>
        public void Tick() { pulse = (pulse + 0.04f) % 6.2831855f; Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            // breath runs from 0 to 1, so the last logo argument swings between 0.65 and 1.0.
            float breath = (float)(Math.Sin(pulse) * 0.5 + 0.5);
            float s = 196;
            // The layout uses fixed y positions down to the chips, which end at y 446, and only
            // centres horizontally.
            RectangleF logoR = new RectangleF((Width - s) / 2, 36, s, s);
            Th.DrawLogo(g, logoR, 0.65f + 0.35f * breath);

            RectangleF halo = RectangleF.Inflate(logoR, 44, 44);
            // Multiplying by 57.3 turns radians into degrees, so both arcs go round once per pulse
            // cycle and stay 180 degrees apart.
            using (Pen p = new Pen(Th.A(Th.Cyan, 110), 2f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                g.DrawArc(p, halo, pulse * 57.3f, 60);
            using (Pen p = new Pen(Th.A(Th.Blue, 80), 1.5f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                g.DrawArc(p, halo, (pulse * 57.3f) + 180, 40);

            // The title is built as a path so it can first be stroked with an 8 pixel pen for the
            // glow and then filled with a vertical gradient; the fill comes second and covers the
            // inner half of the stroke.
            using (GraphicsPath gp = new GraphicsPath())
            {
                using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center })
                {
                    gp.AddString("WELDAZA", Th.Family, (int)FontStyle.Bold, 50f, new RectangleF(0, 268, Width, 80), sf);
                    using (Pen glow = new Pen(Th.A(Th.Blue, 60), 8f) { LineJoin = LineJoin.Round })
                        g.DrawPath(glow, gp);
                    using (LinearGradientBrush b = new LinearGradientBrush(new RectangleF(0, 272, Width, 66), Color.White, Th.Cyan, 90))
                        g.FillPath(b, gp);
                }
            }
            Th.Text(g, "P C    C H E C K", Th.F(11f, FontStyle.Bold), Th.Cyan, new RectangleF(0, 344, Width, 26), StringAlignment.Center, StringAlignment.Center, false);
            Th.Text(g, "Priverio  •  Gelişmiş PC kontrolü", Th.F(9.5f, FontStyle.Regular), Th.Muted, new RectangleF(0, 372, Width, 24), StringAlignment.Center, StringAlignment.Center, false);

            string[] caps = { "Bellek analizi", "RPF analizi", "Hile + şüpheli" };
            Font cf = Th.F(8.5f, FontStyle.Bold);
            float total = 0; float[] widths = new float[caps.Length];
            // Each chip is its text width plus 26. total adds a 10 pixel gap after every chip,
            // including the last, and the + 10 below takes that extra gap back out, so the row
            // stays centred; e.g. widths 100, 90 and 110 give total 330 and x = (Width - 320) / 2.
            for (int i = 0; i < caps.Length; i++) { widths[i] = g.MeasureString(caps[i], cf).Width + 26; total += widths[i] + 10; }
            float x = (Width - total + 10) / 2;
            for (int i = 0; i < caps.Length; i++)
            {
                RectangleF rr = new RectangleF(x, 418, widths[i], 28);
                using (GraphicsPath p = Th.Round(rr, 14))
                {
                    using (SolidBrush b = new SolidBrush(Th.A(Th.Blue, 28))) g.FillPath(b, p);
                    using (Pen pen = new Pen(Th.A(Th.Blue, 110))) g.DrawPath(pen, p);
                }
                Th.Text(g, caps[i], cf, Th.Txt, rr, StringAlignment.Center, StringAlignment.Center, false);
                x += widths[i] + 10;
            }
        }
    }

    // madde listesi
    internal class BulletList : FControl
    {
        /// <summary>
        /// Starts as an empty array so a fresh control draws nothing; it must not be null because
        /// painting reads Items.Length.
        /// </summary>
        public string[] Items = new string[0];
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            for (int i = 0; i < Items.Length; i++)
            {
                // Rows sit on a 27 pixel pitch, each with a 10 pixel dot and a 26 pixel text band.
                float y = i * 27;
                RectangleF d = new RectangleF(2, y + 8, 10, 10);
                using (SolidBrush b = new SolidBrush(Th.A(Th.Blue, 60))) g.FillEllipse(b, RectangleF.Inflate(d, 3, 3));
                using (LinearGradientBrush b = new LinearGradientBrush(d, Th.Blue, Th.Cyan, 45)) g.FillEllipse(b, d);
                Th.Text(g, Items[i], Th.F(9.75f, FontStyle.Regular), Th.Txt, new RectangleF(24, y, Width - 24, 26), StringAlignment.Near, StringAlignment.Center, false);
            }
        }
    }

    // bilgi notu
    internal class Note : FControl
    {
        public Color Accent = Th.Cyan;
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            using (GraphicsPath p = Th.Round(new RectangleF(.5f, .5f, Width - 1.5f, Height - 1.5f), 10))
            {
                using (SolidBrush b = new SolidBrush(Th.A(Accent, 20))) g.FillPath(b, p);
                using (Pen pen = new Pen(Th.A(Accent, 70))) g.DrawPath(pen, p);
            }
            // A 3 pixel accent bar on the left edge, 10 pixels clear of the top and bottom.
            using (SolidBrush b = new SolidBrush(Accent)) g.FillRectangle(b, .5f, 10, 3, Height - 20);
            RectangleF ii = new RectangleF(14, (Height - 22) / 2f, 22, 22);
            using (Pen p = new Pen(Accent, 1.6f)) g.DrawEllipse(p, ii);
            Th.Text(g, "i", Th.F(10f, FontStyle.Bold), Accent, ii, StringAlignment.Center, StringAlignment.Center, false);
            // The text starts at x 46, just past the 22 pixel icon that begins at x 14.
            Th.Text(g, Text, Th.F(9f, FontStyle.Regular), Th.Txt, new RectangleF(46, 0, Width - 56, Height), StringAlignment.Near, StringAlignment.Center, true);
        }
    }

    // mod kartı
    internal class ModeCard : FControl
    {
        /// <summary>
        /// Clicking does not change this; the owner sets it and repaints.
        /// </summary>
        public bool Selected;
        public string Title = "", Sub = "";
        private bool over;
        public ModeCard() { Cursor = Cursors.Hand; }
        /// <summary>
        /// Audio.Click runs before base.OnClick, so it comes ahead of any Click handlers.
        /// </summary>
        protected override void OnClick(EventArgs e) { Audio.Click(); base.OnClick(e); }
        protected override void OnMouseEnter(EventArgs e) { over = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { over = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            RectangleF r = new RectangleF(1, 1, Width - 2.5f, Height - 2.5f);
            using (GraphicsPath p = Th.Round(r, 10))
            {
                using (SolidBrush b = new SolidBrush(Selected ? Th.A(Th.Blue, 34) : (over ? Th.Card2 : Th.Input))) g.FillPath(b, p);
                // Selected cards get a 1.8 pixel gradient border; all others get a plain Th.Border
                // outline.
                if (Selected) using (LinearGradientBrush b = new LinearGradientBrush(r, Th.Blue, Th.Cyan, 0f)) using (Pen pen = new Pen(b, 1.8f)) g.DrawPath(pen, p);
                else using (Pen pen = new Pen(Th.Border)) g.DrawPath(pen, p);
            }
            RectangleF ring = new RectangleF(14, (Height - 18) / 2f, 18, 18);
            using (Pen p = new Pen(Selected ? Th.Cyan : Th.Dim, 1.8f)) g.DrawEllipse(p, ring);
            // Insetting the 18 pixel ring by 4.5 on each side leaves a 9 pixel filled centre.
            if (Selected) using (LinearGradientBrush b = new LinearGradientBrush(ring, Th.Blue, Th.Cyan, 45)) g.FillEllipse(b, RectangleF.Inflate(ring, -4.5f, -4.5f));
            // Title fills the top half and Sub the bottom half, both starting at x 42 after the
            // ring.
            Th.Text(g, Title, Th.F(10f, FontStyle.Bold), Selected ? Th.Txt : Th.Muted, new RectangleF(42, 7, Width - 50, Height / 2f - 4), StringAlignment.Near, StringAlignment.Center, false);
            Th.Text(g, Sub, Th.F(8.25f, FontStyle.Regular), Th.Muted, new RectangleF(42, Height / 2f, Width - 50, Height / 2f - 6), StringAlignment.Near, StringAlignment.Near, false);
        }
    }
}
