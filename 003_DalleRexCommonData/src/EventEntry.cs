using System;
using System.Resources;
using System.ComponentModel;
using System.Xml;

using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	/// <summary>
	/// The base class for an event entry.  This object allows the logger to log all loggers events as well as providing the ability for the event to be
	/// reported in the alarm bar within the system software.
	/// </summary>
	public abstract class EventEntry
	{
        /// <summary>
        /// The type of event.
        /// </summary>
        public EventType EventType;

        /// <summary>
        /// The description of the event that is displayed to the user.  This is a localised string that is translated based on the current culture/language.
        /// </summary>
        protected abstract string GetDescription();

        /// <summary>
        /// The description of the event that is displayed to the user.  This is a localised string that is translated based on the current culture/language.
        /// </summary>
        public string Description
        {
            get
            {
                return this.GetDescription();
            }
        }

		/// <summary>
		/// The time when the event occurred.
		/// </summary>
		public DateTime EventTime = new DateTime();

		/// <summary>
		/// Create a new EventEntry with the default time.
		/// </summary>
        public EventEntry()
            : this(new DateTime())
        {
        }
		/// <summary>
		/// Create a new EventEntry with the supplied time the event occurred.
		/// </summary>
		/// <param name="a_dtEventTime">The time the event.</param>
		public EventEntry(DateTime a_dtEventTime)
		{
			this.EventTime = a_dtEventTime;
		}

        /// <summary>
        /// Output the string representation of the event.
        /// </summary>
        /// <returns>The string representation of the event.</returns>
        public override string ToString()
        {
            return this.EventTime.ToShortDateString()
                + " "
                + this.EventTime.ToLongTimeString()
                + " - "
                + this.Description;
        }

        /// <summary>
        /// Load the information into the event from a configuration xml element
        /// </summary>
        /// <param name="objEventEntryElement">The xml configuration of the event</param>
        /// <returns>A boolean as to whether the event was loaded successfully</returns>
		public virtual bool LoadXMLData(XmlElement objEventEntryElement)
		{
			return true;
		}

        /// <summary>
        /// Save the information about the event to a configuration xml element
        /// </summary>
        /// <param name="objEventEntryElement">The xml configuration of the event</param>
        /// <returns>A boolean as to whether the event was saved to the xml element successfully</returns>
        public virtual bool SaveXMLData(XmlElement objEventEntryElement)
		{
			return true;
		}
	}

    /// <summary>
    /// A base class for events specific to a single channel.  This class manages the tracking of the channel.
    /// </summary>
    public abstract class ChannelEventEntry : EventEntry
    {
		///<summary>
		/// Create a new ChannelEventEntry with no channel and the default time.
		///</summary>
        public ChannelEventEntry()
            : this("", new DateTime())
        {
        }

        private string m_Channel = "";

        /// <summary>
        /// Create a new ChannelEventEntry with the specified channel and time the event occurred
        /// </summary>
        /// <param name="channel">The name of the channel the event occurred on.</param>
        /// <param name="a_dtEventTime">The time the event occurred.</param>
		public ChannelEventEntry(string channel, DateTime a_dtEventTime)
            : base(a_dtEventTime)
        {
            m_Channel = channel;
        }

        /// <summary>
        /// The name of the channel the event occurred on.
        /// </summary>
        public string Channel
        {
            get
            {
                return m_Channel;
            }
            set
            {
                m_Channel = value;
            }
        }

    }


	/// <summary>
	/// An event entry specific to DataLogging.
	/// </summary>
    public class DataLoggingEventEntry : EventEntry
	{
        /// <summary>
        /// Create a new DataLoggingEventEntry
        /// </summary>
        public DataLoggingEventEntry()
        {
        }

		/// <summary>
		/// Create a new DataLoggingEventEntry with the supplied time the event occurred.
		/// </summary>
		/// <param name="a_dtEventTime">The time the event.</param>
		/// <param name="a_eState">The state of the data logging event.</param>
        public DataLoggingEventEntry(DateTime a_dtEventTime, DataLoggingEventState a_eState)
            : base(a_dtEventTime)
        {
            this.EventType = CommonData.EventType.DataLogging;
            this.EventState = a_eState;
        }

        protected override string GetDescription()
        {
            string sDescription = "";
            switch (this.EventState)
            {
                case DataLoggingEventState.BufferFull:
                    sDescription = EventData.resMan.GetString("srBufferFull");
                    break;
                case DataLoggingEventState.BufferOverwrite:
                    sDescription = EventData.resMan.GetString("srBufferOverwrite");
                    break;
                case DataLoggingEventState.AlternateLoggingActivated:
                    sDescription = EventData.resMan.GetString("srAlternateLoggingActivated");
                    break;
                case DataLoggingEventState.AlternateLoggingDeactivated:
                    sDescription = EventData.resMan.GetString("srAlternateLoggingDeactivated");
                    break;
                case DataLoggingEventState.HostPointersInvalid:
                    sDescription = EventData.resMan.GetString("srHostPointersInvalid");
                    break;
            }
            return sDescription;
        }

        public override bool LoadXMLData(XmlElement objEventEntryElement)
        {
            bool bRetVal = base.LoadXMLData(objEventEntryElement);
            this.EventState = (DataLoggingEventState)Enum.Parse(typeof(DataLoggingEventState),
                EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error"));
            return bRetVal;
        }
        public override bool SaveXMLData(XmlElement objEventEntryElement)
        {
            bool bRetVal = base.SaveXMLData(objEventEntryElement);
            objEventEntryElement.SetAttribute("State", this.EventState.ToString());
            return bRetVal;
        }

        public DataLoggingEventState EventState;
	}
}
