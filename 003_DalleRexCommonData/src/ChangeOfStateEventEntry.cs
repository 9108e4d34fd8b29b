using System;
using System.Xml;
using System.Resources;

namespace DalleRex.CommonData
{

	public class ChangeOfStateEventEntry : ChannelEventEntry
	{

		// public members
		/// <summary>
		/// Event state
		/// </summary>
		public ChangeOfStateEventState EventState;

		//Default constructor required since this class is serializable
		public ChangeOfStateEventEntry()
		{
		}

		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="a_dtEventTime">Event Time</param>
		/// <param name="a_eState">Event State</param>
		/// <param name="a_strChannel">Channel</param>
		/// <param name="a_bAlarmed">Alarmed flag</param>
		public ChangeOfStateEventEntry(DateTime a_dtEventTime,ChangeOfStateEventState a_eState, string a_strChannel, bool a_bAlarmed)
			:base (a_strChannel, a_dtEventTime)
		{
			EventType = EventType.ChangeOfState;
			EventState = a_eState;
			Channel = a_strChannel;
			Alarmed = a_bAlarmed;
		}

		/// <summary>
		/// Alarmed flag
		/// </summary>
		public bool Alarmed;

		/// <summary>
		/// Gets a textual description of the event channel
		/// </summary>
		public string ChannelDescription
		{
			get 
			{
				// We have to access an external resources class
				// where the text is held.
				string strType = "";

				switch (m_Type)
				{
					case EventDataBlockTypes.RainGauge:
						strType = EventData.resMan.GetString("srRainfall");
						break;

					case EventDataBlockTypes.Pump:
						strType = EventData.resMan.GetString("srPump");
						break;

					case EventDataBlockTypes.Overflow:
						strType = EventData.resMan.GetString("srOverflow");
						break;
				}

				return String.Format("{0} {1}", strType, Channel);
			}
		}

		/// <summary>
		/// Gets a textual description of the event
		/// </summary>
		protected override string GetDescription()
		{
			string strDescr = "";
			// We have to access an external resources class
			// where the text is held.
			switch(EventState)
			{
				case ChangeOfStateEventState.ZeroLowLevel : 
					strDescr = EventData.resMan.GetString("srZeroLowLevel");
					break;

				case ChangeOfStateEventState.OneHighLevel:
					strDescr = EventData.resMan.GetString("srOneHighLevel");
					break;
			}

			return strDescr;
		}

		private EventDataBlockTypes m_Type = EventDataBlockTypes.Unknown;
		/// <summary>
		/// Data Block Type Property
		/// </summary>
		public EventDataBlockTypes DataBlockType
		{
			get
			{
				return m_Type;
			}
			set
			{
				m_Type = value;
			}
		}

		/// <summary>
		/// Load the derived class specific data
		/// </summary>
		/// <param name="objEventEntryElement"></param>
		/// <returns></returns>
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{
			bool bLoaded = base.LoadXMLData(objEventEntryElement);

			// load the change of state specific data
			EventState = (ChangeOfStateEventState)Enum.Parse(typeof(ChangeOfStateEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error"));
			Channel = EventData.GetXMLAttributeValue(objEventEntryElement, "Channel", "Error");
            if (objEventEntryElement.HasAttribute("Alarmed"))
            {
                Alarmed = bool.Parse(EventData.GetXMLAttributeValue(objEventEntryElement, "Alarmed", ""));
            }
            else
            {
                Alarmed = false;
            }

			return bLoaded;
		}


		/// <summary>
		/// Save the derived class specific data
		/// </summary>
		/// <param name="objEventEntryElement"></param>
		/// <returns></returns>
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bSaved = base.SaveXMLData(objEventEntryElement);

			// save the change of state specific data
			objEventEntryElement.SetAttribute("State",EventState.ToString());
			objEventEntryElement.SetAttribute("Channel",Channel);
            if (Alarmed)
            {
                objEventEntryElement.SetAttribute("Alarmed", Alarmed.ToString());
            }

			return bSaved;
		}

	}
}
