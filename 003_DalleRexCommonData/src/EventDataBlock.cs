/*
 * Holds one block of event entries of a given block type, together with a lazily created string
 * dictionary of extra parameters. AddEvent filters duplicates before they reach the entry list,
 * and GetLastReadBack scans that list from its end. Parse maps a type name to a block type by
 * matching localised resource strings from EventData.resMan. TypeDescription uses the same strings
 * to show the type.
 */
using System;
using System.Collections;
using System.Collections.Specialized;

namespace DalleRex.CommonData
{
    public class EventDataBlock
    {
        /// <summary>
        /// Stays null until the ExtraParameters getter first runs, so a block that never uses
        /// parameters never allocates a dictionary.
        /// </summary>
        private StringDictionary m_ExtraParameters;

        public ArrayList EventDataEntries
        {
            get { return m_arEventDataEntries; }
            set { m_arEventDataEntries = value; }
        }

        public EventDataBlockTypes Type;
        public StringDictionary ExtraParameters
        {
            get
            {
                if (m_ExtraParameters == null)
                {
                    m_ExtraParameters = new StringDictionary();
                }
                return this.m_ExtraParameters;
            }
        }

        /// <summary>
        /// Returns a localised description of the Type 
        /// </summary>
        public string TypeDescription
        {
            get
            {
                // Any type other than the three listed falls back to the enum name, for example
                // Generic.
                string strDescription = Type.ToString();
                switch (Type)
                {
                    case EventDataBlockTypes.RainGauge:
                        strDescription = EventData.resMan.GetString("srRainGauge");
                        break;
                    case EventDataBlockTypes.Pump:
                        strDescription = EventData.resMan.GetString("srPump");
                        break;
                    case EventDataBlockTypes.Overflow:
                        strDescription = EventData.resMan.GetString("srOverflow");
                        break;
                }
                return strDescription;
            }
        }

        public EventDataBlock(EventDataBlockTypes eEventDataBlockType) : this(null, eEventDataBlockType)
        {
        }

        /// <summary>
        /// A null list is replaced with a new empty ArrayList, so EventDataEntries is non-null
        /// right after construction.
        /// </summary>
        public EventDataBlock(ArrayList a_arEventDataEntries, EventDataBlockTypes eEventDataBlockType)
        {
            this.m_arEventDataEntries = a_arEventDataEntries;
            if (this.m_arEventDataEntries == null)
            {
                this.m_arEventDataEntries = new ArrayList();
            }
            this.Type = eEventDataBlockType;
        }
        /// <summary>
        /// This initializer runs before the constructor body, which then replaces the value with
        /// the passed list or another new list.
        /// </summary>
        private ArrayList m_arEventDataEntries = new ArrayList();

        /// <summary>
        /// Adds an Event to the EventsDataEntries - avoids duplicates
        /// </summary>
        /// <param name="ent"></param>
        public void AddEvent(EventEntry ent)
        {
            bool bDuplicate = false;
            // Linear scan, so each add costs time in proportion to the number of entries already
            // held.
            foreach (EventEntry entLoop in this.EventDataEntries)
            {
                // An entry counts as a duplicate if it is the same object, or if its time, type
                // and description all equal those of an entry already held.
                if (ReferenceEquals(entLoop,ent) || (entLoop.EventTime == ent.EventTime && entLoop.EventType == ent.EventType && entLoop.Description == ent.Description))
                {
                    bDuplicate = true;
                    break;
                }
            }
            if (!bDuplicate)
            {
                this.EventDataEntries.Add(ent);
            }
        }

        public void AddParameter(string name, string val)
        {
            // The indexer overwrites any value already stored under the key. StringDictionary keys
            // are case-insensitive, so "Rate" and "rate" share one slot.
            this.ExtraParameters[name] = val;
        }

        /// <summary>
        /// Adds parameters to ExtraParameters Collection - does not add if reference are the same - i.e. when both parameters are
        /// the ExtraParameters collection - `EventData data; data.EventDataBlocks[0].AddParameters(data.EventDataBlocks[0].ExtraParameters);`
        /// </summary>
        /// <param name="parameters"></param>
        public void AddParameters(StringDictionary parameters)
        {
            try
            {
                if (parameters == null)
                {
                    return;
                }
                // Copying a dictionary into itself would write to it while it is being enumerated.
                // This check returns early for that case.
                if (ReferenceEquals(parameters, this.ExtraParameters))
                {
                    return;
                }
                foreach (object entry in parameters)
                {
                    if (entry is System.Collections.DictionaryEntry)
                    {
                        System.Collections.DictionaryEntry kvPair = (System.Collections.DictionaryEntry)entry;
                        // Entries with a null value are skipped, so they never overwrite an
                        // existing value.
                        if (kvPair.Value != null)
                        {
                            this.AddParameter(kvPair.Key.ToString(), kvPair.Value.ToString());
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets last LPR Read back record if there is one
        /// </summary>
        /// <returns></returns>
        public SystemEventEntry GetLastReadBack()
        {
            SystemEventEntry evt = null;
            // Walks backwards so that the most recently added LoggerReadBack entry is returned.
            // Returns null if there is none.
            for (int i = this.m_arEventDataEntries.Count - 1; i >= 0; i--)
            {
                if (this.m_arEventDataEntries[i] is SystemEventEntry && ((SystemEventEntry)this.m_arEventDataEntries[i]).EventState == SystemEventState.LoggerReadBack)
                {
                    evt = (SystemEventEntry)this.m_arEventDataEntries[i];
                    break;
                }
            }
            return evt;
        }

        public static EventDataBlockTypes Parse(string a_strEventDataBlockType)
        {
            // The name is prefixed with "sr" to form a resource key. If that lookup gives an empty
            // string, spaces are removed and the lookup is tried again, so "Rain Gauge" becomes
            // "srRainGauge".
            string strString = EventData.resMan.GetString(string.Format("{0}{1}", "sr", a_strEventDataBlockType));
            if (strString.Length == 0)
            {
                a_strEventDataBlockType = a_strEventDataBlockType.Replace(" ", "");
                strString = EventData.resMan.GetString(string.Format("{0}{1}", "sr", a_strEventDataBlockType));
            }

            EventDataBlockTypes enEventDataBlockType = EventDataBlockTypes.Generic;
            // Only check three - generic is generic and therefore if we get here us generic otherwise these are the special types
            string[] arTypeStrings = { EventData.resMan.GetString("srRainGauge"), EventData.resMan.GetString("srPump"), EventData.resMan.GetString("srOverflow") };

            for (int i = 0; i < arTypeStrings.Length; i++)
            {
                if (strString.ToUpper() == arTypeStrings[i].ToUpper())
                {
                    // Relies on the enum values following this array order plus one: a match at
                    // index 0 gives value 1, and "Pump" matching at index 1 gives value 2. If
                    // nothing matches, the result stays Generic.
                    enEventDataBlockType = (EventDataBlockTypes)(i + 1);
                }
            }


            return enEventDataBlockType;
        }
    }
}
