using System;
using System.IO;
using System.Threading;
using Xunit;

// The stand-in loggers are chosen by an environment variable of the process: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valmebex.Tests
{
    /// <summary>
    /// A folder of stand-in loggers on USB (stubs/winusb), named by VALMEBEX_USB_LOGGERS while it lives
    /// </summary>
    public sealed class StandInLoggers : IDisposable
    {
        public StandInLoggers()
        {
            Root = Path.Combine(Path.GetTempPath(), "loggers-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("VALMEBEX_USB_LOGGERS", Root);
        }

        public string Root { get; private set; }

        public string Folder(string name)
        {
            return Path.Combine(Root, name);
        }

        /// <summary>
        /// Plugs a logger in: its info file and an empty file store; a null value leaves its line out
        /// </summary>
        public void PlugIn(string name, string serial, string bootLoader = "2.1", bool hasModem = true, int channels = 3,
                           string siteName = "Reservoir", string application = "1.40")
        {
            Directory.CreateDirectory(Path.Combine(Folder(name), "store"));
            string info = Line("SerialNumber", serial) + Line("SiteName", siteName) + Line("ApplicationVersion", application) +
                          Line("BootLoaderVersion", bootLoader) + Line("HasModem", hasModem ? "1" : "0") + Line("LoggerMaxChannels", channels.ToString());
            File.WriteAllText(Path.Combine(Folder(name), "info"), info);
        }

        public void PullOut(string name)
        {
            Directory.Delete(Folder(name), true);
        }

        private static string Line(string key, string value)
        {
            return value == null ? string.Empty : key + "=" + value + "\n";
        }

        /// <summary>
        /// Waits up to the timeout for the condition
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMilliseconds = 10000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VALMEBEX_USB_LOGGERS", null);
            try
            {
                Directory.Delete(Root, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
