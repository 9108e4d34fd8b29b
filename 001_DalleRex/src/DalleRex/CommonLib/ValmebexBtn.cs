/*
 * A PictureBox that acts as a button by swapping its Image on mouse events: the over image on
 * enter or hover, the down image on press, and the up image on release or leave. An image that has
 * not been set leaves the box blank for that state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Valmebex.GDI;

namespace DalleRex.CommonLib
{
  /// <summary>
  /// Custom push button class.
  /// </summary>
  public class ValmebexBtn : PictureBox
  {
    #region Constructors
    public ValmebexBtn()
    {
    }
    #endregion
    
    #region Public Properties

    public Image MouseDownImage
    {
      get { return m_imgMouseDown; }
      set { m_imgMouseDown = value; }
    }
    
    public Image MouseUpImage
    {
      get { return m_imgMouseUp; }
      set { m_imgMouseUp = value; }
    }
    
    public Image MouseOverImage
    {
      get { return m_imgMouseOver; }
      set { m_imgMouseOver = value; }
    }
    #endregion

    #region Private Data Members
    private Image m_imgMouseDown;
    private Image m_imgMouseOver;
    private Image m_imgMouseUp;
    #endregion

    #region Event overrides

    protected override void OnMouseDown(MouseEventArgs e)
    {
      Image = MouseDownImage;
      base.OnMouseDown (e);
    }

    protected override void OnMouseHover(EventArgs e)
    {
      Image = MouseOverImage;
      base.OnMouseHover (e);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      Image = MouseOverImage;
      base.OnMouseEnter (e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      Image = MouseUpImage;
      base.OnMouseLeave (e);
    }

    /// <summary>
    /// Shows the up image even while the pointer is still over the control; the over image returns
    /// only on the next enter or hover.
    /// </summary>
    protected override void OnMouseUp(MouseEventArgs e)
    {
      Image = MouseUpImage;
      base.OnMouseUp (e);
    }

    #endregion

  }
}
