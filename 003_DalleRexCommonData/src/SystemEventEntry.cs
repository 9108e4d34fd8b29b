/*
 * Records a system event identified by a SystemEventState, with an output index used only for
 * output events and a free-text alarm message. GetDescription turns the state into text from the
 * resource manager, except for GeneralAlarm, which shows AlarmMsg. LoadXMLData and SaveXMLData
 * handle the base data first, then exchange State, Output for the two output states only, and
 * AlarmMsg, so the conditions in both must match.
 */
using System;
using System.Xml;
using System.Resources;

namespace DalleRex.CommonData
{
	/// <summary>
	/// Implementation class for a system event
	/// </summary>
	public class SystemEventEntry : EventEntry
	{

		// public members
		public SystemEventState EventState;
		/// <summary>
		/// Minus one marks an index that was never set; it is saved and loaded only for
		/// OutputActivated and OutputDeactivated, so other states keep -1 after a reload.
		/// </summary>
		public Int32 OutputIndex = -1;
		/// <summary>
		/// Empty by default; it becomes the description only for GeneralAlarm.
		/// </summary>
		public string AlarmMsg = "";

		//Default constructor required since this class is serializable
		public SystemEventEntry()
		{
		}

		public SystemEventEntry(DateTime a_dtEventTime, SystemEventState a_eState) : base(a_dtEventTime)
		{
			EventType = EventType.System;
			EventState = a_eState;
		}

		/// <summary>
		/// Chains to the two-argument constructor for the type and state, then stores the message,
		/// so a GeneralAlarm built this way describes itself with a_strMessage.
		/// </summary>
		public SystemEventEntry(DateTime a_dtEventTime, SystemEventState a_eState, string a_strMessage)
			: this(a_dtEventTime, a_eState)
		{
			AlarmMsg = a_strMessage;
		}

		/// <summary>
		/// Gets a textual description of the event
		/// </summary>
		protected override string GetDescription()
		{
			// Any state not matched below returns this empty string.
			string strDescr = "";
			// We have to access an external resources class
			// where the text is held.
			switch(EventState)
			{
				case SystemEventState.CVRAlarm: 
					strDescr = EventData.resMan.GetString("srCVRAlarm");
					break;
				case SystemEventState.DialOutFailure : 
					strDescr = EventData.resMan.GetString("srDialOutFailure");
					break;
				case SystemEventState.DailIn : 
					strDescr = EventData.resMan.GetString("srDailIn");
					break;
				case SystemEventState.LoggerReprogrammed : 
					strDescr = EventData.resMan.GetString("srLoggerReprogrammed");
					break;
				case SystemEventState.DataRead : 
					strDescr = EventData.resMan.GetString("srDataRead");
					break;
				case SystemEventState.DataClear : 
					strDescr = EventData.resMan.GetString("srDataClear");
					break;
				case SystemEventState.ResetEvent : 
					strDescr = EventData.resMan.GetString("srResetEvent");
					break;
				case SystemEventState.OutputActivated : 
					strDescr = EventData.resMan.GetString("srOutputActivated");
					break;
				case SystemEventState.OutputDeactivated : 
					strDescr = EventData.resMan.GetString("srOutputDeactivated");
					break;
				case SystemEventState.HardwareFailure : 
					strDescr = EventData.resMan.GetString("srHardwareFailure");
					break;
				case SystemEventState.SoftwareFailure : 
					strDescr = EventData.resMan.GetString("srSoftwareFailure");
					break;
				case SystemEventState.BatteryFailure : 
					strDescr = EventData.resMan.GetString("srBatteryFailure");
					break;
				case SystemEventState.SensorFault : 
					strDescr = EventData.resMan.GetString("srSensorFault");
					break;
				case SystemEventState.TimeChanged : 
					strDescr = EventData.resMan.GetString("srTimeChanged");
					break;
				case SystemEventState.NewTime : 
					strDescr = EventData.resMan.GetString("srNewTime");
					break;
				case SystemEventState.AuxBatteryPowerFailMode : 
					strDescr = EventData.resMan.GetString("srAuxBatteryPowerFailMode");
					break;
				case SystemEventState.AuxPowerRestored : 
					strDescr = EventData.resMan.GetString("srAuxPowerRestored");
					break;
				case SystemEventState.AlarmDialOut : 
					strDescr = EventData.resMan.GetString("srAlarmDialOut");
					break;
				case SystemEventState.ScheduledDialOut : 
					strDescr = EventData.resMan.GetString("srScheduledDialOut");
					break;
				case SystemEventState.LoggerProgrammed : 
					strDescr = EventData.resMan.GetString("srLoggerProgrammed");
					break;
				case SystemEventState.LoggerReadBack : 
					strDescr = EventData.resMan.GetString("srLoggerReadBack");
					break;
				case SystemEventState.LowBattery : 
					strDescr = EventData.resMan.GetString("srLowBattery");
					break;
				case SystemEventState.LowCredit : 
					strDescr = EventData.resMan.GetString("srLowCredit");
					break;
				case SystemEventState.DoorOpen : 
					strDescr = EventData.resMan.GetString("srDoorOpen");
					break;
				case SystemEventState.ExtPower : 
					strDescr = EventData.resMan.GetString("srExtPower");
					break;
				case SystemEventState.CableCut : 
					strDescr = EventData.resMan.GetString("srCableCut");
					break;
				case SystemEventState.CommissioningModeON : 
					strDescr = EventData.resMan.GetString("srCommissioningModeON");
					break;
				case SystemEventState.SignalStrength : 
					strDescr = EventData.resMan.GetString("srSignalStrength");
					break;
				// GeneralAlarm skips the resource lookup and returns the stored message as is,
				// empty if none was given or loaded.
				case SystemEventState.GeneralAlarm:
					strDescr = AlarmMsg;
					break;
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

			// load the system specific data
			EventState = (SystemEventState)Enum.Parse(typeof(SystemEventState), EventData.GetXMLAttributeValue(objEventEntryElement, "State", "Error"));

			// Enum.Parse above is case-sensitive and throws ArgumentException for a name that is
			// not a SystemEventState member. Output is read only for the two output states,
			// matching SaveXMLData.
			if ((EventState == SystemEventState.OutputActivated) || (EventState == SystemEventState.OutputDeactivated))
			{
				// Int32.Parse throws FormatException if the Output text is not an integer.
				OutputIndex = Int32.Parse(EventData.GetXMLAttributeValue(objEventEntryElement, "Output", "Error"));
			}

			// GetAttributeNode returns null when the attribute is absent, so AlarmMsg keeps its
			// current value, empty on a new entry.
			XmlAttribute alarmMsgAttrib = objEventEntryElement.GetAttributeNode("AlarmMsg");
			if (alarmMsgAttrib != null)
				AlarmMsg = alarmMsgAttrib.Value;

			// Returns only the base result.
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

			// save the system specific data
			objEventEntryElement.SetAttribute("State",EventState.ToString());

			// State is written as the enum member name, which LoadXMLData parses back; Output is
			// written under the same condition it is read.
			if ((EventState == SystemEventState.OutputActivated) || (EventState == SystemEventState.OutputDeactivated))
			{
				objEventEntryElement.SetAttribute("Output", OutputIndex.ToString());
			}

			// Always written, even when empty, so a reload gives back the same message.
			objEventEntryElement.SetAttribute("AlarmMsg", AlarmMsg);

			return bSaved;
		}
	}
}
