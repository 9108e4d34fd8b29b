/*
 * Every read and change of the inner list takes one lock. Each change then raises its
 * CollectionChanged event after the lock is released, with the index and items captured while it
 * was held. Raise hands the event to the synchronization context captured when the list was built.
 * GetEnumerator walks a snapshot, so readers on other threads never see the list change under
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace Valmebex.MVVM
{
    /// <summary>
    /// An observable list that any thread may change: changes are made under a lock, and their events are raised
    /// on the thread that created the list (the view's) where it has a synchronization context
    /// </summary>
    public class SafeObservable<T> : IList<T>, INotifyCollectionChanged
    {
        private readonly List<T> m_Items = new List<T>();
        private readonly object m_Lock = new object();
        /// <summary>
        /// Captured at construction: a list built on a thread with no context raises its events on
        /// whichever thread makes the change.
        /// </summary>
        private readonly SynchronizationContext m_Context = SynchronizationContext.Current;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public T this[int index]
        {
            get { lock (m_Lock) return m_Items[index]; }
            set
            {
                T old;
                lock (m_Lock)
                {
                    old = m_Items[index];
                    m_Items[index] = value;
                }
                // Raising outside the lock matters. Send blocks this thread until the handler runs
                // on the view's thread, and a handler that reads the list would otherwise wait for
                // a lock this thread still holds.
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public int Count
        {
            get { lock (m_Lock) return m_Items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(T item)
        {
            // Inserts at the count read at this moment, so the Add event carries the new last
            // index.
            Insert(Count, item);
        }

        public void Insert(int index, T item)
        {
            lock (m_Lock)
            {
                m_Items.Insert(index, item);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        public bool Remove(T item)
        {
            int index;
            lock (m_Lock)
            {
                // Only the first equal item is removed, and its index goes into the event.
                index = m_Items.IndexOf(item);
                if (index < 0)
                {
                    return false;
                }
                m_Items.RemoveAt(index);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
            return true;
        }

        public void RemoveAt(int index)
        {
            T item;
            lock (m_Lock)
            {
                item = m_Items[index];
                m_Items.RemoveAt(index);
            }
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            lock (m_Lock)
            {
                m_Items.Clear();
            }
            // Reset carries neither the removed items nor their count.
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public int IndexOf(T item)
        {
            lock (m_Lock) return m_Items.IndexOf(item);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (m_Lock) m_Items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Enumerates a copy, so that other threads may change the list meanwhile
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            // The copy is made under the lock; enumerating it does not hold the lock.
            lock (m_Lock) return new List<T>(m_Items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void Raise(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = CollectionChanged;
            if (handler == null)
            {
                return;
            }
            if (m_Context == null || m_Context == SynchronizationContext.Current)
            {
                handler(this, e);
            }
            else
            {
                // Send waits for the handler to finish, so events are handled in the order of the
                // changes.
                m_Context.Send(state => handler(this, e), null);
            }
        }
    }
}
