/*
 * Defines the owner-drawn WinForms pieces of a dark themed interface. These are a cached starfield
 * backdrop, a rounded card, a pill button, an input wrapper with an icon tile, a toggle, a
 * radar-style progress ring and a counting stat tile. Each control paints itself in OnPaint using
 * the shared Th helpers, so the look lives in one place. The button and toggle move their hover or
 * knob value a fixed share toward its target on each 15 ms timer tick, and stop the timer once
 * settled. Ring and StatCard have no timer of their own: their owner must call Tick repeatedly to
 * advance their animation.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WeldaZa
{
    /// <summary>
    /// Full-window background that renders its artwork once per size into a bitmap, then copies
    /// only the damaged region on each repaint.
    /// </summary>
    internal class Backdrop : Panel
    {
        /// <summary>
        /// Holds the backdrop rendered at the current client size; Build replaces it on every
        /// resize.
        /// </summary>
        private Bitmap cache;

        public Backdrop()
        {
            // UserPaint with double buffering lets OnPaintBackground draw the whole surface
            // itself, and ResizeRedraw repaints after any size change.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            BackColor = Th.Bg;
        }

        /// <summary>
        /// Draws the layers from back to front: gradient, dot grid, glows, stars, vignette, frame.
        /// Each later layer blends over the earlier ones, so the order sets the look.
        /// </summary>
        private void Build()
        {
            // The previous bitmap is released before a new one is made. A zero-sized client stops
            // here, because a Bitmap cannot have a zero dimension.
            if (cache != null) cache.Dispose();
            if (Width <= 0 || Height <= 0) return;
            cache = new Bitmap(Width, Height);
            using (Graphics g = Graphics.FromImage(cache))
            {
                Th.HQ(g);
                // near-black with a vertical breath
                using (LinearGradientBrush lg = new LinearGradientBrush(ClientRectangle, Color.FromArgb(4, 4, 4), Color.FromArgb(12, 12, 12), 70f))
                    g.FillRectangle(lg, ClientRectangle);
                // fine dot grid
                for (int y = 24; y < Height; y += 28)
                    for (int x = 24; x < Width; x += 28)
                    {
                        // A dot falls every 28 px from offset 24, so an 800 px wide client gets
                        // dots at x = 24, 52, and so on up to 780, which is 28 columns.
                        using (SolidBrush d = new SolidBrush(Color.FromArgb(14, 255, 255, 255)))
                            g.FillRectangle(d, x, y, 1.2f, 1.2f);
                    }
                // soft corner glows
                Glow(g, new RectangleF(-260, -360, 900, 760), Color.FromArgb(26, 255, 255, 255));
                // Anchored to the bottom-right so this glow follows the corner as the window
                // grows.
                Glow(g, new RectangleF(Width - 520, Height - 360, 760, 620), Color.FromArgb(12, 255, 255, 255));
                Glow(g, new RectangleF(40, 40, 420, 420), Color.FromArgb(14, 255, 255, 255));
                // sparse starfield — a few pure-white pixels only
                Random r = new Random(7);
                // The fixed seed 7 repeats the same star sequence on each rebuild, so stars do not
                // jump around when the window is resized by a pixel. Positions still scale with
                // the size because Next(Width) depends on it.
                for (int i = 0; i < 2600; i++)
                {
                    int x = r.Next(Width), y = r.Next(Height);
                    // Next(4, 12) excludes its upper bound, so each star's alpha is 4 to 11:
                    // barely visible specks.
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(r.Next(4, 12), 255, 255, 255)))
                        g.FillRectangle(b, x, y, 1, 1);
                }
                // heavy vignette
                using (GraphicsPath p = new GraphicsPath())
                {
                    // The ellipse spans -0.25W to 1.25W and -0.3H to 1.3H, so it encloses the
                    // whole client rectangle and every pixel gets a blended vignette value.
                    p.AddEllipse(-Width * 0.25f, -Height * 0.30f, Width * 1.5f, Height * 1.6f);
                    using (PathGradientBrush pg = new PathGradientBrush(p))
                    {
                        pg.CenterColor = Color.FromArgb(0, 0, 0, 0);
                        pg.SurroundColors = new[] { Color.FromArgb(170, 0, 0, 0) };
                        // FocusScales of 0.6 keep the transparent centre over the inner 60% of the
                        // ellipse, so the darkening only begins near the edges.
                        pg.FocusScales = new PointF(0.6f, 0.6f);
                        g.FillRectangle(pg, ClientRectangle);
                    }
                }
                // frame
                using (Pen pen = new Pen(Color.FromArgb(40, 255, 255, 255)))
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        /// <summary>
        /// Radial glow: the colour at the ellipse centre fades to the same colour with alpha 0 at
        /// its rim, so it leaves no hard edge.
        /// </summary>
        private static void Glow(Graphics g, RectangleF r, Color c)
        {
            using (GraphicsPath p = new GraphicsPath())
            {
                p.AddEllipse(r);
                using (PathGradientBrush pg = new PathGradientBrush(p))
                {
                    pg.CenterColor = c;
                    pg.SurroundColors = new[] { Color.FromArgb(0, c) };
                    g.FillPath(pg, p);
                }
            }
        }

        /// <summary>
        /// The cache is rebuilt before Invalidate so the repaint that follows already sees the new
        /// size.
        /// </summary>
        protected override void OnResize(EventArgs e) { Build(); base.OnResize(e); Invalidate(); }
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Builds lazily in case a paint arrives before any resize has happened.
            if (cache == null) Build();
            // Source and destination rectangles are both the clip, so only the invalidated area is
            // copied, pixel for pixel.
            if (cache != null) e.Graphics.DrawImage(cache, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);
        }
        // children draw themselves; never paint the cache over them
        protected override void OnPaint(PaintEventArgs e) { }
    }

    // ------------------------------------------------------------------
    // Flat card
    // ------------------------------------------------------------------
    internal class Card : Panel
    {
        /// <summary>
        /// Corner radius in pixels. Width must exceed 2*Radius for the top-line gradient rectangle
        /// to have a nonzero width.
        /// </summary>
        public int Radius = 16;
        /// <summary>
        /// Fill colour for the card body.
        /// </summary>
        public Color Fill = Th.A(Th.Card, 235);
        public Color Stroke = Th.Border;
        public bool TopLine = true;  // cyan inner rim along the top

        /// <summary>
        /// SupportsTransparentBackColor with a transparent BackColor lets the parent show through
        /// the rounded corners.
        /// </summary>
        public Card()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            // The half-pixel inset puts the 1 px stroke on pixel centres, so the edge stays crisp
            // and is not clipped.
            using (GraphicsPath p = Th.Round(new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f), Radius))
            {
                using (SolidBrush b = new SolidBrush(Fill)) g.FillPath(b, p);
                using (Pen pen = new Pen(Stroke)) g.DrawPath(pen, p);
            }
            // The top-line brush is built with two transparent endpoints. Those endpoints are
            // placeholders, since InterpolationColors replaces them with the three-stop blend
            // below.
            if (TopLine)
                using (LinearGradientBrush lg = new LinearGradientBrush(new RectangleF(Radius, 0, Width - Radius * 2, 2), Th.A(Th.Cyan, 0), Th.A(Th.Cyan, 0), 0f))
                {
                    // soft fade along the top edge, cyan in the middle
                    ColorBlend cb = new ColorBlend();
                    cb.Colors = new[] { Th.A(Th.Cyan, 0), Th.A(Th.Cyan, 180), Th.A(Th.Cyan, 0) };
                    cb.Positions = new[] { 0f, 0.5f, 1f };
                    lg.InterpolationColors = cb;
                    // The line runs from Radius to Width - Radius, so it stays on the straight
                    // part of the top edge and clear of the rounded corners.
                    g.FillRectangle(lg, Radius, 0, Width - Radius * 2, 1.6f);
                }
        }
    }

    // ------------------------------------------------------------------
    // Primary CTA: flat gradient pill with a hover glow.
    // ------------------------------------------------------------------
    internal class FButton : FControl
    {
        /// <summary>
        /// Hover amount from 0 to 1, eased by the timer. It drives the glow, the brightening and
        /// the secondary button's colour.
        /// </summary>
        private float hover = 0f;
        private bool over, down;
        public bool Primary = true;
        public Color Tint = Color.Empty;  // custom accent colour for the primary body
        /// <summary>
        /// The 15 ms timer runs only while hover is moving toward its target, and stops itself once
        /// settled.
        /// </summary>
        private readonly Timer t = new Timer { Interval = 15 };

        public FButton()
        {
            Cursor = Cursors.Hand;
            Font = Th.F(10.5f, FontStyle.Bold);
            // Each tick closes 22% of the remaining gap. From 0 toward 1, the gap is 0.78^n, which
            // drops under 0.01 after about 19 ticks (roughly 0.28 s). The value then snaps to the
            // target.
            t.Tick += (s, e) => { float target = over ? 1f : 0f; hover += (target - hover) * 0.22f; if (Math.Abs(target - hover) < 0.01f) { hover = target; t.Stop(); } Invalidate(); };
        }
        protected override void OnMouseEnter(EventArgs e) { over = true; t.Start(); base.OnMouseEnter(e); }
        /// <summary>
        /// Leaving also clears down, so a press dragged off the button does not stay drawn as
        /// pressed.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) { over = false; down = false; t.Start(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { down = true; Invalidate(); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }
        // repaint the label as soon as the text changes
        protected override void OnTextChanged(EventArgs e) { Invalidate(); base.OnTextChanged(e); }
        protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }
        /// <summary>
        /// The click sound plays before base.OnClick raises Click to subscribers.
        /// </summary>
        protected override void OnClick(EventArgs e) { Audio.Click(); base.OnClick(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Th.HQ(g);
            // The 4 px inset leaves room for the glow rings, which spread up to 4 px outside the
            // body.
            RectangleF body = new RectangleF(4, 4, Width - 8.5f, Height - 8.5f);
            // While pressed, the body shrinks 1.5 px on each side to look pushed in.
            if (down) body.Inflate(-1.5f, -1.5f);

            // The corner radius is capped at 12. For a 20 px tall button, Height/2 = 10 wins and
            // the ends become fully round.
            float r = Math.Min(12, Height / 2f);
            if (Primary && Enabled && hover > 0.01f)
            {
                Color accent = Tint != Color.Empty ? Tint : Th.Blue;
                // Four rings, growing from 1 to 4 px larger than the body. At hover 1 their alpha
                // is 12*(5-i)/2, so 24, 18, 12 and 6 from inner to outer: a fading halo.
                for (int i = 4; i >= 1; i--)
                {
                    using (GraphicsPath p = Th.Round(RectangleF.Inflate(body, i, i), r + i))
                    using (SolidBrush b = new SolidBrush(Th.A(accent, (int)(12 * hover * (5 - i) / 2f))))
                        g.FillPath(b, p);
                }
            }

            using (GraphicsPath path = Th.Round(body, r))
            {
                if (Primary)
                {
                    // With a Tint, the gradient runs from the tint darkened 15% toward black to
                    // the tint lightened 15% toward white. Otherwise it uses the theme's blue and
                    // cyan.
                    Color c1 = Tint != Color.Empty ? Th.Lerp(Tint, Color.Black, 0.15f) : Th.Blue;
                    Color c2 = Tint != Color.Empty ? Th.Lerp(Tint, Color.White, 0.15f) : Th.Cyan;
                    // Hover lightens both ends by up to 12% toward white.
                    c1 = Th.Lerp(c1, Color.White, hover * 0.12f);
                    c2 = Th.Lerp(c2, Color.White, hover * 0.12f);
                    // A disabled button ignores Tint and hover and gets a flat dim body.
                    if (!Enabled) { c1 = Th.Dim; c2 = Th.Dim; }
                    using (LinearGradientBrush lg = new LinearGradientBrush(new RectangleF(0, 0, Width, Height), c1, c2, 0f))
                        g.FillPath(lg, path);
                    // top sheen, clipped to the body so it never bleeds outside
                    GraphicsState st = g.Save();
                    // The clip is narrowed to the body and Save/Restore puts the previous clip
                    // back, so the sheen only brightens the pill and later drawing is unaffected.
                    g.SetClip(path, CombineMode.Intersect);
                    using (LinearGradientBrush sheen = new LinearGradientBrush(
                        new RectangleF(0, 0, Width, Height / 2f + 1), Color.FromArgb(55, 255, 255, 255), Color.FromArgb(0, 255, 255, 255), 90f))
                        g.FillRectangle(sheen, 0, 0, Width, Height / 2f);
                    g.Restore(st);
                }
                else
                {
                    // The secondary style blends its fill and outline toward the border and blue
                    // colours as hover rises.
                    using (SolidBrush sb = new SolidBrush(Th.Lerp(Th.Card2, Th.Border, hover))) g.FillPath(sb, path);
                    using (Pen pen = new Pen(Th.Lerp(Th.Border, Th.Blue, hover), 1.2f)) g.DrawPath(pen, path);
                }
            }

            // Primary label colour comes from Th.OnColor applied to the same accent the body uses,
            // or Muted when disabled. Secondary buttons always use Txt.
            Color tc = Primary ? (Enabled ? Th.OnColor(Tint != Color.Empty ? Tint : Th.Blue) : Th.Muted) : Th.Txt;
            Th.Text(g, Text, Font, tc, new RectangleF(0, 0, Width, Height), StringAlignment.Center, StringAlignment.Center);
        }
    }

    // ------------------------------------------------------------------
    // Dark input with an optional icon tile on the left (click to edit).
    // ------------------------------------------------------------------
    internal class FInput : FControl
    {
        /// <summary>
        /// The hosted TextBox that actually takes input; this control only draws the frame, halo
        /// and icon around it.
        /// </summary>
        public readonly TextBox Box;
        private bool focus;
        private string icon = "";
        private string placeholder = "";
        /// <summary>
        /// Null becomes an empty string. OnResize runs again because the text box's left offset
        /// depends on whether an icon is shown.
        /// </summary>
        public string Icon { get { return icon; } set { icon = value ?? ""; OnResize(EventArgs.Empty); Invalidate(); } }
        public string Placeholder
        {
            get { return placeholder; }
            // Stored first, so ApplyCue can send it now or again later, once the handle exists.
            set { placeholder = value; ApplyCue(); }
        }

        public FInput()
        {
            // No border and the same background as the frame, so the text box blends into the
            // painted rounded field.
            Box = new TextBox { BorderStyle = BorderStyle.None, BackColor = Th.Input, ForeColor = Th.Txt, Font = Th.F(11.5f, FontStyle.Regular) };
            Controls.Add(Box);
            // Focus is tracked from the inner TextBox because that child, not this wrapper, is
            // what receives focus.
            Box.GotFocus += (s, e) => { focus = true; Invalidate(); };
            Box.LostFocus += (s, e) => { focus = false; Invalidate(); };
            // The cue text is sent again whenever the handle is created, because a recreated
            // native handle loses it.
            Box.HandleCreated += (s, e) => ApplyCue();
            Cursor = Cursors.IBeam;
            // A click on the padding or icon tile forwards focus to the text box.
            Click += (s, e) => Box.Focus();
        }

        // native greyed prompt for single-line edits; survives handle re-creation
        private const int EM_SETCUEBANNER = 0x1501;
        /// <summary>
        /// wParam 1 asks Windows to keep the cue text visible while the box has focus. Before the
        /// handle exists nothing is sent, and the HandleCreated hook covers that case.
        /// </summary>
        private void ApplyCue()
        {
            try { if (Box.IsHandleCreated) Win.SendMessage(Box.Handle, EM_SETCUEBANNER, (IntPtr)1, placeholder); }
            catch { /* cue text is cosmetic */ }
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // With an icon, the text starts at x = Height, past the tile, which spans 10 to Height
            // - 10. For a 48 px control, the text starts at 48 and the tile ends at 38.
            int pad = string.IsNullOrEmpty(Icon) ? 16 : Height;           // square-ish start on the left
            Box.Location = new Point(pad, (Height - Box.Height) / 2);
            // Leaves a 16 px right margin.
            Box.Width = Width - pad - 16;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Th.HQ(g);
            using (GraphicsPath p = Th.Round(new RectangleF(1.5f, 1.5f, Width - 3.5f, Height - 3.5f), 10))
            {
                using (SolidBrush b = new SolidBrush(Th.Input)) g.FillPath(b, p);
                // Focus shows as a thicker blue outline plus the outer halo below.
                using (Pen pen = new Pen(focus ? Th.Blue : Th.Border, focus ? 1.6f : 1.1f)) g.DrawPath(pen, p);
            }
            if (focus)  // rarefied blue halo while focused
                using (GraphicsPath p = Th.Round(new RectangleF(0, 0, Width - .5f, Height - .5f), 11))
                using (Pen pen = new Pen(Th.A(Th.Blue, 60), 2)) g.DrawPath(pen, p);

            if (!string.IsNullOrEmpty(Icon))
            {
                // The tile keeps a 10 px margin on every side of the control's height. Height 48
                // gives a 28 px square.
                float sz = Height - 20;
                RectangleF box = new RectangleF(10, 10, sz, sz);
                using (GraphicsPath p = Th.Round(box, 8))
                using (LinearGradientBrush lg = new LinearGradientBrush(box, Color.White, Color.FromArgb(160, 160, 160), 60f))
                    g.FillPath(lg, p);
                // Icon strings longer than two characters get a smaller font factor. On a 28 px
                // tile that is about 5.6 pt instead of about 9.5 pt, so they still fit.
                Th.Text(g, Icon, Th.F(sz * (Icon.Length > 2 ? 0.2f : 0.34f), FontStyle.Bold),
                    Color.FromArgb(10, 10, 10), box, StringAlignment.Center, StringAlignment.Center);
            }
        }
    }

    // ------------------------------------------------------------------
    // Flat toggle
    // ------------------------------------------------------------------
    internal class FToggle : FControl
    {
        /// <summary>
        /// Raised on every assignment to Checked, including clicks and assignments of the current
        /// value.
        /// </summary>
        public event EventHandler CheckedChanged;
        private bool on;
        public bool Checked
        {
            get { return on; }
            // The timer starts after any set, so the knob eases to the new state even if it was
            // set from code.
            set { on = value; t.Start(); if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty); }
        }
        /// <summary>
        /// Knob position from 0 (off) to 1 (on), eased toward on by the timer.
        /// </summary>
        private float pos;
        private readonly Timer t = new Timer { Interval = 15 };

        public FToggle()
        {
            Cursor = Cursors.Hand;
            Font = Th.F(9.5f, FontStyle.Regular);
            // Each tick closes 25% of the remaining gap, and the value snaps and stops once within
            // 0.01.
            t.Tick += (s, e) => { float target = on ? 1f : 0f; pos += (target - pos) * 0.25f; if (Math.Abs(target - pos) < 0.01f) { pos = target; t.Stop(); } Invalidate(); };
        }
        /// <summary>
        /// Clicking flips Checked, which raises CheckedChanged before the base Click event.
        /// </summary>
        protected override void OnClick(EventArgs e) { Audio.Click(); Checked = !Checked; base.OnClick(e); }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            // The 24 px track is centred vertically whatever the control's height.
            float trackY = (Height - 24) / 2f;
            RectangleF track = new RectangleF(1, trackY, 46, 24);
            using (GraphicsPath tp = Th.Round(track, 12))
            {
                // Below 0.01, the track is painted as a flat border colour instead of a gradient.
                if (pos > 0.01f)
                    using (LinearGradientBrush lg = new LinearGradientBrush(track, Th.Lerp(Th.Border, Th.Blue, pos), Th.Lerp(Th.Border, Th.Cyan, pos), 0f)) g.FillPath(lg, tp);
                else using (SolidBrush sb = new SolidBrush(Th.Border)) g.FillPath(sb, tp);
            }
            // The knob's x moves from 4 (off) to 26 (on). With an 18 px diameter it ends at 44,
            // inside the track, which spans 1 to 47.
            float knob = 4 + pos * 22;
            // A shadow ellipse 1 px lower than the knob gives a drop-shadow offset.
            using (SolidBrush sh = new SolidBrush(Color.FromArgb(70, 0, 0, 0))) g.FillEllipse(sh, knob, trackY + 4, 18, 18);
            using (SolidBrush k = new SolidBrush(Th.Lerp(Color.FromArgb(200, 200, 200), Color.FromArgb(10, 10, 10), pos))) g.FillEllipse(k, knob, trackY + 3, 18, 18);
            // The label starts at x = 60, clear of the track, and dims while off.
            Th.Text(g, Text, Font, on ? Th.Txt : Th.Muted, new RectangleF(60, 0, Width - 60, Height), StringAlignment.Near, StringAlignment.Center, true);
        }
    }

    // ------------------------------------------------------------------
    // Progress ring with percentage and sweep
    // ------------------------------------------------------------------
    internal class Ring : FControl
    {
        /// <summary>
        /// Target progress in percent: 100 means a full circle, because the arc sweeps 360 * shown
        /// / 100 degrees.
        /// </summary>
        public float Value;
        public string Sub = "";
        public bool Spinning = true;
        public bool ShowLogo;
        /// <summary>
        /// Displayed progress, eased toward Value by Tick.
        /// </summary>
        private float shown;
        private float spin;

        /// <summary>
        /// Radar beam angle in degrees, 0 at twelve o'clock because drawing subtracts 90.
        /// </summary>
        private float sweep;
        /// <summary>
        /// Locked in AddBlip, Tick and OnPaint, so a blip can be added while another thread
        /// iterates the list.
        /// </summary>
        private readonly System.Collections.Generic.List<Blip> blips = new System.Collections.Generic.List<Blip>();
        private readonly Random rnd = new Random();
        public float Shown { get { return shown; } }

        /// <summary>
        /// A new blip appears under the beam's current angle, at a random 25% to 85% of the board
        /// radius, with full life.
        /// </summary>
        public void AddBlip(Color c) { lock (blips) blips.Add(new Blip { A = sweep, R = 0.25f + (float)rnd.NextDouble() * 0.6f, Life = 1f, C = c }); }

        /// <summary>
        /// Advances one animation frame. The owner must call it repeatedly, since nothing else
        /// moves shown, spin, sweep or blip life.
        /// </summary>
        public void Tick()
        {
            // Closes 8% of the gap per call. Going from 0 to 100, shown reaches 8, then 15.4, and
            // so on.
            shown += (Value - shown) * 0.08f;
            if (Spinning) { spin = (spin + 3.2f) % 360; sweep = (sweep + 2.4f) % 360; }
            lock (blips)
            {
                // Life drops by 0.006 per call, so a blip lasts about 167 ticks before it is
                // removed.
                foreach (Blip b in blips) b.Life -= 0.006f;
                blips.RemoveAll(b => b.Life <= 0f);
            }
            Invalidate();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            // The 40 px reserve leaves room for the spinning arcs, drawn 16 px outside the ring. A
            // 300x260 control gives d = 220.
            float d = Math.Min(Width, Height) - 40;
            RectangleF r = new RectangleF((Width - d) / 2, (Height - d) / 2, d, d);
            float stroke = 14;

            // soft blue bloom behind the ring, fading to transparent
            using (GraphicsPath bp = new GraphicsPath())
            {
                // Inflating by a negative stroke insets the ellipse, so the bloom sits inside the
                // track.
                RectangleF outer = RectangleF.Inflate(r, -stroke, -stroke);
                bp.AddEllipse(outer);
                using (PathGradientBrush pb = new PathGradientBrush(bp))
                {
                    pb.CenterColor = Th.A(Th.Blue, 40);
                    pb.SurroundColors = new[] { Th.A(Th.Blue, 0) };
                    g.FillPath(pb, bp);
                }
            }

            // fine cross-hairs: the analysis board
            RectangleF field = RectangleF.Inflate(r, -stroke - 6, -stroke - 6);
            using (Pen hp = new Pen(Th.A(Th.Cyan, 22)))
            {
                // Three inner circles are inset by 1/8, 2/8 and 3/8 of the field per side. A 180
                // px field gives diameters of 135, 90 and 45.
                for (int i = 1; i <= 3; i++)
                    g.DrawEllipse(hp, RectangleF.Inflate(field, -field.Width * i / 8, -field.Height * i / 8));
                g.DrawLine(hp, field.Left, field.Top + field.Height / 2, field.Right, field.Top + field.Height / 2);
                g.DrawLine(hp, field.Left + field.Width / 2, field.Top, field.Left + field.Width / 2, field.Bottom);
            }

            // radar sweep while scanning: a fading wedge and its leading beam
            if (Spinning)
            {
                // Twenty-eight 2.4° slices, each set 2.2° further back, overlap slightly and form
                // a wedge of about 62° trailing the beam. Alpha falls from 46 to 2 with integer
                // division: 46 - 27*46/28 = 2.
                for (int i = 0; i < 28; i++)
                    using (SolidBrush wb = new SolidBrush(Th.A(Th.Cyan, 46 - i * 46 / 28)))
                        g.FillPie(wb, field.X, field.Y, field.Width, field.Height, (sweep - 90) - i * 2.2f, 2.4f);
                using (Pen beam = new Pen(Th.A(Th.Cyan, 150), 1.5f))
                {
                    // GDI+ angles run clockwise from the +x axis, so subtracting 90 makes sweep 0
                    // point straight up, matching the pie slices.
                    double ang = (sweep - 90) * Math.PI / 180;
                    float cx = field.X + field.Width / 2, cy = field.Y + field.Height / 2;
                    g.DrawLine(beam, cx, cy, cx + (float)Math.Cos(ang) * field.Width / 2, cy + (float)Math.Sin(ang) * field.Height / 2);
                }
            }
            // radar blips: detections dot the board and fade
            lock (blips)
                foreach (Blip b in blips)
                {
                    double ang = (b.A - 90) * Math.PI / 180;
                    float cx = field.X + field.Width / 2 + (float)Math.Cos(ang) * field.Width / 2 * b.R;
                    float cy = field.Y + field.Height / 2 + (float)Math.Sin(ang) * field.Height / 2 * b.R;
                    // The outer ring grows from radius 4 to 14 as life falls from 1 to 0, while
                    // the alpha of both dot and ring fades with life.
                    float rr = 4 + (1 - b.Life) * 10;
                    using (SolidBrush bb = new SolidBrush(Th.A(b.C, (int)(255 * b.Life))))
                        g.FillEllipse(bb, cx - 3.5f, cy - 3.5f, 7, 7);
                    using (Pen ring = new Pen(Th.A(b.C, (int)(160 * b.Life)), 1.5f))
                        g.DrawEllipse(ring, cx - rr, cy - rr, rr * 2, rr * 2);
                }
            // track
            using (Pen track = new Pen(Th.A(Th.Border, 255), stroke)) g.DrawEllipse(track, r);
            // progress arc with a blue glow
            if (shown > 0.3f)
            {
                // Below 0.3%, no arc is drawn, so rounded caps don't leave a dot at the top when
                // progress is near zero.
                using (Pen glow = new Pen(Th.A(Th.Blue, 45), stroke + 10) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    g.DrawArc(glow, r, -90, 360 * shown / 100f);
                using (LinearGradientBrush lg = new LinearGradientBrush(r, Th.Blue, Th.Cyan, 45f))
                using (Pen prog = new Pen(lg, stroke) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    g.DrawArc(prog, r, -90, 360 * shown / 100f);
            }
            // rotating scanning lights
            if (Spinning)
            {
                // Drawn 16 px outside the ring, inside the 20 px margin that d reserves on each
                // side.
                RectangleF outer = RectangleF.Inflate(r, 16, 16);
                using (Pen spinCyan = new Pen(Th.A(Th.Cyan, 140), 2.5f) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    g.DrawArc(spinCyan, outer, spin, 50);
                using (Pen spinBlue = new Pen(Th.A(Th.Blue, 90), 2) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    g.DrawArc(spinBlue, outer, spin + 180, 30);
            }
            // mark in the core: the brand mark, or the percentage
            if (ShowLogo)
            {
                // The logo takes 40% of the ring diameter, centred in the control.
                float m = d * 0.4f;
                Th.DrawLogo(g, new RectangleF((Width - m) / 2, (Height - m) / 2, m, m), 0.7f);
            }
            else
            {
                // The "0" format rounds shown to a whole number, so 99.6 displays as 100% before
                // shown actually reaches Value.
                Th.Text(g, string.Format("{0:0}%", shown), Th.F(34, FontStyle.Bold), Th.Txt,
                    new RectangleF(0, Height / 2 - 40, Width, 56), StringAlignment.Center, StringAlignment.Center);
                Th.Text(g, Sub, Th.F(9.5f, FontStyle.Regular), Th.Muted,
                    new RectangleF(30, Height / 2 + 16, Width - 60, 22), StringAlignment.Center, StringAlignment.Center);
            }
        }

        /// <summary>
        /// A blip's angle A in degrees, radius R as a fraction of the board's half-size, Life from
        /// 1 down to 0, and its colour.
        /// </summary>
        private class Blip { public float A, R, Life; public Color C; }
    }

    // ------------------------------------------------------------------
    // Stat tile
    // ------------------------------------------------------------------
    internal class StatCard : FControl
    {
        public string Title = "", Value = "0", Glyph = "";
        public Color Accent = Th.Blue;
        private float countShown = 0f;

        /// <summary>
        /// Repaints only when the displayed text actually changes.
        /// </summary>
        public void Set(string v) { if (Value != v) { Value = v; Invalidate(); } }
        /// <summary>
        /// Starts a count-up from 0. The owner's Tick calls then animate it and repaint.
        /// </summary>
        public void CountTo(int v) { countTarget = v; countShown = 0; Value = "0"; }
        // Stops at the target with the exact figure, and is cheap once settled.
        public void Tick()
        {
            // A negative countTarget means idle, so a settled tile returns here without
            // repainting.
            if (countTarget < 0) return;
            // The step is 12% of the remaining distance, but never below 0.15, so the count always
            // arrives. Counting to 1000 goes 120, 225.6, and so on.
            countShown += Math.Max(0.15f, (countTarget - countShown) * 0.12f);
            // On arrival, the exact target is shown and countTarget is reset to -1, which ends the
            // animation. CountTo(0) settles on the first tick.
            if (countShown >= countTarget) { countShown = countTarget; Value = countTarget.ToString("N0"); countTarget = -1; }
            else { int n = (int)countShown; Value = n.ToString("N0"); }
            Invalidate();
        }
        /// <summary>
        /// -1 until CountTo gives a target, and again once the count has finished.
        /// </summary>
        private int countTarget = -1;

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; Th.HQ(g);
            // The half-pixel inset keeps the 1 px accent outline on pixel centres.
            RectangleF r = new RectangleF(0.5f, 0.5f, Width - 1.5f, Height - 1.5f);
            using (GraphicsPath p = Th.Round(r, 12))
            {
                using (LinearGradientBrush lg = new LinearGradientBrush(r, Th.A(Th.Card2, 240), Th.A(Th.Card, 240), 90f)) g.FillPath(lg, p);
                using (Pen pen = new Pen(Th.A(Accent, 70))) g.DrawPath(pen, p);
            }
            // left rail
            using (GraphicsPath rail = Th.Round(new RectangleF(0.5f, 14, 4, Height - 28), 2))
            using (SolidBrush b = new SolidBrush(Accent)) g.FillPath(b, rail);
            // glyph bubble
            float bw = 34; RectangleF bub = new RectangleF(Width - bw - 14, (Height - bw) / 2, bw, bw);
            // The glyph sits centred in a 34 px bubble, 14 px from the right edge and vertically
            // centred.
            using (SolidBrush b = new SolidBrush(Th.A(Accent, 38))) g.FillEllipse(b, bub);
            using (Pen pen = new Pen(Th.A(Accent, 120))) g.DrawEllipse(pen, bub);
            Th.Text(g, Glyph, Th.F(12, FontStyle.Bold), Accent, bub, StringAlignment.Center, StringAlignment.Center);
            // value and title
            Th.Text(g, Value, Th.F(20, FontStyle.Bold), Th.Txt, new RectangleF(18, 8, Width - 70, Height * .55f), StringAlignment.Near, StringAlignment.Center);
            // Title sits in the band below the value, from 55% of the height, and shares the
            // value's width, which stops 70 px short of the right edge so it clears the bubble.
            Th.Text(g, Title, Th.F(9, FontStyle.Regular), Th.Muted, new RectangleF(18, Height * .55f, Width - 70, Height * .38f), StringAlignment.Near, StringAlignment.Near);
        }
    }
}
