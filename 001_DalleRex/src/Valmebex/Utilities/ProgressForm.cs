/*
 * A progress dialog with a progress bar, a subtitle, a file-name label, an animation and a cancel
 * button. Callers set the bar maximum through the constructor, MaxItems or ProgressBarMaximum,
 * then advance it with Increment, UpdateNameOfFile or NoOfItems, and Increment closes the form
 * once the bar reaches its maximum. Closing is refused unless m_blnAllowClose is set, which
 * CloseEx does. FormClosing then clears the flag, or raises evtCancel for a refused close. The
 * window position is written to ConfigFile on every close attempt and read back on Load.
 * Increment(string) and CloseEx marshal to the UI thread when called from another thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Summary description for ProgressForm.
	/// </summary>
	public class ProgressForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Raised by the cancel button and by any close attempt that was not allowed.
		/// </summary>
		public event Cancel evtCancel;

		private const int LABEL_GAP   = 2;

		#region Private Properties
		/// <summary>
		/// Source of the status texts that UpdateProcessType puts in the subtitle.
		/// </summary>
		private ResourceManager resourceManager
			= new ResourceManager("DalleRex.CommonLib.Language"
			, Assembly.GetExecutingAssembly());
		
		/// <summary>
		/// Changed by the NoOfItems setter and by UpdateNameOfFile. Increment() moves the bar
		/// without touching this counter.
		/// </summary>
		private int m_intNoOfItems = 1;
		private Label m_lblFileName;
		private System.Windows.Forms.ProgressBar m_objProgressBar;
		private ProcessType m_enProcessType;
		private Label m_lblSubTitle;
		private AnimationCtrl m_animation;
		private AnimationCtrl.AnimationStyle m_AVIStyle = AnimationCtrl.AnimationStyle.CopyFile;
		private Button m_btnCancel;
		private const string FILE_COPY_AVI = "filecopy.avi";
		private bool m_blnAllowClose;
		private TableLayoutPanel tableLayoutPanel1;
		private FlowLayoutPanel flowLayoutPanel1;
		#endregion

		#region Public Properties
		/// <summary>
		/// Make the form to be able to close or not
		/// </summary>
		public bool AllowClose
		{
			get { return m_blnAllowClose; }
			set { m_blnAllowClose = value; }
		}
		
		/// <summary>
		/// Get/set the maximum value of the progress bar
		/// </summary>
		public int ProgressBarMaximum
		{
			get { return m_objProgressBar.Maximum; }
			set { m_objProgressBar.Maximum = value; }
		}

		public int MaxItems
		{
			set { this.m_objProgressBar.Maximum = value; }

		}

		/// <summary>
		/// Get/set the value of the progress bar
		/// </summary>
		public int NoOfItems
		{
			get 
			{ 
				return m_intNoOfItems; 
			}
			set 
			{
				// Only values below Maximum are taken. With Maximum 10, the value 9 updates the
				// bar and 10 is ignored, so this setter never fills the bar or closes the form.
				if (value < m_objProgressBar.Maximum)
				{
					m_intNoOfItems = value;
					this.m_objProgressBar.Value = m_intNoOfItems;
					m_objProgressBar.Invalidate();
					// Blocks the calling thread for 10 ms on every accepted update.
					Thread.Sleep(10);
				}
			}
		}

		public int Value
		{
			get { return NoOfItems; }
			set { NoOfItems = value; }
		}

		/// <summary>
		/// Gets/sets the animation style
		/// </summary>
		public AnimationCtrl.AnimationStyle AnimationStyle
		{
			get { return m_AVIStyle; }
			set { m_AVIStyle = value; }
		}

  /// <summary>
  /// Get/set the title of the dialog box
  /// </summary>
  public string Title
  {
   get { return base.Text; }
   set 
   { 
    if (value != null) 
     base.Text = value; 
   }
  }

		/// <summary>
		/// Show/hide the sub title of the dialog box
		/// </summary>
		public bool SubTitleOnOff
		{
			get { return m_lblSubTitle.Visible; }
			set	{ m_lblSubTitle.Visible = value; }
		}



		/// <summary>
		/// Update the process type description
		/// </summary>
		public string Message
		{
			set 
            { 
                // Changes the label without advancing the counter or the bar.
                UpdateNameOfFile(value, false); 
            }
		}

		private delegate void IncrementDelegate(string msg);
        public void Increment(string msg)
        {
            if (InvokeRequired)
            {
                // Queued with BeginInvoke, so a worker thread returns before the label and the bar
                // change.
                BeginInvoke(new IncrementDelegate(this.Increment), new object[] { msg });
            }
            else
            {
                this.Message = msg;
                Increment();
            }
        }

		public void Increment()
		{
			m_objProgressBar.Increment(1);
			// The ProgressBar clamps Increment at Maximum. With Maximum 3, the third call reaches
			// 3 and closes the form.
			if (m_objProgressBar.Value >= m_objProgressBar.Maximum)
			{
				CloseEx();
			}
		}

		public bool AllowCancel
		{
			get
			{
				return m_btnCancel.Visible;
			}
			set
			{
				m_btnCancel.Visible = value;
			}
		}
		#endregion

		public ProgressForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

		}

		public ProgressForm(int a_intNoOfItems)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// no of items
			//
			m_objProgressBar.Maximum = a_intNoOfItems;
				
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.m_lblSubTitle = new System.Windows.Forms.Label();
            this.m_lblFileName = new System.Windows.Forms.Label();
            this.m_objProgressBar = new System.Windows.Forms.ProgressBar();
            this.m_btnCancel = new System.Windows.Forms.Button();
            this.m_animation = new DalleRex.CommonLib.AnimationCtrl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblSubTitle
            // 
            resources.ApplyResources(this.m_lblSubTitle, "m_lblSubTitle");
            this.m_lblSubTitle.BackColor = System.Drawing.SystemColors.Control;
            this.m_lblSubTitle.Name = "m_lblSubTitle";
            // 
            // m_lblFileName
            // 
            resources.ApplyResources(this.m_lblFileName, "m_lblFileName");
            this.m_lblFileName.BackColor = System.Drawing.SystemColors.Control;
            this.m_lblFileName.Name = "m_lblFileName";
            // 
            // m_objProgressBar
            // 
            resources.ApplyResources(this.m_objProgressBar, "m_objProgressBar");
            this.m_objProgressBar.Name = "m_objProgressBar";
            // 
            // m_btnCancel
            // 
            resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
            // 
            // m_animation
            // 
            this.m_animation.AVIAnimationStyle = DalleRex.CommonLib.AnimationCtrl.AnimationStyle.ExternalFile;
            resources.ApplyResources(this.m_animation, "m_animation");
            this.m_animation.FileName = "";
            this.m_animation.Name = "m_animation";
            this.m_animation.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.m_btnCancel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.m_objProgressBar, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.m_lblSubTitle);
            this.flowLayoutPanel1.Controls.Add(this.m_lblFileName);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // ProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.flowLayoutPanel1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.m_animation);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.ProgressForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressForm_Closing);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region Event Functions
		/// <summary>
		/// Save the position of the dialog before closing
		/// </summary>
		private void ProgressForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Cancels the close unless CloseEx has set the flag. Save runs in both cases.
			if (m_blnAllowClose)
			{
				e.Cancel = false;
			}
			else
			{
				e.Cancel = true;
			}

			Save();
		}

		public void ShowMarquee()
		{
			m_objProgressBar.Style = ProgressBarStyle.Marquee;
		}

		public void HideAnimation()
		{
			m_animation.Visible = false;
		}

		/// <summary>
		/// Update the type of process
		/// </summary>
		/// <param name="a_enProcessType">The type of the process</param>
		/// <param name="a_blnLabelVisible">Show/hide the show type label</param> 
		public void UpdateProcessType(ProcessType a_enProcessType, bool a_blnLabelVisible)
		{
			// While the subtitle is hidden, neither the process type nor the text changes.
			if (m_lblSubTitle.Visible == false)
				return;

			m_enProcessType = a_enProcessType;

			// Any ProcessType without a case below leaves the subtitle unchanged.
			switch (m_enProcessType)
			{
				case ProcessType.Checking : 
					SetTextAndLength(resourceManager.GetString("srChecking"), a_blnLabelVisible);
					break;
				case ProcessType.ClearUp : 
					SetTextAndLength(resourceManager.GetString("srClearUp"), a_blnLabelVisible);
					break;
				case ProcessType.BackUp : 
					SetTextAndLength(resourceManager.GetString("srBackUp"), a_blnLabelVisible);
					break;
				case ProcessType.CreateRestore : 
					SetTextAndLength(resourceManager.GetString("srCreateRestore"), a_blnLabelVisible);
					break;
				case ProcessType.Delete : 
					SetTextAndLength(resourceManager.GetString("srDelete"), a_blnLabelVisible);
					break;
			}
		}

		/// <summary>
		/// Update the filename
		/// </summary>
		/// <param name="a_strFileName">The filename to be setted.</param>
		public void UpdateNameOfFile(string a_strFileName)
		{
			UpdateNameOfFile(a_strFileName, true);
		}

		/// <summary>
		/// Update the filename
		/// </summary>
		/// <param name="a_strFileName">The filename to be setted.</param>
		public void UpdateNameOfFile(string a_strFileName, bool increment)
		{
			if (m_enProcessType != ProcessType.ClearUp || m_enProcessType != default(ProcessType))
			{
				m_lblFileName.Text = a_strFileName;				
			}

            // Advances both the counter and the bar but skips the maximum check in Increment(), so
            // this path never closes the form.
            if (increment)
            {
                m_intNoOfItems++;
                m_objProgressBar.Increment(1);
            }
		}

		/// <summary>
		/// Set text and length of the label.
		/// </summary>
		/// <param name="a_strText">The string to set.</param>
		/// <param name="a_blnLabelVisible">Sets the file name label</param>
		public void SetTextAndLength(string a_strText, bool a_blnLabelVisible)
		{
			m_lblSubTitle.Text = a_strText;
			m_lblFileName.Visible = a_blnLabelVisible;
		}
		#endregion

		#region Private Functions
		/// <summary>
		/// Save the position of the dialog box
		/// </summary>
		private void Save()
		{
			ConfigFile objConfigFile = new ConfigFile();

			// Both coordinates go under the "ProgressDialog" section and are read back in
			// ProgressForm_Load.
			objConfigFile.SetInteger("ProgressDialog", "X", Location.X);
			objConfigFile.SetInteger("ProgressDialog", "Y", Location.Y);
		}

		/// <summary>
		/// Called when the form is loaded
		/// </summary>
		private void ProgressForm_Load(object sender, System.EventArgs e)
		{
			ConfigFile objConfigFile = new ConfigFile();
			Point X = new Point(-1, -1);
														
			// -1 means no stored position, and Y is read only when X is present. A missing Y gives
			// a Y of -1.
			X.X = objConfigFile.GetInteger("ProgressDialog", "X", -1);
			if (X.X != -1)
			{
				X.Y = objConfigFile.GetInteger("ProgressDialog", "Y", -1);
				Location = X;
			}

			// Applied only on Load, so AnimationStyle has to be set before the form is shown.
			m_animation.AVIAnimationStyle = m_AVIStyle;
			m_lblFileName.Text = "";

			m_animation.Play();
		}
		#endregion

		public delegate void Cancel();

		private void m_btnCancel_Click(object sender, EventArgs e)
		{
			if (evtCancel != null)
				evtCancel();

			// Queued with BeginInvoke so the close runs after the click handler returns. By then
			// the flag is set, so FormClosing does not raise evtCancel a second time.
			BeginInvoke(new CloseExDelegate(this.CloseEx));
		}

		private delegate void CloseExDelegate();
		public void CloseEx()
		{
			if (InvokeRequired) 
			{ 
				// Invoke is synchronous, so a worker thread waits here until the form has closed.
				Invoke(new CloseExDelegate(this.CloseEx)); 
			} 
			else 
			{
				// The flag has to be set before Close, or ProgressForm_Closing cancels the close.
				m_blnAllowClose = true;
				this.Close();
			}
		}

        public void ShowDialogEx(Form parent)
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // Shows the form modeless with parent as its owner and returns at once.
            Show(parent);
        }

        private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // FormClosing follows Closing: an allowed close goes ahead and clears the flag here
            if (m_blnAllowClose)
            {
                m_blnAllowClose = false;
            }
            else if (evtCancel != null)
            {
                // The close is refused by ProgressForm_Closing, so the form stays open while
                // listeners are told to cancel.
                evtCancel();
            }
        }
	}
}
