/*
 * Rescales a form laid out for a 1920x1080 screen to the primary screen's resolution. The static
 * constructor computes the width and height ratios once, and chResolution applies them to the form
 * and to each of its direct child controls; controls nested inside containers are not visited.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace BrabeVia
{
    class Tools
    {
        private static double sw;
        private static double sh;
        private static double sizeX;
        private static double sizeY;
        static Tools()
        {
            sw = Screen.PrimaryScreen.Bounds.Width;
            sh = Screen.PrimaryScreen.Bounds.Height;
            // The ratios are relative to 1920x1080. For example, a 1280x720 screen gives 0.667 for
            // both, so a 900-pixel-wide form becomes 600 wide.
            sizeX = sw / 1920.0;
            sizeY = sh / 1080.0;
            MessageBox.Show(sw.ToString()+"  "+sh.ToString());
        }
        public static void chResolution(Form p)
        {
            p.Width = Convert.ToInt32(Convert.ToDouble(p.Width) * sizeX);
            p.Height = Convert.ToInt32(Convert.ToDouble(p.Height) * sizeY);
            foreach (Control c in p.Controls) 
            {
                c.Top = Convert.ToInt32(Convert.ToDouble(c.Top) * sizeY);
                c.Left = Convert.ToInt32(Convert.ToDouble(c.Left) * sizeX);
                if (c is Label || c is TextBox || c is ComboBox)
                {
                    // The font uses the smaller ratio so text fits both directions, and the height
                    // of these controls is not scaled here.
                    c.Font = new Font(c.Font.FontFamily, c.Font.SizeInPoints * Convert.ToSingle(Math.Min(sizeX, sizeY)));
                    if(!(c is Label))
                        c.Width = Convert.ToInt32(Convert.ToDouble(c.Width) * sizeX);
                }
                else
                {
                    c.Width = Convert.ToInt32(Convert.ToDouble(c.Width) * sizeX);
                    c.Height = Convert.ToInt32(Convert.ToDouble(c.Height) * sizeY);
                }
            }

        }
    }
}
