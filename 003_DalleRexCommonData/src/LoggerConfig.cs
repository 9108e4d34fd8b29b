/*
 * Holds one logger site's configuration and converts it to and from XML: a root header element, a
 * Site element with an ID, and a LoggerConfig element with attributes, Notes, an optional custom
 * section, a VirtualSite element and Channel elements. Loading takes the first matching elements
 * and then calls the protected virtual hooks in a fixed order: custom section, then channels, then
 * LoadXMLLoggerConfigFinished. This lets derived classes supply their own section and channel
 * types. Saving merges into the file named by FileName when it exists, updating elements in place.
 * Both directions switch the thread culture to en-GB and restore it afterwards, and change
 * tracking comes from PropertyChangeTracker.
 */
using System;
using System.Collections;
using System.Xml;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;

namespace DalleRex.CommonData
{
	public class LoggerConfig : PropertyChangeTracker
	{
		/// <summary>
		/// Culture forced onto the current thread during load and save, so number text is written
		/// and read with the same separators.
		/// </summary>
		public const string DEFAULT_CULTURE = "en-GB";
		/// <summary>
		/// Version written into the root namespace by GetXMLData with two decimals. ConfigVersion
		/// starts at this value and is replaced by the version read from a loaded file, but saving
		/// always writes this constant.
		/// </summary>
		public const double XML_VERSION = 1.05;
		private const string XML_HEADER = "PWCML";
		private const string XML_CONFIG_SECTION = "LoggerConfig";
		private const string XML_CHANNELS_SECTION = "Channels";
		private const string XML_CHANNEL_SECTION = "Channel";

		public static ResourceManagerEx commonDataResourceManager = new ResourceManagerEx("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());
		
		private static LanguageConversion lc = new LanguageConversion();
		
		/// <summary>
		/// Set only while LoadXMLData or GetXMLData runs and reset to null in their finally blocks.
		/// XMLDocument is therefore null outside those calls, and inside the hooks they invoke it
		/// points at the document being processed.
		/// </summary>
		private XmlDocument m_objXMLDocument;
		/// <summary>
		/// Source file for the merge in GetXMLData. LoadXMLData(string) stores the path before
		/// loading, so it changes even when the load fails.
		/// </summary>
		private string m_strFileName = "";
		private string m_strSiteName = "";
		private string m_strLoggerFamily = "";
		private string m_strDescription = "";
		private string m_strPhoneNumber = "";
		private string m_strNotes = "";
		private string m_strSerialNumber = "";
		private string m_strSiteID = "";
		private string m_strHardwareVersion = "";
		private string m_strSoftwareVersion = "";
		private bool m_blnAutoExport;
		private string m_strVirtualSiteName = "";
		private bool m_blnHasVirtualSite;



		public double ConfigVersion = XML_VERSION;
		public virtual string SerialNumber
		{
			get { return m_strSerialNumber; }
			set	{ m_strSerialNumber = value; }
		}
		public virtual string HardwareVersion
		{
			get { return m_strHardwareVersion; }
			set	{ m_strHardwareVersion = value; }
		}
		public virtual string SoftwareVersion
		{
			get { return m_strSoftwareVersion; }
			set	{ m_strSoftwareVersion = value; }
		}
		public virtual string SiteName
		{
			get { return m_strSiteName; }
			// Embedded NUL characters are stripped. A null value throws NullReferenceException
			// from Replace, so callers must pass a string; the same holds for the other setters
			// that call Replace.
			set	{ m_strSiteName = value.Replace("\0",""); }
		}
		public virtual string SiteID
		{
			get { return m_strSiteID; }
			set	{ m_strSiteID = value; }
		}
		public virtual string LoggerFamily
		{
			get { return m_strLoggerFamily; }
			set	{ m_strLoggerFamily = value.Replace("\0",""); }
		}
		public bool AutoExport
		{
			get { return m_blnAutoExport; }
			set	{ m_blnAutoExport = value; }
		}
		public string LoggerDescription
		{
			get { return m_strDescription; }
			// Routed through a protected virtual method so derived classes can change how the
			// description is stored.
			set { SetLoggerDescription(value); }
		}
		protected virtual void SetLoggerDescription(string description)
		{
			m_strDescription = description;
		}
		public virtual string PhoneNumber
		{
			get { return m_strPhoneNumber; }
			set	{ m_strPhoneNumber = value.Replace("\0",""); }
		}
		public virtual string Notes
		{
			get { return m_strNotes; }
			set	{ m_strNotes = value.Replace("\0",""); }
		}
		public virtual string VirtualSiteName
		{
			get { return m_strVirtualSiteName; }
			set	{ m_strVirtualSiteName = value; }
		}
		
		public bool HasVirtualSite
		{
			get { return m_blnHasVirtualSite; }
			set	{ m_blnHasVirtualSite = value; }
		}

		/// <summary>
		/// Filled by LoadXMLData and written by GetXMLData. Being a field, it is not among the
		/// properties the tracker reflects over.
		/// </summary>
		public ChannelConfigList Channels = new ChannelConfigList();
		
		public XmlDocument XMLDocument
		{
			get { return m_objXMLDocument; }
		}

		public string FileName
		{
			get { return m_strFileName; }
			set { m_strFileName = value; }
		}

		
		public LoggerConfig()
			: this("")
		{		
		}

		/// <summary>
		/// Appends IsDirty, XMLDocument and the Channels section name to the ignore list before any
		/// snapshot is taken. It then assigns SiteName and calls AcceptChanges, so a freshly built
		/// object reports no modified properties. The site name must not be null because the setter
		/// calls Replace.
		/// </summary>
		public LoggerConfig(string strSiteName)
		{
			// Do not track property changes for the following:
			string[] arProperties = new string[m_arPropertiesToIgnore.Length + 3];
			m_arPropertiesToIgnore.CopyTo(arProperties, 0);
			arProperties[m_arPropertiesToIgnore.Length] = "IsDirty";
			arProperties[m_arPropertiesToIgnore.Length+1] = "XMLDocument";
			arProperties[m_arPropertiesToIgnore.Length+2] = XML_CHANNELS_SECTION;
			m_arPropertiesToIgnore = arProperties;

			SiteName = strSiteName;

			AcceptChanges();
		}

		// xml helper used by derived classes
		public static float GetXMLAttributeSingle(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			// The as cast yields null for a node that is not an element, and that null is passed
			// to the element overload. Only the string overload checks NodeType and throws
			// LoggedConfigException.
			return GetXMLAttributeSingle(
					objXMLNode as XmlElement,
					strItem,
					strError
					);
		}
		// xml helper used by derived classes
		public static float GetXMLAttributeSingle(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			// Parses with the current thread culture, which is en-GB while LoadXMLData runs. An
			// empty strError does not make the value optional: a missing attribute yields an empty
			// string, and Parse throws FormatException.
			return Single.Parse(GetXMLAttributeString(
				objXMLElement,
				strItem,
				strError	
				));
		}

		// xml helper used by derived classes
		public static ushort GetXMLAttributeUShort(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeUShort(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		// xml helper used by derived classes
		public static ushort GetXMLAttributeUShort(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			// Text outside 0 to 65535, such as 70000 or -1, throws OverflowException.
			return UInt16.Parse(GetXMLAttributeString(
				objXMLElement,
				strItem,
				strError	
				));
		}

		// xml helper used by derived classes
		public static short GetXMLAttributeShort(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeShort(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		// xml helper used by derived classes
		public static short GetXMLAttributeShort(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			return Int16.Parse(GetXMLAttributeString(
				objXMLElement,
				strItem,
				strError	
				));
		}

		// xml helper used by derived classes
		public static byte GetXMLAttributeByte(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeByte(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		// xml helper used by derived classes
		public static byte GetXMLAttributeByte(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			// Accepts 0 to 255 only; 256 throws OverflowException.
			return Byte.Parse(GetXMLAttributeString(
				objXMLElement,
				strItem,
				strError	
				));
		}

		// xml helper used by derived classes
		public static double GetXMLAttributeDouble(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeDouble(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}
		// xml helper used by derived classes
		public static double GetXMLAttributeDouble(
				XmlElement objXMLElement,
				string strItem,
				string strError
				)
		{
			// Unlike the other numeric helpers, this passes lc.NumberFormat, so the number format
			// used does not come from the thread culture.
			return Double.Parse(GetXMLAttributeString(objXMLElement, strItem, strError),lc.NumberFormat);
		}


		public static float GetXMLAttributeFloat(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeFloat(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		// xml helper used by derived classes
		public static float GetXMLAttributeFloat(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			return Single.Parse(GetXMLAttributeString(
				objXMLElement,
				strItem,
				strError	
				));
		}

		public static bool GetXMLAttributeBoolean(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeBoolean(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		public static bool GetXMLAttributeBoolean(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			// Boolean.Parse accepts True or False in any letter case, with surrounding white space
			// allowed. Any other text, including the empty string from a missing optional
			// attribute, throws FormatException.
			return Boolean.Parse(GetXMLAttributeString(
				objXMLElement,
				strItem,
				strError	
				));
		}



		
		// xml helper used by derived classes
		public static uint GetXMLAttributeUInt(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeUInt(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		// xml helper used by derived classes
		public static uint GetXMLAttributeUInt(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			return UInt32.Parse(GetXMLAttributeString(
															objXMLElement,
															strItem,
															strError));
		}

		// xml helper used by derived classes
		public static int GetXMLAttributeInt(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{
			return GetXMLAttributeInt(
				objXMLNode as XmlElement,
				strItem,
				strError
				);
		}

		// xml helper used by derived classes
		public static int GetXMLAttributeInt(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{
			return Int32.Parse(GetXMLAttributeString(
															objXMLElement,
															strItem,
															strError));
		}

		// xml helper used by derived classes
		public static string GetXMLAttributeString(
			XmlNode objXMLNode,
			string strItem,
			string strError
			)
		{				
			string strResult = "";
			// Rejects non-element nodes with LoggedConfigException before casting.
			if (objXMLNode.NodeType == XmlNodeType.Element)
				strResult = GetXMLAttributeString(
					objXMLNode as XmlElement,
					strItem,
					strError
					);
			else
				throw new LoggedConfigException("Node not an element type");
							
			return strResult;
		}


		// xml helper used by derived classes
		public static string GetXMLAttributeString(
			XmlElement objXMLElement,
			string strItem,
			string strError
			)
		{				
			string strResult = "";

			// A present attribute is returned even when its value is empty. A missing attribute
			// throws LoggedConfigException carrying strError, unless strError is empty, in which
			// case the empty string comes back. For example, PhoneNumber is read with an empty
			// error, so files without it load with an empty number.
			if (objXMLElement.HasAttribute(strItem))
				strResult = objXMLElement.GetAttribute(strItem);
			else if (strError != "")
				throw new LoggedConfigException(strError);
							
			return strResult;
		}

		// xml helper used by derived classes
		// error condition is to use default value
		public static bool GetXMLAttributeBool(
							XmlElement objXMLElement,
							string strItem,
							bool blnDefault)
		{				
			string strResult = "";

			// A missing attribute returns blnDefault, but a present one must parse:
			// HasVirtualSite="yes" throws FormatException rather than falling back.
			if (objXMLElement.HasAttribute(strItem))
				strResult = objXMLElement.GetAttribute(strItem);
			else
				return blnDefault;			

			return Boolean.Parse(strResult);
		}


		public LoggerConfig Clone()
		{
			// MemberwiseClone is shallow. The clone shares the Channels list, the channel objects
			// in it and the tracker's snapshot dictionary with the original, so a change made
			// through one is seen by the other.
			return (LoggerConfig)MemberwiseClone();
		}

		public ChannelConfig GetChannelConfig(string strID)
		{
			ChannelConfig objResult = null;

				foreach (ChannelConfig objChannel in Channels)
			{
				// IDs are compared after ToUpper, so "ch1" finds "CH1". The first match wins, null
				// is returned when none matches, and a null strID throws.
				if (objChannel.ID.ToUpper() == strID.ToUpper())
				{
					objResult = objChannel;
					break;
				}
			}
			
			return objResult;
		}

		public string GetFullChannelDescription(string strChannelID)
		{
			ChannelConfig objConfig = GetChannelConfig(strChannelID);
			// Falls back to returning the ID itself when no channel matches.
			if (objConfig != null)
				strChannelID = objConfig.GetFullDescription();

			return strChannelID;
		}

		public virtual bool GetCustomLoggerInfo(
							string strMessage,
							ref ArrayList arData
							)
		{
			return false;
		}
		public virtual string GetCustomSectionName()
		{
			// By default the custom element's name is the logger family, so family X is read from
			// and written to an element named X under LoggerConfig. An empty family skips the
			// custom section in both load and save.
			return LoggerFamily;
		}

		public virtual bool IsAutoExport()
		{
			return AutoExport;
		}

		/// <summary>
		/// Together with GetChannelArgs, this feeds Activator.CreateInstance in LoadXMLData. The
		/// type must be a ChannelConfig with a public constructor matching the argument array,
		/// which by default is one taking this LoggerConfig.
		/// </summary>
		public virtual Type GetChannelConfigType()
		{
			return typeof(ChannelConfig);
		}

		/// <summary>
		/// The channel element is passed so overrides can pick constructor arguments from it; the
		/// base ignores it.
		/// </summary>
		public virtual object[] GetChannelArgs(XmlElement e)
		{
			return new object[] {this};
		}

		// called with the custom logger section while the
		// config data is being loaded
		protected virtual void LoadXMLLoggerConfigSection(
							XmlElement objLoggerConfigElement
							)
		{

		}

		// called after the serial number and all channels have
		// been loaded from the config data
		protected virtual void LoadXMLLoggerConfigFinished(
							XmlElement objLoggerConfigElement
							)
		{
			// Makes the loaded values the clean baseline. An override that skips this call leaves
			// values changed by the load reported as modified.
			AcceptChanges();
		}

		public bool LoadXMLData(string strFileName)
		{			
			try
			{				
				XmlDocument xmlDoc = new XmlDocument();
				// With no resolver, external resources referenced by the file, such as DTDs, are
				// not fetched.
				xmlDoc.XmlResolver = null;
				m_strFileName = strFileName;
				xmlDoc.Load(m_strFileName);

				return LoadXMLData(xmlDoc);
			}
			catch(Exception e)
			{				
				// Any failure, including exceptions thrown by the document overload, is logged and
				// reported as false instead of propagating.
				ApplicationLog.Instance.Error(e);
			}
			return false;
		}

		public bool LoadXMLData(XmlDocument doc)
		{
			 //We need to save the current culture information, to avoid any mixups with the XML double format
			  CultureInfo currentCultureInfo = Thread.CurrentThread.CurrentCulture; 
			  // Set before parsing, so the Single, Int and Boolean helpers see en-GB. The original
			  // culture is restored in finally even when loading throws.
			  Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);
			  bool blnResult = false;

			  try
			  {
				m_objXMLDocument = doc;
				XmlNodeList xmlNodeList = XMLDocument.GetElementsByTagName(XML_HEADER);
				string nameSpace="";
				if (xmlNodeList.Count > 0)
				{					
					nameSpace = xmlNodeList[0].NamespaceURI;
					// Falls back to the xmlns attribute text when the node reports no namespace
					// URI but has attributes.
					if (nameSpace.Length == 0 && xmlNodeList[0].Attributes.Count > 0)
						nameSpace = GetXMLAttributeString(xmlNodeList[0],
							"xmlns",commonDataResourceManager.GetString("srNoSiteNameFoundForSite"));
					// The namespace is the fixed prefix, one separator and the version, so the
					// text after the prefix plus one character is kept: "<prefix>/1.05" gives
					// "1.05". If the header has neither a namespace nor attributes, nameSpace is
					// empty and Substring throws ArgumentOutOfRangeException to the caller.
					string saVersion = nameSpace.Substring("http://www.valmebex.co.uk/dallerex".Length+1, nameSpace.Length - "http://www.valmebex.co.uk/dallerex".Length-1);
					ConfigVersion = LanguageConversion.NumberSeparatorDouble(saVersion);
						

						
					// GetElementsByTagName searches the whole document, and only the first Site is
					// used.
					xmlNodeList = XMLDocument.GetElementsByTagName("Site");	
					if (xmlNodeList.Count == 0)
						throw new LoggedConfigException(commonDataResourceManager.GetString("srNoConfigInformationFound"));

					SiteName = GetXMLAttributeString(
						xmlNodeList[0],
						"ID",
						commonDataResourceManager.GetString("srNoSiteNameFoundForSite"));
						
					// get the serial number
					xmlNodeList = XMLDocument.GetElementsByTagName(
						XML_CONFIG_SECTION
						);
					if (xmlNodeList.Count == 0)
						throw new LoggedConfigException(commonDataResourceManager.GetString("srNoConfigInformationFound"));

					// The first LoggerConfig anywhere in the document is used. SerialNumber,
					// LoggerFamily and LoggerDescription are required; the other attributes
					// default to empty strings.
					XmlElement loggerConfigElement = 
						xmlNodeList[0] as XmlElement;
							
					SerialNumber = GetXMLAttributeString(loggerConfigElement,			
						"SerialNumber",
						commonDataResourceManager.GetString("srNoSerialNumberFoundForSite"));

					LoggerFamily = GetXMLAttributeString(loggerConfigElement,			
						"LoggerFamily",
						commonDataResourceManager.GetString("srNoLoggerFamilyFoundForSite"));

					LoggerDescription = GetXMLAttributeString(loggerConfigElement,			
						"LoggerDescription",
						commonDataResourceManager.GetString("srNoLoggerDescriptionFoundForSite"));

					PhoneNumber = GetXMLAttributeString(loggerConfigElement,			
						"PhoneNumber",
						"");

					SoftwareVersion = GetXMLAttributeString(loggerConfigElement,			
						"SoftwareVersion",
						"");

					HardwareVersion = GetXMLAttributeString(loggerConfigElement,			
						"HardwareVersion",
						"");

					SiteID = GetXMLAttributeString(loggerConfigElement,			
						"SiteID",
						"");

					// Notes is searched among all descendants, so the first Notes element in
					// document order is taken. If none exists, the current Notes value is kept.
					xmlNodeList = loggerConfigElement.GetElementsByTagName("Notes");
					if (xmlNodeList.Count > 0)
						Notes = xmlNodeList[0].InnerText;

						if (GetCustomSectionName().Length > 0)
						{
							XmlElement loggerElement=null;
							string strSectionName = GetCustomSectionName();
							
							try
							{
								// A direct child with the custom section name is preferred. If
								// loggerElement is still null afterwards, the whole subtree is
								// searched and its first match is used, and if nothing matches the
								// hook is not called. Exceptions while scanning children are
								// logged and lead to that fallback.
								foreach(XmlNode c in loggerConfigElement.ChildNodes)
								{
									if(c is XmlElement && c.Name == strSectionName)
									{
										loggerElement = c as XmlElement;
										break;
									}
								}
							}										
							catch(Exception ex)
							{
								ApplicationLog.Instance.Error(ex);
							}

							if(loggerElement == null)//do it the old way if we didnt find the units 
							{						
								xmlNodeList = loggerConfigElement.GetElementsByTagName(strSectionName);
								if(xmlNodeList.Count > 0)
								{					
									this.LoadXMLLoggerConfigSection(xmlNodeList[0] as XmlElement);
								}
							}
							else //get the units using the new way (less of an overhead)
							{
								this.LoadXMLLoggerConfigSection(loggerElement);
							}
						}

					// now the virtual Site
					xmlNodeList = loggerConfigElement.GetElementsByTagName("VirtualSite");				
					if (xmlNodeList.Count > 0)
					{
						// These values are written straight to the fields, bypassing the setters.
						// Once a VirtualSite element exists, its HasVirtualSite attribute must
						// parse as a Boolean, because a missing one yields an empty string and
						// FormatException. A missing Name gives an empty string.
						m_strVirtualSiteName = GetXMLAttributeString(xmlNodeList[0],
							"Name","");
						m_blnHasVirtualSite = GetXMLAttributeBoolean(xmlNodeList[0],
							"HasVirtualSite","");
					}

					// get all channels
					xmlNodeList = loggerConfigElement.GetElementsByTagName(
						XML_CHANNEL_SECTION);
					// Clearing first means channels absent from the file do not survive a reload.
					// Channel elements are found at any depth below LoggerConfig, in document
					// order.
					this.Channels.Clear();
					foreach (XmlElement channelNode in xmlNodeList)
					{
						object[] args = GetChannelArgs(channelNode);
						ChannelConfig channelConfig = (ChannelConfig)
							Activator.CreateInstance(GetChannelConfigType(),
								args
							);
						// A channel whose own LoadXMLData returns false is dropped. Exceptions
						// from construction or loading propagate and leave the list partly filled.
						if (channelConfig.LoadXMLData(channelNode))
							Channels.Add(channelConfig);
					}
						
					// after all channels have been loaded call the finished
					LoadXMLLoggerConfigFinished(loggerConfigElement);
					blnResult = true;
				}
				else
				{
					// A document without the PWCML header is accepted only if it has a PWPLCML
					// element; then nothing is loaded and false is returned. Otherwise
					// LoggedConfigException is thrown.
					xmlNodeList = XMLDocument.GetElementsByTagName("PWPLCML");
					if (xmlNodeList.Count <= 0)
						throw new LoggedConfigException(commonDataResourceManager.GetString("srNotADalleRexConfigFile"));

				}
			}
			finally
			{
				// Cleared even on failure, so XMLDocument does not keep the loaded document after
				// the call.
				m_objXMLDocument = null;
				 Thread.CurrentThread.CurrentCulture = currentCultureInfo;
			}

			return blnResult;
		}

		// called before the channel data is saved, used to update
		// the SerialNumber/StationID for logger which actually gets the
		// serial number after the channels have been saved
		protected virtual void SaveXMLLoggerConfigSection(XmlElement objLoggerConfigElement)
		{
		}

		// called after all the data has been saved, the SerialNumber/StationID which will have
		// been set in the call the SaveXMLLoggerConfigSection
		protected virtual void SaveXMLLoggerConfigFinished(XmlElement objLoggerConfigElement)
		{
		}

		/// <summary>
		/// Builds a default LoggerConfig only to ask the question. Nothing is written here; the
		/// caller acts on the returned answer.
		/// </summary>
		public static bool SaveRemote()
		{			
			// a general save so refresh file
			LoggerConfig objLoggerConfig = new LoggerConfig();
			return objLoggerConfig.SaveRemoteEx();
		}

		private bool SaveRemoteEx()
		{
			// no prompt when running unattended
			if (SystemSettings.Instance.Application == SystemSettings.AppType.Service) 
				return false;

			// When running as a service, the prompt is skipped and the answer is false. Otherwise
			// the result is true only when the user picks Yes, which is also the default button.
			if (ModelessMessageBox.Show(
				commonDataResourceManager.GetString("srSaveRemote"), 
				"DalleRexNet", System.Windows.Forms.MessageBoxButtons.YesNo, 
				System.Windows.Forms.MessageBoxIcon.Question, 
				System.Windows.Forms.MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Yes)
			{
				return true;
			}
			return false;
		}

		public System.Xml.XmlDocument CreateXmlDoc()
		{
			System.Xml.XmlDocument d = new XmlDocument();
			d.XmlResolver = null;

			// Round-trips through the text from GetXMLData, so the result is a new document
			// separate from the file on disk.
			d.LoadXml(GetXMLData());

			return d;
		}

		public string GetXMLData()
		{
			// Restored to the default cursor in the finally block below.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

			string strComplete = "";

			m_objXMLDocument = new XmlDocument();
			m_objXMLDocument.XmlResolver = null;
				// When the file exists, its content is the starting point and only the elements
				// handled below are updated or replaced, so other elements and attributes in it
				// are kept. Otherwise the document is built from scratch.
				if (System.IO.File.Exists(m_strFileName))
					XMLDocument.Load(m_strFileName);

			XmlElement xmlSiteElement;
			XmlElement loggerConfigElement;
			XmlElement loggerElement;

			// We need to save the current culture information, to avoid any mixups with the XML double format
			CultureInfo currentCultureInfo = Thread.CurrentThread.CurrentCulture; 
			Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);


			try
			{
				// xml header info
				XmlElement root = XMLDocument.DocumentElement;
				// An existing root is kept whatever its tag name; only an empty document gets a
				// new PWCML header.
				if (root == null)
				{
					// check root
					root = XMLDocument.AppendChild(XMLDocument.CreateElement(XML_HEADER)) as XmlElement;		
				}

				// Formatted with F2 under en-GB, so 1.05 becomes "1.05" after the prefix and a
				// slash, the form LoadXMLData splits apart again.
				root.SetAttribute(
					"xmlns",
					String.Format("{0}/{1:F2}",
					"http://www.valmebex.co.uk/dallerex",
					XML_VERSION
					));

				// site
				XmlNodeList xmlNodeList = root.GetElementsByTagName("Site");
				// The first Site at any depth is reused, or a new one is appended to the root; its
				// ID is overwritten with SiteName.
				if (xmlNodeList.Count > 0)
					xmlSiteElement = xmlNodeList[0] as XmlElement;
				else
					xmlSiteElement = root.AppendChild(
						XMLDocument.CreateElement("Site")) as XmlElement;


				xmlSiteElement.SetAttribute("ID", SiteName);


				// logger config
				xmlNodeList = xmlSiteElement.GetElementsByTagName(
					XML_CONFIG_SECTION);

				// LoggerConfig is looked up only under that Site and created there when absent.
				if (xmlNodeList.Count > 0)
					loggerConfigElement = xmlNodeList[0] as XmlElement;
				else
					loggerConfigElement = xmlSiteElement.AppendChild(
						XMLDocument.CreateElement(
						XML_CONFIG_SECTION)
						) as XmlElement;

				// Attributes are overwritten on every save. Empty properties are written as empty
				// attributes rather than removed.
				loggerConfigElement.SetAttribute("SerialNumber", SerialNumber);

				loggerConfigElement.SetAttribute("LoggerFamily", LoggerFamily);

				loggerConfigElement.SetAttribute("LoggerDescription", LoggerDescription);
				loggerConfigElement.SetAttribute("PhoneNumber", PhoneNumber);
				loggerConfigElement.SetAttribute("SoftwareVersion", SoftwareVersion);
				loggerConfigElement.SetAttribute("HardwareVersion", HardwareVersion);
				loggerConfigElement.SetAttribute("SiteID", SiteID);

				xmlNodeList = loggerConfigElement.GetElementsByTagName("Notes");
				if (xmlNodeList.Count > 0)
					loggerElement = xmlNodeList[0] as XmlElement;
				else
					loggerElement = loggerConfigElement.AppendChild(
						XMLDocument.CreateElement("Notes")) as XmlElement;

				loggerElement.InnerText = Notes;		

				// save custom logger info if it exists
				if (GetCustomSectionName().Length > 0)
				{
					xmlNodeList = loggerConfigElement.GetElementsByTagName(GetCustomSectionName());
					// When no element of that name exists, an empty one is appended, so the loop
					// below finds it as a direct child and replaces it.
					if (xmlNodeList.Count == 0) 
					{
						// no custom logger section yet, so create one
						loggerConfigElement.AppendChild(loggerConfigElement.OwnerDocument.CreateElement(GetCustomSectionName()));
						xmlNodeList = loggerConfigElement.GetElementsByTagName(GetCustomSectionName());
					}
					for (int i=0; i < xmlNodeList.Count; i++)
					{
						// Matches are collected at any depth, but only one whose parent is
						// LoggerConfig itself is replaced, and the loop stops at the first such
						// match.
						loggerElement = (XmlElement)xmlNodeList[i];
						if (loggerConfigElement == (XmlElement)loggerElement.ParentNode)
						{
							//we need to get rid of our logger node as it may have the wrong number of 
							// channel entries (we must check the loggers standard and non standard ONLY
							//logger channels as configured for this site not the channel list for the
							// logger family)
							loggerConfigElement.RemoveChild(loggerElement);
							// The replacement starts empty and is appended last. Anything the hook
							// does not write is lost, and the section moves after the other
							// LoggerConfig children.
							loggerElement = (XmlElement)loggerConfigElement.AppendChild(
								XMLDocument.CreateElement(GetCustomSectionName()));
							this.SaveXMLLoggerConfigSection(loggerElement);
							break;
						}
					}
				}
				// now the virtual Site
				xmlNodeList = loggerConfigElement.GetElementsByTagName("VirtualSite");
				if (xmlNodeList.Count > 0)
					loggerElement = xmlNodeList[0] as XmlElement;
				else
					loggerElement = loggerConfigElement.AppendChild(
						XMLDocument.CreateElement("VirtualSite")) as XmlElement;

				loggerElement.SetAttribute("Name", this.m_strVirtualSiteName);
				// bool.ToString writes True or False, which GetXMLAttributeBoolean parses back on
				// load.
				loggerElement.SetAttribute("HasVirtualSite", this.m_blnHasVirtualSite.ToString());
								
				// get the channels now
				if (Channels.Count > 0)
				{
					xmlNodeList = loggerConfigElement.GetElementsByTagName(XML_CHANNELS_SECTION
						);
					XmlElement channelsElement = null;
					bool blnNew=false;
					if (xmlNodeList.Count == 0)
					{
						// Created detached and appended to LoggerConfig only after every channel
						// has been written into it.
						channelsElement = XMLDocument.CreateElement(XML_CHANNELS_SECTION);
						
						blnNew = true;
					}
					else
					{
						channelsElement = (XmlElement)xmlNodeList.Item(0);
						// remove old ones!!
						XmlNodeList xmlChannelList = channelsElement.GetElementsByTagName(XML_CHANNEL_SECTION);
						
						// Stale elements are gathered first and removed in a second loop, so the
						// list being enumerated is not changed during the walk. IDs are compared
						// with Equals, which is case-sensitive. For example, a file holding A, B
						// and C with channels B and D loses A and C here.
						ArrayList arIDsToRemove = new ArrayList();

						foreach (XmlElement xmlChannel in xmlChannelList)
						{
							string strId = xmlChannel.GetAttribute("id");

							bool blnExists = false;
							foreach (ChannelConfig config in Channels)
							{
								if (config.ID.Equals(strId))
								{
									blnExists = true;
									break;
								}
							}

							if(!blnExists)
							{
								arIDsToRemove.Add(xmlChannel);
							}
						}
						foreach(XmlElement xmlID in arIDsToRemove)
						{
							channelsElement.RemoveChild(xmlID);
						}
					}
				
              
                    // Continuing that example, B's element is updated in place and D gets a new
                    // element appended after it.
                    foreach (ChannelConfig channelConfig in Channels)
                    {
                        bool blnNewChannel = false;
                        XmlElement channelElement = null;

                        //we need to do a search here for the id in the xml and not assume that 
                        // we are dealing with the same list for the channel list i.e. The unit can only 
                        // have 128 channels in its xml but a kiosk setup channelconfigs can be added (set online)
                        XmlNodeList channelNodes = channelsElement.GetElementsByTagName(
                            XML_CHANNEL_SECTION);

                        // The node list is fetched again for each channel, so elements appended
                        // for earlier channels are included in the search.
                        foreach (XmlElement channel in channelNodes)
                        {
                            string id = channel.GetAttribute("id");
                            if (channelConfig.ID.Equals(id))
                            {
                                channelElement = channel;
                                break;
                            }
                        }

                        if (channelElement == null)
                        {
                            channelElement = XMLDocument.CreateElement(XML_CHANNEL_SECTION);
                            blnNewChannel = true;
                        }

                        // A new element is attached only when the channel's GetXMLData returns
                        // true. An existing element stays in place whatever the result, keeping
                        // any changes the channel made to it.
                        if (channelConfig.GetXMLData(channelElement))
                        {
                            if (blnNewChannel) channelsElement.AppendChild(channelElement);
                        }
					}
					if (blnNew)
						loggerConfigElement.AppendChild(channelsElement);
				}

				// finished call virtual
				SaveXMLLoggerConfigFinished(loggerConfigElement);
			}
			finally
			{
				// Captured in finally, but if the body threw, the exception still propagates and
				// this text is not returned. Resetting the document and the culture here leaves
				// the thread as it was before the call.
				strComplete = XMLDocument.InnerXml;
				m_objXMLDocument = null;

				Thread.CurrentThread.CurrentCulture = currentCultureInfo;

				System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
			}

			return strComplete;	
		}
	}
}
