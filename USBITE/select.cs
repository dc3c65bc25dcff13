/*
 * Holds one type code, repaints when it changes, and advances it on each click or double click.
 * Codes step 0, 1, 2, 3, then go to 0 for an icon with isFirst set or to 0xF otherwise; 0xF and
 * any other code go to 0. Painting draws a column of five 10-pixel boxes at the rowTop offsets,
 * below the 15-pixel number label, and fills the box for the current code.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BrabeVia
{
    /// <summary>
    /// 拓樸列中一個從站的類型圖示: 上方為站號, 下方一欄對應gbNetSetup左側的
    /// Drive / IO / HSP / Step / None, 實心方塊為目前類型, 點擊切換到下一種類型
    /// </summary>
    public class select : UserControl
    {
        public Label labNum;
        public bool isFirst = false;
        private int type = 0;
        private static readonly int[] rowTop = { 15, 35, 52, 71, 88 }; // Drive, IO, HSP, Step, None

        public select()
        {
            labNum = new Label();
            labNum.Dock = DockStyle.Top;
            labNum.Height = 15;
            labNum.TextAlign = ContentAlignment.MiddleCenter;
            labNum.Font = new Font(Font.FontFamily, 7F);
            Controls.Add(labNum);
            Click += select_Click;
            DoubleClick += select_Click; // a quick second click steps the type too
        }

        /// <summary>
        /// 0 Drive, 1 IO, 2 HSP, 3 Step, 0xF None, 4 無此站
        /// </summary>
        public int selected
        {
            get { return type; }
            set { type = value; Invalidate(); }
        }

        private void select_Click(object sender, EventArgs e)
        {
            switch (type)
            {
                case 0: selected = 1; break;
                case 1: selected = 2; break;
                case 2: selected = 3; break;
                case 3: selected = isFirst ? 0 : 0xF; break;
                default: selected = 0; break;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Codes 0xF and 4 both fill the fifth box; a code above 4 other than 0xF fills none.
            int row = type == 0xF ? 4 : type;
            for (int i = 0; i < rowTop.Length; i++)
            {
                // DrawRectangle with width 10 covers 11 pixels, so subtracting 11 centres the box
                // horizontally.
                Rectangle box = new Rectangle((Width - 11) / 2, rowTop[i] + 2, 10, 10);
                if (i == row) e.Graphics.FillRectangle(Enabled ? Brushes.RoyalBlue : Brushes.Gray, box);
                e.Graphics.DrawRectangle(Pens.Gray, box);
            }
        }
    }
}
