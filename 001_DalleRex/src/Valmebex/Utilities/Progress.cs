/*
 * A fixed tool-window dialog with header and footer text and a progress bar that starts a
 * caller-supplied thread once the form loads, so the work begins only after the dialog exists. The
 * properties forward straight to the child controls. Calls from the worker thread must therefore
 * go through Invoke, because Windows Forms controls belong to the thread that created them.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using DalleRex.CommonLib;

namespace Valmebex.Utilities
{
	public class Progress : System.Windows.Forms.Form
	{

		private System.ComponentModel.IContainer components;
        private PictureBox pictureBox2;
        private PictureBox pictureBox1;
        private ProgressBar progressbar;
        private DalleRexHeader pwhHeader;
        private DalleRexHeader pwhFooter;
        ProgressBarStyle originalStyle = ProgressBarStyle.Continuous;
        /// <summary>
        /// Must be unstarted when passed in; Thread.Start throws if the thread has already been
        /// started.
        /// </summary>
        private Thread mainThread;
        /// <summary>
        /// When non-null it is handed to Thread.Start, which then requires the thread to have been
        /// built with a ParameterizedThreadStart.
        /// </summary>
        private object mainValues;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Progress));
            this.pwhHeader = new DalleRexHeader();
            this.progressbar = new System.Windows.Forms.ProgressBar();
            this.pwhFooter = new DalleRexHeader();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pwhHeader
            // 
            resources.ApplyResources(this.pwhHeader, "pwhHeader");
            this.pwhHeader.LabelText = "";
            this.pwhHeader.Name = "pwhHeader";
            this.pwhHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // progressbar
            // 
            resources.ApplyResources(this.progressbar, "progressbar");
            this.progressbar.Name = "progressbar";
            // 
            // pwhFooter
            // 
            resources.ApplyResources(this.pwhFooter, "pwhFooter");
            this.pwhFooter.LabelText = "";
            this.pwhFooter.Name = "pwhFooter";
            this.pwhFooter.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // pictureBox2
            // 
            resources.ApplyResources(this.pictureBox2, "pictureBox2");
            this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(30)))), ((int)(((byte)(114)))), ((int)(((byte)(178)))));
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // Progress
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.progressbar);
            this.Controls.Add(this.pwhHeader);
            this.Controls.Add(this.pwhFooter);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "Progress";
            this.Load += new System.EventHandler(this.Progress_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

		}

        public string HeaderText
        {
            get
            {
                return pwhHeader.LabelText;
            }
            set
            {
                // Two leading spaces indent the header text, and the getter returns the text with
                // those spaces included.
                pwhHeader.LabelText = "  " + value;
            }
        }

        public string FooterText
        {
            get
            {
                return pwhFooter.LabelText;
            }
            set
            {
                pwhFooter.LabelText = value;
            }
        }

        public int Min
        {
            get
            {
                return progressbar.Minimum;
            }
            set
            {
                progressbar.Minimum = value;
            }
        }

        public int Max
        {
            get
            {
                return progressbar.Maximum;
            }
            set
            {
                progressbar.Maximum = value;
            }
        }

        public int Value
        {
            get
            {
                return progressbar.Value;
            }
            set
            {
                // Must lie between Min and Max, or ProgressBar throws ArgumentOutOfRangeException.
                progressbar.Value = value;
            }
        }

        public bool IsIndeterminate
        {
            get
            {
                return progressbar.Style == ProgressBarStyle.Marquee;
            }
            set
            {
                // Turning marquee off restores the style captured in the constructor.
                progressbar.Style = value ? ProgressBarStyle.Marquee : originalStyle;
            }
        }

        public Progress(Thread thread)
            : this(thread, null)
        {

        }

        public Progress(Thread thread, object values)
        {
            mainValues = values;
            mainThread = thread;
            this.InitializeComponent();
            // Cancel is the dialog result unless something sets another value before the dialog
            // closes.
            this.DialogResult = DialogResult.Cancel;
            // Read after InitializeComponent so that the style applied from the form's resources
            // is the one IsIndeterminate restores.
            originalStyle = this.progressbar.Style;
        }

        private void Progress_Load(Object sender, EventArgs e)
        {
            // Load fires once, on first show, so the thread is started only once.
            if (mainValues == null)
                mainThread.Start();
            else
                mainThread.Start(mainValues);
        }
    }
}
