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
            IntPtr file = Win32API.CreateFile(path, GenericRights.Read | GenericRights.Write, ShareMode.Read, CreationDisposition.CreateAlways, FileAttributes.Normal, IntPtr.Zero);
            Assert.NotEqual(new IntPtr(-1), file);
            int written = 0;
            Assert.True(Win32API.WriteFile(file, content, content.Length, ref written));
            Assert.Equal(content.Length, written);
            Assert.True(Win32API.CloseHandle(file));

            file = Win32API.CreateFile(path, GenericRights.Read, ShareMode.Read, CreationDisposition.OpenExisting, FileAttributes.Normal, IntPtr.Zero);
            byte[] buffer = new byte[64];
            int read = 0;
            Assert.True(Win32API.ReadFile(file, buffer, buffer.Length, ref read));
            Assert.Equal(content, buffer.Take(read).ToArray());
            Win32API.CloseHandle(file);

            FindData found = null;
            IntPtr search = Win32API.FindFirstFile(Path.Combine(m_Folder, "*.csv"), ref found);
            Assert.NotEqual(new IntPtr(-1), search);
            Assert.Equal("data.csv", found.FileName);
            Assert.Equal((ulong)content.Length, found.FileSize);
            Assert.True(Math.Abs((found.dtLastWrite - File.GetLastWriteTime(path)).TotalSeconds) < 2);
            Assert.False(Win32API.FindNextFile(search, ref found));
            Assert.True(Win32API.FindClose(search));

            Assert.Equal(new IntPtr(-1), Win32API.FindFirstFile(Path.Combine(m_Folder, "*.txt"), ref found));
            Assert.Equal(new IntPtr(-1), Win32API.CreateFile(Path.Combine(m_Folder, "none.csv"), GenericRights.Read, ShareMode.Read, CreationDisposition.OpenExisting, FileAttributes.Normal, IntPtr.Zero));
        }

        [Fact]
        public void AnEventIsWaitedOnResetAndSetByOverlappedIo()
        {
            IntPtr ready = Win32API.CreateEvent(0, true, true, null);
            Assert.Equal(0, Win32API.WaitForMultipleObjects(1, ref ready, false, 0));
            Assert.True(Win32API.ResetEvent(ready));
            Assert.Equal(258, Win32API.WaitForMultipleObjects(1, ref ready, false, 50));

            string path = Path.Combine(m_Folder, "log.bin");
            File.WriteAllBytes(path, new byte[] { 1, 2, 3, 4, 5, 6 });
            IntPtr file = Win32API.CreateFile(path, GenericRights.Read, ShareMode.Read, CreationDisposition.OpenExisting, FileAttributes.Normal, IntPtr.Zero);
            NativeOverlapped overlapped = new NativeOverlapped { OffsetLow = 2, EventHandle = ready };
            byte[] buffer = new byte[4];
            int read = 0;
            Assert.True(Win32API.ReadFile(file, buffer, buffer.Length, ref read, ref overlapped));
            Assert.Equal(0, Win32API.WaitForMultipleObjects(1, ref ready, false, 1000));
            int transferred = 0;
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
                tracker.TrackRubberBand(form, 10, 10);
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 10, 10, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 60, 40, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 110, 90, 0));
                Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 110, 90, 0));

                Assert.True(finished);
                Assert.Equal(new Rectangle(10, 10, 100, 80), tracker.Selection);
            }
        }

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
                ResizeableSelectionRect selection = new ResizeableSelectionRect(form, new Rectangle(40, 40, 50, 30));
                bool entered = false;
                ResizeableSelectionRect.ResizeEventArgs resized = null;
                selection.Enter += (sender, e) => entered = true;
                selection.Resized += (sender, e) => resized = e;

                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 55, 0));
                Assert.True(entered && selection.Focused);
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 60, 55, 0));
                Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 60, 55, 0));
                Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 80, 65, 0));
                Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 80, 65, 0));

                Assert.Equal(new Rectangle(60, 50, 50, 30), selection.Bounds);
                Assert.Equal(new Size(20, 10), resized.LocationDelta);
            }
        }

        [Fact]
        public void AShownControlIsCaptured()
        {
            using (Form form = new Form { ClientSize = new Size(120, 80) })
            {
                form.Show();
                Image image = GDI32API.CaptureControlImage(form);
                Assert.Equal(new Size(120, 80), image.Size);
            }
        }

        [Fact]
        public void TheFileCopyProgressDialogOpensAndPlaysItsAnimation()
        {
            using (ProgressForm progress = new ProgressForm())
            {
                progress.AnimationStyle = AnimationCtrl.AnimationStyle.CopyFile;
                progress.Show();
                Assert.True(progress.Visible);
                Assert.Equal(AnimationCtrl.AnimationStyle.CopyFile, progress.Controls.OfType<AnimationCtrl>().Single().AVIAnimationStyle);
            }
        }

        [Fact]
        public void AReportOfTwoPagesIsPrintedWithinThePrintersMargins()
        {
            PrintHelpers report = new PrintHelpers("Flow report") { ShowCurrentPageDetails = true };
            int pages = 0;
            Rectangle bounds = Rectangle.Empty;
            report.PageSetupEvent += (object sender, ref PrintHelpers.PageSetupEventArgs e) => e.NumPages = 2;
            report.PrintReportEvent += (sender, e) =>
            {
                if (!e.MeasureOnly)
                {
                    pages++;
                    e.Graphics.DrawString("Readings", report.HeaderFont, report.PrintBrush, e.Bounds);
                }
            };
            PageSettings settings = new PageSettings();
            Exception failed = null;
            Thread ui = new Thread(() =>
            {
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 100 };
                closer.Tick += (s, e) =>
                {
                    Form preview = Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault();
                    if (preview != null && pages >= 2)
                    {
                        closer.Stop();
                        bounds = report.PrintBounds;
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
                    failed = ex;
                }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(30000));
            Assert.Null(failed);

            Assert.Equal(2, pages);
            Assert.False(bounds.IsEmpty);
            Assert.True(bounds.Left < settings.Margins.Left);
        }
    }
}
