/*
 * Walks the firmware updater wizard page by page through a Wizard helper built from the named
 * firmware files, with loggers from StandInLoggers. It covers the intro page, Step1's checks of
 * the plugged loggers, the folder page with its validation and filtering, the review, and the
 * upgrade with its success and failure states. Loggers are plugged in and pulled out while the
 * pages are live, and each check waits for the controller to react. ReviewFirstFirmware and
 * StartUpgrade chain the usual steps, so later tests can begin at the review or at the running
 * upgrade.
 */
using System;
using System.IO;
using System.Linq;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater;
using Valmebex.Utilities.XiLogPlus.FirmwareUpdater.Properties;
using Xunit;

namespace Valmebex.Tests.Program
{
    public class UpdaterControllerTests
    {
        /// <summary>
        /// The Theory below pairs each name with the logger it fits: this one with a 3-channel
        /// modem logger, the next with a 9-channel modem logger, the last with a logger that has no
        /// modem.
        /// </summary>
        const string ThreeChannelModem = "NXS103EC2.10.HEX";
        const string NineChannelModem = "NXS109EC2.10.HEX";
        const string NoModem = "NXS102EC1.0.HEX";

        [Fact]
        public void StartsOnTheIntroPageAndDetectsTheLogger()
        {
            using (Wizard wizard = new Wizard())
            {
                wizard.Loggers.PlugIn("one", "A100");
                UpdaterController controller = wizard.Start();

                Assert.IsType<IntroPage>(controller.CurrentPage);
                // The first page offers no Back command.
                Assert.False(controller.CurrentPage.ShowBack);
                Assert.Equal(Resources.Command_Next, controller.NextCommand.DisplayName);
                Assert.True(StandInLoggers.WaitFor(() => controller.ConnectedLoggerCount == 1));
                Assert.Equal("A100", controller.ConnectedLoggers[0].Config.LoggerInformation.SerialNumber.Value);
            }
        }

        [Fact]
        public void Step1ShowsTheReadyLoggerAndFollowsPlugging()
        {
            using (Wizard wizard = new Wizard())
            {
                // Called with 0 here while nothing is plugged in; other tests pass 1 after
                // plugging a logger in.
                Step1 step1 = wizard.StartAtStep1(0);
                Assert.Equal(Resources.Page2_NoLoggersDetected, step1.Message);
                Assert.False(step1.NextEnabled);

                wizard.Loggers.PlugIn("one", "A100", siteName: "Reservoir", application: "1.40", bootLoader: "2.1");
                Assert.True(StandInLoggers.WaitFor(() => step1.Ready));
                Assert.True(step1.NextEnabled);
                Assert.Equal(Resources.Page2_SingleLogger, step1.Message);
                // The properties come in this order: site name, serial number, application
                // version, boot loader version.
                Assert.Equal(new[] { "Reservoir", "A100", "1.40", "2.1" }, step1.LoggerProperties.Select(p => p.Value).ToArray());
                Assert.Equal(Resources.SiteName, step1.LoggerProperties[0].Header);
                Assert.Equal("A100", wizard.Controller.SelectedLogger.Config.LoggerInformation.SerialNumber.Value);

                wizard.Loggers.PlugIn("two", "B200");
                Assert.True(StandInLoggers.WaitFor(() => step1.Message == Resources.Page2_MultipleLoggers));
                // With two loggers, none is selected and Next stays disabled.
                Assert.False(step1.NextEnabled);
                Assert.Null(wizard.Controller.SelectedLogger);
            }
        }

        /// <summary>
        /// A boot loader of "1.5" counts as too old, since the passing tests use "2.1", and a
        /// logger with none is refused the same way.
        /// </summary>
        [Theory]
        [InlineData("1.5")]
        [InlineData(null)]
        public void Step1RefusesALoggerWithAnOldOrNoBootloader(string bootLoader)
        {
            using (Wizard wizard = new Wizard())
            {
                wizard.Loggers.PlugIn("one", "A100", bootLoader: bootLoader);
                Step1 step1 = wizard.StartAtStep1(1);

                Assert.Equal(Resources.Page2_LoggerTooOld, step1.Message);
                Assert.False(step1.Ready);
                Assert.False(step1.NextEnabled);
            }
        }

        [Fact]
        public void TheFirmwareFolderIsCheckedAndKeptForTheNextStart()
        {
            using (Wizard wizard = new Wizard(ThreeChannelModem))
            {
                wizard.Loggers.PlugIn("one", "A100");
                wizard.StartAtStep1(1);
                SelectedFirmwarePage page = wizard.ChooseFolder();
                // The indexer gives the validation error for the named property, or null when the
                // value is valid.
                Assert.Null(page["CurrentFolder"]);

                page.CurrentFolder = Path.Combine(wizard.FirmwareFolder, "missing");
                Assert.Equal(Resources.FolderNotValid, page["CurrentFolder"]);
                Assert.Empty(page.AvailableFirmware);
                Assert.False(page.NextEnabled);

                page.CurrentFolder = wizard.FirmwareFolder;
                Assert.Null(page["CurrentFolder"]);
                // Reload rereads the stored settings, proving the folder was saved and not just
                // held in memory; a new page then starts from it.
                Settings.Default.Reload();
                Assert.Equal(wizard.FirmwareFolder, Settings.Default.SelectedFolder);
                Assert.Equal(wizard.FirmwareFolder, new SelectedFirmwarePage(wizard.Controller).CurrentFolder);
            }
        }

        [Theory]
        [InlineData(true, 3, ThreeChannelModem)]
        [InlineData(true, 9, NineChannelModem)]
        [InlineData(false, 3, NoModem)]
        public void ListsTheFirmwareThatFitsTheLogger(bool hasModem, int channels, string fits)
        {
            // notes.hex sits in the folder but fits no logger, so each case lists exactly one
            // file.
            using (Wizard wizard = new Wizard(ThreeChannelModem, NineChannelModem, NoModem, "notes.hex"))
            {
                wizard.Loggers.PlugIn("one", "A100", hasModem: hasModem, channels: channels);
                wizard.StartAtStep1(1);
                SelectedFirmwarePage page = wizard.ChooseFolder();

                Assert.Equal(fits, page.AvailableFirmware.Single().Filename);
                // Next needs a chosen firmware, not just a listed one.
                Assert.False(page.NextEnabled);
                page.SelectedFirmwareVersion = page.AvailableFirmware[0];
                Assert.True(page.NextEnabled);

                // A change in the folder lists the files anew (the watcher's *.hex filter is case-sensitive under Mono)
                File.Copy(Path.Combine(wizard.FirmwareFolder, fits), Path.Combine(wizard.FirmwareFolder, fits.Replace("EC", "EC9")));
                // The copy fits the logger and readme.hex does not, so the list grows to two.
                File.WriteAllText(Path.Combine(wizard.FirmwareFolder, "readme.hex"), string.Empty);
                Assert.True(StandInLoggers.WaitFor(() => page.AvailableFirmware.Count == 2));
            }
        }

        [Fact]
        public void ReviewShowsTheLoggerAndTheNewVersion()
        {
            using (Wizard wizard = new Wizard(ThreeChannelModem))
            {
                wizard.Loggers.PlugIn("one", "A100", siteName: "Reservoir", application: "1.40");
                SelectedFirmwarePage page = ReviewFirstFirmware(wizard);

                Review review = wizard.Page<Review>();
                // The review shows version "2.10", the version in the chosen file's name.
                Assert.Equal(new[] { "Reservoir", "A100", "1.40", "2.10" }, review.Properties.Select(p => p.Value).ToArray());
                Assert.Equal(Resources.Page4_Upgrade, review.NextText);

                // Back from the review returns to the same folder page object, not a new one.
                wizard.Controller.BackCommand.Command.Execute(null);
                Assert.Same(page, wizard.Controller.CurrentPage);
            }
        }

        /// <summary>
        /// Goes from the start to the review of the first firmware listed
        /// </summary>
        static SelectedFirmwarePage ReviewFirstFirmware(Wizard wizard)
        {
            wizard.StartAtStep1(1);
            SelectedFirmwarePage page = wizard.ChooseFolder();
            page.SelectedFirmwareVersion = page.AvailableFirmware[0];
            wizard.Next();
            return page;
        }

        static Upgrade StartUpgrade(Wizard wizard)
        {
            ReviewFirstFirmware(wizard);
            wizard.Next();
            return wizard.Page<Upgrade>();
        }

        [Fact]
        public void UpgradesTheLogger()
        {
            using (Wizard wizard = new Wizard(ThreeChannelModem))
            {
                wizard.Loggers.PlugIn("one", "A100");
                Upgrade upgrade = StartUpgrade(wizard);

                // The upgrade is not finished when the page appears, so the test allows up to 30
                // seconds for it to succeed.
                Assert.True(StandInLoggers.WaitFor(() => upgrade.Successful, 30000));
                Assert.Equal(FailState.Success, upgrade.FailState);
                Assert.All(upgrade.Progress, p => Assert.True(p.Complete));
                // The logger's application file must equal the chosen firmware byte for byte, and
                // the store's app.hex must be gone afterwards.
                Assert.Equal(File.ReadAllBytes(Path.Combine(wizard.FirmwareFolder, ThreeChannelModem)),
                             File.ReadAllBytes(Path.Combine(wizard.Loggers.Folder("one"), "application.hex")));
                Assert.False(File.Exists(Path.Combine(wizard.Loggers.Folder("one"), "store", "app.hex")));
                // The upgrade also sets the logger's clock, which must read within the last
                // minute.
                DateTime clock = DateTime.ParseExact(File.ReadAllText(Path.Combine(wizard.Loggers.Folder("one"), "clock")).Trim(),
                                                     "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
                Assert.InRange(clock, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.True(wizard.Controller.SelectedLogger.IsConnected);
                Assert.Equal(1, wizard.Controller.ConnectedLoggerCount);

                // Upgrading another logger returns to the intro page, and Close closes the view.
                upgrade.UpgradeAnotherCommand.Execute(null);
                Assert.IsType<IntroPage>(wizard.Controller.CurrentPage);
                upgrade.CloseCommand.Execute(null);
                Assert.True(wizard.View.IsClosed);
            }
        }

        [Fact]
        public void AFirmwareFileGoneBeforeTheUpgradeFailsIt()
        {
            using (Wizard wizard = new Wizard(ThreeChannelModem))
            {
                wizard.Loggers.PlugIn("one", "A100");
                ReviewFirstFirmware(wizard);
                // Deleted after the review, so the failure comes only once the upgrade starts.
                File.Delete(Path.Combine(wizard.FirmwareFolder, ThreeChannelModem));
                wizard.Next();
                Upgrade upgrade = wizard.Page<Upgrade>();

                Assert.True(StandInLoggers.WaitFor(() => upgrade.FailState == FailState.FileDoesNotExist && !upgrade.UpgradeWorking));
                Assert.False(upgrade.Successful);
                Assert.Equal(Resources.Page5_ProcessFailed, upgrade.CurrentTask.AdditionalInfo);

                // Restart upgrade runs it again from the start
                File.WriteAllText(Path.Combine(wizard.FirmwareFolder, ThreeChannelModem), ":00000001FF\r\n");
                // With a file back in place, Restart repeats the whole upgrade, which now
                // succeeds.
                upgrade.RestartCommand.Execute(null);
                Assert.True(StandInLoggers.WaitFor(() => upgrade.Successful, 30000));
            }
        }

        [Fact]
        public void AnApplicationFileTheLoggerDoesNotListFailsTheUpgrade()
        {
            using (Wizard wizard = new Wizard(ThreeChannelModem))
            {
                wizard.Loggers.PlugIn("one", "A100");
                // A folder in the file's place: the logger refuses the file and lists no app.hex
                Directory.CreateDirectory(Path.Combine(wizard.Loggers.Folder("one"), "store", "app.hex"));
                Upgrade upgrade = StartUpgrade(wizard);

                // The upgrade fails with InvalidAppFile and must stop working.
                Assert.True(StandInLoggers.WaitFor(() => upgrade.FailState == FailState.InvalidAppFile && !upgrade.UpgradeWorking, 30000));
                Assert.False(upgrade.Successful);
            }
        }

        [Fact]
        public void EveryFailStateHasItsText()
        {
            // FailStateToStringConverter shows these; WPF, which it derives from, does not load here
            foreach (FailState state in Enum.GetValues(typeof(FailState)))
            {
                // None has no text; every other value needs a non-empty resource string named
                // FailState_ plus the value.
                if (state != FailState.None)
                {
                    Assert.False(string.IsNullOrEmpty(Resources.ResourceManager.GetString("FailState_" + state)), state.ToString());
                }
            }
        }

        [Fact]
        public void PullingTheLoggerOutReturnsToStep1()
        {
            using (Wizard wizard = new Wizard(ThreeChannelModem))
            {
                wizard.Loggers.PlugIn("one", "A100");
                wizard.StartAtStep1(1);
                wizard.ChooseFolder();

                wizard.Loggers.PullOut("one");
                // Pulling the logger out while the folder page is shown sends the controller back
                // to Step1.
                Assert.True(StandInLoggers.WaitFor(() => wizard.Controller.CurrentPage is Step1));
                Assert.Equal(0, wizard.Controller.ConnectedLoggerCount);
                Assert.Equal(Resources.Page2_NoLoggersDetected, wizard.Page<Step1>().Message);
            }
        }

        [Fact]
        public void ClosingTheViewStopsDetection()
        {
            using (Wizard wizard = new Wizard())
            {
                wizard.Loggers.PlugIn("one", "A100");
                wizard.StartAtStep1(1);
                var logger = wizard.Controller.ConnectedLoggers[0];

                wizard.View.Close();
                Assert.True(StandInLoggers.WaitFor(() => !logger.IsConnected));
                wizard.Loggers.PlugIn("two", "B200");
                // A fixed one-second pause, because the expected outcome is that nothing happens:
                // the second logger must stay uncounted.
                System.Threading.Thread.Sleep(1000);
                Assert.Equal(1, wizard.Controller.ConnectedLoggerCount);
            }
        }
    }
}
