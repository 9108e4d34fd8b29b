using System;
using System.Xml;
using System.Resources;

namespace DalleRex.CommonData
{
	public class NoiseEventEntry : EventEntry
	{

		// public members
		public Int16 LeakageConfidenceFactor;
		public Int16 CriticalNoiseValue;
		public char Alarm = Convert.ToChar("-");

		//Default constructor required since this class is serializable
		public NoiseEventEntry()
		{
		}
		public NoiseEventEntry(DateTime a_dtEventTime, Int16 a_shtLeakageConfidenceFactor, 
			Int16 a_shtCriticalNoiseValue, char a_charAlarm)
			:base (a_dtEventTime)
		{
			EventType = EventType.Noise;
			LeakageConfidenceFactor = a_shtLeakageConfidenceFactor;
			CriticalNoiseValue = a_shtCriticalNoiseValue;
			Alarm =a_charAlarm ;
		}


		/// <summary>
		/// Gets a textual description of the event
		/// </summary>
		protected override string GetDescription()
		{
			string strDescr = EventData.resMan.GetString("srNoise");
			return strDescr;
		}


		/// <summary>
		/// Loads the XML Data
		/// </summary>
		/// <param name="objEventEntryElement"></param>
		/// <returns></returns>
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{
			bool bLoaded = base.LoadXMLData(objEventEntryElement);

			// load the noise specific data
		
			LeakageConfidenceFactor = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "LeakageConfidenceFactor", "Error"));
			CriticalNoiseValue = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "CriticalNoiseValue", "Error"));
			Alarm = Convert.ToChar(EventData.GetXMLAttributeValue(objEventEntryElement, "Alarm", "Error"));

			return bLoaded;
		}


		/// <summary>
		/// Saves XML Data
		/// </summary>
		/// <param name="objEventEntryElement"></param>
		/// <returns></returns>
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bSaved = base.SaveXMLData(objEventEntryElement);

			// save the noise specific data
			
			objEventEntryElement.SetAttribute("LeakageConfidenceFactor",LeakageConfidenceFactor.ToString());
			objEventEntryElement.SetAttribute("CriticalNoiseValue",CriticalNoiseValue.ToString());
			objEventEntryElement.SetAttribute("Alarm",Alarm.ToString());

			return bSaved;
		}
	}
}
