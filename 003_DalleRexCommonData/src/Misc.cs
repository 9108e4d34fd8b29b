using System;
using System.ComponentModel;
using System.Text;
using System.Resources;
using System.Globalization;
using System.Reflection;
using System.Threading;

using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	/// <summary>
	/// This class is responsible for storing the files to import and the window handle of the window to tie to.
	/// </summary>
	public class ImportNativeArg
	{
		private string mstrTag;
		private PWProgressBar mobjUI;
		private string[] mstrFiles;

		/// <summary>
		/// Create the ImportNativeArg object.  This object is used to pass the files to be imported as well as the window to tab the progress
		/// bar against.
		/// </summary>
		/// <param name="astrFileSelectInfoTag">The information tag that is used to filter the type of files selected.</param>
		/// <param name="astrFiles">The list of files to import.</param>
		public ImportNativeArg(string astrFileSelectInfoTag, string[] astrFiles)
		{
			mstrTag = astrFileSelectInfoTag;
            mstrFiles = astrFiles;
            mobjUI = new PWProgressBar();
        }

        /// <summary>
        /// Gets or sets the information tag that te type of files selected was filtered on.
        /// </summary>
        public string FileSelectInfoTag
		{
			get { return mstrTag; }
			set { mstrTag = value; }
		}

        /// <summary>
        /// Gets or sets the list of files to import.
        /// </summary>
        public string[] Files
		{
			get { return mstrFiles; }
			set { mstrFiles = value; }
		}

        /// <summary>
        /// Gets or sets the PWProgressBar object. This object provides all of the UI for the importing.
        /// </summary>
        public PWProgressBar UI
        {
            get { return mobjUI; }
            set { mobjUI = value; }
        }
    }

    /// <summary>
    /// A simple class for converting ReadingsType to and from the displayed strings with language support.
    /// </summary>
    public class ReadingsType : IComparable
    {
        /// <summary>
        /// Create a ReadingsType object with ReadingsTypeEnum.Unknown.
        /// </summary>
        public ReadingsType()
            : this(ReadingsTypeEnum.Unknown)
        {
        }

        /// <summary>
        /// Create a ReadingsType object with the specified ReadingsTypeEnum.
        /// </summary>
        /// <param name="value">The value of the ReadingsType</param>
        public ReadingsType(ReadingsTypeEnum value)
        {
            m_eReadingsType = value;
        }

        /// <summary>
        /// Gets or sets the ReadingsTypeEnum
        /// </summary>
        public ReadingsTypeEnum ReadingsTypeEnum
        {
            get
            {
                return m_eReadingsType;
            }
            set
            {
                m_eReadingsType = value;
            }
        }

        /// <summary>
        /// Outputs the ReadingType as a localized string.
        /// </summary>
        /// <returns>A localized string for the ReadingsType.</returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Compares this ReadingsType with another ReadingsType or ReadingsTypeEnum.
        /// </summary>
        /// <param name="objValue">The ReadingsType or ReadingsTypeEnum to compare with.</param>
        /// <returns>The result of comparing the underlying ReadingsTypeEnum values.</returns>
        public int CompareTo(object objValue)
        {
            if (objValue is ReadingsType)
            {
                ReadingsType lhs = (ReadingsType)objValue;
                return ((ReadingsTypeEnum)m_eReadingsType).CompareTo(lhs.m_eReadingsType);
            }
            if (objValue is ReadingsTypeEnum)
            {
                ReadingsTypeEnum lhs = (ReadingsTypeEnum)objValue;
                return ((ReadingsTypeEnum)m_eReadingsType).CompareTo(lhs);
            }
            throw (new ArgumentException("object is not a ReadingsType"));

        }

        private static ResourceManager resourceManager = new ResourceManager("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Outputs the ReadingsType as a localized(based on the bEnglishValue parameter) string.
        /// </summary>
        /// <param name="bEnglishValue">Whether to output a localized(based on current culture), or default, i.e. en-US, string.</param>
        /// <returns></returns>
        public string ToString(bool bEnglishValue)
        {
            string strValue;

            CultureInfo objCultureInfoBackup = Thread.CurrentThread.CurrentCulture;
            try
            {
                switch (m_eReadingsType)
                {
                    case ReadingsTypeEnum.Average:
                        strValue = bEnglishValue ? "Average" : resourceManager.GetString("srAverage");
                        break;
                    case ReadingsTypeEnum.Min:
                        strValue = bEnglishValue ? "Min" : resourceManager.GetString("srMinimumAbr");
                        break;
                    case ReadingsTypeEnum.Max:
                        strValue = bEnglishValue ? "Max" : resourceManager.GetString("srMaximumAbr");
                        break;
                    case ReadingsTypeEnum.PeriodTotal:
                        strValue = bEnglishValue ? "Period Total" : resourceManager.GetString("srPeriodTotal");
                        break;
                    case ReadingsTypeEnum.CumulativeTotal:
                        strValue = bEnglishValue ? "Cumulative Total" : resourceManager.GetString("srCumulativeTotal");
                        break;
                    case ReadingsTypeEnum.Comparison:
                        strValue = bEnglishValue ? "Comparison" : resourceManager.GetString("srComparison");
                        break;
                    default:
                        strValue = bEnglishValue ? "Unknown" : resourceManager.GetString("srUnknown");
                        break;
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCultureInfoBackup;
            }
            return strValue;
        }

        /// <summary>
        /// Outputs the ReadingsTypeEnum as a localized string.
        /// </summary>
        /// <param name="value">A localized(based on the users culture) or non-localized(en-US) string that is to be parsed.</param>
        /// <returns></returns>
        public static ReadingsTypeEnum Parse(string value)
        {
            ReadingsTypeEnum eValue = ReadingsTypeEnum.Unknown;
            string strUpper = value.ToUpper();
            if (strUpper.StartsWith("AV") ||
                strUpper.StartsWith(resourceManager.GetString("srAverage").ToUpper()) ||
                strUpper.StartsWith(resourceManager.GetString("srAverageAbr").ToUpper()))
            {
                eValue = ReadingsTypeEnum.Average;
            }
            else if (strUpper.StartsWith("MIN") ||
                strUpper.StartsWith(resourceManager.GetString("srMinimum").ToUpper()) ||
                strUpper.StartsWith(resourceManager.GetString("srMinimumAbr").ToUpper()))
            {
                eValue = ReadingsTypeEnum.Min;
            }
            else if (strUpper.StartsWith("MAX") ||
                strUpper.StartsWith(resourceManager.GetString("srMaximum").ToUpper()) ||
                strUpper.StartsWith(resourceManager.GetString("srMaximumAbr").ToUpper()))
            {
                eValue = ReadingsTypeEnum.Max;
            }
            else if (strUpper.StartsWith("PER") ||
                strUpper.StartsWith(resourceManager.GetString("srPeriodTotal").Substring(0, 3).ToUpper()))
            {
                eValue = ReadingsTypeEnum.PeriodTotal;
            }
            else if (strUpper.StartsWith("TOT") ||
                strUpper.StartsWith("CUM") ||
                strUpper.StartsWith(resourceManager.GetString("srTotal").Substring(0, 3).ToUpper()) ||
                strUpper.StartsWith(resourceManager.GetString("srCumulativeTotal").Substring(0, 3).ToUpper()))
            {
                eValue = ReadingsTypeEnum.CumulativeTotal;
            }
            else if (strUpper.StartsWith("COMP") ||
                strUpper.StartsWith(resourceManager.GetString("srComparison").ToUpper()))
            {
                eValue = ReadingsTypeEnum.Comparison;
            }
            else if (strUpper == "UNKNOWN" ||
                strUpper == resourceManager.GetString("srUnknown").ToUpper())
            {
                eValue = ReadingsTypeEnum.Unknown;
            }
            else
            {
                throw (new LoggedDataException(string.Format("{0} ({1})", resourceManager.GetString("srUnknownDataReadingsType"), value)));
            }
            return eValue;
        }

        /// <summary>
        /// Outputs the default invariant culture display string of the ReadingsTypeEnum
        /// </summary>
        /// <param name="value">The ReadingsType to get the display value of.</param>
        /// <returns>The default invariant culture display string of the ReadingsTypeEnum</returns>
        public static implicit operator ReadingsTypeEnum(ReadingsType value)
        {
            return value.m_eReadingsType;
        }

        /// <summary>
        /// Returns a ReadingsType equivalent to the specified ReadingsTypeEnum.
        /// </summary>
        /// <param name="value">The ReadingsTypeEnum to get the ReadingsType of</param>
        /// <returns>A ReadingsType equivalent to the specified ReadingsTypeEnum.</returns>
        public static implicit operator ReadingsType(ReadingsTypeEnum value)
        {
            return new ReadingsType(value);
        }

        private ReadingsTypeEnum m_eReadingsType = ReadingsTypeEnum.Unknown;
    }

    /// <summary>
    /// Wrapper class to handler LoggingFunctionEnum parsing to and from strings.
    /// </summary>
    public class LoggingFunctionType
    {
        private static ResourceManager resourceManager = new ResourceManager("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Create a LoggingFunctionType object with LoggingFunctionEnum.Unkown.
        /// </summary>
        public LoggingFunctionType()
            : this(LoggingFunctionEnum.Unknown)
        {
        }

        /// <summary>
        /// Create a LoggingFunctionType object with the specified LoggingFunctionEnum.
        /// </summary>
        /// <param name="value">The value of the LoggingFunctionType</param>
        public LoggingFunctionType(LoggingFunctionEnum value)
        {
            m_eLoggingFunction = value;
        }

        /// <summary>
        /// Gets or sets the LoggingFunctionEnum
        /// </summary>
        public LoggingFunctionEnum LoggingFunctionEnum
        {
            get
            {
                return m_eLoggingFunction;
            }
            set
            {
                m_eLoggingFunction = value;
            }
        }

        /// <summary>
        /// Outputs the description of the LoggingFunctionEnum. This description is used by the ui to display localised information.
        /// </summary>
        public string Description
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// Outputs the default localized string of the LoggingFunctionEnum.
        /// </summary>
        /// <returns>A localized string for the LoggingFunctionEnum.</returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Outputs the default localized string of the LoggingFunctionEnum.
        /// </summary>
        /// <param name="bEnglishValue">Whether to output a localized(based on current culture), or default, i.e. en-US, string.</param>
        /// <returns>A localized string for the LoggingFunctionEnum.</returns>
        public string ToString(bool bEnglishValue)
        {
            string strValue;
            CultureInfo objCultureInfoBackup = Thread.CurrentThread.CurrentCulture;
            try
            {
                switch (m_eLoggingFunction)
                {
                    case LoggingFunctionEnum.None:
                        strValue = bEnglishValue ? "None" : resourceManager.GetString("srNone");
                        break;
                    case LoggingFunctionEnum.Flow:
                        strValue = bEnglishValue ? "Flow" : resourceManager.GetString("srFlow");
                        break;
                    case LoggingFunctionEnum.Pressure:
                        strValue = bEnglishValue ? "Pressure" : resourceManager.GetString("srPressure");
                        break;
                    case LoggingFunctionEnum.Depth:
                        strValue = bEnglishValue ? "Depth" : resourceManager.GetString("srDepth");
                        break;
                    case LoggingFunctionEnum.Volume:
                        strValue = bEnglishValue ? "Volume" : resourceManager.GetString("srVolume");
                        break;
                    case LoggingFunctionEnum.Chlorine:
                        strValue = bEnglishValue ? "Chlorine" : resourceManager.GetString("srChlorine");
                        break;
                    case LoggingFunctionEnum.Colour:
                        strValue = bEnglishValue ? "Colour" : resourceManager.GetString("srColour");
                        break;
                    case LoggingFunctionEnum.Turbidity:
                        strValue = bEnglishValue ? "Turbidity" : resourceManager.GetString("srTurbidity");
                        break;
                    case LoggingFunctionEnum.Temperature:
                        strValue = bEnglishValue ? "Temperature" : resourceManager.GetString("srTemperature");
                        break;
                    case LoggingFunctionEnum.Rainfall:
                        strValue = bEnglishValue ? "Rainfall" : resourceManager.GetString("srRainfall");
                        break;
                    case LoggingFunctionEnum.REDOX:
                        strValue = bEnglishValue ? "REDOX" : resourceManager.GetString("srREDOX");
                        break;
                    case LoggingFunctionEnum.pH:
                        strValue = bEnglishValue ? "PH" : resourceManager.GetString("srPH");
                        break;
                    case LoggingFunctionEnum.DissolvedOxygen:
                        strValue = bEnglishValue ? "Dissolved Oxygen" : resourceManager.GetString("srDissolvedOxygen");
                        break;
                    case LoggingFunctionEnum.Conductivity:
                        strValue = bEnglishValue ? "Conductivity" : resourceManager.GetString("srConductivity");
                        break;
                    case LoggingFunctionEnum.Height:
                        strValue = bEnglishValue ? "Height" : resourceManager.GetString("srHeight");
                        break;
                    case LoggingFunctionEnum.ChangeOfState:
                        strValue = bEnglishValue ? "Change Of State" : resourceManager.GetString("srChangeOfState");
                        break;
                    case LoggingFunctionEnum.Velocity:
                        strValue = bEnglishValue ? "Velocity" : resourceManager.GetString("srVelocity");
                        break;
                    case LoggingFunctionEnum.Power:
                        strValue = bEnglishValue ? "Power" : resourceManager.GetString("srPower");
                        break;
                    case LoggingFunctionEnum.Energy:
                        strValue = bEnglishValue ? "Energy" : resourceManager.GetString("srEnergy");
                        break;
                    case LoggingFunctionEnum.UVEnergy:
                        strValue = bEnglishValue ? "UV Energy" : resourceManager.GetString("srUVEnergy");
                        break;
                    case LoggingFunctionEnum.UVIntensity:
                        strValue = bEnglishValue ? "UV Intensity" : resourceManager.GetString("srUVIntensity");
                        break;
                    default:
                        strValue = bEnglishValue ? "Unknown" : resourceManager.GetString("srUnknown");
                        break;
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCultureInfoBackup;
            }
            return strValue;
        }

        /// <summary>
        /// Outputs the LoggingFunctionEnum as a localized string.
        /// </summary>
        /// <param name="value">A localized(based on the users culture) or non-localized(en-US) string that is to be parsed.</param>
        /// <returns>The LoggingFunctionEnum that corresponds to the specified localized(based on the users culture) string.</returns>
        public static LoggingFunctionEnum ParseNoException(string value)
        {
            LoggingFunctionEnum eFunction = LoggingFunctionEnum.Unknown;
            string strUpper = value.ToUpper();
            foreach (LoggingFunctionEnum val in Enum.GetValues(typeof(LoggingFunctionEnum)))
            {
                LoggingFunctionType prFunction = new LoggingFunctionType(val);
                if (prFunction.ToString(true) == value || prFunction.ToString() == value)
                {
                    return (LoggingFunctionEnum)prFunction;
                }
            }
            return eFunction;
        }

        /// <summary>
        /// Outputs the LoggingFunctionEnum as a localized string.
        /// </summary>
        /// <param name="value">A localized(based on the users culture) or non-localized(en-US) string that is to be parsed.</param>
        /// <returns></returns>
        public static LoggingFunctionEnum Parse(string value)
        {
            LoggingFunctionEnum eFunction = ParseNoException(value);
            if (eFunction == LoggingFunctionEnum.Unknown)
            {
                throw (new LoggedDataException(string.Format("{0} ({1})", resourceManager.GetString("srUnknownLoggingFunction"), value)));
            }
            return eFunction;
        }

        /// <summary>
        /// Outputs the default invariant culture display string of the loggingfunctionenum
        /// </summary>
        /// <param name="value">The LoggingFunctionType to get the display value of.</param>
        /// <returns>The default invariant culture display string of the LoggingFunctionEnum</returns>
        public static implicit operator LoggingFunctionEnum(LoggingFunctionType value)
        {
            return value.m_eLoggingFunction;
        }

        /// <summary>
        /// Returns an equivalent LoggingFunctionType to the specified LoggingFunctionEnum.
        /// </summary>
        /// <param name="value">The LoggingFunctionEnum to get the LoggingFunctionType of</param>
        /// <returns>An equivalent LoggingFunctionType to the specified LoggingFunctionEnum.</returns>
        public static implicit operator LoggingFunctionType(LoggingFunctionEnum value)
        {
            return new LoggingFunctionType(value);
        }

        /// <summary>
        /// Gets the default units associated with the LoggingFunctionEnum
        /// eg: ie LoggingFuncionEnum.Flow = LitresPerSecond
        /// </summary>
		/// <returns>The default DataUnitsEnum for the LoggingFunctionEnum</returns>
        public DataUnitsEnum GetDefaultUnits()
        {
            return GetDefaultUnits(this.m_eLoggingFunction);
        }
        /// <summary>
        /// Gets the default units associated with the LoggingFunctionEnum
        /// eg: ie LoggingFuncionEnum.Flow = LitresPerSecond
        /// </summary>
        /// <param name="eLoggingFunction">The LoggingFunctionEnum to get the default DataUnitsEnum of</param>
		/// <returns>The default DataUnitsEnum for the LoggingFunctionEnum</returns>
        public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum eLoggingFunction)
        {
            foreach (UnitGroup objUnitGroup in DataUnitsType.GetUnitGroups())
            {
                if (objUnitGroup.DataType == eLoggingFunction)
                {
                    return objUnitGroup.BaseUnit;
                }
            }

            DataUnitsEnum eRetVal = DataUnitsEnum.Unknown;

            switch (eLoggingFunction)
            {
                case LoggingFunctionEnum.None:
                    eRetVal = DataUnitsEnum.None;
                    break;
                case LoggingFunctionEnum.Flow:
                    eRetVal = DataUnitsEnum.LitresPerSecond;
                    break;
                case LoggingFunctionEnum.Pressure:
                    eRetVal = DataUnitsEnum.Metres;
                    break;
                case LoggingFunctionEnum.Depth:
                    eRetVal = DataUnitsEnum.Metres;
                    break;
                case LoggingFunctionEnum.Volume:
                    eRetVal = DataUnitsEnum.CubicMetres;
                    break;
                case LoggingFunctionEnum.Chlorine:
                    eRetVal = DataUnitsEnum.MilliGramsPerLitre;
                    break;
                case LoggingFunctionEnum.Colour:
                    eRetVal = DataUnitsEnum.Hazen;
                    break;
                case LoggingFunctionEnum.Turbidity:
                    eRetVal = DataUnitsEnum.NTU;
                    break;
                case LoggingFunctionEnum.Temperature:
                    eRetVal = DataUnitsEnum.DegreesCentigrade;
                    break;
                case LoggingFunctionEnum.Rainfall:
                    eRetVal = DataUnitsEnum.MilliMetresPerDay;
                    break;
                case LoggingFunctionEnum.REDOX:
                    eRetVal = DataUnitsEnum.Volts;
                    break;
                case LoggingFunctionEnum.pH:
                    eRetVal = DataUnitsEnum.Unitless;
                    break;
                case LoggingFunctionEnum.DissolvedOxygen:
                    eRetVal = DataUnitsEnum.MilliGramsPerLitre;
                    break;
                case LoggingFunctionEnum.Conductivity:
                    eRetVal = DataUnitsEnum.MicroSiemens;
                    break;
                case LoggingFunctionEnum.Height:
                    eRetVal = DataUnitsEnum.MilliMetres;
                    break;
                case LoggingFunctionEnum.ChangeOfState:
                    eRetVal = DataUnitsEnum.OnOff;
                    break;
                case LoggingFunctionEnum.Velocity:
                    eRetVal = DataUnitsEnum.MetresPerSecond;
                    break;
                case LoggingFunctionEnum.Energy:
                    eRetVal = DataUnitsEnum.KilowattHour;
                    break;
                case LoggingFunctionEnum.Power:
                    eRetVal = DataUnitsEnum.Kilowatt;
                    break;
                case LoggingFunctionEnum.Unknown:
                    throw (new Exception("Unknown logging function"));
            }
            return eRetVal;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is LoggingFunctionType)
            {
                return this.LoggingFunctionEnum == (obj as LoggingFunctionType).LoggingFunctionEnum;
            }
            return base.Equals(obj);
        }

        private LoggingFunctionEnum m_eLoggingFunction = LoggingFunctionEnum.Unknown;

    }
}
