/*
 * Holds one internet message: its text, a response, a server number, a send time, the raw received
 * bytes and a phone number. The constructors put a leading plus on the number before parsing it. A
 * static helper returns a number's international form with all plus signs removed.
 */
using System;
using DalleRex.CommonLib;

namespace DalleRex.CommonData
{
	public class InternetMessage
	{
		#region Private Member Data for Setting and Property
		private			string				m_strServerNumber		=	"";

		private			string				m_strMessage			=	"";
		// 보낸 시각
		private			DateTime			m_Time					=	DateTime.Now;
		// 응답 내용
		private			string				m_strResponse			=	"";

        private PhoneNumber m_objPhoneNumber;
        private byte[] m_ReceiveRawMessage;
        private bool m_bIsTimeDirty;
		#endregion

		#region Properties
		public string Message									{ get { return m_strMessage;		}
														  set { m_strMessage = value;		} }
		public string Response									{ get { return m_strResponse;		}
														  set { m_strResponse = value;		} }

        public PhoneNumber PhoneNumber { get { return m_objPhoneNumber; } set { m_objPhoneNumber = value; } }
		/// <summary>
		/// Both number properties read from PhoneNumber, so they throw if it has been set to null.
		/// </summary>
		public string InternationalPhoneNumber					{ get { return m_objPhoneNumber.InternationalNumber;	} }
		public string LocalPhoneNumber							{ get { return m_objPhoneNumber.LocalNumber;            } }

		public string ServerNumber								{ get { return m_strServerNumber;	}
														  set { m_strServerNumber = value;	} }
        public DateTime Time { get { return m_Time; } set { m_Time = value; } }
        public bool IsTimeDirty { get { return m_bIsTimeDirty; } }
		#endregion

        public byte[] ReceiveRawMessage { get { return m_ReceiveRawMessage; } set { m_ReceiveRawMessage = value; } }

        #region Constructors
        /// <summary>
        /// Chains to the full constructor with an empty number and an empty message.
        /// </summary>
        public InternetMessage(DateTime dtTime) : this(dtTime, "", "")
        {
        }
        public InternetMessage() : this(DateTime.Now, "", "")
        {
        }

        public InternetMessage(string strPhoneNumber, string strMessage) : this(DateTime.Now, strPhoneNumber, strMessage)
		{
		}

		public InternetMessage(DateTime dt, string strPhoneNumber, string strMessage)
		{
			this.Time				=		dt;
			m_strMessage			=		strMessage;

			// A number without a leading plus gets one, so the parser always receives a number
			// that starts with a plus; a null number throws on StartsWith.
			m_objPhoneNumber		=		new PhoneNumber( (strPhoneNumber.StartsWith("+") == true) ? strPhoneNumber : string.Format("+{0}", strPhoneNumber) );
		}
        #endregion

        static public string GetPremtextPhoneNumber(string a_PhoneNumber)
        {
            PhoneNumber						pn					=				new PhoneNumber(a_PhoneNumber);
            string							strNumber			=				pn.InternationalNumber;
            // Removes every plus sign, not only the leading one.
            strNumber   = strNumber.Replace("+", "");
            return strNumber;
        }
	}
}
