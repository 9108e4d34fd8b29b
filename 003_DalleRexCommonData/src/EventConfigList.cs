using System;
using System.Collections;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A collection class for EventConfig objects.
	/// </summary>
	public class EventConfigList : ArrayList
	{
		/// <summary>
		/// Add a new EventConfig object to the collection.
		/// </summary>
		/// <param name="objEventConfig">An EventConfig object to add to the end of the collection.</param>
		/// <returns></returns>
		public int Add(EventConfig objEventConfig)
		{
			return base.Add(objEventConfig);
		}

		/// <summary>
		/// Remove the EventConfig object at the given index.
		/// </summary>
		/// <param name="iIndex">The index of the EventConfig object to remove.</param>
		public void Remove(int iIndex)
		{
			if (iIndex > Count -1 || iIndex < 0)
				throw(new IndexOutOfRangeException());
            RemoveAt(iIndex);
		}

		/// <summary>
		/// Return an EventConfig object.
		/// </summary>
		/// <param name="iIndex">The index of the EventConfig object to retrieve.</param>
		/// <returns>The EventConfig object at the given index.</returns>
		public EventConfig Item(int iIndex)
		{
            return (EventConfig)this[iIndex];
		}
	}
}
