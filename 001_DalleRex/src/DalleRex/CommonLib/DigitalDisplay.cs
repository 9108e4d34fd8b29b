using System;
using System.Drawing;

namespace DalleRex.CommonLib
{
    /// <summary>
    /// One seven-segment digit, or a colon, of DigitalTimerCtrl: drawn inside the cell that CalculateAllParameters
    /// gives it, lit segments in PenColor and unlit ones in the DimPen colour.
    /// </summary>
    public class DigitalDisplay
    {
        // Lit segments of 0..9, bit 0..6 = top, top right, bottom right, bottom, bottom left, top left, middle
        private static readonly byte[] DigitSegments = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };

        private readonly Rectangle[] m_Segments = new Rectangle[7];
        private readonly Rectangle[] m_Dots = new Rectangle[2];
        private Color m_DimColor = Color.Black;

        public DigitalDisplay()
        {
            PenColor = Color.GreenYellow;
        }

        /// <summary>
        /// The colour of unlit segments
        /// </summary>
        public Color DimPen
        {
            set { m_DimColor = value; }
        }

        /// <summary>
        /// The colour of lit segments
        /// </summary>
        public Color PenColor { get; set; }

        /// <summary>
        /// Places the segments and the colon's dots in the cell
        /// </summary>
        public void CalculateAllParameters(Rectangle rect)
        {
            int stroke = Math.Max(1, Math.Min(rect.Width, rect.Height) / 8);
            int half = rect.Height / 2;
            int upright = Math.Max(1, half - stroke - stroke / 2);
            m_Segments[0] = new Rectangle(rect.Left + stroke, rect.Top, rect.Width - 2 * stroke, stroke);
            m_Segments[1] = new Rectangle(rect.Right - stroke, rect.Top + stroke, stroke, upright);
            m_Segments[2] = new Rectangle(rect.Right - stroke, rect.Top + half + stroke / 2, stroke, upright);
            m_Segments[3] = new Rectangle(rect.Left + stroke, rect.Bottom - stroke, rect.Width - 2 * stroke, stroke);
            m_Segments[4] = new Rectangle(rect.Left, rect.Top + half + stroke / 2, stroke, upright);
            m_Segments[5] = new Rectangle(rect.Left, rect.Top + stroke, stroke, upright);
            m_Segments[6] = new Rectangle(rect.Left + stroke, rect.Top + half - stroke / 2, rect.Width - 2 * stroke, stroke);

            int dot = Math.Max(1, Math.Min(rect.Width, 2 * stroke));
            int x = rect.Left + (rect.Width - dot) / 2;
            m_Dots[0] = new Rectangle(x, rect.Top + rect.Height / 3 - dot / 2, dot, dot);
            m_Dots[1] = new Rectangle(x, rect.Top + 2 * rect.Height / 3 - dot / 2, dot, dot);
        }

        /// <summary>
        /// Draws the digit 0..9
        /// </summary>
        public void Draw(int digit, Graphics g)
        {
            byte lit = DigitSegments[digit];
            using (SolidBrush on = new SolidBrush(PenColor))
            using (SolidBrush off = new SolidBrush(m_DimColor))
            {
                for (int i = 0; i < m_Segments.Length; i++)
                {
                    g.FillRectangle((lit & (1 << i)) != 0 ? on : off, m_Segments[i]);
                }
            }
        }

        /// <summary>
        /// Draws the colon lit, or unlit while blink is false; nothing before the control has its Graphics
        /// </summary>
        public void DrawColon(Graphics g, ColonType type, bool blink)
        {
            if (g == null)
            {
                return;
            }
            using (SolidBrush brush = new SolidBrush(blink ? PenColor : m_DimColor))
            {
                foreach (Rectangle dot in m_Dots)
                {
                    if (type == ColonType.Circular)
                    {
                        g.FillEllipse(brush, dot);
                    }
                    else
                    {
                        g.FillRectangle(brush, dot);
                    }
                }
            }
        }
    }
}
