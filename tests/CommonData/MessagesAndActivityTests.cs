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
            FTPMessage received = null;
            Thread reader = new Thread(() => received = queue.Get(true));
            reader.Start();

            queue.Put(message);
            queue.Put(message);
            Assert.True(reader.Join(5000));
            Assert.Same(message, received);
            Assert.Equal(0, queue.Count);
            Assert.Null(queue.Get(false));
            Assert.Equal("RESET", message.Content);
            Assert.Equal(5, message.Size);
        }

        [Fact]
        public void TextMessagesGoToTheLocalNumberInBothForms()
        {
            Valmebex.Tests.CommonLib.BesideTheProgram.Place("SMSDialing.xml");
            DalleRex.CommonLib.SMSProperties properties = new DalleRex.CommonLib.SMSProperties();
            properties.SelectedDialingCode = "United_Kingdom";
            properties.Save();

            SMSTextMessage message = new SMSTextMessage("07700900123", "READ");

            Assert.Equal("READ", message.Content);
            Assert.Equal("07700900123", message.PhoneNumber.LocalNumber);
            Assert.Equal("+447700900123", message.PhoneNumber.InternationalNumber);
        }

        [Fact]
        public void NetworksHaveDefaultsOnFirstUse()
        {
            NetworkConfig networks = new NetworkConfig();

            Assert.Equal(4, networks.GetNetworks().Length);
            Assert.Equal("00447700900456", networks.FindByName("Orange").PhoneNumber);
            Assert.Equal(2, networks.FindByNumber("00447700900123").Length);
            Assert.Null(networks.FindByName("None"));
        }

        [Fact]
        public void ModemActivityIsLoggedAndReported()
        {
            ActivityFile activity = ActivityFile.Instance;
            ModemActivityLog added = null;
            activity.LogAdded += (sender, log) => added = log;

            activity.DeleteLog();
            activity.SaveLog("Reservoir", "07700900123", "Dialled in", enActivityMessage.Normal);

            Assert.Equal("Reservoir", added.SiteName);
            Assert.Equal("Dialled in", added.Description);
            Assert.Same(added, activity.ModemLogs.Last());
        }
    }
}
