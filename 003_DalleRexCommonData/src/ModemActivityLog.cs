/*
 * Holds one modem activity record (time, site name, phone number, description and activity kind),
 * set once by the constructor and read through get-only properties.
 */
using System;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	public class ModemActivityLog
	{
		DateTime m_objDateTime;
		public DateTime Time
		{
			get{ return m_objDateTime; }
		}

		string strSiteName="";
		public string Description
			 {
			get { return m_strDescription; }
		}

		public string SiteName
		{
			get{ return strSiteName; }
		}

		string strPhone="";
		public string PhoneNumber
		{
			get{ return strPhone; }
		}

		string m_strDescription="";
		enActivityMessage enActivity = enActivityMessage.Normal;
		public enActivityMessage Activity
		{
			get{ return enActivity; }
		}

		/// <summary>
		/// Stores each argument as given with no checks, so a null string is kept as null rather
		/// than the empty default.
		/// </summary>
		public ModemActivityLog(DateTime a_objDateTime,
			string a_strName, string a_strPhone,
			string a_strDescription, enActivityMessage a_enActivity)
		{
			m_objDateTime = a_objDateTime;
			strSiteName = a_strName;
			strPhone = a_strPhone;
			m_strDescription = a_strDescription;
			enActivity = a_enActivity;
		}
	}
}
