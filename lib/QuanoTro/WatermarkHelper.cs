using System.Drawing;
using System.Windows.Forms;

namespace QuanoTro
{
    //znak wodny wersji demo i stopka wydruku
    public static class WatermarkHelper
    {
        /// <summary>
        /// The footer line drawn when WithFotter is on: the program's name and version.
        /// </summary>
        public static string FooterText
        {
            get { return Application.ProductName + " " + Application.ProductVersion; }
        }

        /// <summary>
        /// Repeats a light "DEMO" across the rectangle, step units apart in both directions. The
        /// colour is opaque, as a printer's PostScript has no transparency.
        /// </summary>
        public static void DrawDemoWatermark(Graphics g, Rectangle rect, int step)
        {
            using (Font font = new Font("Arial", 20, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Gainsboro))
            {
                for (int y = rect.Top; y < rect.Bottom; y += step)
                    for (int x = rect.Left; x < rect.Right; x += step)
                        g.DrawString("DEMO", font, brush, x, y);
            }
        }
    }
}
