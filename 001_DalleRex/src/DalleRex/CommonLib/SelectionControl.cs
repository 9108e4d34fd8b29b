/*
 * A user control that puts a SelectionBox list on the left and the chosen item's control in the
 * space to its right. Add registers a title and a control with the box. When the box raises
 * OnSelected with a control, that control replaces the one shown and is sized to fill the area
 * beside the list. The properties pass straight through to the SelectionBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib {
	public class SelectionControl : UserControl {
		public SelectionControl() {
			InitializeComponent();
			// The subscription has to follow InitializeComponent, because m_Selector is created
			// there.
			m_Selector.OnSelected += new SelectionBox.ItemSeleted(m_Selector_OnSelected);
		}

		[Category("SelectionBox")]
		public int ItemHeight {
			get { return m_Selector.ItemHeight; }
			set { m_Selector.ItemHeight = value; }
		}
		[Category("SelectionBox")]
		public int ItemWidth {
			get { return m_Selector.Width; }
			set { m_Selector.Width = value; }
		}
		[Category("SelectionBox")]
		public Color BorderInner {
			get { return m_Selector.BorderInner; }
			set { m_Selector.BorderInner = value; }
		}

		[Category("SelectionBox")]
		public Color BorderOuter {
			get { return m_Selector.BorderOuter; }
			set { m_Selector.BorderOuter = value; }
		}

		[Category("SelectionBox")]
		public int SelectedIndex {
			get { return m_Selector.SelectedIndex; }
			set { m_Selector.SelectedIndex = value; }
		}

		[Category("SelectionBox")]
		public Control Selected {
			// A selected item that is not a Control comes back as null.
			get { return m_Selector.Selected as Control; }
			set { m_Selector.Selected = value; }
		}

		[Category("SelectionBox")]
		public int Count {
			get { return m_Selector.Count; }
		}

		public void Add(String title, Control item) {
			m_Selector.Add(title, item);
		}

		void m_Selector_OnSelected(object tag) {
			// Tags that are not controls are ignored, and the current control stays in place.
			if(tag is Control) {
				const int EDGE_SIZE = 5;
				if(m_CurrentControl != null) {
					// The old control is only removed, not disposed, so selecting it again can
					// show it again.
					Controls.Remove(m_CurrentControl);
				}
				m_CurrentControl = (Control)tag;
				m_CurrentControl.Location = new Point(m_Selector.Right+EDGE_SIZE, m_Selector.Top + EDGE_SIZE);
				// With the designer sizes, the width is 435-136-10=289 and the height is
				// 268-10-2=256, and the control sits at (141, 5).
				m_CurrentControl.Size = new Size(Width - m_Selector.Width - EDGE_SIZE*2, m_Selector.Height-EDGE_SIZE*2-2);
				m_CurrentControl.Visible = true;
				Controls.Add(m_CurrentControl);
			}
		}
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectionControl));
			m_Selector = new SelectionBox();
			SuspendLayout();
			m_Selector.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			m_Selector.BackColor = Color.Navy;
			m_Selector.BackgroundImage = (Image)resources.GetObject("m_Selector.BackgroundImage");
			m_Selector.BackgroundImageLayout = ImageLayout.Stretch;
			m_Selector.BorderInner = Color.Navy;
			m_Selector.BorderOuter = Color.SlateGray;
			m_Selector.ItemHeight = 20;
			m_Selector.Location = new Point(0, 0);
			m_Selector.Name = "m_Selector";
			m_Selector.Selected = null;
			m_Selector.SelectedIndex = -1;
			m_Selector.Size = new Size(136, 268);
			m_Selector.TabIndex = 0;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(m_Selector);
			DoubleBuffered = true;
			Name = "SelectionControl";
			Size = new Size(435, 268);
			ResumeLayout(false);
		}

		private Control m_CurrentControl = null;
		private IContainer components = null;
		private SelectionBox m_Selector;
	}
}
