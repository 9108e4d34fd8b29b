/*
 * Tests file logging, folder watching, timeouts and low-level helpers against a temporary folder.
 * xUnit creates a new class instance for each test, so each test gets a fresh folder, which
 * Dispose deletes along with its contents. ApplicationLog is a shared singleton, so each test that
 * uses it points Location at its own folder and removes its NewMessageArrived handler in finally.
 * Asynchronous results from the log writer, watchers and timers are awaited with
 * StandInLoggers.WaitFor before asserting. The remaining tests check key validation, progress bar
 * state, bit fields, struct marshalling, date rounding and the Win32 find-data layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using Valmebex.Win32;
using Xunit;

namespace Valmebex.Tests.CommonLib
{
    public class LogWatchAndBitsTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps repeated or parallel runs from sharing a folder.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "lib-" + Guid.NewGuid().ToString("N"));

        public LogWatchAndBitsTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void TheApplicationLogWritesTodaysFileAndPurgesOldOnes()
        {
            // Seven stale .log files give the purge something to remove when today's file is
            // written.
            for (int i = 0; i < 7; i++)
            {
                File.WriteAllText(Path.Combine(m_Folder, "old" + i + ".log"), "old");
            }
            ApplicationLog log = ApplicationLog.Instance;
            log.Location = m_Folder;
            List<string> arrived = new List<string>();
            // Handlers may run on another thread, so additions to the list are locked.
            ApplicationLog.NewMessageArrivedDel handler = (type, time, message) => { lock (arrived) arrived.Add(type + ":" + message); };
            log.NewMessageArrived += handler;
            try
            {
                log.Message(DateTime.Now, "Info", "Logger read");
                log.Error("Modem failed");
                // Writing happens asynchronously; the wait ends once MessageList(10) holds both
                // messages.
                Assert.True(StandInLoggers.WaitFor(() => log.MessageList(10).Count == 2));
            }
            finally
            {
                log.NewMessageArrived -= handler;
            }

            // Messages arrive in the order they were logged, and Error gives the type Error.
            Assert.Equal(new[] { "Info:Logger read", "Error:Modem failed" }, arrived);
            // MessageList(1) holds the latest entry as a string.
            Assert.Contains("Modem failed", (string)log.MessageList(1)[0]);
            // Today's file is named with the current culture's long date format plus .log.
            Assert.True(File.Exists(Path.Combine(m_Folder, DateTime.Now.ToLongDateString() + ".log")));
            // After purging, the folder holds no more than MaxLogFiles plus one .log files,
            // despite the seven old ones.
            Assert.True(Directory.GetFiles(m_Folder, "*.log").Length <= log.MaxLogFiles + 1);
        }

        [Fact]
        public void AnApplicationLogThatCannotOpenItsFileGoesOnWithTheNextMessage()
        {
            ApplicationLog log = ApplicationLog.Instance;
            log.Location = m_Folder;
            string today = Path.Combine(m_Folder, DateTime.Now.ToLongDateString() + ".log");
            // A directory with today's log file name makes opening the file fail.
            Directory.CreateDirectory(today);
            List<string> arrived = new List<string>();
            ApplicationLog.NewMessageArrivedDel handler = (type, time, message) => { lock (arrived) arrived.Add(type + ":" + message); };
            log.NewMessageArrived += handler;
            try
            {
                log.Message(DateTime.Now, "Info", "Logger read");
                Assert.True(StandInLoggers.WaitFor(() => arrived.Count > 0));
                // The pause lets any further event arrive, so the next assertion shows that the
                // failure raised no extra message.
                Thread.Sleep(500);
                Assert.Equal(new[] { "Info:Logger read" }, arrived);

                // Once the directory is gone the next message is written normally; only this
                // message is expected in MessageList, so the unwritten first message does not
                // appear there.
                Directory.Delete(today);
                log.Message(DateTime.Now, "Info", "Modem read");
                Assert.True(StandInLoggers.WaitFor(() => log.MessageList(10).Count == 1, 5000));
            }
            finally
            {
                log.NewMessageArrived -= handler;
            }
            Assert.Contains("Modem read", (string)log.MessageList(1)[0]);
        }

        [Fact]
        public void AWatchedFolderReportsNewFilesThatMatchItsFilters()
        {
            List<string> found = new List<string>();
            using (FileWatchItem watch = new FileWatchItem())
            {
                watch.Path = m_Folder;
                // Filters is a semicolon-separated list of patterns; b.dat matches neither of
                // them.
                watch.Filters = "*.csv;*.txt";
                watch.NewFileArrived += (sender, name) => { lock (found) found.Add(Path.GetFileName(name)); };
                watch.Started = true;
                File.WriteAllText(Path.Combine(m_Folder, "a.csv"), "1");
                File.WriteAllText(Path.Combine(m_Folder, "b.dat"), "1");
                File.WriteAllText(Path.Combine(m_Folder, "c.txt"), "1");
                Assert.True(StandInLoggers.WaitFor(() => found.Count >= 2));
                // The extra time inside the using block lets late or repeated change events
                // arrive, and Distinct below absorbs any repeats.
                Thread.Sleep(200);
            }
            Assert.Equal(new[] { "a.csv", "c.txt" }, found.Distinct().OrderBy(name => name).ToArray());
        }

        [Fact]
        public void TheFilesAlreadyInAWatchedFolderAreReportedByItsFilters()
        {
            File.WriteAllText(Path.Combine(m_Folder, "a.csv"), "1");
            File.WriteAllText(Path.Combine(m_Folder, "b.dat"), "1");
            File.WriteAllText(Path.Combine(m_Folder, "c.txt"), "1");
            List<string> found = new List<string>();
            using (FileWatchItem watch = new FileWatchItem())
            {
                watch.Path = m_Folder;
                watch.Filters = "*.csv;*.txt";
                watch.NewFileArrived += (sender, name) => found.Add(Path.GetFileName(name));
                // ExistingFiles reports the matching files already present before it returns, so
                // no wait or lock is needed.
                watch.ExistingFiles();
            }
            Assert.Equal(new[] { "a.csv", "c.txt" }, found.OrderBy(name => name).ToArray());
        }

        [Fact]
        public void APolledFolderReportsItsMatchingFilesOnEachTick()
        {
            File.WriteAllText(Path.Combine(m_Folder, "a.csv"), "1");
            File.WriteAllText(Path.Combine(m_Folder, "b.dat"), "1");
            List<string> found = new List<string>();
            FileWatchItemPoll poll = new FileWatchItemPoll();
            // Setting Path to a missing folder creates that folder, as the Exists check below
            // shows; Path is then moved to the real folder.
            poll.Path = Path.Combine(m_Folder, "created");
            poll.Path = m_Folder;
            poll.Filters = "*.csv";
            poll.Interval = 50;
            poll.NewFileArrived += (sender, name) => { lock (found) found.Add(Path.GetFileName(name)); };
            poll.Started = true;
            // a.csv stays in the folder, so each tick reports it again; two reports mean at least
            // two ticks ran.
            Assert.True(StandInLoggers.WaitFor(() => found.Count >= 2));
            poll.Dispose();

            Assert.True(Directory.Exists(Path.Combine(m_Folder, "created")));
            Assert.All(found, name => Assert.Equal("a.csv", name));
        }

        [Fact]
        public void APolledFolderThatIsRemovedIsLoggedAndPollingGoesOn()
        {
            string watched = Path.Combine(m_Folder, "watched");
            Directory.CreateDirectory(watched);
            ApplicationLog log = ApplicationLog.Instance;
            log.Location = m_Folder;
            List<string> logged = new List<string>();
            ApplicationLog.NewMessageArrivedDel handler = (type, time, message) => { lock (logged) logged.Add(message); };
            log.NewMessageArrived += handler;
            FileWatchItemPoll poll = new FileWatchItemPoll();
            try
            {
                poll.Path = watched;
                poll.Filters = "*.csv";
                poll.Interval = 50;
                poll.NewFileArrived += (sender, name) => { };
                poll.Started = true;
                Directory.Delete(watched);
                // Once the folder is deleted, ticks log HuntFiles errors; two or more such
                // messages show that polling went on after the first failure.
                Assert.True(StandInLoggers.WaitFor(() => { lock (logged) return logged.Count(m => m.Contains("HuntFiles error")) >= 2; }));
            }
            finally
            {
                poll.Dispose();
                log.NewMessageArrived -= handler;
            }
        }

        [Fact]
        public void TimeoutFlagIsReachedAfterItsInterval()
        {
            // The flag starts unset and becomes Reached once 100 ms have passed; the wait allows
            // up to five seconds.
            TimeoutFlag flag = new TimeoutFlag(100);
            Assert.False(flag.Reached);
            Assert.True(StandInLoggers.WaitFor(() => flag.Reached, 5000));

            // Restarting clears the flag until the interval has passed again
            flag.Started = false;
            // Interval is changed while stopped, and starting again clears Reached.
            flag.Interval = 5000;
            flag.Started = true;
            Assert.False(flag.Reached);
            flag.Dispose();
            // After Dispose the flag reads as Reached.
            Assert.True(flag.Reached);
        }

        [Fact]
        public void EventsAreRaisedOnANewThread()
        {
            int caller = Thread.CurrentThread.ManagedThreadId;
            int raisedOn = caller;
            ManualResetEvent raised = new ManualResetEvent(false);
            EventHandler handler = (sender, e) => { raisedOn = Thread.CurrentThread.ManagedThreadId; raised.Set(); };
            // The handler runs on a thread other than the caller's, and the event bounds the wait
            // at five seconds.
            EventTriggerThread.Trigger(handler, this, EventArgs.Empty);

            Assert.True(raised.WaitOne(5000));
            Assert.NotEqual(caller, raisedOn);
        }

        [Theory]
        [InlineData("12", '5', true, false)]
        [InlineData("1.2", '.', true, true)]
        [InlineData("1.2", '-', false, false)]
        [InlineData("-1", '-', true, true)]
        [InlineData("12", 'x', true, true)]
        public void KeyPressesAreCheckedForNumbers(string text, char key, bool isFloat, bool blocked)
        {
            // Validate returns true when the key must be blocked. A digit passes, while a second
            // point, a second minus sign or a letter is blocked; a minus with isFloat false in
            // "1.2" passes.
            Assert.Equal(blocked, PWKeyPress.Validate(text, key, isFloat));
        }

        [Fact]
        public void PhoneAndFileNameKeysAreChecked()
        {
            // ValidatePhoneNumber uses the same sense and blocks letters, whereas ValidateFileName
            // answers true for the allowed 'a' and false for '?'.
            Assert.False(PWKeyPress.ValidatePhoneNumber('7'));
            Assert.True(PWKeyPress.ValidatePhoneNumber('a'));
            Assert.True(PWKeyPress.ValidateFileName('a'));
            Assert.False(PWKeyPress.ValidateFileName('?'));

            // Ctrl+C with nothing selected copies nothing
            using (TextBox box = new TextBox { Text = "07700900123" })
            {
                KeyEventArgs copy = new KeyEventArgs(Keys.Control | Keys.C);
                // With no selection, Ctrl+C is still reported as handled and the event is marked
                // Handled.
                Assert.True(PWKeyPress.CopyPasteTextBox(box, copy));
                Assert.True(copy.Handled);
            }
        }

        [Fact]
        public void TheProgressBarFollowsProgressAndAbort()
        {
            using (ProgressBar bar = new ProgressBar())
            {
                PWProgressBar progress = new PWProgressBar(bar);
                // Init is called before any progress is set, and again later to clear the abort.
                progress.Init();
                progress.Progress = 40;
                Assert.Equal(40, bar.Value);
                // 140 lies outside the ProgressBar default range of 0..100, so the value stays at
                // 40.
                progress.Progress = 140;
                Assert.Equal(40, bar.Value);
                progress.Abort = true;
                Assert.True(progress.HasAborted);
                progress.Init();
                Assert.False(progress.HasAborted);
            }
        }

        [Theory]
        [InlineData(0u, 4u, 0xFu, 0x0Fu)]
        [InlineData(4u, 4u, 0xFu, 0xF0u)]
        [InlineData(8u, 1u, 1u, 0x100u)]
        public void BitFlagsAreSetAtTheirStartBit(uint start, uint count, uint value, uint expected)
        {
            uint field = 0;
            // For start 4, count 4 and value 15 the field becomes 0xF0; GetBitField then reads the
            // same bits back from the field's bytes.
            BitConverterEx.SetBitFlag(ref field, start, count, value);
            Assert.Equal(expected, field);
            Assert.Equal((int)value, BitConverterEx.GetBitField(BitConverter.GetBytes(field), (int)start, (int)count, false, 0));
        }

        [Fact]
        public void SignedBitFlagsTakeNegativeValuesAndTheTopBit()
        {
            int field = -1;
            // Clearing the low four bits of -1, which has every bit set, leaves 0xFFFFFFF0, which
            // is -16.
            BitConverterEx.SetBitFlag(ref field, 0, 4, 0);
            Assert.Equal(-16, field);
            field = 0;
            // Setting only bit 31 gives the sign bit alone, which is int.MinValue.
            BitConverterEx.SetBitFlag(ref field, 31, 1, 1);
            Assert.Equal(int.MinValue, field);
        }

        /// <summary>
        /// Sequential layout keeps the order int, float, uint, four bytes each and twelve in all,
        /// which the 12-byte buffer below relies on.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
        public struct Reading
        {
            public int Channel;
            public float Value;
            public uint Time;
        }

        [Fact]
        public void StructsBecomeBytesAndBack()
        {
            // The struct is boxed because GetBytes and ToObject take it by ref as object.
            object reading = new Reading { Channel = 3, Value = 12.5f, Time = 1000 };
            byte[] bytes = new byte[12];
            // GetBytes returns the number of bytes it wrote, and Channel is stored first.
            Assert.Equal(12, BitConverterEx.GetBytes(ref reading, bytes, 0));
            Assert.Equal(3, BitConverter.ToInt32(bytes, 0));

            object copy = new Reading();
            BitConverterEx.ToObject(bytes, 0, ref copy);
            // Equal on boxed structs compares them field by field.
            Assert.Equal(reading, copy);
        }

        [Theory]
        [InlineData("2024-03-03 15:20:00", "2024-02-26")] // Sunday
        [InlineData("2024-03-06 15:20:00", "2024-03-04")] // Wednesday
        [InlineData("2024-03-04 15:20:00", "2024-03-04")] // Monday
        public void WeeklyRoundingGoesBackToMonday(string value, string monday)
        {
            // A seven-day interval rounds back to Monday at midnight; Sunday 3 March goes back six
            // days to 26 February.
            Assert.Equal(DateTime.Parse(monday), DateTimeUtilities.RoundDateTimeDown(DateTime.Parse(value), TimeSpan.FromDays(7)));
        }

        [Fact]
        public void RoundingKeepsWholeIntervals()
        {
            Assert.Equal(new DateTime(2024, 3, 4, 15, 15, 0), DateTimeUtilities.RoundDateTimeDown(new DateTime(2024, 3, 4, 15, 22, 41), TimeSpan.FromMinutes(15)));
            // A 31-day interval rounds back to midnight on the first of the month, so 20 March
            // goes to 1 March.
            Assert.Equal(new DateTime(2024, 3, 1), DateTimeUtilities.RoundDateTimeDown(new DateTime(2024, 3, 20, 15, 22, 41), TimeSpan.FromDays(31)));
            // ticks below a millisecond, as DateTime.Now carries, go too
            Assert.Equal(new DateTime(2024, 3, 4, 15, 22, 0), DateTimeUtilities.RoundDateTimeDown(new DateTime(2024, 3, 4, 15, 22, 41, 500).AddTicks(1234), TimeSpan.FromMinutes(1)));
        }

        [Fact]
        public void FindDataReadsFileTimesAndSizesOver4GiB()
        {
            DateTime written = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);
            long fileTime = written.ToFileTimeUtc();
            Win32API.Win32FindData raw = new Win32API.Win32FindData();
            // The 64-bit FILETIME is split into its low and high 32-bit halves, as the native
            // structure holds it.
            raw.lastWriteTime_lowDateTime = (uint)fileTime;
            raw.lastWriteTime_highDateTime = (uint)(fileTime >> 32);
            raw.nFileSizeHigh = 1;
            raw.nFileSizeLow = 100000;
            raw.fileName = "data.csv";

            // The native structure's file name holds MAX_PATH characters, before the short name
            Assert.Equal(44 + 260, System.Runtime.InteropServices.Marshal.OffsetOf(typeof(Win32API.Win32FindData), "alternateFileName").ToInt32());

            FindData found = new FindData(raw);
            // FindData rejoins the halves and reports the time converted to local time.
            Assert.Equal(written.ToLocalTime(), found.dtLastWrite);
            // The size is the high part times 2^32 plus the low part: 1 × 4294967296 + 100000.
            Assert.Equal(0x100000000UL + 100000, found.FileSize);
            Assert.Equal("data.csv", found.FileName);
        }
    }
}
