/*
 * Holds one site's report as an array of dated readings together with the site's battery, signal
 * and report-time status, in a form the XmlSerializer can write and read. The outer class wraps a
 * SiteWrapper, which owns the reading array. Update merges a newer report into that array by
 * calendar day and keeps it sorted by reading time. The comment lookups and StartDate then scan
 * the same array, so DataReportResults must be non-null before any of them run.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace DalleRex.PhocusSMS.BusinessObjects
{
    [Serializable()]
    public class DataReportResponseData : DalleRex.CommonData.MultiTransducerResponseData, CommonData.ISaveableData
    {
        public string FullDescription
        {
            get
            {
                // Version 1 objects build the text from the site's report date as "Data Report "
                // followed by day, month and two-digit year; any other version returns the stored
                // text, which is "Data Report" until set.
                if (this.FileVersion == 1)
                    return "Data Report " + Site.ReportDateTime.ToString("dd-MM-yy");
                else
                    return m_Description;
            }
            set
            {
                m_Description = value;
            }
        }

        private string m_Description = "Data Report";

        [XmlAttribute]
        public string SiteName
        {
            // Reads and writes straight through to the wrapped site's ID, so m_objSite must exist;
            // both constructors create one.
            get { return m_objSite.ID; }
            set { m_objSite.ID = value; }
        }

        public Type Type
        {
            // Returns the runtime type, so a subclass instance reports the subclass and not this
            // class.
            get { return this.GetType(); }
        } 

        [XmlAttribute]
        public int FileVersion = 2;

        private SiteWrapper m_objSite;
        public SiteWrapper Site
        {
            get { return m_objSite; }
            set { m_objSite = value; }
        }
        /// <summary>
        /// Starts with an empty SiteWrapper whose reading array stays null until something assigns
        /// it.
        /// </summary>
        public DataReportResponseData(){ this.m_objSite = new SiteWrapper(); }
        public DataReportResponseData(
            string a_strSiteName,
            string strLoggerTelephoneNumber,
            SiteWrapper.DataReportResult[] objDataReportResults,
            System.DateTime dtReportDateTime,
            string strBatteryVoltage,
            bool bBatteryAlarmed,
            int iSignalStrength)
        {
            m_objSite = new SiteWrapper(a_strSiteName,
                                                     strLoggerTelephoneNumber,
                                                     objDataReportResults,
                                                     dtReportDateTime,
                                                     strBatteryVoltage,
                                                     bBatteryAlarmed,
                                                     iSignalStrength);
        }

        /// <summary>
        /// Existing readings are always kept; an incoming reading is added only if no reading
        /// already in the list falls on the same calendar day. Because the list grows during the
        /// loop, the first incoming reading for a day also beats later ones. Example: existing
        /// readings on days 1 and 3 plus incoming ones on days 2 and 3 give days 1, 2 and 3, and
        /// day 3 keeps the existing reading and its comment.
        /// </summary>
        public void Update(DataReportResponseData drUpdate)
        {
            ArrayList arrUpdated = new ArrayList();

            foreach (SiteWrapper.DataReportResult drResult in Site.DataReportResults)
                arrUpdated.Add(drResult);

            bool addIt = true;
            foreach (SiteWrapper.DataReportResult drResult in drUpdate.Site.DataReportResults)
            {
                foreach (SiteWrapper.DataReportResult drCurrentResult in arrUpdated)
                    if (drCurrentResult.ReadingDate.Date == drResult.ReadingDate.Date)
                    {
                        addIt = false;
                        break;
                    }

                if (addIt)
                    arrUpdated.Add(drResult);

                // Reset after each incoming reading so that one match does not block the readings
                // that follow.
                addIt = true;
            }

            // ArrayList.Sort uses DataReportResult.CompareTo, giving ascending ReadingDate order.
            arrUpdated.Sort();

            // A new array is sized from the merged list and filled in sorted order, replacing the
            // old array.
            Site.DataReportResults = new SiteWrapper.DataReportResult[arrUpdated.Count];
            
            int count = 0;
            foreach (SiteWrapper.DataReportResult drResult in arrUpdated)
            {
                Site.DataReportResults[count] = drResult;
                count++;
            }

            // Only the status fields come from the update; this site's ID and
            // LoggerTelephoneNumber stay as they were.
            Site.ReportDateTime = drUpdate.Site.ReportDateTime;
            Site.BatteryVoltage = drUpdate.Site.BatteryVoltage;
            Site.BatteryAlarmed = drUpdate.Site.BatteryAlarmed;
            Site.SignalStrength = drUpdate.Site.SignalStrength;
       }
       /// <summary>
       /// Compares calendar days only, ignoring time of day, and returns the comment of the first
       /// match or an empty string when none matches.
       /// </summary>
       public string GetCNVComment(DateTime date)
       {
            foreach (SiteWrapper.DataReportResult drResult in Site.DataReportResults)
                if (drResult.ReadingDate.Date == date.Date)
                    return drResult.Comment;

            return "";
       }

       /// <summary>
       /// Sets the comment on every reading that falls on that calendar day; with no match nothing
       /// changes.
       /// </summary>
       public void SetCNVComment(DateTime date, string comment)
       {
           foreach (SiteWrapper.DataReportResult drResult in Site.DataReportResults)
               if (drResult.ReadingDate.Date == date.Date)
                   drResult.Comment = comment;
       }

        public DateTime StartDate
        {
            get 
            {
                // An empty array gives a DateTime of zero ticks; otherwise every reading is
                // scanned for the earliest, without relying on the array being sorted.
                if (this.Site.DataReportResults.Length == 0)
                    return new DateTime(0);

                DateTime startTime = this.Site.DataReportResults[0].ReadingDate;

                foreach (SiteWrapper.DataReportResult dataReport in this.Site.DataReportResults)
                    if (dataReport.ReadingDate < startTime)
                        startTime = dataReport.ReadingDate;
                return startTime;
            }
        }

        /// <summary>
        /// Site fields that serialize as XML attributes, with the readings written as repeated
        /// elements.
        /// </summary>
        public class SiteWrapper
        {
            /// <summary>
            /// XmlSerializer ignores private fields, so the name reaches XML only through the
            /// public ID property.
            /// </summary>
            [NonSerialized]
            string m_strSiteName = "";

            [XmlAttribute]
            public string ID
            {
                get { return m_strSiteName; }

                set { m_strSiteName = value; }
            }

            [XmlAttribute]
            public string LoggerTelephoneNumber = "";

            public SiteWrapper(){}
            public SiteWrapper(
                string a_strSiteName,
                string strLoggerTelephoneNumber,
                DataReportResult[] objDataReportResults,
                System.DateTime dtReportDateTime,
                string strBatteryVoltage,
                bool bBatteryAlarmed,
                int iSignalStrength)
            {
                m_strSiteName = a_strSiteName;
                LoggerTelephoneNumber = strLoggerTelephoneNumber;
                // Stores the caller's array reference, so later changes to that array show up
                // here.
                DataReportResults = objDataReportResults;
                ReportDateTime = dtReportDateTime;
                BatteryVoltage = strBatteryVoltage;
                BatteryAlarmed = bBatteryAlarmed;
                SignalStrength = iSignalStrength;
            }

            [XmlAttribute]
            public System.DateTime ReportDateTime = new DateTime();

            [XmlAttribute]
            public string BatteryVoltage = "";

            [XmlAttribute]
            public bool BatteryAlarmed;

            [XmlAttribute]
            public int SignalStrength;

            [XmlElement]
            public DataReportResult[] DataReportResults;

            /// <summary>
            /// One day's reading; IComparable is what lets ArrayList.Sort in Update order readings
            /// by ReadingDate.
            /// </summary>
            public class DataReportResult: IComparable
            {
                /// <summary>
                /// -1 marks PK, CP and MX as not yet set; each setter accepts a value only while
                /// its field is still -1.
                /// </summary>
                int m_PK = -1;
                int m_CP = -1;
                int m_MX = -1;


                public DataReportResult(){}
                public DataReportResult(
                    System.DateTime dtReadingDate,
                    byte bytCNV,
                    byte bytLCF,
                    bool bAlarmed)
                {
                    ReadingDate = dtReadingDate;
                    CNV = bytCNV;
                    LCF = bytLCF;
                    Alarmed = bAlarmed;
                }

                [XmlAttribute]
                public System.DateTime ReadingDate = new DateTime();

                [XmlAttribute]
                public byte CNV;

                [XmlAttribute]
                public byte LCF;

                [XmlAttribute]
                public bool Alarmed = false;

                [XmlAttribute]
                public int PK
                {
                    get { return m_PK; }
                    // Write-once: setting 5 and then 7 leaves 5, while setting -1 leaves the field
                    // unset so a later value still takes.
                    set 
                    {
                        if (m_PK == -1)
                            m_PK = value;
                    }
                }

                [XmlAttribute]
                public int CP
                {
                    get { return m_CP; }
                    set 
                    {
                        if (m_CP == -1)
                            m_CP = value;
                    }
                }

                [XmlAttribute]
                public int MX
                {
                    get { return m_MX;  }
                    set
                    {
                        if (m_MX == -1)
                            m_MX = value;
                    }
                }

                [XmlAttribute]
                public string Comment = "";


                #region CompareTo
                /// <summary>
                /// Orders two readings the same way CompareTo does, earlier ReadingDate first; both
                /// arguments must be DataReportResult or the casts throw.
                /// </summary>
                public int Compare(object x, object y)
                {
                    return ((DataReportResult)x).ReadingDate.CompareTo(((DataReportResult)y).ReadingDate);
                }

                /// <summary>
                /// Negative when this reading is earlier than objCompare, zero for the same
                /// instant, positive when later.
                /// </summary>
                public int CompareTo(object objCompare)
                {
                    return ReadingDate.CompareTo(((DataReportResult)(objCompare)).ReadingDate);
                }

                #endregion
            }
        }
    }

}
