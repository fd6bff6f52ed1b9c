/*
 * Runs a borderless window that moves through four screens: splash, key entry, scan progress and
 * result. NewScreen builds each screen on a fresh panel. A 16 ms timer drives all animation from
 * OnAnim, which reads the fields the current screen filled in and NewScreen clears. StartScan
 * checks the key and consent, builds the scan screen, then starts a background thread that runs
 * the scanner steps in order. That thread publishes curStep and StepFrac for the timer to turn
 * into weighted progress. It then builds and sends the report and hands control back to the UI
 * thread for the result screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WeldaZa
{
    // ANA FORM : focussiz kabuk + baslik cubugu + diro (ekran animasyonu) + ekranlar
    class MainForm : Form
    {
        /// <summary>
        /// W and H are the client size. TB is the title bar height, and every screen panel starts
        /// TB pixels down so it sits below the bar.
        /// </summary>
        const int W = 1100, H = 700, TB = 42;
        const string Discord = "https://discord.gg/EXAMPLE";
        /// <summary>
        /// Fires on the UI thread roughly 60 times a second, and OnAnim runs on each tick.
        /// </summary>
        readonly System.Windows.Forms.Timer anim = new System.Windows.Forms.Timer { Interval = 16 };
        readonly Backdrop root;
        readonly TitleBar title;
        /// <summary>
        /// The only screen panel on root at any time; NewScreen removes and disposes it before
        /// adding the next.
        /// </summary>
        Panel screen;
        /// <summary>
        /// Counts timer ticks; OnAnim takes it modulo 6 and 240 to throttle label updates.
        /// </summary>
        int tick;

        // durum
        bool deepMode = true;
        /// <summary>
        /// The code returned by KeyCheck.Validate, shown on the result screen and passed to the
        /// report and every send.
        /// </summary>
        string scanCode;
        /// <summary>
        /// Filled on the scan thread after all steps finish, and reused by the retry button, so a
        /// retry resends the same text.
        /// </summary>
        string report = "";

        // alanlar (ekranlar arasi paylasilan)
        Splash splash;
        /// <summary>
        /// Set while the splash runs; during that time OnAnim advances nothing else.
        /// </summary>
        BrandHeader brand;
        FInput keyBox;
        FToggle agree;
        Label err;
        ModeCard mDeep, mQuick;
        /// <summary>
        /// Set only by ShowScan; when it is null, OnAnim skips all progress work.
        /// </summary>
        Ring ring;
        Label pctLabel, statusLabel, timeLabel;
        Panel barFill;

        // tarama izleme
        Scanner scanner;
        /// <summary>
        /// Read by the timer and OnFormClosing; true from ShowScan until the result screen is
        /// built.
        /// </summary>
        volatile bool scanning;
        /// <summary>
        /// Index of the step the scan thread is running, read by the timer; it equals the step
        /// count once every step is done.
        /// </summary>
        volatile int curStep;
        /// <summary>
        /// One relative weight per scan step, picked in ShowScan by mode.
        /// </summary>
        float[] weights;
        Stopwatch scanClock;

        /// <summary>
        /// Adds one class-style bit and one extended-style bit to the parameters the window is
        /// created with.
        /// </summary>
        protected override CreateParams CreateParams
        { get { var c = base.CreateParams; c.ClassStyle |= 0x20000; c.ExStyle |= 0x02000000; return c; } }

        public MainForm()
        {
            Text = "WELDAZA • PC Check";
            // With the system frame removed, TitleBar and its own close and minimize buttons take
            // its place.
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new Size(W, H);
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Th.Bg;
            DoubleBuffered = true;
            Font = Th.F(9f, FontStyle.Regular);
            // If the executable's icon can't be read, the default icon stays.
            try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }

            root = new Backdrop { Dock = DockStyle.Fill };
            Controls.Add(root);

            title = new TitleBar { Location = Point.Empty, Width = W };
            // Close sits at the far right and minimize 46 px to its left.
            var closeB = new WinBtn { Close = true, Size = new Size(46, 41), Location = new Point(W - 46, 0) };
            var minB = new WinBtn { Size = new Size(46, 41), Location = new Point(W - 92, 0) };
            closeB.Click += (s, e) => Close();
            minB.Click += (s, e) => WindowState = FormWindowState.Minimized;
            title.Controls.Add(closeB);
            title.Controls.Add(minB);
            root.Controls.Add(title);

            // Audio setup failures are swallowed, so the window still opens without sound.
            try { Audio.Init(); } catch { }

            anim.Tick += (s, e) => OnAnim();
            // The timer starts before the splash is added, so the splash animates from the first
            // tick.
            anim.Start();

            ShowSplash();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // Sets two DWM window attributes with 4-byte integer values. Each call is wrapped
            // separately, so one failing does not skip the other.
            try { int v = 2; Win.DwmSetWindowAttribute(Handle, 33, ref v, 4); } catch { }
            try { int dark = 1; Win.DwmSetWindowAttribute(Handle, 20, ref dark, 4); } catch { }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // During a scan, closing asks first and is cancelled on any answer but Yes.
            if (scanning)
            {
                var r = MessageBox.Show(this,
                    "Tarama devam ediyor. Kapatırsan tarama yarıda kalır.\n\nYine de kapatılsın mı?",
                    "WELDAZA", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (r != DialogResult.Yes) { e.Cancel = true; return; }
            }
            try { Audio.Shutdown(); } catch { }
            base.OnFormClosing(e);
        }

        static void OpenDiscord()
        {
            // Opens the invite link through the shell; any failure is ignored.
            try { Process.Start(new ProcessStartInfo(Discord) { UseShellExecute = true }); } catch { }
        }

        // -------- animasyon --------
        void OnAnim()
        {
            tick++;
            // In the splash phase only the splash advances. Once it reports Done, the start screen
            // replaces it on the same tick.
            if (splash != null)
            {
                splash.Tick();
                if (splash.Done) { splash = null; ShowStart(); }
                return;
            }
            if (brand != null) brand.Tick();
            if (ring != null)
            {
                // LERP
                if (scanning && scanner != null && weights != null)
                {
                    // Finished steps count in full, and the running step counts by its StepFrac
                    // clamped to 0..1. Example in deep mode (total 112), curStep 20, StepFrac 0.5:
                    // done = 40 + 16 × 0.5 = 48, so target = 48 / 112 × 100 ≈ 42.9%.
                    float total = weights.Sum();
                    float done = 0; int step = curStep;
                    for (int i = 0; i < step && i < weights.Length; i++) done += weights[i];
                    if (step < weights.Length) done += weights[step] * Math.Max(0f, Math.Min(1f, scanner.StepFrac));
                    // The cap at 99.5 means only the scan thread's final set brings the ring to
                    // 100. Math.Max keeps the value from moving backwards between samples.
                    float target = Math.Min(99.5f, done / total * 100f);
                    ring.Value = Math.Max(ring.Value, target);
                }
                ring.Tick();
                // Label and bar follow Shown, the ring's displayed value after its own Tick. Shown
                // 50 gives "50%" and 260 px of the 520 px bar.
                if (pctLabel != null) pctLabel.Text = string.Format("{0}%", Math.Floor(ring.Shown));
                if (barFill != null) barFill.Width = (int)(520f * ring.Shown / 100f);
            }
            // Runs only on every sixth tick while scanning.
            if (scanning && tick % 6 == 0 && scanClock != null && timeLabel != null)
            {
                string elapsed = "Geçen süre " + scanClock.Elapsed.ToString(@"mm\:ss");
                float pct = ring != null ? ring.Value : 0;
                if (pct > 4 && pct < 99)
                {
                    // Assumes the rate so far continues: 120 s elapsed at 40% gives 120 × 60 / 40
                    // = 180 s, shown as "~3 dk". Outside 4..99% only the elapsed time is shown.
                    double remain = scanClock.Elapsed.TotalSeconds * (100f - pct) / pct;
                    elapsed += remain < 60 ? "  •  Kalan < 1 dk" : string.Format("  •  Kalan ~{0} dk", Math.Ceiling(remain / 60));
                }
                timeLabel.Text = elapsed;
                // Every 240 ticks the status line moves to the next tip, chosen by (tick / 240)
                // mod Tips.Length.
                if (statusLabel != null && tick % (12 * 20) == 0)
                    statusLabel.Text = Tips[(tick / (12 * 20)) % Tips.Length];
            }
        }

        // -------- yardimcilar --------
        Panel NewScreen()
        {
            // Clears every reference OnAnim drives, so it never touches controls of the disposed
            // screen. Each Show method sets the ones it uses again.
            ring = null; brand = null; pctLabel = null; statusLabel = null; timeLabel = null; barFill = null;
            if (screen != null) { root.Controls.Remove(screen); screen.Dispose(); }
            // Sits under the title bar and fills the rest of the client area.
            screen = new Panel { Location = new Point(0, TB), Size = new Size(W, H - TB), BackColor = Color.Transparent };
            root.Controls.Add(screen);
            return screen;
        }

        /// <summary>
        /// Adds a transparent label with ellipsis to p and returns it so callers can keep it for
        /// updates. UseMnemonic off shows '&amp;' as typed.
        /// </summary>
        static Label Lbl(Control p, string text, Rectangle r, Font f, Color c, ContentAlignment a = ContentAlignment.MiddleCenter)
        {
            var l = new Label { Text = text, Bounds = r, Font = f, ForeColor = c, BackColor = Color.Transparent, TextAlign = a, AutoEllipsis = true, UseMnemonic = false };
            p.Controls.Add(l);
            return l;
        }

        void UI(Action a)
        { try { if (IsHandleCreated && !IsDisposed) BeginInvoke(a); } catch { } }

        static string NewCode()
        {
            // The 32-character alphabet divides 256 evenly, so byte % 32 gives each character
            // exactly eight byte values.
            const string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
            var buf = new byte[1];
            string g() { return new string(Enumerable.Range(0, 4).Select(_ => { rng.GetBytes(buf); return alphabet[buf[0] % alphabet.Length]; }).ToArray()); }
            // Yields "ELD-" plus two groups of four random characters.
            return "ELD-" + g() + "-" + g();
        }

        // -------- 1) SPLASH --------
        void ShowSplash()
        {
            var host = NewScreen();
            title.Status = "";
            splash = new Splash { Location = Point.Empty, Size = host.Size };
            host.Controls.Add(splash);
        }

        // -------- 2) BASLANGIC --------
        void ShowStart()
        {
            var host = NewScreen();
            title.Status = "FiveM PC Check";
            title.Invalidate();

            brand = new BrandHeader { Location = new Point(0, 0), Size = new Size(W, 258), LogoSize = 104 };
            host.Controls.Add(brand);

            const int cardW = 620;
            // Centers the card: (1100 − 620) / 2 = 240.
            int cardX = (W - cardW) / 2;
            var card = new Card { Location = new Point(cardX, 262), Size = new Size(cardW, 368) };
            host.Controls.Add(card);

            Lbl(card, "KEY", new Rectangle(26, 18, 200, 18), Th.F(7.75f, FontStyle.Bold), Th.Muted, ContentAlignment.MiddleLeft);
            keyBox = new FInput { Location = new Point(26, 38), Size = new Size(568, 54), Icon = "KEY", Placeholder = "Yetkiliden aldığın key'i yapıştır" };
            keyBox.Box.Font = Th.F(13f, FontStyle.Bold);
            // Typed keys are upper-cased and capped at 40 characters before KeyCheck sees them.
            keyBox.Box.CharacterCasing = CharacterCasing.Upper;
            keyBox.Box.MaxLength = 40;
            card.Controls.Add(keyBox);

            mDeep = new ModeCard { Title = "Derin tarama", Sub = "Tüm diskler + içerik • 10-30 dk", Selected = deepMode, Location = new Point(26, 106), Size = new Size(278, 62) };
            mQuick = new ModeCard { Title = "Hızlı tarama", Sub = "Önemli klasörler • 2-5 dk", Selected = !deepMode, Location = new Point(316, 106), Size = new Size(278, 62) };
            mDeep.Click += (s, e) => SetMode(true);
            mQuick.Click += (s, e) => SetMode(false);
            card.Controls.Add(mDeep);
            card.Controls.Add(mQuick);

            agree = new FToggle { Location = new Point(26, 178), Size = new Size(568, 40),
                Text = "Taramayı kabul ediyorum. Belgelerin ve fotoğrafların içeriği okunmaz." };
            card.Controls.Add(agree);

            // Starts empty; StartScan fills it with the message of the first check that fails.
            err = Lbl(card, "", new Rectangle(26, 220, 568, 20), Th.F(9f, FontStyle.Bold), Th.Red, ContentAlignment.MiddleCenter);

            var start = new FButton { Text = "TARAMAYI BAŞLAT", Location = new Point(22, 242), Size = new Size(576, 60), Font = Th.F(12f, FontStyle.Bold) };
            start.Click += (s, e) => StartScan();
            card.Controls.Add(start);

            var discord = new FButton { Text = "Discord sunucumuza katıl  ↗", Primary = false, Location = new Point(22, 306), Size = new Size(576, 46), Font = Th.F(9.5f, FontStyle.Bold) };
            discord.Click += (s, e) => OpenDiscord();
            card.Controls.Add(discord);

            // The footer shows only the part of the invite link after its last slash.
            Lbl(host, "v11.0.0  •  WELDAZA  •  discord.gg/" + Discord.Split('/').Last(),
                new Rectangle(0, 634, W, 20), Th.F(8f, FontStyle.Regular), Th.Dim, ContentAlignment.MiddleCenter);

            // Enter in the key box starts the scan like the button, and the key press is
            // suppressed.
            keyBox.Box.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; StartScan(); } };
        }

        void SetMode(bool deep)
        {
            // deepMode is read later by ShowScan and the scan thread. The cards are invalidated to
            // repaint their selected look.
            deepMode = deep;
            mDeep.Selected = deep; mQuick.Selected = !deep;
            mDeep.Invalidate(); mQuick.Invalidate();
        }

        void StartScan()
        {
            string code;
            // The key is checked before consent, so when both fail, err shows the key error.
            string keyError = KeyCheck.Validate(keyBox.Box.Text, out code);
            if (keyError != null) { err.Text = keyError; keyBox.Box.Focus(); return; }
            if (!agree.Checked) { err.Text = "Devam etmek için onay anahtarını aç."; return; }
            scanCode = code;
            // The key is marked used once both checks pass, before any step runs, so aborting the
            // scan doesn't give it back.
            KeyCheck.MarkUsed(code);

            Audio.Play("start", 60);
            // ShowScan runs first so weights, curStep and scanning are set before the thread
            // publishes progress.
            ShowScan();
            // A background thread, so it does not keep the process alive once the window closes.
            var thr = new System.Threading.Thread(ScanThread) { IsBackground = true };
            thr.Start();
        }

        // -------- 3) TARAMA --------
        void ShowScan()
        {
            var host = NewScreen();
            title.Status = "Tarama yapılıyor";
            title.Invalidate();

            // 340 + 420 / 2 = 550 centers the ring in the 1100 px screen.
            ring = new Ring { Location = new Point(340, 6), Size = new Size(420, 420), ShowLogo = true };
            host.Controls.Add(ring);

            pctLabel = Lbl(host, "0%", new Rectangle(0, 424, W, 60), Th.F(34f, FontStyle.Bold), Th.Txt, ContentAlignment.MiddleCenter);
            statusLabel = Lbl(host, Tips[0], new Rectangle(0, 484, W, 24), Th.F(10.5f, FontStyle.Regular), Th.Muted, ContentAlignment.MiddleCenter);

            // 290 + 520 / 2 = 550 centers the bar under the ring.
            var bar = new Panel { Location = new Point(290, 524), Size = new Size(520, 3), BackColor = Th.Border };
            barFill = new Panel { Location = Point.Empty, Size = new Size(0, 3), BackColor = Th.Txt };
            bar.Controls.Add(barFill);
            host.Controls.Add(bar);

            timeLabel = Lbl(host, "Geçen süre 00:00", new Rectangle(0, 538, W, 22), Th.F(8.75f, FontStyle.Regular), Th.Dim, ContentAlignment.MiddleCenter);
            Lbl(host, deepMode ? "DERİN TARAMA" : "HIZLI TARAMA", new Rectangle(0, 590, W, 20), Th.F(7.75f, FontStyle.Bold), Th.Dim, ContentAlignment.MiddleCenter);

            weights = deepMode ? DeepWeights : QuickWeights;
            curStep = 0;
            scanClock = Stopwatch.StartNew();
            // Set last, so the timer sees weights and the clock ready on its first pass.
            scanning = true;
        }

        /// <summary>
        /// Index of the journal step in the steps array and in both weight tables; quick mode skips
        /// it.
        /// </summary>
        const int UsnStep = 13;

        /// <summary>
        /// Lines up one-to-one with the steps in ScanThread. The deep total is 112, so content
        /// analysis alone fills 50/112 of the bar.
        /// </summary>
        static readonly float[] DeepWeights =
            /* sistembilgi,proc,mem,sys,startup,prefetch,bam,ua,shim,mui,exec,recent,recycle,journal,net,browser,defender,eventlog,macros,fivem,fs,rpf,content */
           { 1, 2, 6, 2, 2, 1, 1, 1, 1, 1, 2, 1, 1, 8, 1, 3, 2, 1, 1, 2, 16, 6, 50 };
        /// <summary>
        /// The quick total is 52. The journal weight is 0, matching its skipped step, so progress
        /// does not stall there.
        /// </summary>
        static readonly float[] QuickWeights =
            /* sistembilgi,proc,mem,sys,startup,prefetch,bam,ua,shim,mui,exec,recent,recycle,journal=0,net,browser,defender,eventlog,macros,fivem,fs,rpf,content */
           { 1, 2, 4, 2, 2, 1, 1, 1, 1, 1, 2, 1, 1, 0, 1, 3, 2, 1, 1, 2, 6, 4, 12 };

        static readonly string[] Tips = {
            "Bilgisayarın taranıyor, lütfen bekle",
            "Programı kapatma, tarama yarıda kalır",
            "Key'in bu taramayla birlikte geçersiz olacak",
            "Sonuç otomatik olarak yetkililere iletilir",
        };

        // arka plan thread'inden cagirilir
        void ScanThread()
        {
            // Times the whole run, sending included, for the report and every send.
            var swAll = Stopwatch.StartNew();
            var s = new Scanner(deepMode, null);
            this.scanner = s;
            Action[] steps = {
                s.SystemInfo, s.Processes, s.MemoryScan, s.DriversServices, s.StartupTasks, s.Prefetch,
                s.Bam, s.UserAssist, s.ShimCache, s.MuiCache, s.ExecutionTraces, s.Recent, s.RecycleBin,
                s.UsnJournal, s.Network, s.Browsers, s.Defender, s.EventLogs, s.Macros, s.FiveM,
                s.FileSystem, s.RpfScan, s.ContentAnalysis
            };
            // journal adimi (UsnStep) sadece derin taramada calisir
            for (int i = 0; i < steps.Length; i++)
            {
                if (!deepMode && i == UsnStep) continue;
                // StepFrac is reset before curStep moves, so the timer never reads the new step as done.
                s.StepFrac = 0f; curStep = i;
                var sw = Stopwatch.StartNew();
                // A step that throws is swallowed and the loop goes on.
                try { steps[i](); } catch { }
                // her adimi en az 0.25 sn goster
                if (sw.ElapsedMilliseconds < 250) System.Threading.Thread.Sleep(250 - (int)sw.ElapsedMilliseconds);
                s.StepFrac = 1f;   // LERP target'a tamamla
            }
            // Past the last index, OnAnim counts every weight, so the ring holds at the 99.5 cap
            // until it is set to 100.
            curStep = steps.Length;

            var verdict = s.Verdict();

            // Rapor + gonder : ring hala donuyor
            report = Report.Build(s, scanCode, verdict, swAll.Elapsed.TotalSeconds);
            UI(() => { if (statusLabel != null) statusLabel.Text = "Sonuç gönderiliyor..."; });
            var sendErr = Webhook.Send(s, scanCode, verdict, swAll.Elapsed.TotalSeconds, report);
            // Retries once after 3 s, unless the error is one of the two messages checked here;
            // sendErr then holds the second result.
            if (sendErr != null && sendErr != "Webhook ayarlı değil" && !sendErr.StartsWith("Webhook silinmiş"))
            { System.Threading.Thread.Sleep(3000); sendErr = Webhook.Send(s, scanCode, verdict, swAll.Elapsed.TotalSeconds, report); }

            // 100'e tamamla ve biraz beklet
            UI(() => { if (ring != null) { ring.Value = 100; ring.Spinning = false; } });
            // After the ring is set to 100 and stopped on the UI thread, this pause keeps the full
            // ring visible before the result screen.
            System.Threading.Thread.Sleep(1100);

            double secs = swAll.Elapsed.TotalSeconds;
            // scanning is cleared on the UI thread together with ShowDone, so the close prompt
            // applies until the result screen is up.
            UI(() => { scanning = false; ShowDone(s, verdict, sendErr, secs); });
        }

        // -------- 4) TAMAMLANDI --------
        void ShowDone(Scanner s, string verdict, string sendErr, double secs)
        {
            var host = NewScreen();
            // True only when the last send returned no error.
            bool ok = sendErr == null;
            title.Status = "Tarama tamamlandı";
            title.Invalidate();
            Audio.Play("done", 60);

            brand = new BrandHeader { Location = new Point(0, 0), Size = new Size(W, 262), LogoSize = 104, Sub = "TARAMA TAMAMLANDI" };
            host.Controls.Add(brand);

            Lbl(host, ok ? "Sonucun yetkililere iletildi." : "Sonuç gönderilemedi. Tekrar dene.",
                new Rectangle(0, TB + 224, W, 26), Th.F(11f, FontStyle.Regular), ok ? Th.Muted : Th.Red, ContentAlignment.MiddleCenter);

            const int cardW = 520;
            // (1100 − 520) / 2 = 290.
            int cardX = (W - cardW) / 2;
            var card = new Card { Location = new Point(cardX, TB + 264), Size = new Size(cardW, 128) };
            host.Controls.Add(card);
            Lbl(card, "KULLANILAN KEY", new Rectangle(0, 18, cardW, 18), Th.F(8f, FontStyle.Bold), Th.Muted, ContentAlignment.MiddleCenter);
            Lbl(card, scanCode, new Rectangle(0, TB, cardW, 44), Th.F(17f, FontStyle.Bold), Th.Txt, ContentAlignment.MiddleCenter);
            Lbl(card, "Key artık geçersiz. Bu pencereyi kapatabilirsin.", new Rectangle(0, 92, cardW, 20), Th.F(8.75f, FontStyle.Regular), Th.Dim, ContentAlignment.MiddleCenter);

            const int by = TB + 414;
            var dis = new FButton { Text = "DISCORD  ↗", Primary = false, Location = new Point(cardX - 4, by), Size = new Size(262, 54) };
            dis.Click += (s2, e) => OpenDiscord();
            var close = new FButton { Text = "KAPAT", Location = new Point(cardX + 262, by), Size = new Size(262, 54) };
            close.Click += (s2, e) => Close();
            host.Controls.AddRange(new Control[] { dis, close });

            // Retry is offered for any send failure except the not-configured message.
            if (!ok && sendErr != "Webhook ayarlı değil")
            {
                var retry = new FButton { Text = "TEKRAR GÖNDER", Location = new Point(cardX - 4, by + 64), Size = new Size(528, 50), Tint = Th.Red };
                retry.Click += (s2, e) =>
                {
                    // Disabling the button stops repeated clicks from starting parallel sends.
                    retry.Enabled = false; retry.Text = "GÖNDERİLİYOR...";
                    // The send runs off the UI thread, and its result comes back through UI.
                    // Success leaves the button disabled; failure re-enables it and shows the
                    // error.
                    new System.Threading.Thread(() =>
                    {
                        var r = Webhook.Send(s, scanCode, verdict, secs, report);
                        UI(() =>
                        {
                            if (r == null) retry.Text = "GÖNDERİLDİ ✓";
                            else { retry.Enabled = true; retry.Text = "TEKRAR GÖNDER"; MessageBox.Show(this, "Gönderilemedi: " + r, "WELDAZA"); }
                        });
                    }) { IsBackground = true }.Start();
                };
                host.Controls.Add(retry);
            }
        }
    }
}
