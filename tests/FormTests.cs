/*
 * Drives the scan editor and main window through their controls and menus, as a user would, and
 * checks what ends up in the Scan's dataset and in the message list. Each test instance gets its
 * own folder from MakeFolder, and Dispose deletes that folder with everything in it. A dialog that
 * opens during an action is handled by an Answer call placed before the step that opens it. A run
 * started from the main window returns before the scan ends, so results are awaited with Until
 * before any assertion.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Baseline;
using Baseline.Forms;
using WelneMex.Baseline;
using WelneMex.Registration;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    public class FormTests : IDisposable
    {
        readonly string mDir = MakeFolder();

        public void Dispose()
        {
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void EditScan_OnANewScan_WritesTheChosenItems_WithOnePermissionsRowAfterEachOK()
        {
            Scan scan = new Scan();
            // A new Scan lists five WMI items in lstWMI with none checked, and AssertConfig later
            // expects all five to be enabled after btnWMIAll.
            frmEditScan edit = new frmEditScan(scan);
            edit.Show();
            ListView wmi = (ListView)edit.Controls.Find("lstWMI", true)[0];
            Assert.Equal(5, wmi.Items.Count);
            Assert.DoesNotContain(wmi.Items.Cast<ListViewItem>(), item => item.Checked);

            Press(edit, "btnWMIAll");
            Press(edit, "btnAddAllReg");
            // Fills in the folder dialog that btnAddFS opens and accepts it, so one FileSystem
            // item for mDir is added.
            Answer<frmFileSystem>(dialog => { dialog.Path = mDir; dialog.AcceptButton.PerformClick(); });
            Press(edit, "btnAddFS");
            Press(edit, "btnOK");
            AssertConfig(scan);

            // Reopens the same Scan as an existing one and presses OK again; every count must stay
            // the same, and there must still be only one permissions row.
            edit = new frmEditScan(scan);
            edit.IsNew = false;
            edit.Show();
            Press(edit, "btnOK");
            AssertConfig(scan);
        }

        /// <summary>
        /// Counts Config_ScanItem rows by type; the registry check matches Query against the text
        /// 'True', and the permissions row must appear exactly once.
        /// </summary>
        void AssertConfig(Scan scan)
        {
            DataTable config = scan.mDataset.Tables["Config_ScanItem"];
            Assert.Equal(5, config.Select("Type = 'WMI' AND Enabled = true").Length);
            Assert.Equal(5, config.Select("Type = 'Registry' AND Query = 'True'").Length);
            Assert.Equal(mDir, Assert.Single(config.Select("Type = 'FileSystem'"))["Display"]);
            Assert.Single(config.Select("Type = 'Data_FileSystemPermissions'"));
        }

        [Fact]
        public void Main_RunFillsTheScan_AndStopEndsIt()
        {
            frmMain main = new frmMain();
            // Cancels the registration dialog that is expected while the main window opens.
            Answer<frmRegister>(Cancel);
            main.Show();
            AddItem(main.mScan, mDir, "FileSystem", "True|True|False");
            ListBox messages = main.Controls.OfType<ListBox>().Single();

            Menu(main, "Scan", "Run");
            Until(() => messages.Items.Contains("Scan finished"));
            Assert.Contains(Path.Combine(mDir, "sub", "c.txt"), Names(main.mScan, "FileSystem"));

            // Stop is pressed while the scan is at its first folder.
            ManualResetEvent atFirstFolder = new ManualResetEvent(false), stopped = new ManualResetEvent(false);
            // The handler holds the scan thread at its first notification until the test has
            // pressed Stop; stopped is a ManualResetEvent, so once it is set every later
            // notification passes straight through.
            main.mScan.OnNotification += delegate { atFirstFolder.Set(); stopped.WaitOne(); };
            Menu(main, "Scan", "Run");
            // The bounded wait makes a stalled scan fail the test instead of hanging it.
            Assert.True(atFirstFolder.WaitOne(30000));
            Menu(main, "Scan", "Stop");
            stopped.Set();
            // Both runs log Scan finished, so the second run's end shows as the count reaching
            // two.
            Until(() => messages.Items.Cast<string>().Count(m => m == "Scan finished") == 2);
            Assert.DoesNotContain(Path.Combine(mDir, "sub", "c.txt"), Names(main.mScan, "FileSystem"));
            main.Close();
        }

        [Fact]
        public void Main_RunOnAFileThatIsNotAScan_ListsTheErrorAndStaysOpen()
        {
            DataSet data = new DataSet();
            // This data file holds only a Win32_Service table with a Name column, written with its
            // schema.
            data.Tables.Add("Win32_Service").Columns.Add("Name");
            string file = Path.Combine(mDir, "data.xml");
            data.WriteXml(file, XmlWriteMode.WriteSchema);
            frmMain main = new frmMain();
            Answer<frmRegister>(Cancel);
            main.Show();
            main.mScan.Load(file);
            ListBox messages = main.Controls.OfType<ListBox>().Single();

            Menu(main, "Scan", "Run");
            Until(() => messages.Items.Contains("Scan finished"));
            // The error is expected as the middle message, between the start and finish messages.
            Assert.Equal(new[] { "Scan started", "Scan finished" }, new[] { messages.Items[0], messages.Items[2] });
            // The expected error is the .NET null reference message, and the window must still be
            // shown afterwards.
            Assert.StartsWith("Object reference not set", (string)messages.Items[1]);
            Assert.True(main.Visible);
            main.Close();
        }

        static void Menu(Form form, string menu, string item)
        {
            // Menu texts may carry & mnemonics, so those are stripped before matching; Single
            // throws when no item or more than one item matches, which fails the test.
            ToolStripMenuItem top = form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(m => m.Text.Replace("&", "") == menu);
            top.DropDownItems.Cast<ToolStripItem>().Single(m => m.Text.Replace("&", "") == item).PerformClick();
        }
    }
}
