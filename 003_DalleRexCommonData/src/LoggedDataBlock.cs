/*
 * Holds one run of double readings that start at DataStart and are spaced by the owning
 * LoggingFunction's DataInterval, with optional per-reading fill flags and flags for gaps and
 * values. DataFinish is worked out from the reading count and that interval. GetDataUpto,
 * GetDataFrom, GetReadingContaining and Intersect all measure times against the DataStart to
 * DataFinish range, so the owner must be set before any of them is used. Clone and IsEqualTo copy
 * and compare readings and flags, and LoggedDataBlockList gives typed access to a list of blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace DalleRex.CommonData
{
	public class LoggedDataException : ApplicationException
	{
		public LoggedDataException(string strMessage) : base (strMessage)
		{
		}

		public LoggedDataException(string strMessage, Exception innerException) : base(strMessage, innerException)
		{
		}
	}

	public class LDNoDataFoundException : ApplicationException
	{
		/// <summary>
		/// The message puts the error text between the site and the function description: ("S1",
		/// "Level", "no data") gives "S1 no data Level".
		/// </summary>
		public LDNoDataFoundException(string strSiteName, string strLoggingFunctionDesc, 
				string strErrorMessage) : base(String.Format("{0} {1} {2}", strSiteName, strErrorMessage, strLoggingFunctionDesc))
		{
		}

		public LDNoDataFoundException(string strSiteName, string strLoggingFunctionDesc,
				string strErrorMessage, Exception innerException) : 
				base(String.Format("{0} {1} {2}", strSiteName, strErrorMessage, strLoggingFunctionDesc), innerException)
		{
		}
	}


	public class LoggedDataBlock
	{
		public ArrayList		DataReadings = new ArrayList();
		/// <summary>
		/// Either empty or one flag per reading; Clone and IsEqualTo use the flags only when the
		/// two lengths match.
		/// </summary>
		public bool[]           m_bFilled = new bool[0];
		public bool				m_bHasGaps;
		public bool				m_bHasValues;
		protected LoggingFunction m_objOwnerLoggingFunction;

		/// <summary>
		/// Tick zero falls in year 1, which DataFinish treats as an unset start.
		/// </summary>
		public DateTime			DataStart = new DateTime(0);

		protected LoggedDataBlock()
		{
		}

		public LoggedDataBlock(LoggingFunction objOwnerLoggingFunction)
		{
			m_objOwnerLoggingFunction = objOwnerLoggingFunction;
		}

		public override string ToString()
		{
			return GetType().Name + "{" + DataStart.ToString() + " - " + DataFinish.ToString() + " }";
		}

		/// <summary>
		/// The parameter, not this block's owner, becomes the copy's owner. Fill flags are copied
		/// only when they line up with the readings; otherwise the copy gets as many false flags as
		/// this block has.
		/// </summary>
		public LoggedDataBlock Clone(LoggingFunction m_objOwnerLoggingFunction)
		{
			LoggedDataBlock objLDB = new LoggedDataBlock();
			objLDB.m_objOwnerLoggingFunction = m_objOwnerLoggingFunction;
			objLDB.DataStart = new DateTime(DataStart.Ticks);
			objLDB.m_bFilled = new bool[m_bFilled.Length];
			objLDB.DataReadings = new System.Collections.ArrayList(DataReadings.Count);

			int n = 0;
			foreach (double d in DataReadings)
			{
				objLDB.DataReadings.Add(d);
				if (m_bFilled.Length == DataReadings.Count)
				{
					objLDB.m_bFilled[n] = m_bFilled[n];
				}
				n++;
			}

			objLDB.m_bHasGaps = m_bHasGaps;
			objLDB.m_bHasValues = m_bHasValues;
			
			return objLDB;
		}

		public bool IsEqualTo(LoggedDataBlock loggedDataBlock)
		{
			// The owner is not compared, and a null argument throws.
			if (loggedDataBlock.DataStart != DataStart ||
				loggedDataBlock.DataReadings.Count != DataReadings.Count ||
				loggedDataBlock.m_bFilled.Length != m_bFilled.Length ||
				loggedDataBlock.m_bHasValues != m_bHasValues ||
				loggedDataBlock.m_bHasGaps != m_bHasGaps)
			{
				return false;
			}

			int n = 0;
			bool ldbFilledLength = m_bFilled.Length == DataReadings.Count;
			foreach (double d in DataReadings)
			{
				if ((d != loggedDataBlock[n]) ||
					(ldbFilledLength && m_bFilled[n] != loggedDataBlock.m_bFilled[n]))
				{
					return false;
				}
				n++;
			}
			
			return true;
		}
		
		public double this[int index]
		{
			get{
				return (double) DataReadings[index];
			}
		}

		public DateTime DataFinish
		{
			get
			{
				DateTime finish = DataStart;
				if (finish.Year > 1)
				{
					// The finish is the last second covered: 4 readings at 900 s give 3599 s, so a
					// 00:00 start finishes at 00:59:59. No readings leave the finish at the start.
					int seconds = (int)(DataReadings.Count * m_objOwnerLoggingFunction.DataInterval.TotalSeconds) - 1;
					seconds = (DataReadings.Count == 0) ? 0 : seconds;
					finish = finish.AddSeconds(seconds);
				}
				return finish;
			}
		}



		public LoggedDataBlock GetDataUpto(DateTime dateTime)
		{
			return GetData(dateTime, false);
		}

		public LoggedDataBlock GetDataFrom(DateTime dateTime)
		{
			return GetData(dateTime, true);
		}

		private LoggedDataBlock GetData(DateTime dateTime, bool bStartBlock)
		{
			LoggedDataBlock objLDB = null;
			if (dateTime < DataStart || dateTime > DataFinish)
			{
				return objLDB;
			}
			TimeSpan timeSpan = dateTime - DataStart;
			// The index is rounded down. With a 00:00 start, a 900 s interval and 8 readings,
			// 00:40 gives 2, so GetDataFrom takes readings 2 to 7 and starts at 00:40 itself,
			// while GetDataUpto takes readings 0 to 2.
			int offsetIndex = (int)(timeSpan.TotalSeconds / m_objOwnerLoggingFunction.DataInterval.TotalSeconds);
			int count = (bStartBlock) ? DataReadings.Count - offsetIndex : offsetIndex + 1;

			objLDB = new LoggedDataBlock();
			objLDB.DataStart = bStartBlock ? dateTime : DataStart;
			objLDB.m_objOwnerLoggingFunction = m_objOwnerLoggingFunction;
			// GetRange returns a view over this block's list rather than a copy, and the new block
			// carries no fill flags.
			objLDB.DataReadings = DataReadings.GetRange(bStartBlock ? offsetIndex : 0, count) as ArrayList;
			objLDB = (objLDB.DataReadings.Count > 0) ? objLDB : null;
			return objLDB;
		}

		public bool GetReadingContaining(DateTime dateTime, out double d)
		{
			d = 0;
			if (dateTime < DataStart || dateTime > DataFinish)
			{
				return false;
			}

			DateTime ts = new DateTime(DataStart.Ticks);
			DateTime tf = ts + m_objOwnerLoggingFunction.DataInterval;
			foreach (double dr in DataReadings)
			{
				// Both ends are inclusive, so a time on an interval boundary returns the earlier
				// reading.
				if (dateTime >= ts && dateTime <= tf)
				{
					d = dr;
					return true;
				}
				ts = tf;
				tf = ts + m_objOwnerLoggingFunction.DataInterval;
			}
			return false;
		}

		public bool Intersect(LoggedDataBlock objLoggedDataBlock)
		{
			// Endpoints count as overlapping; the third test catches a block that encloses this
			// one.
			return (objLoggedDataBlock.DataStart >= DataStart && 
				objLoggedDataBlock.DataStart <= DataFinish)  ||
				(objLoggedDataBlock.DataFinish >= DataStart && 
				objLoggedDataBlock.DataFinish <= DataFinish) ||
				(objLoggedDataBlock.DataStart <= DataStart && 
				objLoggedDataBlock.DataFinish >= DataFinish);
		}
	}

    class LoggedDataBlockList : ArrayList
    {
		new public LoggedDataBlock						this[int index]
		{
			get{ return (LoggedDataBlock) base[index];}
		}


		public int Add(LoggedDataBlock objLoggedDataBlock)
		{
			return base.Add(objLoggedDataBlock);
		}

		public void Insert(int index, LoggedDataBlock objLoggedDataBlock)
		{
			base.Insert(index, objLoggedDataBlock);
		}

		public void Remove(LoggedDataBlock objLoggedDataBlock)
		{
			base.Remove(objLoggedDataBlock);
		}

		public bool Contains(LoggedDataBlock objLoggedDataBlock)
		{
			return base.Contains(objLoggedDataBlock);
		}
		
    }
}
