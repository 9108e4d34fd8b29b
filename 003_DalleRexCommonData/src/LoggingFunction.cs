/*
 * Holds one logged channel for one site as a time-ordered list of LoggedDataBlocks, each with a
 * start time and readings spaced DataInterval apart. AddLoggedDataBlock is the main way in: it
 * checks that new data is in phase, converts it to this function's units, and then appends,
 * prepends, merges or inserts it by time. Readings come back through one shared cursor:
 * GetFirstReading sets the position, block index, reading index, target units and snap flag, and
 * each GetNextReading call moves them on, so GetFirstReading must come first. The Range statistics
 * are cached and rebuilt lazily with that same cursor, so reading one while it is stale restarts
 * any scan in progress. LoadXMLData and GetXMLData read and write the site, the function's
 * attributes, the blocks and the data labels, with the thread culture switched to en-GB while they
 * run.
 */
using System;
using System.Threading;
using System.Collections;
using System.Globalization;
using System.Xml;
using System.Text;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Instances sort by DataStart through CompareTo, so a sorted collection of functions runs from
    /// earliest data to latest.
    /// </summary>
    public class LoggingFunction : IComparable
    {
        #region Constants

        /// <summary>
        /// Sentinel for a missing reading. IsNoValueReading compares against it at two decimal
        /// places, while AddLoggedDataBlock and GetNextReading compare with exact equality.
        /// </summary>
        public static double NO_VALUE = - 9999.99;

        /// <summary>
        /// The Default Culture to be used always when writing/reading XML
        /// </summary>
        /// <remarks>All Dates/Numbers etc. should decimals, not using separators
        /// and in date sequence</remarks>
        public const string DEFAULT_CULTURE = "en-GB"; 

        /// <summary>
        /// Pairs a resource ID for a time unit with the number of seconds in one of that unit.
        /// </summary>
        public class DataIntervalUnitType
        {
            /// <summary>
            /// Seconds per unit, e.g. 3600 for an hour; used both as a divisor and as a modulus.
            /// </summary>
            public readonly double Multiplier;
            public readonly string ResourceID = "";

            /// <summary>
            /// Both values are set only here and are readonly afterwards.
            /// </summary>
            public DataIntervalUnitType(string strResourceID, double dMultiplier)
            {
                ResourceID = strResourceID;
                Multiplier = dMultiplier;
            }
        }

        /// <summary>
        /// The order runs from largest to smallest, and GetMostAppropriateTimeUnitsDesc takes the
        /// first entry that divides the interval exactly, so the order decides the unit chosen. A
        /// year is 365 days (31,536,000 s) and a month is four weeks (2,419,200 s), so a 30-day
        /// interval matches neither and falls through to days.
        /// </summary>
        public static DataIntervalUnitType[] DataIntervalUnitTypes = { new DataIntervalUnitType("srYear", 1D * 60 * 60 * 24 * 365),
                                                                       new DataIntervalUnitType("srMonth", 1D * 60 * 60 * 24 * 7 * 4),
                                                                       new DataIntervalUnitType("srWeek", 1D * 60 * 60 * 24 * 7), 
                                                                       new DataIntervalUnitType("srDay", 1D * 60 * 60 * 24),
                                                                       new DataIntervalUnitType("srHour", 1D * 60 * 60), 
                                                                       new DataIntervalUnitType("srMinute", 1D * 60), 
                                                                       new DataIntervalUnitType("srSecond", 1D), 
                                                                       new DataIntervalUnitType("srMilliSecond", 1D / 1000) };

        /// <summary>
        /// Appended to a unit resource ID to get its plural resource, e.g. "srMinute" becomes
        /// "srMinutePlural".
        /// </summary>
        private const string PLURAL_STRING_RESOURCE_SUFFIX = "Plural";
        private const int MAX_SITE_ID_LENGTH = 5;
        #endregion

        /// <summary>
        /// Backing field for IsRainGauge; nothing else in this class reads it.
        /// </summary>
        bool m_IsRainGauge;

        #region Version-able Members

        /// <summary>
        /// XML Logging File Format - Version 1.0
        /// </summary>
        private const double XML_VERSION = 1.0d;
        /// <summary>
        /// Local name of the root element that GetXMLData writes.
        /// </summary>
        private const string XML_HEADER = "PWLDML";
        /// <summary>
        /// GetXMLData builds the namespace URI as this prefix, a slash, and XML_VERSION with two
        /// decimals, and uses it both for the elements and for the xmlns attribute.
        /// </summary>
        public const string XML_NAMESPACE_PREFIX = "http://www.valmebex.example/dallerex";
         #endregion
        #region Private Members
        /// <summary>
        /// Kept in time order by AddLoggedDataBlock: DataStart reads the first block and DataFinish
        /// reads the last.
        /// </summary>
        private LoggedDataBlockList m_arLoggedDataBlock = new LoggedDataBlockList();
        /// <summary>
        /// Time the cursor expects for its next reading. A value in year 1 or earlier, such as new
        /// DateTime(0), means no scan is open, and AddLoggedDataBlock only accepts data then.
        /// </summary>
        private DateTime m_dtLoggedDataRetrievalReadingPosition = new DateTime(0);
        /// <summary>
        /// Units that GetNextReading converts readings into; GetFirstReading sets it.
        /// </summary>
        private DataUnitsType m_objRetrievalDataUnits = new DataUnitsType();
        /// <summary>
        /// Index of the block the cursor has open, or -1 when GetNextReading must find the block
        /// from the position time.
        /// </summary>
        private int m_iLoggedDataRetrievalIndex = -1;
        /// <summary>
        /// Index of the next reading to return from the open block, or -1 when none is open.
        /// GetNextDataReading reads here and then moves it on.
        /// </summary>
        private int m_iDataReadingRetrievalIndex = -1;
        /// <summary>
        /// When true, times within half an interval of a reading match it. GetFirstReading
        /// overwrites it, so the last choice also applies to later overloads that don't take a snap
        /// argument.
        /// </summary>
        private bool m_bSnapToNearestRetrivalDataReading = true;
        /// <summary>
        /// Set by ClearDataBlocks and by a successful AddLoggedDataBlock; UpdateStatistics clears
        /// it after a full recompute.
        /// </summary>
        private bool m_bRecalculateStatistics = true;
        /// <summary>
        /// The four cached statistics stay NO_VALUE until UpdateStatistics has run.
        /// </summary>
        private double m_dRangeMin = NO_VALUE;
        private double m_dRangeMax = NO_VALUE;
        private double m_dRangeAverage = NO_VALUE;
        private double m_dRangeTotal = NO_VALUE;
        private string m_SiteName = "";
        private string m_Name = "";
        /// <summary>
        /// Localised message loaded by the parameterless constructor and handed to
        /// LDNoDataFoundException when an XML file has no LoggedData.
        /// </summary>
        private string ERROR_MESSAGE_FORMAT;
        /// <summary>
        /// Optional override for GetUpdateDates; null means use the data's own range.
        /// </summary>
        private DateRange m_UpdateDates;

        #endregion

        /// <summary>
        /// Gives e.g. "LoggingFunction {site - description start-finish}", with both times in the
        /// current culture's default format.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + " {" + SiteName + " - " + FullDescription + " " + DataStart.ToString() + "-" + DataFinish.ToString() + "}";
        }

        /// <summary>
        /// Compares only start times. An obj that is not a LoggingFunction, including null, leaves
        /// lfObj null, and the next line throws a NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            LoggingFunction lfObj = obj as LoggingFunction;
            return this.DataStart.CompareTo(lfObj.DataStart);
        }

        public void SetUpdateDates(DateRange dateRange)
        {
            m_UpdateDates = dateRange;
        }
        /// <summary>
        /// Returns the stored range if one was set, otherwise a new range spanning the first
        /// block's start to the last block's finish.
        /// </summary>
        public DateRange GetUpdateDates()
        {
            if (m_UpdateDates != null)
            {
                return m_UpdateDates;
            }
            else
            {
                // A new DateRange is built on every call, so changing it does not change this
                // function.
                return new DateRange(DataStart, DataFinish);
            }
        }

        public bool IsRainGauge
        {
            get { return m_IsRainGauge; }
            set { m_IsRainGauge = value; }
        }

        #region Data Label methods and classes

        /// <summary>
        /// Annotation fixed to a point in time, with a rectangle placing its text. GetXMLData
        /// writes each one to a DataLabel element, and LoadXMLData rebuilds them from those
        /// elements.
        /// </summary>
        public class DataLabel
        {

            private SerialRect m_rcLabel;

            #region Serialisation Structure

            /// <summary>
            /// Holds the label rectangle as four public doubles, which GetXMLData writes out one
            /// attribute each.
            /// </summary>
            public class SerialRect
            {
                public double X;
                public double Y;
                public double Width;
                public double Height;

                public SerialRect(double a_X, double a_Y, double a_Width, double a_Height)
                {
                    X = a_X;
                    Y = a_Y;
                    Width = a_Width;
                    Height = a_Height;
                }
            }
            #endregion

            /// <summary>
            /// Stored with each label and written as its name. LoadXMLData parses it back with
            /// Enum.Parse and uses OriginalGraph when the Version attribute is missing.
            /// </summary>
            public enum VersionEnum
            { 
                OriginalGraph,
                /// <summary>
                /// Ultragraph Format
                /// </summary>
                Graph2,
                Unknown
            }

            private DateTime m_dtPoint;
            /// <summary>
            /// Constructors that take no version leave this at OriginalGraph, the enum's first
            /// value.
            /// </summary>
            public VersionEnum Version;
            private string m_strText;

            /// <summary>
            /// Serialise the label position
            /// </summary>
            public SerialRect LabelRectangle
            {
                get { return m_rcLabel; }
                set { m_rcLabel = value; }
            }
            public DateTime LabelDateTime
            {
                get { return m_dtPoint; }
            }
            public string Text
            {
                get { return m_strText; }
                set { m_strText = value; }
            }

            /// <summary>
            /// Create a data label with the specified label location
            /// </summary>
            /// <param name="a_rcLabel"></param>
            /// <param name="a_dtPoint"></param>
            /// <param name="a_strText"></param>
            public DataLabel(SerialRect a_rcLabel, DateTime a_dtPoint, string a_strText)
            {
                m_rcLabel = a_rcLabel;
                m_dtPoint = a_dtPoint;
                m_strText = a_strText;
            }
            /// <summary>
            /// Builds the SerialRect from the four coordinates; Version keeps its default.
            /// </summary>
            public DataLabel(double X, double Y, double Width, double Height, DateTime a_dtPoint, string a_strText)
            {
                this.m_rcLabel = new DataLabel.SerialRect(X, Y, Width, Height);
                m_dtPoint = a_dtPoint;
                m_strText = a_strText;
            }
            /// <summary>
            /// Chains to the coordinate constructor, then records the version; LoadXMLData uses
            /// this form.
            /// </summary>
            public DataLabel(double X, double Y, double Width, double Height, DateTime a_dtPoint, string a_strText, VersionEnum a_Version) 
                :this(X, Y, Width, Height, a_dtPoint, a_strText)
            {
                Version = a_Version;
            }
        }

        /// <summary>
        /// Holds DataLabel objects. GetXMLData casts each element to DataLabel, so a list set
        /// through DataLabels must hold only those. LoadXMLData clears it before reading labels
        /// from a file.
        /// </summary>
        private ArrayList m_arDataLabels = new ArrayList();
        public ArrayList DataLabels
        {
            get { return m_arDataLabels; }
            set { m_arDataLabels = value; }
        }
        #endregion

        /// <summary>
        /// Site that the data was logged at
        /// </summary>
        public string SiteName
        {
            get { return m_SiteName; }
            set { m_SiteName = value; }
        }

        /// <summary>
        /// Logging function/entity name. e.g. 'Tank1', 'Pump1', 'Chlorine'
        /// </summary>
        public string Name
        {
            set { m_Name = value; }
            get { return m_Name; }
        }


        /// <summary>
        /// Lazily created by the Type getter, so Type never returns null even after null is
        /// assigned.
        /// </summary>
        private LoggingFunctionType m_Type;

        /// <summary>
        /// Type of Logging Function.  e.g. Flow, Pressure...
        /// </summary>
        public LoggingFunctionType Type
        {
            set { m_Type = value; }
            // A null value is replaced by a default LoggingFunctionType the first time it is read.
            get { if (m_Type == null) m_Type = new LoggingFunctionType(); return m_Type; }
        }

        /// <summary>
        /// Lazily created in the same way as m_Type.
        /// </summary>
        private ReadingsType m_ReadingsType;


        public ReadingsType ReadingsType
        {
            set { m_ReadingsType = value; }
            get { if (m_ReadingsType == null) m_ReadingsType = new ReadingsType(); return m_ReadingsType; }
        }

        /// <summary>
        /// Lazily created in the same way; readings in the blocks are stored in these units.
        /// </summary>
        private DataUnitsType m_DataUnits;

        /// <summary>
        /// Setting this does not convert readings already stored; only data added later is
        /// converted into the new units.
        /// </summary>
        public DataUnitsType DataUnits
        {
            set
            {
                m_DataUnits = value;
            }
            get { if (m_DataUnits == null) m_DataUnits = new DataUnitsType(); return m_DataUnits; }
        }

        /// <summary>
        /// Defaults to 15 minutes. It spaces the readings inside every block and drives phase
        /// checks, reading timestamps, snap tolerance and merge offsets.
        /// </summary>
        private TimeSpan m_DataInterval = new TimeSpan(0, 0, 15, 0);

        public TimeSpan DataInterval
        {
            set { m_DataInterval = value; }
            get { return m_DataInterval; }
        }

        /// <summary>
        /// Interval size in its best unit, e.g. a 7200 s interval gives 2 (hours).
        /// </summary>
        public double MostAppropriateDataIntervalUnits
        {
            get { return GetMostAppropriateTimeUnits(this.DataInterval); }
        }

        /// <summary>
        /// Localised unit name matching MostAppropriateDataIntervalUnits, e.g. the plural hour text
        /// for 7200 s.
        /// </summary>
        public string MostAppropriateDataIntervalUnitsDesc
        {
            get
            {
                return GetMostAppropriateTimeUnitsDesc(this.DataInterval);
            }
        }

        /// <summary>
        /// Relies on the list being time-ordered; with no blocks it returns new DateTime(0).
        /// </summary>
        public DateTime DataStart
        {
            get
            {
                if (m_arLoggedDataBlock.Count > 0)
                {
                    return m_arLoggedDataBlock[0].DataStart;
                }
                else
                {
                    return new DateTime(0);
                }
            }
            
        }
        /// <summary>
        /// Stored and returned only; nothing else here reads it.
        /// </summary>
        public DateTime FileDate
        {
            get
            {
                return m_FileTime;
            }
            set
            {
                m_FileTime = value;
            }
        }

        /// <summary>
        /// Finish of the last block, or new DateTime(0) when there are none.
        /// </summary>
        public DateTime DataFinish
        {
            get
            {
                if (m_arLoggedDataBlock.Count > 0)
                {
                    return m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish;
                }
                else
                {
                    return new DateTime(0);
                }
            }
        }

        /// <summary>
        /// Sums the stored readings across all blocks, including NO_VALUE entries such as the
        /// placeholder added for an empty block.
        /// </summary>
        public int NumPoints
        {
            get
            {
                int iPoints = 0;
                foreach (LoggedDataBlock objLoggedDataBlock in m_arLoggedDataBlock)
                {
                    iPoints += objLoggedDataBlock.DataReadings.Count;
                }
                return iPoints;
            }
        }

        /// <summary>
        /// Set by both derivation methods and by LoadXMLData's Derived attribute; GetXMLData writes
        /// it back out only when true.
        /// </summary>
        private bool m_IsDerived = false;

        public bool IsDerived
        {
            get { return m_IsDerived; }
            set { m_IsDerived = value; }
        }

        /// <summary>
        /// Holds the source LoggingFunction after CreateDerivedCumulativeTotalLoggingFunction, or
        /// the EventData after PopulateDerivedLoggingFunction.
        /// </summary>
        private object m_DerivedDataOrigin = null;

        public object DerivedDataOrigin
        {
            get { return m_DerivedDataOrigin; }
            set { m_DerivedDataOrigin = value; }
        }

        /// <summary>
        /// Set only by PopulateDerivedLoggingFunction and null when the event data has no block for
        /// the requested type and channel.
        /// </summary>
        private EventDataBlock m_DerivedEventDataBlock = null;

        public EventDataBlock DerivedEventDataBlock
        {
            get { return m_DerivedEventDataBlock; }
        }

        /// <summary>
        /// When true, the cursor walks every stored reading in order by index, ignoring times, the
        /// stop time and unit conversion.
        /// </summary>
        private bool m_IgnoreIntervalsForReadingsRetrieval = false;

        public bool IgnoreIntervalsForReadingsRetrieval
        {
            get { return m_IgnoreIntervalsForReadingsRetrieval; }
            set { m_IgnoreIntervalsForReadingsRetrieval = value; }
        }
        /// <summary>
        /// Shared by all instances for localised text: unit names, descriptions and error messages.
        /// </summary>
        private static System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Example: a non-derived function with a 900 s interval, ReadingsType Unknown and Name
        /// "Tank1" formats as "15 &lt;plural minute text&gt; Tank1". A known readings type adds its
        /// name, with a leading space, before the function name.
        /// </summary>
        public string FullDescription
        {
            get
            {
                return string.Format("{0}{1} {2}{3} {4}",
                                     this.IsDerived ? resourceManager.GetString("srDerived") + " " : "",
                                     this.MostAppropriateDataIntervalUnits.ToString(),
                                     this.MostAppropriateDataIntervalUnitsDesc,
                                     this.ReadingsType.ReadingsTypeEnum != ReadingsTypeEnum.Unknown ? string.Format(" {0}", this.ReadingsType.ToString()) : "",
                                     this.Name);
            }
        }

        /// <summary>
        /// A derived function gives only the localised derived text and a space. Otherwise it gives
        /// the name, with the readings type in brackets when the type is known.
        /// </summary>
        public string ShortDescription
        {
            get
            {
                if (IsDerived)
                {
                    return resourceManager.GetString("srDerived") + " ";
                }
                else
                {
                    if ((ReadingsTypeEnum)this.ReadingsType != ReadingsTypeEnum.Unknown)
                    {
                        return string.Format("{0} ({1})", Name, ReadingsType.ToString());
                    }
                    else
                    {
                        return Name;
                    }
                }
            }
        }

        /// <summary>
        /// Created on first read of CustomValues. PopulateDerivedLoggingFunction stores
        /// "LoggingStartTime" and "LoggingEndTime" in it.
        /// </summary>
        private Valmebex.Utilities.GenericDictionary m_CustomValues;

        public Valmebex.Utilities.GenericDictionary CustomValues
        {
            get
            {
                if (m_CustomValues == null)
                    m_CustomValues = new Valmebex.Utilities.GenericDictionary();
                return m_CustomValues;
            }
        }

        /// <summary>
        /// Counts blocks, not readings; NumPoints counts readings.
        /// </summary>
        public int LoggedDataBlockCount
        {
            get { return m_arLoggedDataBlock.Count; }
        }

        #region Statistics 

        /// <summary>
        /// Each Range getter calls UpdateStatistics first. When the cache is stale that runs a full
        /// scan with GetFirstReading, which replaces the cursor state of any scan in progress.
        /// </summary>
        public double RangeMin
        {
            get
            {
                UpdateStatistics();
                return m_dRangeMin;
            }
        }

        public double RangeMax
        {
            get
            {
                UpdateStatistics();
                return m_dRangeMax;
            }
        }

        public double RangeAverage
        {
            get
            {
                UpdateStatistics();
                return m_dRangeAverage;
            }
        }

        public double RangeTotal
        {
            get
            {
                UpdateStatistics();
                return m_dRangeTotal;
            }
        }
        
        /// <summary>
        /// Backing field for FileDate; DateTime.MinValue until set.
        /// </summary>
        private DateTime m_FileTime = DateTime.MinValue;

        #endregion

        #region LoggingFunction Constructors
        /// <summary>
        /// The error text is read here so LoadXMLData can pass it along when a file has no logged
        /// data.
        /// </summary>
        public LoggingFunction()
        {
            ERROR_MESSAGE_FORMAT = resourceManager.GetString("srNoLoggedDataFound");
        }
        /// <summary>
        /// Sets enum values through Type, ReadingsType and DataUnits, whose getters create the
        /// holder objects first, so nothing here is null.
        /// </summary>
        public LoggingFunction(string name, string siteName, LoggingFunctionEnum loggingType, ReadingsTypeEnum readingsType, DataUnitsEnum dataUnitsType, TimeSpan dataInterval)
            : this()
        {
            this.Name = name;
            this.SiteName = siteName;
            this.Type.LoggingFunctionEnum = loggingType;
            this.ReadingsType.ReadingsTypeEnum = readingsType;
            this.DataInterval = dataInterval;
            this.DataUnits.DataUnitsEnum = dataUnitsType;
        }
        #endregion
        #region Statistics
        /// <summary>
        /// Scans every reading from DataStart in this function's own units with snapping on,
        /// leaving the shared snap flag set to true. Skipped readings are those IsNoValueReading
        /// flags. Example: readings 2, NO_VALUE, 4 give min 2, max 4, total 6, count 2 and average
        /// 3. With no valid reading, min, max, average and total all stay NO_VALUE.
        /// </summary>
        private void UpdateStatistics()
        {
            DateTime timestamp;
            double reading;
            
            // Work is done only after a data change has set the flag; otherwise the cached values
            // stand.
            if (m_bRecalculateStatistics)
            {
                int count = 0;
                m_dRangeTotal = 0;
                m_dRangeMin = NO_VALUE;
                m_dRangeMax = NO_VALUE;
                if (GetFirstReading(out reading, out timestamp, true))
                {
                    do
                    {
                        if (!IsNoValueReading(reading))
                        {
                            // Min still holding NO_VALUE marks the first valid reading, which then
                            // seeds both min and max.
                            if (reading < m_dRangeMin || IsNoValueReading(m_dRangeMin))
                                m_dRangeMin = reading;

                            if (reading > m_dRangeMax || IsNoValueReading(m_dRangeMax))
                                m_dRangeMax = reading;

                            m_dRangeTotal += reading;
                            count++;
                        }
                    } while (GetNextReading(out reading, out timestamp));
                }
                // Total is reset to NO_VALUE too, so an empty or all-missing series reports no
                // total rather than 0.
                if (count == 0)
                {
                    m_dRangeAverage = NO_VALUE;
                    m_dRangeTotal = NO_VALUE;
                }
                else
                {
                    m_dRangeAverage = (m_dRangeTotal / count);
                }
                m_bRecalculateStatistics = false;
            }
        }
        #endregion

        /// <summary>
        /// New data must start a whole number of intervals from the current DataStart. With a
        /// 15-minute interval and data from 09:00, a start of 10:30 is 90 minutes away and passes,
        /// while 10:20 is 80 minutes away and leaves a 5-minute remainder, so it fails. With no
        /// blocks, any start passes.
        /// </summary>
        public bool CheckNewDataPhasing(DateTime dtNewDataStart)
        {
            TimeSpan tsNewDataPhasing = this.DataStart - dtNewDataStart;

            if (m_arLoggedDataBlock.Count == 0)
            {
                return true;
            }
            else
            {
                return tsNewDataPhasing.Ticks % DataInterval.Ticks == 0;
            }
        }

       
        #region Manage the holding of the data

        /// <summary>
        /// Clears the data blocks in this LoggingFunction
        /// </summary>
        public void ClearDataBlocks()
        {
            // Only the blocks and the statistics cache are reset; the cursor position and data
            // labels are left as they are.
            m_arLoggedDataBlock.Clear();
            m_bRecalculateStatistics = true;
        }

        /// <summary>
        /// Returns some of the internal data
        /// </summary>
        /// <remarks>Should only be used with principle-of-least-privilege users; 
        /// return is client-modifiable and not a clone</remarks>
        /// <returns></returns>
        public ArrayList GetDataBlocks()
        {
            // The new ArrayList holds the same block objects, so changing a block through it
            // changes this function, while adding to or removing from the list does not.
            return new ArrayList((ICollection)m_arLoggedDataBlock);
        }

        /// <summary>
        /// Appends directly, with no phase check, unit conversion, ordering, merging or statistics
        /// reset; AddLoggedDataBlock does those steps.
        /// </summary>
        public void AddDataBlock(LoggedDataBlock loggedDataBlock)
        {
            m_arLoggedDataBlock.Add(loggedDataBlock);
        }
        #endregion

        /// <summary>
        /// True as soon as any block carries a filled-flag array, even one whose flags are all
        /// false.
        /// </summary>
        public bool HasFilledValues()
        {
            foreach (LoggedDataBlock datablock in m_arLoggedDataBlock)
            {
                if (datablock.m_bFilled.Length > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Equal means same name, same site, same number of blocks, and each pair of blocks equal
        /// by LoggedDataBlock.IsEqualTo in list order. Type, units and interval are not compared. A
        /// null argument returns false.
        /// </summary>
        public bool IsEqualTo(LoggingFunction loggingFunction)
        {
            bool equal;
            equal = loggingFunction != null
                    && loggingFunction.Name == Name
                    && loggingFunction.GetDataBlocks().Count == GetDataBlocks().Count
                    && loggingFunction.SiteName == SiteName;
            if (!equal)
                return false;

            int iDataBlockArrayListIndex = 0;
            foreach (LoggedDataBlock datablock in GetDataBlocks())
            {
                if (!datablock.IsEqualTo((LoggedDataBlock)loggingFunction.GetDataBlocks()[iDataBlockArrayListIndex]))
                    return false;
                iDataBlockArrayListIndex++;
            }
            return true;
        }

        /// <summary>
        /// Gets the next data reading and whether it has been flagged as filled
        /// </summary>
        /// <param name="dReading"></param>
        /// <param name="dtReading"></param>
        /// <param name="bFilled"></param>
        /// <returns></returns>
        private bool GetNextDataReading(ref double dReading, ref DateTime dtReading, out bool bFilled)
        {
            // Fast path for GetNextReading: returns the reading at the open indices and moves the
            // reading index on. When no block is open it returns false and leaves the outputs as
            // they were.
            bFilled = false;
            bool bReturnVal = (m_iDataReadingRetrievalIndex >= 0);
            if (bReturnVal)
            {
                // The timestamp comes from the block start plus index times interval, e.g. index 2
                // in a block starting 09:00 with a 15-minute interval gives 09:30.
                dReading = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex][m_iDataReadingRetrievalIndex];
                LoggedDataBlock b = (LoggedDataBlock)m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex];
                bFilled = ((b.m_bFilled.Length > 0) && b.m_bFilled[m_iDataReadingRetrievalIndex]);

                dtReading = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataStart.AddSeconds((double)(m_iDataReadingRetrievalIndex * DataInterval.TotalSeconds));
                m_iDataReadingRetrievalIndex++;

                // After a block's last reading both indices go back to -1, so the next call has to
                // locate the following block by time.
                if (m_iDataReadingRetrievalIndex >= m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataReadings.Count)
                {
                    m_iLoggedDataRetrievalIndex = -1;
                    m_iDataReadingRetrievalIndex = -1;
                }
            }
            return bReturnVal;
        }

        /// <summary>
        /// Same as the main overload but discards the filled flag.
        /// </summary>
        private bool GetNextDataReading(ref double dReading, ref DateTime dtReading)
        {
            bool bFilled;
            return GetNextDataReading(ref dReading, ref dtReading, out bFilled);
        }

        /// <summary>
        /// A missing attribute returns strError itself, so callers' error texts double as defaults;
        /// LoadXMLData relies on this for Version, where the fallback "OriginalGraph" parses. A
        /// NullReferenceException, such as a node without an attribute collection, is rethrown as a
        /// LoggedDataException carrying the same text.
        /// </summary>
        private string GetXMLAttributeValue(XmlNode objXMLNode, string strItem, string strError)
        {
            try
            {
                if (objXMLNode.Attributes[strItem] != null)
                {
                    return objXMLNode.Attributes[strItem].Value;
                }
                return strError;
            }
            catch (NullReferenceException)
            {
                throw new LoggedDataException(strError);
            }
        }
        /// <summary>
        /// Matches on logging type and readings type only; name, site, units and interval may
        /// differ.
        /// </summary>
        public bool DoesLoggingFunctionEquate(LoggingFunction objLoggingFunction)
        {
            return ((LoggingFunctionEnum)this.Type == (LoggingFunctionEnum)objLoggingFunction.Type)
                && ((ReadingsTypeEnum)this.ReadingsType == (ReadingsTypeEnum)objLoggingFunction.ReadingsType);
        }

        /// <summary>
        /// Returns the most appropriate data interval.
        /// </summary>
        /// <param name="tsValue"></param>
        /// <returns></returns>
        public static double GetMostAppropriateTimeUnits(TimeSpan tsValue)
        {
            // Finds the unit description for the interval, maps it back to a table entry by
            // comparing upper-cased localised singular and plural names, then divides the seconds
            // by that entry's multiplier. Example: 7200 s gives the plural hour text, multiplier
            // 3600, result 2; 0.5 s gives the millisecond text and 500. If no name matches, the
            // raw seconds come back.
            double dValue = tsValue.TotalSeconds;
            string strTimeUnits = GetMostAppropriateTimeUnitsDesc(tsValue).ToUpper();

            foreach (DataIntervalUnitType dataIntvlUnitType in DataIntervalUnitTypes)
            {
                // Both singular and plural must be tried because the description is plural
                // whenever the value is not 1.
                if (strTimeUnits == resourceManager.GetString(dataIntvlUnitType.ResourceID).ToUpper()
                    || strTimeUnits == resourceManager.GetString(dataIntvlUnitType.ResourceID + PLURAL_STRING_RESOURCE_SUFFIX).ToUpper())
                {
                    dValue /= dataIntvlUnitType.Multiplier;
                    break;
                }
            }
            return dValue;
        }

        public static string GetMostAppropriateTimeUnitsDesc(TimeSpan a_tsValue)
        {
            return GetMostAppropriateTimeUnitsDesc(a_tsValue, false);
        }

        /// <summary>
        /// Picks the largest table unit that divides the interval exactly. Example: 7200 s is not a
        /// whole number of years, months, weeks or days, but is 2 hours, so the result is the
        /// plural hour text; 86400 s is 1 day, so it is singular; 90 s is not whole minutes, so it
        /// is 90 seconds. Intervals under one second, including zero, are always given in
        /// milliseconds.
        /// </summary>
        public static string GetMostAppropriateTimeUnitsDesc(TimeSpan a_tsValue, bool a_blnAbbreviated)
        {
            // Kept if no table entry divides the interval exactly.
            string strTimeUnits = "srSecond";
            double dValue = a_tsValue.TotalSeconds;

            if (a_tsValue.TotalSeconds < 1)
            {
                strTimeUnits = "srMilliSecond";
                dValue *= 1000;
            }
            else
            {
                foreach (DataIntervalUnitType dataIntvlUnitType in DataIntervalUnitTypes)
                {
                    if (a_tsValue.TotalSeconds % dataIntvlUnitType.Multiplier == 0)
                    {
                        strTimeUnits = dataIntvlUnitType.ResourceID;
                        dValue /= dataIntvlUnitType.Multiplier;
                        break;
                    }
                }
            }

            // The abbreviated form only changes second and minute, adds the "Abr" suffix, and
            // never adds a plural.
            if (a_blnAbbreviated)
            {
                if (strTimeUnits == "srSecond" || strTimeUnits == "srMinute")
                {
                    strTimeUnits += "Abr";
                }
            }
            else
            {
                // Anything not equal to 1 to four decimal places is plural, so 0 and fractions
                // take the plural form as well.
                if (!IsZeroValue(dValue - 1))
                {
                    strTimeUnits += PLURAL_STRING_RESOURCE_SUFFIX;
                }
            }

            return resourceManager.GetString(strTimeUnits);
        }


        /// <summary>
        /// Returns the default data units for a given logging function type
        /// </summary>
        /// <example>
        /// Default units for a Flow logging function is the Pump Units
        /// </example>
        /// <param name="eLoggingFunction">Logging Function Type</param>
        /// <returns></returns>
        public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum eLoggingFunction)
        {
            // Any logging type without a case below, including Unknown, gets
            // DataUnitsEnum.Unknown.
            DataUnitsEnum eUnits = DataUnitsEnum.Unknown;

            switch (eLoggingFunction)
            {
                case LoggingFunctionEnum.Flow: eUnits = DataUnitsEnum.LitresPerSecond; break;
                case LoggingFunctionEnum.Pressure: eUnits = DataUnitsEnum.Bar; break;
                case LoggingFunctionEnum.Depth: eUnits = DataUnitsEnum.Metres; break;
                case LoggingFunctionEnum.Volume: eUnits = DataUnitsEnum.CubicMetres; break;
                case LoggingFunctionEnum.Chlorine: eUnits = DataUnitsEnum.MilliGramsPerLitre; break;
                case LoggingFunctionEnum.Colour: eUnits = DataUnitsEnum.Hazen; break;
                case LoggingFunctionEnum.Turbidity: eUnits = DataUnitsEnum.NTU; break;
                case LoggingFunctionEnum.Temperature: eUnits = DataUnitsEnum.DegreesCentigrade; break;
                case LoggingFunctionEnum.Rainfall: eUnits = DataUnitsEnum.MilliMetresPerHour; break;
                case LoggingFunctionEnum.REDOX: eUnits = DataUnitsEnum.Volts; break;
                case LoggingFunctionEnum.pH: eUnits = DataUnitsEnum.Unitless; break;
                case LoggingFunctionEnum.DissolvedOxygen: eUnits = DataUnitsEnum.MilliGramsPerLitre; break;
                case LoggingFunctionEnum.Conductivity: eUnits = DataUnitsEnum.MicroSiemens; break;
                case LoggingFunctionEnum.Height: eUnits = DataUnitsEnum.Metres; break;
            }

            return eUnits;
        }

        /// <summary>
        /// Creates a cumulative total logging function form this rate based logging function.
        /// 
        /// Let say we are deriving a cumulative total flow meter,
        /// 
        /// Get the first reading,
        /// assume it is flowing for the full <tsInterval>
        /// and calculate the volume
        /// </summary>
        /// <remarks>
        /// Let say we are deriving a cumulative total flow meter,
        /// 
        /// Get the first reading,
        /// assume it is flowing for the full <tsInterval>
        /// and calculate the volume
        /// </remarks>
        /// <param name="tsInterval"></param>
        /// <param name="eDataUnits"></param>
        /// <returns></returns>
        /// <remarks>Since the cumulative total is based on a rate based logging function
        /// we assume that the rate based logging function has constance rate during its interval.
        /// So what we are saying is that the rate was constnat for <tsInterval> and then we calculate the volume
        /// for the reading</remarks>
        public LoggingFunction CreateDerivedCumulativeTotalLoggingFunction(TimeSpan tsInterval, DataUnitsEnum eDataUnits)
        {
            // Builds a cumulative-total function only when this one's readings type is Unknown and
            // it has at least one reading; otherwise it returns null. The new function copies the
            // name, site and type, is marked derived with this function as its origin, and takes
            // the given interval and units.
            LoggingFunction objDerivedLoggingFunction = null;

            if (this.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.Unknown)
            {
                double dReading;
                DateTime dtReading;

                if (GetFirstReading(out dReading, out dtReading))
                {
                    objDerivedLoggingFunction = new LoggingFunction();
                    objDerivedLoggingFunction.DataInterval = tsInterval;
                    objDerivedLoggingFunction.DataUnits = (DataUnitsType)eDataUnits;

                    objDerivedLoggingFunction.IsDerived = true;
                    objDerivedLoggingFunction.DerivedDataOrigin = this;
                    objDerivedLoggingFunction.Name = Name;
                    objDerivedLoggingFunction.ReadingsType = (ReadingsType)ReadingsTypeEnum.CumulativeTotal;
                    objDerivedLoggingFunction.SiteName = SiteName;
                    objDerivedLoggingFunction.Type = Type;

                    ArrayList alReadings = new ArrayList();
                    DateTime dtNextReading;

                    double dCumulativeValue = 0;
                    // Since rate is per day, 
                    do
                    {
                        // Treats each reading as a per-day rate held for one interval. Example: a
                        // 900 s interval gives 3600/900 = 4, so a reading of 96 adds 96/24/4 = 1,
                        // which equals 96 × 900/86400.
                        double d24hourVolume = (dReading / 24) / ((60 * 60) / DataInterval.TotalSeconds);

                        // Each source reading adds one running-total value, so the derived block
                        // has as many readings as the scan returned, laid out at tsInterval.
                        dCumulativeValue += d24hourVolume;

                        alReadings.Add(dCumulativeValue);
                    }
                    while (GetNextReading(out dReading, out dtNextReading));

                    // dtReading still holds the time of the first reading from GetFirstReading
                    // (later times went into dtNextReading), so the derived block starts there.
                    // The new function has no open scan, so the add is allowed.
                    objDerivedLoggingFunction.AddLoggedDataBlock(dtReading,
                                                                alReadings,
                                                                (DataUnitsEnum)objDerivedLoggingFunction.DataUnits,
                                                                new bool[] { });
                }
            }
            return objDerivedLoggingFunction;
        }

        /// <summary>
        /// MemberwiseClone copies every field, including the cursor state, and shares reference
        /// fields such as DataLabels and CustomValues. Only the block list is replaced, by a new
        /// list holding the same block objects, so adding or removing blocks in the clone leaves
        /// the original's list alone.
        /// </summary>
        public LoggingFunction Clone()
        {
            LoggingFunction objClone = this.MemberwiseClone() as LoggingFunction;
            objClone.m_arLoggedDataBlock = new LoggedDataBlockList();
            objClone.m_arLoggedDataBlock.AddRange(m_arLoggedDataBlock);
            return objClone;
        }

        public static bool IsZeroValue(double dValue)
        {
            return IsZeroValue(dValue, 4);
        }

        public static bool IsZeroValue(double dValue, int iDecimalPlaces)
        {
            // Convert.ToInt64 rounds to the nearest integer, with halves going to the even value.
            // With four places, 0.00004 scales to 0.4 and 0.00005 to 0.5, and both round to 0, so
            // both are zero; 0.00006 scales to 0.6, rounds to 1 and is not zero.
            return Convert.ToInt64(dValue * Math.Pow(10, iDecimalPlaces)) == 0;
        }

        public static bool IsNoValueReading(double dValue)
        {
            // Both values are scaled by 100 and truncated toward zero by the int casts, so a
            // reading counts as missing when it agrees with NO_VALUE in whole hundredths.
            return (int)(dValue * 100) == (int)(LoggingFunction.NO_VALUE * 100);
        }

        /// <summary>
        /// Checks to see if the Logging Function is Cumulative
        /// </summary>
        /// <returns>true - Cumulative, false if Rate or Unknown</returns>
        public bool IsCumulative()
        {
            return (this.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.CumulativeTotal);
        }

        /// <summary>
        /// Retuns true/false if this Logging Function is of type Flow
        /// </summary>
        /// <returns></returns>
        public bool IsFlow()
        {
            return (this.Type.LoggingFunctionEnum== LoggingFunctionEnum.Flow);
        }

        /// <summary>
        /// Populates a Derived Logging Function with the given Event Data
        /// </summary>
        /// <param name="objSourceEventData">Event Data Source</param>
        /// <param name="a_strChannel">Channel to Derive</param>
        /// <param name="a_tsInterval">Derived Logging Interval</param>
        /// <param name="a_enEventDataBlockType">The Event Type Derived Logging Type (On Time/On Cycles)</param>
        public void PopulateDerivedLoggingFunction(EventData objSourceEventData,
            string a_strSiteName,
            string a_strChannel,  
            TimeSpan a_tsInterval,
            EventDataBlockTypes a_enEventDataBlockType,
            DateTime a_dtLoggingStart,
            DateTime a_dtLoggingEnd)
        {
            // Sets up this function as a derived series from one channel of event data. It stores
            // the matching event data block and the logging start and end times, but adds no
            // readings itself. The name is the channel, a space and the localised name of the
            // block type, taken from Language.ResourceManager rather than this class's resource
            // manager.
            this.SiteName = a_strSiteName;
            this.Type = (LoggingFunctionType)LoggingFunctionEnum.Unknown;
            this.ReadingsType = (ReadingsType)ReadingsTypeEnum.Average;
            this.Name = a_strChannel + " " + Language.ResourceManager.GetString("sr" + a_enEventDataBlockType.ToString());
            this.IsDerived = true;
            this.DerivedDataOrigin = objSourceEventData;
            this.DataUnits = (DataUnitsType)DataUnitsEnum.Unknown;
            this.DataInterval = a_tsInterval;
            this.IgnoreIntervalsForReadingsRetrieval = false;            
            // Stored exactly as passed; only the end time can come from the event data instead.
            CustomValues["LoggingStartTime"] = a_dtLoggingStart;

            m_DerivedEventDataBlock = objSourceEventData.GetEventDataBlock(a_enEventDataBlockType, a_strChannel);
            if ((m_DerivedEventDataBlock != null) && m_DerivedEventDataBlock.ExtraParameters.ContainsKey("LastRead"))
            {
                // A "LastRead" extra parameter takes precedence over a_dtLoggingEnd. ParseExact
                // requires exactly day/month/year with 24-hour time and seconds, and throws a
                // FormatException for any other layout.
                CustomValues["LoggingEndTime"] = DateTime.ParseExact(m_DerivedEventDataBlock.ExtraParameters["LastRead"], "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            else
            {
                CustomValues["LoggingEndTime"] = a_dtLoggingEnd;
            }
        }

        /// <summary>
        /// Finds the first and last existing blocks that the new block touches. If the new block
        /// covers the whole stored range, that is every block; otherwise each block is tested with
        /// LoggedDataBlock.Intersect. Both indices are set together, so the result is true exactly
        /// when at least one block was found.
        /// </summary>
        private bool BlockOverlaps(LoggedDataBlock objNewLoggedDataBlock, out int iFirstBlock, out int iLastBlock)
        {
            iFirstBlock = -1; iLastBlock = -1;
            if ((m_arLoggedDataBlock.Count > 0) && (objNewLoggedDataBlock.DataStart <= this.DataStart) && (objNewLoggedDataBlock.DataFinish >= this.DataFinish))
            {
                iFirstBlock = 0; iLastBlock = m_arLoggedDataBlock.Count - 1;
            }
            else
            {
                for (int i = 0; i < m_arLoggedDataBlock.Count; i++)
                {
                    if (m_arLoggedDataBlock[i].Intersect(objNewLoggedDataBlock))
                    {
                        if (iFirstBlock == -1)
                            iFirstBlock = i;
                        iLastBlock = i;
                    }
                }
            }
            return ((iFirstBlock >= 0) || (iLastBlock >= 0));

        }

        /// <summary>
        /// Adds readings starting at dtStart, given in eDataType units, with optional per-reading
        /// filled flags; an empty bFilled means no flags. The start must be in phase and no
        /// retrieval scan may be open, otherwise a LoggedDataException is thrown. The block is
        /// appended, prepended, merged over overlapping blocks, or inserted into a gap, and the
        /// statistics cache is marked stale.
        /// </summary>
        public LoggedDataBlock AddLoggedDataBlock(DateTime dtStart, ArrayList lstDataReadings, DataUnitsEnum eDataType, bool[] bFilled)
        {
            LoggedDataBlock objNewLoggedDataBlock = null;

            if (CheckNewDataPhasing(dtStart))
            {
                // Convert the readings to original Data Type
                if (eDataType != (DataUnitsEnum)this.DataUnits)
                {
                    // converted in a copy: the caller's list may be another function's own readings
                    lstDataReadings = new ArrayList(lstDataReadings);
                    // Each reading is converted from the caller's units into this function's
                    // stored units before any merging, so every block holds the same units.
                    for (int i = 0; i < lstDataReadings.Count; i++)
                    {
                        lstDataReadings[i] = DataUnitsType.ConvertUnits((double)lstDataReadings[i], eDataType, (DataUnitsEnum)this.DataUnits);
                    }
                }
                // Insert the new logging function at the exact place:

                if (m_dtLoggedDataRetrievalReadingPosition.Year <= 1)
                {
                    // The block is created with this function as its owner. This path runs only
                    // when no scan is open, which keeps the cursor's block indices valid.
                    objNewLoggedDataBlock = new LoggedDataBlock(this);
                    objNewLoggedDataBlock.DataStart = dtStart;
                    // Dodgy line of code!  some instruments start with no data at all!
                    if (lstDataReadings.Count == 0)
                        objNewLoggedDataBlock.DataReadings.Add(NO_VALUE);
                    else
                        objNewLoggedDataBlock.DataReadings.AddRange(lstDataReadings);

                    // The flag loop indexes the readings list by flag position, so bFilled must
                    // not be longer than lstDataReadings.
                    objNewLoggedDataBlock.m_bFilled = new bool[bFilled.Length];
                    int c = 0;
                    foreach (bool d in bFilled)
                    {
                        // The gap and has-values flags are only updated for readings that have a
                        // filled flag; a call without flags leaves them untouched here.
                        objNewLoggedDataBlock.m_bHasGaps |= ((double)(lstDataReadings[c]) == LoggingFunction.NO_VALUE);
                        objNewLoggedDataBlock.m_bHasValues = objNewLoggedDataBlock.m_bHasGaps || ((double)(lstDataReadings[c]) != LoggingFunction.NO_VALUE);
                        objNewLoggedDataBlock.m_bFilled[c] = d;
                        c++;
                    }

                    // Simple append when the function is empty or the new block starts after the
                    // current finish.
                    if ((m_arLoggedDataBlock.Count == 0) || (objNewLoggedDataBlock.DataStart > this.DataFinish))
                    {
                        this.m_arLoggedDataBlock.Add(objNewLoggedDataBlock);
                    }
                    else
                    {

                        // Simple prepend when the new block ends at or before the current start.
                        if (objNewLoggedDataBlock.DataFinish <= this.DataStart)
                        {
                            this.m_arLoggedDataBlock.Insert(0, objNewLoggedDataBlock);
                        }
                        else
                        {
                            int iFirstBlock, iLastBlock;
                            // Overlap case: the new block replaces the overlapped data, and any
                            // older readings before its start or after its finish are kept around
                            // it.
                            if (BlockOverlaps(objNewLoggedDataBlock, out iFirstBlock, out iLastBlock))
                            {
                                // Removes the blocks strictly between the first and last
                                // overlapped ones. Example: first 1, last 4 removes index 3, then
                                // index 2, leaving the old block 4 at index 2 with iLastBlock now
                                // 2.
                                while (iLastBlock - iFirstBlock > 1)
                                {
                                    m_arLoggedDataBlock.RemoveAt(--iLastBlock);
                                }

                                ArrayList alDataReadings = new ArrayList();
                                // the filled flags follow the readings they belong to
                                ArrayList alFilled = new ArrayList();
                                DateTime dtNewStart = objNewLoggedDataBlock.DataStart;

                                // Check whether the part on the front of the original loggingfunction is for a different DateTime
                                if (objNewLoggedDataBlock.DataStart > this.m_arLoggedDataBlock[iFirstBlock].DataStart)
                                {
                                    // Number of old readings before the new start. Example: the
                                    // first block starts 09:00, the new one 10:00, with a
                                    // 15-minute interval, so 3600/900 = 4 readings (09:00 to
                                    // 09:45) are kept.
                                    int iNumReadingsBefore = (int)((objNewLoggedDataBlock.DataStart - this.m_arLoggedDataBlock[iFirstBlock].DataStart).TotalSeconds / DataInterval.TotalSeconds);
                                    for (int k = 0; k < iNumReadingsBefore; k++)
                                    {
                                        alDataReadings.Add(this.m_arLoggedDataBlock[iFirstBlock].DataReadings[k]);
                                        // A block without flags contributes false, so alFilled
                                        // stays the same length as alDataReadings.
                                        alFilled.Add(this.m_arLoggedDataBlock[iFirstBlock].m_bFilled.Length > 0 && this.m_arLoggedDataBlock[iFirstBlock].m_bFilled[k]);
                                    }
                                    // The merged block takes the earlier start of the first old
                                    // block.
                                    dtNewStart = this.m_arLoggedDataBlock[iFirstBlock].DataStart;
                                }

                                alDataReadings.AddRange(objNewLoggedDataBlock.DataReadings);
                                // A new block without flags contributes one false per reading,
                                // keeping the flags aligned.
                                alFilled.AddRange(objNewLoggedDataBlock.m_bFilled.Length > 0 ? objNewLoggedDataBlock.m_bFilled : new bool[objNewLoggedDataBlock.DataReadings.Count]);

                                // Check whether the part on the end of the original loggingfunction is for a different DateTime
                                if (objNewLoggedDataBlock.DataFinish < this.m_arLoggedDataBlock[iLastBlock].DataFinish)
                                {
                                    // Index of the first old reading after the new block's finish.
                                    // Example: the last block has 13 readings and finishes 30
                                    // minutes (two intervals) after the new block, so the index is
                                    // 13 - 2 = 11 and readings 11 and 12 are appended.
                                    int iPosRelOriginal = this.m_arLoggedDataBlock[iLastBlock].DataReadings.Count - (int)((this.m_arLoggedDataBlock[iLastBlock].DataFinish - objNewLoggedDataBlock.DataFinish).TotalSeconds / DataInterval.TotalSeconds);
                                    for (int k = iPosRelOriginal; k < this.m_arLoggedDataBlock[iLastBlock].DataReadings.Count; k++)
                                    {
                                        alDataReadings.Add(this.m_arLoggedDataBlock[iLastBlock].DataReadings[k]);
                                        alFilled.Add(this.m_arLoggedDataBlock[iLastBlock].m_bFilled.Length > 0 && this.m_arLoggedDataBlock[iLastBlock].m_bFilled[k]);
                                    }
                                }

                                // Remove the logging data blocks that are to be replaced.
                                m_arLoggedDataBlock.RemoveAt(iLastBlock);
                                // The last block is removed first so that iFirstBlock still points
                                // at the right block; when both indices are the same, the single
                                // block is removed once.
                                if (iFirstBlock != iLastBlock)
                                {
                                    m_arLoggedDataBlock.RemoveAt(iFirstBlock);
                                }

                                // Update the data for the New Block
                                objNewLoggedDataBlock.DataStart = dtNewStart;
                                // The new block now holds the front part of the old data, its own
                                // readings and the tail of the old data, in that order.
                                objNewLoggedDataBlock.DataReadings = alDataReadings;
                                // Merged flags are stored only if the new block had flags or some
                                // kept reading was flagged; otherwise the empty array stays,
                                // meaning nothing is filled.
                                if (objNewLoggedDataBlock.m_bFilled.Length > 0 || alFilled.Contains(true))
                                    objNewLoggedDataBlock.m_bFilled = (bool[])alFilled.ToArray(typeof(bool));

                                //Insert the new block
                                m_arLoggedDataBlock.Insert(iFirstBlock, objNewLoggedDataBlock);
                            }
                            else
                            {
                                // Reached when the new block lies inside the stored range without
                                // intersecting any block. It is inserted into the first gap that
                                // strictly contains it.
                                for (int i = 1; i < this.m_arLoggedDataBlock.Count; i++)
                                {
                                    // Strict comparisons: the new block must start after the
                                    // earlier block finishes and end before the later block
                                    // starts.
                                    if ((objNewLoggedDataBlock.DataStart > this.m_arLoggedDataBlock[i - 1].DataFinish)
                                        && (objNewLoggedDataBlock.DataFinish < this.m_arLoggedDataBlock[i].DataStart))
                                    {
                                        this.m_arLoggedDataBlock.Insert(i, objNewLoggedDataBlock);
                                        break;
                                    }
                                    else if (!(this.m_arLoggedDataBlock[i - 1].DataFinish.AddSeconds(1).Equals(this.m_arLoggedDataBlock[i].DataStart)))
                                    {
                                        // Overlap - replace/update
                                        LoggedDataBlock objMidLoggedDataBlock = null;
                                        // For neighbours that do not join exactly one second
                                        // apart, the part of the new block after the earlier
                                        // block's finish is taken when the new block spans that
                                        // finish.
                                        if ((objNewLoggedDataBlock.DataStart <= this.m_arLoggedDataBlock[i - 1].DataFinish) && (this.m_arLoggedDataBlock[i - 1].DataFinish <= objNewLoggedDataBlock.DataFinish))
                                        {
                                            objMidLoggedDataBlock = objNewLoggedDataBlock.GetDataFrom(this.m_arLoggedDataBlock[i - 1].DataFinish.AddSeconds(1));
                                        }

                                        // The part before the later block's start is cut as well;
                                        // if a piece was already taken from the front, it is
                                        // trimmed at both ends.
                                        if (objNewLoggedDataBlock.DataStart <= this.m_arLoggedDataBlock[i].DataStart
                                            && this.m_arLoggedDataBlock[i].DataStart <= objNewLoggedDataBlock.DataFinish.AddSeconds(1))
                                        {
                                            if (objMidLoggedDataBlock == null)
                                            {
                                                objMidLoggedDataBlock = objNewLoggedDataBlock.GetDataUpto(this.m_arLoggedDataBlock[i].DataStart.AddSeconds(-1));
                                            }
                                            else
                                            {
                                                objMidLoggedDataBlock = objMidLoggedDataBlock.GetDataUpto(this.m_arLoggedDataBlock[i].DataStart.AddSeconds(-1));
                                            }
                                        }
                                        // The trimmed piece is inserted at position i, between the
                                        // two neighbours.
                                        if (objMidLoggedDataBlock != null)
                                        {
                                            this.m_arLoggedDataBlock.Insert(i, objMidLoggedDataBlock);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Every successful path comes through here, so the next Range read recomputes.
                    m_bRecalculateStatistics = true;
                }
                else
                {
                    // A scan is in progress, since the retrieval position is set; adding now would
                    // invalidate the cursor's block indices.
                    throw new LoggedDataException(resourceManager.GetString("srUnableToAddData"));
                }
            }
            else
            {
                // The message shows the current start and the rejected start, both in the long
                // time pattern.
                throw new LoggedDataException(string.Format("{0} {1} {2} {3}", resourceManager.GetString("srDataOutOfPhase"), this.DataStart.ToString("T"), resourceManager.GetString("srNew"), dtStart.ToString("T")));
            }

            // In the merge case the returned block holds the merged readings and start; in the
            // gap-search case the inserted pieces may be trimmed copies, not this object.
            return objNewLoggedDataBlock;
        }

         /// <summary>
        /// Adds the specified LoggedDataBlocks to this LoggingFunction
        /// </summary>
        /// <param name="objLoggingFunction"></param>
        public void AddLoggedDataBlock(LoggingFunction objLoggingFunction)
        {
            // Each source block goes through the full add, converting from the source function's
            // units, so the phase and open-scan rules apply per block. An exception stops the
            // loop, and blocks already added stay added.
            foreach (LoggedDataBlock objLoggedDataBlock in objLoggingFunction.m_arLoggedDataBlock)
            {
                AddLoggedDataBlock(objLoggedDataBlock.DataStart,
                                    objLoggedDataBlock.DataReadings,
                                    (DataUnitsEnum)objLoggingFunction.DataUnits,
                                    objLoggedDataBlock.m_bFilled);
            }
        }

        /// <summary>
        /// Allows for a Block of Data to be Inserted into a Logging Function
        /// </summary>
        /// <example>
        /// 		
        /// double[] arData = new double[]{1,2,3,4,5,6,7,8,9,10};
        /// objLoggingFunction.AddLoggedDataBlock(DateTime.Now, arData);
        /// 	
        /// </example>
        /// <param name="dtStart">Starting Timestamp of the Data</param>
        /// <param name="arReadings">Array of data to insert</param>
        public void AddLoggedDataBlock(DateTime dtStart, ArrayList arReadings, DataUnitsEnum eDataType)
        {
            // Adds the readings with no filled flags.
            AddLoggedDataBlock(dtStart, arReadings, eDataType, new bool[] { });
        }
        public LoggedDataBlock AddLoggedDataBlock(DateTime dtStart, double[] arReadings, DataUnitsEnum eDataType)
        {
            // Copies the doubles into an ArrayList because the main overload works on boxed
            // doubles.
            ArrayList arReadingsArrayList = new ArrayList();
            foreach (double d in arReadings)
            {
                arReadingsArrayList.Add((double)d);
            }
            return AddLoggedDataBlock(dtStart, arReadingsArrayList, eDataType, new bool[] { });
        }

        /// <summary>
        /// Gets the first reading at a given time, using the Logging 
        /// Function's Default Units
        /// </summary>
        /// <param name="dReading">OUT data reading</param>
        /// <param name="dtReading">OUT time for the data reading</param>
        /// <param name="dtStart">Time to start looking for readings (usually zipped to the nearest nice number (e.g. 09:00)</param>
        /// <returns>True - has more data in series, False - No more data</returns>
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DateTime dtStart)
        {
            // Reads in this function's own units and reuses the snap setting from the previous
            // GetFirstReading call.
            return GetFirstReading(out dReading, out dtReading, dtStart, DataUnits, m_bSnapToNearestRetrivalDataReading);
        }

        /// <summary>
        /// Gets the first reading.
        /// </summary>
        /// <param name="dReading"></param>
        /// <param name="dtReading"></param>
        /// <param name="dtStart"></param>
        /// <param name="bSnapToNearestReading">Snap to the nearest reading time</param>
        /// <returns></returns>
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DateTime dtStart, bool bSnapToNearestReading)
        {
            // Reads in this function's own units with an explicit snap choice, which then also
            // becomes the stored setting.
            return GetFirstReading(out dReading, out dtReading, dtStart, DataUnits, bSnapToNearestReading);
        }

        /// <summary>
        /// Gets the first reading at a given time AND
        /// returns the value in the given data units
        /// </summary>
        /// <param name="dReading">OUT data reading</param>
        /// <param name="dtReading">OUT time for the data reading</param>
        /// <param name="dtStart">Time to start looking for readings (usually zipped to the nearest nice number (e.g. 09:00)</param>
        /// <param name="eDataUnits">Specific data units to convert to (e.g. DataUnits.LitresPerSecond)</param>
        /// <returns>True - has more data in series, False - No more data</returns>
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DateTime dtStart, DataUnitsEnum eDataUnits)
        {
            // Converts readings into the given units while keeping the stored snap setting.
            return GetFirstReading(out dReading, out dtReading, dtStart, (DataUnitsType)eDataUnits, m_bSnapToNearestRetrivalDataReading);
        }

        /// <summary>
        /// Gets the very first reading.
        /// </summary>
        /// <param name="dReading"></param>
        /// <param name="dtReading"></param>
        /// <returns></returns>
        public bool GetFirstReading(out double dReading, out DateTime dtReading)
        {
            // Starts at the first block's start in own units; UpdateStatistics and the
            // derived-total builder use forms of this.
            return GetFirstReading(out dReading, out dtReading, DataStart, this.DataUnits, m_bSnapToNearestRetrivalDataReading);
        }
        public bool GetFirstReading(out double dReading, out DateTime dtReading, bool bSnapToNearestReading)
        {
            // Starts at DataStart with an explicit snap choice.
            return GetFirstReading(out dReading, out dtReading, DataStart, this.DataUnits, bSnapToNearestReading);
        }
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DataUnitsEnum eDataUnits)
        {
            // Starts at DataStart, converting into the given units.
            return GetFirstReading(out dReading, out dtReading, this.DataStart, (DataUnitsType)eDataUnits, m_bSnapToNearestRetrivalDataReading);
        }
        /// <summary>
        /// Gets the first reading.
        /// </summary>
        /// <param name="dReading"></param>
        /// <param name="dtReading"></param>
        /// <param name="eDataUnits"></param>
        /// <param name="bSnapToNearestReading"></param>
        /// <returns></returns>
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DataUnitsEnum eDataUnits, bool bSnapToNearestReading)
        {
            // Starts at DataStart with explicit units and snap choice.
            return GetFirstReading(out dReading, out dtReading, DataStart, (DataUnitsType)eDataUnits, bSnapToNearestReading);
        }
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DateTime dtStart, DataUnitsType objDataUnits, bool bSnapToNearestReading)
        {
            // Does not clamp the start time to DataStart.
            return GetFirstReading(out dReading, out dtReading, dtStart, objDataUnits, bSnapToNearestReading, false);
        }
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DateTime dtStart, DataUnitsType objDataUnits, bool bSnapToNearestReading, bool bStartAtFirstValidReading)
        {
            bool bFilled = false;
            // Discards the filled flag of the first reading.
            return GetFirstReading(out dReading, out dtReading, dtStart, objDataUnits, bSnapToNearestReading, bStartAtFirstValidReading, out bFilled);
        }
        public bool GetFirstReading(out double dReading, out DateTime dtReading, DateTime dtStart, DataUnitsType objDataUnits, bool bSnapToNearestReading, bool bStartAtFirstValidReading, out bool bFilled)
        {
            // Stores the snap flag, position and target units in shared fields, so every
            // GetNextReading call that follows uses them.
            m_bSnapToNearestRetrivalDataReading = bSnapToNearestReading;
            m_dtLoggedDataRetrievalReadingPosition = dtStart;

            // Checks to make sure that you don't search before the first 
            // reading, if ignoring intervals.
            if (bStartAtFirstValidReading && m_dtLoggedDataRetrievalReadingPosition < DataStart)
                m_dtLoggedDataRetrievalReadingPosition = DataStart;


            // The conversion target applies to every reading returned until the next
            // GetFirstReading.
            m_objRetrievalDataUnits = objDataUnits;
            if (IgnoreIntervalsForReadingsRetrieval)
            {
                // In index mode the cursor opens block 0 at reading 0 straight away;
                // GetNextReading needs these indices set in that mode.
                m_iLoggedDataRetrievalIndex = 0;
                m_iDataReadingRetrievalIndex = 0;
            }
            else
            {
                // no block is open yet, so the first reading is looked up from the start time
                m_iLoggedDataRetrievalIndex = -1;
                m_iDataReadingRetrievalIndex = -1;
            }

            // These are the outputs returned when there are no blocks: NO_VALUE, DateTime default
            // and false.
            dReading = NO_VALUE;
            bool bValidReading = false;
            dtReading = new DateTime();
            bFilled = false;
            // The stop time is the last block's finish, so the first reading is read just as a
            // later GetNextReading would read it and the cursor moves past it.
            return (m_arLoggedDataBlock.Count > 0) && GetNextReading(out dReading, out dtReading, m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish, ref bValidReading, out bFilled);
        }

        /// <summary>
        /// Gets the next reading in the warehouse - assumes a reading has been called already with GetFirstReading.  Uses the Finish date of the last LoggedDataBlock for the time 
        /// to stop at.
        /// </summary>
        /// <param name="dReading">Reading to get</param>
        /// <param name="dtReading">Time of the reading</param>
        /// <returns>True - successful on reading time, false = nothing on this reading</returns>
        public bool GetNextReading(out double dReading, out DateTime dtReading)
        {
            // Stops at the last block's finish; it expects at least one block and a prior
            // GetFirstReading.
            return GetNextReading(out dReading, out dtReading, m_arLoggedDataBlock[m_arLoggedDataBlock.Count - 1].DataFinish);
        }

        /// <summary>
        /// Gets the next reading in the warehouse - assumes a reading has been called already with GetFirstReading
        /// </summary>
        /// <param name="dReading">Reading to get</param>
        /// <param name="dtReading">Time of the reading</param>
        /// <param name="dtFinish">The time to stop gettings readings at.  Ignored if this time is later than the end date of the warehouse</param>
        /// <returns>True - successful on reading time, false = nothing on this reading</returns>
        public bool GetNextReading(out double dReading, out DateTime dtReading, DateTime dtFinish)
        {
            bool bValidReading = false;
            // Discards the valid-reading flag.
            return GetNextReading(out dReading, out dtReading, dtFinish, ref bValidReading);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="dReading"></param>
        /// <param name="dtReading"></param>
        /// <param name="dtFinish"></param>
        /// <param name="bValidReading"></param>
        /// <returns></returns>
        public bool GetNextReading(out double dReading, out DateTime dtReading,
            DateTime dtFinish, ref bool bValidReading)
        {
            bool bFilled = false;
            // Discards the filled flag.
            return (GetNextReading(out dReading, out dtReading, dtFinish, ref bValidReading, out bFilled));
        }
        /// <summary>
        /// Gets the next reading from the Data Warehouse
        /// </summary>
        /// <param name="dReading">Reading value, at dtReading</param>
        /// <param name="dtReading">Time of the reading</param>
        /// <param name="dtFinish">The end of the data read</param>
        /// <param name="bValidReading"></param>
        /// <param name="bFilled">If the data has been artificially filled, not measured/collected</param>
        /// <returns>True - readings are still good, false - read as far as the last reading</returns>
        public bool GetNextReading(out double dReading, out DateTime dtReading,
            DateTime dtFinish, ref bool bValidReading, out bool bFilled)
        {
            // Returns the reading at the cursor and moves on one interval. Inside the stop time it
            // returns true even for gaps, giving NO_VALUE there, and bValidReading tells whether a
            // stored reading was found. Real readings are converted into the units chosen by
            // GetFirstReading; NO_VALUE is passed through unchanged.
            bool bReturnVal = false;
            bValidReading = false;
            dReading = LoggingFunction.NO_VALUE;
            bFilled = false;

            // Until a reading is found, the reported time is the expected position, so gaps still
            // come with a time.
            dtReading = m_dtLoggedDataRetrievalReadingPosition;
            if (IgnoreIntervalsForReadingsRetrieval)
            {
                // Moves to the next block when the current one is used up; the block index keeps
                // rising until it passes the list, which ends the walk.
                if(m_iDataReadingRetrievalIndex >= m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataReadings.Count)
                {
                    m_iLoggedDataRetrievalIndex++;
                    m_iDataReadingRetrievalIndex = 0;
                }
                bReturnVal = m_iLoggedDataRetrievalIndex < m_arLoggedDataBlock.Count;
                if (bReturnVal)
                {
                    dReading = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex][m_iDataReadingRetrievalIndex];

                    LoggedDataBlock b = (LoggedDataBlock)m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex];
                    bFilled = ((b.m_bFilled.Length > 0) && b.m_bFilled[m_iDataReadingRetrievalIndex]);
                    m_iDataReadingRetrievalIndex++;
                    
                    // The index has already moved on, so one is taken off to time the reading just
                    // returned.
                    dtReading = m_arLoggedDataBlock[m_iLoggedDataRetrievalIndex].DataStart.AddSeconds((m_iDataReadingRetrievalIndex - 1) * DataInterval.TotalSeconds);
                }
            }
            else
            {
                // Snap tolerance is half an interval, e.g. 450 s for 15 minutes, and 0 when
                // snapping is off.
                double dTolerance = m_bSnapToNearestRetrivalDataReading ? DataInterval.TotalSeconds / 2 : 0;
                // Example: with a 12:00 stop time and 450 s tolerance, a position of 12:00 still
                // reads, while 12:15 is past 12:07:30 and ends the scan.
                bReturnVal = (m_dtLoggedDataRetrievalReadingPosition < dtFinish.AddSeconds(dTolerance));

                DateTime dtLowerLimit;
                DateTime dtUpperLimit;

                if (bReturnVal)
                {
                    // When a block is open, the next reading is taken in sequence; otherwise the
                    // block holding the position is searched for.
                    if (!GetNextDataReading(ref dReading, ref dtReading, out bFilled))
                    {
                        dtReading.ToString("dd/MM/yy HH:mm");
                        m_dtLoggedDataRetrievalReadingPosition.ToString("dd/MM/yy HH:mm");
                        for (int i = 0; i < this.m_arLoggedDataBlock.Count; i++) // search for block
                        {
                            // Moves past block i when the position has reached the next block's
                            // start, less the tolerance.
                            if ((i < this.m_arLoggedDataBlock.Count - 1) && (m_dtLoggedDataRetrievalReadingPosition >= ((LoggedDataBlock)this.m_arLoggedDataBlock[i + 1]).DataStart.AddSeconds(-dTolerance)))
                                m_iLoggedDataRetrievalIndex = i + 1; // test to see if it is in the next one
                            else if (m_dtLoggedDataRetrievalReadingPosition >= this.m_arLoggedDataBlock[i].DataFinish.AddSeconds(dTolerance))
                                m_iLoggedDataRetrievalIndex = i + 1;
                            else if (m_dtLoggedDataRetrievalReadingPosition < this.m_arLoggedDataBlock[i].DataStart.AddSeconds(-dTolerance))
                            {
                                // The position falls in a gap before block i, so there is no
                                // reading at this time; the call still returns true, giving
                                // NO_VALUE.
                                m_iLoggedDataRetrievalIndex = -1; // current time is not within this query date range, exit					
                                break;
                            }
                            else // this is a right block
                            {
                                m_iLoggedDataRetrievalIndex = i;

                                // A window of plus and minus the tolerance slides one interval per
                                // reading until it contains the position. Example: a block starts
                                // 09:00 with 450 s tolerance and the position is 09:37, so the
                                // third window, 09:22:30 to 09:37:30, matches and returns index 2
                                // stamped 09:30. With snapping off, only exact reading times
                                // match.
                                dtLowerLimit = this.m_arLoggedDataBlock[i].DataStart.AddSeconds(-dTolerance);
                                dtUpperLimit = this.m_arLoggedDataBlock[i].DataStart.AddSeconds(dTolerance);
                                bValidReading = false;
                                for (m_iDataReadingRetrievalIndex = 0; m_iDataReadingRetrievalIndex < this.m_arLoggedDataBlock[i].DataReadings.Count; m_iDataReadingRetrievalIndex++)
                                {
                                    if (dtReading >= dtLowerLimit && dtReading <= dtUpperLimit) // found this reading
                                    {
                                        // GetNextDataReading reads at the current index and moves
                                        // it on, so the loop breaks here rather than letting the
                                        // for-step add another one.
                                        bValidReading = GetNextDataReading(ref dReading, ref dtReading, out bFilled);
                                        break; // already done the increment
                                    }
                                    else // not yet found the spot proceed
                                    {
                                        dtLowerLimit = dtLowerLimit.AddSeconds(this.DataInterval.TotalSeconds);
                                        dtUpperLimit = dtUpperLimit.AddSeconds(this.DataInterval.TotalSeconds);
                                        // next one need to check the next one                        
                                    }
                                }
                                if (bValidReading == true)
                                {
                                    break; // finished
                                }
                                else
                                { // no more reading in whole series
                                    // No reading in the block matched the position, which can
                                    // happen when it is out of phase or snapping is off, so the
                                    // cursor is closed.
                                    m_iLoggedDataRetrievalIndex = -1;
                                    m_iDataReadingRetrievalIndex = -1;
                                    break;
                                }
                            }
                        }
                    }
                    else
                        bValidReading = true;

                    // The expected time moves on one interval on every in-range call, found or
                    // not, so later calls keep their phase.
                    m_dtLoggedDataRetrievalReadingPosition = m_dtLoggedDataRetrievalReadingPosition.AddSeconds(this.DataInterval.TotalSeconds);
                }
                else
                {
                    // Past the stop time. Only when the position is also at or after the last
                    // block's finish is it reset to DateTime(0), which ends the scan and lets
                    // AddLoggedDataBlock accept data again.
                    if (this.m_arLoggedDataBlock.Count == 0 || m_dtLoggedDataRetrievalReadingPosition >= ((LoggedDataBlock)this.m_arLoggedDataBlock[this.m_arLoggedDataBlock.Count - 1]).DataFinish) // do not have any logged data block
                        m_dtLoggedDataRetrievalReadingPosition = new DateTime(0);
                    m_iLoggedDataRetrievalIndex = -1;
                    m_iDataReadingRetrievalIndex = -1;
                }

                // Exact comparison: only readings that are not exactly NO_VALUE are converted from
                // the stored units.
                if (dReading != LoggingFunction.NO_VALUE)
                    dReading = DataUnitsType.ConvertUnits(dReading, (DataUnitsEnum)this.DataUnits, (DataUnitsEnum)m_objRetrievalDataUnits);
                else if (m_arLoggedDataBlock.Count == 0 || m_dtLoggedDataRetrievalReadingPosition >= ((LoggedDataBlock)this.m_arLoggedDataBlock[this.m_arLoggedDataBlock.Count - 1]).DataFinish.AddSeconds(this.DataInterval.TotalSeconds))
                    bReturnVal = false;
            }
            return bReturnVal;
        }

        /// <summary>
        /// Asks each block in time order and stops at the first that reports a match. With no
        /// blocks d is 0; otherwise d holds whatever the last block's call wrote. No unit
        /// conversion is applied.
        /// </summary>
        public bool GetReadingContaining(DateTime dateTime, out double d)
        {
            d = 0;
            foreach (LoggedDataBlock objLoggedDataBlock in m_arLoggedDataBlock)
            {
                if (objLoggedDataBlock.GetReadingContaining(dateTime, out d))
                    return true;
            }
            return false;
        }

        public double GetReading(ref DateTime dtReading)
        {
            // Snaps to the nearest reading and returns it in own units.
            return GetReading(ref dtReading, true, (DataUnitsEnum)this.DataUnits);
        }
        public double GetReading(ref DateTime dtReading, DataUnitsEnum eDataUnits)
        {
            // Snaps to the nearest reading, converting into the given units.
            return GetReading(ref dtReading, true, eDataUnits);
        }

        public double GetReading(ref DateTime dtReading, bool bSnapToNearestReading)
        {
            // Uses own units with an explicit snap choice.
            return GetReading(ref dtReading, bSnapToNearestReading, (DataUnitsEnum)this.DataUnits);
        }
        /// <summary>
        /// Random access that does not touch the cursor. It finds the first block whose range,
        /// widened by the tolerance, holds the time, computes the reading index, and updates
        /// dtReading to that reading's time. When snapping, adding half an interval before the int
        /// truncation rounds to the nearest reading.
        /// </summary>
        public double GetReading(ref DateTime dtReading, bool bSnapToNearestReading, DataUnitsEnum eDataUnits)
        {
            double dReading = LoggingFunction.NO_VALUE;

            double dTickFudge = bSnapToNearestReading ? DataInterval.TotalSeconds / 2 : 0;

            foreach (LoggedDataBlock objLoggedDataBlock in m_arLoggedDataBlock)
            {
                if ((dtReading >= objLoggedDataBlock.DataStart.AddSeconds(-dTickFudge))
                    && (dtReading <= objLoggedDataBlock.DataFinish.AddSeconds(dTickFudge)))
                {
                    TimeSpan tSpan = dtReading - objLoggedDataBlock.DataStart;
                    // Example with a 09:00 block start and a 15-minute interval: with snapping,
                    // 09:37 gives (2220 + 450)/900 = 2.97, so index 2 (09:30), and 09:38 gives
                    // 3.03, so index 3 (09:45). Without snapping, 09:37 gives 2220/900 = 2.47, so
                    // index 2.
                    int iReadingIndex = (int)((tSpan.TotalSeconds + dTickFudge) / this.DataInterval.TotalSeconds);
                    if (bSnapToNearestReading)
                    {
                        if (iReadingIndex < 0)
                            iReadingIndex = 0;
                        else if (iReadingIndex > objLoggedDataBlock.DataReadings.Count - 1)
                            iReadingIndex = objLoggedDataBlock.DataReadings.Count - 1;
                    }
                    // Without snapping, a time past the last reading in the matched block returns
                    // NO_VALUE without checking later blocks.
                    if ((iReadingIndex < 0) || (iReadingIndex > objLoggedDataBlock.DataReadings.Count - 1))
                    {
                        break;
                    }

                    // The caller's time is moved to the exact time of the chosen reading.
                    dtReading = objLoggedDataBlock.DataStart.AddSeconds(iReadingIndex * this.DataInterval.TotalSeconds);
                    dReading = (double)objLoggedDataBlock.DataReadings[iReadingIndex];

                    break;
                }
            }

            // Exact comparison: NO_VALUE is returned unconverted.
            if (dReading != LoggingFunction.NO_VALUE)
                dReading = DataUnitsType.ConvertUnits(dReading, (DataUnitsEnum)this.DataUnits, eDataUnits);

            return dReading;
        }

        /// <summary>
        /// Checks to where to start a graph from
        /// </summary>
        /// <param name="a_objStartTime"></param>
        /// <returns></returns>
        public bool CheckValidStartTime(ref DateTime a_objStartTime)
        {
            // Moves a start time that falls in a gap between blocks (after one block's finish and
            // at or before the next block's start) forward to that next block's start and returns
            // true. Example: blocks 09:00–10:00 and 12:00–13:00 turn 11:00 into 12:00; 09:30 is
            // unchanged and returns false. Fewer than two blocks always gives false.
            bool blnRes = false;

            int iNumBlocks = (int)this.m_arLoggedDataBlock.Count - 1;
            if (this.m_arLoggedDataBlock.Count > 1)
            {
                for (int c = iNumBlocks; c > 0; c--)
                {
                    if ((a_objStartTime > ((LoggedDataBlock)this.m_arLoggedDataBlock[c - 1]).DataFinish)
                        && (a_objStartTime <= ((LoggedDataBlock)this.m_arLoggedDataBlock[c]).DataStart))
                    {
                        a_objStartTime = ((LoggedDataBlock)this.m_arLoggedDataBlock[c]).DataStart;
                        blnRes = true;
                        break;
                    }
                }
            }
            return blnRes;
        }
        #region XML Import/Export

        /// <summary>
        /// Imports an XML document
        /// </summary>
        /// <param name="a_XMLDocument">XmlDocument to be used</param>
        /// <remarks>XML format should use the following organisation:
        ///  DalleRexLoggedSite
        /// \Site ID="Site Name"
        ///  LoggingFunction Name="Pump2" Units="m/s" Type="LevelAboveCill" Interval="3600"
        /// \DataLabels
        /// \\DataLabel PointHit="DateTime" Single="(30,130)" Double="(20,60)(80,90)" Triple="(30,45)(78,90)(4,5)"
        ///  LoggedData DTG="2001-11-03 14:00:01"
        /// \\0.3, 0.4, 0.5, 0.6,...
        /// \LoggingFunction
        ///  LoggingFunction Name="Pump2 kW" ....
        /// 
        /// The Data type is an enumeration, defined by the lowercase of units -
        /// e.g. Litres Per Second - "litrespersecond"
        /// DTG is the date-time-group of the start of the logged data - contained
        /// within the xml parameter format string.
        /// </remarks>
        /// <returns>True - successful, False - failed</returns>
        public bool LoadXMLData(XmlDocument a_XMLDocument)
        {
            // Reads the first Site, the labels under the first DataLabels element, the first
            // LoggingFunction's attributes, and every LoggedData element in the document. Each
            // LoggedData element is added through AddLoggedDataBlock, so existing blocks are kept
            // and the phase and open-scan rules apply. It returns true when at least one block was
            // added, and throws a LoggedDataException or LDNoDataFoundException for a missing
            // site, function or data.
            bool res = false;

            // Force all doubles to be interpreted using en-GB culture
            // Without this, a french user would save a double value e.g. 13.231
            // but this would be interpreted as 13226.31 when the document were
            // re-opened
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(LoggingFunction.DEFAULT_CULTURE);

            try
            {
                this.m_arDataLabels.Clear();
                // GetElementsByTagName matches at any depth and in any namespace prefix position
                // by qualified name, so the exact nesting is not checked.
                XmlNodeList nodeListSites = a_XMLDocument.GetElementsByTagName("Site");

                if (nodeListSites.Count > 0)
                {
                    // Load up annotations from the file.
                    XmlNodeList nodeListDL = a_XMLDocument.GetElementsByTagName("DataLabels");
                    // The foreach casts every child to XmlElement, so a text or comment node among
                    // the labels throws InvalidCastException; elements without attributes are
                    // skipped.
                    if (nodeListDL.Count > 0 && nodeListDL[0].ChildNodes.Count > 0)
                        foreach (XmlElement xmlElement in nodeListDL[0].ChildNodes)
                        {
                            if (xmlElement.Attributes.Count > 0)
                            {
                                double x = Convert.ToDouble(GetXMLAttributeValue(xmlElement, "X", "no X co-ordinate"));
                                double y = Convert.ToDouble(GetXMLAttributeValue(xmlElement, "Y", "no Y co-ordinate"));
                                double width = Convert.ToDouble(GetXMLAttributeValue(xmlElement, "Width", "no width"));
                                double height = Convert.ToDouble(GetXMLAttributeValue(xmlElement, "Height", "no width"));
                                // Parsed under en-GB, matching the ToString() format GetXMLData
                                // writes under the same culture.
                                DateTime datelabel = DateTime.Parse(GetXMLAttributeValue(xmlElement, "DateTime", "no date time"));
                                string strText = GetXMLAttributeValue(xmlElement, "Text", "no text found");
                                // A missing Version attribute yields "OriginalGraph" through the
                                // fallback, which parses.
                                DataLabel.VersionEnum version = (DataLabel.VersionEnum)Enum.Parse(typeof(DataLabel.VersionEnum), GetXMLAttributeValue(xmlElement, "Version", "OriginalGraph"));

                                m_arDataLabels.Add(new DataLabel(x, y, width, height, datelabel, strText, version));
                            }
                        }
                    // A missing ID leaves the fallback sentence as the site name.
                    SiteName = GetXMLAttributeValue(nodeListSites[0], "ID", "No site ID found for site");

                    // Load up data
                    XmlNodeList nodeLoggingFunctions = a_XMLDocument.GetElementsByTagName("LoggingFunction");
                    if (nodeLoggingFunctions.Count > 0)
                    {
                        // The function's name, type and readings type come from the first
                        // LoggingFunction element only.
                        Name = GetXMLAttributeValue(nodeLoggingFunctions[0], "Name", SiteName + resourceManager.GetString("srNoNameFound"));
                        Type = (LoggingFunctionType)LoggingFunctionType.Parse(GetXMLAttributeValue(nodeLoggingFunctions[0], "Type", string.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srNoTypeFound"), Name)));
                        ReadingsType = (ReadingsType)DalleRex.CommonData.ReadingsType.Parse(GetXMLAttributeValue(nodeLoggingFunctions[0], "ReadingsType", string.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srNoReadingsTypeFound"), Name)));
                        string strInterval = GetXMLAttributeValue(nodeLoggingFunctions[0], "Interval", string.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srDataUnitsNotFound"), Name));
                        try
                        {
                            // Interval is in seconds. Anything that rounds to 0 microseconds is
                            // rejected; that exception, like a parse failure, is caught below and
                            // rethrown as the invalid-interval error.
                            this.DataInterval = TimeSpan.FromSeconds(Convert.ToDouble(strInterval));
                            if (Convert.ToInt64(this.DataInterval.TotalMilliseconds * 1000) == 0)
                                throw new LoggedDataException(string.Format("{0} {1} {2}", SiteName, resourceManager.GetString("srDataIntervalMustBeGreater"), Name));
                        }
                        catch (Exception e)
                        {
                            throw new LoggedDataException(string.Format("{0} {1} {2}", SiteName, resourceManager.GetString("srDataIntervalInvalid"), Name), e);
                        }

                        // Units are parsed with a flag telling DataUnitsType.Parse whether the
                        // type is pH.
                        DataUnits = (DataUnitsType)DataUnitsType.Parse(
                            GetXMLAttributeValue(nodeLoggingFunctions[0], "Units", string.Format("{0} {1} {2}", SiteName, resourceManager.GetString("srDataUnitsNotFound"), Name))
                            , ((LoggingFunctionEnum)Type) == LoggingFunctionEnum.pH);

                        // Derived is true only when the attribute exists and reads "true" in any
                        // letter case.
                        IsDerived = ((nodeLoggingFunctions[0] as XmlElement).HasAttribute("Derived")
                            && nodeLoggingFunctions[0].Attributes["Derived"].Value.ToString().ToUpper() == "TRUE");

                        // Assumes all LoggedData entries have identical interval
                        XmlNodeList loggedDataNodes = a_XMLDocument.GetElementsByTagName("LoggedData");
                        if (loggedDataNodes.Count > 0)
                        {
                            // Every LoggedData element in the document is read, not only those
                            // under the first LoggingFunction.
                            foreach (XmlNode loggedDataNode in loggedDataNodes)
                            {
                                DateTime datStart = new DateTime(0);
                                string strTemp = GetXMLAttributeValue(loggedDataNode, "DTG",
                                                                        string.Format(SiteName + ": Start time not found for logged data specified ({0})", Name));
                                try
                                {
                                    // Parsed under en-GB, so day/month order matches the
                                    // ToShortDateString plus long-time DTG that GetXMLData writes.
                                    datStart = System.DateTime.Parse(strTemp);
                                }
                                catch (Exception exp)
                                {
                                    throw new LoggedDataException(string.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srInvalidStartTime"), Name), exp);
                                }
                                XmlNodeList arData = loggedDataNode.ChildNodes;
                                try
                                {
                                    ArrayList alReadings = new ArrayList();
                                    ArrayList alIsFilled = new ArrayList();
                                    // Each child element's text is one reading. The foreach casts
                                    // children to XmlElement, so non-element children throw.
                                    foreach (XmlNode xmlNodeElement in arData)
                                    {
                                        double dbl;
                                        // A flag is collected only for elements that carry the
                                        // attribute; GetXMLData writes it either on a whole run of
                                        // readings covered by flags or not at all.
                                        if (((XmlElement)xmlNodeElement).HasAttribute("filled"))
                                        {
                                            bool bFilled = (xmlNodeElement.Attributes["filled"].Value.ToString().ToUpper() == "TRUE");
                                            alIsFilled.Add(bFilled);
                                        }
                                        // Infinity and NaN are stored as NO_VALUE so they count as
                                        // missing readings.
                                        dbl = EventConfig.ParseDouble(xmlNodeElement.InnerText);
                                        if (double.IsInfinity(dbl) || double.IsNaN(dbl))
                                        {
                                            dbl = LoggingFunction.NO_VALUE;
                                        }
                                        alReadings.Add(Convert.ToDouble(dbl));
                                    }
                                    // A LoggedData element with no readings becomes a single
                                    // missing reading.
                                    if (alReadings.Count == 0)
                                        alReadings.Add(LoggingFunction.NO_VALUE);
                                    // Adds the actual block
                                    // we assume the file stores data in it own units
                                    bool[] arFilled = new bool[alIsFilled.Count];
                                    for (int x = 0; x < alIsFilled.Count; x++)
                                        arFilled[x] = (bool)alIsFilled[x];

                                    // Readings are passed in the function's own units, so no
                                    // conversion happens.
                                    this.AddLoggedDataBlock(datStart, alReadings, (DataUnitsEnum)DataUnits, arFilled);
                                }
                                catch (FormatException)
                                {
                                    // Only FormatException is wrapped here; other failures, such
                                    // as phase errors from AddLoggedDataBlock, propagate
                                    // unchanged.
                                    throw new LoggedDataException(string.Format("{0} {1} ({2})", SiteName, resourceManager.GetString("srInvalidDataFound"), Name));
                                }

                                res = true;
                            }
                        }
                        else
                        {
                            // A LoggingFunction element without any LoggedData is reported with
                            // the message loaded in the constructor.
                            throw new LDNoDataFoundException(SiteName, Name, ERROR_MESSAGE_FORMAT);
                        }
                    }
                    else
                        throw new LoggedDataException(string.Format("{0} {1}", SiteName, resourceManager.GetString("srNoLoggingFunctionFound")));
                }
                else
                    throw new LoggedDataException(resourceManager.GetString("srNoSitesFound"));
            }
            finally
            {
                // Restored on every exit, including exceptions, so the caller's culture is not
                // left at en-GB.
                Thread.CurrentThread.CurrentCulture = currentCulture;
            }
            return res;
        }


        /// <summary>
        /// Exports LoggingFunction into XML
        /// </summary>
        /// <returns>XmlDocument of the relevant data structure</returns>
        public XmlDocument GetXMLData()
        {
            // Shows the Windows Forms wait cursor for the duration; the finally block puts the
            // default cursor back.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            XmlDocument xmlDoc = new XmlDocument();

            // Sets the default culture for exporting numeric values to
            // a XML file.  Ensures numbers always separated by decimal
            // and in the same date format.
            CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(LoggingFunction.DEFAULT_CULTURE);

            try
            {
                // A new XmlDocument has no root, so the root element is always created here, in
                // the versioned namespace.
                XmlElement objRootNode = xmlDoc.DocumentElement;
                if (objRootNode == null)
                {
                    // every element is made in the namespace that the xmlns attribute names, so the document saves
                    objRootNode = xmlDoc.AppendChild(xmlDoc.CreateElement(LoggingFunction.XML_HEADER, string.Format("{0}/{1:F2}", LoggingFunction.XML_NAMESPACE_PREFIX, LoggingFunction.XML_VERSION))) as XmlElement;
                }
                // The xmlns attribute repeats the root's namespace URI, so it agrees with the
                // namespace the elements were created in.
                objRootNode.SetAttribute("xmlns", string.Format("{0}/{1:F2}", LoggingFunction.XML_NAMESPACE_PREFIX, LoggingFunction.XML_VERSION));
                
                // Every child is created in the root's namespace URI so all elements share one
                // namespace.
                XmlElement objSiteNode = xmlDoc.CreateElement("Site", objRootNode.NamespaceURI);
                objSiteNode.SetAttribute("ID", SiteName);
                objRootNode.AppendChild(objSiteNode);

                XmlElement objLoggingFunctionNode = xmlDoc.CreateElement("LoggingFunction", objRootNode.NamespaceURI);
                objLoggingFunctionNode.SetAttribute("Name", Name);
                objLoggingFunctionNode.SetAttribute("Type", Type.ToString(true));
                objLoggingFunctionNode.SetAttribute("ReadingsType", ReadingsType.ToString(true));
                objLoggingFunctionNode.SetAttribute("Interval", DataInterval.TotalSeconds.ToString());
                objLoggingFunctionNode.SetAttribute("Units", DataUnits.ToString(true, true));
                if (IsDerived)
                {
                    objLoggingFunctionNode.SetAttribute("Derived", "true");
                }
                objSiteNode.AppendChild(objLoggingFunctionNode);

                foreach (LoggedDataBlock objLoggedDataBlock in m_arLoggedDataBlock)
                {
                    XmlElement objLoggedDataNode = xmlDoc.CreateElement("LoggedData", objRootNode.NamespaceURI);
                    // Date and long time under en-GB, the same culture LoadXMLData parses DTG
                    // with.
                    objLoggedDataNode.SetAttribute("DTG", objLoggedDataBlock.DataStart.ToShortDateString() + " " + objLoggedDataBlock.DataStart.ToString("T"));
                    objLoggingFunctionNode.AppendChild(objLoggedDataNode);
                   
                    int iElementCount = 0;
                    foreach (double dbl in objLoggedDataBlock.DataReadings)
                    {
                        XmlElement objElement = xmlDoc.CreateElement("d", objRootNode.NamespaceURI);
                        // A filled attribute is written while the block's flags cover this
                        // reading; blocks without flags write none.
                        if (objLoggedDataBlock.m_bFilled.Length > 0 && objLoggedDataBlock.m_bFilled.Length > iElementCount)
                            objElement.SetAttribute("filled", objLoggedDataBlock.m_bFilled[iElementCount] ? "True" : "False");
                        // Formatted under en-GB, so the decimal separator is a period whatever the
                        // user's culture.
                        objElement.InnerText = dbl.ToString(); // adds data element for datareading
                        objLoggedDataNode.AppendChild(objElement);
                        iElementCount++;
                    }
                }

                // The DataLabels element is attached under Site, after LoggingFunction, only when
                // there are labels; LoadXMLData finds it by tag name.
                XmlElement objDataLabelsNode = xmlDoc.CreateElement("DataLabels", objRootNode.NamespaceURI);
                if (m_arDataLabels.Count > 0)
                {
                    objSiteNode.AppendChild(objDataLabelsNode);

                    foreach (DataLabel dl in this.m_arDataLabels)
                    {
                        XmlElement objDataLabel = xmlDoc.CreateElement("DataLabel", objRootNode.NamespaceURI);
                        objDataLabel.SetAttribute("X", dl.LabelRectangle.X.ToString());
                        objDataLabel.SetAttribute("Y", dl.LabelRectangle.Y.ToString());
                        objDataLabel.SetAttribute("Width", dl.LabelRectangle.Width.ToString());
                        objDataLabel.SetAttribute("Height", dl.LabelRectangle.Height.ToString());
                        objDataLabel.SetAttribute("Version", dl.Version.ToString());
                        // Written in the en-GB default format, which LoadXMLData reads with
                        // DateTime.Parse.
                        objDataLabel.SetAttribute("DateTime", dl.LabelDateTime.ToString());
                        objDataLabel.SetAttribute("Text", dl.Text);

                        objDataLabelsNode.AppendChild(objDataLabel);
                    }
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = currentCulture;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            return xmlDoc;
        }
        #endregion


        /// <summary>
        /// Returns the last word of the name, with the "1"/"2" mapping below.
        /// </summary>
        public string SplitName()
        {
            return SplitName(false);
        }

        /// <summary>
        /// Derived mode takes the first word of the name, which for names built by
        /// PopulateDerivedLoggingFunction is the channel; otherwise it takes the last word.
        /// Example: a non-flow function named "X 1" gives "A1", and a flow function gives "D1a".
        /// </summary>
        public string SplitName(bool a_blnDerivedData)
        {
            string strReturn = this.Name;
            // Splits on single spaces, into at most 100 parts.
            string[] strSplit = strReturn.Split(new char[] { ' ' }, 100);

            // For a one-word name, the word is replaced by the first channel alias it contains, or
            // by an empty string if it contains none.
            if (strSplit.Length == 1)
            {
                // The alias array is filled from ChannelConfig.CHANNEL_IDS and then
                // OLD_CHANNEL_IDS.
                string[] strChannelAliases = new string[ChannelConfig.CHANNEL_IDS.Length + ChannelConfig.OLD_CHANNEL_IDS.Length];
                System.Array.Copy(ChannelConfig.CHANNEL_IDS, 0, strChannelAliases, 0, ChannelConfig.CHANNEL_IDS.Length);
                System.Array.Copy(ChannelConfig.OLD_CHANNEL_IDS, 0, strChannelAliases, ChannelConfig.OLD_CHANNEL_IDS.Length, ChannelConfig.OLD_CHANNEL_IDS.Length);

                string strTemp = "";
                foreach (string strChannelAlias in strChannelAliases)
                {
                    if (strSplit[0].IndexOf(strChannelAlias, 0, strSplit[0].Length) >= 0)
                    {
                        strTemp = strChannelAlias;
                        break;
                    }
                }
                strSplit[0] = strTemp;
            }
            // Flow is detected by comparing the type's text with the Flow enum name.
            bool bFlow = (this.Type.ToString() == LoggingFunctionEnum.Flow.ToString());

            if (a_blnDerivedData)
            {
                strReturn = strSplit[0];
            }
            else
            {
                strReturn = strSplit[strSplit.Length - 1];
            }

            // Bare "1" and "2" become "D1a"/"D2a" for flow functions and "A1"/"A2" for all others.
            if (strReturn == "1" || strReturn == "2")
            {
                if (bFlow)
                    strReturn = "D" + strReturn + "a";
                else
                    strReturn = "A" + strReturn;
            }
            return strReturn;
        }
    }
}
