using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WeldaZa
{
    // Pencere yardımcıları: dwmapi/user32/uxtheme çağrıları ve başlıktan sürükleme
    internal static class Win
    {
        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        [DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
        static extern int SetWindowTheme(IntPtr hWnd, string appName, string idList);

        // kaydırma çubuklarına koyu Explorer teması
        public static void DarkScroll(Control c)
        {
            Action apply = () => { try { SetWindowTheme(c.Handle, "DarkMode_Explorer", null); } catch { } };
            if (c.IsHandleCreated) apply();
            c.HandleCreated += (s, e) => apply();
        }

        // sol tuşla sürükleyince formu taşır (yönetilen kod, Mono'da da çalışır)
        public static void Drag(Control c)
        {
            Point start = Point.Empty;
            c.MouseDown += (s, e) => { if (e.Button == MouseButtons.Left) start = e.Location; };
            c.MouseMove += (s, e) =>
            {
                Form f = c.FindForm();
                if (e.Button == MouseButtons.Left && f != null)
                    f.Location = new Point(f.Left + e.X - start.X, f.Top + e.Y - start.Y);
            };
        }
    }
}
