/*
 * Keeps one process-wide SystemSettings object, created with the class and reached through
 * Instance; its Application value records the running application kind and starts as
 * AppType.Unknown until code sets it.
 */
using Valmebex.Utilities;

namespace DalleRex.CommonLib
{
    public class SystemSettings
    {
        private static SystemSettings m_Instance = new SystemSettings();

        private SystemSettings()
        {
        }

        public static SystemSettings Instance
        {
            get
            {
                return m_Instance;
            }
        }

        private SystemSettings.AppType m_AppType = AppType.Unknown;
        public SystemSettings.AppType Application
        {
            get { return m_AppType; }
            set { m_AppType = value; }
        }

        public enum AppType
        {
            Unknown,
            DalleRex,
            DalleRexNet,
            DalleRexSMS,
            Service
        }
    }
}
