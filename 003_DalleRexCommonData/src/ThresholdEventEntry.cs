using System;
using System.Xml;
using System.Resources;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Implementation class for a threshold event
	/// </summary>
	public class ThresholdEventEntry : ChannelEventEntry
	{

		// public members
		public ThresholdEventState EventState;
		public double  Value;

		//Default constructor required since this class is serializable
		public ThresholdEventEntry()
		{
		}
		
		/// <summary>
		/// Class Constructor
		/// </summary>
		/// <param name="a_dtEventTime">Event Time</param>
		/// <param name="a_eState">Event State</param>
		/// <param name="a_strChannel">Channel</param>
		/// <param name="a_dValue">Value</param>
		/// <param name="a_dThresholdValue">Threshold Value</param>
		/// <param name="a_bAlarmed">Alarmed flag</param>
		public ThresholdEventEntry(DateTime a_dtEventTime,ThresholdEventState a_eState,string a_strChannel,
			double a_dValue, double a_dThresholdValue, bool a_bAlarmed)
			:base (a_strChannel, a_dtEventTime)
		{
			EventType = EventType.Threshold;
			EventState = a_eState;
			Channel = a_strChannel;
			Value = a_dValue;
			ThresholdValue = a_dThresholdValue;
			Alarmed = a_bAlarmed;

		}

		public double ThresholdValue;
		public bool Alarmed;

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
				case ThresholdEventState.BelowLowThreshold : 
					strDescr = EventData.resMan.GetString("srBelowLowThreshold");
					break;

				case ThresholdEventState.OK : 
					strDescr = EventData.resMan.GetString("srOK");
					break;

				case ThresholdEventState.AboveHighThreshold	: 
					strDescr = EventData.resMan.GetString("srAboveHighThreshold");
					break;
			}

			if (Alarmed)
			{
				strDescr += String.Format(" ({0})", EventData.resMan.GetString("srAlarm"));
			}

			return strDescr;
		}


		/// <summary>
		/// Load the derived class specific data
		/// </summary>
		/// <param name="objEventEntryElement"></param>
		/// <returns></returns>
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{
			bool bLoaded = base.LoadXMLData(objEventEntryElement);

			// load the threshold specific data
			EventState = (ThresholdEventState)Enum.Parse(typeof(ThresholdEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error"));
			Channel = EventData.GetXMLAttributeValue(objEventEntryElement, "Channel", "Error");
			Value = Convert.ToDouble(EventData.GetXMLAttributeValue(objEventEntryElement, "Value", "Error"));
			ThresholdValue = Convert.ToDouble(EventData.GetXMLAttributeValue(objEventEntryElement, "ThresholdValue", "Error"));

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

			// save the threshold specific data
			objEventEntryElement.SetAttribute("State",EventState.ToString());
			objEventEntryElement.SetAttribute("Channel",Channel);
			objEventEntryElement.SetAttribute("Value",Value.ToString());
			objEventEntryElement.SetAttribute("ThresholdValue",ThresholdValue.ToString());

            if (Alarmed)
            {
                objEventEntryElement.SetAttribute("Alarmed", Alarmed.ToString());
            }

			return bSaved;
		}

	}
}
