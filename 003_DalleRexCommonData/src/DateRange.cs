/*
 * Models a start and end DateTime with inclusive containment and overlap tests, in-place merging,
 * intersection and value equality. A single shared None instance, flagged by m_bNone, stands for
 * no range and prints as a localized word. The static constructor sets up that instance, the
 * resource manager, and the minimum and maximum bounds taken from the DateTimePicker limits, each
 * moved one day inward.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

namespace DalleRex.CommonData
{
    public class DateRange
    {
        /// <summary>
        /// True only for the None sentinel, which only the private constructor produces.
        /// </summary>
        private bool m_bNone;
        /// <summary>
        /// Instances built through the public constructor replace these defaults, so they matter
        /// only for the sentinel.
        /// </summary>
        public DateTime m_Start = GetMinDateTime();
        public DateTime m_End = GetMinDateTime();

        public static DateRange None()
        {
            // Always returns the same shared instance.
            return M_None;
        }


        /// <summary>
        /// Stores both bounds as given; a start later than the end includes no instant.
        /// </summary>
        public DateRange(DateTime start, DateTime end)
		{
            m_Start = start;
            m_End = end;
		}


        public static DateTime GetMinDateTime()
        {
            return M_MinDateTime;
        }

        public static DateTime GetMaxDateTime()
        {
            return M_MaxDateTime;
        }

        private DateRange()
        {
            m_bNone = true;
        }


		public override bool Equals(object obj)
		{
			// A non-DateRange argument becomes null through as, and so compares unequal to this
			// instance.
			return this == (obj as DateRange);
		}

		public override int GetHashCode()
		{
			// Equal ranges have equal endpoints and therefore equal hashes; the None flag is not
			// hashed.
			return m_Start.GetHashCode() * m_End.GetHashCode();
		}

		public static bool operator !=(DateRange x, DateRange y)
		{
			return !(x== y);
		}


		public static bool operator ==(DateRange x, DateRange y)
		{
			bool bNeedsFurtherTesting = true;
			// Two nulls are equal and one null is not; fields are compared only when neither side
			// is null.
			bool bRetVal = NullEquality(x, y, ref bNeedsFurtherTesting );
            
            if ( bNeedsFurtherTesting )
				bRetVal = x.m_Start == y.m_Start &&
					      x.m_End == y.m_End &&
                          x.m_bNone == y.m_bNone;

			return bRetVal;
		}


        public bool Includes(DateTime dateTime)
        {
            // Inclusive at both ends, so a range whose start equals its end includes exactly that
            // instant.
            return dateTime >= m_Start && dateTime <= m_End;
        }
        public bool Includes(DateRange currentDateRange)
        {
            return  Includes(currentDateRange.m_Start) && Includes(currentDateRange.m_End);
        }

        /// <summary>
        /// True when the ranges share at least one instant; ranges that only touch at an endpoint
        /// count as overlapping.
        /// </summary>
        public bool Overlaps(DateRange range)
        {

            //										startA		   endA
            //                                      |              |
            //				startB ------------------ |----------------endB
            return (this.m_End >= range.m_Start && this.m_Start <= range.m_End) ||

                    //	startA		 endA
                    //      |           |
                    //				   |--------| startB --------endB
                   (range.m_End >= this.m_Start && range.m_Start <= this.m_End);


        }


        public bool isEqualTo(DateRange dateRange)
        {
            return this == dateRange;
        }
        /// <summary>
        /// Widens this range in place when the two overlap; 1–5 joined with 4–9 becomes 1–9 and
        /// returns true, while 1–5 with 6–9 returns false and stays unchanged.
        /// </summary>
        public bool Join(DateRange range)
        {
            if (this.Overlaps(range))
            {
                if (range.m_Start < m_Start)
                    m_Start = range.m_Start;

                if (range.m_End > m_End)
                    m_End = range.m_End;

                return true;
            }

            return false;

        }
        /// <summary>
        /// Returns a new range from the later start to the earlier end, so 1–5 and 4–9 give 4–5;
        /// disjoint ranges give null.
        /// </summary>
        public DateRange Smallest(DateRange dateRange)
        {
            if (!this.Overlaps(dateRange))
                return null;

            DateRange tr = new DateRange(   (m_Start > dateRange.m_Start) ? m_Start : dateRange.m_Start,
                                            (m_End < dateRange.m_End) ? m_End : dateRange.m_End);
            return tr;
        }



        public static bool NullEquality(object x, object y, ref bool bNeedsFurtherTesting)
		{
			bool bxIsNull = object.ReferenceEquals(x, null);
			bool byIsNull = object.ReferenceEquals(y , null);

			// Set only when neither argument is null, which tells the caller that reading their
			// fields is possible.
			bNeedsFurtherTesting = !bxIsNull && !byIsNull;
			return bxIsNull == byIsNull;
		}

		public override string ToString()
		{
            return this.GetType().Name + "{" + RangeString + "}";
		}

        public string RangeString
        {
            get
            {
                string retVal;
				
                // Endpoints equal to DateTime.MinValue print as blank, so a range with only an end
                // shows as " - " followed by the end.
                if (m_bNone)
                    retVal = M_ResourceManager.GetString("srNone");
                else
                    retVal = (m_Start != DateTime.MinValue ? m_Start.ToString() : "") + " - " +
                                    (m_End != DateTime.MinValue ? m_End.ToString() : "");

                return retVal;
            }
        }

        public string StartString
        {
            get
            {
                string retVal;

                if (m_bNone)
                    retVal = M_ResourceManager.GetString("srNone");
                else                    
                    retVal = (m_Start != DateTime.MinValue ? m_Start.ToString() : "");

                return retVal;
            }
        }

        static DateRange M_None;
        static ResourceManager M_ResourceManager;
        static DateRange()
        {
            // M_None is built before M_MinDateTime is assigned, so its bounds come from the
            // still-default static field; reordering these statements changes the sentinel's
            // bounds.
            M_None = new DateRange();
            M_ResourceManager = new ResourceManager("DalleRex.CommonData.Language", Assembly.GetExecutingAssembly());

            DateTimePicker temp = new DateTimePicker();
            M_MinDateTime = temp.MinDate;
            
            // this will avoid overflows on some days
            M_MinDateTime = M_MinDateTime.AddDays(+1.0);
            M_MaxDateTime = new DateTimePicker().MaxDate.AddDays(-1.0);
        }

        static DateTime M_MinDateTime;
        static DateTime M_MaxDateTime;
    }
}
