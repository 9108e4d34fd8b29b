using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using DalleRex.CommonLib;

namespace Valmebex.Utilities
{
    /// <summary>
    /// Config XML file class.
    /// </summary>
    public class ConfigFile : MarshalByRefObject
    {
        #region Declarations

        private const string CONFIG_EXTENSION = ".settings.xml";
        private const string CONFIG_SECTION = "Settings";
        private const string DATE_FORMAT = "yyyy/MM/dd";

        LanguageConversion lc = new LanguageConversion();

        /// <summary>Holds config xml file path and name</summary>
        private readonly string m_FilePath = "";

        /// <summary>Holds config xml document data</summary>
        protected readonly XmlDocument m_objXMLDocument = new XmlDocument();

        /// <summary>Holds the name of the config section</summary>
        private readonly string m_strSectionName = "";

        /// <summary>Holds whether config xml file is for the assembly or not</summary>
        private readonly bool m_bStoreConfigForAssembly;

        /// <summary>Holds XmlElement for apps settings</summary>
        protected readonly XmlElement m_objConfigXmlElement;

        /// <summary>Synchronises access to the config file</summary>
        private static System.Threading.ReaderWriterLock m_Lock = new System.Threading.ReaderWriterLock();
        #endregion

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bStoreConfigForAssembly">if true then the settings file is located relative to the executing assembly; otherwise relative to the application executable</param>
        public ConfigFile(bool bStoreConfigForAssembly, string strExtension, string strSection, string strAppName, string a_strPath)
        {
            string strApplicationDirectory = "";
            this.m_strSectionName = strSection;
            this.m_bStoreConfigForAssembly = bStoreConfigForAssembly;

            strApplicationDirectory = a_strPath;
            if (string.IsNullOrEmpty(strApplicationDirectory))
            {
                strApplicationDirectory = Path.GetDirectoryName(
                    (bStoreConfigForAssembly) ? Assembly.GetExecutingAssembly().Location : Application.ExecutablePath);
            }

            string strConfigFileName = strAppName + strExtension;

            string strSecondaryLocation = (bStoreConfigForAssembly) ?
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetExecutingAssembly().GetName().Name)
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly().GetName().Name);

            strApplicationDirectory = Path.Combine(strApplicationDirectory, strConfigFileName);
            strSecondaryLocation =
                Path.Combine(string.IsNullOrEmpty(a_strPath) ? strSecondaryLocation : a_strPath, strConfigFileName);

            string strLegacyLocation = "";
            try
            {
                if (File.Exists(strApplicationDirectory) && !File.Exists(strSecondaryLocation))
                {
                    if (!Directory.Exists(Path.GetDirectoryName(strSecondaryLocation)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(strSecondaryLocation));
                    }
                    File.Copy(strApplicationDirectory, strSecondaryLocation);
                }

                if (!string.IsNullOrEmpty(a_strPath))
                {
                    strLegacyLocation = Path.Combine(!string.IsNullOrEmpty(a_strPath) ? a_strPath :
                        Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location), m_FilePath) + strExtension;
                    if (File.Exists(strLegacyLocation))
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(strSecondaryLocation)))
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(strSecondaryLocation));
                        }
                        File.Copy(strLegacyLocation, strSecondaryLocation, true);
                        File.Delete(strLegacyLocation);
                    }
                }
            }
            catch (Exception)
            {
                // In case of problems please don't handle this
            }

            m_FilePath = strSecondaryLocation;

            m_objXMLDocument = new XmlDocument();
            bool blnLoaded = Load();
            if (blnLoaded)
            {
                // find config for application
                m_objConfigXmlElement = (XmlElement)this.m_objXMLDocument.SelectSingleNode(string.Format("//{0}", strSection));
                if (m_objConfigXmlElement == null)
                {
                    m_objConfigXmlElement = (XmlElement)this.m_objXMLDocument.DocumentElement.AppendChild(this.m_objXMLDocument.CreateElement(strSection));
                }
            }
            else
            {
                // Config file doesnot exists -> Create new
                this.AddRootNode(ref m_objConfigXmlElement, strSection);
            }

            XmlAttribute objAttr = this.m_objXMLDocument.CreateAttribute("application");
            objAttr.Value = strAppName;
            m_objConfigXmlElement.Attributes.Append(objAttr);

            objAttr = this.m_objXMLDocument.CreateAttribute("version");
            objAttr.Value = System.Windows.Forms.Application.ProductVersion;
            m_objConfigXmlElement.Attributes.Append(objAttr);
        }

        protected ConfigFile(string strExtension, string strSection, string strAppName)
            : this(false, strExtension, strSection, strAppName, "")
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_strPath">the folder in which the settings file is stored</param>
        public ConfigFile(string a_strPath)
            : this(false, CONFIG_EXTENSION, CONFIG_SECTION, System.Windows.Forms.Application.ProductName, a_strPath)
        {
        }
        /// <summary>
        /// Contructor
        /// </summary>
        public ConfigFile()
            : this(false, CONFIG_EXTENSION, CONFIG_SECTION, System.Windows.Forms.Application.ProductName, "")
        {
            //constructor with default XML file extension
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bStoreConfigForAssembly">if true then the settings file is located relative to the executing assembly; otherwise relative to the application executable</param>
        public ConfigFile(bool bStoreConfigForAssembly)
            : this(bStoreConfigForAssembly, CONFIG_EXTENSION, CONFIG_SECTION, System.Windows.Forms.Application.ProductName, "")
        {
            //constructor with default XML file extension
        }

        #endregion

        #region Misc

        private void AddRootNode(ref XmlElement objConfigXmlElement, string strSection)
        {
            objConfigXmlElement = m_objXMLDocument.CreateElement(strSection);
            this.m_objXMLDocument.AppendChild((XmlNode)objConfigXmlElement);
        }

        /// <summary>
        /// Returns the filename of the XML document the ConfigFile is using
        /// </summary>
        public string FileName
        {
            get { return this.m_FilePath; }
        }
        /// <summary>
        /// Saves the xml document back into the config file.
        /// </summary>
        private void Save()
        {
            string strError = string.Empty;
            try
            {
                m_Lock.AcquireWriterLock(10000);
                if (!Directory.Exists(Path.GetDirectoryName(m_FilePath)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_FilePath));
                }
                this.m_objXMLDocument.Save(m_FilePath);
            }
            catch (Exception ex)
            {
                ApplicationLog.Instance.Error(ex);
                strError = ex.Message;
            }
            finally
            {
                m_Lock.ReleaseWriterLock();
                if (!string.IsNullOrEmpty(strError))
                {
                    ModelessMessageBox.Show(strError);
                }
            }
        }

        /// <summary>
        /// Loads the file if it exists, and tries to get the xml document from the file, 
        /// if it fails it returns false
        /// </summary>
        /// <returns>returns false if it cannot retrieve the xml document from the file</returns>
        private bool Load()
        {
            bool blnLoaded = false;
            try
            {
                m_Lock.AcquireReaderLock(10000);
                if (File.Exists(m_FilePath))
                {
                    m_objXMLDocument.Load(m_FilePath);
                    blnLoaded = true;
                }
                else
                {
                    // Config file doesnot exists -> Create new
                    blnLoaded = false;
                }
            }
            catch (XmlException)
            {
                blnLoaded = false;
            }
            finally
            {
                m_Lock.ReleaseReaderLock();
            }
            return blnLoaded;
        }
        #endregion
        #region Paths

        /// <summary>
        /// Gets the path for local storage of application settings, 
        /// that is, %LOCALAPPDATA%\<Assembly name> without roaming on Vista.
        /// </summary>
        public static string UserApplicationData
        {
            get
            {
                string newDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Assembly.GetEntryAssembly().GetName().Name);
                if (!Directory.Exists(newDirectory))
                {
                    Directory.CreateDirectory(newDirectory);
                }
                return newDirectory;
            }
        }

        /// <summary>
        /// Gets the path for roaming storage of application settings, 
        /// that is, %APPDATA%\<Assembly name>.
        /// </summary>
        public static string RoamingUserApplicationData
        {
            get
            {
                string newDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Assembly.GetEntryAssembly().GetName().Name);
                if (!Directory.Exists(newDirectory))
                {
                    Directory.CreateDirectory(newDirectory);
                }
                return newDirectory;
            }
        }

        /// <summary>
        /// Gets the path for all users storage of application settings, 
        /// that is, %ALLUSERSPROFILE%\Application Data\<Assembly name>.
        /// </summary>
        public static string CommonApplicationData
        {
            get
            {
                string newDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Assembly.GetEntryAssembly().GetName().Name);
                if (!Directory.Exists(newDirectory))
                {
                    Directory.CreateDirectory(newDirectory);
                }
                return newDirectory;
            }
        }

        #endregion

        #region Encryption

        //DESCryptoService isn't the most secure option but it's fast
        //hacking one user's data isn't the worst thing in the world
        //and don't forget XML's nothing to start with...
        private static byte[] IV = {
            0x01,  0x02,  0x03,  0x04,  0x05,  0x06,  0x07,  0x08
        };

        private static byte[] key = System.Text.Encoding.UTF8.GetBytes("CHANGEME");

        /// <summary>
        /// Encrypts the given string using the default key and checksum and 
        /// by using the DES cryptography server provider class
        /// </summary>
        /// <param name="strText">represents the string that needs to be encrypted</param>
        /// <returns>returns the encrypted string</returns>
        public static string Encrypt(string strText)
        {
            try
            {
                if (strText == null)
                {
                    return string.Empty;
                }
                if (strText == string.Empty)
                {
                    return strText;
                }

                byte[] input = System.Text.Encoding.UTF8.GetBytes(strText);

                DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();   //DESCryptoService provider

                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream
                    , desCrypto.CreateEncryptor(key, IV)
                    , CryptoStreamMode.Write);

                cStream.Write(input, 0, input.Length);
                cStream.FlushFinalBlock();

                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Decrypts the given session data using the default key and checksum and 
        /// by using the DES cryptography server provider class
        /// </summary>
        /// <param name="strText">represents the session data expressed in string format</param>
        /// <returns>returns the session data in clear text format</returns>
        public static string Decrypt(string strText)
        {
            try
            {
                if (strText == null)
                {
                    return string.Empty;
                }
                if (strText == string.Empty)
                {
                    return strText;
                }

                byte[] input;

                DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();   //DESCryptoService provider

                input = Convert.FromBase64String(strText);

                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream
                    , desCrypto.CreateDecryptor(key, IV)
                    , CryptoStreamMode.Write);

                cStream.Write(input, 0, input.Length);
                cStream.FlushFinalBlock();

                System.Text.Encoding encoding = System.Text.Encoding.UTF8;
                return encoding.GetString(mStream.ToArray());
            }
            catch
            {
            }
            return "";
        }

        #endregion
        #region Get

        /// <summary>
        /// Gets the xml document
        /// </summary>
        /// <returns>returns the xml document</returns>
        public XmlDocument GetXmlDocument()
        {
            XmlElement objXmlElement;
            return GetXmlDocument("", out objXmlElement);
        }

        /// <summary>
        /// Gets the xml document and the element of the given section
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="objXmlElement">receives the xml element of the given section</param>
        /// <returns>returns the xml document</returns>
        public XmlDocument GetXmlDocument(string strSection, out XmlElement objXmlElement)
        {
            string strXPath = string.Format("//{0}{1}", this.m_strSectionName, (strSection != null && strSection.Length > 0) ? "/" + strSection : "");
            objXmlElement = (XmlElement)this.m_objXMLDocument.SelectSingleNode(strXPath);
            return m_objXMLDocument;
        }

        /// <summary>
        /// Checks whether the given section exists
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <returns>returns true if section exists</returns>
        public bool SectionExists(string strSection)
        {
            return (this.GetXMLElement(strSection) != null);
        }

        /// <summary>
        /// Checks whether the given attribute exists 
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description</param>
        /// <returns>returns true if attribute exists</returns>
        public bool AttributeExists(string strSection, string strAttributeDescription)
        {
            XmlElement objNode = GetXMLElement(strSection);
            return (objNode != null && objNode.HasAttribute(strAttributeDescription));
        }
        /// <summary>
        /// Creates a new XmlElement with the given Name if required to extend anything on the ConfigFile
        /// </summary>
        /// <param name="strName">represents the Xml node name</param>
        /// <returns>returns the created XmlElement</returns>
        public XmlElement CreateElement(string strName)
        {
            return this.m_objXMLDocument.CreateElement(strName);
        }

        /// <summary>
        /// Creates a new XmlAttribute with the given Name if required to extend anything on the ConfigFile
        /// </summary>
        /// <param name="strName">represents the Xml attribute name</param>
        /// <returns>returns the created XmlAttribute</returns>
        public XmlAttribute CreateAttribute(string strName)
        {
            return this.m_objXMLDocument.CreateAttribute(strName);
        }

        /// <summary>
        /// Returns the child elements of all xml nodes available
        /// </summary>
        /// <returns></returns>
        public XmlNodeList GetXMLChildNodes()
        {
            return GetXMLChildNodes("");
        }

        /// <summary>
        /// Returns the child elements of the given xml node
        /// </summary>
        /// <param name="strSection">represents the xml node name</param>
        /// <returns></returns>
        public XmlNodeList GetXMLChildNodes(string strSection)
        {
            XmlNodeList xmlChildNodes = null;

            XmlElement objSectionNode = null;
            string strXPath = string.Format("//{0}", this.m_strSectionName);

            if (strSection != "")
            {
                strXPath += string.Format("/{0}", strSection);
            }

            objSectionNode = (XmlElement)this.m_objXMLDocument.SelectSingleNode(strXPath);

            if (objSectionNode != null)
            {
                xmlChildNodes = objSectionNode.ChildNodes;
            }

            return xmlChildNodes;
        }

        /// <summary>
        /// Gets byte from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="bDefault">represents the default byte</param>
        /// <returns>returns byte from the given section with given attribute</returns>
        public byte GetByte(string strSection, string strAttributeDescription, byte bDefault)
        {
            return Convert.ToByte(GetString(strSection, strAttributeDescription, bDefault.ToString()));
        }

        /// <summary>
        /// Gets integer from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="iDefault">represents the default integer</param>
        /// <returns>returns integer from the given section with given attribute</returns>
        public int GetInteger(string strSection, string strAttributeDescription, int iDefault)
        {
            return Convert.ToInt32(GetString(strSection, strAttributeDescription, iDefault.ToString()));
        }

        /// <summary>
        /// Gets double from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="dDefault">represents the default double</param>
        /// <returns>returns double from the given section with given attribute</returns>
        public double GetDouble(string strSection, string strAttributeDescription, double dDefault)
        {
            return Convert.ToDouble(GetString(strSection, strAttributeDescription, dDefault.ToString(lc.NumberFormat)), lc.NumberFormat);
        }

        /// <summary>
        /// Gets boolean from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="bDefault">represents the default boolean</param>
        /// <returns>returns boolean from the given section with given attribute</returns>
        public bool GetBoolean(string strSection, string strAttributeDescription, bool bDefault)
        {
            return Convert.ToBoolean(GetString(strSection, strAttributeDescription, bDefault.ToString()));
        }

        /// <summary>
        /// Gets the date time from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="dtDefault">represents the default date time</param>
        /// <returns>returns date time from the given section with given attribute</returns>
        public DateTime GetDateTime(string strSection, string strAttributeDescription, DateTime dtDefault)
        {
            string strDateTime = GetString(strSection, strAttributeDescription, dtDefault.ToString("yyyy/MM/dd HH:mm:ss", lc.DateTimeFormat)).Trim();
            string[] oStrDateTime = strDateTime.Split(' ');//split into date and time; SetDate writes no time
            string[] oStrDate = oStrDateTime[0].Split('/');
            string[] oStrTime = (oStrDateTime.Length > 1) ? oStrDateTime[1].Split(':', '.') : new string[0];

            DateTime dt =
                new DateTime(
                int.Parse(oStrDate[0]),
                int.Parse(oStrDate[1]),
                int.Parse(oStrDate[2]));

            TimeSpan ts = (oStrTime.Length > 0) ?
                new TimeSpan(
                0,
                int.Parse(oStrTime[0]),
                int.Parse(oStrTime[1]),
                (oStrTime.Length > 2) ? int.Parse(oStrTime[2]) : 0) :
                TimeSpan.FromSeconds(0);

            return dt.Add(ts);
        }

        /// <summary>
        /// Gets the time span from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="tsDefault">represents the default time span</param>
        /// <returns>returns time from the given section with the given attribute</returns>
        public TimeSpan GetTime(string strSection, string strAttributeDescription, TimeSpan tsDefault)
        {
            return TimeSpan.Parse(GetString(strSection, strAttributeDescription, tsDefault.ToString()).Trim());
        }

        /// <summary>
        /// Gets the string from the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="strDefault">represents the default string</param>
        /// <returns>returns string from the given section with given attribute</returns>
        public string GetString(string strSection, string strAttributeDescription, string strDefault)
        {
            string strResult = strDefault;
            XmlElement objNode = GetXMLElement(strSection);
            if (objNode != null && objNode.HasAttribute(strAttributeDescription))
            {
                strResult = objNode.GetAttribute(strAttributeDescription);
            }
            return strResult;
        }

        /// <summary>
        /// Encrypts the given value and stores it in the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strDescrip">represents the attribute description expressed in string format</param>
        /// <param name="strValue">represents the clear text value</param>
        public void Encrypt(string strSection, string strDescrip, string strValue)
        {
            string strCryptValues = Encrypt(strValue);
            this.SetString(strSection, strDescrip, strCryptValues);
        }

        /// <summary>
        /// Gets the string from the given section with the given attribute, 
        /// eg:user name or password cannot be retrievd as expected in this function
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strDescrip">represents the attribute description expressed in string format</param>
        /// <param name="strDefault">represents the default string</param>
        /// <returns>returns string from the given section with given attribute</returns>
        public string Decrypt(string strSection, string strDescrip, string strDefault)
        {
            string strValue = GetString(strSection, strDescrip, "");
            if (strValue.Length == 0)
            {
                return strDefault;
            }
            strValue = Decrypt(strValue);
            if (strValue.Length > 0)
            {
                return strValue;
            }
            return strDefault;
        }

        /// <summary>
        /// Gets the xml element from the given section
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <returns>returns the xml element from the given section</returns>
        public XmlElement GetXMLElement(string strSection)
        {
            XmlElement objElement = (XmlElement)this.m_objXMLDocument.SelectSingleNode(string.Format("//{0}/{1}", this.m_strSectionName, strSection));
            return objElement;
        }
        #endregion
        #region Set

        /// <summary>
        /// Sets byte to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="bValue">represents the byte to be set as attribute value</param>
        public void SetByte(string strSection, string strAttributeDescription, byte bValue)
        {
            SetString(strSection, strAttributeDescription, bValue.ToString());
        }

        /// <summary>
        /// Sets integer to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="iValue">represents the integer to be set as attribute value</param>
        public void SetInteger(string strSection, string strAttributeDescription, int iValue)
        {
            SetString(strSection, strAttributeDescription, iValue.ToString());
        }

        /// <summary>
        /// Sets double to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="dValue">represents the double to be set as attribute value</param>
        public void SetDouble(string strSection, string strAttributeDescription, double dValue)
        {
            SetString(strSection, strAttributeDescription, dValue.ToString(lc.NumberFormat));
        }

        /// <summary>
        /// Sets boolean to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="bValue">represents the boolean to be set as attribute value</param>
        public void SetBoolean(string strSection, string strAttributeDescription, bool bValue)
        {
            SetString(strSection, strAttributeDescription, bValue.ToString());
        }


        /// <summary>
        /// Sets the time span to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="tsValue">represents the time span to be set as attribute value</param>
        public void SetTime(string strSection, string strAttributeDescription, TimeSpan tsValue)
        {
            SetString(strSection, strAttributeDescription, tsValue.ToString());
        }

        /// <summary>
        /// Sets the date time to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="dtValue">represents the date time to be set as attribute value</param>
        public void SetDate(string strSection, string strAttributeDescription, DateTime dtValue)
        {
            SetString(strSection, strAttributeDescription, dtValue.ToString(DATE_FORMAT, lc.DateTimeFormat));
        }

        /// <summary>
        /// Sets the date time to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="dtValue">represents the date time to be set as attribute value</param>
        public void SetDateTime(string strSection, string strAttributeDescription, DateTime dtValue)
        {
            SetString(strSection, strAttributeDescription, dtValue.ToString("yyyy/MM/dd HH:mm:ss", lc.DateTimeFormat));
        }

        /// <summary>
        /// Sets the string to the the given section with the given attribute
        /// </summary>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="strValue">represents the string to be set as attribute value</param>
        public void SetString(string strSection, string strAttributeDescription, string strValue)
        {
            SetString(this.m_strSectionName, strSection, strAttributeDescription, strValue);
        }

        /// <summary>
        /// Sets the string to the the given section with the given attribute
        /// </summary>
        /// <param name="strRoot">represents the root node</param>
        /// <param name="strSection">represents the section name</param>
        /// <param name="strAttributeDescription">represents the attribute description expressed in string format</param>
        /// <param name="strValue">represents the string to be set as attribute value</param>
        public void SetString(string strRoot, string strSection, string strAttributeDescription, string strValue)
        {
            XmlElement objNode = (XmlElement)this.m_objXMLDocument.SelectSingleNode(string.Format("//{0}/{1}", strRoot, strSection));
            if (objNode == null)
            {
                // Section doesn't exist, see if any sub-sections need creating
                XmlElement objPrevNode = this.m_objXMLDocument.DocumentElement;
                string[] oStrSectionArray = strSection.Split('/');

                string strXPath = string.Format("//{0}", strRoot);
                foreach (string strSubSection in oStrSectionArray)
                {
                    strXPath += "/" + strSubSection;
                    objNode = (XmlElement)this.m_objXMLDocument.SelectSingleNode(strXPath);
                    if (objPrevNode != null)
                    {
                        if (objNode == null)
                        {
                            objNode = (XmlElement)(objPrevNode.AppendChild(this.m_objXMLDocument.CreateElement(strSubSection)));
                        }
                        objPrevNode = objNode;
                    }
                }
            }

            if (objNode != null)
            {
                XmlAttribute objAttr = this.m_objXMLDocument.CreateAttribute(strAttributeDescription);
                objAttr.Value = strValue;
                objNode.Attributes.Append(objAttr);

                Save();
            }
        }

        /// <summary>
        /// Sets the xml element to the the configuration file
        /// </summary>
        /// <param name="objXmlElement">represents the xml element</param>
        public void SetXMLElement(XmlElement objXmlElement)
        {
            if (!m_bStoreConfigForAssembly)
            {
                XmlElement objNode = (XmlElement)m_objConfigXmlElement.SelectSingleNode(objXmlElement.Name);
                if (objNode != null)
                {
                    objNode = (XmlElement)m_objConfigXmlElement.RemoveChild(objNode);
                }
                if (objXmlElement != null)
                {
                    m_objConfigXmlElement.AppendChild(objXmlElement);
                }
                Save();
            }
            else
            {
                throw new ConfigFileException("Server settings cannot be altered from a client app");
            }
        }
        #endregion
    }

    /// <summary>
    /// Represents a common exception in relation to ConfigFile class
    /// </summary>
    public class ConfigFileException : ApplicationException
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public ConfigFileException(string strMessage) : base(strMessage)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigFileException(string strMessage, Exception innerException) : base(strMessage, innerException)
        { }
    }
}
