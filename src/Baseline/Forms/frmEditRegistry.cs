/*
 * Collects a registry key path and a sub-key flag in a fixed modal dialog; the caller sets Path
 * and ScanSubKeys, shows it, and reads both back after OK or Enter closes it with DialogResult.OK.
 */
namespace Baseline.Forms
{
	/// <summary>
	/// Asks for a registry key to scan and whether its sub keys are scanned too.
	/// </summary>
	public class frmEditRegistry : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPath;
		private System.Windows.Forms.CheckBox chkScanSubKeys;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Reads and writes the text box directly, so it returns the text exactly as typed, with no
		/// check.
		/// </summary>
		public string Path { get { return txtPath.Text; } set { txtPath.Text = value; } }
		public bool ScanSubKeys { get { return chkScanSubKeys.Checked; } set { chkScanSubKeys.Checked = value; } }

		public frmEditRegistry()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtPath = new System.Windows.Forms.TextBox();
			this.chkScanSubKeys = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 15);
			this.label1.Name = "label1";
			this.label1.Text = "Key:";
			// 
			// txtPath
			// 
			this.txtPath.Location = new System.Drawing.Point(70, 12);
			this.txtPath.Name = "txtPath";
			this.txtPath.Size = new System.Drawing.Size(302, 20);
			this.txtPath.TabIndex = 0;
			// 
			// chkScanSubKeys
			// 
			this.chkScanSubKeys.AutoSize = true;
			this.chkScanSubKeys.Location = new System.Drawing.Point(70, 42);
			this.chkScanSubKeys.Name = "chkScanSubKeys";
			this.chkScanSubKeys.TabIndex = 1;
			this.chkScanSubKeys.Text = "Scan Sub Keys";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(216, 72);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(297, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// frmEditRegistry
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(384, 107);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPath);
			this.Controls.Add(this.chkScanSubKeys);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmEditRegistry";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Registry";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
