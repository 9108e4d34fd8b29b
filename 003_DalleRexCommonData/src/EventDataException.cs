using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Generic event data exception.
    /// </summary>
    public class EventDataException : System.ApplicationException
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="strMessage"></param>
        public EventDataException(string strMessage) : base(strMessage)
        {
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="strMessage"></param>
        /// <param name="innerException"></param>
        public EventDataException(string strMessage, Exception innerException) : base(strMessage, innerException)
        {
        }
    }

    /// <summary>
    /// Exception class. 
    /// </summary>
    public class EDNoDataFoundException : System.ApplicationException
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <param name="strErrorMessage"></param>
        public EDNoDataFoundException(string strSiteName, string strErrorMessage) : base(string.Format("{0} {1}", strSiteName, strErrorMessage))
        {
        }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="strSiteName"></param>
        /// <param name="strErrorMessage"></param>
        /// <param name="innerException"></param>
        public EDNoDataFoundException(string strSiteName, string strErrorMessage, Exception innerException) : base(string.Format("{0} {1}", strSiteName, strErrorMessage), innerException)
        {
        }
    }
}
