using System.Drawing;
using System.Windows.Forms;

namespace FenvaVia
{
    /// <summary>
    /// A text box whose text stands over the window: its background stays transparent whatever
    /// BackColor it is given, and its text is drawn line by line in ForeColor.
    /// </summary>
    public class TransparentBox : TextBox
    {
        public TransparentBox()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
            base.BackColor = Color.Transparent;
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set { }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.ForeColor,
                TextFormatFlags.WordBreak);
        }
    }
}
