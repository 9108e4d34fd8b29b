/*
 * Collects the time ranges where data is missing for one logging function, merging overlapping
 * ranges as they are added. The channel is taken from the last word of the function's name. Stored
 * ranges can be turned into a list of day dates, or into end times of chunks that span ninety-six
 * intervals each, and can be cut down to a scope as a new instance. Two instances are equal when
 * their names match and their ranges match in order.
 */
using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    public class Gaps
    {
        private string m_LoggingFunctionName;
        private TimeSpan m_LoggingInterval;
        private List<DateRange> m_GapPeriods;
        private string m_Channel;
        private LoggingFunctionType m_Type;

        public string LoggingFunctionName { get { return m_LoggingFunctionName; } set { m_LoggingFunctionName = value; } }
        public TimeSpan LoggingInterval { get { return m_LoggingInterval; } set { m_LoggingInterval = value; } }
        public List<DateRange> GapPeriods { get { return m_GapPeriods; } set { m_GapPeriods = value; } }
        public LoggingFunctionType Type { get { return m_Type; } set { m_Type = value; } }
        public string Channel { get { return m_Channel; } set { m_Channel = value; } }

        /// <summary>
        /// Walks each range backwards a day at a time from its end, starting with the most recently
        /// added range, and maps each step to a date; duplicate dates are skipped.
        /// </summary>
        public List<DateTime> GapDates
        {
            get 
            {
                List<DateTime> dates = new List<DateTime>();
                if (m_GapPeriods.Count > 0)
                {
                    List<DateRange> rev = new List<DateRange>(this.GapPeriods);
                    rev.Reverse();
                    foreach (DateRange range in rev)
                    {
                        DateTime d1;
                        for(d1 = range.m_End; d1.Date >= range.m_Start.Date; d1 = d1.AddDays(-1))
                        {
                            // A step that is not before the range start and falls within the first
                            // 15 minutes of a day keeps its own date; any other step maps to the
                            // next day. A range from day 3 10:00 to day 5 05:00 gives day 6, day 5
                            // and day 4.
                            DateTime d2 = ((d1 >= range.m_Start) && (d1.TimeOfDay.TotalMinutes <= 15)) ? d1.Date : d1.Date.AddDays(1);
                            if (!dates.Contains(d2))
                                dates.Add(d2);
                        }
                    }
                }

                return dates;
            }
        }
        /// <summary>
        /// Creates a Gap object which contains an empty list of GapPeriods
        /// </summary>
        public Gaps() 
            : this ("", TimeSpan.FromMinutes(15), new LoggingFunctionType(LoggingFunctionEnum.Flow))
        {
        }
        public Gaps(LoggingFunction selectedLogFun) 
            : this(selectedLogFun.FullDescription, selectedLogFun.DataInterval, selectedLogFun.Type)
        {
        }
        public Gaps(string strLoggingFunctionName, TimeSpan tsInterval, LoggingFunctionType lfType)
        {
            m_LoggingFunctionName = strLoggingFunctionName;
            // A name such as "Flow Channel 2" gives the channel "2"; a null name throws here.
            string[] channelSplit = m_LoggingFunctionName.Split(' ');
            m_Channel = channelSplit[channelSplit.Length - 1];
            m_LoggingInterval = tsInterval;
            m_Type = lfType;
            m_GapPeriods = new List<DateRange>();
        }
        public void AddGap(DateRange drGapRange)
        {
            // Routed through JoinGaps, so a new range that overlaps stored ones takes their place
            // instead of sitting beside them.
            JoinGaps(drGapRange);
        }
        public void AddGap(DateTime dtGapStart, DateTime dtGapEnd)
        {
            AddGap(new DateRange(dtGapStart, dtGapEnd));
        }
        public void AddGap (DateTime dtGapStart, TimeSpan tsInterval)
        {
            // The gap lasts exactly one interval, starting at dtGapStart.
            AddGap(dtGapStart, dtGapStart + tsInterval);
        }
        public bool LogFunctionEquals(Gaps comparedGap)
        {
            return LogFunctionEquals(comparedGap.LoggingFunctionName);
        }
        public bool LogFunctionEquals(string strLoggingFunctionName)
        {
            // Uses an exact, case-sensitive comparison of function names.
            return this.LoggingFunctionName.Equals(strLoggingFunctionName);
        }
        public List<DateTime> SplitToIntervals()
        {
            // Split each range
            List<DateTime> splitDateList = new List<DateTime>();
            List<DateRange> splitRangeList = new List<DateRange>();
            // Each chunk spans 96 logging intervals; with a 15-minute interval, that is one day.
            long delimeters = m_LoggingInterval.Ticks * 96;

            List<DateRange> reverseGapPeriods = new List<DateRange>(GapPeriods);
            reverseGapPeriods.Reverse();

            foreach (DateRange range in reverseGapPeriods)
            {
                // Steps back from the range end one chunk at a time while the step is still after
                // the range start.
                for (DateTime dtStart = range.m_End; dtStart > range.m_Start; dtStart = dtStart.AddTicks(-delimeters))
                {
                    // The chunk runs from one interval after the previous step up to dtStart; with
                    // 15 minutes and dtStart at day 3 00:00, it covers day 2 00:15 to day 3 00:00.
                    DateRange tempRange = new DateRange(dtStart.AddTicks(-delimeters).AddTicks(m_LoggingInterval.Ticks), dtStart);

                    if (!splitRangeList.Contains(tempRange))
                    {
                        List<DateRange> found = RangeOverlaps(splitRangeList, tempRange);

                        // When the chunk overlaps one already kept, the walk jumps to the end of
                        // the first such chunk, and the loop step then moves back one chunk from
                        // there.
                        if (found != null && found.Count > 0)
                        {
                            foreach (DateRange foundRange in found)
                            {
                                dtStart = foundRange.m_End;
                                break;
                            }
                        }
                        else
                        {
                            splitRangeList.Add(tempRange);
                        }
                    }
                }
            }

            // Only chunk end times are returned, each once; a range from day 1 00:00 to day 3
            // 00:00 with 15 minutes yields day 3 00:00 and then day 2 00:00.
            foreach (DateRange splitRange in splitRangeList)
            {
                if (!splitDateList.Contains(splitRange.m_End))
                    splitDateList.Add(splitRange.m_End);
            }
            return splitDateList;
        }
        public Gaps GetGapsInScope(DateRange scope)
        {
            DateRange gapScope;
            List<DateRange> foundScopeGaps = new List<DateRange>();

            foreach (DateRange gap in this.GapPeriods)
            {
                // Ranges for which Smallest returns null are left out of the result.
                gapScope = gap.Smallest(scope);

                if (gapScope != null)
                {
                    foundScopeGaps.Add(gapScope);
                }
            }

            // The copy keeps this object's name, channel, interval and type but holds only the
            // scoped ranges.
            return CopyNewRange(foundScopeGaps);
        }
        private List<DateRange> RangeOverlaps(DateRange drGapRange)
        {
            return RangeOverlaps(GapPeriods, drGapRange);
        }
        private List<DateRange> RangeOverlaps(List<DateRange> ldrToLookIn, DateRange drGapRange)
        {
            List<DateRange> foundRanges = new List<DateRange>();

            foreach (DateRange testRange in ldrToLookIn)
            {
                if (drGapRange.Overlaps(testRange))
                {
                    foundRanges.Add(testRange);
                }
            }
            return foundRanges;
        }
        private void JoinGaps(DateRange drGapRange)
        {
            // The overlaps are collected into a separate list, so removing entries from GapPeriods
            // below does not disturb the loop.
            List<DateRange> lsOverlapingGaps = RangeOverlaps(drGapRange);

            foreach (DateRange overlapPeriod in lsOverlapingGaps)
            {
                // A stored range is removed only when Join reports success. drGapRange itself is
                // then added at the end, so GapPeriods keeps insertion order, not time order.
                if (drGapRange.Join(overlapPeriod))
                {
                    GapPeriods.Remove(overlapPeriod);
                }
            }

            GapPeriods.Add(drGapRange);
        }
        private Gaps CopyNewRange(List<DateRange> newRange)
        {
            // The default constructor's values are overwritten, and GapPeriods becomes the given
            // list itself.
            return new Gaps() {Channel = Channel, GapPeriods = newRange, LoggingFunctionName = LoggingFunctionName, LoggingInterval = LoggingInterval, Type = Type};
        }
        public override bool Equals(object obj)
        {
            // Objects that are not Gaps, including null, are never equal.
            return obj is Gaps ? (this == obj as Gaps) : false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        public static bool operator ==(Gaps firstGapRange, Gaps secondGapRange)
        {
            // Two nulls are equal; one null and one instance are not.
            if ((object)firstGapRange == null || (object)secondGapRange == null)
                return ((object)firstGapRange == null && (object)secondGapRange == null);

            // Ranges are compared position by position, so the same ranges in a different order
            // make the objects unequal.
            if (firstGapRange.LoggingFunctionName.Equals(secondGapRange.LoggingFunctionName) &&
                firstGapRange.GapPeriods.Count == secondGapRange.GapPeriods.Count)
            {
                bool returnSameAllTheWay = true;
                for(int index = 0; index < firstGapRange.GapPeriods.Count; index++)
                {
                    returnSameAllTheWay &= firstGapRange.GapPeriods[index].Equals(secondGapRange.GapPeriods[index]);
                }
                return returnSameAllTheWay;
            }
            return false;
        }
        public static bool operator !=(Gaps firstGapRange, Gaps secondGapRange)
        {
            return !(firstGapRange == secondGapRange);
        }
    }
}
