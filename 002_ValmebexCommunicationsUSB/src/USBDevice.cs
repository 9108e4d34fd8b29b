/*
 * Wraps one WinUSB device as a command-and-prompt session. SendAsync can wait for the unit's
 * prompt, then writes the command with a carriage return on the first bulk-out pipe and queues an
 * echo. ReadLoop runs on its own thread, polls the first bulk-in pipe and splits incoming text
 * into data chunks and a prompt. Everything read or echoed goes through a locked queue that
 * QueueHandleLoop drains on a thread-pool thread, raising Activity for each entry and
 * ResponseReceived when a prompt follows a response. ReadyForInput and IsReadPaused drive the two
 * manual-reset events that hold back waiting senders and the reader, and Stop clears IsRunning so
 * both loops end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading;

namespace Valmebex.Communications.USB
{
    public class USBDevice : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// Shared by all instances: SendAsync encodes commands with it and ReadLoop decodes reads
        /// with it, so changing it alters both directions.
        /// </summary>
        static public Encoding Encoding = Encoding.GetEncoding(1252);

        /// <summary>
        /// ReadLoop treats a read that begins with this exact sequence as the unit's prompt, which
        /// ends the current response; its trailing null is the same character as BUFFER_TERM.
        /// </summary>
        public const string PROMPT = "\r\n> \0";

        /// <summary>
        /// Marks the end of a buffer: SendAsync appends it and then swaps it for a carriage return,
        /// GetUsefulData cuts reads at its first occurrence, and QueueHandleLoop strips it from
        /// every entry.
        /// </summary>
        public const string BUFFER_TERM = "\0";

        /// <summary>
        /// Removed once from the end of the accumulated response before it is queued, because the
        /// prompt itself begins with the same pair.
        /// </summary>
        public const string RESPONSE_TRIM = "\r\n";
    
        /// <summary>
        /// Milliseconds QueueHandleLoop waits for a signal before it checks IsRunning again, so it
        /// exits within about two seconds of Stop even when nothing is queued.
        /// </summary>
        private const int OUTPUT_TIMEOUT = 2000;

        #endregion


        #region Delegate Declarations

        public delegate void DisconnectedDelegate(USBDevice disconnectedDevice);

        private DisconnectedDelegate m_DisconnectedDelegate;
        public event DisconnectedDelegate Disconnected
        {
            add { m_DisconnectedDelegate += value; }
            remove { m_DisconnectedDelegate -= value; }
        }

        public delegate void ReconnectedDelegate(USBDevice reconnectedDevice);

        private ReconnectedDelegate m_ReconnectedDelegate;
        public event ReconnectedDelegate Reconnected
        {
            add { m_ReconnectedDelegate += value; }
            remove { m_ReconnectedDelegate -= value; }
        }

        public delegate void ForwardMessageDelegate(USBDevice sender, InputReceivedEventArgs e);

        /// <summary>
        /// Raised from the queue thread only when a Prompt entry is dequeued after a Response
        /// entry, and it carries that response.
        /// </summary>
        private ForwardMessageDelegate m_ResponseReceivedDelegate;
        public event ForwardMessageDelegate ResponseReceived
        {
            add { m_ResponseReceivedDelegate += value; }
            remove { m_ResponseReceivedDelegate -= value; }
        }

        /// <summary>
        /// Raised from the queue thread for every dequeued entry of any OutputType, simulated ones
        /// included.
        /// </summary>
        private ForwardMessageDelegate m_ActivityDelegate;
        public event ForwardMessageDelegate Activity
        {
            add { m_ActivityDelegate += value; }
            remove { m_ActivityDelegate -= value; }
        }

        public delegate bool VerifyMessageResponseDelegate(string a_ResponseToCheck);

        /// <summary>
        /// Set by Start and cleared by Stop; ReadLoop and QueueHandleLoop keep running only while
        /// it is true.
        /// </summary>
        public bool IsRunning { get; set; }
        #endregion

        #region Data Members

        Thread m_InputThread = null;
        /// <summary>
        /// Starts signalled so the reader runs. IsReadPaused resets it, and ReadLoop blocks on it
        /// only between bursts of data.
        /// </summary>
        ManualResetEvent readEvent = new ManualResetEvent(true);
        /// <summary>
        /// Signalled while the unit has shown its prompt. WaitForPrompt blocks on it, setting
        /// ReadyForInput false resets it, and InformOfDisconnect sets it so waiters are released
        /// when the unit goes away.
        /// </summary>
        ManualResetEvent waitForPromptEvent = new ManualResetEvent(true);

        private IntPtr m_Handle;

        /// <summary>
        /// Held by Stop while it marks the device disconnected and closes it, so concurrent Stop
        /// calls close the device one at a time.
        /// </summary>
        object readWriteLock = new object();

        /// <summary>
        /// True while ReadLoop is executing; Start checks it so that a second call starts neither
        /// another reader nor another queue loop.
        /// </summary>
        private bool m_IsReading = false;
        /// <summary>
        /// Set by sends and by received data; ReadLoop clears it after an idle period longer than
        /// m_StreamTimeout.
        /// </summary>
        private bool m_IsStreaming = false;
        private InputReceivedEventArgs m_PromptInputArgs = null;

        private WinUSBBulkPipe m_DefaultReadPipe;
        private WinUSBBulkPipe m_DefaultWritePipe;
        private bool m_ReadyForInput = false;
        private bool m_IsReadPaused = false;
        private WinUSBDevice m_WinUSBDevice;
        private bool m_IsConnected = true;
        private DateTime m_LastActivityTime = DateTime.Now;
        /// <summary>
        /// Five seconds without data, after which ReadLoop drops m_IsStreaming.
        /// </summary>
        private TimeSpan m_StreamTimeout = new TimeSpan(0, 0, 0, 0, 5000);

        /// <summary>
        /// Filled by the reader and by senders under outputLock and drained by QueueHandleLoop;
        /// m_QueueAutoResetEvent wakes the drainer after each enqueue.
        /// </summary>
        private Queue<OutputEntry> m_OutputQueue = new Queue<OutputEntry>();
        private AutoResetEvent m_QueueAutoResetEvent = new AutoResetEvent(false);
        private object outputLock = new object();

        /// <summary>
        /// Reported in the data log line and reset to zero whenever data arrives.
        /// </summary>
        private int m_ReadsSinceLastData = 0;

        /// <summary>
        /// Most recent Response entry seen by QueueHandleLoop, kept until the next Prompt entry
        /// fires ResponseReceived with it and clears it.
        /// </summary>
        private InputReceivedEventArgs m_LastResponse = null;
        #endregion

        #region Properties
        
        /// <summary>
        /// Chosen once by DetectDefaultEndPoints; ReadLoop reads only from this pipe.
        /// </summary>
        private WinUSBBulkPipe DefaultReadPipe
        {
            get
            {
                return m_DefaultReadPipe;
            }
            set
            {
                m_DefaultReadPipe = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DefaultReadPipe"));
                }
            }
        }

        private WinUSBBulkPipe DefaultWritePipe
        {
            get
            {
                return m_DefaultWritePipe;
            }
            set
            {
                m_DefaultWritePipe = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("DefaultWritePipe"));
                }
            }
        }

        /// <summary>
        /// Setting it true releases anyone in WaitForPrompt. Setting it false makes later waiters
        /// block until the next prompt is read or the wait times out, and every non-prompt read and
        /// every write sets it false.
        /// </summary>
        public bool ReadyForInput
        {
            get
            {
                return m_ReadyForInput;
            }
            set
            {
                m_ReadyForInput = value;
                if (value == true)
                {
                    waitForPromptEvent.Set();
                    USBEvents.NotifyCommsEventOccured(this, "++ READY FOR INPUT ++", MessageType.Detailed);
                }
                else
                {
                    waitForPromptEvent.Reset();
                    USBEvents.NotifyCommsEventOccured(this, "-- NOT READY FOR INPUT --", MessageType.Detailed);
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ReadyForInput"));
                }
            }
        }

        /// <summary>
        /// Pausing resets readEvent, but ReadLoop checks that event only after an empty read ends a
        /// burst, so data that is already streaming keeps being read.
        /// </summary>
        public bool IsReadPaused
        {
            get
            {
                return m_IsReadPaused;
            }
            set
            {
                m_IsReadPaused = value;
                if (value == true)
                {
                    readEvent.Reset();
                }
                else
                {
                    readEvent.Set();
                }
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsReadPaused"));
                }
            }
        }

        public WinUSBDevice WinUSBDevice
        {
            get
            {
                return m_WinUSBDevice;
            }
            set
            {
                m_WinUSBDevice = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("WinUSBDevice"));
                }
            }
        }

        /// <summary>
        /// Starts true and only Stop sets it false; SendAsync skips the write while it is false, so
        /// sends made after Stop report failure.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return m_IsConnected;
            }
            private set
            {
                m_IsConnected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsConnected"));
                }
            }
        }

        public int ReadsSinceLastData
        {
            get
            {
                return m_ReadsSinceLastData;
            }
            set
            {
                m_ReadsSinceLastData = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("ReadsSinceLastData"));
                }
            }
        }
        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Picks the default pipes before Start, because the read loop uses DefaultReadPipe as soon
        /// as it runs.
        /// </summary>
        internal USBDevice(WinUSBDevice device)
        {
            m_WinUSBDevice = device;
            DetectDefaultEndPoints();
            Start();
        }

        /// <summary>
        /// Releases the three event handles owned by this instance.
        /// </summary>
        ~USBDevice()
        {
            readEvent.Close();
            m_QueueAutoResetEvent.Close();
            waitForPromptEvent.Close();
        }
        #endregion

        #region T2 Version 3 specific writes

        /// <summary>
        /// Writes raw bytes with no terminator, no echo entry and no IsConnected check.
        /// ReadyForInput is cleared first so that a following WaitForPrompt waits for the unit's
        /// next prompt.
        /// </summary>
        public bool WriteToDefaultPipe(byte[] data, ref long lengthTransfered)
        {
            ReadyForInput = false;
            return DefaultWritePipe.WriteToPipe(data, ref lengthTransfered);
        }
        #endregion

        #region Send/Write Data

        /// <summary>
        /// Waits for the prompt before writing.
        /// </summary>
        public bool SendAsync(string a_Data)
        {
            return SendAsync(a_Data, true);
        }
        
        /// <summary>
        /// Returns true only when the write succeeds. An empty string sends a single zero byte,
        /// which is how WaitForPrompt asks the unit for a prompt. Example: "abc" becomes "abc\0",
        /// the bytes of "abc\r" are written, and "abc\0" is queued as the echo.
        /// </summary>
        public bool SendAsync(string a_Data, bool a_WaitForPrompt)
        {
            USBEvents.NotifyCommsEventOccured(this, "Sending Async @ USBDevice.", MessageType.Detailed);
            // Appending the terminator here and trimming it again below keeps it in the echo entry
            // while the wire gets a carriage return instead.
            if (a_Data.Length > 0)
            {
                a_Data = a_Data + BUFFER_TERM;
            }
            bool returnValue = true;
            if (a_WaitForPrompt)
            {
                // WaitForPrompt itself calls this method with a_WaitForPrompt false, and that is
                // what stops the call from recursing.
                WaitForPrompt();
            }
            bool success = false;

            USBEvents.NotifyCommsEventOccured(this, "Entered USBDevice Write lock.", MessageType.Detailed);
            byte[] data = null;
            if (a_Data.Length > 0)
            {
                //Entry was not empty, convert to byte array with "\r" replacing the BUFFER_TERM
                data = Encoding.GetBytes(a_Data.TrimEnd(new char[] { BUFFER_TERM[0] }) + "\r");

            }
            else
            {
                //Only an empty terminator, send buffer term only.
                data = new byte[] { 0 };
            }

            // When the device is disconnected nothing is written, success stays false and no echo
            // is queued.
            if (IsConnected)
            {
                // Cleared before the write so that the prompt following the command is what marks
                // the unit ready again.
                ReadyForInput = false;
                success = DefaultWritePipe.WriteToPipe(data);
            }
            USBEvents.NotifyCommsEventOccured(this, "Exited USBDevice Write lock.", MessageType.Detailed);

            if (success == false)
            {
                returnValue = false;
            }
            if (returnValue)
            {
                // A successful write counts as activity for the streaming timeout.
                m_IsStreaming = true;
                m_LastActivityTime = DateTime.Now;
                AddToOutputQueue(a_Data, OutputType.Echo);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        #region Input stream handling methods and delegates

        /// <summary>
        /// Takes the first In pipe and the first Out pipe in the device's pipe order and ignores
        /// later pipes of each direction; the casts require both to be bulk pipes. If no pipe of a
        /// direction exists, the matching property stays null.
        /// </summary>
        private void DetectDefaultEndPoints()
        {
            WinUSBPipe[] pipes = m_WinUSBDevice.Pipes;
            foreach (WinUSBPipe pipe in pipes)
            {
                switch (pipe.PipeInformation.Direction)
                {
                    case PipeDirection.In:
                        if (DefaultReadPipe == null)
                        {
                            DefaultReadPipe = (WinUSBBulkPipe)pipe;
                        }
                        break;
                    case PipeDirection.Out:
                        if (DefaultWritePipe == null)
                        {
                            DefaultWritePipe = (WinUSBBulkPipe)pipe;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Unpauses reading so the prompt can be seen, asks for a prompt with an empty send if none
        /// is pending, waits up to 4000 ms and then restores the earlier pause state. It returns
        /// the same way whether the prompt arrived or the wait timed out.
        /// </summary>
        public void WaitForPrompt()
        {
            bool previousReadPaused = IsReadPaused;
            IsReadPaused = false;
            if (!ReadyForInput)
            {
                USBEvents.NotifyCommsEventOccured(this, "Requesting prompt...", MessageType.Basic);
                SimulateEcho("Requesting prompt...");
                SendAsync(string.Empty, false);
            }
            else
            {
                USBEvents.NotifyCommsEventOccured(this, "Prompt already avaliable.", MessageType.Basic);
            }
            waitForPromptEvent.WaitOne(4000);

            IsReadPaused = previousReadPaused;
        }

        #endregion

        #region Start, Stop and other Controls
        //Stop and start are called only internally by the USB communications class and need to be set public if used elsewhere.
        private List<string> DivideString(string input)
        {
            // Splits input into pieces of at most 64 characters after making sure it ends with
            // BUFFER_TERM. A 130-character string plus its terminator gives pieces of 64, 64 and
            // 3, and an empty string gives one piece holding only the terminator.
            List<string> returnValue = new List<string>();
            string tempString = "";
            if (!input.EndsWith(BUFFER_TERM))
            {
                input += BUFFER_TERM;
            }
            foreach (char currentChar in input)
            {
                if (tempString.Length < 64)
                {
                    tempString = tempString + currentChar;
                }
                else
                {
                    returnValue.Add(tempString);
                    tempString = currentChar.ToString();

                }
            }
            returnValue.Add(tempString);
            return returnValue;
        }

        /// <summary>
        /// Stops first only if the device is still connected, stores the new handle, picks the default pipes of the reopened
        /// device again, restarts the loops and then raises Reconnected on the caller's thread.
        /// </summary>
        public void Reconnect(IntPtr newHandle)
        {
            if (IsConnected)
            {
                Stop();
            }
            m_Handle = newHandle;
            // The pipes of the closed handle no longer work, so the default pipes are picked again
            DefaultReadPipe = null;
            DefaultWritePipe = null;
            DetectDefaultEndPoints();
            Start();
            if (m_ReconnectedDelegate != null)
            {
                m_ReconnectedDelegate(this);
            }
        }

        /// <summary>
        /// Closes the device and then raises Disconnected synchronously on the caller's thread,
        /// which also releases any WaitForPrompt waiter.
        /// </summary>
        public void DisconnectDevice()
        {
            Stop();
            InformOfDisconnect();
        }
        
        /// <summary>
        /// Does nothing while ReadLoop is still running. Otherwise it sets IsRunning and IsConnected before
        /// starting the loops, since both exit at once when it is false, and it queues a new drain
        /// loop on every call.
        /// </summary>
        internal void Start()
        {
            if (!m_IsReading)
            {
                IsRunning = true;
                IsConnected = true;
                if (m_InputThread == null || !m_InputThread.IsAlive)
                {
                    // A thread that has ended cannot be started again, so each restart gets a new one.
                    m_InputThread = new Thread(new ThreadStart(ReadLoop));
                }
                this.StartQueueLoop();
                if (!this.m_InputThread.IsAlive)
                {
                    this.m_InputThread.Name = "Input check thread for " + m_WinUSBDevice.Path;
                    this.m_InputThread.Start();
                }
            }
        }

        /// <summary>
        /// For this module it only disconnects from the device so that it can be re-connected to.
        /// </summary>
        internal void Stop()
        {
            // Cleared first so that both loops stop after their current pass.
            IsRunning = false;

            lock (readWriteLock)
            {
                IsConnected = false;
                if (m_WinUSBDevice != null)
                {
                    m_WinUSBDevice.Close();
                }
            }

            if (!IsRunning)
            {
                USBEvents.NotifyCommsEventOccured(this, "USBDevice handle closed", MessageType.Detailed);
            }
            else
            {
                USBEvents.NotifyCommsEventOccured(this, "USBDevice handle FAILED to close", MessageType.Detailed);
            }

        }

        public void PauseRead()
        {
            IsReadPaused = true;
        }

        /// <summary>
        /// Blocks the calling thread for pauseTime while reading is paused, then resumes reading.
        /// </summary>
        public void PauseRead(TimeSpan pauseTime)
        {
            IsReadPaused = true;
            new AutoResetEvent(false).WaitOne(pauseTime);
            IsReadPaused = false;
        }

        public void ResumeRead()
        {
            IsReadPaused = false;
        }

        public void ZeroReadCounter()
        {
            ReadsSinceLastData = 0;
        }

        /// <summary>
        /// Injects text into the output queue as if it came from the unit. The entry is marked
        /// simulated so its event args report FromDevice false, and a simulated Response is still
        /// paired with the next Prompt to fire ResponseReceived.
        /// </summary>
        public void SimulateOutput(string output, bool isResponse)
        {
            if (isResponse)
            {
                AddToOutputQueue(new OutputEntry(OutputType.Response, output) { IsSimulated = true });
            }
            else
            {
                AddToOutputQueue(new OutputEntry(OutputType.Data, output) { IsSimulated = true });
            }
        }

        /// <summary>
        /// Queued as a simulated echo; WaitForPrompt uses it to show the prompt request in the
        /// activity stream.
        /// </summary>
        public void SimulateEcho(string data)
        {
            AddToOutputQueue(new OutputEntry(OutputType.Echo, data) { IsSimulated = true });
        }
        #endregion

        #region Read Loop and support Delegates

        /// <summary>
        /// This is the read loop, the child thread that will constantly be waiting for info to be availiable for the device.
        /// </summary>
        private void ReadLoop()
        {
            // Marks the reader active so that Start launches no second reader until this method
            // returns.
            m_IsReading = true;
            // Collects the data chunks since the last prompt; when the prompt arrives it becomes
            // the Response entry and is emptied. Reads "12.5\r\n\0" and then "\r\n> \0" give data
            // "12.5\r\n", then response "12.5", then a prompt entry.
            StringBuilder responseBuffer = new StringBuilder();
            while (IsRunning)
            {
                // Blocks only while reading is paused; the inner loop reads until an empty read
                // and then control returns here.
                readEvent.WaitOne(); //This thread will pause until someone sets the event.
                while (IsRunning)
                {
                    bool isStillConnected = false; 
                    string data = string.Empty;
                    byte[] byteData = null;
                    //Check that device is intact
                    byteData = DefaultReadPipe.ReadFromPipe();
                    // The connection is checked after every read, empty ones included, so an
                    // unplugged unit is noticed within one read cycle.
                    isStillConnected = m_WinUSBDevice.CheckDeviceConnection();
                    if (isStillConnected)
                    {
                        if (byteData != null)
                        {
                            data = Encoding.GetString(byteData);
                        }
                        if (data.Length > 0) //We have received data
                        {
                            m_LastActivityTime = DateTime.Now;
                            m_IsStreaming = true;
                            USBEvents.NotifyCommsEventOccured(this, string.Format("{0} - {1} bytes ({2} empty reads previously).", data, data.Length, ReadsSinceLastData), MessageType.Data);
                            ZeroReadCounter();
                            
                            // A read counts as a prompt only if it starts with the full PROMPT
                            // sequence; a prompt that arrives after other text in the same read is
                            // handled as data and cut at its null.
                            if (data.StartsWith(PROMPT))
                            {
                                ReadyForInput = true;
                                string currentResponse = responseBuffer.ToString();
                                if (currentResponse.EndsWith(RESPONSE_TRIM))
                                {
                                    // Only one trailing CR LF is removed.
                                    currentResponse = currentResponse.Remove(currentResponse.Length - 2);
                                }
                                // The response is queued before the prompt so that the queue loop
                                // has it stored when the Prompt entry fires ResponseReceived. An
                                // empty response is still queued and still fires it.
                                AddToOutputQueue(currentResponse, OutputType.Response);
                                AddToOutputQueue(PROMPT, OutputType.Prompt);

                                USBEvents.NotifyCommsEventOccured(this, "Prompt received @ USBComms", MessageType.Basic);
                                responseBuffer.Remove(0, responseBuffer.Length);
                            }
                            else
                            {
                                ReadyForInput = false;
                                // Everything from the first null onward in this read is dropped.
                                string strippedData = GetUsefulData(data);
                                responseBuffer.Append(strippedData);
                                AddToOutputQueue(strippedData, OutputType.Data);
                            }
                        }
                        else 
                        {
                            //No data. Streaming
                            if (DateTime.Now.Subtract(m_LastActivityTime) > m_StreamTimeout && m_IsStreaming)
                            {
                                // After more than m_StreamTimeout without data, the streaming flag
                                // drops and the timer restarts.
                                m_LastActivityTime = DateTime.Now;
                                m_IsStreaming = false;
                            }
                            // An empty read ends the burst and sends control back to wait on
                            // readEvent.
                            break;
                        }
                    }
                    else
                    {
                        // Disconnected is raised on this reader thread before the device is
                        // closed; Stop then clears IsRunning so both loops end.
                        InformOfDisconnect();
                        Stop(); //We must close and mark the deleted so as to fully remove it
                        break;
                    }
                    Thread.Sleep(1); //Try to make the system fire every millisecond when operating at speed.
                }
            }
            m_IsReading = false;
        }

        /// <summary>
        /// Returns the text before the first BUFFER_TERM, or the whole input if there is none;
        /// "ab\0cd" gives "ab".
        /// </summary>
        private string GetUsefulData(string input)
        {
            if (input.Contains(BUFFER_TERM))
            {
                int index = input.IndexOf(BUFFER_TERM, StringComparison.Ordinal);
                return input.Substring(0, index);
            }
            else
            {
                return input;
            }
        }

        /// <summary>
        /// Sets the prompt event first so that a sender blocked in WaitForPrompt returns instead of
        /// waiting out its timeout.
        /// </summary>
        private void InformOfDisconnect()
        {
            waitForPromptEvent.Set();
            if (m_DisconnectedDelegate != null)
            {
                m_DisconnectedDelegate(this);
            }
        }

        /// <summary>
        /// Raises Disconnected on a new named thread so the caller does not block on the handlers.
        /// </summary>
        private void FireDisconnectedEvent()
        {
            Thread disconnectedThread = new Thread(new ThreadStart(FireDisconnected));
            disconnectedThread.Name = "Disconnected Event Thread (" + m_WinUSBDevice.Path + ")";
            disconnectedThread.Start();
        }

        private void FireDisconnected()
        {
            if (m_DisconnectedDelegate != null)
            {
                m_DisconnectedDelegate(this);
            }
        }
        #endregion

        #region Output Queue Handling

        /// <summary>
        /// Each call queues a new drain loop, which ends once IsRunning is false.
        /// </summary>
        private void StartQueueLoop()
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(QueueHandleLoop));
        }

        private void AddToOutputQueue(string output, OutputType type)
        {
            OutputEntry newEntry = new OutputEntry(type, output);
            AddToOutputQueue(newEntry);
        }

        /// <summary>
        /// Only the enqueue is locked. Signalling after the lock is released wakes the drain loop,
        /// and several enqueues made before it wakes are all drained in one pass.
        /// </summary>
        private void AddToOutputQueue(OutputEntry output)
        {
            lock (outputLock)
            {
                m_OutputQueue.Enqueue(output);
            }
            m_QueueAutoResetEvent.Set();
        }

        /// <summary>
        /// Timestamped when created, so Activity events carry the time the text was queued, not the
        /// time it was delivered.
        /// </summary>
        private class OutputEntry
        {

            private string _Data = string.Empty;
            private OutputType _Type;

            public bool IsSimulated { get; set; }

            public string Data
            {
                get { return _Data; }
            }

            public OutputType OutputType
            {
                get
                {
                    return _Type;
                }
            }

            public DateTime TimeStamp { get; set; }

            public OutputEntry(OutputType type, string data)
            {
                IsSimulated = false;
                _Type = type;
                _Data = data;
                TimeStamp = DateTime.Now;
            }
        }


        /// <summary>
        /// Waits for an enqueue signal or the timeout, then drains the queue and checks the count
        /// again under the lock before each dequeue. Handlers run on this thread in queue order, so
        /// a slow handler delays every later entry.
        /// </summary>
        private void QueueHandleLoop(object state)
        {
            while (IsRunning)
            {
                m_QueueAutoResetEvent.WaitOne(OUTPUT_TIMEOUT);
                while (m_OutputQueue.Count > 0)
                {
                    OutputEntry current = null;
                    lock (outputLock)
                    {
                        if (m_OutputQueue.Count > 0)
                        {
                            current = m_OutputQueue.Dequeue();
                        }
                    }
                    if (current != null)
                    {
                        // BUFFER_TERM characters are stripped here, so echoes and simulated text
                        // reach handlers without nulls.
                        InputReceivedEventArgs eventArgs = new InputReceivedEventArgs(current.TimeStamp, current.Data.Replace(BUFFER_TERM, string.Empty), current.OutputType);
                        eventArgs.FromDevice = !current.IsSimulated;

                        if (current.OutputType == OutputType.Response)
                        {
                            m_LastResponse = eventArgs;
                        }
                        if (m_ActivityDelegate != null)
                        {
                            m_ActivityDelegate(this, eventArgs);
                        }
                        // A prompt with no stored response fires only Activity.
                        if (current.OutputType == OutputType.Prompt)
                        {
                            //We have reached a prompt. Fire Response if there was one.
                            if (m_LastResponse != null)
                            {
                                if (m_ResponseReceivedDelegate != null)
                                {
                                    m_ResponseReceivedDelegate(this, m_LastResponse);
                                }
                                m_LastResponse = null;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
