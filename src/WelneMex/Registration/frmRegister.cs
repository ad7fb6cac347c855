/*
 * Shows the remaining trial days and takes a serial number in a fixed modal dialog. The caller
 * sets DaysLeft, which rewrites the label at once, shows the dialog, and after OK reads Serial
 * straight from the text box.
 */
using System.Windows.Forms;

namespace WelneMex.Registration
{
    /// <summary>
    /// The dialog Register shows while the program is not registered: the days left in the trial
    /// and a box for the serial number.
    /// </summary>
    public class frmRegister : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label lblDaysLeft;
        private System.Windows.Forms.Label lblSerial;
        private System.Windows.Forms.TextBox txtSerial;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        #region Properties
        /// <summary>
        /// Days left in the trial, shown to the user.
        /// </summary>
        public int DaysLeft
        {
            get { return mDaysLeft; }
            // The label changes only here, so it stays blank until DaysLeft is first set; for
            // example, DaysLeft = 12 shows "Days left in your trial: 12".
            set
            {
                mDaysLeft = value;
                lblDaysLeft.Text = "Days left in your trial: " + value.ToString();
            }
        }
        private int mDaysLeft = 0;

        /// <summary>
        /// The serial number the user typed.
        /// </summary>
        public string Serial { get { return txtSerial.Text; } }
        #endregion

        public frmRegister()
        {
            InitializeComponent();
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblDaysLeft = new System.Windows.Forms.Label();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblDaysLeft
            // 
            this.lblDaysLeft.Location = new System.Drawing.Point(12, 15);
            this.lblDaysLeft.Name = "lblDaysLeft";
            this.lblDaysLeft.Size = new System.Drawing.Size(310, 23);
            this.lblDaysLeft.TabIndex = 0;
            // 
            // lblSerial
            // 
            this.lblSerial.Location = new System.Drawing.Point(12, 48);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(80, 23);
            this.lblSerial.TabIndex = 1;
            this.lblSerial.Text = "Serial:";
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(98, 45);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(224, 20);
            this.txtSerial.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(166, 82);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(247, 82);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // frmRegister
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(334, 117);
            this.Controls.Add(this.lblDaysLeft);
            this.Controls.Add(this.lblSerial);
            this.Controls.Add(this.txtSerial);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRegister";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Register";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
