/*
 * A small pop-up tip that shows text in a borderless read-only TextBox inside a bordered panel and
 * hides itself after ten seconds. Setting Text resizes the panel to fit and shows it in light
 * yellow; setting Alert keeps the current size and shows it in IndianRed. Both go through Show,
 * which places the tip and restarts the hide timer, so every new message gets the full interval.
 */
namespace Valmebex.Utilities
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// MessageTip
	/// </summary>
	public class MessageTip : System.Windows.Forms.Control
	{
		#region private メンバ
		/// <summary>
		/// TextBoxを保持
		/// </summary>
		private TextBox m_Text	= new TextBox();

		/// <summary>
		/// 消滅な為のタイマー
		/// </summary>
		private Timer m_Timer		= new Timer();
		#endregion

		#region Public メソッド
		/// <summary>
		/// constructor
		/// </summary>
		public MessageTip()
		{
			base.Text			= "";
			// The initial size, which only Text changes afterward; Alert keeps whatever size the
			// last Text left.
			this.Size			= new System.Drawing.Size(300, 80);
			this.Visible		= false;

			this.m_Text.Visible = true;
			this.BackColor		= Color.LightYellow;
			this.m_Text.BackColor = this.BackColor;
			this.m_Text.BorderStyle = BorderStyle.None;
			this.m_Text.Multiline = true;
			this.m_Text.ReadOnly= true;
			this.m_Text.TextAlign = HorizontalAlignment.Center;

			this.Controls.Add(this.m_Text);

			this.Resize	+= new EventHandler(MessageTip_Resize);
			
			// A Windows Forms Timer, so Tick runs on the UI thread; 10000 ms means the tip hides
			// ten seconds after it was last shown.
			this.m_Timer.Interval = 10000;
			this.m_Timer.Tick	+= new EventHandler(m_Timer_Tick);

			// Called once by hand because Size was set before Resize was subscribed; at 300x80
			// this sets the TextBox to 296x76 at (2,2).
			MessageTip_Resize(null, null);
		}

		#region ペイント処理
		/// <summary>
		/// 通常モードのペイント
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics);
		}

		/// <summary>
		/// 共通描画処理 
		/// </summary>
		/// <param name="g"></param>
		private void Draw(Graphics g)
		{
			g.FillRectangle(
				new SolidBrush(Color.LightYellow),
				this.ClientRectangle);

			g.DrawRectangle(
				new Pen(Color.Black),
				0,
				0,
				this.Width - 1,
				this.Height - 1);
		}

		#endregion

		#region プロパティ

		/// <summary>
		/// Msgを表示する.
		/// </summary>
		override public string Text
		{
			get{return base.Text;}
			set
			{
				// An empty string leaves the tip as it is and does not show it; the getter returns
				// base.Text, which this setter does not change.
				if(value.Length > 0)
				{
					// Text is measured with wrapping at 200 pixels wide in the control's font; for
					// example, a 150x30 measurement gives a 170x35 tip, and the resulting Resize
					// makes the TextBox 166x31.
					SizeF size	= this.CreateGraphics().MeasureString(value, this.Font, 200);

					this.m_Text.Text	= value;
					int width			= (int)size.Width + 20;
					int height			= (int)size.Height + 5;
					this.Width			= width;
					this.Height			= height;
					
					this.Show(Color.LightYellow);
				}
			}

		}

		/// <summary>
		/// アラートを行います、赤で表示されます
		/// </summary>
		public string Alert
		{
			set
			{
				this.m_Text.Text = value;
				this.Show(Color.IndianRed);
			}

		}
		#endregion

		/// <summary>
		/// プロパティの表示
		/// 表示した際の色を指定する事ができる。
		/// </summary>
		/// <param name="bkColor"></param>
		private void Show(Color bkColor)
		{
			this.BackColor = bkColor;
			this.m_Text.BackColor = bkColor;
			// The timer is stopped before the start below so that showing a new message restarts
			// the full countdown.
			m_Timer.Stop();

			// 表示場所の決定を自動で行ってくれる
			if(this.Parent != null)
			{
				int x = Cursor.Position.X - this.Parent.Location.X;
				int y = Cursor.Position.Y - this.Parent.Location.Y;

				this.Location	= this.Parent.PointToClient(new Point(x, y));

				// A position that lands left of or above the client origin, or past the parent's
				// Right or Bottom, is replaced by (5,5).
				if(this.Location.X < 0 ||
					this.Location.Y < 0 ||
					this.Location.X > this.Parent.Right ||
					this.Location.Y > this.Parent.Bottom)
				{
					this.Location = new Point(5, 5);
				}
			}
			else
			{
				this.Location	= new Point(5, 5);
			}

			this.Visible = true;
			this.BringToFront();

			this.m_Timer.Start();
			this.Invalidate();
			this.Refresh();
		}
		#endregion

		#region イベント処理
		private void MessageTip_Resize(object sender, System.EventArgs e)
		{
			// Insets the TextBox 2 pixels on each side so it stays inside the one-pixel border
			// that Draw paints.
			this.m_Text.Location = new Point(2,2);
			this.m_Text.Size = new Size(this.Width - 4, this.Height - 4);
		}

		/// <summary>
		/// Timerによる消滅を行う
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_Timer_Tick(object sender, EventArgs e)
		{
			// Hides the tip only while it is visible; stopping the timer keeps it hidden until
			// Show starts the timer again.
			if(this.Visible)
			{
				this.Visible	= false;
				m_Timer.Stop();
			}
		}
		#endregion
	}
}
