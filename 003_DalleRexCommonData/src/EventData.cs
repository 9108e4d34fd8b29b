/*
 * Keeps timestamped event entries grouped into blocks, each block identified by a block type and a
 * channel string, all held in one list. Entries arrive either as XML text, which is parsed under a
 * fixed culture and sorted by time within each group, or as entry lists. Each entry is routed to
 * the block matching its own type and channel, blocks are created on demand, and the earliest and
 * latest event times are tracked. The blocks can be written back out in the same XML shape. From
 * one block a LoggingFunction is built, either as one on/off point per event or, for rain gauge,
 * pump and overflow blocks, as one derived value per fixed interval, where each interval's high
 * time and state counts go to a per-type calculation that fills in the value, units and function
 * type.
 */
namespace DalleRex.CommonData
{
    #region using System ...
    using System;
    using System.Text;
    using System.Collections;
    using System.Globalization;
    using System.Reflection;
    using Valmebex.Utilities;
    using System.Collections.Specialized;
    using System.Xml;
    using System.Windows.Forms;
    using DalleRex.CommonLib;
    using System.Threading;
    #endregion
	/// <summary>
	/// Causes Event data to be stored as a list of EventEntry objects
	/// </summary>
    public class EventData
    {
		#region Delegates
		/// <summary>
		/// Signature shared by CalculateFlowRate, CalculateRainfall and CalculateOverflow. A
		/// handler reads the interval figures from the arguments, writes Average, DataUnits and
		/// LoggingFunction back into them, and returns whether that interval's value is kept.
		/// </summary>
		public delegate bool DerivedDataEventHandler(	object sender, DerivedDataEventArgs e); 
		#endregion
		
		#region Members
        //Strings
        public const string DEFAULT_CULTURE = "en-GB";
        /// <summary>
        /// Key under which each block's channel is stored in its ExtraParameters. Lookups elsewhere
        /// that use "channel" reach the same entry because StringDictionary keys are
        /// case-insensitive.
        /// </summary>
        public const string CHANNEL = "Channel";
        /// <summary>
        /// Written into the root namespace attribute with two decimals, so 1.01 appears as "1.01".
        /// </summary>
        private const double XML_VERSION = 1.01;
        private const string XML_HEADER = "PWEML";
        /// <summary>
        /// Instance field read from the static resMan, which already exists because static
        /// initialisers run before any instance is built. It is passed to EDNoDataFoundException
        /// when a site holds no EventData elements.
        /// </summary>
        private string ERROR_MESSAGE_FORMAT = resMan.GetString("srNoEventDataFound");
        /// <summary>
        /// Declared before m_strDefaultEventsDescription because static initialisers run in textual
        /// order, so it exists when that field reads its string.
        /// </summary>
        internal static ResourceManagerEx resMan = new ResourceManagerEx("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Static, so setting FullDescription on any instance changes it for every EventData at
        /// once.
        /// </summary>
        public static string m_strDefaultEventsDescription = resMan.GetString("srEvents");

		//Lists
        private ArrayList m_arEventDataBlocks = new ArrayList(); // must be an array of EventDataBlock objects
		
		//DateTime
		private DateTime m_dtStart = new DateTime(2099, 1, 1);
		/// <summary>
		/// The start begins far in the future and the end far in the past, so the first event seen
		/// replaces both. LoadXMLData resets them to these values before each load.
		/// </summary>
		private DateTime m_dtEnd = new DateTime(1976, 1, 1);

        /// <summary>
        /// Supplies the date format used to parse and write event times and the LastRead parameter.
        /// </summary>
        LanguageConversion lcConversion = new LanguageConversion();
        #endregion
		
		#region Derived data
		/// <summary>
		/// Calculates the flow rate for a pump using the ammount of time the channel 
		/// was in the High state and the configured flow rate
		/// </summary>
		/// <returns>Always returns true</returns>
		private bool CalculateFlowRate(object sender, DerivedDataEventArgs e)
		{
            LanguageConversion lngConversion = new DalleRex.CommonLib.LanguageConversion();
			EventDataBlock objPumpEventDataBlock = GetEventDataBlock(e.EventDataBlockType, e.Channel);

            // The rate comes from the stored block's FlowRate parameter. When that parameter is
            // absent the rate is 0, and so is the average.
            double dblFlowRate = objPumpEventDataBlock.ExtraParameters.ContainsKey("FlowRate") ? double.Parse(objPumpEventDataBlock.ExtraParameters["FlowRate"], lngConversion.NumberFormat) : 0.0;
			// High time is rounded to whole seconds first. Example: FlowRate 2.0 and a high time
			// of 899.6 s round to 900 s, giving a volume of 1800, and over a 3600 s interval the
			// average is 1800 / 3600 = 0.5.
			TimeSpan tsDischargeTime = new TimeSpan( 0, 0, 0, (int)Math.Round(e.HighTime.TotalSeconds, 0) );
			double dblTotalVolume = dblFlowRate * tsDischargeTime.TotalSeconds;
			// With no high time the average is set to 0 without reaching the division.
			e.Average = (tsDischargeTime.TotalSeconds > 0 ? dblTotalVolume/e.Interval.TotalSeconds : 0);
			e.DataUnits = DataUnitsEnum.CubicMetresPerHour;
			e.LoggingFunction = LoggingFunctionEnum.Flow;
			
			return true;
		}

		/// <summary>
		/// Calculates the rainfall for a <see cref="EventDataBlockTypes.RainGauge">RainGauge</see> using the
		/// number of times the channel went from high to low
		/// </summary>
		/// <returns>Always returns true</returns>
		private bool CalculateRainfall(object sender, DerivedDataEventArgs e)
		{
			EventDataBlock objRainGaugeEventDataBlock = GetEventDataBlock(e.EventDataBlockType, e.Channel);
			
			// Only the stored block's HeightPerTip parameter is used. When it is missing, "0.00"
			// is converted instead, so every result is zero.
			double dValueHeightPerTip =	objRainGaugeEventDataBlock.ExtraParameters.ContainsKey("HeightPerTip") ?
				DalleRex.CommonLib.LanguageConversion.NumberSeparatorDouble(objRainGaugeEventDataBlock.ExtraParameters["HeightPerTip"]) : DalleRex.CommonLib.LanguageConversion.NumberSeparatorDouble("0.00");
			
			// Each low-state event counts as one tip. Example: HeightPerTip 0.2 and 5 low-state
			// events over a 3600 s interval give 0.2 × 5 × 3600 / 3600 = 1.0 per hour, which the
			// next step scales by 24 to 24.0 per day.
			double dTipsPerHour = (dValueHeightPerTip * e.LowStateCount * 3600) / e.Interval.TotalSeconds;
			double dTotalMilliMetres = dTipsPerHour * 24;
			e.Average =				 dTotalMilliMetres;
			e.DataUnits = DataUnitsEnum.MilliMetresPerDay;
			e.LoggingFunction = LoggingFunctionEnum.Rainfall;

			return true;
		}

        /// <summary>
        /// A simple sum of the High state values for the overflow channel 
        /// and the number of transitions into the HighState
        /// </summary>
        public bool CalculateOverflow(object sender, DerivedDataEventArgs e)
        {
            EventDataBlock objOverflowDataBlock = GetEventDataBlock(e.EventDataBlockType, e.Channel);
            TimeSpan dischargeTime = new TimeSpan(0, 0, 0, (int)Math.Round(e.HighTime.TotalSeconds, 0));
            // Packs two numbers into one value: the transition count goes into the upper 32 bits
            // and the rounded high seconds into the lower 32. Example: 3 transitions and 125 s
            // give 3 × 4294967296 + 125 = 12884902013.
            e.Average = (((UInt64)e.HighStateCount) << 32) | ((UInt64)dischargeTime.TotalSeconds);
            e.DataUnits = DataUnitsEnum.OnOff;
            e.LoggingFunction = LoggingFunctionEnum.Flow;

            return true;
        }
		#endregion
		
		#region Constructor (s)
		/// <summary>
		/// Constructor
		/// </summary>
		public EventData() : this(new ArrayList(), EventDataBlockTypes.All, "") {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_arEventDataEntries">Array of EventdataEntries</param>
        public EventData(ArrayList a_arEventDataEntries) : this(a_arEventDataEntries, EventDataBlockTypes.Generic, "") {}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="a_arEventDataEntries">Array of EventdataEntries</param>
        public EventData(ArrayList a_arEventDataEntries, EventDataBlockTypes eType, string a_strChannel)
		{
            // A null or empty list leaves the object with no blocks. This is how the parameterless
            // constructor, which passes type All, avoids the exception below.
            if (a_arEventDataEntries != null && a_arEventDataEntries.Count > 0)
            {
                    if (eType != EventDataBlockTypes.All)
                    {
                        // The temporary block only carries the entries and the channel parameter.
                        // SetEventDataBlock copies its entries into the stored blocks, each entry
                        // going to the block that matches its own type and channel, and the
                        // temporary block itself is not kept.
                        EventDataBlock objEventDataBlock = new EventDataBlock(a_arEventDataEntries, eType);
                        objEventDataBlock.ExtraParameters.Add(CHANNEL, a_strChannel);
                        SetEventDataBlock(objEventDataBlock);
                    }
                    else
                    {
                        throw new Exception("Cannot add new data of type all");
                    }
            }
		}
		#endregion
		
		#region Event Data manipulation
        /// <summary>
        /// Appends the entry to the block for the given type and the entry's channel. When no block
        /// matches, a new block with that channel is created and listed. The entry goes at the end
        /// rather than by time, and StartDate and EndDate are left unchanged.
        /// </summary>
        public EventDataBlock AddEvent(ChangeOfStateEventEntry evt, EventDataBlockTypes type)
        {
            EventDataBlock edb = GetEventDataBlock(type, evt.Channel);
            if (edb == null)
            {
                edb = new EventDataBlock(type);
                m_arEventDataBlocks.Add(edb);

                if (edb.EventDataEntries == null)
                {
                    edb.EventDataEntries = new ArrayList();
                }

                edb.ExtraParameters.Add(CHANNEL, evt.Channel);
            }

            edb.EventDataEntries.Add(evt);
            return edb;


        }

        /// <summary>
        /// Same as the two-argument overload, with no extra parameters.
        /// </summary>
        public void AddEventDataBlock(ArrayList a_lstEventData)
        {
            AddEventDataBlock(a_lstEventData, null);
        }

        /// <summary>
        /// Each entry is routed separately. Its channel comes from ChannelEventEntry and its block
        /// type from ChangeOfStateEventEntry (Generic otherwise), then GetEventDataBlockEx finds or
        /// creates the matching block, so one list can fill several blocks. The same extra
        /// parameters are applied to every block an entry reaches.
        /// </summary>
        public void AddEventDataBlock(ArrayList a_lstEventData, StringDictionary objExtraParameters)
        {
            foreach (EventEntry objEventEntry in a_lstEventData)
            {
                EventDataBlockTypes eType = EventDataBlockTypes.Generic;
                EventDataBlock objDataBlock = null;
                string strChannel = "";

                if (objEventEntry is ChannelEventEntry)
                {
                    strChannel = ((ChannelEventEntry)objEventEntry).Channel;
                }
                if (objEventEntry is ChangeOfStateEventEntry)
                {
                    eType = ((ChangeOfStateEventEntry)objEventEntry).DataBlockType;
                }

                //Find the appropriate EventDataBlock to add the EventEntry to
                objDataBlock = GetEventDataBlockEx(eType, strChannel);
                objDataBlock.AddParameters(objExtraParameters);
                if (!(objEventEntry is ChannelEventEntry))
                {
                    // Entries without a channel always leave their block's channel empty,
                    // overriding any Channel value the extra parameters just applied. Because an
                    // empty-channel lookup returns the first block of the type whatever its
                    // channel, that block's channel is cleared as well.
                    objDataBlock.ExtraParameters[CHANNEL] = "";
                }
                objDataBlock.AddEvent(objEventEntry);

				// Start and end only ever widen, so adding entries never narrows the recorded
				// range.
				if (objEventEntry.EventTime < m_dtStart)
					m_dtStart = objEventEntry.EventTime;

				if (objEventEntry.EventTime > m_dtEnd)
					m_dtEnd = objEventEntry.EventTime;
            }
            return;
        }

        /// <summary>
        /// Copies every block of another EventData into this one, each with its own extra
        /// parameters, through the same per-entry routing.
        /// </summary>
        public void AddEventDataBlock(EventData a_objEventData)
        {
            foreach (EventDataBlock objEventDataBlock in a_objEventData.EventDataBlocks)
            {
                AddEventDataBlock(objEventDataBlock.EventDataEntries, objEventDataBlock.ExtraParameters);
            }
        }


		/// <summary>
		/// Parses the XML text and adds its entries through AddEventDataBlock. It returns true once
		/// at least one EventData group of the requested type was processed, and type All takes
		/// every group. StartDate and EndDate are reset and rebuilt from the parsed times, while
		/// blocks already held are kept and receive the new entries.
		/// </summary>
		public bool LoadXMLData(string strXML, EventDataBlockTypes eType)
		{
            bool bOut = false;
            
            //Prepare the Culture
            CultureInfo objOldCulture = Thread.CurrentThread.CurrentCulture;
            // Dates and numbers are parsed under this fixed culture. The finally block puts the
            // caller's culture back even when parsing throws.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);
			try
			{
                XmlDocument objDoc = new XmlDocument();
                // With no resolver, external resources referenced by the document are not fetched
                // while loading.
                objDoc.XmlResolver = null;
                objDoc.LoadXml(strXML);
                m_dtStart = new DateTime(2099, 1, 1);
                m_dtEnd = new DateTime(1976, 1, 1);
                // Used together with the previous time to spread out events that share one
                // timestamp.
                int iDuplicateCounter = 0;
                DateTime dtPreviousDateTime = DateTime.MinValue;

                // Only the first Site element's ID is read, but EventData elements are collected
                // from the whole document, whichever Site they sit under.
                XmlNodeList oFirstSite = objDoc.GetElementsByTagName("Site");
                if (oFirstSite.Count > 0)
                {
                    //Retrieve Site name
                    SiteName = EventData.GetXMLAttributeValue(oFirstSite[0], "ID", "No site ID found for site");

                    //Retrieve EventData XmlNodes
                    XmlNodeList EventDataCollection = objDoc.GetElementsByTagName("EventData");
                    if (EventDataCollection.Count > 0)
                    {
                        foreach (XmlElement loggerGroup in EventDataCollection)
                        {
                            //Retrieve data type
                            string strType = loggerGroup.HasAttribute("Type") ? loggerGroup.Attributes["Type"].Value : EventDataBlockTypes.Generic.ToString();
                            if (strType.Length == 0)
                                strType = EventDataBlockTypes.Generic.ToString();
                            // The Type attribute is matched to the enum ignoring case, and a
                            // missing or empty attribute means Generic. This parse runs before the
                            // type filter, so a name that matches no member makes Enum.Parse throw
                            // even for a group that was not requested.
                            EventDataBlockTypes eConvertedType = (EventDataBlockTypes)Enum.Parse(typeof(EventDataBlockTypes), strType, true);

                            //Only process the chosen data type (or all of the types)
                            if (eType == EventDataBlockTypes.All || eType.ToString().ToUpper() == strType.ToUpper())
                            {
                                XmlNodeList eventEntries = loggerGroup.ChildNodes;

                                 try
                                {
                                    ArrayList lstEventEntries = new ArrayList();
                                    foreach (XmlNode xmlEvents in eventEntries)
                                    {
                                        EventEntry Event = null;
                                        EventType eEventType = 
											(EventType)Enum.Parse(typeof(EventType), EventData.GetXMLAttributeValue(xmlEvents, "Type", "Error"));
                                        //Add the specific object type here
										switch (eEventType)
										{
											case EventType.DataLogging:
												Event = new DataLoggingEventEntry();
												break;
											case EventType.Threshold:
												Event = new ThresholdEventEntry();
												break;
											case EventType.System:
												Event = new SystemEventEntry();
												break;
                                            case EventType.Noise:
                                                Event = new NoiseEventEntry();
                                                break;
                                            case EventType.Alarm:
                                                Event = new PhocusAlarmEventEntry();
                                                break;
											case EventType.ChangeOfState:
                                                Event = new ChangeOfStateEventEntry();
                                                ((ChangeOfStateEventEntry)Event).DataBlockType = eConvertedType;
												break;
											
										}
										                                        
										Event.EventType = eEventType;
                                        string strDate = EventData.GetXMLAttributeValue(xmlEvents, "Time", "Error");
                                        // A time that cannot be read as a date raises
                                        // FormatException, which the catch below turns into an
                                        // EventDataException for the whole load.
                                        Event.EventTime = Convert.ToDateTime(strDate, lcConversion.DateTimeFormat);
										
										
										// The range uses the time as read, before any duplicate
										// offset is added below.
										if (Event.EventTime < m_dtStart)
											m_dtStart = Event.EventTime;

										if (Event.EventTime > m_dtEnd)
											m_dtEnd = Event.EventTime;
										
                                        //Get all extra information
                                        Event.LoadXMLData(xmlEvents as XmlElement);

                                        //Add one millisecond to the date if it is the same as the previous date
                                        if (Event.EventTime == dtPreviousDateTime)
                                        {
                                            // Events sharing a timestamp get 1, 2, 3 ms added in
                                            // turn. Example: three events at T become T, T+1 ms
                                            // and T+2 ms.
                                            iDuplicateCounter++;
                                            Event.EventTime = Event.EventTime.AddMilliseconds(iDuplicateCounter);
                                        }
                                        else
                                        {
                                            iDuplicateCounter = 0;
                                        }

                                        int iIndex = 0;
                                        // The loop has no body; its condition finds the first
                                        // entry not earlier than the new one, and the event is
                                        // inserted there. This keeps each group's list in
                                        // ascending time order however the XML is ordered.
                                        for (; iIndex < lstEventEntries.Count && Event.EventTime > ((EventEntry)lstEventEntries[iIndex]).EventTime; iIndex++) ;
                                        lstEventEntries.Insert(iIndex, Event);
                                        
                                        // Taking the offset back off keeps the stored previous
                                        // time at T, so the third event at T is still recognised
                                        // as a duplicate.
                                        dtPreviousDateTime = Event.EventTime.AddMilliseconds(-iDuplicateCounter);
                                    }

                                    StringDictionary objExtraParameters = null;

                                    // Every group attribute except Type (compared ignoring case)
                                    // becomes an extra parameter of the target blocks. This is how
                                    // the channel and settings such as FlowRate, HeightPerTip or
                                    // ActiveHigh travel with the data.
                                    if (eConvertedType != EventDataBlockTypes.All)
                                    {
                                        objExtraParameters = new StringDictionary();
                                        foreach (XmlAttribute objAttribute in loggerGroup.Attributes)
                                        {
                                            if (objAttribute.Name.ToUpper() != "TYPE")
                                            {
                                                objExtraParameters[objAttribute.Name] = objAttribute.Value;
                                            }
                                        }
                                    }
                                    AddEventDataBlock(lstEventEntries, objExtraParameters);
                                }
                                catch(FormatException)
                                {
                                    // Only FormatException is translated here; other exceptions
                                    // leave the method as they are. In every case the finally
                                    // block restores the culture.
                                    throw new EventDataException(
                                        resMan.GetString("srFaildetoLoad") + "\r" + SiteName + "." +
                                        "\r" + resMan.GetString("srInvalidDataFound") +
                                        "\r" + resMan.GetString("srDateFormat") +
                                        "\r" + resMan.GetString("srInfo")
                                        );
                                }

                                // Set once any group of the requested type has been processed,
                                // even if that group held no entries.
                                bOut = true;
                            }
                        }
                    }
                    else
                    {
                        throw new EDNoDataFoundException(SiteName, ERROR_MESSAGE_FORMAT);
                    }
                }
                else
                {
                    //No sites found
                    throw new EventDataException(resMan.GetString("srNoSitesFound"));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objOldCulture;
            }

			return bOut;
		}

		
		/// <summary>
		/// Builds the XML text from every block, under the same fixed culture used when loading.
		/// When no block holds an entry, the result is the text of a document with no root element.
		/// </summary>
		public string GetXMLData()
		{
            // The wait cursor is reset to the default in the finally block, whether or not
            // building succeeds.
            Cursor.Current = Cursors.WaitCursor;

            XmlDocument objDoc = new XmlDocument();

            //Prepare the Culture
            CultureInfo objOldCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(DEFAULT_CULTURE);

            try
            {

                if (!this.IsEmpty)
                {
                    XmlElement eleRoot = ((XmlElement)objDoc.AppendChild(objDoc.CreateElement(XML_HEADER)));
                    eleRoot.SetAttribute("xmlns", string.Format("{0}/{1:F2}", @"http://www.valmebex.co.uk/dallerex", XML_VERSION));


                    XmlElement sitesNode = objDoc.CreateElement("Site");
                    sitesNode.SetAttribute("ID", SiteName);
                    eleRoot.AppendChild(sitesNode);

                    //Create a new tag for each EventDataBlock
                    foreach (EventDataBlock objEDB in this.EventDataBlocks)
                    {
                        XmlElement eleEventData = objDoc.CreateElement("EventData");
                        // Generic is left out of the Type attribute. LoadXMLData reads a missing
                        // Type as Generic, so the block type survives a save and reload.
                        if (objEDB.Type != EventDataBlockTypes.Generic)
                        {
                            eleEventData.SetAttribute("Type", objEDB.Type.ToString());
                        }
                        // Each extra parameter, including the channel, becomes an attribute, and
                        // LoadXMLData reads these back into the block's extra parameters.
                        if (objEDB.Type != EventDataBlockTypes.All)
                        {
                            foreach (DictionaryEntry objDE in objEDB.ExtraParameters)
                            {
                                eleEventData.SetAttribute((string)objDE.Key, (string)objDE.Value);
                            }
                        }

                        sitesNode.AppendChild(eleEventData);
                        //For each EventDataBlock, format all events into event entries
                        foreach (EventEntry objEventEntry in objEDB.EventDataEntries)
                        {
                            XmlElement eleEventEntry = objDoc.CreateElement("EventEntry");
                            // Times are written to whole seconds. The millisecond offsets given to
                            // duplicate timestamps are therefore dropped here and recreated when
                            // the text is loaded again.
                            eleEventEntry.SetAttribute("Time", objEventEntry.EventTime.ToString(@"dd/MM/yyyy HH:mm:ss", lcConversion.DateTimeFormat));
                            eleEventEntry.SetAttribute("Type", objEventEntry.EventType.ToString());
                            objEventEntry.SaveXMLData(eleEventEntry);

                            eleEventData.AppendChild(eleEventEntry);
                        }
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objOldCulture;
                Cursor.Current = Cursors.Default;
            }
            return objDoc.InnerXml;
        }
		
		/// <summary>
		/// Helper method to safely retrieve an XML attribute
		/// </summary>
		/// <param name="objXMLNode">XMLNode</param>
		/// <param name="strItem">The attribute to retrieve</param>
		/// <param name="strError">Test to use when item is not present</param>
		/// <returns>The value or <code>strError</code></returns>
		public static string GetXMLAttributeValue(XmlNode objXMLNode, string strItem, string strError)
		{
            // XmlNode.Attributes is null for nodes that are not elements, such as text or comment
            // children of an EventData element. The catch turns the resulting exception, like any
            // other, into strError.
            try
            {
                if (objXMLNode.Attributes[strItem] != null)
                    return objXMLNode.Attributes[strItem].Value;
                else
                    return strError;
            }
            catch
            {
                return strError;
            }
		}

        /// <summary>
        /// Event metadata for use by <see cref="DerivedDataEventHandler"/> events
        /// </summary>
		public class DerivedDataEventArgs : System.EventArgs
		{
			/// <summary>
			/// The readonly fields are the inputs measured for one interval. Average, DataUnits and
			/// LoggingFunction are outputs set by the handler, and they keep these defaults if the
			/// handler leaves them.
			/// </summary>
			public readonly EventDataBlockTypes EventDataBlockType;
			public readonly TimeSpan Interval = new TimeSpan();
			public readonly TimeSpan HighTime = new TimeSpan();
			public readonly int HighStateCount = -1;
			public readonly int LowStateCount = -1;
			public double Average = -9999.99;
			public DataUnitsEnum DataUnits = DataUnitsEnum.Unknown;
			public LoggingFunctionEnum LoggingFunction = LoggingFunctionEnum.Unknown;
			public string Channel = "";

			/// <param name="tsInterval">The length of the derived data reading</param>
			/// <param name="eEventDataBlockType">The type of the event data reading</param>
			/// <param name="tsHighTime">The ammount of time the channel was in the High State</param>
			/// <param name="iHighStateCount">The number of times the channel transisted from Low to High state.</param>
			/// <param name="iLowStateCount">The number of times the channel transisted from High to Low state.</param>
			/// <param name="a_strChannel">Channel</param>
			public DerivedDataEventArgs(TimeSpan tsInterval, EventDataBlockTypes eEventDataBlockType, TimeSpan tsHighTime, int iHighStateCount, int iLowStateCount, string a_strChannel)
			{
				this.Interval = tsInterval;
				this.EventDataBlockType = eEventDataBlockType;
				this.HighTime = tsHighTime;
				this.HighStateCount = iHighStateCount;
				this.LowStateCount = iLowStateCount;
				this.Channel = a_strChannel;
			}
		}
				
		/// <summary>
		/// Reads the channel from the block's Channel parameter and delegates. A StringDictionary
		/// returns null for a missing key, and the lookup then takes the first block of the type.
		/// </summary>
		public LoggingFunction CreateDerivedLoggingFunction(TimeSpan tsInterval, EventDataBlock a_DataBlock)
		{
			return CreateDerivedLoggingFunction(tsInterval, a_DataBlock.Type, a_DataBlock.ExtraParameters[CHANNEL]);
		}

		/// <summary>
		/// Chooses the per-type calculation. For any other block type no handler is chosen, and the
		/// final overload returns null.
		/// </summary>
		public LoggingFunction CreateDerivedLoggingFunction(TimeSpan tsInterval, EventDataBlockTypes eEventDataBlockType, string strChannel)
		{
			
			DerivedDataEventHandler objDerivedDataEvent = null;
			switch(eEventDataBlockType)
			{
				case EventDataBlockTypes.RainGauge:
					objDerivedDataEvent = new DerivedDataEventHandler(CalculateRainfall);
					break;
				case EventDataBlockTypes.Pump:
					objDerivedDataEvent = new DerivedDataEventHandler(CalculateFlowRate);
					break;
                case EventDataBlockTypes.Overflow:
                    objDerivedDataEvent = new DerivedDataEventHandler(this.CalculateOverflow);
                    break;
			}
			return CreateDerivedLoggingFunction(tsInterval, eEventDataBlockType, 
					objDerivedDataEvent, strChannel);
		}


        /// <summary>
        /// Moves a time one interval forward and then back 1 ms, giving the last instant of that
        /// interval. Spans of 28 to 364 days are added as whole calendar months, counted as the
        /// seconds divided by 2419200 and truncated: 30 days gives 2592000 / 2419200 = 1.07, so one
        /// month, and 60 days gives two. Other spans are added as they are, so one hour from 10:00
        /// gives 10:59:59.999.
        /// </summary>
        public DateTime AddInterval(DateTime dtValue, TimeSpan tsInterval)
        {
            if (tsInterval.Days >= 28 && tsInterval.Days < 365)
            {
                dtValue = dtValue.AddMonths((int)(tsInterval.TotalSeconds / 2419200));
            }
            else
            {
                dtValue = dtValue.Add(tsInterval);
            }
            dtValue = dtValue.AddMilliseconds(-1);
            return dtValue;
        }

        /// <summary>
		/// Splits out all the high event values for pump channels, sums the values and creates a logging function
		/// </summary>
		/// <param name="tsInterval">The length of the derived data reading</param>
		public LoggingFunction CreateDerivedLoggingFunction
		(
			TimeSpan tsInterval, 
			EventDataBlockTypes eEventDataBlockType,
			DerivedDataEventHandler objDerivedDataEvent,
			string strChannel
		)
		{
			LoggingFunction objTempLog = null;

			// Without a handler nothing is computed and null is returned.
			if (objDerivedDataEvent != null)
			{
				DateTime dtMinimumDate = DateTime.MaxValue;
				DateTime dtMaximumDate = DateTime.MinValue;

                // A stored block must exist for this type and channel. An empty channel matches
                // the first block of the type.
                EventDataBlock objStoredBlock = GetEventDataBlock(eEventDataBlockType, strChannel);
                // The read-back entry added below goes into a copy of the entries, never into the stored block
                EventDataBlock edb = new EventDataBlock(new ArrayList(objStoredBlock.EventDataEntries), objStoredBlock.Type);
                edb.AddParameters(objStoredBlock.ExtraParameters);
				
				//Set the state used to represent high levels - this is based on the 
				//config int that specifies the level. Some raingauges have a 0 or an 1 in
				//this config for example. The state is ActiveHigh by default
				bool bActiveHigh = edb.ExtraParameters.ContainsKey("ActiveHigh") ? bool.Parse(edb.ExtraParameters["ActiveHigh"]) : true;

				// Every type except rain gauge takes its starting state from the first event.
				// These types also treat the system events checked in the loop as state
				// boundaries.
				bool bChangeOnAnyEvent = eEventDataBlockType != EventDataBlockTypes.RainGauge;
				
				// With ActiveHigh false the meanings swap, so ZeroLowLevel events count as the
				// high state.
				ChangeOfStateEventState objStateHigh = bActiveHigh ? 
                                    ChangeOfStateEventState.OneHighLevel : ChangeOfStateEventState.ZeroLowLevel;
				ChangeOfStateEventState objStateLow = bActiveHigh ? 
                                    ChangeOfStateEventState.ZeroLowLevel : ChangeOfStateEventState.OneHighLevel;
				ChangeOfStateEventState objStateLast = objStateLow;

				bool bFirstValue = true;
				// Pumps and overflows get a closing entry that repeats the last recorded state at
				// the generic block's last read-back time. This way a state still open at
				// read-back is measured up to that time. It needs at least one entry, and the last
				// entry is cast to a change-of-state event.
				if ( eEventDataBlockType == EventDataBlockTypes.Overflow || eEventDataBlockType == EventDataBlockTypes.Pump)
				{
					EventDataBlock objGenericDataBlock = GetEventDataBlock(EventDataBlockTypes.Generic, "");
					if (objGenericDataBlock != null)
					{
						SystemEventEntry objLastReadBack = objGenericDataBlock.GetLastReadBack();
						if (objLastReadBack != null && edb.EventDataEntries.Count>0)
						{
							ChangeOfStateEventState eLastState = ((ChangeOfStateEventEntry)edb.EventDataEntries[edb.EventDataEntries.Count -1]).EventState;							
							edb.EventDataEntries.Add(new ChangeOfStateEventEntry(objLastReadBack.EventTime, eLastState, strChannel, false));
						}
					}
				}
				else if (eEventDataBlockType == EventDataBlockTypes.RainGauge)
				{
					EventDataBlock objGenericDataBlock = GetEventDataBlock(EventDataBlockTypes.Generic, "");
					if (objGenericDataBlock != null)
					{
						SystemEventEntry objLastReadBack = objGenericDataBlock.GetLastReadBack();
						if (objLastReadBack != null )
						{
                            // A rain gauge always closes in the high state at the read-back time.
                            // That entry is added even when the block has no entries.
                            ChangeOfStateEventState eLastState = bActiveHigh ?
                                ChangeOfStateEventState.OneHighLevel : ChangeOfStateEventState.ZeroLowLevel;
							edb.EventDataEntries.Add(new ChangeOfStateEventEntry(objLastReadBack.EventTime, eLastState, strChannel, false));
						}
					}
				}
				

				foreach (EventEntry objEventEntry in edb.EventDataEntries)
				{
					if (objEventEntry is ChangeOfStateEventEntry)
					{
						//Set the first value to Low regardless of what is there.
						//Covers the case of Raingauges that start half way thru a tip.
						if (bFirstValue)
						{
							// Starting from the opposite of the first event's state makes that
							// first event count as a change, so a pump that starts high is timed
							// from its first event.
							if (bChangeOnAnyEvent)
								objStateLast = ((ChangeOfStateEventEntry)objEventEntry).EventState == ChangeOfStateEventState.OneHighLevel ? 
									ChangeOfStateEventState.ZeroLowLevel : ChangeOfStateEventState.OneHighLevel;
							bFirstValue = false;
						}
						// The block's channel is compared with the requested one ignoring case.
						// Only change-of-state entries set the range.
						if (edb.ExtraParameters["channel"].ToUpper() == strChannel.ToUpper())
						{
							if (objEventEntry.EventTime < dtMinimumDate)
							{
								dtMinimumDate = objEventEntry.EventTime;
							}
							if (objEventEntry.EventTime > dtMaximumDate)
							{
								dtMaximumDate = objEventEntry.EventTime;
							}
						}
					}
				}
				// A LastRead parameter, in the fixed dd/MM/yyyy HH:mm:ss form, replaces the latest
				// event time as the end of the range. It can lengthen or shorten that range.
				if (edb.ExtraParameters.ContainsKey("LastRead"))
				{
					dtMaximumDate = DateTime.ParseExact(edb.ExtraParameters["LastRead"], "dd/MM/yyyy HH:mm:ss", lcConversion.DateTimeFormat);
				}
				
				// Created and populated even when no range is found. In that case it is returned
				// without any window values being added here.
				objTempLog = new LoggingFunction();
				objTempLog.PopulateDerivedLoggingFunction(this,	SiteName, strChannel,
						tsInterval, eEventDataBlockType, dtMinimumDate, dtMaximumDate);
				
				// Both dates stay at their starting extremes only when no change-of-state entry
				// matched the channel.
				if (dtMinimumDate != DateTime.MaxValue && dtMaximumDate != DateTime.MinValue)
				{
					//Go back to the first interval
					DateTime dtActiveDate = Valmebex.Utilities.DateTimeUtilities.RoundDateTimeDown(dtMinimumDate, 
                            tsInterval);
					DateTime dtEndDate = dtMaximumDate;
					
					// The first window starts at the date RoundDateTimeDown returns for the
					// earliest event and the interval. Each later window is produced by
					// AddInterval.
					DateTime dtIntervalStart = dtActiveDate;
					DateTime dtIntervalEnd = AddInterval(dtActiveDate, tsInterval);
					
					ArrayList lstRainfall = new ArrayList();
					// The entry index carries over from one window to the next, so each entry is
					// visited only once. Because the scan breaks at the first entry past a
					// window's end, the entries must be in time order.
					int iCurrentItem = 0;

					while (dtIntervalStart <= dtEndDate)
					{
						TimeSpan HighStateTotalTimeSpan = TimeSpan.FromSeconds(0);

						DateTime dtStart = dtIntervalStart;
						if (dtMinimumDate > dtStart)
							dtStart = dtMinimumDate;

						int iHighCount = 0;
						int iLowCount = 0;
						for (; iCurrentItem < edb.EventDataEntries.Count; iCurrentItem++)
						{	
							EventEntry objEventEntry = edb.EventDataEntries[iCurrentItem] as EventEntry;
							// Entries at or after the window end are left for the next window.
							if (objEventEntry.EventTime >= dtIntervalEnd)
								break;

							ChangeOfStateEventEntry objChangeOfStateEntry = objEventEntry as ChangeOfStateEventEntry;
                            SystemEventEntry objSystemEventEntry = objEventEntry as SystemEventEntry;
							bool bLoggerReset = false;
							// For types other than rain gauge, two system events count as
							// boundaries: a programming event that is the very first entry, and a
							// read-back event that is the very last. Such a boundary takes on the
							// current state, so running high time is closed at it.
							if (objEventEntry.EventType == EventType.System && bChangeOnAnyEvent)
							{
								bLoggerReset = ((objSystemEventEntry.EventState == SystemEventState.LoggerProgrammed || 
									objSystemEventEntry.EventState == SystemEventState.LoggerReprogrammed)
									&& objEventEntry == edb.EventDataEntries[0]);
								bLoggerReset = bLoggerReset || (objSystemEventEntry.EventState == SystemEventState.LoggerReadBack
									&& objEventEntry == edb.EventDataEntries[edb.EventDataEntries.Count-1]);
							}
							// Entries that are not change-of-state events keep the current state.
							// A boundary event therefore leaves the state unchanged while still
							// closing the running high time and adding to that state's count.
							ChangeOfStateEventState objEvetState =  
                                objEventEntry.EventType == EventType.ChangeOfState  ? 
								objChangeOfStateEntry.EventState : objStateLast;

							// Entries earlier than the window start are stepped over without
							// touching the counts or the timing.
							if (objEventEntry.EventTime >= dtIntervalStart)
							{
								if (objEventEntry.EventType == EventType.ChangeOfState || bLoggerReset)
								{
									// The && pair binds first, so a boundary event passes without
									// the channel test.
									if (objChangeOfStateEntry != null && edb.ExtraParameters["channel"].ToUpper() == strChannel.ToUpper() || bLoggerReset)
									{
										// Example: in a one-hour window from 10:00, a high event
										// comes at 10:15 and a low event at 10:45. At 10:15 the
										// last state is low, so nothing is added and timing
										// starts; at 10:45 the 30 minutes since 10:15 are added.
										// The window gets 30 min of high time, one high count and
										// one low count.
										if (objEvetState == objStateLow)
										iLowCount++;
									else if (objEvetState == objStateHigh)
										iHighCount++;
									
									//Only change the state if we're interested in this type of state change
									if (objStateLast == objStateHigh)
										HighStateTotalTimeSpan += objEventEntry.EventTime - dtStart;
									
									objStateLast = objEvetState;
									dtStart = objEventEntry.EventTime;
									}
								}
							}
						}

						//There is no event at the end so add the additional time
						if (objStateLast == objStateHigh)
						{
							// A window that ends in the high state counts time up to its nominal
							// end, or up to the end of the range if that comes first.
							DateTime dtEnd = dtIntervalStart.AddSeconds(tsInterval.TotalSeconds);
							if (dtEnd > dtEndDate)
								dtEnd = dtEndDate;
							
							HighStateTotalTimeSpan +=  dtEnd - dtStart;
						}

						// One argument set is built per window, including windows with no events,
						// so the values line up with consecutive intervals.
						DerivedDataEventArgs objEventArgs =
							new DerivedDataEventArgs(tsInterval, eEventDataBlockType, HighStateTotalTimeSpan, iHighCount, iLowCount, strChannel);

						// The shown handlers always return true, so every window adds one value.
						// Units and function type are taken from the handler only while they are
						// still Unknown.
						if (objDerivedDataEvent.Invoke(this, objEventArgs))
						{
							//Only change the datatype if we haven't already got a 
							//datatype
							if ((DataUnitsEnum)objTempLog.DataUnits == DataUnitsEnum.Unknown)
								objTempLog.DataUnits = new DataUnitsType(objEventArgs.DataUnits);
							
							//Only change the type if this is the first time round the loop
							if ((LoggingFunctionEnum)objTempLog.Type == LoggingFunctionEnum.Unknown)
								objTempLog.Type = new LoggingFunctionType(objEventArgs.LoggingFunction);
							
							lstRainfall.Add(objEventArgs.Average);
						}
	
						// Each new start is AddInterval of the previous start, which is one
						// interval less 1 ms later. The window end is then found the same way from
						// the new start.
						dtIntervalStart = AddInterval(dtIntervalStart, tsInterval);
						dtIntervalEnd = AddInterval(dtIntervalStart, tsInterval);
					}
					// All window values are stored as one block, starting at the first window's
					// start.
					objTempLog.AddLoggedDataBlock( dtActiveDate, lstRainfall, (DataUnitsEnum)objTempLog.DataUnits );
				} // Min Max Dates Check
			} // Derived data check
    		return objTempLog;
		}

		public LoggingFunction CreateNonDerivedLoggingFunction(EventDataBlock a_DataBlock)
		{
			// The "channel" key finds the Channel entry because StringDictionary keys are
			// case-insensitive.
			return CreateNonDerivedLoggingFunction(a_DataBlock.Type, a_DataBlock.ExtraParameters["channel"]);
		}

        /// <summary>
        /// Produces one on/off point per entry of the block, at that entry's own time, with a
        /// one-second interval. It returns null when no block matches the type and channel.
        /// </summary>
        public LoggingFunction CreateNonDerivedLoggingFunction(EventDataBlockTypes eType, string strChannel)
        {
            double strHigh = 1;
            double strLow = 0;
            bool bHigh = true;
            LoggingFunction objTemp = null;

            
            EventDataBlock edb = GetEventDataBlock(eType, strChannel);
            if (edb != null)
            {
                if (edb.ExtraParameters.ContainsKey("ActiveHigh"))
                {
                    bHigh = bool.Parse(edb.ExtraParameters["ActiveHigh"]);
                }

                // Example: with ActiveHigh false, a OneHighLevel event is stored as 0 and a
                // ZeroLowLevel event as 1. Rain gauges always use this swapped mapping.
                if (!bHigh || edb.Type == EventDataBlockTypes.RainGauge)
                {
                    strHigh = 0;
                    strLow = 1;
                }
                
                        if (objTemp == null)
                        {
                            objTemp = new LoggingFunction();
                            objTemp.DataInterval = TimeSpan.FromSeconds(1);
                            objTemp.DataUnits = new DataUnitsType(DataUnitsEnum.OnOff);
                            EventDataBlock tempObj = new EventDataBlock(eType);
                            
							objTemp.Name = strChannel + " " + tempObj.TypeDescription + " " + resMan.GetString("srEvents");
							objTemp.IgnoreIntervalsForReadingsRetrieval = true;
                            objTemp.ReadingsType = new ReadingsType(ReadingsTypeEnum.Unknown);
							objTemp.SiteName = this.SiteName;
							objTemp.Type = new LoggingFunctionType(LoggingFunctionEnum.ChangeOfState);
                            double dLastValue = LoggingFunction.NO_VALUE;
                            foreach (EventEntry objEventEntry in edb.EventDataEntries)
                            {
                                ChangeOfStateEventEntry objChEvent = objEventEntry as ChangeOfStateEventEntry;
                                // Entries that are not change-of-state events, and states not
                                // listed below, are stored as the low value.
                                double dVal = strLow;
								if (objChEvent != null)
								{
									switch (objChEvent.EventState)
									{
										case ChangeOfStateEventState.OneHighLevel:
											dVal = strHigh;
											break;
										case ChangeOfStateEventState.ZeroLowLevel:
											dVal = strLow;
											break;
									}
								}
                                ArrayList lstDataBlock = new ArrayList();
                                lstDataBlock.Add(dVal);
                                dLastValue = dVal;
                                objTemp.AddLoggedDataBlock(objEventEntry.EventTime, lstDataBlock, (DataUnitsEnum)objTemp.DataUnits);
                            }

                            // A closing point is added at the generic block's last read-back time.
                            // Rain gauges get the high value; pumps and overflows get the last
                            // stored value, or the high value when the block had no entries.
                            if (edb.Type == EventDataBlockTypes.RainGauge)
                            {
                                EventDataBlock objGeneric = GetEventDataBlock(EventDataBlockTypes.Generic, "");
                                if (objGeneric != null)
                                {
                                    SystemEventEntry objSys = objGeneric.GetLastReadBack();
                                    if (objSys != null)
                                    {
                                        ArrayList lstDataBlock = new ArrayList();
                                        lstDataBlock.Add(strHigh);
                                        objTemp.AddLoggedDataBlock(objSys.EventTime, lstDataBlock, (DataUnitsEnum)objTemp.DataUnits);
                                    }
                                }
                            }
                            else if (edb.Type == EventDataBlockTypes.Overflow || edb.Type == EventDataBlockTypes.Pump)
                            {
                                EventDataBlock objGeneric = GetEventDataBlock(EventDataBlockTypes.Generic, "");
                                if (objGeneric != null)
                                {
                                    SystemEventEntry objSys = objGeneric.GetLastReadBack();
                                    if (objSys != null)
                                    {
                                        ArrayList lstDataBlock = new ArrayList();
                                        if (dLastValue != LoggingFunction.NO_VALUE)
                                            lstDataBlock.Add(dLastValue);
                                        else
                                            lstDataBlock.Add(strHigh);
                                        objTemp.AddLoggedDataBlock(objSys.EventTime, lstDataBlock, (DataUnitsEnum)objTemp.DataUnits);
                                    }
                                }
                            }
                        }
                return objTemp;
            }
            return null;
		}

        /// <summary>
        /// For each block, finds the first entry later than the given time and removes it and
        /// everything after it; entries at exactly that time stay. Because the cut is made by
        /// position, entries are expected in time order. StartDate and EndDate are left as they
        /// were.
        /// </summary>
        public void ClearBlocks(DateTime dtStartDate)
        {
            foreach (EventDataBlock objEventDataBlock in m_arEventDataBlocks)
            {
                int intRemoveFrom = -1;
                foreach (EventEntry evt in objEventDataBlock.EventDataEntries)
                {
                    if (evt.EventTime > dtStartDate)
                    {
                        intRemoveFrom = objEventDataBlock.EventDataEntries.IndexOf(evt);
                        break;
                    }
                }
                if (intRemoveFrom != -1)
                {
                    // RemoveRange runs only after the foreach has ended, so the enumeration never
                    // steps over a changed list.
                    objEventDataBlock.EventDataEntries.RemoveRange(intRemoveFrom, objEventDataBlock.EventDataEntries.Count - intRemoveFrom);
                }
            }
        }

		/// <summary>
		/// Return the first event data block of the specified type. EventDataBlockTypes.All 
		/// is not a valid type and causes an exception
		/// </summary>
		/// <param name="eType"></param>
		/// <returns></returns>
		public EventDataBlock GetEventDataBlock(EventDataBlockTypes eType, string strChannel)
		{
            // For type All the method throws rather than returning null.
            if (eType != EventDataBlockTypes.All)
            {
                foreach (EventDataBlock objEventDataBlock in m_arEventDataBlocks)
                {
                    // With a channel, both type and channel must match exactly, case included.
                    // With a null or empty channel, the first block of the type is returned
                    // whatever its channel.
                    if (strChannel != null && strChannel != "")
                    {
                        if (objEventDataBlock.ExtraParameters.ContainsKey(CHANNEL) &&
                            objEventDataBlock.ExtraParameters[CHANNEL] == strChannel &&
                                objEventDataBlock.Type == eType)
                        {
                            return objEventDataBlock;
                        }
                    }
                    else
                    {
                        if (eType == objEventDataBlock.Type)
                        {
                            return objEventDataBlock;
                        }
                    }
                }
            }
            else
            {
                throw new Exception("Unable to return single EventDataBlock object for type 'all'");
            }
			return null;
		}
		
        /// <summary>
        /// Return the first event data block of the specified type. EventDataBlockTypes.All 
        /// is not a valid type and causes an exception.
		/// If the block is not present a new one is added
        /// </summary>
        /// <param name="eType"></param>
        /// <returns></returns>
        public EventDataBlock GetEventDataBlockEx(EventDataBlockTypes eType, string strChannel)
        {
			// New blocks get the channel key even when it is empty, so later empty-channel lookups
			// and the Channels list see them.
			EventDataBlock objEventDataBlock = GetEventDataBlock(eType, strChannel);
			if (objEventDataBlock == null)
			{
				objEventDataBlock = new EventDataBlock(eType);
				objEventDataBlock.ExtraParameters[CHANNEL] = strChannel;
				m_arEventDataBlocks.Add(objEventDataBlock);
			}

            return objEventDataBlock;
        }

		
		
		/// <summary>
		/// Adds the entries of the supplied event data block and checks that a block 
		/// of its type and channel is present
		/// </summary>
		/// <param name="a_objEventDataBlock"></param>
		/// <returns></returns>
		public bool SetEventDataBlock(EventDataBlock a_objEventDataBlock)
		{
            // Returns whether a block with the supplied block's type and channel exists after its
            // entries were routed. Since each entry goes by its own type and channel, this is
            // false when no entry led to a block of that type and channel.
            bool b = false;
            string strChannel = a_objEventDataBlock.ExtraParameters.ContainsKey(CHANNEL) ? 
                                a_objEventDataBlock.ExtraParameters[CHANNEL] : "";

            AddEventDataBlock(a_objEventDataBlock.EventDataEntries, a_objEventDataBlock.ExtraParameters);
            EventDataBlock objEventDataBlock = GetEventDataBlock(a_objEventDataBlock.Type, strChannel);
            if (objEventDataBlock != null)
            {
                b = true;
            }
            return b;
		}

		/// <summary>
		/// Removes the first event data block of the specified type and channel. 
		/// Nothing is removed for EventDataBlockTypes.All
		/// </summary>
		/// <param name="eType"></param>
		/// <returns></returns>
		public bool RemoveEventDataBlock(EventDataBlockTypes eType, string strChannel)
		{
			// With a channel, the first block matching both type and channel is removed. Without
			// one, the first block that has no channel key or an empty channel is removed, and its
			// type is not compared.
			bool bRemoved = false;
            if (eType != EventDataBlockTypes.All)
            {
                foreach (EventDataBlock objEventDataBlock in m_arEventDataBlocks)
                {
                    if (strChannel != null && strChannel != "")
                    {
                        if (objEventDataBlock.ExtraParameters.ContainsKey(CHANNEL) &&
                                objEventDataBlock.ExtraParameters[CHANNEL] == strChannel &&
                                    objEventDataBlock.Type == eType)
                        {
                            // Breaking right after Remove ends the foreach before it steps the
                            // changed list again.
                            m_arEventDataBlocks.Remove(objEventDataBlock);
                            bRemoved = true;
                            break;
                        }
                    }
                    else
                    {
                        //This cannot contain a channel or must be the generic block
						if (!objEventDataBlock.ExtraParameters.ContainsKey(CHANNEL))
						{
							m_arEventDataBlocks.Remove(objEventDataBlock);
							bRemoved = true;
							break;
						}
                        else if (objEventDataBlock.ExtraParameters[CHANNEL] == "")
                        {
                            m_arEventDataBlocks.Remove(objEventDataBlock);
                            bRemoved = true;
                            break;
                        }
                    }
                }
            }
            return bRemoved;
		}
		
		/// <summary>
		/// Checks the specified event data block to see if events of the supplied type occurred within the specified interval
		/// </summary>
		/// <param name="eType"> </param>
		/// <param name="eEventState">Events with this state are tested for</param>
		/// <param name="dtStart">Start date for interval</param>
		/// <param name="dtEnd">End date for interval</param>
		/// <param name="a_strChannel">Channel</param>
		/// <returns>>The number of events occuring in the specified interval</returns>
		public int GetEventCountForInterval(EventDataBlockTypes eType, ChangeOfStateEventState eEventState, DateTime dtStart, DateTime dtEnd, string a_strChannel)
		{
			// Counts change-of-state entries with the given state from dtStart up to, but not
			// including, dtEnd. Example: high events at 10:00, 10:30 and 11:00 with a range of
			// 10:00 to 11:00 give 2. The scan stops at the first change-of-state entry at or after
			// dtEnd, so entries must be in time order.
			int iResult = 0;

            EventDataBlock objEventDataBlock = GetEventDataBlock(eType, a_strChannel);
            foreach (EventEntry objEventEntry in objEventDataBlock.EventDataEntries)
            {
                if (objEventEntry is ChangeOfStateEventEntry)
                {
                    if (objEventEntry.EventTime >= dtStart)
                    {
                        if (objEventEntry.EventTime < dtEnd)
                        {
                            if (objEventEntry.EventTime >= dtStart && ((ChangeOfStateEventEntry)objEventEntry).EventState == eEventState)
                            {
                                iResult++;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

			return iResult;

		}
		#endregion
		
		#region Properties
		/// <summary>
		/// The channels of all event data blocks
		/// </summary>
		public ArrayList Channels
		{
			get
			{
                // The list can contain empty strings, and a channel repeats when several blocks
                // share it. Blocks without the key are skipped.
                ArrayList channels = new ArrayList();
                foreach (EventDataBlock objEventDataBlock in m_arEventDataBlocks)
                {
                    if (objEventDataBlock.ExtraParameters.ContainsKey(CHANNEL))
                    {
                        channels.Add(objEventDataBlock.ExtraParameters[CHANNEL]);
                    }
                }
                return channels;

			}
		}
		
		public ArrayList DefaultEventDataEntries
		{
			get
			{
				// Returns the entries of the first block in the list, whatever its type. With no
				// blocks, the ArrayList indexer throws.
				return ((EventDataBlock)m_arEventDataBlocks[0]).EventDataEntries;
			}
		}

		public ArrayList EventDataBlocks
		{
			get
			{
				// The live list is returned, so changes made by callers alter this object's
				// blocks.
				return m_arEventDataBlocks;
			}
		}

		public bool IsEmpty
		{
			get
			{
				// True both for an object with no blocks and for one whose blocks are all empty.
				bool bResult = true;

				foreach (EventDataBlock ed in this.EventDataBlocks)
				{
					if (ed.EventDataEntries.Count > 0)
					{
						bResult = false;
						break;
					}
				}

				return bResult;
			}
		}
		
		public string SiteName
		{
            get { return m_SiteName; }
			set { m_SiteName = value; }
        }
        private string m_SiteName = "";
		
		
		public string FullDescription
		{
			// Reads and writes the static field, which all instances share.
			get {return m_strDefaultEventsDescription;}
            set { m_strDefaultEventsDescription = value; }
		}
		
		public DateTime StartDate
		{
			// Until entries are added, these return the far-future start and far-past end values.
			get { return m_dtStart;	}
            set { m_dtStart = value; }
		}
		
		public DateTime EndDate
		{
			get { return m_dtEnd; }
            set { m_dtEnd = value; }
		}
		#endregion
    }
}
