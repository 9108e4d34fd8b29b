/*
 * Holds a noise logger alarm: identifying text, leakage and noise readings, battery and signal
 * values, and three sets of per-epoch noise statistics, each a PhocusAlarmEpoch. An entry is
 * filled either by the full constructor, which copies element i of six parallel arrays into
 * Epochs[i], or by LoadXMLData from an XML element. SaveXMLData writes the single-valued fields as
 * attributes and each epoch as a child element Epoch1 to Epoch3, which LoadXMLData reads back, so
 * the names used in the two methods must stay in step. Both methods handle the base class data
 * first.
 */
using System;
using System.Xml;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Container for one epoch's six statistics; all start at zero, and a new entry keeps zeros in
	/// any epoch that neither the constructor nor an Epoch element fills.
	/// </summary>
	public class PhocusAlarmEpoch
	{
		public Int16 PeakNoiseValue;
		public Int16 CountsInFirst3Bins;
		public Int16 CountsInFirst4Bins;
		/// <summary>
		/// Saved and loaded under the attribute name CountsBetweenCritAndNoise, not under this
		/// field name.
		/// </summary>
		public Int16 CountsBetweenCNVandPeak;
		public Int16 MaxdBLevel;
		public Int16 CNV;
	}

	/// <summary>
	/// Event entry for a noise logger alarm.
	/// </summary>
	public class PhocusAlarmEventEntry : EventEntry
	{
		public string LoggerNumber = "";
		public string AlarmType = "";
	  
		public Int16 LeakageConfidenceFactor;
		public Int16 CriticalNoiseValue;
		public string LocationInformation = "";
		public string BatteryVoltage = "";
		public string Comment = "";

		public Int16 SignalStrength;

		/// <summary>
		/// Three epochs are created up front, so the constructor can set fields on existing objects
		/// and LoadXMLData can leave an epoch as it is when its Epoch element is absent;
		/// SaveXMLData reads indexes 0 to 2 directly.
		/// </summary>
		public PhocusAlarmEpoch[] Epochs = new PhocusAlarmEpoch[] { new PhocusAlarmEpoch(), new PhocusAlarmEpoch(), new PhocusAlarmEpoch() };
		
		public PhocusAlarmEventEntry()
		{
			
		}

		/// <summary>
		/// Each of the six arrays is read at indexes 0, 1 and 2 only, so each needs at least three
		/// elements or an IndexOutOfRangeException is thrown; extra elements are ignored. Example:
		/// PeakNoiseValue {40, 55, 61} gives Epochs[0].PeakNoiseValue 40, Epochs[1].PeakNoiseValue
		/// 55 and Epochs[2].PeakNoiseValue 61. CountsBetweenCritandPeak fills
		/// CountsBetweenCNVandPeak.
		/// </summary>
		public PhocusAlarmEventEntry(DateTime dtEventTime, string strLoggerNumber, string strAlarmType,
			Int16 shtLeakageConfidenceFactor, Int16 shtCriticalNoiseValue, 
			string strLocationInformation, string strBatteryVoltage, Int16 sSignalStrength,
			Int16[] PeakNoiseValue, Int16[] CountsInFirst3Bins, Int16[] CountsInFirst4Bins, Int16[] CountsBetweenCritandPeak, 
			Int16[] MaxdBLevel, Int16 [] CNV)
			:base (dtEventTime)
		{
			// Only this constructor sets the event type; the parameterless one does not assign it
			// here.
			EventType = EventType.Alarm;
			LoggerNumber = strLoggerNumber;
			AlarmType = strAlarmType;
			LeakageConfidenceFactor = shtLeakageConfidenceFactor;
			CriticalNoiseValue = shtCriticalNoiseValue;
			LocationInformation = strLocationInformation;
			BatteryVoltage = strBatteryVoltage;
			SignalStrength = sSignalStrength;
			

			Epochs[0].CNV = CNV[0];
			Epochs[0].CountsBetweenCNVandPeak = CountsBetweenCritandPeak[0];
			Epochs[0].CountsInFirst3Bins = CountsInFirst3Bins[0];
			Epochs[0].CountsInFirst4Bins = CountsInFirst4Bins[0];
			Epochs[0].MaxdBLevel = MaxdBLevel[0];
			Epochs[0].PeakNoiseValue = PeakNoiseValue[0];

			Epochs[1].CNV = CNV[1];
			Epochs[1].CountsBetweenCNVandPeak = CountsBetweenCritandPeak[1];
			Epochs[1].CountsInFirst3Bins = CountsInFirst3Bins[1];
			Epochs[1].CountsInFirst4Bins = CountsInFirst4Bins[1];
			Epochs[1].MaxdBLevel = MaxdBLevel[1];
			Epochs[1].PeakNoiseValue = PeakNoiseValue[1];

			Epochs[2].CNV = CNV[2];
			Epochs[2].CountsBetweenCNVandPeak = CountsBetweenCritandPeak[2];
			Epochs[2].CountsInFirst3Bins = CountsInFirst3Bins[2];
			Epochs[2].CountsInFirst4Bins = CountsInFirst4Bins[2];
			Epochs[2].MaxdBLevel = MaxdBLevel[2];
			Epochs[2].PeakNoiseValue = PeakNoiseValue[2];
		}

		/// <summary>
		/// Gets a textual description of the event
		/// </summary>
		protected override string GetDescription()
		{
			// Built from the fields with fixed wording rather than from the resource strings;
			// Comment and the epoch statistics are not included.
			string strDescr = string.Format("Logger: {0}: {1}. LCF={2}, CNV={3}, Battery Voltage={4}, Location={5}, Signal Strength={6}",LoggerNumber, AlarmType, LeakageConfidenceFactor, CriticalNoiseValue,
				BatteryVoltage, LocationInformation, SignalStrength);		
			return strDescr;
		}

		/// <summary>
		/// Loads the XML Data
		/// </summary>
		/// <param name="objEventEntryElement">The XML element for the Event</param>
		/// <returns></returns>
		public override bool LoadXMLData(XmlElement objEventEntryElement)
		{
			// bLoaded is the base call's result alone, and the method returns it unchanged;
			// failures in the alarm fields below show up as exceptions, not as a false return.
			bool bLoaded = base.LoadXMLData(objEventEntryElement);

			// load the Phocus alarm specific data
			LoggerNumber = EventData.GetXMLAttributeValue(objEventEntryElement, "LoggerNumber", "Error");
			AlarmType = EventData.GetXMLAttributeValue(objEventEntryElement, "AlarmType", "Error");
		
			// Convert.ToInt16 throws FormatException on text that is not a whole number, such as
			// the fallback Error, and OverflowException outside -32768 to 32767.
			LeakageConfidenceFactor = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "LeakageConfidenceFactor", "Error"));
			CriticalNoiseValue = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "CriticalNoiseValue", "Error"));
			LocationInformation = EventData.GetXMLAttributeValue(objEventEntryElement, "LocationInformation", "Error");
			BatteryVoltage = EventData.GetXMLAttributeValue(objEventEntryElement, "BatteryVoltage", "Error");

			// Comment is optional, with an empty fallback instead of Error.
			Comment = EventData.GetXMLAttributeValue(objEventEntryElement, "Comment", "");

			// SignalStrength is optional on load; when absent the field keeps its current value, 0
			// on a new entry. SaveXMLData always writes it.
			if (objEventEntryElement.HasAttribute("SignalStrength"))
			{
				SignalStrength = Convert.ToInt16(EventData.GetXMLAttributeValue(objEventEntryElement, "SignalStrength", "Error"));
			}

			// Load Epoch Data
			// Load Epoch 1 data
			// Retrieve epoch 1 element
			XmlElement xmlElement1Epoch1 = (XmlElement)objEventEntryElement.GetElementsByTagName("Epoch1")[0];
			// GetElementsByTagName searches all descendants and its indexer returns null past the
			// end, so a missing Epoch1 leaves Epochs[0] unchanged; with several Epoch1 elements,
			// the first in document order is used.
			if (xmlElement1Epoch1 != null)
			{
				// Replaced rather than updated, so a reference taken earlier to the old epoch
				// object does not see the loaded values.
				Epochs[0] = new PhocusAlarmEpoch();
				// GetAttribute returns an empty string for a missing attribute and Convert.ToInt16
				// throws FormatException on it, so an Epoch element present must carry all six
				// attributes.
				Epochs[0].CNV = Convert.ToInt16(xmlElement1Epoch1.GetAttribute("CNV"));
				// The XML name CountsBetweenCritAndNoise maps to CountsBetweenCNVandPeak, as in
				// SaveXMLData.
				Epochs[0].CountsBetweenCNVandPeak = Convert.ToInt16(xmlElement1Epoch1.GetAttribute("CountsBetweenCritAndNoise"));
				Epochs[0].CountsInFirst3Bins = Convert.ToInt16(xmlElement1Epoch1.GetAttribute("CountsInFirst3Bins"));
				Epochs[0].CountsInFirst4Bins = Convert.ToInt16(xmlElement1Epoch1.GetAttribute("CountsInFirst4Bins"));
				Epochs[0].MaxdBLevel = Convert.ToInt16(xmlElement1Epoch1.GetAttribute("MaxdBLevel"));
				Epochs[0].PeakNoiseValue = Convert.ToInt16(xmlElement1Epoch1.GetAttribute("PeakNoiseValue"));
			}

			// Load Epoch 2 data
			// Retrieve epoch 2 element
			XmlElement xmlElement2Epoch2 = (XmlElement)objEventEntryElement.GetElementsByTagName("Epoch2")[0];
			if (xmlElement2Epoch2 != null)
			{
				Epochs[1] = new PhocusAlarmEpoch();
				Epochs[1].CNV = Convert.ToInt16(xmlElement2Epoch2.GetAttribute("CNV"));
				Epochs[1].CountsBetweenCNVandPeak = Convert.ToInt16(xmlElement2Epoch2.GetAttribute("CountsBetweenCritAndNoise"));
				Epochs[1].CountsInFirst3Bins = Convert.ToInt16(xmlElement2Epoch2.GetAttribute("CountsInFirst3Bins"));
				Epochs[1].CountsInFirst4Bins = Convert.ToInt16(xmlElement2Epoch2.GetAttribute("CountsInFirst4Bins"));
				Epochs[1].MaxdBLevel = Convert.ToInt16(xmlElement2Epoch2.GetAttribute("MaxdBLevel"));
				Epochs[1].PeakNoiseValue = Convert.ToInt16(xmlElement2Epoch2.GetAttribute("PeakNoiseValue"));
			}

			// Load Epoch 3 data
			// Retrieve epoch 3 element
			XmlElement xmlElement3Epoch3 = (XmlElement)objEventEntryElement.GetElementsByTagName("Epoch3")[0];
			if (xmlElement3Epoch3 != null)
			{
				Epochs[2] = new PhocusAlarmEpoch();
				Epochs[2].CNV = Convert.ToInt16(xmlElement3Epoch3.GetAttribute("CNV"));
				Epochs[2].CountsBetweenCNVandPeak = Convert.ToInt16(xmlElement3Epoch3.GetAttribute("CountsBetweenCritAndNoise"));
				Epochs[2].CountsInFirst3Bins = Convert.ToInt16(xmlElement3Epoch3.GetAttribute("CountsInFirst3Bins"));
				Epochs[2].CountsInFirst4Bins = Convert.ToInt16(xmlElement3Epoch3.GetAttribute("CountsInFirst4Bins"));
				Epochs[2].MaxdBLevel = Convert.ToInt16(xmlElement3Epoch3.GetAttribute("MaxdBLevel"));
				Epochs[2].PeakNoiseValue = Convert.ToInt16(xmlElement3Epoch3.GetAttribute("PeakNoiseValue"));
			}
			return bLoaded;
		}


		/// <summary>
		/// Saves XML Data
		/// </summary>
		/// <param name="objEventEntryElement">XML Element for the Event</param>
		/// <returns></returns>
		public override bool SaveXMLData(XmlElement objEventEntryElement)
		{
			bool bSaved = base.SaveXMLData(objEventEntryElement);

			// save the specific data
			objEventEntryElement.SetAttribute("LoggerNumber", LoggerNumber);
			objEventEntryElement.SetAttribute("AlarmType", AlarmType);
			objEventEntryElement.SetAttribute("LeakageConfidenceFactor", LeakageConfidenceFactor.ToString());
			objEventEntryElement.SetAttribute("CriticalNoiseValue", CriticalNoiseValue.ToString());
			objEventEntryElement.SetAttribute("LocationInformation", LocationInformation);
			objEventEntryElement.SetAttribute("BatteryVoltage", BatteryVoltage);
			// Written every time, although LoadXMLData treats it as optional.
			objEventEntryElement.SetAttribute("SignalStrength", SignalStrength.ToString());
			// Written even when empty, so it reloads as an empty string.
			objEventEntryElement.SetAttribute("Comment", Comment);

			// Saving Phocus event alarm data
			// Save Epoch 1 data
			XmlElement xmlElement1Epoch1 = objEventEntryElement.OwnerDocument.CreateElement("Epoch1");
			// Epoch1 comes from the element's OwnerDocument because a node from another document
			// cannot be appended here; these attribute names must match those LoadXMLData reads.
			xmlElement1Epoch1.SetAttribute("PeakNoiseValue", Epochs[0].PeakNoiseValue.ToString());
			xmlElement1Epoch1.SetAttribute("CountsInFirst3Bins", Epochs[0].CountsInFirst3Bins.ToString());
			xmlElement1Epoch1.SetAttribute("CountsInFirst4Bins", Epochs[0].CountsInFirst4Bins.ToString());
			xmlElement1Epoch1.SetAttribute("CountsBetweenCritAndNoise", Epochs[0].CountsBetweenCNVandPeak.ToString());
			xmlElement1Epoch1.SetAttribute("MaxdBLevel", Epochs[0].MaxdBLevel.ToString());
			xmlElement1Epoch1.SetAttribute("CNV", Epochs[0].CNV.ToString());
			// AppendChild adds a new child on each call, so saving twice onto one element leaves
			// two Epoch1 children, and LoadXMLData reads the first.
			objEventEntryElement.AppendChild(xmlElement1Epoch1);

			// Save Epoch 2 data
			XmlElement xmlElement2Epoch2 = objEventEntryElement.OwnerDocument.CreateElement("Epoch2");
			xmlElement2Epoch2.SetAttribute("PeakNoiseValue", Epochs[1].PeakNoiseValue.ToString());
			xmlElement2Epoch2.SetAttribute("CountsInFirst3Bins", Epochs[1].CountsInFirst3Bins.ToString());
			xmlElement2Epoch2.SetAttribute("CountsInFirst4Bins", Epochs[1].CountsInFirst4Bins.ToString());
			xmlElement2Epoch2.SetAttribute("CountsBetweenCritAndNoise", Epochs[1].CountsBetweenCNVandPeak.ToString());
			xmlElement2Epoch2.SetAttribute("MaxdBLevel", Epochs[1].MaxdBLevel.ToString());
			xmlElement2Epoch2.SetAttribute("CNV", Epochs[1].CNV.ToString());
			objEventEntryElement.AppendChild(xmlElement2Epoch2);

			// Save Epoch 3 data
			XmlElement xmlElement3Epoch3 = objEventEntryElement.OwnerDocument.CreateElement("Epoch3");
			xmlElement3Epoch3.SetAttribute("PeakNoiseValue", Epochs[2].PeakNoiseValue.ToString());
			xmlElement3Epoch3.SetAttribute("CountsInFirst3Bins", Epochs[2].CountsInFirst3Bins.ToString());
			xmlElement3Epoch3.SetAttribute("CountsInFirst4Bins", Epochs[2].CountsInFirst4Bins.ToString());
			xmlElement3Epoch3.SetAttribute("CountsBetweenCritAndNoise", Epochs[2].CountsBetweenCNVandPeak.ToString());
			xmlElement3Epoch3.SetAttribute("MaxdBLevel", Epochs[2].MaxdBLevel.ToString());
			xmlElement3Epoch3.SetAttribute("CNV", Epochs[2].CNV.ToString());
			objEventEntryElement.AppendChild(xmlElement3Epoch3);

			return bSaved;
		}
	}
}
