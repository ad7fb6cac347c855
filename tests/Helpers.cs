using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WelneMex.Baseline;
using Xunit;

// The tests share the registry, WMI_DATA and the display: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Helpers
    {
        /// <summary>A temp folder holding a.txt, b.txt and sub\c.txt.</summary>
        public static string MakeFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "BaselineTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "a.txt"), "a");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "b");
            File.WriteAllText(Path.Combine(dir, "sub", "c.txt"), "c");
            return dir;
        }

        /// <summary>Adds a Config_ScanItem row as frmEditScan writes it.</summary>
        public static void AddItem(Scan scan, string display, string type, string query)
        {
            scan.mDataset.Tables["Config_ScanItem"].Rows.Add(display, type, type, query, "Name", true);
        }

        public static string[] Names(Scan scan, string table)
        {
            return scan.mDataset.Tables[table].Rows.Cast<DataRow>().Select(r => r["Name"].ToString()).OrderBy(n => n).ToArray();
        }

        /// <summary>Answers the next dialog of type T that this thread shows.</summary>
        public static void Answer<T>(Action<T> answer) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog != null)
                {
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        public static void Cancel(Form dialog)
        {
            dialog.CancelButton.PerformClick();
        }

        /// <summary>Clicks a button of the form, on its tab page as a user would.</summary>
        public static void Press(Form form, string button)
        {
            Button control = (Button)form.Controls.Find(button, true)[0];
            TabPage page = control.Parent as TabPage;
            if (page != null)
            {
                ((TabControl)page.Parent).SelectedTab = page;
            }
            control.PerformClick();
        }

        /// <summary>Lets the window work until done is true.</summary>
        public static void Until(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
