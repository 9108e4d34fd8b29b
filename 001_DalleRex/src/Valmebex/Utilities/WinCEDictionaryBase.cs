/*
 * A list-backed dictionary offering the same protected hooks as the framework DictionaryBase, so a
 * subclass can validate or react to every insert, set, remove and clear. Entries are
 * DictionaryEntry values kept in one ArrayList and found by a linear search using the key's
 * Equals, so each lookup costs time in proportion to the count. OnInsert, OnSet, OnRemove and
 * OnClear run before the list changes and their Complete counterparts run after it. An exception
 * from a before-hook therefore leaves the list untouched.
 */
using System;
using System.Collections;

namespace Valmebex.Utilities
{
    public abstract class WinCEDictionaryBase : IDictionary
    {
        #region private members

        /// <summary>
        /// Holds DictionaryEntry structs; SyncRoot hands out this same list, so locking on SyncRoot
        /// locks it.
        /// </summary>
        private ArrayList m_lstEntries = new ArrayList();

        #endregion

        #region WinCEDictionaryBase - Constructor

        public WinCEDictionaryBase() { }

        #endregion

        #region Public properties

        /// <summary>
        /// Returns this object, so subclass code that calls Dictionary goes through the explicit
        /// interface members below and their hooks.
        /// </summary>
        protected IDictionary Dictionary
        {
            get { return this; }
        }

        #endregion

        #region IDictionary - Public Methods

        ICollection IDictionary.Keys
        {
            get
            {
                // A new list is built on each call, so later changes to the dictionary do not show
                // in it.
                ArrayList lstKeys = new ArrayList();

                foreach (DictionaryEntry parr in m_lstEntries)
                {
                    lstKeys.Add(parr.Key);
                }

                return lstKeys;
            }
        }

        ICollection IDictionary.Values
        {
            get
            {
                ArrayList lstValues = new ArrayList();

                foreach (DictionaryEntry parr in m_lstEntries)
                {
                    lstValues.Add(parr.Value);
                }

                return lstValues;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public IDictionaryEnumerator GetEnumerator()
        {
            // Copies the entries into a ListDictionary and enumerates that copy, so the dictionary
            // may change during enumeration. The copy's indexer overwrites repeats, so a key
            // stored twice appears once with its later value.
            System.Collections.Specialized.ListDictionary entries = new System.Collections.Specialized.ListDictionary();
            foreach (DictionaryEntry entry in m_lstEntries)
            {
                entries[entry.Key] = entry.Value;
            }

            return entries.GetEnumerator();
        }

        object IDictionary.this[object key]
        {
            get 
            {
                object objRetVal = null;
                foreach (DictionaryEntry entry in m_lstEntries)
                {
                    // Returns the value of the first entry whose key equals key, or null when none
                    // does.
                    if (entry.Key.Equals(key))
                    {
                        objRetVal = entry.Value;
                        break;
                    }
                }

                return objRetVal;
            }
            // Replaces the value of an existing key only; setting a key that is not present adds
            // nothing. The entry is removed and re-added, so it moves to the end of the order.
            set
            {
                foreach (DictionaryEntry entry in m_lstEntries)
                {
                    if (entry.Key.Equals(key))
                    {
                        OnValidate(key, value);
                        OnSet(key, entry.Value, value);

                        // Changing the list inside foreach works here only because break leaves
                        // the loop before the enumerator advances again.
                        m_lstEntries.Remove(entry);
                        m_lstEntries.Add(new DictionaryEntry(key, value));

                        // entry still holds the old value, because DictionaryEntry is a struct
                        // copied out of the list.
                        OnSetComplete(key, entry.Value, value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A missing key is ignored and no hooks run.
        /// </summary>
        void IDictionary.Remove(object key)
        {
            foreach (DictionaryEntry entry in m_lstEntries)
            {
                if (entry.Key.Equals(key))
                {
                    OnRemove(key, entry.Value);

                    m_lstEntries.Remove(entry);

                    OnRemoveComplete(key, entry.Value);
                    break;
                }
            }
        }

        public bool Contains(object key)
        {
            bool bRetVal = false;
            foreach (DictionaryEntry entry in m_lstEntries)
            {
                if (entry.Key.Equals(key))
                {
                    bRetVal = true;
                    break;
                }
            }
                  
            return bRetVal;
        }

        public void Clear()
        {
            OnClear();

            m_lstEntries.Clear();

            OnClearComplete();
        }

        /// <summary>
        /// Appends without looking for the key, so adding an existing key stores a second entry;
        /// lookups, set and Remove act on the earliest matching one in the list.
        /// </summary>
        void IDictionary.Add(object key, object value)
        {
            OnValidate(key, value);

            OnInsert(key, value);

            m_lstEntries.Add(new DictionaryEntry(key, value));

            OnInsertComplete(key, value);
        }

        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }

        #endregion

        #region ICollection - public methods

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return m_lstEntries.Count;
            }
        }

        public void CopyTo(Array array, int index)
        {
            // Writes DictionaryEntry values from index onward. An array too short for Count
            // entries makes SetValue throw partway, after some slots have been written.
            if (!object.ReferenceEquals(array, null))
            {
                if (index >= 0)
                {
                    if (array.Rank <= 1)
                    {
                        foreach (DictionaryEntry entry in m_lstEntries)
                        {
                            array.SetValue(entry, index);
                            index++;
                        }

                    }
                    else
                        throw new System.ArgumentException("Array is multi-dimensional", "array");
                }
                else
                    throw new System.ArgumentOutOfRangeException("Index is out of range", "index");
            }
            else
                throw new System.ArgumentNullException("Null array reference", "array");
        }

        public object SyncRoot
        {
            get
            {
                return m_lstEntries;
            }
        }

        #endregion

        #region IEnumerable impementation 

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Enumerates the live list of DictionaryEntry values, so changing the dictionary
            // during this enumeration makes the ArrayList enumerator throw.
            return m_lstEntries.GetEnumerator();
        }

        #endregion

        #region Overridable event methods

        protected virtual void OnClear() { }

        protected virtual void OnClearComplete() { }

        /// <summary>
        /// Returns the boxed DictionaryEntry whose key and value both match, or null when none
        /// does.
        /// </summary>
        protected virtual object OnGet(object key, object currentValue)
        {
            object o = null;
            foreach (DictionaryEntry entry in m_lstEntries)
            {
                if (entry.Key.Equals(key) && entry.Value.Equals(currentValue))
                {
                    o = entry;
                    break;
                }
            }

            return o;
        }

        protected virtual void OnInsert(object key, object value) { }

        protected virtual void OnInsertComplete(object key, object value) { }

        protected virtual void OnRemove(object key, object value) { }

        protected virtual void OnRemoveComplete(object key, object value) { }

        protected virtual void OnSet(object key, object oldValue, object newValue) { }

        protected virtual void OnSetComplete(object key, object oldValue, object newValue) { }

        protected virtual void OnValidate(object key, object value) { }

        #endregion
    }
}
