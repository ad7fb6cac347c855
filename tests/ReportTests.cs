/*
 * Builds two saved scans of one folder in the constructor, which xUnit runs again for every test,
 * then has Report compare them into an HTML file. CreateReport works on another thread, so the
 * test waits for OnFinished, or joins mThread when OnFinished is never raised. The saved scans,
 * the report and the HTML sit beside the folder, not inside it, so Dispose deletes them one by one
 * before removing the folder.
 */
using System;
using System.Data;
using System.IO;
using System.Threading;
using WelneMex.Baseline;
using Xunit;
using static Tests.Helpers;

namespace Tests
{
    /// <summary>
    /// A baseline scan and a later scan of the same folder, after one file was added, one removed
    /// and one changed, compared in a report.
    /// </summary>
    public class ReportTests : IDisposable
    {
        readonly string mDir = MakeFolder();
        readonly string mAdded, mRemoved, mChanged;
        /// <summary>
        /// Kept as a field so a test can run CreateReport or Save again on the report the
        /// constructor already made.
        /// </summary>
        readonly Report mReport = new Report();
        readonly string mHtml;

        public ReportTests()
        {
            mRemoved = Path.Combine(mDir, "a.txt");
            mChanged = Path.Combine(mDir, "b.txt");
            mAdded = Path.Combine(mDir, "d.txt");
            // The folder's own times stay as they were, so only the three files differ.
            DateTime folderTime = new DateTime(2020, 1, 1);
            Directory.SetLastWriteTime(mDir, folderTime);

            // One Scan object scans twice; the second Start runs after the file changes, and its
            // result is saved as the new scan.
            Scan scan = new Scan();
            AddItem(scan, mDir, "FileSystem", "True|False|False");
            scan.Start();
            scan.Save(mDir + ".old.xml");

            File.Delete(mRemoved);
            File.AppendAllText(mChanged, " and more");
            File.WriteAllText(mAdded, "d");
            // Deleting and adding files above changed the folder's time again, so it is set back
            // once more.
            Directory.SetLastWriteTime(mDir, folderTime);
            scan.Start();
            scan.Save(mDir + ".new.xml");

            mHtml = mDir + ".html";
            ManualResetEvent finished = new ManualResetEvent(false);
            mReport.OnFinished += delegate { finished.Set(); };
            mReport.CreateReport(mDir + ".old.xml", mDir + ".new.xml", mHtml);
            // The 30 second bound stops a report that never finishes from hanging the test.
            Assert.True(finished.WaitOne(30000));
        }

        public void Dispose()
        {
            // File.Delete does nothing when a file is absent, so tests that never wrote
            // .report.xml still clean up.
            foreach (string file in new[] { ".old.xml", ".new.xml", ".html", ".report.xml" })
            {
                File.Delete(mDir + file);
            }
            Directory.Delete(mDir, true);
        }

        [Fact]
        public void CreateReport_NamesTheAddedRemovedAndChangedFiles()
        {
            string html = File.ReadAllText(mHtml);
            Assert.Contains(mAdded, html);
            Assert.Contains(mRemoved, html);
            Assert.Contains(mChanged, html);
            // Three findings: the added, the removed and the changed file.
            Assert.Contains("Findings: 3<br>", html);
        }

        [Fact]
        public void CreateReport_AgainOnTheSameReport_LeavesOutATableTheBaselineListsNoKeyFor()
        {
            Scan baseline = new Scan();
            baseline.Load(mDir + ".old.xml");
            // Removing the baseline's FileSystem config row leaves the report without a key for
            // that table, so the table is skipped: the added file goes unnamed and the findings
            // drop to 0.
            baseline.mDataset.Tables["Config_ScanItem"].Select("Type = 'FileSystem'")[0].Delete();
            baseline.Save(mDir + ".old.xml");
            File.Delete(mHtml);

            ManualResetEvent finished = new ManualResetEvent(false);
            mReport.OnFinished += delegate { finished.Set(); };
            mReport.CreateReport(mDir + ".old.xml", mDir + ".new.xml", mHtml);

            Assert.True(finished.WaitOne(30000));
            string html = File.ReadAllText(mHtml);
            Assert.DoesNotContain(mAdded, html);
            Assert.Contains("Findings: 0<br>", html);
        }

        [Fact]
        public void CreateReport_OnAMissingScanFile_EndsWithItsMessage_AndDoesNotFinish()
        {
            Report report = new Report();
            string last = null;
            bool finished = false;
            report.OnNotification += delegate(object sender, NotificationEvent e) { last = e.Status; };
            report.OnFinished += delegate { finished = true; };
            report.CreateReport(mDir + ".missing.xml", mDir + ".new.xml", mHtml + ".2");

            // The missing baseline ends the report before it finishes, so the test joins mThread
            // instead of waiting for OnFinished.
            Assert.True(report.mThread.Join(30000));
            // The last notification is expected to name the missing file.
            Assert.Contains(".missing.xml", last);
            Assert.False(finished);
        }

        [Fact]
        public void Save_WritesTheComparedDataWithTheirMarks()
        {
            mReport.Save(mDir + ".report.xml");

            DataSet saved = new DataSet();
            saved.ReadXml(mDir + ".report.xml", XmlReadMode.ReadSchema);
            // Compared rows carry a Report_Change column; the new scan's FileSystem table must
            // hold exactly one row marked Added, and that row is the added file.
            DataRow[] added = saved.Tables["NEW_FileSystem"].Select("Report_Change = 'Added'");
            Assert.Equal(mAdded, Assert.Single(added)["Name"]);
        }
    }
}
