/*
 * Paints a label background as two vertical gradients meeting in the middle, using the system
 * caption colors: ActiveCaption to InactiveCaption in the top half and back again in the bottom
 * half.
 */
using System.Drawing;
using DalleRex.CommonLib;

namespace DalleRex.CommonLib
{
    /// <summary>
    /// Label in Gradient mode
    /// </summary>
    public class LabelEx : System.Windows.Forms.Label
    {
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs a_PEvent)
        {
            try
            {
                // The gradients are laid over the whole label, so a partial repaint of a strip
                // draws that strip's part of the same background.
                Rectangle rect = this.ClientRectangle;

                System.Drawing.Drawing2D.LinearGradientBrush brGradient = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(rect.X,rect.Y), new Point(rect.X,rect.Y + rect.Height / 2), System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ActiveCaption), System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.InactiveCaption));
                a_PEvent.Graphics.FillRectangle(brGradient, rect.X, rect.Y,rect.X + rect.Width, rect.Y  + rect.Height / 2);

                brGradient = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(rect.X,rect.Y + rect.Height / 2 - 1), new Point(rect.X,rect.Y + rect.Height), System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.InactiveCaption), System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ActiveCaption));
                a_PEvent.Graphics.FillRectangle(brGradient, rect.X, rect.Y + rect.Height / 2,rect.X + rect.Width, rect.Y + rect.Height);
            }
            catch
            {
                // Falls back to a flat BackColor fill if creating a brush or filling throws, so
                // the label is still painted.
                a_PEvent.Graphics.FillRectangle(new SolidBrush(this.BackColor), a_PEvent.ClipRectangle);
            }
        }
    }
}
