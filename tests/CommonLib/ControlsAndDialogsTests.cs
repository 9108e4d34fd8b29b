/*
 * Exercises the drawing controls and dialogs by hosting each one in a shown Form, then checking
 * its state through public members and by scanning pixels of snapshots. Snapshot renders a control
 * to a bitmap, and Shows looks for a colour within a small tolerance; most tests share these
 * helpers. AssertDigitsAndColonsFit reads the timer's colon displays by reflection, draws them
 * into a snapshot and counts the lit column groups to check the layout before and after a resize.
 * MessageBoxTests runs a real message loop on a second STA thread to see which thread a modeless
 * message box appears on.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonLib;
using Valmebex.Utilities;
using Xunit;

namespace Valmebex.Tests.CommonLib
{
    public class ControlsAndDialogsTests
    {
        /// <summary>
        /// Renders the control at its current size into a new bitmap, which the caller owns and
        /// should dispose.
        /// </summary>
        static Bitmap Snapshot(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        /// <summary>
        /// Scans column by column and returns at the first matching pixel, or false if none
        /// matches.
        /// </summary>
        static bool Shows(Bitmap bitmap, Color color)
        {
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color pixel = bitmap.GetPixel(x, y);
                    // Sums the absolute red, green and blue differences and accepts a total under
                    // 30, so anti-aliased edges still match; for example, Lime (0,255,0) matches
                    // (10,245,5) with a sum of 25.
                    if (Math.Abs(pixel.R - color.R) + Math.Abs(pixel.G - color.G) + Math.Abs(pixel.B - color.B) < 30)
                        return true;
                }
            return false;
        }

        [Fact]
        public void SevenSegmentDigitsLightTheirSegments()
        {
            DigitalDisplay digit = new DigitalDisplay();
            digit.PenColor = Color.Lime;
            digit.DimPen = Color.Navy;
            // The parameters must be calculated for the 40 by 80 cell before Draw, because the
            // pixel checks below depend on where the segments fall in that cell.
            digit.CalculateAllParameters(new Rectangle(0, 0, 40, 80));
            using (Bitmap bitmap = new Bitmap(40, 80))
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // A 1 leaves the top segment in DimPen while a pixel on the upper right takes
                // PenColor.
                digit.Draw(1, g);
                Assert.Equal(Color.Navy.ToArgb(), bitmap.GetPixel(20, 2).ToArgb());   // top segment unlit
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(37, 20).ToArgb());  // top right lit
                // Drawing 8 over the same bitmap lights the top and middle segments that the 1
                // left dim.
                digit.Draw(8, g);
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(20, 2).ToArgb());
                Assert.Equal(Color.Lime.ToArgb(), bitmap.GetPixel(20, 40).ToArgb());  // middle
                // With no Graphics the colon call is expected to return without throwing, since an
                // exception here would fail the test.
                digit.DrawColon(null, ColonType.Circular, true);
            }
        }

        [Fact]
        public void TheDigitalTimerCountsAndDrawsItsDigitsInsideItself()
        {
            using (Form form = new Form())
            {
                DigitalTimerCtrl timer = new DigitalTimerCtrl { Size = new Size(354, 70) };
                form.Controls.Add(timer);
                form.Show();
                timer.NumberColor = Color.Lime;
                timer.ClockType = ClockType.StopWatch;
                timer.Time = new TimeSpan(1, 59, 59);
                // Reset and then Step move the stopwatch on from the set time before the snapshot;
                // the Lime check shows only that digits are drawn, not which ones.
                timer.Reset();
                timer.Step();
                Assert.True(Shows(Snapshot(timer), Color.Lime));
                Assert.Equal(Color.Lime, timer.NumberColor);

                timer.Time = new TimeSpan(12, 34, 59);
                // 12:34:59 gives six digits and two colons, the eight lit groups the helper
                // counts.
                AssertDigitsAndColonsFit(timer);
                // Checking again after a resize shows that the digits are laid out for the new
                // size rather than clipped.
                timer.Size = new Size(500, 120);
                AssertDigitsAndColonsFit(timer);
            }
        }

        static void AssertDigitsAndColonsFit(DigitalTimerCtrl timer)
        {
            // m_ColonDisplay is private, so it is read by reflection; renaming that field breaks
            // this test at run time, not at compile time.
            DigitalDisplay[] colons = (DigitalDisplay[])typeof(DigitalTimerCtrl).GetField("m_ColonDisplay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(timer);
            using (Bitmap drawn = Snapshot(timer))
            using (Graphics g = Graphics.FromImage(drawn))
            {
                // Each colon is drawn lit and rectangular into the snapshot, so the scan below
                // counts it as a group.
                foreach (DigitalDisplay colon in colons)
                    colon.DrawColon(g, ColonType.Rectangular, true);
                // The lit columns form eight groups, 1 2 : 3 4 : 5 9, none cut off at an edge
                int groups = 0, top = drawn.Height, bottom = 0, right = 0;
                bool inGroup = false;
                // A column counts as lit if any pixel in it is exactly Lime, and a group starts at
                // each lit column that follows an unlit one. Gaps between digits therefore
                // separate the groups, while top, bottom and right track the outermost lit pixels.
                for (int x = 0; x < drawn.Width; x++)
                {
                    bool lit = false;
                    for (int y = 0; y < drawn.Height; y++)
                        if (drawn.GetPixel(x, y).ToArgb() == Color.Lime.ToArgb())
                        {
                            lit = true;
                            top = Math.Min(top, y);
                            bottom = Math.Max(bottom, y);
                            right = x;
                        }
                    if (lit && !inGroup)
                        groups++;
                    inGroup = lit;
                }
                Assert.Equal(8, groups);
                // For a height of 70, top must fall in 4..17 and bottom in 52..65, so the digits
                // span the height without touching either edge.
                Assert.InRange(top, 4, drawn.Height / 4);
                Assert.InRange(bottom, drawn.Height * 3 / 4, drawn.Height - 5);
                // The rightmost lit column must lie past the middle and at least five pixels from
                // the edge; for a width of 354 that is 177..349.
                Assert.InRange(right, drawn.Width / 2, drawn.Width - 5);
            }
        }

        [Fact]
        public void TheAnalogueClockShowsItsTimeAndHands()
        {
            using (Form form = new Form())
            {
                AnalogClockPW clock = new AnalogClockPW();
                form.Controls.Add(clock);
                form.Show();
                DateTime time = new DateTime(2024, 3, 1, 10, 20, 30);
                clock.Time = time;
                clock.RefreshDisplay();
                // After RefreshDisplay the wrapper still reports the time that was set.
                Assert.Equal(time, clock.Time);

                // The wrapper is expected to hold exactly one AnalogClock child; Single throws if
                // there is none or more than one.
                AnalogClock face = clock.Controls.OfType<AnalogClock>().Single();
                // GetTime and GetDate return text in the current culture's long time and short
                // date formats.
                Assert.Equal(time.ToLongTimeString(), face.GetTime());
                Assert.Equal(time.ToShortDateString(), face.GetDate());
                // The hour hand's colour must appear somewhere in the face snapshot, within the
                // tolerance of Shows.
                Assert.True(Shows(Snapshot(face), face.HourHandColor));
            }
        }

        [Fact]
        public void ListViewSortsByColumnEachWay()
        {
            using (Form form = new Form())
            {
                ListViewEx list = new ListViewEx { View = View.Details };
                form.Controls.Add(list);
                form.Show();
                list.Columns.Add("Site");
                list.Items.AddRange(new[] { new ListViewItem("b"), new ListViewItem("a"), new ListViewItem("c") });
                // Sort takes the column index, and true for ascending or false for descending, and
                // reorders the Items collection itself.
                list.Sort(0, true);
                Assert.Equal(new[] { "a", "b", "c" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                list.Sort(0, false);
                Assert.Equal(new[] { "c", "b", "a" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
            }
        }

        [Fact]
        public void OtherControlsOpenAndHoldTheirState()
        {
            using (Form form = new Form())
            {
                StatusControl status = new StatusControl { Title = "Battery", Good = 80, Bad = 20 };
                LabelEx label = new LabelEx { Text = "Caption", Size = new Size(100, 20) };
                DalleRexHeader header = new DalleRexHeader { LabelText = "Import", Size = new Size(100, 20) };
                ValmebexBtn button = new ValmebexBtn();
                MessageTip tip = new MessageTip();
                PropertyTree tree = new PropertyTree();
                PropertiesControl options = new PropertiesControl();
                SelectionControl selector = new SelectionControl();
                form.Controls.AddRange(new Control[] { status, label, header, button, tip, tree, options, selector });
                form.Show();

                TreeNode category = options.AddCategory("Comms");
                // AddPage adds a child node under the category, titled with the page's Text and
                // holding the returned control in its Tag.
                Control page = options.AddPage(category, new Panel { Text = "Modem" });
                Assert.Equal("Modem", category.Nodes[0].Text);
                Assert.Same(page, category.Nodes[0].Tag);

                selector.Add("First", new Panel());
                selector.Add("Second", new Panel());
                Assert.Equal(2, selector.Count);

                tip.Text = "Saved";
                // Setting Text is expected to make the tip visible and to copy the text into its
                // single TextBox child.
                Assert.True(tip.Visible);
                Assert.Equal("Saved", tip.Controls.OfType<TextBox>().Single().Text);
                // The header's Text reflects the LabelText given at construction.
                Assert.Equal("Import", header.Text);
                Assert.Equal("Battery", status.Title);
                // The label only has to render at its set size without throwing.
                Assert.NotNull(Snapshot(label));
            }
        }

        [Fact]
        public void TheStatusGaugeFillsFromItsStartPoint()
        {
            using (Form form = new Form())
            {
                // Between StartPoint 50 and EndPoint 150, a position of 100 is half way, so about
                // half the bar should be filled. Markers are off so that they add no coloured
                // pixels to the count.
                StatusControl status = new StatusControl { StartPoint = 50, EndPoint = 150, ShowMarkers = false, Size = new Size(240, 60) };
                status.AnimationStyle = StatusControl.StyleLeftToRight;
                form.Controls.Add(status);
                form.Show();
                status.StatusPosition = 100;

                Bitmap bitmap = Snapshot(status);
                double filled = 0;
                // For each row, the share of LimeGreen among LimeGreen plus White pixels is taken
                // and the largest share is kept; rows without LimeGreen are skipped, since only
                // rows crossing the bar carry fill.
                for (int y = 0; y < bitmap.Height; y++)
                {
                    int lime = 0, white = 0;
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        int argb = bitmap.GetPixel(x, y).ToArgb();
                        if (argb == Color.LimeGreen.ToArgb()) lime++;
                        else if (argb == Color.White.ToArgb()) white++;
                    }
                    if (lime > 0)
                        filled = Math.Max(filled, (double)lime / (lime + white));
                }
                // The range 0.4 to 0.6 allows for edges around the expected half; for example, 100
                // LimeGreen and 98 White pixels in a row give about 0.505.
                Assert.InRange(filled, 0.4, 0.6);
            }
        }

        [Fact]
        public void OptionsPagesAreDockedAndRemovedWhereverTheyStand()
        {
            using (Form form = new Form())
            {
                PropertiesControl options = new PropertiesControl();
                form.Controls.Add(options);
                form.Show();
                // DockFillPages is set before the pages are added, and pages added afterwards are
                // expected to be docked Fill.
                options.DockFillPages = true;
                Assert.True(options.DockFillPages);

                TreeNode comms = options.AddCategory("Comms");
                // The second argument nests the new category under the given node.
                TreeNode modem = options.AddCategory("Modem", comms);
                TreeNode sms = options.AddCategory("SMS", comms);
                Control dialling = options.AddPage(modem, new Panel { Text = "Dialling" });
                Control network = options.AddPage(sms, new Panel { Text = "Network" });
                Assert.Equal(DockStyle.Fill, network.Dock);

                // Removing a page two levels down removes its node from sms, leaving that category
                // empty.
                options.RemovePage(network);
                Assert.Empty(sms.Nodes);
                // RemoveCategory takes out only sms; modem and its Dialling page stay under comms.
                options.RemoveCategory(sms);
                Assert.Equal(new[] { modem }, comms.Nodes.Cast<TreeNode>().ToArray());
                Assert.Same(dialling, modem.Nodes[0].Tag);
            }
        }

        [Fact]
        public void TheMessageListShowsItsMessagesLineByLine()
        {
            // The title given to the constructor ends up as the LabelText of the box's
            // DalleRexHeader.
            using (ListMsgBox box = new ListMsgBox(true, "Import"))
            {
                // AddMsg shows the box and splits the message at the line break into separate list
                // rows.
                box.AddMsg("first\r\nsecond");
                Assert.True(box.Visible);
                ListBox list = box.Controls.OfType<ListBox>().Single();
                // The expected rows are taken as they stand: a trailing space on the first line
                // and a final row holding a single space.
                Assert.Equal(new[] { "first ", "second", " " }, list.Items.Cast<string>().ToArray());
                Assert.Equal("Import", box.Controls.OfType<DalleRexHeader>().Single().LabelText);
            }
        }

        [Fact]
        public void TheProgressDialogRunsItsWorkerWhenShown()
        {
            ManualResetEvent ran = new ManualResetEvent(false);
            // The dialog is given an unstarted Thread and runs it when shown; the event proves the
            // worker ran, waiting up to five seconds.
            using (Progress progress = new Progress(new Thread(() => ran.Set())))
            {
                progress.HeaderText = "Reading";
                progress.Max = 10;
                progress.Value = 5;
                progress.Show();
                Assert.True(ran.WaitOne(5000));
                // HeaderText comes back with two leading spaces added to the text that was set.
                Assert.Equal("  Reading", progress.HeaderText);
                Assert.Equal(5, progress.Value);
            }
        }
    }
}

namespace Valmebex.Tests.CommonLib
{
    public class MessageBoxTests
    {
        [Fact]
        public void MessageBoxesFromOtherThreadsShowOnTheTopFormsThread()
        {
            // uiThread, shownOn and top are written on the UI thread and read here only after
            // waiting on ready or on Show.
            int uiThread = 0, shownOn = 0;
            Form top = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            // The second thread runs its own message loop with Application.Run, in the STA
            // apartment that Windows Forms needs.
            Thread ui = new Thread(() =>
            {
                top = new Form();
                // Every 50 ms the timer looks for an open form captioned Modem, records the thread
                // running the tick and closes that form, so the test never waits on a user.
                System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };
                closer.Tick += (s, e) =>
                {
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Modem");
                    if (box != null)
                    {
                        shownOn = Thread.CurrentThread.ManagedThreadId;
                        box.Close();
                    }
                };
                // Load fires on the UI thread once the loop is running, so the thread id, the
                // timer start and the ready signal all come from that thread.
                top.Load += (s, e) => { uiThread = Thread.CurrentThread.ManagedThreadId; closer.Start(); ready.Set(); };
                Application.Run(top);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ready.WaitOne(10000));

            // M_FormTop is static and shared by every caller, so it is set only for this test and
            // cleared in finally.
            ModelessMessageBox.M_FormTop = top;
            try
            {
                // Show is called from the test thread; the assertion right after it expects the
                // box to have already been found and closed on the UI thread.
                ModelessMessageBox.Show("No dial tone", "Modem");
                Assert.Equal(uiThread, shownOn);
            }
            finally
            {
                ModelessMessageBox.M_FormTop = null;
                // The top form belongs to the UI thread, so it is closed through Invoke; that ends
                // Application.Run so the thread can be joined.
                top.Invoke(new MethodInvoker(top.Close));
                ui.Join(5000);
            }
        }
    }
}
