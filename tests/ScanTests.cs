/*
 * Exercises Scan and its folder and registry scanners against a test folder and a registry key
 * under HKEY_CURRENT_USER, both built fresh for every test. The constructor writes the key with a
 * string value, a DWORD value and a sub key; Dispose removes the key, clears WMI_DATA and deletes
 * the folder. Each test reads the filled tables right after Start returns. Items are added with
 * AddItem, with the full registry path including the hive, and results are read back through
 * Names.
 */
using System;
using System.Data;
using System.IO;
using Microsoft.Win32;
using WelneMex.Baseline;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    public class ScanTests : IDisposable
    {
        const string KeyPath = @"Software\BaselineTests";
        /// <summary>
        /// KeyPath opens the key through Registry.CurrentUser, while KeyName spells out the hive
        /// for scan items.
        /// </summary>
        const string KeyName = @"HKEY_CURRENT_USER\" + KeyPath;
        readonly string mDir = MakeFolder();

        public ScanTests()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                key.SetValue("One", "1");
                key.SetValue("Two", 2);
                key.CreateSubKey("Sub").SetValue("Three", "3");
            }
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath);
            Environment.SetEnvironmentVariable("WMI_DATA", null);
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void Start_FillsATableForEachEnabledItem_SaveLoadKeepsThem_AndASecondStartDoesNotDoubleThem()
        {
            // Removing sub\c.txt and the Sub key makes the expected lists below complete and
            // exact, order included.
            File.Delete(Path.Combine(mDir, "sub", "c.txt"));
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath + @"\Sub");
            DataSet wmi = new DataSet();
            DataTable services = wmi.Tables.Add("Win32_Service");
            services.Columns.Add("Name");
            services.Columns.Add("State");
            services.Rows.Add("Alpha", "Running");
            services.Rows.Add("Beta", "Stopped");
            string wmiFile = mDir + ".wmi.xml";
            wmi.WriteXml(wmiFile);
            // The scan gets a Win32_Service table through the WMI_DATA variable, and its two
            // service names are expected back as rows.
            Environment.SetEnvironmentVariable("WMI_DATA", wmiFile);

            Scan scan = new Scan();
            AddItem(scan, mDir, "FileSystem", "True|True|True");
            AddItem(scan, KeyName, "Registry", "True");
            // Win32_Service is already a config row of a new Scan, so only its Enabled flag is
            // switched on.
            scan.mDataset.Tables["Config_ScanItem"].Select("Table = 'Win32_Service'")[0]["Enabled"] = true;
            scan.Start();

            // With c.txt gone, the folder walk is expected to list the folder itself, its two
            // files and the now empty sub folder, in this order.
            string[] files = { mDir, Path.Combine(mDir, "a.txt"), Path.Combine(mDir, "b.txt"), Path.Combine(mDir, "sub") };
            string[] keys = { KeyName, KeyName + @"\One", KeyName + @"\Two" };
            Assert.Equal(files, Names(scan, "FileSystem"));
            // Registry names are compared ignoring case.
            Assert.Equal(keys, Names(scan, "Registry"), StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "Alpha", "Beta" }, Names(scan, "Win32_Service"));

            string scanFile = wmiFile + ".scan.xml";
            scan.Save(scanFile);
            Scan loaded = new Scan();
            loaded.Load(scanFile);
            File.Delete(scanFile);
            Assert.Equal(files, Names(loaded, "FileSystem"));
            Assert.Equal(keys, Names(loaded, "Registry"), StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "Alpha", "Beta" }, Names(loaded, "Win32_Service"));

            // A second Start on the same Scan must replace rows rather than add to them; equal
            // arrays mean no row appears twice.
            scan.Start();
            Assert.Equal(files, Names(scan, "FileSystem"));
            Assert.Equal(keys, Names(scan, "Registry"), StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "Alpha", "Beta" }, Names(scan, "Win32_Service"));
            File.Delete(wmiFile);
        }

        [Fact]
        public void FileSystem_WithoutSubFolders_LeavesOutTheFilesOfSubFolders()
        {
            Scan scan = new Scan();
            // This item differs from the other folder items only in its second flag, and the file
            // inside sub must be missing from the result.
            AddItem(scan, mDir, "FileSystem", "True|False|False");
            scan.Start();

            string[] names = Names(scan, "FileSystem");
            Assert.Contains(Path.Combine(mDir, "a.txt"), names);
            Assert.Contains(Path.Combine(mDir, "b.txt"), names);
            Assert.DoesNotContain(Path.Combine(mDir, "sub", "c.txt"), names);
        }

        [Fact]
        public void Registry_StopAtTheFirstKey_EndsTheWalk()
        {
            // Stopping at the first notification must leave fewer Registry rows than a full walk
            // of the same key.
            Assert.True(RegistryRows(true) < RegistryRows(false));
        }

        int RegistryRows(bool stopAtFirstKey)
        {
            Scan scan = new Scan();
            AddItem(scan, KeyName, "Registry", "True");
            if (stopAtFirstKey)
            {
                // Stop is called from inside the scan's own notification, so the walk ends while
                // it is still in progress.
                scan.OnNotification += delegate { scan.Stop(); };
            }
            scan.Start();
            return scan.mDataset.Tables["Registry"].Rows.Count;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Scanners_EndNotRunning_RaiseOnStoppedOnce_AndMarkCompleteOnlyWhenNotStopped(bool stop)
        {
            Scan scan = new Scan();
            AddItem(scan, mDir, "FileSystem", "True|True|False");
            AddItem(scan, KeyName, "Registry", "True");
            FileSystemScanner files = new FileSystemScanner();
            RegistryScanner keys = new RegistryScanner();
            int stopped = 0;
            files.OnStopped += delegate { stopped++; };
            keys.OnStopped += delegate { stopped++; };
            if (stop)
            {
                // Stop is called only while the scanner is still running, so each scanner is
                // stopped at most once.
                files.OnNotification += delegate { if (files.Running) { files.Stop(); } };
                keys.OnNotification += delegate { if (keys.Running) { keys.Stop(); } };
            }
            // The scanners run directly on the scan's dataset, without Scan.Start; both have
            // stopped by the time Start returns.
            files.Start(scan.mDataset, mDir);
            keys.Start(scan.mDataset, KeyName);

            Assert.False(files.Running);
            Assert.False(keys.Running);
            // Whether stopped early or finishing normally, each scanner must raise OnStopped
            // exactly once, two times in all.
            Assert.Equal(2, stopped);
            foreach (DataRow item in scan.mDataset.Tables["Config_ScanItem"].Select("Enabled = true"))
            {
                // Complete on every enabled config item is true only for a run that was not
                // stopped.
                Assert.Equal(!stop, item["Complete"]);
            }
        }

        [Fact]
        public void Stop_StartsNoFurtherItem()
        {
            Scan scan = new Scan();
            AddItem(scan, mDir, "FileSystem", "True|True|False");
            AddItem(scan, KeyName, "Registry", "True");
            // Stop is called at the first notification: the folder item, added first, still gets
            // its table, but the registry item never starts, so no Registry table exists.
            scan.OnNotification += delegate { scan.Stop(); };
            scan.Start();

            Assert.True(scan.mDataset.Tables.Contains("FileSystem"));
            Assert.False(scan.mDataset.Tables.Contains("Registry"));
        }
    }
}
