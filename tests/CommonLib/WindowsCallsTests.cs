/*
 * Drives native Windows calls and Windows Forms helpers directly. It covers file creation,
 * writing, reading and searching through Win32API, an event set by an overlapped read, screen
 * metrics, library loading and control capture. Rubber-band and resizable selection rectangles are
 * driven by mouse handlers invoked through reflection, and the progress dialog and report printing
 * are checked through their visible state. Each test instance creates its own temporary folder in
 * the constructor and deletes it with its contents in Dispose. Printing runs on a separate STA
 * thread in Preview, whose timer finds the open preview dialog and closes it once the test's
 * condition holds.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using Valmebex.GDI;
using Valmebex.Utilities;
using Valmebex.Win32;
using Xunit;
using FileAttributes = Valmebex.Win32.FileAttributes;

namespace Valmebex.Tests.CommonLib
{
    public class WindowsCallsTests : IDisposable
    {
        /// <summary>
        /// Created in the constructor, so Dispose can delete it unconditionally.
        /// </summary>
        readonly string m_Folder = Path.Combine(Path.GetTempPath(), "win32-" + Guid.NewGuid().ToString("N"));

        public WindowsCallsTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        [Fact]
        public void FilesAreCreatedWrittenReadAndFound()
        {
            string path = Path.Combine(m_Folder, "data.csv");
            byte[] content = System.Text.Encoding.ASCII.GetBytes("12.5,13.0\r\n");
            // CreateAlways creates or truncates the file; the handle is checked against -1, the
            // Win32 invalid-handle value, rather than zero.
            IntPtr file = Win32API.CreateFile(path, GenericRights.Read | GenericRights.Write, ShareMode.Read, CreationDisposition.CreateAlways, FileAttributes.Normal, IntPtr.Zero);
            Assert.NotEqual(new IntPtr(-1), file);
            int written = 0;
            // written is passed by ref and receives the byte count; all 11 bytes of
            // "12.5,13.0\r\n" must be written.
            Assert.True(Win32API.WriteFile(file, content, content.Length, ref written));
            Assert.Equal(content.Length, written);
            // This handle holds write access and the reopen below shares only reading, so the open
            // would fail while this handle stayed open.
            Assert.True(Win32API.CloseHandle(file));

            file = Win32API.CreateFile(path, GenericRights.Read, ShareMode.Read, CreationDisposition.OpenExisting, FileAttributes.Normal, IntPtr.Zero);
            byte[] buffer = new byte[64];
            int read = 0;
            // The 64-byte buffer is larger than the file, so one ReadFile returns everything, and
            // read tells how much of the buffer is valid.
            Assert.True(Win32API.ReadFile(file, buffer, buffer.Length, ref read));
            Assert.Equal(content, buffer.Take(read).ToArray());
            Win32API.CloseHandle(file);

            FindData found = null;
            // found is filled through ref; the returned search handle is closed later with
            // FindClose, not CloseHandle.
            IntPtr search = Win32API.FindFirstFile(Path.Combine(m_Folder, "*.csv"), ref found);
            Assert.NotEqual(new IntPtr(-1), search);
            Assert.Equal("data.csv", found.FileName);
            Assert.Equal((ulong)content.Length, found.FileSize);
            // The last-write times are compared within two seconds rather than exactly, allowing
            // for differing time precision between the two sources.
            Assert.True(Math.Abs((found.dtLastWrite - File.GetLastWriteTime(path)).TotalSeconds) < 2);
            // Only one .csv file exists, so the next search step fails.
            Assert.False(Win32API.FindNextFile(search, ref found));
            Assert.True(Win32API.FindClose(search));

            // A search with no match and an OpenExisting on a missing file both yield the invalid
            // handle -1.
            Assert.Equal(new IntPtr(-1), Win32API.FindFirstFile(Path.Combine(m_Folder, "*.txt"), ref found));
            Assert.Equal(new IntPtr(-1), Win32API.CreateFile(Path.Combine(m_Folder, "none.csv"), GenericRights.Read, ShareMode.Read, CreationDisposition.OpenExisting, FileAttributes.Normal, IntPtr.Zero));
        }

        [Fact]
        public void AnEventIsWaitedOnResetAndSetByOverlappedIo()
        {
            // A manual-reset event that starts signalled: a successful wait leaves it set, and
            // only ResetEvent clears it.
            IntPtr ready = Win32API.CreateEvent(0, true, true, null);
            // A wait on the one handle with zero timeout returns index 0 because the event is
            // already set.
            Assert.Equal(0, Win32API.WaitForMultipleObjects(1, ref ready, false, 0));
            Assert.True(Win32API.ResetEvent(ready));
            // After the reset, the 50 ms wait runs out and returns 258, the Win32 timed-out
            // result.
            Assert.Equal(258, Win32API.WaitForMultipleObjects(1, ref ready, false, 50));

            string path = Path.Combine(m_Folder, "log.bin");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5, 6 });
            IntPtr file = Win32API.CreateFile(path, GenericRights.Read, ShareMode.Read, CreationDisposition.OpenExisting, FileAttributes.Normal, IntPtr.Zero);
            // OffsetLow 2 starts the read at the third byte, so the four bytes read are 3, 4, 5,
            // 6, and the event is set when the read completes.
            NativeOverlapped overlapped = new NativeOverlapped { OffsetLow = 2, EventHandle = ready };
            byte[] buffer = new byte[4];
            int read = 0;
            Assert.True(Win32API.ReadFile(file, buffer, buffer.Length, ref read, ref overlapped));
            Assert.Equal(0, Win32API.WaitForMultipleObjects(1, ref ready, false, 1000));
            int transferred = 0;
            // The final true makes the call wait for completion; transferred receives 4.
            Assert.True(Win32API.GetOverlappedResult(file, ref overlapped, ref transferred, true));
            Assert.True(Win32API.HasOverlappedIoCompleted(ref overlapped));
            Assert.Equal(4, transferred);
            Assert.Equal(new byte[] { 3, 4, 5, 6 }, buffer);
            Win32API.CloseHandle(file);
            Win32API.CloseHandle(ready);
        }

        [Fact]
        public void TheScreenAnswersItsMetrics()
        {
            // Expects a 1024 by 768 primary screen, so the result depends on the display the test
            // runs under.
            Assert.Equal(1024, Win32API.GetSystemMetrics(SystemMetrics.CXScreen));
            Assert.Equal(768, Win32API.GetSystemMetrics(SystemMetrics.CYScreen));
        }

        [Fact]
        public void ARubberBandIsTrackedThroughMouseDownMovesAndUp()
        {
            using (Form form = new Form { ClientSize = new Size(200, 200) })
            {
                form.Show();
                TrackerRect tracker = new TrackerRect(0, 0);
                bool finished = false;
                tracker.TrackFinish += (sender, e) => finished = true;
                // Tracking starts from (10,10) on the form; the handlers are then raised in the
                // order the form would receive them: down, moves, up.
                tracker.TrackRubberBand(form, 10, 10);
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 60, 40, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 110, 90, 0));
                Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 110, 90, 0));

                Assert.True(finished);
                // From (10,10) to (110,90) gives a width of 100 and a height of 80.
                Assert.Equal(new Rectangle(10, 10, 100, 80), tracker.Selection);

                // A new band released where it started selects nothing of the last one
                tracker.TrackRubberBand(form, 30, 30);
                Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 30, 30, 0));
                Assert.Equal(new Rectangle(30, 30, 0, 0), tracker.Selection);
            }
        }

        /// <summary>
        /// OnMouseDown and its siblings are protected on Control, so reflection with Instance and
        /// NonPublic finds and calls them. This runs the form's handlers, and whatever helpers
        /// listen to them, without real input.
        /// </summary>
        static void Raise(Control control, string method, MouseEventArgs e)
        {
            typeof(Control).GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        [Fact]
        public void ASelectionRectangleIsFocusedAndMovedWithTheMouse()
        {
            using (Form form = new Form { ClientSize = new Size(200, 200) })
            {
                form.Show();
                // Starts at (40,40) sized 50 by 30, so the presses at (60,55) fall inside it.
                ResizeableSelectionRect selection = new ResizeableSelectionRect(form, new Rectangle(40, 40, 50, 30));
                bool entered = false;
                ResizeableSelectionRect.ResizeEventArgs resized = null;
                selection.Enter += (sender, e) => entered = true;
                selection.Resized += (sender, e) => resized = e;

                // The test presses once to give focus, moves with no button at the same point,
                // then presses again to drag.
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 55, 0));
                Assert.True(entered && selection.Focused);
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 60, 55, 0));
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 55, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 80, 65, 0));
                Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 80, 65, 0));

                // Dragging from (60,55) to (80,65) moves by (20,10), so (40,40) becomes (60,50)
                // with the size unchanged, and Resized reports the same delta.
                Assert.Equal(new Rectangle(60, 50, 50, 30), selection.Bounds);
                Assert.Equal(new Size(20, 10), resized.LocationDelta);

                // A resize handle pressed and released without a drag keeps the rectangle
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 113, 83, 0));
                // The press follows a hover at (113,83), just past the bottom-right corner at
                // (110,80); with no move between press and release, the bounds must stay as they
                // were.
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 113, 83, 0));
                Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 113, 83, 0));
                Assert.Equal(new Rectangle(60, 50, 50, 30), selection.Bounds);
            }
        }

        [Fact]
        public void AShownControlIsCaptured()
        {
            using (Form form = new Form { ClientSize = new Size(120, 80) })
            {
                form.Show();
                // The captured image matches the 120 by 80 client size, not the outer window with
                // its borders.
                Image image = GDI32API.CaptureControlImage(form);
                Assert.Equal(new Size(120, 80), image.Size);
            }
        }

        [Fact]
        public void ALibraryLoadedIsFreedByItsHandle()
        {
            // A non-zero handle means the library loaded, and FreeLibrary returns non-zero on
            // success, so both results are checked against zero.
            IntPtr library = Win32API.LoadLibraryEx("shell32.dll", 0, 2);
            Assert.NotEqual(IntPtr.Zero, library);
            Assert.NotEqual(0, Win32API.FreeLibrary(library));
        }

        [Fact]
        public void TheFileCopyProgressDialogOpensAndPlaysItsAnimation()
        {
            using (ProgressForm progress = new ProgressForm())
            {
                // The style set on the dialog must reach its single AnimationCtrl child, read back
                // through AVIAnimationStyle.
                progress.AnimationStyle = AnimationCtrl.AnimationStyle.CopyFile;
                progress.Show();
                Assert.True(progress.Visible);
                Assert.Equal(AnimationCtrl.AnimationStyle.CopyFile, progress.Controls.OfType<AnimationCtrl>().Single().AVIAnimationStyle);
            }
        }

        [Fact]
        public void TheFileCopyProgressDialogStepsPerFileAndCancelsOnlyWhenTheUserClosesIt()
        {
            // Both dialogs are built with 3; after the two file names and one Increment below, the
            // dialog is hidden.
            using (Form owner = new Form())
            using (ProgressForm progress = new ProgressForm(3))
            using (ProgressForm other = new ProgressForm(3))
            {
                owner.Show();
                int cancels = 0;
                progress.evtCancel += () => cancels++;
                // ShowDialogEx sets owner as Owner and returns, so the test goes on while the
                // dialog is shown.
                progress.ShowDialogEx(owner);
                Assert.Same(owner, progress.Owner);

                progress.UpdateNameOfFile("a.csv");
                progress.UpdateNameOfFile("b.csv");
                // The progress bar sits nested in the dialog, so AllControls searches the whole
                // tree; two file names give the value 2.
                Assert.Equal(2, AllControls(progress).OfType<ProgressBar>().Single().Value);
                progress.Increment();
                // The third step ends the run and hides the dialog without raising evtCancel.
                Assert.False(progress.Visible);
                Assert.Equal(0, cancels);

                other.evtCancel += () => cancels++;
                other.Show();
                // A plain Close raises evtCancel once and leaves the form visible, while CloseEx
                // hides it with no further cancel.
                other.Close();
                Assert.True(other.Visible);
                Assert.Equal(1, cancels);
                other.CloseEx();
                Assert.False(other.Visible);
                Assert.Equal(1, cancels);
            }
        }

        /// <summary>
        /// Lists every descendant depth first: each child, followed recursively by its own
        /// children.
        /// </summary>
        static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));
        }

        [Fact]
        public void AReportOfTwoPagesIsPrintedWithinThePrintersMargins()
        {
            // With page details on, a page number is printed low on the page, which the pixel scan
            // below looks for.
            PrintHelpers report = new PrintHelpers("Flow report") { ShowCurrentPageDetails = true };
            int pages = 0;
            Rectangle bounds = Rectangle.Empty;
            Bitmap first = null;
            // The handler's e is passed by ref, so the page count of 2 reaches PrintHelpers; a
            // lambda with a ref parameter has to spell out its parameter types.
            report.PageSetupEvent += (object sender, ref PrintHelpers.PageSetupEventArgs e) => e.NumPages = 2;
            report.PrintReportEvent += (sender, e) =>
            {
                // Calls with MeasureOnly set are only for layout, so only the drawing calls count
                // as pages.
                if (!e.MeasureOnly)
                {
                    pages++;
                    e.Graphics.DrawString("Readings", report.HeaderFont, report.PrintBrush, e.Bounds);
                }
            };
            PageSettings settings = new PageSettings();
            Preview(report, settings, preview =>
            {
                // Returning false keeps the timer polling until both pages have been drawn.
                if (pages < 2)
                    return false;
                bounds = report.PrintBounds;
                // The preview's document printed once more, to images
                pages = 0;
                // A PreviewPrintController renders pages into images. pages was reset before this
                // second run, so the final assert counts this run.
                PreviewPrintController images = new PreviewPrintController();
                preview.Document.PrintController = images;
                preview.Document.Print();
                // Only the first page's image is kept for the pixel scan.
                first = (Bitmap)images.GetPreviewPageInfo()[0].Image;
                return true;
            });

            Assert.Equal(2, pages);
            Assert.False(bounds.IsEmpty);
            // The bounds start left of the page margin, so the printed area reaches into the
            // margin.
            Assert.True(bounds.Left < settings.Margins.Left);
            // The footer with its page number is the lowest text, inside the printable area
            int lowest = first.Height - 1;
            while (!Enumerable.Range(0, first.Width).Any(x => first.GetPixel(x, lowest).A > 0 && first.GetPixel(x, lowest).R < 128))
                lowest--;
            Assert.InRange(lowest, bounds.Bottom - 40, bounds.Bottom - 1);
        }

        [Fact]
        public void APageRangeIsPrintedFromItsFirstPage()
        {
            PrintHelpers report = new PrintHelpers("Flow report");
            int reportPage = 0;
            System.Collections.Generic.List<string> printed = new System.Collections.Generic.List<string>();
            // Each setup pass sets four pages and resets reportPage, so reportPage counts the
            // report calls made since the last setup.
            report.PageSetupEvent += (object sender, ref PrintHelpers.PageSetupEventArgs e) => { e.NumPages = 4; reportPage = 0; };
            report.PrintReportEvent += (sender, e) =>
            {
                reportPage++;
                // Measuring and drawing calls both advance reportPage, but only drawn pages are
                // recorded, as CurrentPage:reportPage.
                if (!e.MeasureOnly)
                    printed.Add(report.CurrentPage + ":" + reportPage);
            };
            PageSettings settings = new PageSettings();
            // Pages 2 to 3 of 4. The expected first entries "2:2" and "3:3" mean page 1 gets one
            // measuring call before page 2 is drawn, and CurrentPage follows the report's own
            // count.
            settings.PrinterSettings.PrintRange = PrintRange.SomePages;
            settings.PrinterSettings.FromPage = 2;
            settings.PrinterSettings.ToPage = 3;
            // The preview closes once two drawn pages have been recorded.
            Preview(report, settings, preview => printed.Count >= 2);

            Assert.Equal(new[] { "2:2", "3:3" }, printed.Take(2).ToArray());
        }

        /// <summary>
        /// Shows the report's print preview on a UI thread of its own, and closes it once done is true
        /// </summary>
        static void Preview(PrintHelpers report, PageSettings settings, Func<PrintPreviewDialog, bool> done)
        {
            // Set on the UI thread and read after Join, which orders the write before the read.
            Exception failed = null;
            Thread ui = new Thread(() =>
            {
                // A Forms timer ticks on the thread that started it, so PrintReport must keep this
                // thread pumping messages while the preview is open; otherwise the dialog never
                // closes and Join times out.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
                closer.Tick += (s, e) =>
                {
                    // Until the preview dialog is shown, none is found and the tick does nothing.
                    PrintPreviewDialog preview = Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault();
                    if (preview != null && done(preview))
                    {
                        // Stopped before closing, so no later tick calls done again.
                        closer.Stop();
                        preview.Close();
                    }
                };
                closer.Start();
                try
                {
                    report.PrintReport(settings, true, null);
                }
                catch (Exception ex)
                {
                    // An exception is caught here and asserted null on the test thread, because
                    // one left unhandled on this thread would not fail the test.
                    failed = ex;
                }
            });
            // Windows Forms dialogs need a single-threaded apartment.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Waits at most 30 seconds, so a stuck preview fails the test instead of hanging it.
            Assert.True(ui.Join(30000));
            Assert.Null(failed);
        }
    }
}
