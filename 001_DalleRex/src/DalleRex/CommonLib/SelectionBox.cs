/*
 * A scrollable list control that stacks text items vertically, lets the user pick one with the
 * mouse, and raises OnSelected with the picked item's tag. Each item is a child panel that tracks
 * its own state and paints itself into an offscreen bitmap. An unselected item copies a slice of
 * the box's BackgroundImage, and a selected one gets a gray gradient. Selection is exclusive: the
 * mouse handler, SelectedIndex and Selected all set the chosen item and clear every other one. The
 * box needs a BackgroundImage before it or its items paint, because both paint methods draw that
 * image and DrawImage throws on null.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;

namespace DalleRex
{
    namespace CommonLib
    {
        class SelectionBox : System.Windows.Forms.ScrollableControl
        {
            /// <summary>
            /// Handlers receive the Tag object passed to Add, not the item control or its index.
            /// </summary>
            public delegate void ItemSeleted(object tag);
            public event ItemSeleted OnSelected;

            private const int m_BorderWidth = 5;
            #region Private member classes

            /// <summary>
            /// One row of the list; hover and selection are kept in a single state field, so an
            /// item is never focused and selected at the same time.
            /// </summary>
            class SelectionItem : System.Windows.Forms.Panel
            {
                public enum State
                {
                    Normal,
                    Selected,
                    Focused // when user is currently hovering over with mouse
                }

                /// <summary>
                /// Shared by HasFocus and Selected; setting either one to false returns to Normal,
                /// which also clears the other flag.
                /// </summary>
                State m_State = State.Normal;

                public bool HasFocus
                {
                    get
                    {
                        return m_State == State.Focused;
                    }
                    set
                    {
                        if (value)
                            m_State = State.Focused;
                        else
                            m_State = State.Normal;
                    }
                }

                public bool Selected
                {
                    get
                    {
                        return m_State == State.Selected;
                    }
                    set
                    {
                        if (value)
                            m_State = State.Selected;
                        else
                            m_State = State.Normal;
                    }
                }

                public SelectionItem(string name, object tag)
                {
                    this.Text = name;
                    this.Tag = tag;
                    // Hover feedback only; presses are handled by the owning box through
                    // MouseDown.
                    MouseEnter += new EventHandler(SelectionItem_MouseEnter);
                    MouseLeave += new EventHandler(SelectionItem_MouseLeave);
                }

                void SelectionItem_MouseLeave(object sender, EventArgs e)
                {
                    // A selected item keeps its highlight while the mouse passes over it, so only
                    // unselected items switch between Normal and Focused. Refresh paints at once
                    // instead of waiting for the next paint message.
                    if (!this.Selected)
                    {
                        HasFocus = false;
                        this.Invalidate();
                        this.Refresh();
                    }
                }

                void SelectionItem_MouseEnter(object sender, EventArgs e)
                {
                    if (!this.Selected)
                    {
                        HasFocus = true;
                        this.Invalidate();
                        this.Refresh();
                    }
                }

                /// <summary>
                /// Left empty so the background is not erased before OnPaint, which covers the
                /// whole client area itself; erasing first would flicker.
                /// </summary>
                protected override void  OnPaintBackground(PaintEventArgs e)
                {
                }

                protected override void OnPaint(PaintEventArgs e)
                {
                    PaintEx(e);
                }

                public void PaintEx(PaintEventArgs e)
                {
                    // Everything is drawn into this bitmap first and copied to the screen in one
                    // call at the end.
                    Bitmap bmp = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                    Graphics bmp_g = Graphics.FromImage(bmp);

                    // Navy text for the selected item and dark gray for the rest; the Focused
                    // state draws exactly like Normal here.
                    Brush brText = Selected ? new System.Drawing.SolidBrush(Color.Navy) : new System.Drawing.SolidBrush(Color.DarkGray);

                    if (Selected)
                    {                        
                        using (Brush brGradient = new System.Drawing.Drawing2D.LinearGradientBrush(this.ClientRectangle,
                                Color.White, Color.LightGray, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                            bmp_g.FillRectangle(brGradient, this.ClientRectangle);
                    }
                    else
                    {
                        // Copies the parent's BackgroundImage shifted vertically by Parent.Top
                        // minus Top and drawn 50 pixels wider than the parent, so the row shows
                        // the image rather than a flat color.
                        bmp_g.DrawImage(this.Parent.BackgroundImage, 0,
                            this.Parent.Top - this.Top,
                            this.Parent.Width + 50,
                            this.Parent.Height);
                    }

                    StringFormat format = new StringFormat();
                    format.Trimming = StringTrimming.EllipsisCharacter;

                    SizeF textSize = e.Graphics.MeasureString(this.Text, this.Font);
                    // Centers the text: for an item 170 wide and text measuring 60, x is 85 - 30 =
                    // 55.
                    int iTextX = this.Width / 2 - (int)(textSize.Width / 2f);
                    int iTextY = this.Height / 2 - (int)(textSize.Height / 2f);

                    // Text wider than the item gives a negative x, which is pinned to a 5 pixel
                    // left margin so the start of the text stays visible.
                    if(iTextX < 5)
                        iTextX = 5;

                    
                    bmp_g.DrawString(this.Text,
                        this.Font,
                        brText,
                        iTextX, iTextY,
                        format);

                    e.Graphics.DrawImage(bmp, this.ClientRectangle);

                    format.Dispose();
                    brText.Dispose();
                    bmp_g.Dispose();
                    bmp.Dispose();
                }
            }
            #endregion

            #region Properties

            #region ItemHeight editors
            /// <summary>
            /// Row height in pixels that Add uses to place and size new items; changing it does not
            /// move items already added.
            /// </summary>
            int m_ItemHeight = 20;

            public int ItemHeight
            {
                get
                {
                    return m_ItemHeight;
                }

                set
                {
                    m_ItemHeight = value;
                }
            }
            #endregion

            #region BorderInner editors
            SolidBrush m_BorderInner = new SolidBrush(System.Drawing.Color.White);

            public Color BorderInner
            {
                get
                {
                    return m_BorderInner.Color;
                }

                set
                {
                    // The color is held in the brush, so getter and setter share one source;
                    // Refresh repaints synchronously.
                    m_BorderInner.Color = value;
                    this.Invalidate();
                    this.Refresh();
                }
            }
            #endregion

            #region BorderOuter editors
            SolidBrush m_BorderOuter = new SolidBrush(System.Drawing.Color.Gray);

            public Color BorderOuter
            {
                get
                {
                    return m_BorderOuter.Color;
                }

                set
                {
                    m_BorderOuter.Color = value;
                    this.Invalidate();
                    this.Refresh();
                }
            }
            #endregion

            #region Count editors
            public int Count
            {
                get
                {
                    return m_Items.Count;
                }
            }
            #endregion

            #region SelectedIndex property
            /// <summary>
            /// Getter returns the index of the first selected item, or -1 when nothing is selected.
            /// </summary>
            public int SelectedIndex
            {
                get
                {
                    for (int i = 0; i < m_Items.Count; i++)
                    {
                        if (m_Items[i].Selected)
                            return i;
                    }

                    return -1;
                }
                set
                {
                    // Selects the item at value, clears all the others and raises OnSelected once
                    // with its tag. A value out of range, such as -1, clears every item and raises
                    // nothing.
                    for (int i = 0; i < m_Items.Count; i++) {
                        if (i == value)
                        {
                            m_Items[i].Selected = true;

                            if(OnSelected != null)
                                OnSelected(m_Items[i].Tag);
                        }
                        else
                            m_Items[i].Selected = false;
                    }


                }
            }
            #endregion

            #region Selected property
            /// <summary>
            /// Gets and sets the selected SelectionItem control itself, not its tag. The setter
            /// matches by reference, so only an object obtained from this getter selects anything,
            /// and any other value clears the selection.
            /// </summary>
            public object Selected
            {
                get
                {
                    for (int i = 0; i < m_Items.Count; i++)
                    {
                        if (m_Items[i].Selected)
                            return m_Items[i];
                    }

                    return null;
                }
                set
                {
                    for (int i = 0; i < m_Items.Count; i++)
                    {
                        if (m_Items[i] == value)
                        {
                            m_Items[i].Selected = true;

                            if (OnSelected != null)
                                OnSelected(m_Items[i].Tag);
                        }
                        else
                            m_Items[i].Selected = false;
                    }


                }
            }
            #endregion
            #endregion

            /// <summary>
            /// Items in display order; the position in this list is the SelectedIndex value and
            /// decides each item's vertical placement in Add.
            /// </summary>
            List<SelectionItem> m_Items = new List<SelectionItem>();

            #region constructor
            public SelectionBox()
            {
                InitializeComponent();

                // Expand scrollable region
                AutoScroll = true;

                // DOUBLE BUFFER!!!
                this.DoubleBuffered = true;
            }
            #endregion

            #region InitializeComponent
            void InitializeComponent()
            {
                this.SuspendLayout();

                // 
                // m_SelectionBox
                // 
                this.BackColor = System.Drawing.Color.White;
                this.Name = "SelectionBox";
                this.Size = new System.Drawing.Size(180, 263);
                this.ResumeLayout(false);
            }
            #endregion

            protected override void OnPaintBackground(PaintEventArgs e)
            {

            }

            #region OnPaint
            protected override void OnPaint(PaintEventArgs e)
            {
                // Paints the box through an offscreen bitmap like the items do, with
                // BackgroundImage stretched to the client size plus 50 pixels wide and 10 tall.
                Bitmap bmp = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
                Graphics bmp_g = Graphics.FromImage(bmp);

                bmp_g.DrawImage(this.BackgroundImage, 0, 0,
                    this.ClientRectangle.Width + 50,
                    this.ClientRectangle.Height + 10);

                e.Graphics.DrawImage(bmp, 0, 0);

                bmp_g.Dispose();
                bmp.Dispose();
            }
            #endregion

            #region Add
            public void Add(string name, object tag)
            {

                SelectionItem item = new SelectionItem(name, tag);

                item.BackColor = this.BackColor;
                item.Parent = this;
                item.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right;
                item.ForeColor = this.ForeColor;
                int offset = 0;

                if (m_Items.Count == 0)
                    item.Location = new Point(5, 5);
                else
                {
                    // Items stack below a 5 pixel top margin: with ItemHeight 20, the third item
                    // (two already present) gets offset 40 and y = 45. The empty-list branch gives
                    // the same y of 5.
                    offset = m_Items.Count * ItemHeight;

                    item.Location = new Point(5, offset + 5);
                }

                // Leaves 5 pixels on each side; the right anchor keeps that width in step when the
                // box is resized.
                item.Size = new Size(this.Width - 10, ItemHeight);

                m_Items.Add(item);

                // Only MouseDown is hooked, so selection happens on press rather than on release.
                item.MouseDown += new MouseEventHandler(item_MouseDown);

                Invalidate();

                Controls.Add(item);
            }



            /// <summary>
            /// Makes the pressed item the only selected one and forces a repaint so the old
            /// highlight disappears at once. It then raises OnSelected with the item's tag, even
            /// when that item was already selected.
            /// </summary>
            void item_MouseDown(object sender, MouseEventArgs e)
            {
                SelectionItem item = sender as SelectionItem;

                if (item != null)
                {
                    item.Selected = true;

                    foreach (SelectionItem i in m_Items)
                    {
                        if (i != item)
                            i.Selected = false;
                    }

                    Invalidate();
                    Refresh();

                    if (OnSelected != null)
                        OnSelected(item.Tag);
                }
            }
            #endregion

            #region GetBitmap
            /// <summary>
            /// Loads a .bmp embedded in this assembly whose manifest name is the Images resource
            /// prefix plus name. A missing resource yields a null stream, which makes the Bitmap
            /// constructor throw; that and any read error are caught, so callers get null instead
            /// of an exception.
            /// </summary>
            public static Bitmap GetBitmap(string name)
            {
                Assembly executing_assembly = System.Reflection.Assembly.GetExecutingAssembly();
                object obj_bmp;

                try
                {
                    string strResourceName = String.Format("DalleRex.CommonLib.Images.{0}.bmp", name);
                    
                    System.IO.Stream strmResource = executing_assembly.GetManifestResourceStream(strResourceName);

                    obj_bmp = new Bitmap(strmResource);
                }
                catch (Exception)
                {
                    obj_bmp = null;
                }

                if (obj_bmp != null && obj_bmp is Bitmap)
                {
                    Bitmap bmp = (Bitmap)obj_bmp;

                    return bmp;
                }

                return null;
            }
            #endregion
        }
    }
}
