namespace DalleRex.CommonLib
{
	using System;
	using System.Windows.Forms;
	using Valmebex.Utilities;
	
	/// <summary>
	/// Contains properties for the SMS connection
	/// </summary>
	public class SMSProperties
	{
		#region Variables

		private bool m_bEnableSMS;
		private string m_strHostName = "";
		private bool m_bDialUp;
		private bool m_bLan = true;
		private bool m_blnClosedProxy;
		private bool m_bBypassProxy;
		private bool m_bUseAuthentication;
		private string m_strProxyUserName = "";
		private string m_strProxyPassword = "";
		private string m_PhoneNumber = "";
		private string m_strDialingCode = "";
		
		private string m_strUserName = "";
		private string m_strPassword = "";
		private bool m_bSRR;
		
		private bool m_bDBLoggersOnly;
		private bool m_EnableInternet;
		private bool m_EnableModem;
		
		#endregion
		
		#region Constructors 
		/// <summary>
		/// Constructor loads in the settings
		/// </summary>
		public SMSProperties()
		{
			ConfigFile objConfigFile = new ConfigFile();	

			m_bEnableSMS = objConfigFile.GetBoolean("InternetSMS", "EnableSMS", m_bEnableSMS);
			m_Connection = (ConnectionType) Enum.Parse(typeof(SMSProperties.ConnectionType), 
				objConfigFile.GetString("InternetSMS", "Connection", "GSM"));
			m_strHostName = objConfigFile.GetString("InternetSMS", "HostName", m_strHostName);
			m_bDialUp = objConfigFile.GetBoolean("InternetSMS", "DialUp", m_bDialUp);
			m_bLan = objConfigFile.GetBoolean("InternetSMS", "LAN", m_bLan);
			m_blnClosedProxy = objConfigFile.GetBoolean("InternetSMS", "ClosedProxy", m_blnClosedProxy);
			m_bBypassProxy = objConfigFile.GetBoolean("InternetSMS", "BypassProxy", m_bBypassProxy);
			m_bUseAuthentication = objConfigFile.GetBoolean("InternetSMS", "UseAuthentication", m_bUseAuthentication);
			m_strUserName = objConfigFile.GetString("InternetSMS", "UserName", m_strUserName);
			m_strPassword = objConfigFile.Decrypt("InternetSMS", "Password", m_strPassword);
			
			m_bSRR = objConfigFile.GetBoolean("InternetSMS", "SRR", m_bSRR);
			m_bDBLoggersOnly = objConfigFile.GetBoolean("InternetSMS", "DBLoggersOnly", m_bDBLoggersOnly);
			m_strProxyUserName = objConfigFile.GetString("InternetSMS", "ProxyUserName", m_strProxyUserName);
			m_strProxyPassword = objConfigFile.Decrypt("InternetSMS", "ProxyPassword", m_strProxyPassword);
			
			m_strDialingCode = objConfigFile.GetString("DialingCode", "Country", "");
			
			m_EnableInternet = objConfigFile.GetBoolean("InternetSMS", "EnableInternet", false);
			m_EnableModem = objConfigFile.GetBoolean("InternetSMS", "EnableModem", false);
			
			m_PhoneNumber = objConfigFile.GetString("InternetSMS", "PhoneNumber", "");

			if (m_strHostName.Length == 0)
			{
				m_strHostName = SystemInformation.ComputerName;
			}
		}
		#endregion
		
		#region Public Properties

		public string SelectedDialingCode
		{
			get
			{
				return m_strDialingCode;
			}

			set
			{
				m_strDialingCode = value;
			}
		}
		public bool EnableInternet
		{
			get{return m_EnableInternet;}
			set{m_EnableInternet = value;}
		}

		public bool EnableModem
		{
			get{return m_EnableModem;}
			set{m_EnableModem = value;}
		}

		public bool Internet
		{
			get
			{
				if(m_Connection == ConnectionType.Internet)
					return true;
				
				if(m_EnableInternet)
					return true;

				return false;
			}
		}

		public bool GSM
		{
			get
			{
			
				if(m_Connection == ConnectionType.GSM )
					return true;
				
				if(m_EnableModem)
					return true;

				return false;
			}
		}

		/// <summary>
		/// Sets or Gets a value to determine if SMS is enabled.
		/// </summary>
		public bool EnableSMS
		{
			get{return m_bEnableSMS;}
			set{m_bEnableSMS = value;}
		}

		/// <summary>
		/// Sets or Gets the PhoneNumber
		/// </summary>
		public string PhoneNumber
		{
			get{return m_PhoneNumber;}
			set{m_PhoneNumber = value;}
		}

		/// <summary>
		/// Sets or Gets the network address of the PC
		/// E.g. 192.168.0.2
		/// </summary>
		public string HostName
		{
			get{return m_strHostName;}
			set{m_strHostName = value;}
		}

		/// <summary>
		/// Sets or get a setting for dialup connection
		/// </summary>
		public bool DialUp
		{
			get{return m_bDialUp;}
			set{m_bDialUp = value;}
		}

		/// <summary>
		/// Sets or gets a value for Internet connection through the local area network
		/// </summary>
		public bool LAN
		{
			get{return m_bLan;}
			set{m_bLan = value;}
		}

		/// <summary>
		/// Sets or Gets a value for closed proxy
		/// </summary>
		public bool ClosedProxy
		{
			get{return m_blnClosedProxy;}
			set{m_blnClosedProxy = value;}
		}

		/// <summary>
		/// Sets or gets a value to allow local connections to by pass the proxy
		/// </summary>
		public bool BypassProxy
		{
			get{return m_bBypassProxy;}
			set{m_bBypassProxy = value;}
		}

		/// <summary>
		/// Sets or gets a value as to whether to use authentication for proxy connection(s)
		/// </summary>
		public bool UseAuthentication
		{
			get{return m_bUseAuthentication;}
			set{m_bUseAuthentication = value;}
		}
		
		/// <summary>
		/// Sets or gets the user name
		/// </summary>
		public string UserName
		{
			get{return m_strUserName;}
			set{m_strUserName = value;}
		}
		
		/// <summary>
		/// Sets or gets the password
		/// </summary>
		public string Password
		{
			get{return m_strPassword;}
			set{m_strPassword = value;}
		}


		/// <summary>
		/// Template value for the receive URI on the devices internet connection
		/// </summary>
		public string ReceiveURI
		{
			get{return "cgi-bin/trx/t.txt";}
		}
		
		
		
		/// <summary>
		/// Template value for the send URI on the devices internet connection
		/// </summary>
		public string SendURI
		{
			get{return "/cgi-bin/sendsms";} 
		}

		/// <summary>
		/// Template value for the status report request
		/// </summary>
		public bool UseStatusReportRequests
		{
			get{return false;}
		}

		/// <summary>
		/// Template value for the url of the service
		/// </summary>
		public string TargetURL
		{
			get{return "http://www.sms-service.example/";}
		}

		/// <summary>
		/// Template value whether to use a dialup connection
		/// </summary>
		public bool UseDialupConnection
		{
			get{return false;}
		}

		/// <summary>
		/// Sets or gets the use of status receiver requests
		/// </summary>
		public bool SRR
		{
			get{return m_bSRR;}
			set{m_bSRR = value;}
		}
		
		public enum ConnectionType
		{
			Unknown =0,
			Internet,
			GSM
		}

		private ConnectionType m_Connection;
		public ConnectionType Connection
		{
			get{return m_Connection;}
			set{m_Connection = value;}
				
		}

		/// <summary>
		/// Sets or gets the use of loggers from the database only
		/// </summary>
		public bool DBLoggersOnly
		{
			get{return m_bDBLoggersOnly;}
			set{m_bDBLoggersOnly = value;}
		}

		/// <summary>
		/// Sets or gets a proxy username for authentication
		/// </summary>
		public string ProxyUserName
		{
			get{return m_strProxyUserName;}
			set{m_strProxyUserName = value;}
		}
		
		/// <summary>
		/// Sets or gets a proxy password for authentication
		/// </summary>
		public string ProxyPassword
		{
			get{return m_strProxyPassword;}
			set{m_strProxyPassword = value;}
		}
		#endregion

		#region Public Methods
		public bool Save()
		{
			bool bRetVal = false;
			try
			{
				ConfigFile objConfigFile = new ConfigFile();
				
				objConfigFile.SetBoolean("InternetSMS", "EnableSMS", m_bEnableSMS);
				objConfigFile.SetString("InternetSMS", "HostName", m_strHostName);
				objConfigFile.SetBoolean("InternetSMS", "DialUp", m_bDialUp);
				objConfigFile.SetBoolean("InternetSMS", "LAN", m_bLan);
				objConfigFile.SetBoolean("InternetSMS", "ClosedProxy", m_blnClosedProxy);
				objConfigFile.SetBoolean("InternetSMS", "BypassProxy", m_bBypassProxy);
				objConfigFile.SetBoolean("InternetSMS", "UseAuthentication", m_bUseAuthentication);
				objConfigFile.SetString("InternetSMS", "UserName", m_strUserName);
				objConfigFile.Encrypt("InternetSMS", "Password", m_strPassword);
				
				objConfigFile.SetString("InternetSMS", "Connection", m_Connection.ToString());
				objConfigFile.SetBoolean("InternetSMS", "SRR", m_bSRR);

				objConfigFile.SetBoolean("InternetSMS", "DBLoggersOnly", m_bDBLoggersOnly);
				objConfigFile.SetString("InternetSMS", "ProxyUserName", m_strProxyUserName);
				objConfigFile.Encrypt("InternetSMS", "ProxyPassword", m_strProxyPassword);
				
				objConfigFile.SetString("DialingCode", "Country", m_strDialingCode);

				objConfigFile.SetBoolean("InternetSMS", "EnableInternet", m_EnableInternet);
				objConfigFile.SetBoolean("InternetSMS", "EnableModem", m_EnableModem);
				
				objConfigFile.SetString("InternetSMS", "PhoneNumber", m_PhoneNumber);

				

				bRetVal = true;
			}
			catch
			{
			}

			return bRetVal;
		}

		public static ConnectionType GetCommsType()
		{
			SMSProperties objSMSProperties = new SMSProperties();
			ConnectionType objConnection = ConnectionType.Unknown;

			if(objSMSProperties.Internet){
				objConnection = ConnectionType.Internet;
			}else if (objSMSProperties.GSM){
				objConnection = ConnectionType.GSM;
			}
			return objConnection;
		}
		
		public static bool SMSEnabled(){
			SMSProperties objSMSProperties = new SMSProperties();
			return objSMSProperties.EnableSMS;
		}
		
			#endregion
	}
}
