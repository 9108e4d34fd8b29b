using System;
using System.Windows.Forms;


namespace DalleRex.CommonLib
{
	/// <summary>
	/// Tracks progress, abort state and busy cursor, optionally driving a progress bar.
	/// </summary>
	public class PWProgressBar
	{
		private ProgressBar	mobjBar;			// Progress bar being driven
		private int			mintProgress;		// Progress when no bar is attached
		private bool		mbolAborted;		// Abort requested flag
		private Cursor		mobjSaveCursor;		// Cursor saved while busy




		/// <summary>
		/// Constructor without a progress bar
		/// </summary>
		public PWProgressBar() : this(null)
		{
		}




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aobjBar">Progress bar to drive</param>
		public PWProgressBar(ProgressBar aobjBar)
		{
			mobjBar = aobjBar;
			Init();
		}




		/// <summary>
		/// Set/restore the wait cursor
		/// </summary>
		public bool CursorBusy
		{
			set
			{
				if (value)
				{
					mobjSaveCursor = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
				}
				else if (mobjSaveCursor != null)
				{
					Cursor.Current = mobjSaveCursor;
					mobjSaveCursor = null;
				}
			}
		}




		/// <summary>
		/// Get/set the progress (0 to 100 when a bar is attached)
		/// </summary>
		public int Progress
		{
			get
			{
				if (mobjBar != null)
					return mobjBar.Value;
				return mintProgress;
			}
			set
			{
				if (mobjBar != null)
				{
					if (value >= 0 && value <= 100)
						mobjBar.Value = value;
				}
				else
				{
					mintProgress = value;
				}
			}
		}




		/// <summary>
		/// Get the aborted flag
		/// </summary>
		public bool HasAborted
		{
			get{return mbolAborted;}
		}




		/// <summary>
		/// Get/set the aborted flag
		/// </summary>
		public bool Abort
		{
			get{return mbolAborted;}
			set{mbolAborted = value;}
		}




		/// <summary>
		/// Process pending window messages
		/// </summary>
		public void Service()
		{
			Application.DoEvents();
		}




		/// <summary>
		/// Reset progress and abort state
		/// </summary>
		public void Init()
		{
			mintProgress = 0;
			mbolAborted = false;
			if (mobjBar != null)
			{
				mobjBar.Value = 0;
				mobjBar.Maximum = 100;
				mobjBar.Minimum = 0;
			}
		}
	}
}
