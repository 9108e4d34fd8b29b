/*
 * Reports whether a particular image file sits beside the application's executable; the path is
 * built once when the class is first used.
 */
namespace Valmebex.Utilities
{
    using System.IO;

    public class ADSUtilities
	{
		static string m_strADSFilePath = Path.Combine(System.Windows.Forms.Application.StartupPath,  
            "ADSGrayLLC.png");
		
		public static bool IsADSVersion()
		{
			return File.Exists(m_strADSFilePath);
		}

        public static bool IsADSVersion(out string strADSFilePath)
        {
            strADSFilePath = m_strADSFilePath;
            return IsADSVersion();
        }
	}
}
