/*
 * A dictionary that accepts only string keys, optionally capped at a maximum length, built on the
 * framework DictionaryBase and its hash table. The base class calls the overridden hooks before
 * each add, set or remove, and an ArgumentException from them cancels the change.
 */
using System;
using System.Collections;

namespace Valmebex.Utilities
{
	#region Generic Dictionary
	[Serializable]
	public class GenericDictionary : DictionaryBase 
	{
		/// <summary>
		/// -1 means no length limit; any other value is the largest allowed key length.
		/// </summary>
		private readonly int m_iMaxKeyLength=-1;

        public GenericDictionary() : this(-1) { }
 
		public GenericDictionary(int iMaxKeyLength)
		{
			m_iMaxKeyLength = iMaxKeyLength;
		}

		public ICollection Keys
		{
			get{ return Dictionary.Keys; }
		}
		
		public ICollection Values
		{
			get{ return Dictionary.Values; }
		}

		public object this[string key]
		{
			// A missing key returns null rather than throwing, as the underlying hash table does.
			get{ return (Dictionary[key]); }
			set{ Dictionary[key] = value; }
		}

		public void Add(string strKey,object value)
		{
			Dictionary.Add(strKey,value);
		}

		public bool ContainsKey(string strKey)
		{
			return(Dictionary.Contains(strKey));
		}

		public void Remove(string strKey)
		{
			Dictionary.Remove(strKey);
		}

		/// <summary>
		/// Rejects non-string keys; with a limit of 4, the key "abcde" throws and leaves the
		/// dictionary unchanged. The early return for -1 only skips the length check.
		/// </summary>
		protected override void OnInsert(object objKey , object value)
		{
			if(objKey.GetType() == Type.GetType("System.String"))
			{
				string strKey = (string) objKey;
				
				if(m_iMaxKeyLength != -1)
				{
					if(strKey.Length > m_iMaxKeyLength)
						throw new ArgumentException(string.Format("key must be no more than {0} characters in length.",m_iMaxKeyLength),"key");
				}
				else
				{
					return;
				}
			}
			else
				throw new ArgumentException("key must be of type String.","key");
		}

		protected override void OnRemove(object objKey , object value)
		{
			// Applies the same string-type and length checks to removals.
			if(objKey.GetType() == Type.GetType("System.String"))
			{

				string strKey = (string) objKey;
				if(m_iMaxKeyLength != -1 && strKey.Length > m_iMaxKeyLength)
					throw new ArgumentException(string.Format("key must be no more than {0} characters in length.",m_iMaxKeyLength),"key");
			}
			else
				throw new ArgumentException("key must be of type String.","key");
		}

		protected override void OnSet(object objKey , object objOldValue , object objNewValue)
		{
			if(objKey.GetType() == Type.GetType("System.String"))
			{
				string strKey = (string) objKey;
				
				if(m_iMaxKeyLength != -1)
				{
					if(strKey.Length > m_iMaxKeyLength)
						throw new ArgumentException(string.Format("key must be no more than {0} characters in length.",m_iMaxKeyLength),"key");
				}
				else
				{
					return;
				}
			}
			else
				throw new ArgumentException("key must be of type String.","key");
		}

		protected override void OnValidate(object objKey , object value)
		{
			// The base class runs this before OnInsert and OnSet, so a bad key is rejected here
			// first.
			if(objKey.GetType() == Type.GetType("System.String"))
			{
				string strKey = (string) objKey;
				
				if(m_iMaxKeyLength != -1)
				{
					if(strKey.Length > m_iMaxKeyLength)
						throw new ArgumentException(string.Format("key must be no more than {0} characters in length.",m_iMaxKeyLength),"key");
				}
				else
				{
					return;
				}
			}
			else
				throw new ArgumentException("key must be of type String.","key");
		}
	}
	#endregion
}
