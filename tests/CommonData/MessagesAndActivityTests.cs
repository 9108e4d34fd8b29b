/*
 * Tests the message queue between threads, text messages dialled by the saved country code, the
 * default networks and the modem activity log. The queue test checks duplicate puts, non-blocking
 * reads on an empty queue, and a reader blocked until a message arrives. The text-message test
 * saves a dialling code first, because the phone number forms are built from it.
 */
using System;
using System.Linq;
using System.Threading;
using DalleRex.CommonData;
using Xunit;

namespace Valmebex.Tests.CommonData
{
    public class MessagesAndActivityTests
    {
        [Fact]
        public void TheQueueHandsMessagesToABlockedReaderOnceEach()
        {
            ThreadMessageQueue<FTPMessage> queue = new ThreadMessageQueue<FTPMessage>();
            FTPMessage message = new FTPMessage("A100", "RESET", "XiLog");
            queue.Put(message);
            // Putting the same message twice leaves one entry, and a non-blocking Get on the empty
            // queue returns null.
            queue.Put(message);
            Assert.Equal(1, queue.Count);
            Assert.Same(message, queue.Get(false));
            Assert.Null(queue.Get(false));

            FTPMessage later = new FTPMessage("A100", "READ", "XiLog");
            FTPMessage received = null;
            Thread reader = new Thread(() => received = queue.Get(true));
            reader.Start();
            // The pause gives the reader time to block in Get before the message is put; Join with
            // a timeout keeps a stuck reader from hanging the test.
            Thread.Sleep(100);
            queue.Put(later);
            Assert.True(reader.Join(5000));
            Assert.Same(later, received);
            Assert.Equal("READ", later.Content);
            // Size is the length of the content "READ", four characters.
            Assert.Equal(4, later.Size);
        }

        [Fact]
        public void TextMessagesGoToTheLocalNumberInBothForms()
        {
            // The dialling file is placed next to the program and the United Kingdom code saved
            // before the message is built.
            Valmebex.Tests.CommonLib.BesideTheProgram.Place("SMSDialing.xml");
            DalleRex.CommonLib.SMSProperties properties = new DalleRex.CommonLib.SMSProperties();
            properties.SelectedDialingCode = "United_Kingdom";
            properties.Save();

            SMSTextMessage message = new SMSTextMessage("07700900123", "READ");

            Assert.Equal("READ", message.Content);
            Assert.Equal("07700900123", message.PhoneNumber.LocalNumber);
            // The international form drops the local leading 0 and adds +44.
            Assert.Equal("+447700900123", message.PhoneNumber.InternationalNumber);
        }

        [Fact]
        public void NetworksHaveDefaultsOnFirstUse()
        {
            NetworkConfig networks = new NetworkConfig();

            Assert.Equal(4, networks.GetNetworks().Length);
            Assert.Equal("00447700900456", networks.FindByName("Orange").PhoneNumber);
            // Two of the four default networks share this number.
            Assert.Equal(2, networks.FindByNumber("00447700900123").Length);
            Assert.Null(networks.FindByName("None"));
        }

        [Fact]
        public void ModemActivityIsLoggedAndReported()
        {
            ActivityFile activity = ActivityFile.Instance;
            ModemActivityLog added = null;
            activity.LogAdded += (sender, log) => added = log;

            // The log is cleared first, so the entry just saved is the last one and the LogAdded
            // handler receives that same object.
            activity.DeleteLog();
            activity.SaveLog("Reservoir", "07700900123", "Dialled in", enActivityMessage.Normal);

            Assert.Equal("Reservoir", added.SiteName);
            Assert.Equal("Dialled in", added.Description);
            Assert.Same(added, activity.ModemLogs.Last());
        }
    }
}
