/*
 * Checks how Register reacts to a trial install date stored under HKEY_CURRENT_USER. The
 * registration dialog is answered with Cancel, and the test records the days the dialog showed and
 * whether the owning form closed.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using WelneMex.Registration;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    public class RegisterTests
    {
        /// <summary>
        /// Installed 40 days ago, the dialog shows 0 days rather than a negative count and Cancel
        /// closes the form; installed today, it shows 30 days and the form stays open.
        /// </summary>
        [Theory]
        [InlineData(40, 0, true)]
        [InlineData(0, 30, false)]
        public void CancelInTheTrialDialog_ClosesTheWindowOnlyOnceTheTrialIsOver(int installedDaysAgo, int daysLeft, bool closed)
        {
            // A GUID in the app name gives each run its own key, which the finally block removes
            // even when an assertion fails.
            string app = "BaselineTests_" + Guid.NewGuid().ToString("N");
            string keyPath = @"Software\WelneMex\" + app;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyPath))
            {
                // The install date is stored as Base64 of the UTF-8 text of a local DateTime,
                // either 40 or 0 days back.
                key.SetValue("Install", Convert.ToBase64String(Encoding.UTF8.GetBytes(DateTime.Now.AddDays(-installedDaysAgo).ToString())));
            }
            try
            {
                Form main = new Form();
                int shownDaysLeft = -1;
                bool wasClosed = false;
                main.FormClosed += delegate { wasClosed = true; };
                main.Load += delegate { new Register(Guid.NewGuid().ToString(), app, main); };
                Answer<frmRegister>(dialog => { shownDaysLeft = dialog.DaysLeft; Cancel(dialog); });
                main.Show();
                // Lets queued window messages, such as a pending close, run before the assertions.
                Application.DoEvents();

                Assert.Equal(daysLeft, shownDaysLeft);
                Assert.Equal(closed, wasClosed);
                main.Dispose();
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(keyPath);
            }
        }
    }
}
