/*
 * Prints a paginated report with System.Drawing.Printing: PrintReport builds a PrintDocument wired
 * to the BeginPrint and PrintPage handlers and shows either a preview or a print dialog. Each page
 * gets header, title and footer bands, and the remaining rectangle goes to the caller's
 * PrintReportEvent. On the first page, PageSetupEvent is raised first so the caller can report the
 * page count. The page number, page count and requested range sit in instance fields that
 * BeginPrint resets, so they are shared by every print run of one instance. The static
 * LoadPrinterConfig and SavePrinterConfig keep printer name, margins and orientation in an XML
 * config element named by a caller-chosen description.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public class PrintHelpers
	{
		public const string FONT = "Arial";
		/// <summary>
		/// Band heights come from font heights: table row = ReportFont.Height × 2, header and
		/// footer = HeaderFont.Height × 1.25, title = TitleFont.Height × 3.
		/// </summary>
		public const double TABLE_ROW_MULIPLIER = 2;
		public const double HEADER_MULIPLIER = 1.25;
		public const int FOOTER_OFFSET = 50;
		public const double TITLE_MULIPLIER = 3;

		/// <summary>
		/// Gets or sets if it should allow for selection of some pages for printing.  Default is true.
		/// </summary>
		public bool AllowSomePagesPrint
		{
			get
			{
				return m_bAllowSomePagesPrint;
			}
			set
			{
				m_bAllowSomePagesPrint = value;
			}
		}
		private bool		m_bAllowSomePagesPrint = true;


		/// <summary>
		/// The page number becomes 1 on the first PrintPage; m_intSomePagesTo is the last page of a
		/// SomePages range; a page count of 0 means not yet known and triggers page setup.
		/// </summary>
		private int m_iPageNumber = 0;
		private int m_intSomePagesTo = 0;
		private int m_iNumPages = 0;

		/// <summary>
		/// Empty until the first page of a run, then taken once from PrinterBounds and reused for
		/// later pages.
		/// </summary>
		private System.Drawing.Rectangle	m_rcPrintBounds = new Rectangle();
		/// <summary>
		/// Kept for the preview's own print button, whose click handler gets no page settings.
		/// </summary>
		private PageSettings				objEventClickPageSettings = new PageSettings();


		// package globals
		public readonly Font	HeaderFont = new Font("Arial", 8);
		public readonly Font	TitleFont  = new Font("Arial", 20);
		public readonly SolidBrush PrintBrush = new SolidBrush(Color.Black);
		public readonly Pen	PrintLine  = new Pen(Color.Black);

		public PrintHelpers(string strTitle)
		{
			Title = strTitle;
		}

		/// <summary>
		/// The rectangular area of the printer page that is printable.
		/// </summary>
		public System.Drawing.Rectangle PrintBounds
		{
			get {return m_rcPrintBounds;}
		}

		/// <summary>
		/// Resetting here lets a second run on the same instance, such as printing after a preview,
		/// compute bounds and page count again and start from item 0.
		/// </summary>
		private void objPrintDocument_BeginPrint(Object sender, PrintEventArgs e)
		{
			m_iPageNumber	= 0;
			m_iNumPages		= 0;
			m_intSomePagesTo = 0;
			StartItemIndex	= 0;
			m_rcPrintBounds  = new System.Drawing.Rectangle(0,0,0,0);
		}

		private void objPrintDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			m_iPageNumber++;

			if (m_rcPrintBounds.IsEmpty)
			{
				PrinterBounds objBounds  = new PrinterBounds(e);
				m_rcPrintBounds = objBounds.Bounds;
			}

			// Example: with a printable height of 1000, a header of 20, a title of 90 and a footer
			// of 20, the content starts 110 below the top and is 870 high.
			int iHeaderHeight = DrawHeader(e.Graphics, PrintBounds, HeaderLeftText, HeaderCenterText, HeaderRightText);
			// On the first page the count is still 0, so the middle footer text is empty; it is
			// redrawn with the count below.
			int iFooterHeight = DrawFooter(e.Graphics, PrintBounds, FooterLeftText, ((this.ShowCurrentPageDetails && m_iNumPages > 0) ? string.Format("Page {0} / {1}", m_iPageNumber, m_iNumPages) : ""), FooterRightText);
			int iTitleHeight  = DrawTitle(e.Graphics, PrintBounds, iHeaderHeight, Title);
			System.Drawing.Rectangle rcBounds = new Rectangle(PrintBounds.Left, PrintBounds.Top + iHeaderHeight + iTitleHeight, PrintBounds.Width, PrintBounds.Height - iHeaderHeight - iTitleHeight - iFooterHeight);

			// use output to determine page count...
			if (m_iNumPages == 0)
			{
				// page setup...
				PageSetupEventArgs objPageSetupEvent = new PageSetupEventArgs(e.Graphics, rcBounds);
				// Passed by ref so the handler can set NumPages, which becomes the count used for
				// page numbers and HasMorePages.
				PageSetupEvent(this, ref objPageSetupEvent);
				m_iNumPages = objPageSetupEvent.NumPages;

				// handle printing specified pages
				if (e.PageSettings.PrinterSettings.PrintRange == PrintRange.SomePages)
				{
					m_intSomePagesTo = e.PageSettings.PrinterSettings.ToPage;
					// Pages before FromPage are raised with MeasureOnly true, so the caller can
					// move past their content without drawing it. With FromPage 3 and ToPage 5
					// there are two measure-only calls, then pages 3, 4 and 5 are printed.
					for (int i = 1; i < e.PageSettings.PrinterSettings.FromPage; i++)
						PrintReportEvent(this, new PrintReportEventArgs(e.Graphics, rcBounds, true));

					m_iPageNumber = e.PageSettings.PrinterSettings.FromPage;
				}
			}

			// draw with page no..
			DrawFooter(e.Graphics, PrintBounds, FooterLeftText, ((this.ShowCurrentPageDetails) ? string.Format("Page {0} / {1}", m_iPageNumber, m_iNumPages) : ""), "");
				
			// print the output
			PrintReportEvent(this, new PrintReportEventArgs(e.Graphics, rcBounds, false));
			
			// ... and set boolean to alert when finished
			if (e.PageSettings.PrinterSettings.PrintRange == PrintRange.AllPages)
				e.HasMorePages = (m_iPageNumber < m_iNumPages);
			else
				e.HasMorePages = (m_iPageNumber < m_intSomePagesTo);
		}

		public event PageSetupEventHandler		PageSetupEvent;
		public event PrintReportEventHandler	PrintReportEvent;

		/// <summary>
		/// Loads the printer config information and creates a default PageSettings object.
		/// </summary>
		/// <param name="strPrintDescription">Description of the print setting.
		/// Each PrintHelpers object should have their own print settings.
		/// </param>
		/// <param name="objPageSettings">PageSettings object will be created.</param>
		/// <returns>True if settings loaded from Config.</returns>
		public static bool LoadPrinterConfig(string strPrintDescription, ref PageSettings objPageSettings)
		{
			// A non-null objPageSettings is returned unchanged with true. Otherwise a new
			// PageSettings is filled from config, and true is returned only when PageSetup has an
			// orientation attribute.
			bool bReturn = (objPageSettings != null);

			// create a page settings class for the printout
			if (!bReturn)
			{
				objPageSettings = new PageSettings();
				Valmebex.Utilities.ConfigFile objConfig = new Valmebex.Utilities.ConfigFile();
				System.Xml.XmlElement objElem = objConfig.GetXMLElement(strPrintDescription);

				if (objElem != null)
				{

					System.Xml.XmlElement objPrinter = objElem.SelectSingleNode("DefaultPrinter") as System.Xml.XmlElement;
					if (objPrinter != null)
					{
						objPageSettings.PrinterSettings.PrinterName = objPrinter.GetAttribute("name");
					}
		            
					objPrinter = objElem.SelectSingleNode("PageSetup") as System.Xml.XmlElement;
					if (objPrinter != null)
					{
						// Defaults to the new PageSettings' own margins, so a PageSetup without a
						// margins attribute keeps them.
						string  strMargins = string.Format("{0},{1},{2},{3}", objPageSettings.Margins.Left, objPageSettings.Margins.Top, objPageSettings.Margins.Right, objPageSettings.Margins.Bottom);
						if (objPrinter.HasAttribute("margins"))
							strMargins = objPrinter.GetAttribute("margins");
						// Expects "left,top,right,bottom" in hundredths of an inch; Int32.Parse
						// throws on fewer than four parts or on non-numeric text.
						string[]  astrMargins = strMargins.Split(',');
						objPageSettings.Margins.Left   = Int32.Parse(astrMargins[0]);
						objPageSettings.Margins.Top    = Int32.Parse(astrMargins[1]);
						objPageSettings.Margins.Right  = Int32.Parse(astrMargins[2]);
						objPageSettings.Margins.Bottom = Int32.Parse(astrMargins[3]);

				
						if (objPrinter.HasAttribute("orientation"))
						{
							objPageSettings.Landscape = (objPrinter.GetAttribute("orientation") == "Landscape");
							bReturn = true;
						}
					}
				}
			}

			return bReturn;
		}

		public static void SavePrinterConfig(string strPrintDescription, ref PageSettings objPageSettings)
		{
			// Creates the element and its DefaultPrinter and PageSetup children when missing,
			// writes name, margins and orientation in the form LoadPrinterConfig reads, and stores
			// the element back.
			Valmebex.Utilities.ConfigFile objConfig = new Valmebex.Utilities.ConfigFile();
			System.Xml.XmlElement objElem = objConfig.GetXMLElement(strPrintDescription);
			// create directory for program of not there
			if (objElem == null)
			{
				objElem = objConfig.CreateElement(strPrintDescription);
			}
			System.Xml.XmlElement objPrinter = objElem.SelectSingleNode("DefaultPrinter") as System.Xml.XmlElement;
			if (objPrinter == null)
			{
				objPrinter = objElem.AppendChild(objConfig.CreateElement("DefaultPrinter")) as System.Xml.XmlElement;
			}
			objPrinter.SetAttribute("name", objPageSettings.PrinterSettings.PrinterName);

			objPrinter = objElem.SelectSingleNode("PageSetup") as System.Xml.XmlElement;
			if (objPrinter == null)
			{
				objPrinter = objElem.AppendChild(objConfig.CreateElement("PageSetup")) as System.Xml.XmlElement;
			}

			objPrinter.SetAttribute("margins", String.Format("{0},{1},{2},{3}", objPageSettings.Margins.Left, objPageSettings.Margins.Top, objPageSettings.Margins.Right, objPageSettings.Margins.Bottom));
			objPrinter.SetAttribute("orientation", (objPageSettings.Landscape ? "Landscape" : "Portrait"));		

			objConfig.SetXMLElement(objElem);
		}


		// decrement it
		public void ShrinkReportFont()
		{
			// Each call makes a new font 0.5 point smaller in the fixed face, so 12 becomes 11.5,
			// and the style of the old font is not kept.
			m_objReportFont = new Font(PrintHelpers.FONT, m_objReportFont.Size - (float)0.5);
		}

		public int GetTableRowHeight()
		{
			// For example, a ReportFont.Height of 19 gives 38.
			return (int)(ReportFont.Height * TABLE_ROW_MULIPLIER);
		}

		/// <summary>
		/// Opens the print dialog box which allows the user to send the current page to the printer 
		/// </summary>
		/// <param name="objPageSettings">Defines the page settings (optional)</param>
		/// <param name="bPreview">User specified to print in preview mode</param>
		public PageSettings PrintReport(PageSettings objPageSettings, bool bPreview, System.Drawing.Icon objIcon)
		{
			// Any exception, such as having no printer, shows the resource message instead of
			// propagating; the settings passed in are returned either way.
			try
			{
				PrintDocument objPrintDocument = new PrintDocument();
				objPrintDocument.PrinterSettings = objPageSettings.PrinterSettings;
				objPrintDocument.DocumentName    = Title;
				// StandardPrintController prints without the default status dialog.
				objPrintDocument.PrintController = (PrintController) new StandardPrintController();
				objPrintDocument.DefaultPageSettings = objPageSettings;
				objPrintDocument.PrintPage   += new PrintPageEventHandler(objPrintDocument_PrintPage);
				objPrintDocument.BeginPrint += new PrintEventHandler(objPrintDocument_BeginPrint);
			
				// print the report in preview mode
				if (bPreview)
				{	
					PrintPreviewDialog objPrintPreview = new PrintPreviewDialog();
					objPrintPreview.Icon = objIcon;
					objPrintPreview.Document = objPrintDocument;
					objPrintPreview.WindowState = FormWindowState.Maximized;

					ToolStripButton objToolPrint = new ToolStripButton();
					objToolPrint.ToolTipText = resourceManager.GetString("srPrint") + "...";			
					objToolPrint.ImageIndex = 0;
					objToolPrint.Visible = true;
					objToolPrint.Tag = "Print";
					// The preview toolbar's print button, found by its localized tooltip, is
					// swapped for one tagged "Print", so a click opens the print dialog through
					// myTool_ButtonClick instead of printing straight away.
					for (int i=0; i<objPrintPreview.Controls.Count; i++)
					{
						if (objPrintPreview.Controls[i].GetType() == typeof(ToolStrip))
						{
							ToolStrip objToolbar = objPrintPreview.Controls[i] as ToolStrip;
							for (int j=0; j<objToolbar.Items.Count; j++)
							{
								if (objToolbar.Items[j].ToolTipText == resourceManager.GetString("srPrint"))
								{
									objToolbar.Items.RemoveAt(j);
									objToolbar.Items.Add(objToolPrint);
								}
							}
							objToolbar.ItemClicked += new ToolStripItemClickedEventHandler(myTool_ButtonClick);
						}
					}
					objEventClickPageSettings = objPageSettings;
					objPrintPreview.ShowDialog();
				}
				else
					CreatePrintingDialog(objPrintDocument, objPageSettings);
			}
			catch
			{
				ModelessMessageBox.Show(resourceManager.GetString("strNoPrinterMsg"));
			}

			return objPageSettings;
		}

		private int DrawTitle(Graphics objGraphics, System.Drawing.Rectangle rcBounds, int iOffset, string strTitle)
		{
			// The title is centred in a band three title-font heights tall starting iOffset below
			// the top, and that band height is returned.
			System.Drawing.Rectangle rcTitle = new Rectangle(rcBounds.Left, rcBounds.Top + iOffset, rcBounds.Width, (int)(TitleFont.Height * TITLE_MULIPLIER));
			StringFormat objFormat = new StringFormat();
			objFormat.LineAlignment = StringAlignment.Center;
			objFormat.Alignment     = StringAlignment.Center;
			objGraphics.DrawString(strTitle, TitleFont, PrintBrush, rcTitle, objFormat);
			return rcTitle.Height;
		}

		private int DrawHeader(Graphics objGraphics, System.Drawing.Rectangle rcBounds, string strLeft, string strMid, string strRight)
		{
			StringFormat objFormat = new StringFormat();
			objFormat.LineAlignment = StringAlignment.Center;
			System.Drawing.Rectangle rcHeader = new Rectangle(rcBounds.Left, rcBounds.Top, rcBounds.Width, (int)(HeaderFont.Height * HEADER_MULIPLIER));
			// Empty texts are skipped; the five spaces keep the left and right texts away from the
			// page edges.
			if (strLeft.Length > 0)
			{
				objFormat.Alignment = StringAlignment.Near;
				objGraphics.DrawString("     " + strLeft, HeaderFont, PrintBrush, rcHeader, objFormat);
			}
			if (strMid.Length > 0)
			{
				objFormat.Alignment = StringAlignment.Center;
				objGraphics.DrawString(strMid, HeaderFont, PrintBrush, rcHeader, objFormat);
			}
			if (strRight.Length > 0)
			{
				objFormat.Alignment = StringAlignment.Far;
				objGraphics.DrawString(strRight + "     ", HeaderFont, PrintBrush, rcHeader, objFormat);
			}
			return rcHeader.Height;
		}

		private int DrawFooter(Graphics objGraphics, System.Drawing.Rectangle rcBounds, string strLeft, string strMid, string strRight)
		{
			// Same band height as the header, placed against the bottom of the bounds.
			System.Drawing.Rectangle rcFooter = new Rectangle(rcBounds.Left, rcBounds.Bottom - (int)(HeaderFont.Height * HEADER_MULIPLIER), rcBounds.Width, (int)(HeaderFont.Height * HEADER_MULIPLIER));
			StringFormat objFormat = new StringFormat();
			objFormat.LineAlignment = StringAlignment.Center;
			if (strLeft.Length > 0)
			{
				objFormat.Alignment = StringAlignment.Near;
				objGraphics.DrawString("     " + strLeft, HeaderFont, PrintBrush, rcFooter, objFormat);
			}
			if (strMid.Length > 0)
			{
				objFormat.Alignment = StringAlignment.Center;
				objGraphics.DrawString(strMid, HeaderFont, PrintBrush, rcFooter, objFormat);
			}
			if (strRight.Length > 0)
			{
				objFormat.Alignment = StringAlignment.Far;
				objGraphics.DrawString(strRight + "     ", HeaderFont, PrintBrush, rcFooter, objFormat);
			}
			return rcFooter.Height;
		}


		public class PageSetupEventArgs : System.EventArgs
		{
			public readonly Graphics	Graphics;
			public System.Drawing.Rectangle Bounds = new Rectangle();
			/// <summary>
			/// Left at 0 unless the PageSetupEvent handler sets it.
			/// </summary>
			public int NumPages = 0;

			public PageSetupEventArgs(Graphics objGraphics, System.Drawing.Rectangle rcBounds)
			{
				Graphics = objGraphics;
				Bounds = rcBounds;	
			}
		}

		public class PrintReportEventArgs : System.EventArgs
		{
			public readonly Graphics	Graphics;
			public readonly System.Drawing.Rectangle Bounds = new Rectangle();
			/// <summary>
			/// True for pages before FromPage, which are only measured and not drawn.
			/// </summary>
			public readonly bool MeasureOnly = false;
			public PrintReportEventArgs(Graphics objGraphics, System.Drawing.Rectangle rcBounds, bool bMeasureOnly)
			{
				Graphics = objGraphics;
				Bounds = rcBounds;
				MeasureOnly = bMeasureOnly;
			}
		}

		public delegate void PageSetupEventHandler(object sender, ref PageSetupEventArgs e);
		public delegate void PrintReportEventHandler(object sender, PrintReportEventArgs e);

		public System.Drawing.Font ReportFont
		{
			get {return m_objReportFont;}
			set {m_objReportFont = value;}
		}
		private System.Drawing.Font	m_objReportFont = new System.Drawing.Font(PrintHelpers.FONT, 12);

		/// <summary>
		/// Supplies the "srPrint" tooltip and "strNoPrinterMsg" strings.
		/// </summary>
		private System.Resources.ResourceManager resourceManager = 
			new System.Resources.ResourceManager("DalleRex.CommonLib.Language", 
			System.Reflection.Assembly.GetExecutingAssembly()); 

		/// <summary>
		/// The current page number
		/// </summary>
		public int CurrentPage
		{
			get {return m_iPageNumber;}
		}

		/// <summary>
		/// The index of the data item being printed, starts at zero.
		/// </summary>
		public int StartItemIndex
		{
			// This class only resets it at BeginPrint; report handlers can keep their position in
			// the data here.
			get {return m_StartItemIndex;}
			set {m_StartItemIndex = value;}
		}
		private int m_StartItemIndex = 0;
		
		/// <summary>
		/// Report Title
		/// </summary>
		public string Title
		{
			get {return m_Title;}
			set {m_Title = value;}
		}
		private string m_Title = "";

		/// <summary>
		/// Default header text if none specified
		/// </summary>
		public string HeaderLeftText
		{
			get {return m_HeaderLeftText;}
			set {m_HeaderLeftText = value;}
		}
		/// <summary>
		/// Set to the date when the instance is created, as day, full month name and four-digit
		/// year.
		/// </summary>
		private string m_HeaderLeftText = System.DateTime.Now.ToString("d MMMM yyyy");
		public string HeaderCenterText
		{
			get {return m_HeaderCenterText;}
			set {m_HeaderCenterText = value;}
		}
		private string m_HeaderCenterText = "";
		public string HeaderRightText
		{
			get {return m_HeaderRightText;}
			set {m_HeaderRightText = value;}
		}
		private string m_HeaderRightText = "DalleRex";

		/// <summary>
		/// Default footer text if none specified
		/// </summary>
		public string FooterLeftText
		{
			get {return m_FooterLeftText;}
			set {m_FooterLeftText = value;}
		}
		private string	m_FooterLeftText = "";

		/// <summary>
		/// Specify whether to show the current page details under the footer on the right.
		/// </summary>
		public bool ShowCurrentPageDetails
		{
			get {return m_ShowCurrentPageDetails;}
			set {m_ShowCurrentPageDetails = value;}
		}
		private bool	m_ShowCurrentPageDetails = true;

		public string FooterRightText
		{
			get {return m_FooterRightText;}
			set {m_FooterRightText = value;}
		}
		private string	m_FooterRightText = string.Format("© 2004-{0} Valmebex Ltd", DateTime.Today.Year.ToString());
		
		/// <summary>
		/// Prints the report when the print button of the preview toolbar is clicked
		/// </summary>
		private void myTool_ButtonClick(object sender, ToolStripItemClickedEventArgs e)
		{
			// Builds a new document the same way PrintReport does; the page count from the preview
			// run is still set, so the dialog can offer a page range.
			if (e.ClickedItem.Tag as string == "Print")
			{
				PrintDocument objPrintDocument = new PrintDocument();
				objPrintDocument.PrinterSettings = objEventClickPageSettings.PrinterSettings;
				objPrintDocument.DocumentName    = Title;
				objPrintDocument.PrintController = (PrintController) new StandardPrintController();
				objPrintDocument.DefaultPageSettings = objEventClickPageSettings;
				objPrintDocument.PrintPage   += new PrintPageEventHandler(objPrintDocument_PrintPage);
				objPrintDocument.BeginPrint += new PrintEventHandler(objPrintDocument_BeginPrint);
				CreatePrintingDialog(objPrintDocument, objEventClickPageSettings);
			}
		}
		private void CreatePrintingDialog(PrintDocument a_objPrintDocument, PageSettings a_objPageSettings)
		{
			// print the report
			PrintDialog objPrintDialog  = new PrintDialog();
			objPrintDialog.Document = a_objPrintDocument;

			// user can select page range only if there is more than one page in our document
			objPrintDialog.AllowSomePages = (m_iNumPages > 1 && m_bAllowSomePagesPrint);

			// specify min & max page numbers as being one and the number of pages we printed
			objPrintDialog.PrinterSettings.MinimumPage =
				objPrintDialog.PrinterSettings.FromPage = 1;

			if (objPrintDialog.AllowSomePages)
				objPrintDialog.PrinterSettings.MaximumPage =
					objPrintDialog.PrinterSettings.ToPage = m_iNumPages;
			else
			{
				// this will make sure that printing skips the print range option
				// if only one page is printed
				objPrintDialog.PrinterSettings.MaximumPage =
					objPrintDialog.PrinterSettings.ToPage = 2;
			}
			// display the dialog box.
			if (objPrintDialog.ShowDialog() == DialogResult.OK)
			{
				// send to printer
				a_objPrintDocument.Print();

				// reset the print range
				objPrintDialog.PrinterSettings.DefaultPageSettings.PrinterSettings.PrintRange = PrintRange.AllPages;
			}
		}
	}
}
