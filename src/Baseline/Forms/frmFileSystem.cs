/*
 * Collects a folder path and three scan flags in a fixed modal dialog. Each property reads or
 * writes its control directly, so a caller sets them, shows the dialog and reads them back after
 * OK or Enter closes it with DialogResult.OK.
 */
namespace Baseline.Forms
{
	/// <summary>
	/// Asks for a folder to scan and what to scan in it.
	/// </summary>
	public class frmFileSystem : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.CheckBox chkScanFiles;
		private System.Windows.Forms.CheckBox chkScanSubFolders;
		private System.Windows.Forms.CheckBox chkScanACLs;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// No check is made on the path; a blank or missing folder comes back as typed.
		/// </summary>
		public string Path { get { return txtPath.Text; } set { txtPath.Text = value; } }
		public bool ScanFiles { get { return chkScanFiles.Checked; } set { chkScanFiles.Checked = value; } }
		public bool ScanSubFolders { get { return chkScanSubFolders.Checked; } set { chkScanSubFolders.Checked = value; } }
		public bool ScanACLs { get { return chkScanACLs.Checked; } set { chkScanACLs.Checked = value; } }

		public frmFileSystem()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.chkScanFiles = new System.Windows.Forms.CheckBox();
			this.chkScanSubFolders = new System.Windows.Forms.CheckBox();
			this.chkScanACLs = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Text = "Folder:";
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(70, 12);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(302, 20);
			this.txtPath.TabIndex = 0;
			// 
			// chkScanFiles
			// 
			this.chkScanFiles.AutoSize = true;
			this.chkScanFiles.Location = new System.Drawing.Point(70, 42);
			this.chkScanFiles.Name = "chkScanFiles";
			this.chkScanFiles.TabIndex = 1;
			this.chkScanFiles.Text = "Scan Files";
			// 
			// chkScanSubFolders
			// 
			this.chkScanSubFolders.AutoSize = true;
			this.chkScanSubFolders.Location = new System.Drawing.Point(70, 65);
			this.chkScanSubFolders.Name = "chkScanSubFolders";
			this.chkScanSubFolders.TabIndex = 2;
			this.chkScanSubFolders.Text = "Scan Sub Folders";
			// 
			// chkScanACLs
			// 
			this.chkScanACLs.AutoSize = true;
			this.chkScanACLs.Location = new System.Drawing.Point(70, 88);
			this.chkScanACLs.Name = "chkScanACLs";
			this.chkScanACLs.TabIndex = 3;
			this.chkScanACLs.Text = "Scan ACLs";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(216, 118);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 4;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 118);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// frmFileSystem
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 153);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.chkScanFiles);
			this.Controls.Add(this.chkScanSubFolders);
			this.Controls.Add(this.chkScanACLs);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmFileSystem";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "File System";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
