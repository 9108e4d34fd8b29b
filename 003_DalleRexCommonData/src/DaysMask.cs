/*
 * Keeps a yes/no flag for each of the seven weekdays and converts the flags to and from a
 * seven-character string of '1' and '0'. The per-day properties read and write a shared table
 * keyed by DayOfWeek, and every write through them marks the object dirty. The Mask property reads
 * through those properties but writes to the table directly. IsDirty is left for the caller to
 * inspect and reset.
 */
using System;
using System.Collections;

namespace DalleRex.CommonData
{
    public class DaysMask
    {
        /// <summary>
        /// The constructor fills every weekday key, so the casts in the day getters always find a
        /// boolean.
        /// </summary>
        Hashtable m_Days = new Hashtable();
        bool m_bDirty;

        public DaysMask()
        {
            m_Days[DayOfWeek.Monday] = false;
            m_Days[DayOfWeek.Tuesday] = false;
            m_Days[DayOfWeek.Wednesday] = false;
            m_Days[DayOfWeek.Thursday] = false;
            m_Days[DayOfWeek.Friday] = false;
            m_Days[DayOfWeek.Saturday] = false;
            m_Days[DayOfWeek.Sunday] = false;
        }

        public string Mask 
        { 
            get 
            {
                // Characters run Monday to Sunday, not in DayOfWeek order, where Sunday is zero;
                // with Monday, Wednesday and Sunday set, this gives "1010001".
                return string.Format("{0}{1}{2}{3}{4}{5}{6}",
                                     Monday?1:0, Tuesday?1:0, Wednesday?1:0, Thursday?1:0,
                                     Friday?1:0, Saturday?1:0, Sunday?1:0);
            }
            set 
            {
                // Position 0 is Monday and position 6 is Sunday. Characters past the seventh are
                // ignored, and a shorter string leaves the later days as they were. A null value
                // throws on Length. Writing the mask goes to the table directly and leaves IsDirty
                // unchanged.
                for( int index = 0; index < value.Length; index++ )
                {
                    char item = value[index];
                    switch( index )
                    {
                        case 0:
                            // Only '1' sets a day; any other character, such as '0' or a space,
                            // clears it.
                            m_Days[DayOfWeek.Monday] = (item == '1')?true:false;
                            break;
                        case 1:
                            m_Days[DayOfWeek.Tuesday] = (item == '1')?true:false;
                            break;
                        case 2:
                            m_Days[DayOfWeek.Wednesday] = (item == '1')?true:false;
                            break;
                        case 3:
                            m_Days[DayOfWeek.Thursday] = (item == '1')?true:false;
                            break;
                        case 4:
                            m_Days[DayOfWeek.Friday] = (item == '1')?true:false;
                            break;
                        case 5:
                            m_Days[DayOfWeek.Saturday] = (item == '1')?true:false;
                            break;
                        case 6:
                            m_Days[DayOfWeek.Sunday] = (item == '1')?true:false;
                            break;
                    }
                }
            }
        }
        public bool Monday
        {
            get { return (bool)m_Days[DayOfWeek.Monday]; }
            // Each day setter marks the mask dirty even when the new value equals the old one.
            set { m_bDirty = true; m_Days[DayOfWeek.Monday] = value; }
        }
        public bool Tuesday
        {
            get { return (bool)m_Days[DayOfWeek.Tuesday]; }
            set { m_bDirty = true; m_Days[DayOfWeek.Tuesday] = value; }
        }
        public bool Wednesday
        {
            get { return (bool)m_Days[DayOfWeek.Wednesday]; }
            set { m_bDirty = true; m_Days[DayOfWeek.Wednesday] = value; }
        }
        public bool Thursday
        {
            get { return (bool)m_Days[DayOfWeek.Thursday]; }
            set { m_bDirty = true; m_Days[DayOfWeek.Thursday] = value; }
        }
        public bool Friday
        {
            get { return (bool)m_Days[DayOfWeek.Friday]; }
            set { m_bDirty = true; m_Days[DayOfWeek.Friday] = value; }
        }
        public bool Saturday
        {
            get { return (bool)m_Days[DayOfWeek.Saturday]; }
            set { m_bDirty = true; m_Days[DayOfWeek.Saturday] =value; }
        }
        public bool Sunday
        {
            get { return (bool)m_Days[DayOfWeek.Sunday]; }
            set { m_bDirty = true; m_Days[DayOfWeek.Sunday] =value; }
        }

        /// <summary>
        /// The setter lets a caller clear the flag once it has dealt with the changes.
        /// </summary>
        public bool IsDirty { get { return m_bDirty; } set { m_bDirty = value; } }
    }
}
