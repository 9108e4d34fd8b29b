/*
 * Tracks changes to public properties by reflection. AcceptChanges snapshots each property not
 * named in m_arPropertiesToIgnore, and GetModifiedProperties compares current values with that
 * snapshot by null-ness and ToString text. IsDirty is true when any property differs, and
 * RejectChanges writes the snapshot values back through the writable setters. Derived classes
 * extend the ignore list before their first AcceptChanges.
 */
using System;
using System.Collections;
using System.Reflection;
using Valmebex.Utilities;

namespace DalleRex.CommonData
{
	public class PropertyChangeTracker
	{
		// IsDirty is read from the tracked properties themselves, so it is never one of them
		protected string[] m_arPropertiesToIgnore = new string[] { "IsDirty" };

		public bool IsDirty
		{
			get { return GetModifiedProperties().Length > 0; }
		}

		private GenericDictionary m_objProperyChanges = new GenericDictionary();

		public bool IgnoreProperty(string strPropertyName)
		{
			Boolean blnIgnore = false; 
			foreach (string strIgnore in m_arPropertiesToIgnore)
			{
				if (strIgnore == strPropertyName)
				{
					blnIgnore = true;
					break;
				}
			}
			return blnIgnore;
		}

		public string[] GetModifiedProperties()
		{
			ArrayList arChanges = new ArrayList();
			foreach (PropertyInfo objPropInfo in GetType().GetProperties())
			{
				if (!IgnoreProperty(objPropInfo.Name))
				{
					object objCurrentVal = m_objProperyChanges[objPropInfo.Name];
					object objNewVal = objPropInfo.GetValue(this,null);

					// A property missing from the snapshot counts as modified, so before the first
					// AcceptChanges every tracked property is reported. Values whose ToString text
					// matches count as unchanged.
					if (!m_objProperyChanges.ContainsKey(objPropInfo.Name) ||
						(objNewVal == null) != (objCurrentVal == null) ||
						(objNewVal != null && objNewVal.ToString() != objCurrentVal.ToString())
						)
						arChanges.Add(objPropInfo.Name);
				}
			}
			string[] arChangeString = new string[arChanges.Count];
			for (int i = 0; i < arChangeString.Length; i++)
				arChangeString[i] = (string)arChanges[i];

			return arChangeString;
		}

		public void AcceptChanges()
		{
			m_objProperyChanges.Clear();
			foreach (PropertyInfo objPropInfo in GetType().GetProperties())
			{
				if (!IgnoreProperty(objPropInfo.Name))
				{
					m_objProperyChanges.Add(objPropInfo.Name,
							objPropInfo.GetValue(this,null)
						);					
				}
			}
		}

		public void RejectChanges()
		{			
			foreach (string strPropName in m_objProperyChanges.Keys)
			{
				if (!IgnoreProperty(strPropName) && GetType().GetProperty(strPropName).CanWrite)
				{
					GetType().GetProperty(strPropName).SetValue(
						this,
						m_objProperyChanges[strPropName],
						null
						);
				}

			}
		}
	}
}
