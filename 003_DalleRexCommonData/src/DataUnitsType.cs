/*
 * Describes, parses and converts the measurement units used for logged readings, wrapping a single
 * DataUnitsEnum value in a comparable object. A static constructor builds a fixed table of
 * UnitGroup entries, each tying a logging function to a base unit plus UnitPair factors or formula
 * pairs for its other units. Conversion, the lists of convertible units and the prime-log index
 * lookups all search that shared table in the order it was built, taking the first match. Display
 * text comes from a switch that yields fixed abbreviations or resource-manager strings, and Parse
 * reverses it by matching those texts before trying a table of other spellings. Per-function
 * default units are read from and written to a ConfigFile section, and written values are stored
 * as abbreviations so that Parse can read them back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Resources;
using System.Reflection;
using Valmebex.Utilities;


namespace DalleRex.CommonData
{
	/// <summary>
	/// This class handles Data Units for the Logger System
	/// </summary>
	public class DataUnitsType : IComparable
	{

        /// <summary>
        /// Return an enumeration of the unit groups
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<UnitGroup> GetUnitGroups()
        {

            // Clone makes a new array, so callers can reorder or overwrite its slots without
            // touching the shared table. The UnitGroup objects in it are the same instances that
            // ConvertUnits uses.
            return ((UnitGroup[])UnitGroups.Clone());
        }

		#region Static Declarations

        // Units that are convertable, eg, Litres can be converted to Cubic Metres
        private static UnitGroup[] UnitGroups = null;

        // Default units from config
        private static string DEFAULTUNITS = "DefaultUnits";

		// Resource Manager
		private static ResourceManager resourceManager = new ResourceManager("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Static Constructor
        /// </summary>
        static DataUnitsType()
        {
            // Static field initializers, including setting UnitGroups to null and creating the
            // resource manager, run before this body. The table is therefore in place before any
            // static member or instance of the type is used.
            BuildUnitGroups();
        }

        #region UnitGroups

        /// <summary>
        /// Build the Unit Groups 
        /// </summary>
        static void BuildUnitGroups()
        {

            // Each group names a base unit and a logging function. For factor pairs, the number
            // equals how many of that unit make one base unit: 1 l/s is 60 l/min or 3600 l/h, and
            // 1 m³ is 1000 litres. The order in which groups are added matters, because
            // ConvertUnits and GetConvertableUnits take the first group that matches.
            List<UnitGroup> laGroups = new List<UnitGroup>();

            // Volumetric Flow Units
            laGroups.Add(new UnitGroup(DataUnitsEnum.LitresPerSecond, LoggingFunctionEnum.Flow,
                                       new UnitPair(DataUnitsEnum.LitresPerMinute, 60),
                                       new UnitPair(DataUnitsEnum.LitresPerHour, 3600),
                                       new UnitPair(DataUnitsEnum.CubicMetresPerSecond, 0.001m),
                                       new UnitPair(DataUnitsEnum.CubicMetresPerHour, 3.6m),
                                       new UnitPair(DataUnitsEnum.UnitsMegaLitresPerDay, 0.0864m),
                                       new UnitPair(DataUnitsEnum.UnitsUSGallonsPerSecond, 0.264172052m),
                                       new UnitPair(DataUnitsEnum.UnitsUSGallonsPerMinute, 15.850323120m),
                                       new UnitPair(DataUnitsEnum.UnitsUSGallonsPerHour, 951.019387200m),
                                       new UnitPair(DataUnitsEnum.UnitsUSGallonsPerDay, 22824.465292800m),
                                       new UnitPair(DataUnitsEnum.UnitsUSMegaGallonsPerDay, 0.0228244652928m),
                                       new UnitPair(DataUnitsEnum.CubicFeetPerSecond, 0.0353146667m),
                                       new UnitPair(DataUnitsEnum.CubicFeetPerMinute, 2.11888m),
                                       new UnitPair(DataUnitsEnum.CubicFeetPerHour, 127.1328m),
                                       new UnitPair(DataUnitsEnum.CubicFeetPerDay, 3051.1872m)));

            // Height Units
            List<UnitPair> laHeight = new List<UnitPair> { new UnitPair(DataUnitsEnum.MilliMetres, 1000), 
                                                           new UnitPair(DataUnitsEnum.Feet, 3.2808399m), 
                                                           new UnitPair(DataUnitsEnum.Inches, 39.3700787m), 
                                                           new UnitPair(DataUnitsEnum.Centimetres, 100), 
                                                           new UnitPair(DataUnitsEnum.MilliBar, 98.0584m), 
                                                           new UnitPair(DataUnitsEnum.UnitsPoundsPerSquareInch, 1.4223m), 
                                                           new UnitPair(DataUnitsEnum.Bar, 0.0980584m) };
            
            // Height and Depth share one set of pairs with Metres as base, such as 1000 mm or 100
            // cm per metre. Each ToArray call makes its own array, so each group gets a separate
            // array of the same entries.
            laGroups.Add(new UnitGroup(DataUnitsEnum.Metres, LoggingFunctionEnum.Height, laHeight.ToArray()));
            // Height is added first, so a conversion between two units held by Height, Depth and
            // Pressure resolves to the Height group. That gives the same numbers, since the pairs
            // are identical.
            laGroups.Add(new UnitGroup(DataUnitsEnum.Metres, LoggingFunctionEnum.Depth, laHeight.ToArray()));

            // Pressure
            List<UnitPair> laPressure = new List<UnitPair>(laHeight);
            // The pressure list starts as a copy of the height pairs. It then gets one unit that
            // no other group is built with, so only this group can cover
            // KilogramsPerCentimetreSquared.
            laPressure.Add(new UnitPair(DataUnitsEnum.KilogramsPerCentimetreSquared, 0.099974399331m));
            // Adding to laPressure after the copy leaves laHeight unchanged, along with the arrays
            // already handed to the Height and Depth groups.
            laGroups.Add(new UnitGroup(DataUnitsEnum.Metres, LoggingFunctionEnum.Pressure, laPressure.ToArray()));

            // Volume Units
            laGroups.Add(new UnitGroup(DataUnitsEnum.CubicMetres, LoggingFunctionEnum.Volume,
                                        new UnitPair(DataUnitsEnum.Litres, 1000),
                                        new UnitPair(DataUnitsEnum.CubicFeet, 35.3146667m),
                                        new UnitPair(DataUnitsEnum.UnitsUSGallons, 264.172052m),
                                        new UnitPair(DataUnitsEnum.UnitsUSMegaGallons, 0.000264172052m)));

            // Rainfall
            UnitGroup laRain = new UnitGroup(DataUnitsEnum.MilliMetresPerHour, LoggingFunctionEnum.Rainfall,
                                        new UnitPair(DataUnitsEnum.MilliMetresPerSecond, 0.000277777778m),
                                        new UnitPair(DataUnitsEnum.MilliMetresPerDay, 24),
                                        new UnitPair(DataUnitsEnum.InchesPerSecond, 0.000010936133m));

            // Rainfall uses MilliMetresPerHour as base, e.g. 24 mm/day per mm/h. It sits ahead of
            // the Velocity group, which also holds mm/s, mm/h and mm/day, so a conversion among
            // those three uses the Rainfall group whenever its IsConvertable accepts both units.
            laGroups.Add(laRain);

            // Velocity - Flow Velocity
            laGroups.Add(new UnitGroup(DataUnitsEnum.MetresPerSecond, LoggingFunctionEnum.Velocity,
                                       new UnitPair(DataUnitsEnum.MilliMetresPerSecond, 1000),
                                       new UnitPair(DataUnitsEnum.MilliMetresPerHour, 3600000),
                                       new UnitPair(DataUnitsEnum.MilliMetresPerDay, 86400000),
                                       new UnitPair(DataUnitsEnum.InchesPerSecond, 39.3700787m),
                                       new UnitPair(DataUnitsEnum.FeetPerSecond, 3.2808399m)));

            // ph
            UnitGroup laPH = new UnitGroup(DataUnitsEnum.Unitless, LoggingFunctionEnum.pH, new UnitPair[] { });
            // Groups built with an empty pair array give a logging function its base unit and no
            // other targets. UnitsFromDataType and GetConvertableUnits can still find pH, colour,
            // turbidity and the others below by logging function.
            laGroups.Add(laPH);

            // Colour
            UnitGroup laColour = new UnitGroup(DataUnitsEnum.Hazen, LoggingFunctionEnum.Colour,
                                       new UnitPair[] { });
            laGroups.Add(laColour);

            // Turbidity
            UnitGroup laTurbid = new UnitGroup(DataUnitsEnum.NTU, LoggingFunctionEnum.Turbidity,
                                       new UnitPair[] { });
            laGroups.Add(laTurbid);

            // Chlorine
            UnitGroup laCh = new UnitGroup(DataUnitsEnum.MilliGramsPerLitre, LoggingFunctionEnum.Chlorine,
                                       new UnitPair[] { });
            // Chlorine and DissolvedOxygen both use MilliGramsPerLitre as base.
            // GetConvertableUnits called with Unknown and that unit therefore picks Chlorine, the
            // earlier group.
            laGroups.Add(laCh);

            // Dissolved Oxygen
            UnitGroup laDO = new UnitGroup(DataUnitsEnum.MilliGramsPerLitre, LoggingFunctionEnum.DissolvedOxygen,
                                       new UnitPair[] { });
            laGroups.Add(laDO);

            // REDOX
            UnitGroup laRD = new UnitGroup(DataUnitsEnum.Volts, LoggingFunctionEnum.REDOX,
                                       new UnitPair[] { });
            laGroups.Add(laRD);

            // Conductivity
            UnitGroup laCon = new UnitGroup(DataUnitsEnum.MicroSiemens, LoggingFunctionEnum.Conductivity,
                                       new UnitPair(DataUnitsEnum.MilliSiemens, 0.001m));
            // One µS is 0.001 mS, the only extra unit in the conductivity group.
            laGroups.Add(laCon);

            // Temperature
            UnitGroup laTemp = new UnitGroup(DataUnitsEnum.DegreesCentigrade, LoggingFunctionEnum.Temperature,
                                       new UnitPair(DataUnitsEnum.DegreesFarenheit, (decimal p) => (p * 9) / 5 + 32, (decimal p) => (p - 32) * 5 / 9),
                                       new UnitPair(DataUnitsEnum.DegreesKelvin, (decimal p) => p + 27315E-2m, (decimal p) => p - 27315E-2m));
            // Temperature needs offsets, so its pairs carry two formulas instead of a factor. The
            // first maps a Celsius value to the paired unit and the second maps it back: 100 °C
            // gives 100 * 9 / 5 + 32 = 212 °F, and (212 - 32) * 5 / 9 = 100. Kelvin adds or
            // subtracts 273.15, written 27315E-2m as a decimal literal.
            laGroups.Add(laTemp);

            // Energy
            UnitGroup laEnergy = new UnitGroup(DataUnitsEnum.KilowattHour, LoggingFunctionEnum.Energy,
                                       new UnitPair(DataUnitsEnum.WattHour, 1000),
                                       new UnitPair(DataUnitsEnum.Joules, 3600000),
                                       new UnitPair(DataUnitsEnum.MegawattHour, 0.001m));
            // Energy uses kWh as base: 1 kWh is 1000 Wh, 3,600,000 J and 0.001 MWh.
            laGroups.Add(laEnergy);

            // Power
            UnitGroup laPower = new UnitGroup(DataUnitsEnum.Kilowatt, LoggingFunctionEnum.Power,
                                       new UnitPair(DataUnitsEnum.Watt, 1000),
                                       new UnitPair(DataUnitsEnum.JoulesPerSecond, 1000),
                                       new UnitPair(DataUnitsEnum.Megawatt, 0.001m));
            // Power mirrors energy with kW as base. Watt and JoulesPerSecond both carry 1000, so
            // they stand one to one with each other.
            laGroups.Add(laPower);

            // Energy
            UnitGroup laUvE = new UnitGroup(DataUnitsEnum.MilliJoulesPerCentimetreSquared, LoggingFunctionEnum.UVEnergy,
                                       new UnitPair[] { });
            laGroups.Add(laUvE);

            // Intensity
            UnitGroup laUvI = new UnitGroup(DataUnitsEnum.MilliWattsPerCentimetreSquared, LoggingFunctionEnum.UVIntensity,
                                       new UnitPair[] { });
            laGroups.Add(laUvI);

            // The list becomes the array that every static lookup iterates. It is assigned here
            // and by the field initializer only; nothing else in the type writes to it.
            UnitGroups = laGroups.ToArray();
        }
        #endregion

		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="eDataType">Data Units Enum</param>
		public DataUnitsType ( DataUnitsEnum eDataType )
		{
			// The value is not checked, so any enum value, including Unknown or None, can be
			// wrapped.
			m_eDataUnitsType = eDataType;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public DataUnitsType()
			: this ( DataUnitsEnum.Unknown )
		{

		}

		#region Variable Declarations

		// The Data Type Enumeration
		private DataUnitsEnum m_eDataUnitsType = DataUnitsEnum.Unknown;

		#endregion

		#region Properties

		/// <summary>
		/// DataType Index
		/// </summary>
		public int Index
		{
			get
			{
				// Returns the enum's underlying integer, the same ordering that CompareTo uses.
				return ( int )m_eDataUnitsType;
			}
		}

		/// <summary>
		/// Data Units Enumeration
		/// </summary>
		public DataUnitsEnum DataUnitsEnum
		{
			get
			{
				return m_eDataUnitsType;
			}
			set
			{
				// The setter lets an instance change unit after construction. Equals, GetHashCode
				// and CompareTo all read this field, so changing it while the instance is a hash
				// key or sits in a sorted collection changes where it belongs.
				m_eDataUnitsType = value;
			}
		}

		/// <summary>
		/// Verbose Description
		/// </summary>
		public string Description
		{
			get
			{
				// Long, resource-based text for the current UI culture, falling back to the enum
				// name when the resource is missing.
				return ToString ( false );
			}
		}

		/// <summary>
		/// Short Description
		/// </summary>
		public string ShortDescription
		{
			get
			{
				// The parameterless ToString gives the fixed abbreviation, e.g. "l/s" for
				// LitresPerSecond.
				return ToString ();
			}
		}
		#endregion

        /// <summary>
        /// These built-in defaults are passed by name to ConfigFile.GetString in GetDefaultUnits,
        /// one for each configurable logging function.
        /// </summary>
        static DataUnitsEnum GetDefaultFlowUnits()
        {
            return DataUnitsEnum.LitresPerSecond;
        }

        static DataUnitsEnum GetDefaultPressureUnits()
        {
            return DataUnitsEnum.Metres;
        }

        static DataUnitsEnum GetDefaultHeightUnits()
        {
            // Height defaults to millimetres while Pressure defaults to metres, even though both
            // groups use Metres as their base unit.
            return DataUnitsEnum.MilliMetres;
        }

        static DataUnitsEnum GetDefaultVelocityUnits()
        {
            return DataUnitsEnum.MetresPerSecond;
        }

        static DataUnitsEnum GetDefaultVolumeUnits()
        {
            return DataUnitsEnum.CubicMetres;
        }

        /// <summary>
        /// Looks up a configured unit only for Flow, Pressure, Height, Velocity and Volume. Every
        /// other logging function gets a_enDataUnits back as given.
        /// </summary>
        public static DataUnitsEnum GetDefaultUnits(LoggingFunctionEnum a_enLoggingFunc, DataUnitsEnum a_enDataUnits)
        {
            // Configuration file
            ConfigFile loConfig = new ConfigFile();

            // Result data units
            DataUnitsEnum leUnits = DataUnitsEnum.Unknown;
            
            // Check logging function
            switch (a_enLoggingFunc)
            {
                case LoggingFunctionEnum.Flow:
                    // The key is the function's enum name inside the DefaultUnits section, and the
                    // built-in default's enum name is passed as the last argument. Parse turns the
                    // returned text back into a unit, so a stored text it cannot recognise raises
                    // LoggedDataException to the caller.
                    leUnits = Parse(loConfig.GetString(DEFAULTUNITS,LoggingFunctionEnum.Flow.ToString(),GetDefaultFlowUnits().ToString()));
                    break;
                case LoggingFunctionEnum.Pressure:
                    leUnits = Parse(loConfig.GetString(DEFAULTUNITS, LoggingFunctionEnum.Pressure.ToString(), GetDefaultPressureUnits().ToString()));
                    break;
                case LoggingFunctionEnum.Height:
                    leUnits = Parse(loConfig.GetString(DEFAULTUNITS, LoggingFunctionEnum.Height.ToString(), GetDefaultHeightUnits().ToString()));
                    break;
                case LoggingFunctionEnum.Velocity:
                    leUnits = Parse(loConfig.GetString(DEFAULTUNITS, LoggingFunctionEnum.Velocity.ToString(), GetDefaultVelocityUnits().ToString()));
                    break;
                case LoggingFunctionEnum.Volume:
                    leUnits = Parse(loConfig.GetString(DEFAULTUNITS, LoggingFunctionEnum.Volume.ToString(), GetDefaultVolumeUnits().ToString()));
                    break;
                default:
                    // Depth, Rainfall, Temperature and all other non-configurable functions keep
                    // the caller's units untouched.
                    leUnits = a_enDataUnits;
                    break;
            }


            return leUnits;
        }

        public static DataUnitsEnum GetDefaultUnits(LoggingFunction a_objLoggingFunction)
        {
            LoggingFunctionEnum leFunction = a_objLoggingFunction.Type.LoggingFunctionEnum;
            // Cumulative logging functions are treated as Volume, so their default comes from the
            // Volume key and not from the function's own type.
            if (a_objLoggingFunction.IsCumulative())
            {
                leFunction = LoggingFunctionEnum.Volume;
            }

            // The function's DataUnits is cast to the enum and becomes the result when the
            // function has no configurable default.
            return GetDefaultUnits(leFunction,(DataUnitsEnum)a_objLoggingFunction.DataUnits);
        }

        public static void SetDefaultUnits(LoggingFunctionEnum a_enLoggingFunc,  DataUnitsEnum a_objDataUnits)
        {
            ConfigFile loConfig = new ConfigFile();

            // Stores the abbreviation rather than the enum name, e.g. "l/m" for LitresPerMinute.
            // GetDefaultUnits can still read it back, because Parse compares abbreviations
            // case-insensitively before anything else. A fresh ConfigFile is made on each call,
            // here and in GetDefaultUnits.
            loConfig.SetString(DEFAULTUNITS, a_enLoggingFunc.ToString(), GetDescription(a_objDataUnits, true));
            
        }

        public static double ConvertUnits(double dReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits)
        {
            try
            {
                // The work is done in decimal by the overload below and the result is cast back.
                // Any exception is swallowed and LoggingFunction.NO_VALUE is returned, including
                // the one for units with no common group and an OverflowException from a NaN or
                // out-of-range double.
                return (double)ConvertUnits((decimal)dReading, eCurrentUnits, eNewUnits);
            }
            catch
            {
                // Callers cannot tell a failed conversion from a reading that was already
                // NO_VALUE.
                return LoggingFunction.NO_VALUE;
            }
        }

		/// <summary>
		/// Converts between different units. 
		/// </summary>
		/// <param name="mReading"></param>
		/// <param name="eCurrentUnits"></param>
		/// <param name="eNewUnits"></param>
		/// <returns></returns>
		public static decimal ConvertUnits ( decimal mReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits )
		{
			// No value, no change
			if ( mReading == -9999.99m )
			{
				// The no-value check comes before the same-units check. A reading of -9999.99 is
				// therefore returned as LoggingFunction.NO_VALUE even when no conversion is asked
				// for, and no group is searched.
				return Convert.ToDecimal ( LoggingFunction.NO_VALUE );
			}

            UnitGroup loGroup = null;

			// Same Units, return current value
			if ( eCurrentUnits.Equals ( eNewUnits ) )
			{
				// Equal units skip the table. Units that belong to no group, such as OnOff or
				// MilliAmps, still convert to themselves without throwing.
				return mReading;
			}

            // Find which group to convert between
            foreach (UnitGroup laUnits in UnitGroups)
            {
                // Both units must pass IsConvertable on the same group, and the search stops at
                // the first such group in build order. A pair found in several groups, like Metres
                // and Feet in Height, Depth and Pressure, always uses the earliest.
                if (laUnits.IsConvertable(eCurrentUnits) && laUnits.IsConvertable(eNewUnits))
                {
                    loGroup = laUnits;
                    break;
                }
            }

            // And convert
            decimal mConverted;

            if (loGroup != null)
            {
                // The chosen group does the arithmetic with its own pairs, so the result depends
                // only on that group's factors or formulas.
                mConverted = loGroup.ConvertUnits(mReading, eCurrentUnits, eNewUnits);
            }
            else
            {
                // Units from different groups, e.g. litres to l/s, or units in no group at all,
                // end up here. The message names both units by their abbreviations through
                // ToString.
                throw new LoggedDataException("Unable to convert data units from " + new DataUnitsType(eCurrentUnits).ToString() + " to " + new DataUnitsType(eNewUnits).ToString() );
            }

			return mConverted;
		}

        public static bool TryConvertUnits(decimal mReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits, out decimal mResult)
        {
            try
            {
                // Any exception from ConvertUnits, including the LoggedDataException for units
                // with no common group, turns into false.
                mResult = DataUnitsType.ConvertUnits(mReading,eCurrentUnits,eNewUnits);
                return true;
            }
            catch
            {
                // On failure the output is the unconverted reading, so callers that ignore the
                // return value keep the original number.
                mResult = mReading;
                return false;
            }
        }

        public static bool TryConvertUnits(double dReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits, out double mResult)
        {
            decimal result = 0;
            // The decimal cast runs before the inner try. A NaN, infinite or out-of-range double
            // therefore throws OverflowException here instead of returning false.
            if (TryConvertUnits((decimal)dReading, eCurrentUnits, eNewUnits, out result))
            {
                mResult = (double)result;
                return true;
            }

            // On failure, result holds the reading copied back by the decimal overload. mResult is
            // thus the input after a decimal round trip, e.g. 12.5 comes back as 12.5.
            mResult = (double)result;
            return false;
        }

		#region Misc
		/// <summary>
		/// Return Data Units that are Convertable to this instance
		/// </summary>
		/// <returns></returns>
		public DataUnitsType[] GetConvertableUnits()
		{
			// Unknown tells the static overload to work out the logging function from this
			// instance's unit.
			return GetConvertableUnits ( LoggingFunctionEnum.Unknown );
		}

		public DataUnitsType[] GetConvertableUnits ( LoggingFunctionEnum eLoggingFunction )
		{
			// Passes this instance's unit, which is only consulted when eLoggingFunction is
			// Unknown.
			return GetConvertableUnits ( eLoggingFunction, m_eDataUnitsType );
		}

		/// <summary>
		/// With a known logging function the unit argument is ignored and the result is that
		/// function's unit list. With Unknown and a unit in no group, the function stays Unknown
		/// and the result is empty, since no group is built for Unknown.
		/// </summary>
		public static DataUnitsType[] GetConvertableUnits ( LoggingFunctionEnum eLoggingFunction, DataUnitsEnum eDataUnitsType )
		{
			// With no logging function given, the units are those of the first group that holds the unit
			foreach (UnitGroup laGroup in UnitGroups)
				if (eLoggingFunction == LoggingFunctionEnum.Unknown && laGroup.IsConvertable(eDataUnitsType))
					eLoggingFunction = laGroup.DataType;
			return UnitsFromDataType ( eLoggingFunction );
		}

		/// <summary>
		/// Return units off the list
		/// </summary>
		/// <param name="eLoggingFunction"></param>
		/// <returns></returns>
		public static DataUnitsType[] UnitsFromDataType ( LoggingFunctionEnum eLoggingFunction )
		{
			// Result list
			List<DataUnitsType> laResults = new List<DataUnitsType>();

            // Only the first group with a matching logging function is read. Height and Depth have
            // separate groups, so each is found on its own.
            foreach (UnitGroup laGroup in UnitGroups)
            {
                if (laGroup.DataType == eLoggingFunction)
                {
                    // The units come from the group's Units keys, in whatever order that
                    // collection yields them. The index-based prime-log lookups below depend on
                    // that order.
                    foreach (DataUnitsEnum leFrom in laGroup.Units.Keys)
                    {

                        laResults.Add(new DataUnitsType(leFrom));
                    }
                    break;
                }
            }

            // When no group has the function, the result is an empty array.
            return laResults.ToArray();
		
		}

		#endregion

		#region Parsing and Descriptions

		public static string GetDescription ( DataUnitsEnum eDataUnits )
		{
			// The one-argument form returns the abbreviation, whereas the instance Description
			// property returns the long text.
			return GetDescription ( eDataUnits, true, false );
		}

        public static string GetDescription(DataUnitsEnum eDataUnits, bool bAbreviation)
        {
            return GetDescription(eDataUnits, bAbreviation, false);
        }

        /// <summary>
        /// Abbreviations are fixed literals and ignore bEnglishValue. Long forms come from the
        /// resource manager: for the current UI culture while lcUIC stays null, or from the neutral
        /// resources when the invariant culture is chosen.
        /// </summary>
        public static string GetDescription(DataUnitsEnum eDataUnits, bool bAbreviation, bool bEnglishValue)
        {
            string lsDescription = "";
            System.Globalization.CultureInfo lcUIC = null;

            if (bEnglishValue)
            {
                // InvariantCulture makes ResourceManager use the neutral resources, so the long
                // text does not follow the user's language.
                lcUIC = System.Globalization.CultureInfo.InvariantCulture;
            }


            switch (eDataUnits)
            {
                #region Flow
                case DataUnitsEnum.LitresPerSecond:
                    {
                        // Each case follows this pattern: the abbreviation is a literal and only
                        // the long form is looked up by key.
                        lsDescription = bAbreviation ? "l/s" : resourceManager.GetString("srLitresPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.LitresPerHour:
                    {
                        lsDescription = bAbreviation ? "l/h" : resourceManager.GetString("srLitresPerHour", lcUIC);
                        break;
                    }
                case DataUnitsEnum.CubicMetresPerSecond:
                    {
                        lsDescription = bAbreviation ? "m³/s" : resourceManager.GetString("srCubicMetresPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.CubicMetresPerHour:
                    {
                        lsDescription = bAbreviation ? "m³/h" : resourceManager.GetString("srCubicMetresPerHour", lcUIC);
                        break;
                    }
                #endregion

                #region Pressure
                case DataUnitsEnum.Metres:
                    {
                        lsDescription = bAbreviation ? "m" : resourceManager.GetString("srMetres", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Bar:
                    {
                        lsDescription = bAbreviation ? "Bar" : resourceManager.GetString("srBar", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MilliMetres:
                    {
                        lsDescription = bAbreviation ? "mm" : resourceManager.GetString("srMillimetres", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MilliBar:
                    {
                        lsDescription = bAbreviation ? "mBar" : resourceManager.GetString("srMilliBar", lcUIC);
                        break;
                    }
                #endregion

                #region Volume
                case DataUnitsEnum.CubicMetres:
                    {
                        lsDescription = bAbreviation ? "m³" : resourceManager.GetString("srCubicMetres", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Litres:
                    {
                        // The Litres abbreviation is the whole word, the same text that Parse's
                        // "LITRES" label accepts.
                        lsDescription = bAbreviation ? "litres" : resourceManager.GetString("srLitres", lcUIC);
                        break;
                    }
                #endregion

                #region Parameters
                case DataUnitsEnum.MilliGramsPerLitre:
                    {
                        lsDescription = bAbreviation ? "mg/l" : resourceManager.GetString("srMilligramsPerLitre", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Hazen:
                    {
                        lsDescription = bAbreviation ? "Hazen" : resourceManager.GetString("srHazen", lcUIC);
                        break;
                    }
                case DataUnitsEnum.NTU:
                    {
                        lsDescription = bAbreviation ? "NTU" : resourceManager.GetString("srNTU", lcUIC);
                        break;
                    }
                case DataUnitsEnum.DegreesCentigrade:
                    {
                        lsDescription = bAbreviation ? "°C" : resourceManager.GetString("srDegreesCentigrade", lcUIC);
                        break;
                    }
                case DataUnitsEnum.DegreesFarenheit:
                    {
                        lsDescription = bAbreviation ? "°F" : resourceManager.GetString("srDegreesFarenheit", lcUIC);
                        break;
                    }
                case DataUnitsEnum.DegreesKelvin:
                    {
                        lsDescription = bAbreviation ? "°K" : resourceManager.GetString("srDegreesKelvin", lcUIC);
                        break;
                    }

                #endregion

                #region Rainfall
                case DataUnitsEnum.MilliMetresPerHour:
                    {
                        lsDescription = bAbreviation ? "mm/h" : resourceManager.GetString("srMillimetresPerHour", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MilliMetresPerDay:
                    {
                        lsDescription = bAbreviation ? "mm/day" : resourceManager.GetString("srMillimetresPerDay", lcUIC);
                        break;
                    }
                #endregion

                #region Conductivity
                case DataUnitsEnum.MicroSiemens:
                    {
                        lsDescription = bAbreviation ? "µS" : resourceManager.GetString("srMicroSeimens", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MilliSiemens:
                    {
                        lsDescription = bAbreviation ? "mS" : resourceManager.GetString("srMilliSeimens", lcUIC);
                        break;
                    }
                #endregion

                #region Voltage
                case DataUnitsEnum.Volts:
                    {
                        lsDescription = bAbreviation ? "V" : resourceManager.GetString("srVolts", lcUIC);
                        break;
                    }
                #endregion

                #region None
                case DataUnitsEnum.Unitless:
                    {
                        lsDescription = bAbreviation ? "" : resourceManager.GetString("srUnitless", lcUIC);
                        break;
                    }
                #endregion

                #region Distance
                case DataUnitsEnum.Centimetres:
                    {
                        lsDescription = bAbreviation ? "cm" : resourceManager.GetString("srCentimetres", lcUIC);
                        break;
                    }
                #endregion

                #region OnOff
                case DataUnitsEnum.OnOff:
                    {
                        lsDescription = bAbreviation ? "On/Off" : resourceManager.GetString("srOnOff", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MilliAmps:
                    {
                        lsDescription = bAbreviation ? "mA" : resourceManager.GetString("srMilliAmps", lcUIC);
                        break;
                    }
                #endregion

                #region Volume - US
                case DataUnitsEnum.UnitsUSGallons:
                    {
                        lsDescription = bAbreviation ? "US gal" : resourceManager.GetString("srUSGallons", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsUSMegaGallons:
                    {
                        lsDescription = bAbreviation ? "US Mgal" : resourceManager.GetString("srUSMegaGallons", lcUIC);
                        break;
                    }
                #endregion

                #region Volume - Imperial
                case DataUnitsEnum.CubicFeet:
                    {
                        lsDescription = bAbreviation ? "ft³" : resourceManager.GetString("srCubicFeet", lcUIC);
                        break;
                    }
                #endregion

                #region Flow -  US
                case DataUnitsEnum.CubicFeetPerDay:
                    {
                        lsDescription = bAbreviation ? "ft³/day" : resourceManager.GetString("srCubicFeetPerDay", lcUIC);
                        break;
                    }
                case DataUnitsEnum.CubicFeetPerHour:
                    {
                        lsDescription = bAbreviation ? "ft³/h" : resourceManager.GetString("srCubicFeetPerHour", lcUIC);
                        break;
                    }
                case DataUnitsEnum.CubicFeetPerMinute:
                    {
                        lsDescription = bAbreviation ? "ft³/m" : resourceManager.GetString("srCubicFeetPerMinute", lcUIC);
                        break;
                    }
                case DataUnitsEnum.CubicFeetPerSecond:
                    {
                        lsDescription = bAbreviation ? "ft³/s" : resourceManager.GetString("srCubicFeetPerSecond", lcUIC);
                        break;
                    }
                #endregion

                #region Flow -  Imperial/US
                case DataUnitsEnum.UnitsUSGallonsPerDay:
                    {
                        lsDescription = bAbreviation ? "US gal/day" : resourceManager.GetString("srUSGallonsPerDay", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsUSGallonsPerHour:
                    {
                        lsDescription = bAbreviation ? "US gal/h" : resourceManager.GetString("srUSGallonsPerHour", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsUSGallonsPerMinute:
                    {
                        lsDescription = bAbreviation ? "US gal/m" : resourceManager.GetString("srUSGallonsPerMinute", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsUSGallonsPerSecond:
                    {
                        lsDescription = bAbreviation ? "US gal/s" : resourceManager.GetString("srUSGallonsPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsUSMegaGallonsPerDay:
                    {
                        lsDescription = bAbreviation ? "US Mgal/day" : resourceManager.GetString("srUSMegaGallonsPerDay", lcUIC);
                        break;
                    }
                #endregion

                #region Height and Pressure
                case DataUnitsEnum.Feet:
                    {
                        lsDescription = bAbreviation ? "ft" : resourceManager.GetString("srFeet", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Inches:
                    {
                        lsDescription = bAbreviation ? "in" : resourceManager.GetString("srInches", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsPoundsPerSquareInch:
                    {
                        lsDescription = bAbreviation ? "PSI" : resourceManager.GetString("srPoundsPerSquareInch", lcUIC);
                        break;
                    }
                #endregion

                #region VolumetricFlowUnitsEnum - Flow Velocity
                case DataUnitsEnum.MilliMetresPerSecond:
                    {
                        lsDescription = bAbreviation ? "mm/s" : resourceManager.GetString("srMillimetresPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MetresPerSecond:
                    {
                        lsDescription = bAbreviation ? "m/s" : resourceManager.GetString("srMetresPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.FeetPerSecond:
                    {
                        lsDescription = bAbreviation ? "ft/s" : resourceManager.GetString("srFeetPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.InchesPerSecond:
                    {
                        lsDescription = bAbreviation ? "in/s" : resourceManager.GetString("srInchesPerSecond", lcUIC);
                        break;
                    }
                case DataUnitsEnum.LitresPerMinute:
                    {
                        lsDescription = bAbreviation ? "l/m" : resourceManager.GetString("srLitresPerMinute", lcUIC);
                        break;
                    }
                case DataUnitsEnum.UnitsMegaLitresPerDay:
                    {
                        // MLD is the abbreviation here; Parse also takes "ML/D" and the
                        // upper-cased enum name.
                        lsDescription = bAbreviation ? "MLD" : resourceManager.GetString("srMegaLitresPerDay", lcUIC);
                        break;
                    }
                #endregion

                #region Power
                case DataUnitsEnum.KilowattHour:
                    {
                        lsDescription = bAbreviation ? "kWh" : resourceManager.GetString("srKilowattHour", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Kilowatt:
                    {
                        lsDescription = bAbreviation ? "kW" : resourceManager.GetString("srKilowatt", lcUIC);
                        break;
                    }
                case DataUnitsEnum.WattHour:
                    {
                        lsDescription = bAbreviation ? "Wh" : resourceManager.GetString("srWattHour", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Watt:
                    {
                        lsDescription = bAbreviation ? "W" : resourceManager.GetString("srWatt", lcUIC);
                        break;
                    }
                case DataUnitsEnum.Joules:
                    {
                        lsDescription = bAbreviation ? "J" : resourceManager.GetString("srJoules", lcUIC);
                        break;
                    }
                case DataUnitsEnum.JoulesPerSecond:
                    {
                        lsDescription = bAbreviation ? "J/s" : resourceManager.GetString("srJoulesPerSecond", lcUIC);
                        break;
                    }
                #endregion

                #region UV
                case DataUnitsEnum.MilliWattsPerCentimetreSquared:
                    {
                        lsDescription = bAbreviation ? "mW/cm²" : resourceManager.GetString("srMilliWattsPerCentimetreSquared", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MilliJoulesPerCentimetreSquared:
                    {
                        lsDescription = bAbreviation ? "mJ/cm²" : resourceManager.GetString("srMilliJoulesPerCentimetreSquared", lcUIC);
                        break;
                    }
                #endregion

                #region Pressure
                case DataUnitsEnum.KilogramsPerCentimetreSquared:
                    {
                        lsDescription = bAbreviation ? "kg/cm²" : resourceManager.GetString("srKilogramsPerCentimetreSquared", lcUIC);
                        break;
                    }
                #endregion

                #region Power
                case DataUnitsEnum.Megawatt:
                    {
                        lsDescription = bAbreviation ? "MW" : resourceManager.GetString("srMegaWatt", lcUIC);
                        break;
                    }
                case DataUnitsEnum.MegawattHour:
                    {
                        lsDescription = bAbreviation ? "MWh" : resourceManager.GetString("srMegaWattHour", lcUIC);
                        break;
                    }
                #endregion

                #region None
                case DataUnitsEnum.None:
                    {
                        // None has its own "None" text, unlike the default branch used for
                        // Unknown.
                        lsDescription = bAbreviation ? "None" : resourceManager.GetString("srNone", lcUIC);
                        break;
                    }
                #endregion

                #region Else
                default:
                    {
                        // Any enum value without a case here, Unknown included, gets "Unknown" as
                        // its abbreviation. This branch passes no culture, so it always uses the
                        // current UI culture.
                        lsDescription = bAbreviation ? "Unknown" : resourceManager.GetString("srUnknown");
                        break;
                    }
                #endregion
            }

            // ResourceManager returns null for a missing key, so the long form falls back to the
            // enum name, e.g. "LitresPerSecond". Abbreviations are literals and are never null.
            if (lsDescription == null)
            {
                lsDescription = eDataUnits.ToString();
            }

            return lsDescription;


        }

		public static DataUnitsEnum Parse ( string strValue )
		{
			// Calls Parse with bAllowUnitless false.
			return Parse ( strValue, false );
		}

		/// <summary>
		/// Tries each unit's abbreviation and long text, then a fixed table of other spellings, all
		/// compared in upper case. If nothing yields a unit other than Unknown, it throws
		/// LoggedDataException carrying the input text. A null strValue throws at the first ToUpper
		/// call.
		/// </summary>
		public static DataUnitsEnum Parse ( string strValue, bool bAllowUnitless )
		{
			// Default Class Value
			DataUnitsEnum leValue = DataUnitsEnum.Unknown;
			
			// Parse Loop
			for ( DataUnitsEnum leEnum = DataUnitsEnum.None; ( int )leEnum < 60; leEnum ++ )
			{
				// The loop starts at None and stops before underlying value 60, so only enum
				// values in that range are tried by their texts. Units outside it can still be
				// reached through the switch below.
				DataUnitsType loType = new DataUnitsType( leEnum );
				string lsCase    = loType.ToString ( false );
				string lsAbrCase = loType.ToString ( true );
				
				// For each enum value both the abbreviation and the long text are checked before
				// moving on, so the first enum value in order whose either text matches wins.
				if ( strValue.ToUpper ().Equals ( lsAbrCase.ToUpper () ) )
				{
					leValue = leEnum;
					break;
				}
                else if (strValue.ToUpper().Equals(lsCase.ToUpper()))
				{
					leValue = leEnum;
					break;
				}

			}

			// Last Stab
			if ( leValue == DataUnitsEnum.Unknown )
			{
				// Only reached while leValue is still Unknown. The input is upper-cased with the
				// current culture, as in the loop above.
				String lsVal = strValue.ToUpper ();
				
				switch ( lsVal )
				{
                    #region Flow
					// Each group of case labels lists the spellings accepted for one unit:
					// upper-cased enum names, abbreviations and forms with a slash or exponent.
					// Labels must be upper case to ever match.
					case "LITRESPERSECOND":
					case "L/S":
					case "LITRES/SECOND":
						{
							leValue = DataUnitsEnum.LitresPerSecond;
							break;
						}
					case "L/H":
					case "LITRESPERHOUR":
					case "LITRES/HOUR":
						{
							leValue = DataUnitsEnum.LitresPerHour;
							break;
						}
                    case "Mі/S":
                    case "M^3/S":
                    case "MЈ/S":
                    case "M³/S":
					case "CUBICMETRESPERSECOND":
					case "M3/S":
						{
							leValue = DataUnitsEnum.CubicMetresPerSecond;
							break;
						}
                    case "Mі/H":
                    case "M^3/H":
                    case "MЈ/H":
                    case "M³/H":
					case "CUBICMETRESPERHOUR":
					case "M3/H":
						{
							leValue = DataUnitsEnum.CubicMetresPerHour;
							break;
						}
                    #endregion

                    #region Pressure
					// A bare "M" means Metres. Velocity uses "M/S" and volume uses "M3", so the
					// labels do not clash.
					case "M":
					case "METRES":
						{
							leValue = DataUnitsEnum.Metres;
							break;
						}
					case "BAR":
						{
							leValue = DataUnitsEnum.Bar;
							break;
						}
					case "MM":
					case "MILLIMETRES":
						{
							leValue = DataUnitsEnum.MilliMetres;
							break;
						}
					case "MBAR":
					case "MILLIBAR":
						{
							leValue = DataUnitsEnum.MilliBar;
							break;
						}
                    #endregion

                    #region Volume
                    case "M³":
                    case "M^3":
                    case "M3":
                    case "Mі":
                    case "MЈ":
                    case "CUBICMETRES":
                    case "CUBIC METRES":
						{
							leValue = DataUnitsEnum.CubicMetres;
							break;
						}
					case "LITRES":
						{
							leValue = DataUnitsEnum.Litres;
							break;
						}
                    #endregion

                    #region Parameter
					case "MG/L":
					case "MILLIGRAMSPERLITRE":
						{
							leValue = DataUnitsEnum.MilliGramsPerLitre;
							break;
						}
					case "HAZEN":
						{
							leValue = DataUnitsEnum.Hazen;
							break;
						}
					case "NTU":
						{
							leValue = DataUnitsEnum.NTU;
							break;
						}
					case "DEG.C":
					case "DEGREESCENTIGRADE":
					case "°C":
						{
							leValue = DataUnitsEnum.DegreesCentigrade;
							break;
						}
					case "DEG.F":
					case "DEGREESFARENHEIT":
					case "°F":
						{
							leValue = DataUnitsEnum.DegreesFarenheit;
							break;
						}
					case "DEG.K":
					case "DEGREESKELVIN":
					case "°K":
						{
							leValue = DataUnitsEnum.DegreesKelvin;
							break;
						}
                    #endregion

                    #region Rainfall
					case "MM/H":
					case "MILLIMETRESPERHOUR":
					case "MM/HOUR":
						{
							leValue = DataUnitsEnum.MilliMetresPerHour;
							break;
						}
					case "MM/DAY":
					case "MILLIMETRESPERDAY":
						{
							leValue = DataUnitsEnum.MilliMetresPerDay;
							break;
						}
                    #endregion

                    #region Conductivity
					case "µS":
					case "MICROSIEMENS":
						{
							leValue = DataUnitsEnum.MicroSiemens;
							break;
						}
					case "MS":
					case "MILLISIEMENS":
						{
							leValue = DataUnitsEnum.MilliSiemens;
							break;
						}
                    #endregion

                    #region VOLTS
					case "V":
					case "VOLTS":
						{
							leValue = DataUnitsEnum.Volts;
							break;
						}
                    #endregion

                    #region Map
					case "UNITLESS":
						{
							leValue = DataUnitsEnum.Unitless;
							break;
						}
					case "":
						{
							// When this label is reached, bAllowUnitless decides: true gives
							// Unitless, while false leaves Unknown so the method throws.
							if (bAllowUnitless)
							{
								leValue = DataUnitsEnum.Unitless;
							}
							break;
						}
                    #endregion

                    #region Distance
					case "CM":
					case "CENTIMETRES":
						{
							leValue = DataUnitsEnum.Centimetres;
							break;
						}
                    #endregion

                    #region OnOff
                    case "ONOFF":
                        {
                            leValue = DataUnitsEnum.OnOff;
                            break;
                        }
                    
                    #endregion

                    #region US Volume
					case "US GAL":
					case "UNITSUSGALLONS":
						{
							leValue = DataUnitsEnum.UnitsUSGallons;
							break;
						}
					case "US MGAL":
					case "UNITSUSMEGAGALLONS":
						{
							leValue = DataUnitsEnum.UnitsUSMegaGallons;
							break;
						}
                    #endregion

                    #region Imperial Volume
                    case "FT3":
                    case "FTі":
                    case "FT³":
                    case "CUBICFEET":
                    case "FT^3":
						{
							leValue = DataUnitsEnum.CubicFeet;
							break;
						}
                    #endregion

                    #region Flow US
                    // The per-day form accepts the digit 3 or a superscript three, and either
                    // "DAY" or a single "D".
                    case "FT3/DAY":
                    case "FT³/DAY":
                    case "FT³/D":
					case "CUBICFEETPERDAY":
                    case "FT3/D":
						{
							leValue = DataUnitsEnum.CubicFeetPerDay;
							break;
						}
					case "FT3/H":
					case "CUBICFEETPERHOUR":
                    case "FT³/H":
						{
							leValue = DataUnitsEnum.CubicFeetPerHour;
							break;
						}
					case "FT3/M":
					case "CUBICFEETPERMINUTE":
                    case "FT³/M":
						{
							leValue = DataUnitsEnum.CubicFeetPerMinute;
							break;
						}
                    case "FT3/S":
                    case "CUBICFEETPERSECOND":
                    case "FT³/S":
						{
							leValue = DataUnitsEnum.CubicFeetPerSecond;
							break;
						}
                    #endregion

                    #region Flow US and Imperial volumes
					case "US GAL/DAY":
					case "UNITSUSGALLONSPERDAY":
                    case "US GAL/D":
						{
							leValue = DataUnitsEnum.UnitsUSGallonsPerDay;
							break;
						}
					// The per-hour, per-minute and per-second US gallon forms list only the enum
					// name and the abbreviation.
					case "UNITSUSGALLONSPERHOUR":
                    case "US GAL/H":
						{
							leValue = DataUnitsEnum.UnitsUSGallonsPerHour;
							break;
						}
					case "UNITSUSGALLONSPERMINUTE":
                    case "US GAL/M":
						{
							leValue = DataUnitsEnum.UnitsUSGallonsPerMinute;
							break;
						}
                    case "UNITSUSGALLONSPERSECOND":
                    case "US GAL/S":
						{
							leValue = DataUnitsEnum.UnitsUSGallonsPerSecond;
							break;
						}
					case "US MGAL/DAY":
					case "UNITSUSMEGAGALLONSPERDAY":
                    case "US MGAL/D":
                        {
                            leValue = DataUnitsEnum.UnitsUSMegaGallonsPerDay;
                            break;
						}
                    #endregion

                    #region Height and Pressure
					case "FEET":
					case "FT":
						{
							leValue = DataUnitsEnum.Feet;
							break;
						}
					case "INCHES":
					case "IN":
						{
							leValue = DataUnitsEnum.Inches;
							break;
						}
					case "UNITSPOUNDSPERSQUAREINCH":
					case "PSI":
						{
							leValue = DataUnitsEnum.UnitsPoundsPerSquareInch;
							break;
						}
                    #endregion

                    #region Velocity
					case "MILLIMETRESPERSECOND":
					case "MM/S":
						{
							leValue = DataUnitsEnum.MilliMetresPerSecond;
							break;
						}
					case "METRESPERSECOND":
					case "M/S":
						{
							leValue = DataUnitsEnum.MetresPerSecond;
							break;
						}
					case "FEETPERSECOND":
					case "FT/S":
						{
							leValue = DataUnitsEnum.FeetPerSecond;
							break;
						}
					case "INCHESPERSECOND":
					case "IN/S":
						{
							leValue = DataUnitsEnum.InchesPerSecond;
							break;
						}
					case "LITRESPERMINUTE":
					case "L/M":
						{
							leValue = DataUnitsEnum.LitresPerMinute;
							break;
						}
					// Upper-casing makes "Ml/d" and "ml/d" equal "ML/D", so all of them become
					// UnitsMegaLitresPerDay.
					case "MLD":
					case "UNITSMEGALITRESPERDAY":
					case "ML/D":
						{
							leValue = DataUnitsEnum.UnitsMegaLitresPerDay;
							break;
						}
                    #endregion

                    #region Power
					// Only kWh and kW have extra spellings. The other power and energy units rely
					// on the first loop matching their abbreviations or long texts.
					case "KWH":
					case "KW·H":
					case "KILOWATTHOUR":
						{
							leValue = DataUnitsEnum.KilowattHour;
							break;
						}
					case "KW":
					case "KILOWATT":
						{
							leValue = DataUnitsEnum.Kilowatt;
							break;
						}
                    #endregion Power

                    #region None
					case "NONE":
						{
							leValue = DataUnitsEnum.None;
							break;
						}
                    #endregion

                    #region Else

					// Anything unlisted keeps Unknown, which the check below turns into an
					// exception.
					default:
						{
							leValue = DataUnitsEnum.Unknown;
							break;
						}
                    #endregion

                }
			}
			
			// Parse never returns Unknown; callers get either a real unit or LoggedDataException.
			if ( leValue == DataUnitsEnum.Unknown )
			{
				throw ( new LoggedDataException ( "Unknown data units (" + strValue + ")" ) );
			}

			return leValue;
		}
		#endregion

		#region Retrieving and Converting to Prime Log Values

		/// <summary>
		/// Convertable Units Descriptions
		/// </summary>
		/// <param name="eLoggingFunction"></param>
		/// <param name="bAbreviation"></param>
		/// <returns></returns>
		public static string[] GetConvertableUnitsDescriptionList ( LoggingFunctionEnum eLoggingFunction, bool bAbreviation )
		{
			// handle default units
			DataUnitsEnum leDefaultUnits = LoggingFunctionType.GetDefaultUnits( eLoggingFunction );

			// With a known eLoggingFunction, the default unit from LoggingFunctionType is not used
			// by GetConvertableUnits. It only matters when eLoggingFunction is Unknown.
			DataUnitsType[] laDataUnits = GetConvertableUnits ( eLoggingFunction, leDefaultUnits );

			string[] laResults = new string[ laDataUnits.Length ];

			for ( int lsIdx = 0; lsIdx < laDataUnits.Length; lsIdx++ )
			{
				// Each text comes from ToString(bAbreviation), so a position in this list matches
				// the same position accepted by FindPrimeLogDataUnit.
				laResults[ lsIdx ] = laDataUnits[ lsIdx ].ToString ( bAbreviation );
			}

			return laResults;
		}

		public static DataUnitsType FindPrimeLogDataUnit ( LoggingFunctionEnum eLoggingFunction, int a_intIndex )
		{
			// handle default units
			DataUnitsEnum leDefaultUnits = LoggingFunctionType.GetDefaultUnits( eLoggingFunction );

			// This builds the same unit list as GetConvertableUnitsDescriptionList, so the index
			// here refers to the same positions.
			DataUnitsType[] laDataUnits = GetConvertableUnits ( eLoggingFunction, leDefaultUnits );

			if ( laDataUnits != null )
			{
				// The index counts positions in the group's unit list. A negative or too-large
				// index throws IndexOutOfRangeException.
				return laDataUnits[ a_intIndex ];
			}
			
			return null;
		}

		public static DataUnitsType GetPrimeLogBaseUnits ( LoggingFunctionEnum eLoggingFunction )
		{
			// Volume is special case
			if ( eLoggingFunction == LoggingFunctionEnum.Volume )
			{
				// Volume always reports Litres, through the implicit enum conversion, even though
				// the Volume group's base unit is CubicMetres.
				return DataUnitsEnum.Litres ;
			}

			// Every other function takes position 0 of its unit list.
			return FindPrimeLogDataUnit ( eLoggingFunction, 0 );
		}

        public static DataUnitsType GetPrimeLogDefaultUnits(LoggingFunctionEnum eLoggingFunction)
        {
            // When ADSUtilities.IsADSVersion is true, Flow and Pressure take position 4 and Volume
            // position 3 of their unit lists. Other functions drop out of the switch and, like
            // every function otherwise, use GetPrimeLogBaseUnits.
            if (ADSUtilities.IsADSVersion())
            {
                switch (eLoggingFunction)
                {
                    case LoggingFunctionEnum.Flow:
                    case LoggingFunctionEnum.Pressure:
                        {
                            return FindPrimeLogDataUnit(eLoggingFunction, 4);
                        }

                    case LoggingFunctionEnum.Volume:
                        {
                            return FindPrimeLogDataUnit(eLoggingFunction, 3);
                        }
                }
            }
            
            return GetPrimeLogBaseUnits ( eLoggingFunction );
        }

		/// <summary>
		/// Get Prime Log Data Unit Index
		/// </summary>
		/// <param name="eLoggingFunction"></param>
		/// <returns></returns>
		public int GetPrimeLogdataUnitIndex ( LoggingFunctionEnum eLoggingFunction )
		{

			// The instance overload is used, so an Unknown eLoggingFunction falls back to the
			// first group holding this unit.
			DataUnitsType[] laDataUnits = GetConvertableUnits ( eLoggingFunction );
			
			if ( laDataUnits != null )
			{
				// A linear scan compares enum values. The position found is the one
				// FindPrimeLogDataUnit accepts back.
				for ( int lsIdx = 0; lsIdx < laDataUnits.Length; lsIdx++ )
				{
					if ( laDataUnits [ lsIdx ].DataUnitsEnum == this.DataUnitsEnum )
					{
						return lsIdx;
					}
				}
			}
		
			// A unit that is not found also gives 0, the same as the first unit in the list.
			return 0;
		}


		public static int ConvertPrimeLogDataUnits ( ref double[] a_dblValue, int a_intValues, DataUnitsType a_intUnitFrom, DataUnitsType a_intUnitTo )
		{
			// Converts the first a_intValues entries in place, so the array must hold at least
			// that many items. The DataUnitsType arguments become enums through the implicit
			// operator and the double ConvertUnits is used. A failed entry therefore becomes
			// LoggingFunction.NO_VALUE instead of stopping the loop.
			for ( int lsIdx = 0; lsIdx < a_intValues; lsIdx++ )
			{
				a_dblValue[ lsIdx ] = ConvertUnits ( a_dblValue[ lsIdx ], a_intUnitFrom, a_intUnitTo );
			}
			// The count passed in is returned unchanged.
			return a_intValues;
		}

		#endregion

		#region Reflection 

		/// <summary>
		/// Operators
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static implicit operator DataUnitsEnum ( DataUnitsType value )
		{
			// A null DataUnitsType throws NullReferenceException here.
			return value.m_eDataUnitsType;
		}

		/// <summary>
		/// Implicit operator - Enum to DataUnitsType
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static implicit operator DataUnitsType ( DataUnitsEnum value )
		{
			// Each conversion makes a new object, so converted values must be compared with Equals
			// rather than by reference.
			return new DataUnitsType ( value );
		}

		

		/// <summary>
		/// Returns the String representation of the Current Enum
		/// </summary>
		/// <returns></returns>
		public override string ToString ()
		{
			// Abbreviation text, e.g. "m³/h" for CubicMetresPerHour. Parse reads this form back.
			return ToString ( true, false );
		}

		/// <summary>
		/// Returns the abbreviated or long version of the Data Units
		/// </summary>
		/// <param name="bAbreviation"></param>
		/// <returns></returns>
		public string ToString ( bool bAbreviation )
		{
			return ToString ( bAbreviation, false );
		}


        public string ToString(bool bAbreviation, bool bEnglishValue)
        {
            // All string forms go through GetDescription, so instances and static callers produce
            // the same text.
            return GetDescription(m_eDataUnitsType, bAbreviation, bEnglishValue);
        }

		/// <summary>
		/// Returns true if the value in the supplied object equals this instance.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals ( object obj )
		{
			if ( obj is DataUnitsType )
			{
				// Two instances are equal when they wrap the same enum value, consistent with
				// GetHashCode below.
				return ( ( obj as DataUnitsType ).DataUnitsEnum.Equals ( this.DataUnitsEnum ) );
			}

			// Any other object, a boxed DataUnitsEnum included, falls to object.Equals. That
			// compares references and so returns false.
			return base.Equals ( obj );
		}

		/// <summary>
		/// Return the hash code of the data units
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode ()
		{
			return m_eDataUnitsType.GetHashCode ();
		}

		/// <summary>
		/// Comparing Data Units Instances
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public int CompareTo ( object obj )
		{
			if ( obj is DataUnitsType )
			{
				DataUnitsType loTarget = ( obj as DataUnitsType );

				// Ordering follows the enum's underlying values, not the alphabetical order of the
				// text.
				if ( this.DataUnitsEnum == loTarget.DataUnitsEnum )
				{
					return 0;
				}
				else
				{
					if ( this.DataUnitsEnum > loTarget.DataUnitsEnum )
					{
						return 1;
					}
					else
					{
						return -1;
					}
				}
				
			}

			// A null or any other type of argument returns 0, ranking it level with this instance.
			return 0;
		}

		#endregion
	}
}
