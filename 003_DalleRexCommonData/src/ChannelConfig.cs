using System;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Resources;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for ChannelConfig.
	/// </summary>
	public class ChannelConfig : PropertyChangeTracker
	{
		#region XML Section Names
		
			private const string XML_LOGGING_FUNCTIONS_SECTION = "LoggingFunctions";
			private const string XML_LOGGING_FUNCTION_SECTION = "LoggingFunction";
		
		#endregion

		#region Private Variables

			private static ResourceManager resourceManager = 
				new ResourceManager("DalleRex.CommonData.Language", 
				Assembly.GetExecutingAssembly());
			private LoggingFunctionEnum m_enLoggingFunctionEnum;
			private string m_strDescription = "";
			private string m_strLoggingFunctionDescription = "";

		#endregion

		#region Public Members

			public static string[] CHANNEL_IDS = new string[] { "D1a", "D1b", "A1", "D2a", "D2b", "A2", "Off", "A3", "A4", "A5", "A6", "A7" };
			public static string[] OLD_CHANNEL_IDS = new string[] { "1a", "1b", "1", "2a", "2b", "2" };

			public string  ID = "";
		    public string  Description
		    {
		        get
		        {
                    if (m_strDescription.StartsWith(LoggerConfig.commonDataResourceManager.GetString("srDigital")))
                    {
                        return m_strDescription.Replace(LoggerConfig.commonDataResourceManager.GetString("srDigital"), LoggingFunction.ToString());
                    }
                    else if (m_strDescription.StartsWith(LoggerConfig.commonDataResourceManager.GetString("srAnalogue")))
                    {
                        return m_strDescription.Replace(LoggerConfig.commonDataResourceManager.GetString("srAnalogue"), LoggingFunction.ToString());
                    }
                    else
                    {
                        return m_strDescription;
                    }
		        }
		        set { m_strDescription = value; }
		    }
		    public string SensorName = "";
		    public LoggingFunctionEnum LoggingFunction
		    {
		        get { return m_enLoggingFunctionEnum; }
		        set
		        {
		            m_enLoggingFunctionEnum = value;
		            m_strLoggingFunctionDescription = GetDescription(m_enLoggingFunctionEnum);
		        }
		    }
		    public string LoggingFunctionDescription
		    {
		        get { return m_strLoggingFunctionDescription; }
		    }
		    public LoggingFunctionConfigList LoggingFunctions = new LoggingFunctionConfigList();
			public LoggerConfig LoggerConfig;

            /// <summary>
            /// Reference to the XML Document containing the ChannelConfig's parent LoggerConfig information
            /// </summary>
            public XmlDocument XMLDocument
            {
                get { return LoggerConfig.XMLDocument; }
            }
		#endregion

		#region Public Methods
			
			/// <summary>
			/// Default Constructor
			/// </summary>
			public ChannelConfig() : this(null)
			{
			}
			
			/// <summary>
			/// Constructor taking reference to creating LoggerConfig
			/// </summary>
			/// <param name="objLoggerConfig">LoggerConfig that creates this ChannelConfig</param>
			public ChannelConfig(LoggerConfig objLoggerConfig)
			{
				Init(objLoggerConfig);
			}

            /// <summary>
            /// Initialisation routine
            /// </summary>
            /// <param name="objLoggerConfig">Pass in the Creating LoggerConfig</param>
			public void Init(LoggerConfig objLoggerConfig)
			{
				// Create our List of properties Ignored by PropertyChange Tracking
                string[] arTempArray = new string[m_arPropertiesToIgnore.Length + 8];
				// Copy original Property Ignore List
				m_arPropertiesToIgnore.CopyTo(arTempArray,0);
				// Add More entries to Ignore List
                arTempArray[m_arPropertiesToIgnore.Length] = "IsDirty";
                arTempArray[m_arPropertiesToIgnore.Length + 1] = "XMLDocument";
                arTempArray[m_arPropertiesToIgnore.Length + 2] = "ID";
                arTempArray[m_arPropertiesToIgnore.Length + 3] = "Description";
                arTempArray[m_arPropertiesToIgnore.Length + 4] = "SensorName";
                arTempArray[m_arPropertiesToIgnore.Length + 5] = XML_LOGGING_FUNCTION_SECTION;
                arTempArray[m_arPropertiesToIgnore.Length + 6] = "LoggingFunctionDescription";
                arTempArray[m_arPropertiesToIgnore.Length + 7] = XML_LOGGING_FUNCTIONS_SECTION;
				// Replace the Ignore List
				m_arPropertiesToIgnore = arTempArray;

                LoggerConfig = objLoggerConfig;

                // New one, therefore we are not a new record
				AcceptChanges();
			}
			
			public virtual void Init(object[] args)
			{
                if (args.Length > 0 && args[0] is LoggerConfig)
                {
                    Init((LoggerConfig)args[0]);
                }
			}

			/// <summary>
			/// Builds a full description of the channel from its logging function and ID
			/// </summary>
			/// <returns>Full channel description</returns>
			public string GetFullDescription()
			{
				string strDescription = "";
				bool blnAnalogue = char.ToUpper(ID[0]) == 'A';
				if (blnAnalogue && LoggingFunction == LoggingFunctionEnum.Flow)
				{
					strDescription = strDescription + LoggerConfig.commonDataResourceManager.GetString("srAnalogue") + " ";
				}
				int intPos = ID.Length - 1;
				if (ID[intPos] == 'a' || ID[intPos] == 'b')
				{
					intPos--;
				}
				int intLength = ID.Length - intPos;
				strDescription += string.Format("{0} {1}", new LoggingFunctionType(LoggingFunction).ToString(), ID.Substring(ID.Length - intLength));
				return strDescription;
			}

			/// <summary>
			/// Finds the LoggingFunctionConfig for the given readings type
			/// </summary>
			/// <param name="eReadingsType">Readings type to look for</param>
			/// <returns>Matching LoggingFunctionConfig or null</returns>
			public LoggingFunctionConfig GetLoggingFunctionConfig(ReadingsTypeEnum eReadingsType)
			{
				LoggingFunctionConfig objFound = null;
				foreach (LoggingFunctionConfig lnLoggingFunction in LoggingFunctions)
				{
					if ((ReadingsTypeEnum)lnLoggingFunction.ReadingsType == eReadingsType)
					{
						objFound = lnLoggingFunction;
						break;
					}
				}
				return objFound;
			}

		    /// <summary>
		    /// This routine is called from all classes of ChannelConfig.  The kind of information 
		    /// obtained is specific to the Channel Classes involved 
		    /// ExceptionThrown = Returns a particular rainfall amount that has been logged and 
		    /// is flagged as being an Exception
		    /// </summary>
		    /// <param name="strMessage">Generic Message ID, to express whether the information 
		    /// obtained is to be in the form of an ExceptionThrown entry</param>
		    /// <param name="arData">Array of data returned as a result of the message</param>
		    public virtual bool GetCustomChannelInfo(string strMessage, ref ArrayList arData)
		    {
		        return false;
		    }

		    #endregion

		    #region Index Converter(s)
		        /// <summary>
                /// Converts channel ID to Index Value
                /// </summary>
                /// <param name="a_strID">ID of the channel, D1a, D1b, A1, D2a, D2b, A2</param>
                /// <returns></returns>
                public static int idToIndex(string a_strID)
                {
                    return idToIndex(a_strID, CHANNEL_IDS);
                }

                /// <summary>
                /// Converts channel ID to Index Value
                /// </summary>
                /// <param name="a_strID">ID of the channel, D1a, D1b, A1, D2a, D2b, A2</param>
                /// <param name="a_arChannelIDs">So that we can support both old and new configs, we specify which set of channel IDs to use</param>
                /// <returns></returns>
                public static int idToIndex(string a_strID, string[] a_arChannelIDs)
                {
                    int intIndex = -1;
                    for (int i = 0; i < a_arChannelIDs.Length; i++)
                    {
                        if (a_arChannelIDs[i].ToUpper() == a_strID.ToUpper())
                        {
                            intIndex = i;
                            break;
                        }
                    }
                    return intIndex;
                }

                /// <summary>
                /// Converts Index to ID string 
                /// </summary>
                /// <param name="a_intIndex">Index value of ChannelID</param>
                /// <returns>Channel ID string</returns>
                public static string IndexToID(int a_intIndex)
                {
                    return CHANNEL_IDS[a_intIndex];
                }

                /// <summary>
                /// Converts old style channel ID to Index Value
                /// </summary>
                /// <param name="a_strID">ID of the channel, 1a, 1b, 1, 2a, 2b, 2</param>
                /// <returns></returns>
                public static int OldStyleIDToIndex(string a_strID)
                {
                    return idToIndex(a_strID, OLD_CHANNEL_IDS);
                }
            #endregion
		    
		    #region Helper Functions
			
			/// <summary>
			/// Sets up the Description of the Meas Type
			/// </summary>
			/// <param name="a_enLoggingFunctionEnum">Enumerated Logging Function Type</param>
			/// <returns>Logging Function Type Description</returns>
			private string GetDescription(LoggingFunctionEnum a_enLoggingFunctionEnum)
			{
				string strDescription = "";

                switch (a_enLoggingFunctionEnum)
                {
                    case LoggingFunctionEnum.ChangeOfState:
                        strDescription = resourceManager.GetString("srChangeOfState");
                        break;
                    case LoggingFunctionEnum.Chlorine:
                        strDescription = resourceManager.GetString("srChlorine");
                        break;
                    case LoggingFunctionEnum.Colour:
                        strDescription = resourceManager.GetString("srColour");
                        break;
                    case LoggingFunctionEnum.Conductivity:
                        strDescription = resourceManager.GetString("srConductivity");
                        break;
                    case LoggingFunctionEnum.Depth:
                        strDescription = resourceManager.GetString("srDepth");
                        break;
                    case LoggingFunctionEnum.DissolvedOxygen:
                        strDescription = resourceManager.GetString("srDissolvedOxygen");
                        break;
                    case LoggingFunctionEnum.Flow:
                        strDescription = resourceManager.GetString("srFlow");
                        break;
                    case LoggingFunctionEnum.Height:
                        strDescription = resourceManager.GetString("srHeight");
                        break;
                    case LoggingFunctionEnum.None:
                        strDescription = resourceManager.GetString("srNone");
                        break;
                    case LoggingFunctionEnum.pH:
                        strDescription = resourceManager.GetString("srPH");
                        break;
                    case LoggingFunctionEnum.Pressure:
                        strDescription = resourceManager.GetString("srPressure");
                        break;
                    case LoggingFunctionEnum.Rainfall:
                        strDescription = resourceManager.GetString("srRainfall");
                        break;
                    case LoggingFunctionEnum.REDOX:
                        strDescription = resourceManager.GetString("srREDOX");
                        break;
                    case LoggingFunctionEnum.Temperature:
                        strDescription = resourceManager.GetString("srTemperature");
                        break;
                    case LoggingFunctionEnum.Turbidity:
                        strDescription = resourceManager.GetString("srTurbidity");
                        break;
                    case LoggingFunctionEnum.Unknown:
                        strDescription = resourceManager.GetString("srUnknown");
                        break;
                    case LoggingFunctionEnum.Volume:
                        strDescription = resourceManager.GetString("srVolume");
                        break;
                }
			    return strDescription;
			}

			/// <summary>
			/// Finds the first direct child element with the given name
			/// </summary>
			/// <param name="name">Name of the element to find</param>
			/// <param name="elParent">Parent element to search</param>
			/// <returns>Matching child element or null</returns>
			private XmlElement GetChildElement(string name, XmlElement elParent)
			{
				foreach (XmlNode lnNode in elParent.ChildNodes)
				{
					if (lnNode is XmlElement && lnNode.Name == name)
					{
						return lnNode as XmlElement;
					}
				}
				return null;
			}

			#endregion
		
		    #region Loading and Saving methods

            /// <summary>
            /// Returns type of LoggingFunctionConfig class - if overridden allows an instance of a different LoggingFunctionconfig type to be used.
            /// </summary>
		    public virtual Type GetLoggingFunctionConfigType()
		    {
		        return typeof(LoggingFunctionConfig);
		    }

		    protected virtual bool LoadChannelXML(XmlElement objChannelConfigNode)
		    {
		        return true;
		    }
		    
		    /// <summary>
			/// Loads ChannelConfig XML data from XML Element
			/// </summary>
			/// <param name="objChannelXmlElement">XML Element containing the Channel Config Data</param>
			public bool LoadXMLData(XmlElement objChannelXmlElement)
			{
				bool       blnReturn = true;

                // Load and assign the ID as shown in the configuration file.
                ID = DalleRex.CommonData.LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "id", LoggerConfig.commonDataResourceManager.GetString("srNoIDFoundForChannel")).Trim();

                Description = LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "Description", LoggerConfig.commonDataResourceManager.GetString("srNoDescriptionFoundForChannel"));

                SensorName = LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "SensorName", LoggerConfig.commonDataResourceManager.GetString("srNoSensorNameFoundForSite"));
                LoggingFunction = (LoggingFunctionEnum)Enum.Parse(typeof(LoggingFunctionEnum), DalleRex.CommonData.LoggerConfig.GetXMLAttributeString(objChannelXmlElement, "MeasurementType", LoggingFunctionEnum.Unknown.ToString()));

                // Now get the custom information if a sensor element exists
                if (LoggerConfig.GetCustomSectionName().Length > 0)
                {
                    XmlElement objSensorInfo = GetChildElement(LoggerConfig.GetCustomSectionName(), objChannelXmlElement);
                    if (objSensorInfo != null)
                    {
                        blnReturn = LoadChannelXML(objSensorInfo);
                    }
                }
                
                // Now get the Logging Function Info (data collection, and event detection settings for each reading type
				XmlNodeList arLoggingFunctions = objChannelXmlElement.GetElementsByTagName(XML_LOGGING_FUNCTION_SECTION);
				foreach (XmlElement lnLoggingFunction in arLoggingFunctions)
				{
				    LoggingFunctionConfig objLoggingFunctionConfig = Activator.CreateInstance(GetLoggingFunctionConfigType(), new object[] { this }) as LoggingFunctionConfig;
				    if (objLoggingFunctionConfig.LoadXMLData(lnLoggingFunction))
				    {
				        LoggingFunctions.Add(objLoggingFunctionConfig);
				    }
				}

				return blnReturn;
			}

		    protected virtual bool SaveChannelXML(XmlElement objChannelConfigElement)
		    {
		        return true;
		    }
		    
		    /// <summary>
            /// Gets XML data containing ChannelConfig data
            /// </summary>
            /// <param name="objChannelXmlElement">XmlElement maintaining ChannelConfig data</param>
            public bool GetXMLData(XmlElement objChannelXmlElement)
            {
                bool blnReturn = true;

                objChannelXmlElement.SetAttribute("id", ID);
                objChannelXmlElement.SetAttribute("Description", Description);
                objChannelXmlElement.SetAttribute("SensorName", SensorName);
                objChannelXmlElement.SetAttribute("MeasurementType", LoggingFunction.ToString());

                if (LoggerConfig.GetCustomSectionName().Length > 0)
                {
                    string strSearchString = string.Format("./*[name()='{0}']", LoggerConfig.GetCustomSectionName());
                    XmlNodeList arCustomSectionNode = objChannelXmlElement.SelectNodes(strSearchString);
                    foreach(XmlElement lnCustomSectionNode in arCustomSectionNode)
                    {
                        objChannelXmlElement.RemoveChild(lnCustomSectionNode);
                    }
                    
                    XmlElement objCustomSectionElement = objChannelXmlElement.AppendChild(XMLDocument.CreateElement(LoggerConfig.GetCustomSectionName(), objChannelXmlElement.NamespaceURI)) as System.Xml.XmlElement;
                    blnReturn = blnReturn && SaveChannelXML(objCustomSectionElement);
                    if (!objCustomSectionElement.HasAttributes && objCustomSectionElement.IsEmpty)
                    {
                        // If the element has no attributes, and is empty, remove it.
                        objChannelXmlElement.RemoveChild(objCustomSectionElement);
                    }
                }
                
                // Now set Logging Function Info (data collection, and event detection settings for each reading type
                if (this.LoggingFunctions.Count > 0)
                {
                    XmlNodeList  lnLoggingFunctionsNodes = objChannelXmlElement.GetElementsByTagName(XML_LOGGING_FUNCTIONS_SECTION);
                    XmlElement   objLoggingFunctionXmlElement = null;
                    bool         blnNewCreated = false;
                    // Get Our current section from the Document Template
                    if (lnLoggingFunctionsNodes.Count == 0)
                    {
                        objLoggingFunctionXmlElement = XMLDocument.CreateElement(XML_LOGGING_FUNCTIONS_SECTION);
                        blnNewCreated = true;
                    }
                    else
                    {
                        objLoggingFunctionXmlElement = lnLoggingFunctionsNodes.Item(0) as XmlElement;

                        // Now find any Logging Element without a corresponding entry in Logging Element List and remove them
                        XmlNodeList lnLoggingFunctions = objLoggingFunctionXmlElement.GetElementsByTagName(XML_LOGGING_FUNCTION_SECTION);
                        ArrayList arDeleteNodes = new ArrayList();
                        foreach (XmlElement lnLoggingFunctionNode in lnLoggingFunctions)
                        {
                            string strLoggingFunctionTypeValue = lnLoggingFunctionNode.GetAttribute("Type");
                            bool blnFound = false;
                            foreach (LoggingFunctionConfig lnChannelLoggingFunction in LoggingFunctions)
                            {
                                // Check The Name against the LoggingFunctionType Name
                                if (lnChannelLoggingFunction.ReadingsType.ToString(true).Equals(strLoggingFunctionTypeValue))
                                {
                                    blnFound = true;
                                    break;
                                }
                            }
                            if (!blnFound)
                            {
                                // Delete Node This time Round
                                arDeleteNodes.Add(lnLoggingFunctionNode);
                            }
                        }
                        
                        // Actually Delete Nodes
                        foreach (XmlElement lnLoggingFunctionNode in arDeleteNodes)
                        {
                            objLoggingFunctionXmlElement.RemoveChild(lnLoggingFunctionNode);
                        }
                    }

                    foreach (LoggingFunctionConfig lnLoggingFunction in LoggingFunctions)
                    {
                        // Get Our current section from the Document Template
                        bool blnCreateElement = false;
                        // Try find the Element that matches the Logging Function Type
                        XmlElement objSiteLoggingElement = null;
                        XmlNodeList arElementList = objLoggingFunctionXmlElement.GetElementsByTagName(XML_LOGGING_FUNCTION_SECTION);
                        foreach (XmlElement lnElement in arElementList)
                        {
                            string strValue = lnElement.GetAttribute("Type");
                            if (lnLoggingFunction.ReadingsType.ToString(true).Equals(strValue))
                            {
                                // We have found A match
                                objSiteLoggingElement = lnElement;
                                // Update our exising 
                                break;
                            }
                        }
                        // If the right Type could not be found then create a new one
                        if (objSiteLoggingElement == null)
                        {
                            objSiteLoggingElement = XMLDocument.CreateElement(XML_LOGGING_FUNCTION_SECTION);
                            blnCreateElement = true;
                        }
                        // Create the var element Element and assign the new variable to it
                        if (lnLoggingFunction.GetXMLData(objSiteLoggingElement))
                        {
                            if (blnCreateElement)
                            {
                                objLoggingFunctionXmlElement.AppendChild(objSiteLoggingElement);
                            }
                        }
                    }

                    if (blnNewCreated)
                    {
                        objChannelXmlElement.AppendChild(objLoggingFunctionXmlElement);
                    }
                }

                return blnReturn; 
            }

		    #endregion
		}
}
