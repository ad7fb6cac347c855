/*
 * Keeps a trial-or-serial check for one application under HKCU\Software\WelneMex\<AppName>. The
 * constructor calls SecurityCheck at once, so creating a Register may show dialogs or close the
 * parent form. SecurityCheck opens or creates the key, then reads the stored serial or works out
 * the trial days left. When the stored serial does not match the expected one, it shows
 * frmRegister. A correct entry is written back together with a fresh install date.
 */
using System;
using System.Text;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace WelneMex.Registration
{
    /// <summary>
    /// Trial and serial check kept under HKCU\Software\WelneMex\&lt;AppName&gt;; the check runs
    /// from the constructor.
    /// </summary>
    public class Register
    {
        // DATA
        public string Serial = string.Empty;
        public string AppName = string.Empty;
        public Form MainWindow;

        /// <summary>
        /// Set by Do_GetRegistryInfo; SecurityCheck needs RegSerial filled before its comparison,
        /// and RegDaysLeft is only computed when no serial is stored.
        /// </summary>
        private DateTime RegDate;
        private int RegDaysLeft;
        private string RegSerial;

        public Register(string SerialNumber, string ApplicationName, Form Parent)
        {
            // Setup Information
            Serial = SerialNumber;
            AppName = ApplicationName;
            MainWindow = Parent;
            // Do Security Check (Register check)
            SecurityCheck();
        }

        /// <summary>
        /// Checks the security and launches registration dialog if needed
        /// </summary>
        public void SecurityCheck()
        {
            // Access the "Registry"
            RegistryKey mKey = Do_GetKey();
            // Get registry information
            Do_GetRegistryInfo(mKey);
            // Check to see if they are registered
            if (RegSerial.Equals(Serial, StringComparison.InvariantCultureIgnoreCase)) { return; }

            // Check to see if we really need to stop them or not
            frmRegister mRegister = new frmRegister();
            mRegister.DaysLeft = RegDaysLeft;
            if (mRegister.ShowDialog(MainWindow) == DialogResult.OK)
            {
                // The entered serial must match the expected one, ignoring case; a wrong entry
                // closes the main window even when trial days remain.
                if (Serial.Equals(mRegister.Serial, StringComparison.InvariantCultureIgnoreCase))
                {
                    MessageBox.Show(MainWindow, "Thank you for registering!", "Thank you", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Do_SaveSerial(mKey);
                }
                else
                {
                    MessageBox.Show(MainWindow, "Invalid Serial Number!", "Registration Failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MainWindow.Close();
                }
            }
            else
            {
                // Cancelling the dialog keeps the app running during the trial; once days left
                // reach zero, the main window is closed.
                if (RegDaysLeft <= 0)
                {
                    MainWindow.Close();
                }
            }
        }

        private RegistryKey Do_GetKey()
        {
            // Opened writable so the install date and serial can be stored later through the same
            // key.
            RegistryKey mKey = Registry.CurrentUser.OpenSubKey(@"Software\WelneMex\" + AppName, true);
            if (mKey == null)
            {
                mKey = Registry.CurrentUser.CreateSubKey(@"Software\WelneMex\" + AppName);
            }
            return (mKey);
        }

        private void Do_GetRegistryInfo(RegistryKey mKey)
        {
            if (this.Do_HasValue(mKey, "Serial"))
            {
                RegSerial = mKey.GetValue("Serial").ToString();
            }
            else
            {
                RegSerial = "NOTREGISTERED";
                if (this.Do_HasValue(mKey, "Install"))
                {
                    // Get the Install date
                    Do_GetDate(mKey);
                    // Create the time-span to check how much time they have
                    TimeSpan mDate = new TimeSpan(DateTime.Now.Ticks - RegDate.Ticks);
                    // Days elapsed since install are counted against 30. Installed 12 days ago
                    // gives 30 - 12 = 18 days left. A stored date 3 days in the future gives 30 -
                    // (-3) = 33, which is over 30, so it becomes 0, as does any negative result.
                    RegDaysLeft = 30 - mDate.Days;
                    if (RegDaysLeft < 0 || RegDaysLeft > 30)
                    {
                        RegDaysLeft = 0;
                    }
                }
                else
                {
                    // Save the Install date
                    Do_SaveDate(mKey);
                    // First run: the install date is stored now, so the full 30 days remain.
                    RegDaysLeft = 30;
                }
            }
        }

        private void Do_SaveSerial(RegistryKey mKey)
        {
            // Registering also overwrites the stored install date with the current time.
            Do_SaveDate(mKey);
            mKey.SetValue("Serial", Serial);
        }
        private void Do_SaveDate(RegistryKey mKey)
        {
            // The date's text in the current culture's format is stored as Base64 of its UTF-8
            // bytes. Do_GetDate reverses both steps and parses with DateTime.Parse, so it needs
            // the same culture format.
            string mInstallDate = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(DateTime.Now.ToString()));
            mKey.SetValue("Install", mInstallDate);
            RegDate = DateTime.Now;
        }
        private void Do_GetDate(RegistryKey mKey)
        {
            if (this.Do_HasValue(mKey, "Install"))
            {
                string mInstallDate = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(mKey.GetValue("Install").ToString()));
                RegDate = DateTime.Parse(mInstallDate);
            }
            else
            {
                Do_SaveDate(mKey);
            }
        }
        private bool Do_HasValue(RegistryKey Key, string ValueName)
        {
            string[] mValues = Key.GetValueNames();
            foreach (string mName in mValues)
            {
                // Uses case-sensitive ordinal Equals on every value name; returns false for a key
                // with no values.
                if (mName.Equals(ValueName))
                {
                    return (true);
                }
            }
            return (false);
        }
    }
}
