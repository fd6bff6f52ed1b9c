using System.Drawing;
using System.Windows.Forms;

namespace WeldaZa
{
    // Kendi çizen kontrollerin tabanı: çift tamponlu, saydam arka plan
    internal class FControl : Control
    {
        public FControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            BackColor = Color.Transparent;
        }
    }
}
