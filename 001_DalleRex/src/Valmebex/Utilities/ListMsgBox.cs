/*
 * A message-list window: text lines are appended to a ListBox under a caption label, the window
 * shows itself whenever a message arrives, and a copy button puts every line on the clipboard.
 * AddMsg can be called from any thread and is marshaled to the window's thread with BeginInvoke.
 * The close button either hides and clears the list for reuse or closes the form, as the
 * constructor's hideOnClose flag decides.
 */
namespace Valmebex.Utilities
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using DalleRex.CommonLib;

	/// <summary>
	/// メッセージ一覧ダイアログです。
	/// </summary>
	public class ListMsgBox : System.Windows.Forms.Form
	{
		#region デリゲート用
		private delegate void delAddMsg(string msg);
		#endregion
		#region Private メンバ変数
		private System.Windows.Forms.ListBox	lstMsg;
		private System.Windows.Forms.Button		button1;
		private DalleRex.CommonLib.DalleRexHeader	pwhImport;

		private bool							m_HideOnClose;
		private System.Windows.Forms.Button m_btnCopy;
		#endregion

		#region Designer で生成されたコード
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないようにしてください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListMsgBox));
			this.lstMsg = new System.Windows.Forms.ListBox();
			this.pwhImport = new DalleRex.CommonLib.DalleRexHeader();
			this.button1 = new System.Windows.Forms.Button();
			this.m_btnCopy = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstMsg
			// 
			this.lstMsg.AccessibleDescription = null;
			this.lstMsg.AccessibleName = null;
			resources.ApplyResources(this.lstMsg, "lstMsg");
			this.lstMsg.BackgroundImage = null;
			this.lstMsg.Font = null;
			this.lstMsg.Name = "lstMsg";
			// 
			// pwhImport
			// 
			this.pwhImport.AccessibleDescription = null;
			this.pwhImport.AccessibleName = null;
			resources.ApplyResources(this.pwhImport, "pwhImport");
			this.pwhImport.BackgroundImage = null;
			this.pwhImport.Font = null;
			this.pwhImport.LabelText = "Import";
			this.pwhImport.Name = "pwhImport";
			this.pwhImport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// button1
			// 
			this.button1.AccessibleDescription = null;
			this.button1.AccessibleName = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.BackgroundImage = null;
			this.button1.Font = null;
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// m_btnCopy
			// 
			this.m_btnCopy.AccessibleDescription = null;
			this.m_btnCopy.AccessibleName = null;
			resources.ApplyResources(this.m_btnCopy, "m_btnCopy");
			this.m_btnCopy.BackgroundImage = null;
			this.m_btnCopy.Font = null;
			this.m_btnCopy.Name = "m_btnCopy";
			this.m_btnCopy.Click += new System.EventHandler(this.m_btnCopy_Click);
			// 
			// ListMsgBox
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.m_btnCopy,
			this.button1,
			this.pwhImport,
			this.lstMsg});
			this.Font = null;
			this.Name = "ListMsgBox";
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="a_arrMessages"></param>
		/// <param name="a_strLabel"></param>
		public ListMsgBox(
			string[] a_arrMessages,
			string a_strLabel):this(false, a_strLabel)
		{
			// Adds the messages as they are, one item each, without the line splitting and blank
			// separator that AddMsg applies.
			this.lstMsg.Items.AddRange(a_arrMessages);
		}

		private object copyLock = new object();
		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="hideOnClose"></param>
		/// <param name="a_strLabel"></param>
		public ListMsgBox(bool hideOnClose, string a_strLabel)
		{
			//
			// Windows Form デザイナ サポートに必要です。
			//
			InitializeComponent();
			this.pwhImport.LabelText	= a_strLabel;
			this.m_HideOnClose			= hideOnClose;

            // Reading Handle creates the native window now, so InvokeRequired and BeginInvoke work
            // for callers on other threads even before the form has been shown.
            IntPtr h = this.Handle; // Controlを完成させる
		}


		/// <summary>
		/// メッセージボックスにテキストを追加
		/// 別スレッドからの呼び出しは BeginInvoke で処理する
		/// </summary>
		/// <param name="msg"></param>
		public void AddMsg(string msg)
		{
			if (this.InvokeRequired)
			{
				delAddMsg evt = new delAddMsg( AddMsgEx );

				// Null takes two routes: from another thread it becomes an empty string and still
				// adds an empty line and a separator, but on the window's own thread it is ignored
				// entirely.
				if (msg == null)
				{
					this.BeginInvoke(evt, new object[] { string.Empty });
				}
				else
				{
					this.BeginInvoke(evt, new object[] { msg });
				}
			}
			else
			{
				if (msg != null) { AddMsgEx(msg); }
			}
		}
		private void AddMsgEx(string msg)
		{
			if (lstMsg != null)
			{
				// Carriage returns become spaces before the split on line feeds, so "a\r\nb"
				// becomes the items "a " and "b", followed by the " " separator item.
				msg = msg.Replace( '\r', ' ' );
				string[] strs = msg.Split(new char[] { '\n' });
				foreach (string s in strs)
				{
					this.lstMsg.Items.Add(s);
				}
				this.lstMsg.Items.Add(" ");
				// The first message after the window was hidden or never shown makes it visible
				// again and raises it above other windows.
				if (!this.Visible)
				{
					this.Visible = true;
					this.BringToFront();
				}
			}
		}

		/// <summary>
		/// Dispose 
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// In hide mode the list is cleared, so the next AddMsg reopens the window showing only
			// new messages.
			if(this.m_HideOnClose)
			{
				this.Visible = false;
				lstMsg.Items.Clear();
			}
			else
			{
				this.Close();
			}
		}

		/// <summary>
		/// List Boxの文字列をコピーする
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_btnCopy_Click(object sender, System.EventArgs e)
		{
			lock (copyLock)
			{
				if (InvokeRequired)
				{
					// The clipboard is set only on the window's thread; a call from another thread
					// re-enters this handler there and blocks until it finishes.
					this.Invoke( new EventHandler( m_btnCopy_Click ), new object[] { sender, e } );
					return;
				}

				string strClipboardString = "";
				foreach (object obj in lstMsg.Items)
				{
					// Every item, the " " separator lines included, is followed by CRLF, so three
					// items give three lines with a trailing CRLF.
					strClipboardString += obj.ToString() + "\r\n";
				}

				Clipboard.SetDataObject(strClipboardString);
			}
		}
	}
}
