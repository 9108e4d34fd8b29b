using System;
using System.Xml;
using System.Text;
using System.Collections;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Summary description for LoggingFunctionConfig.
	/// </summary>
	public class LoggingFunctionConfig : PropertyChangeTracker
	{
		#region XML Section Names
        
            private const string XML_EVENTS_SECTION = "Events";
            private const string XML_EVENT_SECTION = "Event";
        
        #endregion

        #region Public members
		    public ReadingsType ReadingsType = ReadingsTypeEnum.Unknown;
		    public DataUnitsType DataUnits = DataUnitsEnum.Unknown;
		    public TimeSpan DataInterval = new TimeSpan();
		    public readonly ChannelConfig ChannelConfig;
		    public bool AllowZeroInterval = true;
		    public EventConfigList Events = new EventConfigList();

            /// <summary>
            /// Reference to the XML Document containing the ChannelConfig's parent LoggerConfig information
            /// </summary>
            public XmlDocument XMLDocument
            {
                get { return ChannelConfig.XMLDocument; }
            }
            #endregion

            public LoggingFunctionConfig(ChannelConfig objChannelConfig)
		    {
		        ChannelConfig = objChannelConfig;
		    }

		    /// <summary>
		    /// This routine is called from all classes of LoggingFunctionConfig.  The kind of information 
		    /// obtained is specific to the Logging Function Classes involved 
		    /// ExceptionThrown = Returns a particular rainfall amount that has been logged and 
		    /// is flagged as being an Exception
		    /// </summary>
		    /// <param name="strMessage">Generic Message ID, to express whether the information 
		    /// obtained is to be in the form of an ExceptionThrown entry</param>
		    /// <param name="arData">Array of data returned as a result of the message</param>
		    public virtual bool GetCustomLoggingFunctionInfo(string strMessage, ref ArrayList arData)
		    {
		        return false;
		    }
		    

		    /// <summary>
		    /// Returns type of EventConfig class - if overridden allows an instance of a different EventConfig type to be used.
		    /// </summary>
		    public virtual Type GetEventConfigType()
		    {
		        return typeof(EventConfig);
		    }
		    
		    #region Loading and Saving methods

            protected virtual bool LoadLoggingFunctionXML(XmlElement objLoggingFunctionConfigNode)
		    {
		        return true;
		    }
		    
		    /// <summary>
            /// Loads LoggingFunction data from XML Element
            /// </summary>
            /// <param name="objLoggingFunctionXmlElement">XML Element containing the Site Config Data</param>
            public bool LoadXMLData(XmlElement objLoggingFunctionXmlElement)
            {
                bool        blnReturn = true;

                this.ReadingsType = ReadingsType.Parse(DalleRex.CommonData.LoggerConfig.GetXMLAttributeString(objLoggingFunctionXmlElement, "Type", LoggerConfig.commonDataResourceManager.GetString("srNoTypeFoundForLoggerConfig")));
                try
                {
                    this.DataUnits = DataUnitsType.Parse(DalleRex.CommonData.LoggerConfig.GetXMLAttributeString(objLoggingFunctionXmlElement, "MeasUnits", LoggerConfig.commonDataResourceManager.GetString("srNoUnitsFoundForLoggerConfig")), true);
                }
                catch
                {
                    this.DataUnits = new DataUnitsType(DataUnitsEnum.Unknown);
                }

                string strDataInterval = DalleRex.CommonData.LoggerConfig.GetXMLAttributeString(objLoggingFunctionXmlElement, "Interval", LoggerConfig.commonDataResourceManager.GetString("srNoIntervalFoundForLoggerConfig"));
			    try
			    {
			        this.DataInterval = TimeSpan.FromSeconds(Convert.ToDouble(strDataInterval));
			    }
			    catch (Exception ex)
			    {
			        throw new LoggedDataException(string.Format("{0} {1}", this.ChannelConfig.LoggerConfig.SiteName, LoggerConfig.commonDataResourceManager.GetString("srDataIntervalInvalid")), ex);
			    }
			    if (Convert.ToInt64(this.DataInterval.TotalMilliseconds * 1000) == 0 && !this.AllowZeroInterval)
			    {
			        throw new LoggedDataException(string.Format("{0} {1}", this.ChannelConfig.LoggerConfig.SiteName, LoggerConfig.commonDataResourceManager.GetString("srDataIntervalMustBeGreater")));
			    }
			    // Now get the events config if version is 1.03 or greater 
			    if (this.ChannelConfig.LoggerConfig.ConfigVersion >= 1.03)
			    {
			        // Now get Event Config Info from XMLDOc
			        XmlNodeList arEventConfig = objLoggingFunctionXmlElement.GetElementsByTagName(XML_EVENT_SECTION);
			        foreach (XmlElement lnEventConfig in arEventConfig)
			        {
			            if (this.ChannelConfig.LoggerConfig.ConfigVersion > 1.03 || lnEventConfig.HasAttribute("Type"))
			            {
			                // Now Read In the Info for the Event
			                EventConfig objEventConfig = Activator.CreateInstance(GetEventConfigType(), new object[] { this }) as EventConfig;
			                if (objEventConfig.LoadXMLData(lnEventConfig))
			                {
			                    this.Events.Add(objEventConfig);
			                }
			            }
			        }
			    }

			    // Now get the custom information if a sensor element exists
			    if (this.ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
			    {
			        XmlNodeList arItems = objLoggingFunctionXmlElement.GetElementsByTagName(this.ChannelConfig.LoggerConfig.GetCustomSectionName());
			        if (arItems.Count > 0)
			        {
			            blnReturn = blnReturn && LoadLoggingFunctionXML(arItems[0] as XmlElement);
			        }
			    }

			    return blnReturn;
			}

            protected virtual bool SaveLoggingFunctionXML(XmlElement objLoggingFunctionConfigElement)
		    {
		        return true;
		    }
		    
		    /// <summary>
			/// Sets up XML data from Logging Function data
			/// </summary>
			/// <param name="objLoggingFunctionXmlElement">XmlElement maintaining LoggingFunction data</param>
			public bool GetXMLData(XmlElement objLoggingFunctionXmlElement)
			{
			    bool blnReturn = true;

			    objLoggingFunctionXmlElement.SetAttribute("Type", this.ReadingsType.ToString(true));
                objLoggingFunctionXmlElement.SetAttribute("MeasUnits", this.DataUnits.ToString(true));
			    objLoggingFunctionXmlElement.SetAttribute("Interval", this.DataInterval.TotalSeconds.ToString());

			    if (this.ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
			    {
			        XmlNodeList arNode = objLoggingFunctionXmlElement.GetElementsByTagName(this.ChannelConfig.LoggerConfig.GetCustomSectionName());
			        if (arNode.Count > 0)
                    {
			            objLoggingFunctionXmlElement.RemoveChild(arNode[0]);
			        }
			        XmlElement objCustomSectionElement = objLoggingFunctionXmlElement.AppendChild(XMLDocument.CreateElement(this.ChannelConfig.LoggerConfig.GetCustomSectionName())) as System.Xml.XmlElement;
			        SaveLoggingFunctionXML(objCustomSectionElement);
			        
			        if (!objCustomSectionElement.HasAttributes && objCustomSectionElement.IsEmpty)
			        {
			            // If the element has no attributes, and is empty, remove it.
			            objLoggingFunctionXmlElement.RemoveChild(objCustomSectionElement);
			        }
			    }

			    // Now Save Our Event Config Info entries, in place of those saved before
			    XmlNodeList arEventsNode = objLoggingFunctionXmlElement.GetElementsByTagName(XML_EVENTS_SECTION);
			    if (arEventsNode.Count > 0)
			    {
			        objLoggingFunctionXmlElement.RemoveChild(arEventsNode[0]);
			    }
			    if (this.Events.Count > 0)
			    {
			        XmlElement objEventsElement = XMLDocument.CreateElement(XML_EVENTS_SECTION);
			        foreach (EventConfig lnEvent in this.Events)
			        {
			            XmlElement objEventElement = XMLDocument.CreateElement(XML_EVENT_SECTION);
			            if (lnEvent.GetXMLData(objEventElement))
			            {
			                objEventsElement.AppendChild(objEventElement);
			            }
			        }
			        objLoggingFunctionXmlElement.AppendChild(objEventsElement);
			    }

			    return blnReturn;
			}

		    #endregion
	}
}
