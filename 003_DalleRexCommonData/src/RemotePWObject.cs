/*
 * A tree node whose data queries all go to an IRemoteCallback, passing the node itself so the
 * callback knows which node is asking. It adds itself to its parent's Children when constructed.
 * It keeps a selected date window whose setters clamp to the base class's DataStart–DataEnd range,
 * and it puts a prefix in front of its long name.
 */
using System;

namespace DalleRex.CommonData
{
    [Serializable]
    public class RemotePWObject : BasePWObject
    {
        IRemoteCallback m_Callback;
        object m_DataSource;

        public RemotePWObject(IRemoteCallback callback,
                                  ObjectType type,
                                  EventDataBlockTypes eventDataType,
                                  string strName, 
                                  RemotePWObject parent, 
                                  object dataSource): 
            this(callback, type, strName, parent, dataSource)
        {
            // Runs after the chained constructor, so the node is already in its parent's Children
            // when this type is set.
            this.m_EventDataBlockType = eventDataType;
        }

        /// <summary>
        /// Stays Unknown unless the constructor taking an event data type is used.
        /// </summary>
        EventDataBlockTypes m_EventDataBlockType = EventDataBlockTypes.Unknown;

        /// <summary>
        /// Until set, the selection covers the 24 hours before the object was created.
        /// </summary>
        DateTime m_SelectedDateStart = DateTime.Now - new TimeSpan(1, 0, 0, 0);
        DateTime m_SelectedDateEnd = DateTime.Now;

        string m_LongNamePrefix = "(R)";

        public RemotePWObject(IRemoteCallback callback, ObjectType type, string strName, RemotePWObject parent, object dataSource)
            : base(type, strName, parent)
        {
            this.m_DataSource = dataSource;
            m_Callback = callback;

            // A null parent makes this node a root; otherwise the node appends itself to the
            // parent's Children.
            if (parent != null)
                parent.Children.Add(this);
        }

        protected override string GetLongName()
        {
            string strName = base.GetLongName();
            // Puts the prefix and a space before the base long name, giving "(R) " plus that name
            // by default.
            return m_LongNamePrefix + " " + strName;
        }
		public object DataSource
		{
			get { return this.m_DataSource; }
            set { m_DataSource = value; }
		}

        public string LongNamePrefix
        {
            get { return m_LongNamePrefix; }
            set { m_LongNamePrefix = value; }
        }
        
        public EventDataBlockTypes EventDataBlockType
        {
            get { return m_EventDataBlockType; }
        }

        public object Data(DataTypes dataType)
        {
            // Needs a non-null callback; the result is whatever its GetData returns for this node.
            return m_Callback.GetData(this, dataType);
        }

        public System.Collections.ArrayList DataCollection(DataTypes dataType)
        {
            return m_Callback.GetDataCollection(this, dataType);
        }

        public bool ContainsData(DataTypes type)
        {
            return m_Callback.ContainsData(this, type);
        }

        public override DateTime SelectedDataStart
        {
            get
            {
                return m_SelectedDateStart;
            }
            set
            {
                // A value outside DataStart–DataEnd resets the start to DataStart and not to the
                // nearer bound, so a start later than DataEnd also becomes DataStart.
                if (value < DataStart || value > DataEnd)
                    m_SelectedDateStart = DataStart;
                else
                    m_SelectedDateStart = value;
            }
        }

        public override DateTime SelectedDataEnd
        {
            get
            {
                return m_SelectedDateEnd;
            }
            set
            {
                // An out-of-range value resets the end to DataEnd, even when the value lies before
                // DataStart.
                if (value < DataStart || value > DataEnd)
                    m_SelectedDateEnd = DataEnd;
                else
                    m_SelectedDateEnd = value;
            }
        }
    }
}
