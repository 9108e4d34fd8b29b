/*
 * Raises an event on a new, named thread for each call so the caller does not wait for the
 * handlers. The delegate is invoked late-bound with sender and event args, so its signature must
 * accept exactly those two arguments. Any exception, including a signature mismatch, is swallowed
 * on that thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;



namespace Valmebex.Utilities
{

    public class EventTriggerThread
    {
        #region Private Members

        private readonly EventArgs m_eventArgs;

        private readonly object m_sender;
        private readonly Delegate m_delegate;

        #endregion Private Members


        #region Constructors

        public EventTriggerThread(Delegate a_delegate, object sender,
                                  EventArgs e)
        {
            this.m_delegate = a_delegate;
            this.m_sender = sender;
            this.m_eventArgs = e;
        }

        #endregion Constructors

        #region Public Members

        public void ThreadProc()
        {
            try
            {
                if (m_delegate != null)
                {
                    m_delegate.DynamicInvoke(new object[] { m_sender, m_eventArgs });
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Static Methods

        public static void Trigger(Delegate a_delegate, object sender,
                                     EventArgs e)
        {
            if (a_delegate == null)
            {
                return;
            }

            EventTriggerThread triggerThread =
                new EventTriggerThread(a_delegate, sender, e);

            // This is a foreground thread, so the process stays alive until the handlers return.
            // Separate triggers run with no ordering between them.
            new Thread(new ThreadStart(triggerThread.ThreadProc))
            { Name = "Event Trigger" }.Start();
        }

    }

    #endregion Static Methods
}
