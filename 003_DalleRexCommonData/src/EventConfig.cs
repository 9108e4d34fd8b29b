using System;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Xml;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	/// <summary>
    /// This class is responsible for containing the configuration of logger events
    /// </summary>
    public class EventConfig : PropertyChangeTracker
	{
        /// <summary>
        /// A reference of the LoggingFunctionConfig object responsible to log the event.
        /// </summary>
        public readonly LoggingFunctionConfig LoggingFunctionConfig;

        /// <summary>
        /// Gets the XmlDocument of the logging function configuration
        /// </summary>
        public XmlDocument XMLDocument
        {
            get
            {
                return LoggingFunctionConfig.XMLDocument;
            }
        }

        #region Constructors

        /// <summary>
        /// Create an EventConfigobject with all of the properties set to zero or false.
        /// </summary>
        public EventConfig() : this(EventSetupType.NotSet, 0, 0, 0, false)
        {
        }

        /// <summary>
        /// Create an EventConfig object with the specified values.
        /// </summary>
        /// <param name="eEventType">The type of event</param>
        /// <param name="dHighThreshold">The highest value of the threshold set for the event</param>
        /// <param name="dLowThreshold">The lowest value of the threshold set for the event</param>
        /// <param name="dDeadband">The percentage value that the threshold should be before an event occurs</param>
        /// <param name="bAlarm">Whether the event should issue an alarm</param>
        public EventConfig(EventSetupType eEventType, double dHighThreshold, double dLowThreshold, double dDeadband, bool bAlarm)
        {
            EventType = eEventType;
            HighThreshold = dHighThreshold;
            LowThreshold = dLowThreshold;
            Deadband = dDeadband;
            Alarm = bAlarm;
        }

        /// <summary>
        /// Create an EventConfigobject with all of the properties set to zero or false.
        /// </summary>
        /// <param name="objLoggingFunctionConfig"></param>
        public EventConfig(LoggingFunctionConfig objLoggingFunctionConfig)
            : this(objLoggingFunctionConfig, EventSetupType.NotSet, 0, 0, 0, false)
        {
        }

        /// <summary>
        /// Create an EventConfig object with the specified values.
        /// </summary>
        /// <param name="objLoggingFunctionConfig">A reference of the LoggingFunctionConfig object responsible to log the event.</param>
        /// <param name="eEventType">The type of event</param>
        /// <param name="dHighThreshold">The highest value of the threshold set for the event</param>
        /// <param name="dLowThreshold">The lowest value of the threshold set for the event</param>
        /// <param name="dDeadband">The percentage value that the threshold should be before an event occurs</param>
        /// <param name="bAlarm">Whether the event should issue an alarm</param>
        public EventConfig(LoggingFunctionConfig objLoggingFunctionConfig, EventSetupType eEventType, double dHighThreshold, double dLowThreshold,
            double dDeadband, bool bAlarm)
        {
            LoggingFunctionConfig = objLoggingFunctionConfig;
            EventType = eEventType;
            HighThreshold = dHighThreshold;
            LowThreshold = dLowThreshold;
            Deadband = dDeadband;
            Alarm = bAlarm;
        }
        #endregion
    
        #region Public Properties


        /// <summary>
        /// Gets or Sets a double value representing a measured quantity.
        /// </summary>
        public double Threshold
        {
            get
            {
                return HighThreshold;
            }
            set
            {
                HighThreshold = value;
            }
        }

        /// <summary>
        /// The highest value of the threshold set for the event
        /// </summary>
        public double HighThreshold;

        /// <summary>
        /// The lowest value of the threshold set for the event
        /// </summary>
        public double LowThreshold;

        /// <summary>
        /// The percentage value that the threshold should be before an event occurs
        /// </summary>
        public double Deadband;

        /// <summary>
        /// The type of event
        /// </summary>
        public EventSetupType EventType;


        /// <summary>
        /// Whether the event should issue an alarm
        /// </summary>
        public bool Alarm;

        #endregion
        
        
        /// <summary>
        /// This should be overriden like this:
        /// 1. Set strMessage to appropriate message and if arData contains an object that pertains to the message all set it to that object and return true
        /// 2. Else if not the appropriate message then return false.
        /// </summary>
        /// <param name="strMessage">The resource string to test</param>
        /// <param name="arData">The object associated with the resource string value.</param>
        /// <returns>True or False depending on whether the resource string contains a message relavent to the event</returns>
        public virtual bool GetCustomEventInfo(string strMessage, ref ArrayList arData)
        {
            return false;
        }

        #region XML config handling
        
        /// <summary>
        /// Load the event configuration from the configuration XML
        /// </summary>
        /// <param name="objEventConfigNode">The configuration XML for the event from the logger</param>
        /// <returns>A boolean as to whether the configuration was successfully loaded</returns>
        protected virtual bool LoadEventXML(XmlElement objEventConfigNode)
        {
            return true;
        }

        private static LanguageConversion lc = new LanguageConversion();
        public static double ParseDouble(string strValue)
        {
            double dRetVal = 0;
            if (!double.TryParse(strValue, NumberStyles.Any, lc.NumberFormat, out dRetVal))
            {
                if (strValue.ToUpper() == "INFINITY")
                {
                    dRetVal = double.PositiveInfinity;
                }
                else if (strValue.ToUpper() == "NAN")
                {
                    dRetVal = double.NaN;
                }
            }
            return dRetVal;
        }

        /// <summary>
        /// Load the event configuration from an event xml element supplied
        /// </summary>
        /// <param name="objEventXmlElement">The event xml element to read</param>
        /// <returns>A boolean as to whether the configuration was successfully loaded</returns>
        public bool LoadXMLData(XmlElement objEventXmlElement)
        {
            bool bRetVal = true;
            if (this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.ConfigVersion >= 1.03)
            {
                try
                {
                    EventType = (EventSetupType)Enum.Parse(typeof(EventSetupType), LoggerConfig.GetXMLAttributeString(objEventXmlElement, "Type", LoggerConfig.commonDataResourceManager.GetString("srNoTypeFoundForEvent")));
                    if (objEventXmlElement.HasAttribute("HighThreshold"))
                    {
                        HighThreshold = ParseDouble(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "HighThreshold", ""));
                    }
                    if (objEventXmlElement.HasAttribute("LowThreshold"))
                    {
                        LowThreshold = ParseDouble(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "LowThreshold", ""));
                    }
                    if (objEventXmlElement.HasAttribute("Deadband"))
                    {
                        Deadband = ParseDouble(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "Deadband", ""));
                    }
                    if (objEventXmlElement.HasAttribute("Alarm"))
                    {
                        Alarm = bool.Parse(LoggerConfig.GetXMLAttributeString(objEventXmlElement, "Alarm", ""));
                    }
                }
                catch (Exception e)
                {
                    throw new LoggedDataException(string.Format("{0} - {1}\n{2} {3}", this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.SiteName, this.LoggingFunctionConfig.ChannelConfig.Description, this.EventType, LoggerConfig.commonDataResourceManager.GetString("srSetupXMLEventError")), e);
                }
                //Check to see if any other section should be loaded
                if (this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
                {
                    XmlNodeList objUnknownNodes = objEventXmlElement.GetElementsByTagName(this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName());
                    if (objUnknownNodes.Count > 0)
                    {
                        bRetVal = bRetVal && LoadEventXML(objUnknownNodes[0] as XmlElement);
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Save the event configuration in the gievn event element.
        /// </summary>
        /// <param name="objEventConfigElement">An event XML element to save to</param>
        /// <returns>A boolean as to whether the configuration was saved to the event XML element ok.</returns>
        protected virtual bool SaveEventXML(XmlElement objEventConfigElement)
        {
            return true;
        }

        /// <summary>
        /// Save the event configuration to an event xml element supplied
        /// </summary>
        /// <param name="objEventXmlElement">The event xml element to write to</param>
        /// <returns>A boolean as to whether the configuration was successfully saved</returns>
        public bool GetXMLData(XmlElement objEventXmlElement)
        {
            bool bRetVal = true;
            objEventXmlElement.SetAttribute("Type", EventType.ToString());
            bool bThresholdAndDeadband = (EventType == EventSetupType.GreaterThanThreshold || EventType == EventSetupType.LowerThanThreshold || EventType == EventSetupType.OutsideThresholds);
            if (EventType == EventSetupType.GreaterThanThreshold || EventType == EventSetupType.OutsideThresholds)
            {
                objEventXmlElement.SetAttribute("HighThreshold", HighThreshold.ToString("F2"));
            }
            if (EventType == EventSetupType.LowerThanThreshold || EventType == EventSetupType.OutsideThresholds)
            {
                objEventXmlElement.SetAttribute("LowThreshold", LowThreshold.ToString("F2"));
            }
            if (bThresholdAndDeadband)
            {
                objEventXmlElement.SetAttribute("Deadband", Deadband.ToString("F2"));
                objEventXmlElement.SetAttribute("Alarm", Alarm.ToString());
            }
            //Check to see if any other section should be saved
            if (this.LoggingFunctionConfig != null && this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName().Length > 0)
            {
                XmlNodeList objNodes = objEventXmlElement.GetElementsByTagName(this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName());
                if (objNodes.Count > 0)
                {
                    objEventXmlElement.RemoveChild(objNodes[0]);
                }
                XmlElement objEventXmlCustomSection = objEventXmlElement.AppendChild(
                    this.XMLDocument.CreateElement(this.LoggingFunctionConfig.ChannelConfig.LoggerConfig.GetCustomSectionName())) as XmlElement;
                this.SaveEventXML(objEventXmlCustomSection);
                if (!objEventXmlCustomSection.HasAttributes && objEventXmlCustomSection.IsEmpty)
                {
                    objEventXmlElement.RemoveChild(objEventXmlCustomSection);
                }
            }
            return bRetVal;
        }
        #endregion

	}
}
