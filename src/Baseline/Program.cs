using System;
using System.Windows.Forms;

namespace Baseline
{
    /// <summary>
    /// Entry point; STAThread is required by Windows Forms and by the common dialogs it uses.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any window is created, or controls keep the
            // classic look.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
