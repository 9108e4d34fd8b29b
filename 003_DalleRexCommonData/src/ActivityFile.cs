using System;
using System.Collections.Generic;
using System.Xml;
using Valmebex.Utilities;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
    public class ActivityFile : ConfigFile
    {
        #region Constants private properties
        private const String m_strEXTENSION = ".modem.log.xml";
        private const String m_strSECTION = "Activity";
        private const String m_strLog = "Log";
        #endregion

        #region Private properties
        private LanguageConversion XmlConvert = new LanguageConversion();
        // The list of Modem activity
        private List<ModemActivityLog> m_colActivityLogs = new List<ModemActivityLog>();
        private static ActivityFile m_Instance;
        #endregion

        #region Public properties and Event API
        public delegate void LogAddedHandler(object sender, ModemActivityLog log);
        public event LogAddedHandler LogAdded;

        public List<ModemActivityLog> ModemLogs
        {
            get { return m_colActivityLogs; }
        }

        public static ActivityFile Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = new ActivityFile();

                return m_Instance;
            }
        }
        #endregion

        #region Constructor and Load/Save methods
        /// <summary>
        /// Constructor
        /// </summary>
        private ActivityFile()
            : base(DateTime.Now.ToString("MMyyyy") + m_strEXTENSION, m_strSECTION, System.Reflection.Assembly.GetCallingAssembly().FullName)
        {
            // Load the log from the file.
            LoadLog();
        }

        #region Private methods
        private void LoadLog()
        {
            // Lock the thread to ensure that methods are called in sequence.
            lock (this)
            {
                // Ensure that the XmlDocument contains the Activity section data.
                if (SectionExists(m_strSECTION))
                {
                    XmlElement objActivityXmlElement = GetXMLElement(m_strSECTION);

                    // If there is something to retrieve,
                    if (objActivityXmlElement.HasChildNodes)
                    {
                        // Create a XML element list from the Logs.
                        XmlNodeList objLogList = objActivityXmlElement.GetElementsByTagName(m_strLog);

                        // For each Log,
                        foreach (XmlElement objChildElement in objLogList)
                        {
                            // Create a DateTime object based on the reading's date.
                            DateTime logDate = DateTime.Parse(objChildElement.GetAttribute("Date"), XmlConvert.DateTimeFormat);

                            String Site = objChildElement.GetAttribute("Site");
                            String Phone = objChildElement.GetAttribute("Phone");

                            XmlElement objInformation = (XmlElement)objChildElement.GetElementsByTagName("Information")[0];
                            enActivityMessage enActivityMessage = (enActivityMessage)Enum.Parse(typeof(enActivityMessage), objInformation.GetAttribute("Type"));
                            String Description = objInformation.InnerText;

                            // Create a new ModemActivityLog with the Site Name, Phone Number and Description.
                            ModemActivityLog newModemLog = new ModemActivityLog(logDate, Site, Phone, Description, enActivityMessage);

                            // Add the ModemActivityLog to the log collection.
                            m_colActivityLogs.Add(newModemLog);
                        }
                    }
                }
            }

        }
        #endregion
        #endregion

        #region Public methods
        public void SaveLog(string a_strSiteName, string a_strPhoneNumber, string a_strDescription)
        {
            SaveLog(a_strSiteName, a_strPhoneNumber, a_strDescription, enActivityMessage.Normal);
        }

        public void SaveLog(string a_strSiteName, string a_strPhoneNumber, enActivityMessage a_enActivity)
        {
            SaveLog(a_strSiteName, a_strPhoneNumber, "", a_enActivity);
        }

        public void SaveLog(string a_strSiteName, string a_strPhoneNumber, string a_strDescription, enActivityMessage a_enActivityMessage)
        {
            try
            {
                // Lock the thread to ensure that methods are called in sequence.
                lock (m_objConfigXmlElement)
                {
                    // Ensure that the XmlDocument contains the Activity section data.
                    if (!SectionExists(m_strSECTION))
                        m_objConfigXmlElement.AppendChild(CreateElement(m_strSECTION));

                    // Get the Activity section from the xml document.
                    XmlElement objActivityXmlElement = GetXMLElement(m_strSECTION);

                    #region Create the new Log element in the Activity section.
                    XmlElement objNewLogElement = objActivityXmlElement.AppendChild(CreateElement(m_strLog)) as XmlElement;

                    // Add the Date attribute to the new Log element.
                    XmlAttribute objLogDateXmlAttribute = CreateAttribute("Date");
                    DateTime m_dtLogged = DateTime.Now;
                    objLogDateXmlAttribute.Value = m_dtLogged.ToString(XmlConvert.DateTimeFormat);
                    objNewLogElement.Attributes.Append(objLogDateXmlAttribute);

                    // Add the Site Name attribute to the new Log element.
                    objLogDateXmlAttribute = CreateAttribute("Site");
                    objLogDateXmlAttribute.Value = a_strSiteName;
                    objNewLogElement.Attributes.Append(objLogDateXmlAttribute);

                    // Add the Phone Number attribute to the new Log element.
                    objLogDateXmlAttribute = CreateAttribute("Phone");
                    objLogDateXmlAttribute.Value = a_strPhoneNumber;
                    objNewLogElement.Attributes.Append(objLogDateXmlAttribute);

                    XmlNode objNewInformationNode = CreateElement("Information");
                    XmlElement objNewInformationElement = objNewLogElement.AppendChild(objNewInformationNode) as XmlElement;

                    objLogDateXmlAttribute = CreateAttribute("Type");
                    objLogDateXmlAttribute.Value = a_enActivityMessage.ToString();
                    objNewInformationElement.Attributes.Append(objLogDateXmlAttribute);

                    objNewInformationElement.InnerText = a_strDescription;

                    // Add the new Log element to the Activity section.
                    SetXMLElement(objActivityXmlElement);
                    #endregion

                    // Create a new ModemActivityLog with the Site Name, Phone Number and Description.
                    ModemActivityLog newModemLog = new ModemActivityLog(m_dtLogged, a_strSiteName, a_strPhoneNumber, a_strDescription, a_enActivityMessage);

                    // Add the ModemActivityLog to the log collection.
                    m_colActivityLogs.Add(newModemLog);

                    if (LogAdded != null)
                        LogAdded(this, newModemLog);
                }
            }
            catch (Exception exc)
            {
                ApplicationLog.Instance.Error(exc);
            }
        }

        public void DeleteLog()
        {
            // The same lock as SaveLog, so that no log is added while they are removed
            lock (m_objConfigXmlElement)
            {
                if (!SectionExists(m_strSECTION))
                    m_objConfigXmlElement.AppendChild(CreateElement(m_strSECTION));

                XmlElement activityXmlElement = GetXMLElement(m_strSECTION);

                activityXmlElement.RemoveAll();
                SetXMLElement(activityXmlElement);

                // Remove all the ModemActivityLog objects.
                m_colActivityLogs.Clear();
            }
        }
        #endregion
    }
}
