using System;
using System.IO;
using System.Linq;
using System.Threading;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater;

namespace Valmebex.Tests.Program
{
    /// <summary>
    /// Takes the main window's place for the controller
    /// </summary>
    public class TestView : IView
    {
        public string Version { get { return "2.0"; } }

        public bool IsClosed { get; private set; }

        public event EventHandler<ViewClosingEventArgs> Closing;
        public event EventHandler<ViewClosedEventArgs> Closed;
        public event EventHandler<ViewDisplayedEventArgs> Displayed;

        public void Close()
        {
            RaiseClosing();
            IsClosed = true;
            // Closing is raised before IsClosed is set and Closed after it, so Closed handlers
            // already see IsClosed as true.
            if (Closed != null) Closed(this, new ViewClosedEventArgs());
        }

        public void RaiseClosing()
        {
            if (Closing != null) Closing(this, new ViewClosingEventArgs());
        }
    }

    /// <summary>
    /// The firmware updater started on the stand-in loggers, with a folder of firmware files
    /// </summary>
    public sealed class Wizard : IDisposable
    {
        public readonly StandInLoggers Loggers = new StandInLoggers();
        public readonly TestView View = new TestView();
        /// <summary>
        /// A new GUID in "N" form (32 hex digits, no hyphens) gives each Wizard its own firmware
        /// folder.
        /// </summary>
        public readonly string FirmwareFolder = Path.Combine(Path.GetTempPath(), "firmware-" + Guid.NewGuid().ToString("N"));
        public UpdaterController Controller { get; private set; }

        public Wizard(params string[] firmwareFiles)
        {
            Directory.CreateDirectory(FirmwareFolder);
            foreach (string name in firmwareFiles)
            {
                // Each file has two lines: the first is ":10000000", the file name and 640 hex
                // characters (16 repeated 40 times); the second is a fixed closing line.
                File.WriteAllText(Path.Combine(FirmwareFolder, name), ":10000000" + name + string.Concat(Enumerable.Repeat("0123456789ABCDEF", 40)) + "\r\n:00000001FF\r\n");
            }
        }

        public UpdaterController Start()
        {
            Controller = new UpdaterController(View);
            return Controller;
        }

        public void Next()
        {
            Controller.NextCommand.Command.Execute(null);
        }

        public T Page<T>() where T : UpdaterPageVM
        {
            return (T)Controller.CurrentPage;
        }

        /// <summary>
        /// Starts, waits for the loggers plugged in, and goes on to step 1
        /// </summary>
        public Step1 StartAtStep1(int loggers)
        {
            Start();
            // Polls every 20 ms, for up to 10 seconds, until the controller counts exactly the
            // given number of loggers.
            StandInLoggers.WaitFor(() => Controller.ConnectedLoggerCount == loggers);
            Next();
            return Page<Step1>();
        }

        /// <summary>
        /// Goes on from step 1 to the firmware page with the firmware folder typed in
        /// </summary>
        public SelectedFirmwarePage ChooseFolder()
        {
            Next();
            SelectedFirmwarePage page = Page<SelectedFirmwarePage>();
            page.CurrentFolder = FirmwareFolder;
            return page;
        }

        public void Dispose()
        {
            if (Controller != null)
            {
                View.RaiseClosing();
                // Raising Closing without calling Close leaves IsClosed false; the wait then polls
                // until no logger in the controller's list reports IsConnected.
                StandInLoggers.WaitFor(() => Controller.ConnectedLoggers.All(l => !l.IsConnected));
                Thread.Sleep(500);
            }
            Loggers.Dispose();
            Directory.Delete(FirmwareFolder, true);
        }
    }
}
