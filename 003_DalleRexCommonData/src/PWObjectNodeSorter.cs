/*
 * Orders tree nodes by the object in their Tag: nodes without one come first, then the rest are
 * ordered by object type and then by name.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace DalleRex.CommonData
{
	public class PWObjectNodeSorter : IComparer
	{
		public PWObjectNodeSorter()
		{
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			// Both arguments must be TreeNode instances, or the cast throws.
			BasePWObject			objPWObjectA			=			((TreeNode)x).Tag as BasePWObject;
			BasePWObject			objPWObjectB			=			((TreeNode)y).Tag as BasePWObject;

			// Both null gives 0, only A null gives -1, and only B null gives 1.
			if(objPWObjectB == null || objPWObjectA == null)
			{
				// nodes without an object, such as folders, come first
				return						(objPWObjectA == null ? -1 : 0) + (objPWObjectB == null ? 1 : 0);
			}

			// Type order follows the enumeration's numeric values.
			if(objPWObjectA.DataObjectType		<			objPWObjectB.DataObjectType)
			{
				return						-1;
			}
			else if(objPWObjectA.DataObjectType		>			objPWObjectB.DataObjectType)
			{
				return						1;
			}
			else
			{
				// String.Compare here is culture-sensitive and case-sensitive.
				return						String.Compare(objPWObjectA.Name, objPWObjectB.Name);
			}
		}

		#endregion
	}
}
