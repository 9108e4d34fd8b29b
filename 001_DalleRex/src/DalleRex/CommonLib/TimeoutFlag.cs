using System;
using System.Threading;


namespace DalleRex.CommonLib
{
	/// <summary>
	/// Summary description for TimeoutFlag.
	/// </summary>
	public class TimeoutFlag : IDisposable
	{
		private Timer		mobjTimer;				// System Timer construct
		private long		mlngInterval = 1000;	// Timer interval
		private bool		mbolStarted;			// Timer started flag
		private bool		mbolReached = true;		// Timeout occurred flag




		/// <summary>
		/// Constructor with default of inactive
		/// </summary>
		public TimeoutFlag()
		{
			SetupTimer(-1);			
		}




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="alngInterval">Timeout interval in milliseconds</param>
		public TimeoutFlag(long alngInterval)
		{
			SetupTimer(alngInterval);
			mbolStarted = true;
			mbolReached = false;
		}




		/// <summary>
		/// Get/set the Interval property
		/// </summary>
		public long Interval
		{
			get{return this.mlngInterval;}
			set{this.mlngInterval = value;}
		}




		/// <summary>
		/// Get the result of the timeout
		/// </summary>
		public bool Reached
		{
			get{return mbolReached;}
		}




		/// <summary>
		/// Get/set the started flag
		/// </summary>
		public bool Started
		{
			get{return mbolStarted;}
			set{if (mbolStarted != value)
				{
					mbolReached = false;
					mbolStarted = value;
					SetTimerState(mbolStarted);
				}
			}
		}






		/// <summary>
		/// Dispose of the object forcing a stop_timer
		/// </summary>
		public void Dispose()
		{
			mobjTimer.Dispose();
			mobjTimer = null;
			mbolReached = true;
		}




		/// <summary>
		/// Setup the system timer
		/// </summary>
		/// <param name="alngInterval">Timeout interval in milliseconds</param>
		private void SetupTimer(long alngInterval)
		{
			TimerCallback	objCallback = new TimerCallback(TimerHandler);
			mobjTimer = new Timer(objCallback, null, alngInterval, alngInterval);
		}




		/// <summary>
		/// Start/stop the timer
		/// </summary>
		/// <param name="abolSet">TRUE to start timer.</param>
		private void SetTimerState(bool abolSet)
		{
			// flag == true -> start else stop
			long		lngStart = -1;
			if (abolSet) lngStart = mlngInterval;
			if (mobjTimer != null)
				mobjTimer.Change(lngStart, lngStart); // dueTime, period
		}





		/// <summary>
		/// Timeout handler
		/// </summary>
		/// <param name="stateInfo"></param>
		private void TimerHandler(object stateInfo)
		{
			// stops at the first timeout encountered
			lock(this)
			{
				SetTimerState(false);
				mbolStarted = false;
				mbolReached = true;
			}
		}
	}
}
