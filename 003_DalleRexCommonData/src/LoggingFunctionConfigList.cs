using System;
using System.Collections;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A collection class for LoggingFunctionConfig objects.
	/// </summary>
	public class LoggingFunctionConfigList : ArrayList
	{
        /// <summary>
        /// Add a new LoggingFunctionConfig object to the collection.
        /// </summary>
        /// <param name="objLoggingFunctionConfig">A LoggingFunctionConfig object to add to the collection.</param>
        /// <returns></returns>
        public int Add(LoggingFunctionConfig objLoggingFunctionConfig)
        {
            return base.Add(objLoggingFunctionConfig);
        }

		/// <summary>
		/// Remove a LoggingFunctionConfig object.
		/// </summary>
		/// <param name="iIndex">The index for which LoggingFunctionConfig object to remove.</param>
		public void Remove(int iIndex)
		{
			if (iIndex > Count -1 || iIndex < 0)
				throw(new IndexOutOfRangeException());
            RemoveAt(iIndex);
		}

		/// <summary>
		/// Return a LoggingFunctionConfig object.
		/// </summary>
		/// <param name="iIndex">The index of the LoggingFunctionConfig object to return.</param>
		/// <returns>The LoggingFunctionConfig object at the given index.</returns>
		public LoggingFunctionConfig Item(int iIndex)
		{
            return (LoggingFunctionConfig)this[iIndex];
		}
	}
}
