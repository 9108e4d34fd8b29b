/*
 * Turns a native find-data record into managed values: each timestamp's high and low 32-bit halves
 * are joined into a 64-bit file time and turned into a local DateTime by DateTime.FromFileTime,
 * and the two size halves are joined into one ulong.
 */
using System;
using System.IO;

namespace Valmebex.Win32
{
	public class FindData
	{
		public FileAttributes FileAttributes;
		public System.DateTime dtCreation = new DateTime();
		public System.DateTime dtLastAccess = new DateTime();
		public System.DateTime dtLastWrite = new DateTime();
		public ulong FileSize;
		public string FileName = "";

		public FindData(Win32API.Win32FindData objFindData)
		{
			FileAttributes    = (FileAttributes) objFindData.FileAttributes;
			dtCreation        = DateTime.FromFileTime(((long)objFindData.creationTime_highDateTime << 32) + objFindData.creationTime_lowDateTime);
			dtLastAccess      = DateTime.FromFileTime(((long)objFindData.lastAccessTime_highDateTime << 32) + objFindData.lastAccessTime_lowDateTime);
			dtLastWrite       = DateTime.FromFileTime(((long)objFindData.lastWriteTime_highDateTime << 32) + objFindData.lastWriteTime_lowDateTime);
			// With a high part of 1 and a low part of 5, the size is 4294967296 + 5 = 4294967301.
			FileSize          = ((ulong)objFindData.nFileSizeHigh << 32) + objFindData.nFileSizeLow;
			FileName          = objFindData.fileName;
		}
	}
}
