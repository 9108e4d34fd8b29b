/*
 * Converts a reading between units of one kind by going through a shared base unit: the source
 * unit's pair takes the value to the base, then the target unit's pair takes it from the base. The
 * Units dictionary is keyed by unit and always holds the base unit with multiplier 1, so the base
 * converts like any other member.
 */
using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    public class UnitGroup
    {
        public DataUnitsEnum BaseUnit { get; private set; }

        public LoggingFunctionEnum DataType { get; private set; }

        public Dictionary<DataUnitsEnum, UnitPair> Units { get; private set; }

        internal UnitGroup(DataUnitsEnum baseUnit, LoggingFunctionEnum dataType, params UnitPair[] unitsPairs)
        {
            BaseUnit = baseUnit;
            DataType = dataType;
            Units = new Dictionary<DataUnitsEnum, UnitPair>();
            // The base is added before the given pairs, so a pair naming the base unit is skipped
            // by the check below.
            Units.Add(BaseUnit, new UnitPair(baseUnit, 1));

            foreach (UnitPair pair in unitsPairs)
            {
                // When a unit appears more than once, the first pair wins and later ones are
                // ignored rather than throwing.
                if (!Units.ContainsKey(pair.Unit))
                {
                    Units.Add(pair.Unit, pair);
                }
            }
        }

        public bool IsConvertable(DataUnitsEnum unit)
        {
            return Units.ContainsKey(unit) || BaseUnit == unit;
        }

        public decimal ConvertUnits(decimal mReading, DataUnitsEnum eCurrentUnits, DataUnitsEnum eNewUnits)
        {
            if (IsConvertable(eCurrentUnits) && IsConvertable(eNewUnits))
            {
                decimal dblNewReading = mReading;
                UnitPair currentUnit = Units.ContainsKey(eCurrentUnits) ? Units[eCurrentUnits] : Units[BaseUnit];
                UnitPair newUnit = Units.ContainsKey(eNewUnits) ? Units[eNewUnits] : Units[BaseUnit];
                
                
                if (Units.ContainsKey(eNewUnits))
                {

                    newUnit = Units[eNewUnits];
                }
                // Example: base multiplier 1 and target multiplier 1000; 2 in base gives 2 / 1 =
                // 2, then 2 * 1000 = 2000.
                return newUnit.FromBase(currentUnit.ToBase(dblNewReading));
            }

            // Reached when either unit is not in this group.
            throw new Exception("Unit group does not contain source or destination units.");
        }

        public override string ToString()
        {
            return String.Format("{0} {1}", DataType.ToString(), BaseUnit.ToString());
        }
    }
}
