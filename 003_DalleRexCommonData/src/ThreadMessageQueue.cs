using System;
using System.Collections.Generic;
using System.Threading;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Provides a simple thread safe queue of message that manages the synchronization and also manages a received object being the same
    /// object as a message already in the queue.
    /// </summary>
    /// <typeparam name="T">The type of expected messags</typeparam>
    public class ThreadMessageQueue<T>
    {
        /// <summary>
        /// Create an empty ThreadMessageQueue object.
        /// </summary>
        public ThreadMessageQueue()
        {
            m_Queue = new Queue<T>();
        }

        ~ThreadMessageQueue()
        {
            Dispose();
        }

        /// <summary>
        /// Sets the name of the queue
        /// </summary>
        public string Name
        {
            set
            {
                m_Name = value;
            }
        }

        /// <summary>
        /// Gets "{ThreadMessageQueue name value}"
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return GetType().Name + "{ " + m_Name + " }";
        }

        /// <summary>
        /// Marks the queue as disposed and wakes any waiting callers
        /// </summary>
        public void Dispose()
        {
            m_bDisposed = true;
            m_AutoResetEvent.Set();
        }

        /// <summary>
        /// The number of objects contained in the queue
        /// </summary>
        public int Count
        {
            get
            {
                return m_Queue.Count;
            }
        }

        private Queue<T> m_Queue;
        private AutoResetEvent m_AutoResetEvent = new AutoResetEvent(false);
        private bool m_bDisposed;
        private string m_Name;

        /// <summary>
        /// Put a new message in the queue.
        /// </summary>
        /// <param name="message"></param>
        public void Put(T message)
        {
            if(m_bDisposed)
            {
                return;
            }
            Monitor.Enter(m_Queue);
            foreach(T Message in m_Queue)
            {
                if(Message.Equals(message))
                {
                    Monitor.Exit(m_Queue);
                    return;
                }
            }
            m_Queue.Enqueue(message);
            Monitor.Exit(m_Queue);
            m_AutoResetEvent.Set();
        }

        /// <summary>
        /// Take the last received message
        /// </summary>
        /// <param name="bBlock">Whether to wait to receive the message or just take the last message without waiting</param>
        /// <returns>The last received message or null</returns>
        public T Get(bool bBlock)
        {
            T Message = default(T);
            if(m_bDisposed)
            {
                return Message;
            }
            do
            {
                Monitor.Enter(m_Queue);
                if(m_Queue.Count > 0)
                {
                    Message = m_Queue.Dequeue();
                }
                Monitor.Exit(m_Queue);
                if(Message == null)
                {
                    m_AutoResetEvent.WaitOne(bBlock ? 100 : 0, false);
                }
            }
            while(bBlock && Message == null && m_bDisposed == false);
            return Message;
        }

        /// <summary>
        /// Take the last received message, but don't remove it from the queue
        /// </summary>
        /// <param name="bBlock">Whether to wait to receive the message or just take the last message without waiting</param>
        /// <returns>The last received message or null</returns>
        public T Peek(bool bBlock)
        {
            T Message = default(T);
            if(m_bDisposed)
            {
                return Message;
            }
            do
            {
                Monitor.Enter(m_Queue);
                if(m_Queue.Count > 0)
                {
                    Message = m_Queue.Peek();
                }
                Monitor.Exit(m_Queue);
                if(Message == null)
                {
                    m_AutoResetEvent.WaitOne(bBlock ? 100 : 0, false);
                }
            }
            while(bBlock && Message == null && m_bDisposed == false);
            return Message;
        }
    }
}
