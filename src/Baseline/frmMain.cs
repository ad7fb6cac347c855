/*
 * Main window that holds one Scan, runs it on a background thread, and compares two saved scans
 * into an HTML report. Menu handlers forward to Do_ methods, which catch exceptions and show them
 * in a message box. Do_SetScan is the one place a Scan is attached: it routes the scan's
 * notifications to the status label and its errors to the message list. While a run holds mScan on
 * the worker thread, Stop and Configure still reach the same object from the window's thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using WelneMex.Baseline;
using Baseline.Forms;

namespace Baseline
{
	/// <summary>
	/// The main window: it holds the current scan, configures and runs it, and compares two scan
	/// files in a report.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MenuStrip mnuMain;
		private System.Windows.Forms.ToolStripMenuItem mnuFile;
		private System.Windows.Forms.ToolStripMenuItem mnuNewScan;
		private System.Windows.Forms.ToolStripMenuItem mnuOpenScan;
		private System.Windows.Forms.ToolStripMenuItem mnuSaveScan;
		private System.Windows.Forms.ToolStripMenuItem mnuExit;
		private System.Windows.Forms.ToolStripMenuItem mnuScan;
		private System.Windows.Forms.ToolStripMenuItem mnuConfigure;
		private System.Windows.Forms.ToolStripMenuItem mnuRun;
		private System.Windows.Forms.ToolStripMenuItem mnuStop;
		private System.Windows.Forms.ToolStripMenuItem mnuReport;
		private System.Windows.Forms.ToolStripMenuItem mnuCompare;
		private System.Windows.Forms.ToolStripMenuItem mnuCancelReport;
		private System.Windows.Forms.ToolStripMenuItem mnuHelp;
		private System.Windows.Forms.ToolStripMenuItem mnuContents;
		private System.Windows.Forms.StatusStrip stsMain;
		private System.Windows.Forms.ToolStripStatusLabel lblStatus;
		private System.Windows.Forms.ListBox lstMessages;

		/// <summary>
		/// Used for both open and save: the first pair of entries shows only .xml files, and the
		/// second shows all files.
		/// </summary>
		private const string cScanFilter = "Scan files (*.xml)|*.xml|All files (*.*)|*.*";
		/// <summary>
		/// The current scan, which the Scan menu configures and runs.
		/// </summary>
		public WelneMex.Baseline.Scan mScan;
		/// <summary>
		/// Null until the first compare, and replaced by each compare, so Cancel reaches only the
		/// latest report.
		/// </summary>
		private WelneMex.Baseline.Report mReport = null;
		/// <summary>
		/// Kept so Do_Run can tell whether a scan is still running.
		/// </summary>
		private Thread mScanThread = null;

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The window starts with a default scan, so mScan is set before any menu handler can
			// run.
			Do_SetScan(new WelneMex.Baseline.Scan());
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mnuMain = new System.Windows.Forms.MenuStrip();
			this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuNewScan = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuOpenScan = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuSaveScan = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuExit = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuScan = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuConfigure = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuRun = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuStop = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuReport = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCompare = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuCancelReport = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.mnuContents = new System.Windows.Forms.ToolStripMenuItem();
			this.stsMain = new System.Windows.Forms.StatusStrip();
			this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
			this.lstMessages = new System.Windows.Forms.ListBox();
			this.mnuMain.SuspendLayout();
			this.stsMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuScan,
            this.mnuReport,
            this.mnuHelp});
			this.mnuMain.Location = new System.Drawing.Point(0, 0);
			this.mnuMain.Name = "mnuMain";
			this.mnuMain.Size = new System.Drawing.Size(584, 24);
			this.mnuMain.TabIndex = 0;
			// 
			// mnuFile
			// 
			this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuNewScan,
            this.mnuOpenScan,
            this.mnuSaveScan,
            this.mnuExit});
			this.mnuFile.Name = "mnuFile";
			this.mnuFile.Text = "&File";
			// 
			// mnuNewScan
			// 
			this.mnuNewScan.Name = "mnuNewScan";
			this.mnuNewScan.Text = "&New Scan";
			this.mnuNewScan.Click += new System.EventHandler(this.mnuNewScan_Click);
			// 
			// mnuOpenScan
			// 
			this.mnuOpenScan.Name = "mnuOpenScan";
			this.mnuOpenScan.Text = "&Open Scan...";
			this.mnuOpenScan.Click += new System.EventHandler(this.mnuOpenScan_Click);
			// 
			// mnuSaveScan
			// 
			this.mnuSaveScan.Name = "mnuSaveScan";
			this.mnuSaveScan.Text = "&Save Scan...";
			this.mnuSaveScan.Click += new System.EventHandler(this.mnuSaveScan_Click);
			// 
			// mnuExit
			// 
			this.mnuExit.Name = "mnuExit";
			this.mnuExit.Text = "E&xit";
			this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
			// 
			// mnuScan
			// 
			this.mnuScan.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuConfigure,
            this.mnuRun,
            this.mnuStop});
			this.mnuScan.Name = "mnuScan";
			this.mnuScan.Text = "&Scan";
			// 
			// mnuConfigure
			// 
			this.mnuConfigure.Name = "mnuConfigure";
			this.mnuConfigure.Text = "&Configure...";
			this.mnuConfigure.Click += new System.EventHandler(this.mnuConfigure_Click);
			// 
			// mnuRun
			// 
			this.mnuRun.Name = "mnuRun";
			this.mnuRun.Text = "&Run";
			this.mnuRun.Click += new System.EventHandler(this.mnuRun_Click);
			// 
			// mnuStop
			// 
			this.mnuStop.Name = "mnuStop";
			this.mnuStop.Text = "S&top";
			this.mnuStop.Click += new System.EventHandler(this.mnuStop_Click);
			// 
			// mnuReport
			// 
			this.mnuReport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCompare,
            this.mnuCancelReport});
			this.mnuReport.Name = "mnuReport";
			this.mnuReport.Text = "&Report";
			// 
			// mnuCompare
			// 
			this.mnuCompare.Name = "mnuCompare";
			this.mnuCompare.Text = "&Compare...";
			this.mnuCompare.Click += new System.EventHandler(this.mnuCompare_Click);
			// 
			// mnuCancelReport
			// 
			this.mnuCancelReport.Name = "mnuCancelReport";
			this.mnuCancelReport.Text = "C&ancel";
			this.mnuCancelReport.Click += new System.EventHandler(this.mnuCancelReport_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuContents});
			this.mnuHelp.Name = "mnuHelp";
			this.mnuHelp.Text = "&Help";
			// 
			// mnuContents
			// 
			this.mnuContents.Name = "mnuContents";
			this.mnuContents.Text = "&Contents";
			this.mnuContents.Click += new System.EventHandler(this.mnuContents_Click);
			// 
			// stsMain
			// 
			this.stsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblStatus});
			this.stsMain.Location = new System.Drawing.Point(0, 340);
			this.stsMain.Name = "stsMain";
			this.stsMain.Size = new System.Drawing.Size(584, 22);
			this.stsMain.TabIndex = 2;
			// 
			// lblStatus
			// 
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Spring = true;
			this.lblStatus.Text = "Ready";
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lstMessages
			// 
			this.lstMessages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lstMessages.HorizontalScrollbar = true;
			this.lstMessages.IntegralHeight = false;
			this.lstMessages.Location = new System.Drawing.Point(0, 24);
			this.lstMessages.Name = "lstMessages";
			this.lstMessages.Size = new System.Drawing.Size(584, 316);
			this.lstMessages.TabIndex = 1;
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(584, 362);
			this.Controls.Add(this.lstMessages);
			this.Controls.Add(this.stsMain);
			this.Controls.Add(this.mnuMain);
			this.MainMenuStrip = this.mnuMain;
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Dig Deep";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.mnuMain.ResumeLayout(false);
			this.mnuMain.PerformLayout();
			this.stsMain.ResumeLayout(false);
			this.stsMain.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void frmMain_Load(object sender, System.EventArgs e)
		{
			// The trial and serial check; it closes this window once the trial is over.
			// This source holds no serial: each start passes one that nobody can know.
			new WelneMex.Registration.Register(Guid.NewGuid().ToString(), "DigDeep", this);
		}
		// event subs
		private void mnuNewScan_Click(object sender, System.EventArgs e)
		{
			Do_NewScan();
		}
		private void mnuOpenScan_Click(object sender, System.EventArgs e)
		{
			Do_OpenScan();
		}
		private void mnuSaveScan_Click(object sender, System.EventArgs e)
		{
			Do_SaveScan();
		}
		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		private void mnuConfigure_Click(object sender, System.EventArgs e)
		{
			Do_Configure();
		}
		private void mnuRun_Click(object sender, System.EventArgs e)
		{
			Do_Run();
		}
		private void mnuStop_Click(object sender, System.EventArgs e)
		{
			// Runs on the window's thread while Start may be looping on the worker. With no scan
			// running it has no lasting effect, because Start clears the stop flag.
			mScan.Stop();
		}
		private void mnuCompare_Click(object sender, System.EventArgs e)
		{
			Do_Compare();
		}
		private void mnuCancelReport_Click(object sender, System.EventArgs e)
		{
			// Before the first compare there is no report, so Cancel does nothing.
			if (mReport != null)
			{
				mReport.CancelReport();
			}
		}
		private void mnuContents_Click(object sender, System.EventArgs e)
		{
			new Baseline.Classes.HelpSystem().ShowHelp(this, "");
		}

		// event implementations
		private void Do_Error(Exception e)
		{
			MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		/// <summary>
		/// The scan and the report raise their events on worker threads; these two hand them to
		/// the window's thread.
		/// </summary>
		private void Do_ShowStatus(string Status)
		{
			BeginInvoke(new MethodInvoker(delegate { lblStatus.Text = Status; }));
		}
		private void Do_AddMessage(string Message)
		{
			BeginInvoke(new MethodInvoker(delegate { lstMessages.Items.Add(Message); }));
		}
		/// <summary>
		/// Shows a file dialog; returns the chosen file, or null when it is cancelled.
		/// </summary>
		private string Do_AskFile(FileDialog dlgFile, string Title, string Filter)
		{
			dlgFile.Title = Title;
			dlgFile.Filter = Filter;
			// Cancelling the dialog returns null, which every caller checks before going on.
			return dlgFile.ShowDialog(this) == DialogResult.OK ? dlgFile.FileName : null;
		}
		private void Do_SetScan(WelneMex.Baseline.Scan Scan)
		{
			mScan = Scan;
			mScan.OnNotification += delegate(object sender, NotificationEvent e) { Do_ShowStatus(e.Status); };
			mScan.OnError += delegate(object sender, ErrorEvent e) { Do_AddMessage(e.Exception.Message); };
		}
		private void Do_NewScan()
		{
			try
			{
				WelneMex.Baseline.Scan mNewScan = new WelneMex.Baseline.Scan();
				frmEditScan dlgScan = new frmEditScan(mNewScan);
				dlgScan.IsNew = true;
				// The dialog edits mNewScan. Only OK makes it the current scan, so Cancel leaves
				// the old scan and its settings untouched.
				if (dlgScan.ShowDialog(this) == DialogResult.OK)
				{
					Do_SetScan(mNewScan);
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_OpenScan()
		{
			try
			{
				string mFile = Do_AskFile(new OpenFileDialog(), "Open Scan", cScanFilter);
				if (mFile != null)
				{
					// Load swaps the scan's DataSet in place, so the handlers that Do_SetScan
					// attached stay connected.
					mScan.Load(mFile);
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_SaveScan()
		{
			try
			{
				string mFile = Do_AskFile(new SaveFileDialog(), "Save Scan", cScanFilter);
				if (mFile != null)
				{
					mScan.Save(mFile);
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_Configure()
		{
			try
			{
				frmEditScan dlgScan = new frmEditScan(mScan);
				dlgScan.IsNew = false;
				dlgScan.ShowDialog(this);
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_Run()
		{
			// One scan at a time: they would fill the same tables.
			if (mScanThread != null && mScanThread.IsAlive)
			{
				// A second Run while the worker is alive is ignored, with no message.
				return;
			}
			// Called directly because Do_Run runs on the window's thread; the worker must go
			// through Do_AddMessage.
			lstMessages.Items.Add("Scan started");
			mScanThread = new Thread(delegate()
			{
				try
				{
					mScan.Start();
				}
				catch (Exception err)
				{
					Do_AddMessage(err.Message);
				}
				// Added after success and after an exception alike, so every started scan ends
				// with this line.
				Do_AddMessage("Scan finished");
			});
			// A background thread does not keep the process alive, so closing the window ends a
			// scan in progress.
			mScanThread.IsBackground = true;
			mScanThread.Start();
		}
		private void Do_Compare()
		{
			try
			{
				string mBaseline = Do_AskFile(new OpenFileDialog(), "Baseline Scan", cScanFilter);
				// Any of the three dialogs can cancel the compare, and nothing is created until
				// all three file names are chosen.
				if (mBaseline == null) { return; }
				string mNewScan = Do_AskFile(new OpenFileDialog(), "New Scan", cScanFilter);
				if (mNewScan == null) { return; }
				string mReportFile = Do_AskFile(new SaveFileDialog(), "Save Report", "HTML files (*.html)|*.html");
				if (mReportFile == null) { return; }

				// Each compare gets a new report.
				mReport = new WelneMex.Baseline.Report();
				mReport.OnNotification += delegate(object sender, NotificationEvent e) { Do_ShowStatus(e.Status); };
				// The handler captures mReportFile, so the message names the file chosen for this
				// compare.
				mReport.OnFinished += delegate { Do_AddMessage("Report written: " + mReportFile); };
				mReport.CreateReport(mBaseline, mNewScan, mReportFile);
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
	}
}
