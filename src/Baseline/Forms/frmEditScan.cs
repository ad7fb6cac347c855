/*
 * Edits the scan configuration kept as rows of the Config_ScanItem table in the given scan's
 * dataset, through a dialog with File System, Registry and WMI tabs. On load it either starts a
 * new configuration, with empty file and registry lists and every WMI row unchecked, or rebuilds
 * all three lists from the table's rows by Type. Add, edit and remove work only on the list views,
 * using frmFileSystem and frmEditRegistry for input. The table is changed only when OK is pressed:
 * each section's rows are rewritten or updated from its list and committed with AcceptChanges, and
 * then the dialog closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security;
using System.Security.Principal;
using System.Data;
using WelneMex.Baseline;

namespace Baseline.Forms
{
	public class frmEditScan : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnAllDrives;
		private System.Windows.Forms.Button btnRemoveFS;
		private System.Windows.Forms.Button btnAddFS;
		private System.Windows.Forms.ListView lstFileSystem;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Button btnAddAllReg;
		private System.Windows.Forms.Button btnRemoveReg;
		private System.Windows.Forms.Button btnAddReg;
		private System.Windows.Forms.ListView lstRegistry;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Button btnWMIInvert;
		private System.Windows.Forms.Button btnWMINone;
		private System.Windows.Forms.Button btnWMIAll;
		private System.Windows.Forms.ListView lstWMI;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.Button btnEditFS;
		private System.Windows.Forms.Button btnEditReg;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label8;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The scan whose mDataset holds Config_ScanItem. Load and save read and change that table
		/// in place, so both need mScan and its dataset to be set before the form loads or OK is
		/// pressed.
		/// </summary>
		public WelneMex.Baseline.Scan mScan;

		/// <summary>
		/// Only stores the scan. The lists are filled later, in the Load handler, according to
		/// IsNew.
		/// </summary>
		public frmEditScan(WelneMex.Baseline.Scan Scan)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mScan = Scan;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEditScan));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.btnEditFS = new System.Windows.Forms.Button();
			this.btnAllDrives = new System.Windows.Forms.Button();
			this.btnRemoveFS = new System.Windows.Forms.Button();
			this.btnAddFS = new System.Windows.Forms.Button();
			this.lstFileSystem = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.btnEditReg = new System.Windows.Forms.Button();
			this.btnAddAllReg = new System.Windows.Forms.Button();
			this.btnRemoveReg = new System.Windows.Forms.Button();
			this.btnAddReg = new System.Windows.Forms.Button();
			this.lstRegistry = new System.Windows.Forms.ListView();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.btnWMIInvert = new System.Windows.Forms.Button();
			this.btnWMINone = new System.Windows.Forms.Button();
			this.btnWMIAll = new System.Windows.Forms.Button();
			this.lstWMI = new System.Windows.Forms.ListView();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnHelp = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Location = new System.Drawing.Point(12, 12);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(510, 326);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.label8);
			this.tabPage1.Controls.Add(this.label6);
			this.tabPage1.Controls.Add(this.label7);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.label3);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(502, 300);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Computer";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(19, 253);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(446, 23);
			this.label8.TabIndex = 7;
			this.label8.Text = "The first scan performed is called a Baseline and should be kept in a safe place.";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(19, 197);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(461, 37);
			this.label6.TabIndex = 6;
			this.label6.Text = "Dig deep by scanning specific parts of the operating system using windows managem" +
				"ent instrumentation queries.";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label7.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label7.Location = new System.Drawing.Point(19, 175);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(33, 13);
			this.label7.TabIndex = 5;
			this.label7.Text = "WMI";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(19, 137);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(461, 38);
			this.label4.TabIndex = 4;
			this.label4.Text = "Choose specific parts of the registry to scan, or scan all of the registry hives." +
				" Be advised that scanning an all registry hives may be a lengthy process.";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label5.Location = new System.Drawing.Point(19, 115);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(53, 13);
			this.label5.TabIndex = 3;
			this.label5.Text = "Registry";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(19, 80);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(461, 35);
			this.label3.TabIndex = 2;
			this.label3.Text = "Choose specific parts of the file system to san, or scan all logical drives. Be a" +
				"dvised that scanning an entire drive may be a lengthy process.";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label2.Location = new System.Drawing.Point(19, 55);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(71, 13);
			this.label2.TabIndex = 1;
			this.label2.Text = "File System";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(19, 26);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(407, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "To get accurate results, you must choose what parts of the operating system to sc" +
				"an.";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.btnEditFS);
			this.tabPage2.Controls.Add(this.btnAllDrives);
			this.tabPage2.Controls.Add(this.btnRemoveFS);
			this.tabPage2.Controls.Add(this.btnAddFS);
			this.tabPage2.Controls.Add(this.lstFileSystem);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(502, 300);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "File System";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// btnEditFS
			// 
			this.btnEditFS.Location = new System.Drawing.Point(92, 261);
			this.btnEditFS.Name = "btnEditFS";
			this.btnEditFS.Size = new System.Drawing.Size(75, 23);
			this.btnEditFS.TabIndex = 15;
			this.btnEditFS.Text = "Edit";
			this.btnEditFS.UseVisualStyleBackColor = true;
			this.btnEditFS.Click += new System.EventHandler(this.btnEditFS_Click);
			// 
			// btnAllDrives
			// 
			this.btnAllDrives.Location = new System.Drawing.Point(346, 261);
			this.btnAllDrives.Name = "btnAllDrives";
			this.btnAllDrives.Size = new System.Drawing.Size(150, 23);
			this.btnAllDrives.TabIndex = 14;
			this.btnAllDrives.Text = "Add All Local Drives";
			this.btnAllDrives.UseVisualStyleBackColor = true;
			this.btnAllDrives.Click += new System.EventHandler(this.btnAllDrives_Click);
			// 
			// btnRemoveFS
			// 
			this.btnRemoveFS.Location = new System.Drawing.Point(173, 261);
			this.btnRemoveFS.Name = "btnRemoveFS";
			this.btnRemoveFS.Size = new System.Drawing.Size(75, 23);
			this.btnRemoveFS.TabIndex = 13;
			this.btnRemoveFS.Text = "Remove";
			this.btnRemoveFS.UseVisualStyleBackColor = true;
			this.btnRemoveFS.Click += new System.EventHandler(this.btnRemoveFS_Click);
			// 
			// btnAddFS
			// 
			this.btnAddFS.Location = new System.Drawing.Point(11, 261);
			this.btnAddFS.Name = "btnAddFS";
			this.btnAddFS.Size = new System.Drawing.Size(75, 23);
			this.btnAddFS.TabIndex = 12;
			this.btnAddFS.Text = "Add";
			this.btnAddFS.UseVisualStyleBackColor = true;
			this.btnAddFS.Click += new System.EventHandler(this.btnAddFS_Click);
			// 
			// lstFileSystem
			// 
			this.lstFileSystem.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader2});
			this.lstFileSystem.FullRowSelect = true;
			this.lstFileSystem.GridLines = true;
			this.lstFileSystem.HideSelection = false;
			this.lstFileSystem.Location = new System.Drawing.Point(6, 8);
			this.lstFileSystem.MultiSelect = false;
			this.lstFileSystem.Name = "lstFileSystem";
			this.lstFileSystem.Size = new System.Drawing.Size(490, 237);
			this.lstFileSystem.TabIndex = 11;
			this.lstFileSystem.UseCompatibleStateImageBehavior = false;
			this.lstFileSystem.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "File Location";
			this.columnHeader1.Width = 354;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Scan Files";
			this.columnHeader5.Width = 77;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Scan Sub Folders";
			this.columnHeader6.Width = 101;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Scan ACLs";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.btnEditReg);
			this.tabPage3.Controls.Add(this.btnAddAllReg);
			this.tabPage3.Controls.Add(this.btnRemoveReg);
			this.tabPage3.Controls.Add(this.btnAddReg);
			this.tabPage3.Controls.Add(this.lstRegistry);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.Size = new System.Drawing.Size(502, 300);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Registry";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// btnEditReg
			// 
			this.btnEditReg.Location = new System.Drawing.Point(92, 259);
			this.btnEditReg.Name = "btnEditReg";
			this.btnEditReg.Size = new System.Drawing.Size(75, 23);
			this.btnEditReg.TabIndex = 19;
			this.btnEditReg.Text = "Edit";
			this.btnEditReg.UseVisualStyleBackColor = true;
			this.btnEditReg.Click += new System.EventHandler(this.btnEditReg_Click);
			// 
			// btnAddAllReg
			// 
			this.btnAddAllReg.Location = new System.Drawing.Point(391, 259);
			this.btnAddAllReg.Name = "btnAddAllReg";
			this.btnAddAllReg.Size = new System.Drawing.Size(105, 23);
			this.btnAddAllReg.TabIndex = 18;
			this.btnAddAllReg.Text = "Add All";
			this.btnAddAllReg.UseVisualStyleBackColor = true;
			this.btnAddAllReg.Click += new System.EventHandler(this.btnAddAllReg_Click);
			// 
			// btnRemoveReg
			// 
			this.btnRemoveReg.Location = new System.Drawing.Point(173, 259);
			this.btnRemoveReg.Name = "btnRemoveReg";
			this.btnRemoveReg.Size = new System.Drawing.Size(75, 23);
			this.btnRemoveReg.TabIndex = 17;
			this.btnRemoveReg.Text = "Remove";
			this.btnRemoveReg.UseVisualStyleBackColor = true;
			this.btnRemoveReg.Click += new System.EventHandler(this.btnRemoveReg_Click);
			// 
			// btnAddReg
			// 
			this.btnAddReg.Location = new System.Drawing.Point(11, 259);
			this.btnAddReg.Name = "btnAddReg";
			this.btnAddReg.Size = new System.Drawing.Size(75, 23);
			this.btnAddReg.TabIndex = 16;
			this.btnAddReg.Text = "Add";
			this.btnAddReg.UseVisualStyleBackColor = true;
			this.btnAddReg.Click += new System.EventHandler(this.btnAddReg_Click);
			// 
			// lstRegistry
			// 
			this.lstRegistry.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
			this.lstRegistry.FullRowSelect = true;
			this.lstRegistry.GridLines = true;
			this.lstRegistry.HideSelection = false;
			this.lstRegistry.Location = new System.Drawing.Point(6, 6);
			this.lstRegistry.MultiSelect = false;
			this.lstRegistry.Name = "lstRegistry";
			this.lstRegistry.Size = new System.Drawing.Size(490, 237);
			this.lstRegistry.TabIndex = 15;
			this.lstRegistry.UseCompatibleStateImageBehavior = false;
			this.lstRegistry.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Registry Location";
			this.columnHeader3.Width = 354;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Scan Sub Keys";
			this.columnHeader4.Width = 101;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.btnWMIInvert);
			this.tabPage4.Controls.Add(this.btnWMINone);
			this.tabPage4.Controls.Add(this.btnWMIAll);
			this.tabPage4.Controls.Add(this.lstWMI);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage4.Size = new System.Drawing.Size(502, 300);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "WMI";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// btnWMIInvert
			// 
			this.btnWMIInvert.Location = new System.Drawing.Point(384, 261);
			this.btnWMIInvert.Name = "btnWMIInvert";
			this.btnWMIInvert.Size = new System.Drawing.Size(112, 23);
			this.btnWMIInvert.TabIndex = 10;
			this.btnWMIInvert.Text = "Invert Selection";
			this.btnWMIInvert.UseVisualStyleBackColor = true;
			this.btnWMIInvert.Click += new System.EventHandler(this.btnWMIInvert_Click);
			// 
			// btnWMINone
			// 
			this.btnWMINone.Location = new System.Drawing.Point(96, 261);
			this.btnWMINone.Name = "btnWMINone";
			this.btnWMINone.Size = new System.Drawing.Size(85, 23);
			this.btnWMINone.TabIndex = 9;
			this.btnWMINone.Text = "Select None";
			this.btnWMINone.UseVisualStyleBackColor = true;
			this.btnWMINone.Click += new System.EventHandler(this.btnWMINone_Click);
			// 
			// btnWMIAll
			// 
			this.btnWMIAll.Location = new System.Drawing.Point(5, 261);
			this.btnWMIAll.Name = "btnWMIAll";
			this.btnWMIAll.Size = new System.Drawing.Size(85, 23);
			this.btnWMIAll.TabIndex = 8;
			this.btnWMIAll.Text = "Select All";
			this.btnWMIAll.UseVisualStyleBackColor = true;
			this.btnWMIAll.Click += new System.EventHandler(this.btnWMIAll_Click);
			// 
			// lstWMI
			// 
			this.lstWMI.CheckBoxes = true;
			this.lstWMI.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader9});
			this.lstWMI.FullRowSelect = true;
			this.lstWMI.GridLines = true;
			this.lstWMI.HideSelection = false;
			this.lstWMI.Location = new System.Drawing.Point(6, 6);
			this.lstWMI.MultiSelect = false;
			this.lstWMI.Name = "lstWMI";
			this.lstWMI.Size = new System.Drawing.Size(490, 237);
			this.lstWMI.TabIndex = 7;
			this.lstWMI.UseCompatibleStateImageBehavior = false;
			this.lstWMI.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "WMI Query";
			this.columnHeader9.Width = 465;
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(362, 350);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(443, 350);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point(16, 350);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 23);
			this.btnHelp.TabIndex = 3;
			this.btnHelp.Text = "Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// frmEditScan
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(534, 385);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditScan";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Scan";
			this.Load += new System.EventHandler(this.frmEditScan_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage2.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Chooses between a fresh configuration and a reload of the saved one, using the public
		/// IsNew flag, which starts as true.
		/// </summary>
		private void frmEditScan_Load(object sender, System.EventArgs e)
		{
			// Only the file system and registry lists are cleared here. lstWMI is not cleared, so
			// Do_LoadWMISettings appends to whatever it already holds.
			if (IsNew==true)
			{
				// clear
				lstFileSystem.Items.Clear();
				lstRegistry.Items.Clear();
				// default settings
				Do_LoadWMISettings();
			}
			else
			{
				// For an existing scan, every list is rebuilt from the table's rows.
				Do_LoadSettings();
			}
		}
		// event subs
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			Do_Help();
		}
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Do_Cancel();
		}
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Do_OK();
		}
		// file system
		private void btnAddFS_Click(object sender, System.EventArgs e)
		{
			Do_AddFileSystem();
		}
		private void btnEditFS_Click(object sender, System.EventArgs e)
		{
			Do_EditFileSystem();
		}
		private void btnRemoveFS_Click(object sender, System.EventArgs e)
		{
			Do_RemoveFileSystem();
		}
		private void btnAllDrives_Click(object sender, System.EventArgs e)
		{
			Do_AddAllDrives();
		}
		// registry
		private void btnAddReg_Click(object sender, System.EventArgs e)
		{
			Do_AddRegistry();
		}
		private void btnEditReg_Click(object sender, System.EventArgs e)
		{
			Do_EditRegistry();
		}
		private void btnRemoveReg_Click(object sender, System.EventArgs e)
		{
			Do_RemoveRegistry();
		}
		private void btnAddAllReg_Click(object sender, System.EventArgs e)
		{
			Do_AddAllRegistry();
		}
		// wmi
		private void btnWMIAll_Click(object sender, System.EventArgs e)
		{
			Do_SelectAllWMI();
		}
		private void btnWMINone_Click(object sender, System.EventArgs e)
		{
			Do_SelectNoneWMI();
		}
		private void btnWMIInvert_Click(object sender, System.EventArgs e)
		{
			Do_SelectInvertWMI();
		}

		// event implementations
		private void Do_ShowInfo(string Message, string Caption)
		{
			MessageBox.Show(this, Message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		/// <summary>
		/// Shows only the exception's Message, not its type or stack trace.
		/// </summary>
		private void Do_Error(Exception e)
		{
			MessageBox.Show(this, e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		private void Do_Help()
		{
			try
			{
				Baseline.Classes.HelpSystem hs = new Baseline.Classes.HelpSystem();
				// Opens the help topic page for creating a scan, with this form as the owner.
				hs.ShowHelp(this, "creating.html");
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_Cancel()
		{
			try
			{
				// Setting DialogResult before Close makes a modal ShowDialog call return Cancel,
				// and no save is done.
				DialogResult = DialogResult.Cancel;
				Close();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Saving comes before DialogResult is set, so an exception from any save step skips the OK
		/// result.
		/// </summary>
		private void Do_OK()
		{
			try
			{
				// update settings
				Do_SaveSettings();
				// close dialog
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		// public subs
		public bool IsNew = true;
		/// <summary>
		/// Adds to the lists rather than replacing them. It appends every WMI row unchecked, every
		/// fixed drive with all three flags True, and the five root hives with sub keys True.
		/// </summary>
		public void Do_New()
		{
			Do_LoadWMISettings();
			Do_AddAllDrives();
			Do_AddAllRegistry();
		}
		// private subs
		private void Do_LoadSettings()
		{
			// Any exception, including the one thrown below, is shown in a message box, and the
			// lists stay as they were.
			try
			{
				// only load if we have something to load from
				if (mScan.mDataset==null)
				{
					// A scan with no dataset is reported as an error instead of failing inside
					// each loader.
					throw new Exception("Scan object is NULL!");
				}

				// file system	
				Do_LoadFileSystem();

				// registry
				Do_LoadRegistry();

				// wmi
				Do_LoadWMI();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Each FileSystem row becomes one list item. Its Display goes in the first column and its
		/// Query is split on '|' into the following columns in the order Scan Files, Scan Sub
		/// Folders, Scan ACLs. For example, "True|False|True" gives three sub items. Edit and save
		/// read SubItems[1] to [3], so each Query needs three parts.
		/// </summary>
		private void Do_LoadFileSystem()
		{
			try
			{
				lstFileSystem.Items.Clear();
				// config scan items
				System.Data.DataTable dta = mScan.mDataset.Tables["Config_ScanItem"];
				// A missing table, or one with no rows, leaves the list empty, because it was
				// cleared just above.
				if (dta==null)
				{
					return;
				}
				if (dta.Rows.Count<=0)
				{
					return;
				}

				DataView dtv = new DataView(dta);
				// The exact match on 'FileSystem' leaves out the Data_FileSystemPermissions row
				// that is saved with these items.
				dtv.RowFilter = "Type='FileSystem'";

				lstFileSystem.BeginUpdate();
				foreach (DataRowView dtr in dtv)
				{
					// config data: Scan Files | Scan Sub Folders | Scan ACLs
					string mConfigData = dtr["Query"].ToString();
					string[] mConfig = mConfigData.Split("|".ToCharArray());

					// create list view item
					ListViewItem lvi = new ListViewItem();
					lvi.Text = dtr["Display"].ToString();
					foreach (string d in mConfig)
					{
						lvi.SubItems.Add(d);
					}
					lstFileSystem.Items.Add(lvi);
				}
				lstFileSystem.EndUpdate();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Each Registry row becomes one item. Its Query holds a single sub-key flag, "True" or
		/// "False", shown in the second column.
		/// </summary>
		private void Do_LoadRegistry()
		{
			try
			{	
				lstRegistry.Items.Clear();
				// config scan items
				System.Data.DataTable dta = mScan.mDataset.Tables["Config_ScanItem"];
				if (dta==null)
				{
					return;
				}
				if (dta.Rows.Count<=0)
				{
					return;
				}
				DataView dtv = new DataView(dta);
				dtv.RowFilter = "Type='Registry'";

				lstRegistry.BeginUpdate();
				foreach (DataRowView dtr in dtv)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = dtr["Display"].ToString();
					lvi.SubItems.Add(dtr["Query"].ToString());
					lstRegistry.Items.Add(lvi);
				}
				lstRegistry.EndUpdate();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// WMI items show only Display. Their check state comes from the row's Enabled column.
		/// </summary>
		private void Do_LoadWMI()
		{
			try
			{
				lstWMI.Items.Clear();
				// config scan items
				System.Data.DataTable dta = mScan.mDataset.Tables["Config_ScanItem"];
				if (dta==null)
				{
					return;
				}
				if (dta.Rows.Count<=0)
				{
					return;
				}
				DataView dtv = new DataView(dta);
				dtv.RowFilter = "Type='WMI'";

				lstWMI.BeginUpdate();
				foreach (DataRowView dtr in dtv)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = dtr["Display"].ToString();
					// The unboxing cast needs Enabled to hold a boolean. A DBNull throws, which is
					// caught below and shown as an error.
					lvi.Checked = (bool) dtr["Enabled"];
					lstWMI.Items.Add(lvi);
				}
				lstWMI.EndUpdate();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// An error is left to Do_OK, which shows it and keeps the dialog open.
		/// </summary>
		private void Do_SaveSettings()
		{
			// file system
			Do_SaveFileSystem();

			// registry
			Do_SaveRegistry();

			// wmi
			Do_SaveWMI();
		}
		/// <summary>
		/// Rewrites this section: every FileSystem row and the permissions row are deleted, and one
		/// row is then added per list item. For example, two listed folders give three rows, two
		/// FileSystem rows and one Data_FileSystemPermissions row. An empty list leaves no rows of
		/// either type.
		/// </summary>
		private void Do_SaveFileSystem()
		{
			// data
			DataTable dtaConfig = mScan.mDataset.Tables["Config_ScanItem"];
			// get all file system items and their permissions row and delete them
			DataView dtv = new DataView(dtaConfig);
			dtv.RowFilter = "Type = 'FileSystem' OR Type = 'Data_FileSystemPermissions'";
			foreach (DataRowView dtr in dtv)
			{
				dtr.Delete();
			}
			// now add from the listview
			foreach (ListViewItem lvi in lstFileSystem.Items)
			{
				DataRow dtrConfig = dtaConfig.NewRow();
				dtrConfig["Display"] = lvi.Text;
				dtrConfig["Table"] = "FileSystem";
				dtrConfig["Type"] = "FileSystem";
				// Joins the three flag columns with '|' in the same order that Do_LoadFileSystem
				// splits them, so a save followed by a load gives back the same columns.
				dtrConfig["Query"] = lvi.SubItems[1].Text + "|" + lvi.SubItems[2].Text + "|" + lvi.SubItems[3].Text ;
				dtrConfig["Enabled"] = true;
				dtrConfig["ID"] = "Name";
				dtaConfig.Rows.Add(dtrConfig);
			}

			// new row for the data scanmodel
			DataRow dtrData;
			// One permissions row is added whenever at least one folder is listed; the delete
			// filter above removes the one from the last save.
			if (lstFileSystem.Items.Count>0)
			{
				dtrData = dtaConfig.NewRow();
				dtrData["Display"] = "File System Permissions";
				dtrData["Table"] = "Data_FileSystemPermissions";
				dtrData["Type"] = "Data_FileSystemPermissions";
				dtrData["Query"] = "";
				dtrData["Enabled"] = true;
				dtrData["ID"] = "ID";
				dtaConfig.Rows.Add(dtrData);
			}

			// accept
			dtaConfig.AcceptChanges();
		}
		/// <summary>
		/// Uses the same delete-and-re-add pattern as the file system save. Each list item becomes
		/// one Registry row whose Query is the sub-key flag text.
		/// </summary>
		private void Do_SaveRegistry()
		{
			// data
			DataTable dtaConfig = mScan.mDataset.Tables["Config_ScanItem"];
			// get all registry items and delete them
			DataView dtv = new DataView(dtaConfig);
			dtv.RowFilter = "Type = 'Registry'";
			foreach (DataRowView dtr in dtv)
			{
				dtr.Delete();
			}
			// now add from the listview
			foreach (ListViewItem lvi in lstRegistry.Items)
			{
				DataRow dtrConfig = dtaConfig.NewRow();
				dtrConfig["Display"] = lvi.Text;
				dtrConfig["Table"] = "Registry";
				dtrConfig["Type"] = "Registry";
				dtrConfig["Query"] = lvi.SubItems[1].Text;
				dtrConfig["Enabled"] = true;
				dtrConfig["ID"] = "Name";
				dtaConfig.Rows.Add(dtrConfig);
			}
			// accept
			dtaConfig.AcceptChanges();
		}
		/// <summary>
		/// Unlike the other saves, this one adds and deletes no rows. It only copies each item's
		/// check state to Enabled on an existing row.
		/// </summary>
		private void Do_SaveWMI()
		{
			// data
			DataTable dtaConfig = mScan.mDataset.Tables["Config_ScanItem"];
			DataView dtv = new DataView(dtaConfig);
			// now add from the listview
			foreach (ListViewItem lvi in lstWMI.Items)
			{
				// The filter matches on Display alone, and only the first match is updated. Single
				// quotes are doubled so the text stays a valid filter literal; for example, it's
				// becomes 'it''s'. An item with no matching row is skipped.
				dtv.RowFilter = "Display = '" + lvi.Text.Replace("'", "''") + "'";
				if (dtv.Count>0)
				{
					dtv[0].BeginEdit();
					dtv[0]["Enabled"] = lvi.Checked;
					dtv[0].EndEdit();
				}
			}
			// Saving commits to the in-memory table only. Because each save method calls
			// AcceptChanges, a failure partway through still leaves the earlier sections
			// committed; Do_OK then shows the error and does not close with OK.
			dtaConfig.AcceptChanges();
		}
		/// <summary>
		/// The dialog opens with all three flags on. When it returns OK, a new item is appended
		/// with each flag written by bool.ToString, as "True" or "False". Paths are not checked for
		/// duplicates.
		/// </summary>
		private void Do_AddFileSystem()
		{
			try
			{
				frmFileSystem File = new frmFileSystem();
				// defaults
				File.ScanACLs = true;
				File.ScanFiles = true;
				File.ScanSubFolders = true;
				// 
				if (File.ShowDialog(this) == DialogResult.OK)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = File.Path;
					lvi.SubItems.Add(File.ScanFiles.ToString());
					lvi.SubItems.Add(File.ScanSubFolders.ToString());
					lvi.SubItems.Add(File.ScanACLs.ToString());
					lstFileSystem.Items.Add(lvi);
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_EditFileSystem()
		{
			try
			{
				// no item selected
				if (lstFileSystem.SelectedItems.Count<=0)
				{
					// The list has MultiSelect off, so at most one item can be selected, and
					// SelectedItems[0] below is that item.
					Do_ShowInfo("Please select an item!", "Opps...");
					return;
				}
				// selected item
				ListViewItem lvi = lstFileSystem.SelectedItems[0];
				// create dialog
				frmFileSystem File = new frmFileSystem();
				File.Path = lvi.Text;
				// This is an exact, case-sensitive comparison with "True". Any other text,
				// including "true", loads as false.
				if(lvi.SubItems[1].Text.Equals(bool.TrueString))
				{
					File.ScanFiles = true;
				}
				else
				{
					File.ScanFiles = false;
				}
				if(lvi.SubItems[2].Text.Equals(bool.TrueString))
				{
					File.ScanSubFolders = true;
				}
				else
				{
					File.ScanSubFolders = false;
				}
				if(lvi.SubItems[3].Text.Equals(bool.TrueString))
				{
					File.ScanACLs = true;
				}
				else
				{
					File.ScanACLs = false;
				}

				// show dialog
				if (File.ShowDialog(this) == DialogResult.OK)
				{
					// The change is made to the list item in place. The table is updated only when
					// OK runs Do_SaveFileSystem.
					lvi.Text = File.Path;
					lvi.SubItems[1].Text = File.ScanFiles.ToString();
					lvi.SubItems[2].Text = File.ScanSubFolders.ToString();
					lvi.SubItems[3].Text = File.ScanACLs.ToString();
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Removes only the selected list item. Its row leaves the table at the next save, because
		/// the save rewrites the whole section.
		/// </summary>
		private void Do_RemoveFileSystem()
		{
			try
			{
				// no item selected
				if (lstFileSystem.SelectedItems.Count<=0)
				{
					Do_ShowInfo("Please select an item!", "Opps...");
					return;
				}
				// delete selected
				lstFileSystem.SelectedItems[0].Remove();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_AddAllDrives()
		{
			try
			{
				// Only drives reporting DriveType.Fixed are added, so removable, network and
				// optical drives are skipped. Each fixed drive is added with all three flags True.
				// The items are appended, so calling this twice lists each drive twice.
				foreach (string LogicalDrive in System.IO.Directory.GetLogicalDrives())
				{
					System.IO.DriveInfo Drive = new System.IO.DriveInfo(LogicalDrive);
					if (Drive.DriveType == System.IO.DriveType.Fixed)
					{
						ListViewItem lvi = new ListViewItem();
						lvi.Text = LogicalDrive;
						lvi.SubItems.Add(bool.TrueString);
						lvi.SubItems.Add(bool.TrueString);
						lvi.SubItems.Add(bool.TrueString);
						lstFileSystem.Items.Add(lvi);
					}
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Appends one item whose path comes from frmEditRegistry, with the sub-key flag as text in
		/// the second column.
		/// </summary>
		private void Do_AddRegistry()
		{
			try
			{
				frmEditRegistry dlgRegistry = new frmEditRegistry();
				if (dlgRegistry.ShowDialog(this) == DialogResult.OK)
				{
					ListViewItem lvi = new ListViewItem();
					lvi.Text = dlgRegistry.Path;
					lvi.SubItems.Add(dlgRegistry.ScanSubKeys.ToString());
					lstRegistry.Items.Add(lvi);
				}
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_EditRegistry()
		{
			try
			{
				// no item selected
				if (lstRegistry.SelectedItems.Count<=0)
				{
					Do_ShowInfo("Please select an item!", "Opps...");
					return;
				}
				// selected item
				ListViewItem lvi = lstRegistry.SelectedItems[0];
				// create dialog
				frmEditRegistry dlgRegistry = new frmEditRegistry();
				dlgRegistry.Path = lvi.Text;
				// Like the file system edit, only the exact text "True" counts as checked.
				if(lvi.SubItems[1].Text.Equals(bool.TrueString))
				{
					dlgRegistry.ScanSubKeys = true;
				}
				else
				{
					dlgRegistry.ScanSubKeys = false;
				}
				// show dialog
				if (dlgRegistry.ShowDialog(this) == DialogResult.OK)
				{
					// Updates the selected item in place. The table is not changed until OK.
					lvi.Text = dlgRegistry.Path;
					lvi.SubItems[1].Text = dlgRegistry.ScanSubKeys.ToString();
				}

			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_RemoveRegistry()
		{
			try
			{
				// no item selected
				if (lstRegistry.SelectedItems.Count<=0)
				{
					Do_ShowInfo("Please select an item!", "Opps...");
					return;
				}
				// delete selected
				lstRegistry.SelectedItems[0].Remove();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Appends the five root hives, each with sub-key scanning on. Nothing is cleared first, so
		/// calling this twice lists each hive twice.
		/// </summary>
		private void Do_AddAllRegistry()
		{
			try
			{
				ListViewItem lvi2 = new ListViewItem("HKEY_CLASSES_ROOT");
				lvi2.SubItems.Add(bool.TrueString);
				lstRegistry.Items.Add(lvi2);

				ListViewItem lvi3 = new ListViewItem("HKEY_CURRENT_USER");
				lvi3.SubItems.Add(bool.TrueString);
				lstRegistry.Items.Add(lvi3);

				ListViewItem lvi4 = new ListViewItem("HKEY_LOCAL_MACHINE");
				lvi4.SubItems.Add(bool.TrueString);
				lstRegistry.Items.Add(lvi4);

				ListViewItem lvi5 = new ListViewItem("HKEY_USERS");
				lvi5.SubItems.Add(bool.TrueString);
				lstRegistry.Items.Add(lvi5);

				ListViewItem lvi6 = new ListViewItem("HKEY_CURRENT_CONFIG");
				lvi6.SubItems.Add(bool.TrueString);
				lstRegistry.Items.Add(lvi6);
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_SelectAllWMI()
		{
			try
			{
				// Wrapping the loop in BeginUpdate and EndUpdate repaints the list once, not after
				// each item.
				lstWMI.BeginUpdate();
				foreach (ListViewItem lvi in lstWMI.Items)
				{
					lvi.Checked = true;
				}
				lstWMI.EndUpdate();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_SelectNoneWMI()
		{
			try
			{
				lstWMI.BeginUpdate();
				foreach (ListViewItem lvi in lstWMI.Items)
				{
					lvi.Checked = false;
				}
				lstWMI.EndUpdate();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		private void Do_SelectInvertWMI()
		{
			try
			{
				lstWMI.BeginUpdate();
				foreach (ListViewItem lvi in lstWMI.Items)
				{
					// Flips each item separately, so checked items become unchecked and unchecked
					// items become checked.
					lvi.Checked = !lvi.Checked;
				}
				lstWMI.EndUpdate();
			}
			catch (Exception err)
			{
				Do_Error(err);
			}
		}
		/// <summary>
		/// Lists every WMI row with its check box cleared, whatever its Enabled value. It has no
		/// try block, so an exception goes to the caller, which is either the Load handler or
		/// Do_New.
		/// </summary>
		private void Do_LoadWMISettings()
		{
			// config scan items
			DataView dtv = new DataView(mScan.mDataset.Tables["Config_ScanItem"]);
			dtv.RowFilter = "Type='WMI'";
			lstWMI.BeginUpdate();
			foreach (DataRowView dtr in dtv)
			{
				ListViewItem lvi = new ListViewItem(dtr["Display"].ToString());
				lvi.Checked = false;
				lstWMI.Items.Add(lvi);
			}
			lstWMI.EndUpdate();
		}
	}
}
