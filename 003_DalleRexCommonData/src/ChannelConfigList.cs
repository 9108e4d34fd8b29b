using System;
using System.Collections;

namespace DalleRex.CommonData
{
	/// <summary>
	/// A collection class for ChannelConfig objects.
	/// </summary>
	public class ChannelConfigList : ArrayList
	{
		/// <summary>
		/// Add a ChannelConfig object to the collection.
		/// </summary>
		/// <param name="item">A ChannelConfig object to add to the collection.</param>
		public new void Add(object item)
		{
			base.Add(item);
		}
		/// <summary>
		/// Add a new ChannelConfig object to the collection.
		/// </summary>
        /// <param name="objChannelConfig">A new ChannelConfig to add to the collection.</param>
		/// <returns></returns>
		public int Add(ChannelConfig objChannelConfig)
        {
            return base.Add(objChannelConfig);
        }

		/// <summary>
		/// Remove a specified ChannelConfig
		/// </summary>
		/// <param name="iIndex">The index of the ChannelConfig to remove.</param>
		public void Remove(int iIndex)
		{
			if (iIndex > Count -1 || iIndex < 0)
				throw(new IndexOutOfRangeException());
            RemoveAt(iIndex);
		}

		/// <summary>
		/// Return a ChannelConfig object.
		/// </summary>
		/// <param name="iIndex">The index of the ChannelConfig object to return.</param>
		/// <returns>The ChannelConfig object at the given index.</returns>
		public ChannelConfig Item(int iIndex)
		{
            return (ChannelConfig)this[iIndex];
        }
	}
}
