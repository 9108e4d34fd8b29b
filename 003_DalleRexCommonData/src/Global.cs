/*
 * Shared types for logged data: a reading-interval value type, a decoder for a fixed-layout file
 * record, a site node for the tree, and enumerations, delegates and interfaces used across the
 * program. ReadingInterval holds one ReadingIntervalEnum member whose number is the interval in
 * seconds. It is built from an enum value or a TimeSpan, parsed from localized text such as "15
 * minutes" using resource strings, and converted implicitly both ways. FileInformation reads
 * fields at fixed offsets of a 512-byte buffer, which callers reach and fill through its implicit
 * byte-array conversion. SiteNode adds site details to BaseFileNode and is made through its static
 * Create method.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Resources;
using Valmebex.Utilities;
using System.Text;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Wraps a single ReadingIntervalEnum value; every constructor ends in the TimeSpan
    /// constructor, so a value that is not a named member always ends up as riUnknown.
    /// </summary>
    public class ReadingInterval
    {
        /// <summary>
        /// riUnknown is -1, which becomes a TimeSpan of -1 second, and the loop maps that back to
        /// riUnknown.
        /// </summary>
        public ReadingInterval() : this(ReadingIntervalEnum.riUnknown)
        {
        }
        /// <summary>
        /// Goes through seconds on purpose: for example (ReadingIntervalEnum)7 becomes 7 s, matches
        /// no member and is stored as riUnknown.
        /// </summary>
        public ReadingInterval(ReadingIntervalEnum eReadingInterval) : this(TimeSpan.FromSeconds((int)eReadingInterval))
        {
        }
        /// <summary>
        /// Only the TimeSpan constructor assigns this, so an instance keeps its interval for life.
        /// </summary>
        private ReadingIntervalEnum m_eReadingInterval = ReadingIntervalEnum.riUnknown;
        public ReadingInterval(System.TimeSpan tsInterval)
        {
            m_eReadingInterval = ReadingIntervalEnum.riUnknown;
            foreach (ReadingIntervalEnum eInterval in System.Enum.GetValues(typeof(ReadingIntervalEnum)))
            {
                // TotalSeconds is truncated before the compare, so 60.5 s matches ri1min, while 90
                // s matches nothing and stays riUnknown.
                if ((int)tsInterval.TotalSeconds == (int)eInterval)
                {
                    m_eReadingInterval = eInterval;
                    break;
                }
            }
        }
        /// <summary>
        /// Supplies the localized unit words used by Parse and CheckTwentyFourHourDataBaseString,
        /// read from the DalleRex.CommonData.Language resources of this assembly.
        /// </summary>
        static ResourceManagerEx objCommonDataResourceManager = new ResourceManagerEx("DalleRex.CommonData.Language", System.Reflection.Assembly.GetExecutingAssembly());
        /// <summary>
        /// Accepts "&lt;count&gt; &lt;unit&gt;" text and returns the enum value, not a
        /// ReadingInterval; any text it cannot read ends in a LoggedDataException.
        /// </summary>
        public static ReadingIntervalEnum Parse(string value)
        {
            ReadingIntervalEnum eResult = ReadingIntervalEnum.riUnknown;
            // Upper-casing lets the unit word match the upper-cased resource words, and collapsing
            // doubled spaces lets "15  minutes" still split into two tokens.
            string str = value.Trim().ToUpper().Replace("  ", " ");
            string[] strings = str.Split(new char[] { ' ' });
            // A non-numeric count makes int.Parse throw; the empty catch swallows it, leaving
            // riUnknown so the check below reports the text.
            try
            {
                if (strings.Length == 2)
                {
                    int iInterval = int.Parse(strings[0]);
                    // A negative count falls through to the exception, while a count of 0 gives
                    // riNone.
                    if (iInterval >= 0)
                    {
                        // Units are found by substring search in a fixed order (seconds, minutes,
                        // hours, days, weeks, months, years), so the first unit whose word appears
                        // inside the token wins.
                        if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srSecond").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srSecondAbr").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srSecondPlural").ToUpper()) >= 0)
                        {
                            // The count is cast straight to the enum and is not checked against
                            // named members, so "7 seconds" returns 7.
                            eResult = (ReadingIntervalEnum)iInterval;
                        }
                        else if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srMinute").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srMinuteAbr").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srMinutePlural").ToUpper()) >= 0)
                        {
                            // Example: "15 MINUTES" gives 900 seconds, which is ri15min.
                            eResult = (ReadingIntervalEnum)(int)TimeSpan.FromMinutes(iInterval).TotalSeconds;
                        }
                        else if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srHour").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srHourPlural").ToUpper()) >= 0)
                        {
                            eResult = (ReadingIntervalEnum)(int)TimeSpan.FromHours(iInterval).TotalSeconds;
                        }
                        else if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srDay").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srDayPlural").ToUpper()) >= 0)
                        {
                            eResult = (ReadingIntervalEnum)(int)TimeSpan.FromDays(iInterval).TotalSeconds;
                        }
                        else if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srWeek").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srWeekPlural").ToUpper()) >= 0)
                        {
                            // A week is 7 days: "1 week" gives 604800, which is ri1week.
                            eResult = (ReadingIntervalEnum)(int)TimeSpan.FromDays(iInterval * 7).TotalSeconds;
                        }
                        else if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srMonth").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srMonthPlural").ToUpper()) >= 0)
                        {
                            // A month counts as 28 days, matching the enum: "3 months" gives
                            // 7257600, which is ri3Months.
                            eResult = (ReadingIntervalEnum)(int)TimeSpan.FromDays(iInterval * 28).TotalSeconds;
                        }
                        else if (strings[1].IndexOf(objCommonDataResourceManager.GetString("srYear").ToUpper()) >= 0 || strings[1].IndexOf(objCommonDataResourceManager.GetString("srYearPlural").ToUpper()) >= 0)
                        {
                            // A year counts as 365 days: "1 year" gives 31536000, which is
                            // ri1Year.
                            eResult = (ReadingIntervalEnum)(int)TimeSpan.FromDays(iInterval * 365).TotalSeconds;
                        }
                    }
                }
            }
            catch
            {
            }
            // riUnknown is the failure sentinel here, whether no unit matched or an exception was
            // swallowed.
            if (eResult == ReadingIntervalEnum.riUnknown)
            {
                throw new LoggedDataException("Unknown reading interval (" + value + ")");
            }
            return eResult;
        }
        /// <summary>
        /// Returns the fixed text "Unknown" for riUnknown; otherwise the count and unit word come
        /// from LoggingFunction's time-unit helpers applied to the TimeSpan.
        /// </summary>
        public override string ToString()
        {
            string str = "Unknown";
            if (m_eReadingInterval != ReadingIntervalEnum.riUnknown)
            {
                TimeSpan ts = GetTimeSpan();
                str = string.Format("{0} {1}", LoggingFunction.GetMostAppropriateTimeUnits(ts), LoggingFunction.GetMostAppropriateTimeUnitsDesc(ts));
            }
            return str;
        }
        public static string CheckTwentyFourHourDataBaseString(string a_strDescription)
        {
            // Rewrites every occurrence of "24 <hour word>" as "1 <day word>", with a
            // case-sensitive match, and leaves the rest of the text unchanged.
            return a_strDescription.Replace(string.Format("{0} {1}", "24", objCommonDataResourceManager.GetString("srHour")), string.Format("{0} {1}", "1", objCommonDataResourceManager.GetString("srDay")));
        }
        /// <summary>
        /// Reads the stored field, so converting a null ReadingInterval throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator ReadingIntervalEnum(ReadingInterval value)
        {
            return value.m_eReadingInterval;
        }
        /// <summary>
        /// Each conversion builds a new instance through the seconds-matching constructors.
        /// </summary>
        public static implicit operator ReadingInterval(ReadingIntervalEnum value)
        {
            return new ReadingInterval(value);
        }
        /// <summary>
        /// With no bounds the range runs from ri1sec to the longest interval, leaving out riNone
        /// and riUnknown.
        /// </summary>
        public static ReadingIntervalEnum[] GetAvailableReadingIntervals()
        {
            return GetAvailableReadingIntervals(ReadingIntervalEnum.riUnknown);
        }
        public static ReadingIntervalEnum[] GetAvailableReadingIntervals(ReadingIntervalEnum eMaxInterval)
        {
            return GetAvailableReadingIntervals(ReadingIntervalEnum.ri1sec, eMaxInterval);
        }
        /// <summary>
        /// Returns the members from eMinInterval to eMaxInterval inclusive, in ascending order of
        /// seconds.
        /// </summary>
        public static ReadingIntervalEnum[] GetAvailableReadingIntervals(ReadingIntervalEnum eMinInterval, ReadingIntervalEnum eMaxInterval)
        {
            // Enum.GetValues orders members by unsigned magnitude, which puts them in ascending
            // seconds with riNone first and riUnknown last.
            Array allReadingIntervals = Enum.GetValues(typeof(ReadingIntervalEnum));
            if (eMaxInterval == ReadingIntervalEnum.riUnknown)
            {
                // riUnknown (-1) sorts last, as an unsigned value: the longest interval stands before it
                eMaxInterval = (ReadingIntervalEnum)allReadingIntervals.GetValue(allReadingIntervals.Length - 2);
            }
            int iMinIndex = -1;
            int iMaxIndex = -1;
            // Records the array positions of both bounds; each named value occurs once, so each
            // position is found at most once.
            for (int i = 0; i < allReadingIntervals.Length; i++)
            {
                if ((ReadingIntervalEnum)allReadingIntervals.GetValue(i) == eMinInterval)
                {
                    iMinIndex = i;
                }
                if ((ReadingIntervalEnum)allReadingIntervals.GetValue(i) == eMaxInterval)
                {
                    iMaxIndex = i;
                }
            }
            // Example: ri1min to ri1hour spans positions holding 60 through 3600 seconds, 11
            // members. Both bounds must be named members with min not after max; otherwise a -1
            // position or a negative length makes the allocation or the copy throw.
            ReadingIntervalEnum[] avReadingIntervals = new ReadingIntervalEnum[(iMaxIndex - iMinIndex) + 1];
            Array.Copy(allReadingIntervals, iMinIndex, avReadingIntervals, 0, avReadingIntervals.Length);
            return avReadingIntervals;
        }
        public TimeSpan GetTimeSpan()
        {
            // riUnknown gives a TimeSpan of -1 second and riNone gives zero.
            return TimeSpan.FromSeconds((int)m_eReadingInterval);
        }
    }

    public delegate bool GapsEventHandler(object obj,GapsEventArgs args);

    public enum enActivityMessage
    {
        AutoDialing,
        Dialing,
        ManualDialing,
        Connect,
        Success,
        Read,
        Error,
        Normal,
        Start,
        Finished
    }

    #region FileInformation Class

    /// <summary>
    /// Decodes a 512-byte record at fixed offsets: attributes at 0, three FILETIMEs at 4, 12 and
    /// 20, size halves at 28 and 32, and a UTF-16 name at 40.
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// Returns the internal buffer itself, not a copy, so bytes written through it are what the
        /// properties then decode.
        /// </summary>
        public static implicit operator Byte[](FileInformation fi)
        {
            return fi.data;
        }

        /// <summary>
        /// Only bytes 0–35 and 40–295 are read by the properties.
        /// </summary>
        private Byte[] data = new Byte[512];

        public Int32 FileAttributes
        {
            // BitConverter uses the host's byte order for this and every other field.
            get { return BitConverter.ToInt32(data, 0); }
        }
        public DateTime CreateTime
        {
            get
            {
                Int64 FileTime = BitConverter.ToInt64(data, 4);
                // The value counts 100-ns ticks since 1601 UTC and is converted to local time; a
                // negative value throws ArgumentOutOfRangeException.
                return DateTime.FromFileTime(FileTime);
            }
        }
        public DateTime LastAccessTime
        {
            get
            {
                Int64 FileTime = BitConverter.ToInt64(data, 12);
                return DateTime.FromFileTime(FileTime);
            }
        }
        public DateTime LastWriteTime
        {
            get
            {
                Int64 FileTime = BitConverter.ToInt64(data, 20);
                return DateTime.FromFileTime(FileTime);
            }
        }
        public Int64 FileSize
        {
            get
            {
                // High dword at 28, low dword at 32: high 1 and low 0 give 4294967296.
                return ((Int64)BitConverter.ToUInt32(data, 28) << 32) + BitConverter.ToUInt32(data, 32);
            }
        }
        public String FileName
        {
            get
            {
                // 256 bytes hold at most 128 UTF-16 characters.
                String str = Encoding.Unicode.GetString(data, 40, 256);
                // A one-element char array holds '\0', so only trailing NUL padding is trimmed.
                char[] trimChar = new char[1];
                return str.TrimEnd(trimChar);
            }
        }
    }
    #endregion
    #region SiteNode Class

    /// <summary>
    /// A Site-typed BaseFileNode that also carries logger family, phone, serial number and site ID.
    /// </summary>
    public class SiteNode : BaseFileNode
    {

        #region ========== Properties ==========

        public string LoggerFamily { get; set; }
        public string PhoneNumber { get; set; }
        public string SerialNumber { get; set; }
        public string SiteID { get; set; }

        #endregion

        /// <summary>
        /// Protected, so outside code builds nodes through Create; the string properties start
        /// empty rather than null.
        /// </summary>
        protected SiteNode(string name, BaseNode parent)
            : base(BaseNode.NodeType.Site, name, parent)
        {
            this.LoggerFamily = "";
            this.PhoneNumber = "";
            this.SerialNumber = "";
            this.SiteID = "";
        }

        public static SiteNode Create(string name, BaseNode parent, bool isExpanded, System.IO.FileInfo relatedfile)
        {
            // The cast relies on the base factory returning an instance of the type passed to it.
            SiteNode result = (SiteNode)BaseFileNode.Create(typeof(SiteNode), name, parent, isExpanded, relatedfile);
            return result;
        }
    }
    #endregion
    #region Enumerations

    public enum DataLoggingEventState { BufferFull, BufferOverwrite, AlternateLoggingActivated, AlternateLoggingDeactivated, HostPointersInvalid, Unknown }

    public enum ChangeOfStateEventState { ZeroLowLevel, OneHighLevel, Unknown }

    public enum DataTypes { GeneralEvents, AllEvents, LogData, Overflow, RainGauge, Pump, DailyStatistics, Site }

    public enum DataUnitsEnum
    {
        None, LitresPerSecond, LitresPerHour, CubicMetresPerHour,
        Metres, Bar, MilliMetres, MilliBar, CubicMetres, Litres,
        MilliGramsPerLitre, Hazen, NTU, DegreesCentigrade, DegreesFarenheit, DegreesKelvin, MilliMetresPerHour, MilliMetresPerDay, MicroSiemens,
        MilliSiemens, Volts, CubicMetresPerSecond, UnitsMegaLitresPerDay,
        UnitsUSGallonsPerMinute, UnitsUSGallonsPerHour, UnitsUSMegaGallonsPerDay,
        /// <summary>
        /// The explicit 29 leaves 27 and 28 unused, and every later member counts on from it, so
        /// each member's number depends on where it sits.
        /// </summary>
        UnitsUSGallons, UnitsPoundsPerSquareInch = 29, Unitless, Centimetres, OnOff, MilliAmps, UnitsUSGallonsPerSecond,
        UnitsUSGallonsPerDay, CubicFeetPerSecond, CubicFeetPerMinute, CubicFeetPerHour, CubicFeetPerDay, CubicFeet,
        UnitsUSMegaGallons, Feet, Inches, MilliMetresPerSecond, MetresPerSecond, FeetPerSecond, InchesPerSecond,
        LitresPerMinute, KilowattHour, Kilowatt, Joules, JoulesPerSecond, Watt
        , WattHour, MilliWattsPerCentimetreSquared, MilliJoulesPerCentimetreSquared, KilogramsPerCentimetreSquared, Megawatt, MegawattHour, Unknown
    }


    internal delegate decimal UnitConversionDelegate(decimal input);

    public enum EventDataBlockTypes { Generic, RainGauge, Pump, Overflow, All, Unknown }

    public enum EventSetupType { NotSet, GreaterThanThreshold, LowerThanThreshold, OutsideThresholds, InsideThresholds, VolumeActivated, DigitalLow, DigitalHigh, DigitalBoth }

    public enum EventType { DataLogging, Threshold, ChangeOfState, System, Noise, Alarm, GeneralAlarm, Unknown }

    /// <summary>
    /// Explicit numbers keep each function's value fixed even if members are reordered.
    /// </summary>
    public enum LoggingFunctionEnum
    {
        None = 0,
        Flow = 1,
        Pressure = 2,
        Depth = 3,
        Volume = 4,
        Chlorine = 5,
        Colour = 6,
        Turbidity = 7,
        Temperature = 8,
        Rainfall = 9,
        Conductivity = 10,
        REDOX = 11,
        pH = 12,
        DissolvedOxygen = 13,
        Height = 14,
        ChangeOfState = 15,
        Velocity = 16,
        Energy = 17,
        Power = 18,
        UVEnergy = 19,
        UVIntensity = 20,
        Unknown = 21
    };

    public interface IRemoteDatabaseClient
    {
        string LoggerFamily { get; }
        bool Program(System.Xml.XmlDocument doc, bool programLocal);
        bool Readback(System.Xml.XmlDocument doc, bool programLocal);
    }

    public interface IRemoteDatabaseServer
    {
        void Register(IRemoteDatabaseClient client);
        bool SaveSite(System.Xml.XmlDocument doc);
        bool SaveLogData(string id, LoggingFunction logData);
        bool SaveEventData(string id, EventData evtData);
        bool SiteExists(string id);
        void SendSMS(string msg, string phoneNumber);
    }

    public interface IRemoteCallback
    {
        bool ContainsData(RemotePWObject rpw, DataTypes type);
        object GetData(RemotePWObject rpw, DataTypes dataTypeRequired);
        ArrayList GetDataCollection(RemotePWObject rpw, DataTypes dataTypeRequired);
    }

    public enum MessageFailReason
    {
        NotConnected = 0,
        NotAvaliable = 1
    }

    /// <summary>
    /// Bit flags that can be combined; Unknown is 0, so test membership with a mask rather than by
    /// equality.
    /// </summary>
    [Flags]
    public enum ObjectType
    {
        Unknown = 0,
        RootView = 0x01,
        GroupView = 0x02,
        Root = 0x04,
        Group = 0x08,
        SubGroup = 0x10,
        Site = 0x20,
        LoggedData = 0x40,
        SetupData = 0x80,
        EventData = 0x100,
        SignalTest = 0x200
    }

    /// <summary>
    /// Each value is the interval length in seconds; ReadingInterval's constructor and Parse both
    /// match against these numbers.
    /// </summary>
    public enum ReadingIntervalEnum
    {
        riUnknown = -1,
        riNone = 0,
        ri1sec = 1,
        ri2sec = 2,
        ri3sec = 3,
        ri4sec = 4,
        ri5sec = 5,
        ri10sec = 10,
        ri15sec = 15,
        ri20sec = 20,
        ri30sec = 30,
        ri1min = 60,
        ri2min = 120,
        ri3min = 180,
        ri4min = 240,
        ri5min = 300,
        ri6min = 360,
        ri10min = 600,
        ri15min = 900,
        ri20min = 1200,
        ri30min = 1800,
        ri1hour = 3600,
        ri2hour = 7200,
        ri3hour = 10800,
        ri4hour = 14400,
        ri6hour = 21600,
        ri12hour = 43200,
        ri24hour = 86400,
        ri1week = 604800,
        /// <summary>
        /// A month here is 28 days (28 × 86400).
        /// </summary>
        ri1Month = 2419200,
        ri2Months = 4838400,
        ri3Months = 7257600,
        ri6Months = 14515200,
        /// <summary>
        /// A year here is 365 days (365 × 86400).
        /// </summary>
        ri1Year = 31536000
    }

    public enum ReadingsTypeEnum { Average, Min, Max, PeriodTotal, CumulativeTotal, Comparison, Unknown }

    public enum SystemEventState
    {
        CVRAlarm, DialOutFailure, DailIn,
        LoggerReprogrammed, DataRead, DataClear, ResetEvent, OutputActivated, OutputDeactivated, HardwareFailure,
        SoftwareFailure, BatteryFailure, SensorFault, TimeChanged, NewTime, AuxBatteryPowerFailMode, AuxPowerRestored,
        AlarmDialOut, ScheduledDialOut, LowBattery, LowCredit, DoorOpen,
        ExtPower, CableCut, CommissioningModeON, LoggerReadBack, LoggerProgrammed, GeneralAlarm, Unknown, Message, SignalStrength
    }

    public enum ThresholdEventState { BelowLowThreshold, OK, AboveHighThreshold, Unknown }

    /// <summary>
    /// Transducer Type Enumeration
    /// </summary>
    public enum TransducerType
    {
        Accelerometer,
        Hydrophone,
        Unknown
    }

    #endregion
    #region ISaveableData

    public interface ISaveableData
    {
        string SiteName { get; set; }
        string FullDescription { get; }
        Type Type { get; }
    }
    #endregion
}
