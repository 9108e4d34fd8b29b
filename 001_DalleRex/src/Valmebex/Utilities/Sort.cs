/*
 * Sorts an ArrayList in place into ascending order. The items are copied into an IComparable array
 * and sorted there by a recursive quicksort that partitions each range around its first item. The
 * list is then cleared and refilled in sorted order.
 */
using System;


namespace Valmebex.Utilities
{
	public class Sort
	{
		#region Public Functions

		public static void QuickSort( System.Collections.ArrayList alValues)
		{
			// An empty list is left as is; otherwise only the first item's type is checked, and a
			// plain Exception is thrown before the list changes if that item is not IComparable.
			if (alValues.Count > 0)
			{
				// Create a temporary array from the arraylist
				if (alValues[0] is IComparable)
				{
					System.IComparable [] arTemp = new System.IComparable[alValues.Count];
					for (int i = 0; i < alValues.Count ; i ++)
						arTemp[i] = alValues[i] as IComparable;

					// Sort the temperary array
					QuickSort(arTemp,0,arTemp.Length-1);
			
					// Get it back to the arraylist
					alValues.Clear();
					foreach (System.IComparable itm in arTemp)
					alValues.Add(itm);
				}
				else
					throw new Exception("Cannot perform quick sort on elements unless they implement the IComparable interface");
			}
		}
		#endregion

		#region Helper Functions

		private static void QuickSort(System.IComparable [] arValues, int iLower, int iUpper)
		{
			if (iLower < iUpper)
			{
				int pivotIndex = Pivot(arValues,iLower,iUpper);
				QuickSort(arValues,iLower,pivotIndex-1);
				QuickSort(arValues,pivotIndex+1,iUpper);
			}
		}

		/// <summary>
		/// Moves items not above the pivot to the left and larger items to the right, then swaps
		/// the pivot into place: [3,1,4,2] becomes [2,1,3,4] and 2 is returned.
		/// </summary>
		private static int Pivot(System.IComparable [] arValues, int iLower, int iUpper)
		{
			int left = (iLower + 1);
			object pivot = arValues[iLower];
			int right = iUpper;


			while(left <= right)
			{
				// Skip past the items that are already sorted
				while((left <= right) && (arValues[left].CompareTo(pivot) <= 0)) left++;
				while((left <= right) && ( arValues[right].CompareTo(pivot) > 0)) right--;
				if (left < right)
				{
					// Swap left and right
					Swap (arValues,left,right);
					left++;right--;
				}
			}
			// At this point right indexes the last item not above the pivot, which is the pivot's
			// sorted position.
			Swap (arValues,iLower,right);
			// Return the final index of the pivot.
			return (right);
		}

		/// <summary>
		/// Takes the IComparable array through array covariance.
		/// </summary>
		private static void Swap(object[] arValues, int iLeft, int iRight)
		{
			object oTemp = arValues[iLeft]; // Temp object to store left object
			arValues[iLeft] = arValues[iRight]; // Swap the right to the left
			arValues[iRight] = oTemp;	 // Put the temp away to the right
		}

		#endregion
	}
}
