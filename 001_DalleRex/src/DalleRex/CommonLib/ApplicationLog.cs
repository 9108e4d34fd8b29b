/*
 * Queues timestamped log entries from any thread and writes them on a background thread to one
 * text file per day, deleting the oldest files beyond a set count. Message adds each entry to a
 * shared list under that list's lock, runs Init on first use to fix the directory and file name
 * and start a directory watcher, and starts a worker thread if none is running. The worker drains
 * the list through Log, which raises NewMessageArrived, switches to a new file when the date
 * changes, opens the file through Open under the static writer lock and appends one line. When the
 * list is empty the worker closes the file, releases the lock and clears its thread field, so the
 * next Message starts a new worker.
 */
using System;
using System.Threading;
using System.Collections;
using System.IO;

namespace DalleRex.CommonLib
{
	public class ApplicationLog
	{
		// define a static so that this method can be used before intialising
		static ApplicationLog m_Log = new ApplicationLog();
		
		/// <summary>
		/// The writer lock is taken in Open and released only where the file is closed, so it stays
		/// held for a whole batch of writes; MessageList takes the reader lock on the same object.
		/// </summary>
		public static ReaderWriterLock LogFileLock = new ReaderWriterLock();

		const string m_strExt            = "log";
		const string m_strFilter         = "*.log";
		const string m_strConfigSection  = "Application Log";
		const string m_strConfigLocation = "Loctation";
		/// <summary>
		/// Starts with a backslash and has no drive, so on Windows it is rooted at the current
		/// drive until Location is set.
		/// </summary>
		string       m_strLocation       = "\\Valmebex\\Log";
		string       m_strFile           = "";
		/// <summary>
		/// Pending AppLogMessage entries; also the lock that makes the Init check and the worker
		/// start atomic in Message.
		/// </summary>
		ArrayList    m_Messages          = new ArrayList();
		FileSystemWatcher m_FileWatcher;
		Thread       m_MsgThread;
		TextWriter   m_File;
		DateTime     m_dtFileDate;
		bool         m_Initialised;
		bool         m_ConsoleDump;
		
		/// <summary>
		/// Number of log files kept besides the current one; PurgeFiles deletes the oldest beyond
		/// this.
		/// </summary>
		private int	m_nMaxLogFiles = 5;

		public delegate void NewMessageArrivedDel(string type, System.DateTime time, string message);
		public event NewMessageArrivedDel NewMessageArrived;

		private ApplicationLog() {}
		/// <summary>
		/// Each call builds the file name from today's date, creates the directory if needed and
		/// assigns a new watcher that purges whenever a .log file appears there.
		/// </summary>
		private void Init()
		{
			// original file
			m_dtFileDate = DateTime.Now;
			m_strFile = FileName();

			// check directory
			if (!Directory.Exists(m_strLocation))
			{
				Directory.CreateDirectory(m_strLocation);
			}

			// manage log files	
			m_FileWatcher = new FileSystemWatcher(m_strLocation,m_strFilter);
			m_FileWatcher.Created += new FileSystemEventHandler(m_FileWatcher_Created);
			m_FileWatcher.EnableRaisingEvents = true;

			m_Initialised = true;
		}

		public static ApplicationLog Instance
		{
			get
			{
				return m_Log;
			}
		}
		public bool ConsoleDump
		{
			get {return m_ConsoleDump;}
			set {m_ConsoleDump = value;}
		}
		public string Location
		{
			get
			{
				return m_strLocation;
			}
			// A file already open keeps its old path until the worker or a date change closes it;
			// only the next Open uses the new name.
			set
			{
				m_strLocation = value;
				Init();
				if (ConsoleDump)
				{
					Console.WriteLine("Logging to : " + m_strFile);
				}
			}
		}

		public int MaxLogFiles
		{
			get {return m_nMaxLogFiles;}
			set {m_nMaxLogFiles = value;}
		}

		/// <summary>
		/// Location joined with the culture's long date string of m_dtFileDate, then given the
		/// "log" extension, so the name depends on the current culture.
		/// </summary>
		private string FileName()
		{
			// get a file name
			String strFile = Path.Combine(Location, m_dtFileDate.ToLongDateString());
			return Path.ChangeExtension(strFile, m_strExt);
		}
		private void Open()
		{
			// The writer lock waits up to ten seconds, throws if it times out, and stays held
			// after Open returns until the file is closed on this same worker thread.
			lock (this)
			{
				// open the writer
				LogFileLock.AcquireWriterLock(10 * 1000);
				try
				{
					m_File = new StreamWriter(m_strFile, true);
				}
				catch
				{
					// a file that can't be opened must not keep the lock from the next writer or reader
					LogFileLock.ReleaseWriterLock();
					throw;
				}
			
				// manage log files
				PurgeFiles();
			}
		}
		/// <summary>
		/// Watcher events arrive on a thread-pool thread, so this can run at the same time as the
		/// PurgeFiles call in Open.
		/// </summary>
		private void m_FileWatcher_Created(object sender, FileSystemEventArgs e)
		{
			PurgeFiles();
		}

		/// <summary>
		/// Builds a list of every .log file except the current one, oldest creation time first,
		/// using insertion sort; all errors are swallowed.
		/// </summary>
		private void PurgeFiles()
		{
			try
			{
				// read file and add in order
				ArrayList objLogFiles = new ArrayList();
				bool bInserted;
				foreach (string strFile in Directory.GetFiles(Location, m_strFilter))
				{
					if (string.Compare(strFile, m_strFile) != 0)
					{
						bInserted = false;
						FileInfo objInfo = new FileInfo(strFile);
						for (int j = 0; j < objLogFiles.Count; j++)
						{
							// The strict less-than places a file with an equal creation time after
							// the ones already in the list.
							if (objInfo.CreationTime < ((FileInfo)objLogFiles[j]).CreationTime)
							{
								objLogFiles.Insert(j, objInfo);
								bInserted = true;
								break;
							}
						}
						if (!bInserted)
						{
							objLogFiles.Add(objInfo);
						}
					}
				}

				// delete old ones
				if (objLogFiles.Count > MaxLogFiles)
				{
					// With MaxLogFiles 5 and 7 older files, i runs from 0 to 2 and deletes three,
					// leaving four older files plus the current one.
					for (int i = 0; i <= objLogFiles.Count - MaxLogFiles; i++)
					{
						File.Delete(((FileInfo)objLogFiles[i]).FullName);
					}
				}
			}
			catch {}
		}

		// <summary>
		// Access to the current log file.
		// </summary>
		// <returns>All strings stored in the log file.</returns>
		public ArrayList MessageList(int nTotalMessages)
		{
			// Returns the current file's lines, trimmed to the last nTotalMessages; a negative
			// count keeps every line. If the file is missing, or the reader lock times out, the
			// list is empty; a read error returns the lines read so far.
			ArrayList objList = new ArrayList();

			lock (this)
			{
				TextReader objReader = null;
				try
				{
					if (File.Exists(m_strFile))
					{
						LogFileLock.AcquireReaderLock(10 * 1000);
						objReader = new StreamReader(m_strFile, true);

						string strLine;
						while ((strLine = objReader.ReadLine()) != null)
						{
							objList.Add(strLine);
						}

						// For example, with 10 lines and a count of 3, the first 7 are removed; a
						// count of 0 empties the list.
						while (nTotalMessages >= 0 && objList.Count > nTotalMessages)
						{
							objList.RemoveAt(0);
						}
					}
				}
				catch {}
				finally
				{
					if (objReader != null)
					{
						objReader.Close();
					}
					// Releases only when this thread holds the lock, so a timed-out acquire
					// releases nothing.
					if (LogFileLock.IsReaderLockHeld)
					{
						LogFileLock.ReleaseReaderLock();
					}
				}		
			}

			return objList;
		}

		public void Error(Exception ex)
		{
			try
			{
				String strMsg = ex.Message;
				// TargetSite is null for an exception that was never thrown, so the method line is
				// then left out.
				if (ex.TargetSite != null)
				{
					strMsg = strMsg + "\r\n" + ex.TargetSite.ReflectedType.Name + "." + ex.TargetSite.Name + ";\r\n";
				}
				strMsg = strMsg + ex.Source + "\r\n";
				if (ex.GetType() != null)
				{
					strMsg += ex.GetType().ToString();
				}
				Error(strMsg);
			}
			catch
			{}
		}

		/// <summary>
		/// Write error entry to log.
		/// </summary>
		/// <param name="msg"></param>
		public void Error(string msg)
		{
			Message(DateTime.Now, "Error", msg);
		}

		/// <summary>
		/// Unlike Error(Exception), this overload adds the parent's text and the stack trace, uses
		/// the caller's time and type "EXCEPTION", and lets formatting exceptions reach the caller.
		/// </summary>
		public void Error(DateTime dtTime, Exception ex, object parent)
		{
			// try to get most info as possible
			string strMessage = ex.Message;
			if (parent != null)
			{
				strMessage += " " + parent.ToString();
			}
			strMessage += "\r\n" + ex.TargetSite.ReflectedType.Name + "." + ex.TargetSite.Name + ";\r\n";
			strMessage += ex.Source + "\r\n";
			strMessage += ex.GetType().ToString() + "\r\n";
			strMessage += ex.StackTrace;
			Message(dtTime, "EXCEPTION", strMessage);
		}

		public void Message(DateTime dtTime, string strType, string strMessage)
		{
			lock (m_Messages)
			{
				if (!m_Initialised)
				{
					Init();
				}
				m_Messages.Add(new AppLogMessage(dtTime, strType, strMessage));

				// clear away async
				if (m_MsgThread == null)
				{
					m_MsgThread = new Thread(new ThreadStart(ProcessMessageProc));
					m_MsgThread.Start();
				}
			}
		}

		private void ProcessMessageProc()
		{
			// Ends once the list is empty; an entry added after that starts a new worker, because
			// Message sees the thread field cleared.
			while (m_Messages.Count > 0)
			{
				Object objMessage;
				lock (m_Messages)
				{
					objMessage = m_Messages[0];
					m_Messages.RemoveAt(0);
				}
				if (objMessage is AppLogMessage)
				{
					Log((AppLogMessage)objMessage);
				}
			}

			lock (m_MsgThread)
			{
				// the thread seems to stay alive, so once we're don't finished processing,
				// close the file for the time being; it is not open if it could not be opened
				if (m_File != null)
				{
					m_File.Close();
					// ReaderWriterLock is bound to the thread that took it, so the worker that
					// opened the file must release the lock.
					LogFileLock.ReleaseWriterLock();
					m_File = null;
				}

				m_MsgThread = null;
			}
		}


		private void Log(AppLogMessage msg)
		{
			try
			{
				// notify events
				if (NewMessageArrived != null)
				{
					// Subscribers run on the worker thread, before the line is written.
					NewMessageArrived(msg.Type, msg.Time, msg.Message);
				}
				// if there is a new day reset name
				if (m_dtFileDate.Date != DateTime.Now.Date)
				{
					if (m_File != null)
					{
						m_File.Close();
						LogFileLock.ReleaseWriterLock();
						m_File = null;
					}
					m_dtFileDate = DateTime.Now;
					m_strFile = FileName();
				}

				if (m_File == null)
				{
					Open();
				}
				String strMsg = msg.ToString();
				m_File.WriteLine(strMsg);
				if (ConsoleDump)
				{
					Console.WriteLine(strMsg);
				}
			}
			catch (Exception ex)
			{
				// a message about the log's own failure would fail in turn, so it goes to the debug error file
				Valmebex.Utilities.ErrorLogger.LogError(ex.Message);
			}
		}

		class AppLogMessage
		{
			string m_strType = ""; 
			string m_Message = ""; 
			DateTime m_dtTime;
			public AppLogMessage(DateTime time, string type, string msg)
			{
				m_dtTime = time;
				m_strType = type;
				m_Message = msg;
			}
			public DateTime Time
			{
				get {return m_dtTime;}
			}
			public string Type
			{
				get {return m_strType;}
			}
			public string Message
			{
				get {return m_Message;}
			}
			/// <summary>
			/// Tab-separated time, type and message, with the type column left out when the type is
			/// empty; Time uses the current culture's format.
			/// </summary>
			public override string ToString()
			{
				if (Type.Length == 0)
				{
					return string.Format("{0}\t{1}", Time.ToString(), Message);
				}
				else
				{
					return string.Format("{0}\t{1}\t{2}", Time.ToString(), Type, Message);
				}
			}
		}
	}
}
