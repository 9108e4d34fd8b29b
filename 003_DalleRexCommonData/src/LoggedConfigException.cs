using System;

namespace DalleRex.CommonData
{
	/// <summary>
	/// This class contains all the information to describe an exception that occured when trying to check the configuration of a logger.
	/// </summary>
	public class LoggedConfigException : ApplicationException
	{
		/// <summary>
		/// Create a new LoggedConfigException object with the error message.
		/// </summary>
		/// <param name="strMessage">The error message to attach to the exception.</param>
		public LoggedConfigException(string strMessage) : base(strMessage)
		{
		}

        /// <summary>
        /// Create a new LoggedConfigException object with the error message and inner exception.
        /// </summary>
        /// <param name="strMessage">The error message to attach to the exception.</param>
        /// <param name="innerException">The inner exception that caused this exception</param>
        public LoggedConfigException(string strMessage, Exception innerException)
            : base(strMessage, innerException)
        {
        }
	}
}
