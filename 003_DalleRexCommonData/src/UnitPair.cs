/*
 * Converts a value between one unit and its group's base unit, either with a pair of delegates or
 * with a single multiplier.
 */
namespace DalleRex.CommonData
{
    public class UnitPair
    {
        private UnitConversionDelegate m_FromBase;
        private UnitConversionDelegate m_ToBase;
        private decimal m_Multiplier;

        public DataUnitsEnum Unit { get; private set; }

        internal UnitPair(DataUnitsEnum unit, UnitConversionDelegate fromBase, UnitConversionDelegate toBase)
        {
            Unit = unit;
            m_ToBase = toBase;
            m_FromBase = fromBase;            
        }

        public UnitPair(DataUnitsEnum unit, decimal multiplier)
        {
            Unit = unit;            
            m_Multiplier = multiplier;
        }
        
        public decimal FromBase(decimal value)
        {
            // A supplied delegate always takes precedence over the multiplier.
            if (m_FromBase != null)
            {
                return m_FromBase(value);
            }

            return value * m_Multiplier;
        }

        public decimal ToBase(decimal value)
        {
            if (m_ToBase != null)
            {
                return m_ToBase(value);
            }
            
            // The multiplier counts this unit per base unit: with multiplier 1000, 5000 becomes 5.
            return value / m_Multiplier;
        }

    }
}
