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
			uint dwTime       = (objFindData.creationTime_lowDateTime & 0xffff) + ((objFindData.creationTime_highDateTime & 0xffff) << 16);
			dtCreation        = Win32API.GetDateTimeFromTimeT(dwTime);
			dwTime            = (objFindData.lastAccessTime_lowDateTime & 0xffff) + ((objFindData.lastAccessTime_highDateTime & 0xffff) << 16);
			dtLastAccess      = Win32API.GetDateTimeFromTimeT(dwTime);
			dwTime            = (objFindData.lastWriteTime_lowDateTime & 0xffff) + ((objFindData.lastWriteTime_highDateTime & 0xffff) << 16);
			dtLastWrite       = Win32API.GetDateTimeFromTimeT(dwTime);
			dwTime            = (objFindData.nFileSizeLow & 0xffff) + ((objFindData.nFileSizeHigh & 0xffff) << 16);
			FileSize          = dwTime;
			FileName          = objFindData.fileName;
		}
	}
}
