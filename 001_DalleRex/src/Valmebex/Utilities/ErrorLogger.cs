/*
 * Appends timestamped error messages to a text log when WRITE_TO_DEBUG_FILE is true. LogError
 * first fills in ERROR_LOG_FILENAME from the executing assembly's name if the field is still
 * empty. A caller can therefore set that public field beforehand to choose another path.
 */
using System;
using System.IO;



namespace Valmebex.Utilities
{
    public class ErrorLogger
    {

        public static string ERROR_LOG_FILENAME = "";

        // Debugging Flags

        public static bool WRITE_TO_DEBUG_SCREEN = true;
        public static bool WRITE_TO_DEBUG_FILE   = false;

        public static void LogError(string strMessage)
        {

            // Set the default error log filename

            if (ERROR_LOG_FILENAME.Length == 0)
            {
                // Default name <AssemblyName>ErrorLog.txt, created in the root of drive C

                ERROR_LOG_FILENAME = System.Reflection.Assembly.GetExecutingAssembly().Location;

                // OpenExternAppName.exe

                int iPos = ERROR_LOG_FILENAME.LastIndexOf('.');

                // Example: a Location of D:\Apps\Tool.exe becomes D:\Apps\Tool here, Tool after
                // the next step and c:\ToolErrorLog.txt at the end. With no backslash, LastIndexOf
                // gives -1 and the whole name is kept.
                ERROR_LOG_FILENAME = ERROR_LOG_FILENAME.Substring(0, iPos);

                // Strip the directory part of the path

                iPos               = ERROR_LOG_FILENAME.LastIndexOf("\\");   
                ERROR_LOG_FILENAME = ERROR_LOG_FILENAME.Substring(iPos + 1);

             
                ERROR_LOG_FILENAME =  "c:\\" + ERROR_LOG_FILENAME +  "ErrorLog.txt"; 

            }

            if ( WRITE_TO_DEBUG_FILE )
            {
                // ***************************
                // Write the error to file        

                using (FileStream objFileStream = 
                    File.Open(ERROR_LOG_FILENAME,FileMode.OpenOrCreate,
                    FileAccess.Write,FileShare.None))
                {
                    // OpenOrCreate starts at byte zero, so seeking to the end makes each message
                    // append instead of overwriting earlier ones. FileShare.None makes a
                    // concurrent open of the same file fail.
                    objFileStream.Seek(0, SeekOrigin.End);

                    strMessage = DateTime.Now.ToString() + " - " + strMessage + "\n";

                    byte[] arData = System.Text.Encoding.UTF8.GetBytes(strMessage);

                    objFileStream.Write(arData,0,arData.Length);
                    objFileStream.Close();
                }
            }

        }

        public static void Open()
        { 
        }

        public static void Close()
        {
        }

        public static void WriteLine(string astrBuf) 
        {  
        }

        public static void WriteException(Exception e) 
        {
        }

    }
}
