/*
 * Polls one directory on a timer and reports every file that matches a list of semicolon-separated
 * wildcard patterns through NewFileArrived. Path and Filters must be set before Started becomes
 * true. Setting Started to true creates a System.Threading.Timer whose callback runs HuntFiles
 * under a lock on the instance. HuntFiles lists the matches for each pattern and passes each full
 * path to MarshallFileArrived. That method either Invokes RaiseMyEvent on SynchronizingObject's
 * thread or calls it directly on the timer thread. Every matching file still present is reported
 * again on each tick.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public class FileWatchItemPoll 
	{
		public event NewFileEventPoll NewFileArrived;
    private string mstrFilters= "";
    private string mstrPath= "";
    private object mobjPayload;
    /// <summary>
    /// The period is in milliseconds, so 60000 is one minute. The setter does not touch a running
    /// timer, so a new value takes effect only after Started is set to false and then true again.
    /// </summary>
    private int mintInterval= 60000;
		private bool mbolStarted= false;
    private string[] mstrWilds;
    private ListBox mobjBox;
		private System.Threading.Timer mobjTimer;
    private ISynchronizeInvoke mobjMarshall;
		private DirectoryInfo m_objDir;
    private FileInfo[] m_objFiles = null;

    Valmebex.Utilities.ResourceManagerEx resourceManager = new Valmebex.Utilities.ResourceManagerEx("DalleRex.CommonLib.Language", System.Reflection.Assembly.GetExecutingAssembly());

		public FileWatchItemPoll() {
		}
    
    public void Dispose () {
			Started = false;
    }

    public ListBox Box {
      set {
				mobjBox= value;
			}
		}

    public string Path {
			get {
				return mstrPath;
			}
			set {
				// For an existing folder, both the path and the DirectoryInfo that HuntFiles lists
				// are replaced together.
				if(System.IO.Directory.Exists(value)) {
					mstrPath= value;
					m_objDir= new DirectoryInfo(mstrPath);
				}
				else {
					// If creation throws, mstrPath and m_objDir keep their previous values, and
					// the caller gets a new exception built from the Language.srPathNotFound
					// format and the requested path.
					try {
            // Try to create it.
            m_objDir = Directory.CreateDirectory(value);
            mstrPath= value;
          }
          catch {
						throw new Exception(string.Format(Language.srPathNotFound, value));
					}
        }
      }
		}

    public string Filters {
      get {
        return mstrFilters;
      }
      set {
        mstrFilters= value;
        // For example, "*.txt;*.csv" gives {"*.txt", "*.csv"}. Beyond 100 parts, the last element
        // keeps the remaining text, semicolons included.
        mstrWilds= value.Split(new char[]{';'}, 100);
      }
    }

    public int Interval {
      get {
        return mintInterval;
      }
      set {
        mintInterval= value;
      }
    }

    public bool Started {
      get {
        return mbolStarted;
      }
      set {
        try {
          // Only a real change acts, so setting true twice never creates a second timer.
          if(mbolStarted != value) {
            mbolStarted = value;
            if( mbolStarted == true) {
              TimerCallback objTimerCallback= new TimerCallback(TimerHandler);
              // The due time equals the period, so the first scan happens one full interval after
              // start, not immediately.
              mobjTimer= new System.Threading.Timer(objTimerCallback, null, mintInterval, mintInterval);
            }
            else {
              if(mobjTimer != null) {
                mobjTimer.Dispose();
                mobjTimer= null;
              }
            }
          }
        }
        catch(Exception ex) {
          throw new FileWatchItemPollException(string.Format("Started::set error interval {0}", mintInterval), ex);
        }
      }
    }
    
    public object Payload {
      get {
        return mobjPayload;
      }
      set {
        mobjPayload= value;
      }
    }

		public ISynchronizeInvoke SynchronizingObject {
			get {
				return mobjMarshall;
			}
			set {
				mobjMarshall= value;
			}
		}

    public void ExistingFiles () {
    }

    private void HuntFiles () {
			try {
        // With no subscribers, the scan is skipped entirely.
        if(NewFileArrived == null) {
          return;
        }
        if(mstrWilds.Length == 0) {
          throw new FileWatchItemPollException("No wildcard filter patterns have been setup");
        }
        if(mstrPath == "") {
          throw new FileWatchItemPollException("No watch path has been setup");
        }
        foreach(string strWild in mstrWilds) {
          try {
            // GetFiles searches only the top level of the folder. A file that matches two patterns
            // is reported once for each pattern.
            m_objFiles = m_objDir.GetFiles(strWild);
            foreach(FileInfo obj in m_objFiles) {
              MarshallFileArrived(this, obj.FullName);
            }
						GC.Collect();
          }
          catch(Exception ex) {
						throw new FileWatchItemPollException(string.Format("HuntFiles error with filter {0} and path {1}", strWild, mstrPath), ex);
					}
        }
      }
			// HuntFiles runs on a timer thread, where an exception would end the process, so the
			// error goes to the application log and the next tick scans again.
			catch(FileWatchItemPollException ex) {
        ApplicationLog.Instance.Error(ex);
      }
			catch(Exception ex) {
				ApplicationLog.Instance.Error(new FileWatchItemPollException("HuntFiles error", ex));
			}
    }
    
    private void TimerHandler (object stateInfo) {
      // The lock makes the scans run one after another: if a scan outlasts Interval, the next
      // callback waits here instead of scanning at the same time.
      lock(this) {
        HuntFiles();
      }
    }

    /// <summary>
    /// Marshalls the events to the GUI thread, if required
    /// </summary>
		private void MarshallFileArrived(object aobjSender, string astrFilename) {
			FileArrivedState objState = new FileArrivedState(aobjSender, astrFilename);
			if(mobjMarshall != null) {
				// Invoke is synchronous, so the timer thread waits for each handler to finish on
				// the target thread before it reports the next file.
				mobjMarshall.Invoke(new WaitCallback(RaiseMyEvent), new object[]{objState});
			}
			else {
        RaiseMyEvent(objState);
      }
		}

    private void RaiseMyEvent(object aobjState) {
			FileArrivedState objState = (FileArrivedState) aobjState;
			if(NewFileArrived != null) {
				NewFileArrived(objState.Sender, objState.Filename);
			}
		}

    
    /// <summary>
    /// Bundles the sender and the file name into the single object argument that WaitCallback
    /// accepts.
    /// </summary>
    class FileArrivedState {
      public object Sender;
      public string Filename;

      public FileArrivedState(object aobjSender, string astrFilename) {
        Sender= aobjSender;
        Filename= astrFilename;
      }
    }
  }

  public class FileWatchItemPollException: ApplicationException {
    public FileWatchItemPollException(string astrMessage) : base(astrMessage) {
    }

    public FileWatchItemPollException(string astrMessage, Exception ainnerException) : base(astrMessage, ainnerException) {
    }
  }
}
