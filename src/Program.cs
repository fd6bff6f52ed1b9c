/*
 * Enables visual styles and default text rendering, then runs MainForm as the application's main
 * window.
 */
using System;
using System.Windows.Forms;

namespace WeldaZa {
  internal static class Program {
    [STAThread]
    static void Main() {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new MainForm());
    }
  }
}
