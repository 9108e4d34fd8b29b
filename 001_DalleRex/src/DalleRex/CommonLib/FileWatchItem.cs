/*
 * Extends FileSystemWatcher to report new files through NewFileArrived, filtering on several
 * patterns separated by semicolons. Filters keeps a single pattern in the base Filter; for more
 * than one it widens Filter to "*.*" and OnChanged then checks each created file's extension
 * itself. ExistingFiles reports files already present, synchronously on the caller's thread, while
 * created files come through OnChanged and are passed through SynchronizingObject when one is set.
 */
using System;
using System.IO;
using System.Threading;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Watches a folder and reports newly created files matching one or more filters.
	/// </summary>
	public class FileWatchItem : FileSystemWatcher
	{
		private object mobjPayload;
		private string mstrFilters = "";

		public event NewFileEvent NewFileArrived;

		public FileWatchItem()
		{
			// DirectoryName is included, so directory creation also raises Created; OnChanged
			// drops those events.
			NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess;
			Created += new FileSystemEventHandler(OnChanged);
			Filter = "*.*";
		}

		public object Payload
		{
			get
			{
				return mobjPayload;
			}
			set
			{
				mobjPayload = value;
			}
		}

		/// <summary>
		/// Raises NewFileArrived for each file already in the watched folder.
		/// </summary>
		public void ExistingFiles()
		{
			DirectoryInfo objDir = new DirectoryInfo(Path);
			// Several filters stand in Filters, with Filter left at the catch-all pattern
			foreach (string strFilter in (mstrFilters != "" ? mstrFilters : Filter).Split(new char[] { ';' }, 100))
			{
				// Each pattern is searched separately, so overlapping patterns such as
				// "*.txt;*.t*" report the same file twice.
				FileInfo[] arFiles = objDir.GetFiles(strFilter);
				foreach (FileInfo objFile in arFiles)
				{
					if (NewFileArrived != null)
					{
						NewFileArrived(this, objFile.FullName);
					}
				}
			}
		}

		/// <summary>
		/// Semicolon separated list of filters.
		/// </summary>
		public string Filters
		{
			get
			{
				return mstrFilters;
			}
			set
			{
				string[] arFilters = value.Split(new char[] { ';' }, 100);
				// "*.log" yields one entry and goes to the base Filter; "*.txt;*.csv" yields two,
				// so the base watcher takes everything and OnChanged narrows it.
				if (arFilters.Length == 1)
				{
					mstrFilters = "";
					Filter = value;
				}
				else
				{
					mstrFilters = value;
					Filter = "*.*";
				}
			}
		}

		public bool Started
		{
			get
			{
				return EnableRaisingEvents;
			}
			set
			{
				EnableRaisingEvents = value;
			}
		}

		private void OnChanged(object source, FileSystemEventArgs e)
		{
			if (NewFileArrived == null)
			{
				return;
			}

			bool bMatch = true;
			string strFilename = e.FullPath;
			FileInfo objInfo = new FileInfo(strFilename);

			// Ignore directories
			if ((objInfo.Attributes & FileAttributes.Directory) > 0)
			{
				return;
			}

			if (mstrFilters != "")
			{
				string[] arFilters = mstrFilters.Split(new char[] { ';' }, 100);
				if (arFilters.Length > 0)
				{
					bMatch = false;
					// Only extensions are compared, after upper-casing both, so "a*.txt" also
					// accepts "b.TXT", and an empty entry such as the tail of "*.txt;" accepts
					// files without an extension.
					string strExtension = System.IO.Path.GetExtension(strFilename).ToUpper();
					string strFilterExtension;
					foreach (string strFilter in arFilters)
					{
						strFilterExtension = System.IO.Path.GetExtension(strFilter).ToUpper();
						if (strFilterExtension == strExtension)
						{
							bMatch = true;
							break;
						}
					}
				}
			}

			if (bMatch)
			{
				MarshallNewFileArrived(this, strFilename);
			}
		}

		private void MarshallNewFileArrived(object aobjSender, string astrFilename)
		{
			if (NewFileArrived != null)
			{
				// Invoke runs RaiseMyEvent synchronously on the synchronizing object's thread,
				// with the sender and path carried in a NewFileState.
				if (SynchronizingObject != null)
				{
					NewFileState objState = new NewFileState(aobjSender, astrFilename);
					SynchronizingObject.Invoke(new WaitCallback(RaiseMyEvent), new object[] { objState });
				}
				else
				{
					NewFileArrived(this, astrFilename);
				}
			}
		}

		private void RaiseMyEvent(object aobjState)
		{
			NewFileState objState = (NewFileState)aobjState;
			if (NewFileArrived != null)
			{
				NewFileArrived(objState.Sender, objState.Filename);
			}
		}

		private class NewFileState
		{
			public object Sender;
			public string Filename;

			public NewFileState(object aobjSender, string astrFilename)
			{
				Sender = aobjSender;
				Filename = astrFilename;
			}
		}
	}
}
