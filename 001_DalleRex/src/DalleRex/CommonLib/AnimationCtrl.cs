using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Valmebex.Win32;

namespace DalleRex.CommonLib
{
    /// <summary>
    /// The common controls' animation control (SysAnimate32): plays the system's file copy animation or an AVI file.
    /// </summary>
    public class AnimationCtrl : Control
    {
        public enum AnimationStyle
        {
            CopyFile,
            ExternalFile
        }

        /// <summary>
        /// The file copy animation among shell32.dll's resources
        /// </summary>
        private const int COPY_FILE_RESOURCE = 160;
        private const int LOAD_LIBRARY_AS_DATAFILE = 0x00000002;

        private string m_FileName = string.Empty;

        public AnimationStyle AVIAnimationStyle { get; set; }

        /// <summary>
        /// The AVI file played in the ExternalFile style
        /// </summary>
        public string FileName
        {
            get { return m_FileName; }
            set { m_FileName = value ?? string.Empty; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                Win32API.InitCommonControls();
                CreateParams cp = base.CreateParams;
                cp.ClassName = "SysAnimate32";
                cp.Style |= Win32API.ACS_TRANSPARENT | Win32API.ACS_CENTER;
                return cp;
            }
        }

        /// <summary>
        /// Opens the animation of the style and plays it over and over
        /// </summary>
        public void Play()
        {
            HandleRef self = new HandleRef(this, Handle);
            if (AVIAnimationStyle == AnimationStyle.CopyFile)
            {
                IntPtr shell = Win32API.LoadLibraryEx("shell32.dll", 0, LOAD_LIBRARY_AS_DATAFILE);
                Win32API.SendMessage(self, Win32API.ACM_OPEN, shell, new IntPtr(COPY_FILE_RESOURCE));
            }
            else
            {
                Win32API.SendMessage(self, Win32API.ACM_OPEN, 0, FileName);
            }
            Win32API.SendMessage(self, Win32API.ACM_PLAY, -1, new IntPtr(Win32API.MakeLong(0, -1)));
        }
    }
}
