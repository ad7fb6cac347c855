/*
 * Compares two scans saved as XML DataSets, a baseline and a new scan, and writes the differences
 * as an HTML report. CreateReport starts a worker thread that copies every table of both files
 * into one DataSet under the prefixes OLD_ and NEW_. The worker then marks rows as Added, Removed
 * or Changed in an extra Report_Change column and renders the marked rows, with a findings count,
 * into the report file. The column that identifies a row in each table comes only from the
 * baseline's Config_ScanItem table. Progress and errors go out through OnNotification, OnFinished
 * follows a written report, and Save can then write the marked DataSet as XML.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Threading;
using System.Text;
using System.IO;
using System.Net;

namespace WelneMex.Baseline {
    /// <summary>
    /// Holds the state for one comparison; the path fields are written by CreateReport and read on
    /// the worker thread, and mData and mFindings are filled by the worker steps in turn.
    /// </summary>
    public class Report
    {
        /// <summary>
        /// Receives every table of both scans, named OLD_ or NEW_ plus the table name in the file,
        /// with all columns typed as string; the comparison adds a Report_Change column to each
        /// compared pair, and Save writes the whole set.
        /// </summary>
        private DataSet mData = new DataSet("Report");
        /// <summary>
        /// Counts report items: Do_WriteAdded, Do_WriteRemoved and Do_WriteChanged each add one, so
        /// the count is complete only after Do_MakeReport. For example 2 removed, 1 added and 3
        /// changed rows give 6.
        /// </summary>
        private int mFindings = 0;

        /// <summary>
        /// Stored by CreateReport for the worker thread; the two scan paths are also printed,
        /// HTML-encoded, in the report header.
        /// </summary>
        private string mOldScan = string.Empty;
        private string mNewScan = string.Empty;
        private string mReportFile = string.Empty;

        /// <summary>
        /// Set by CreateReport and cleared by CancelReport; a run that ends on its own leaves it
        /// set.
        /// </summary>
        public Thread mThread = null;

        /// <summary>
        /// Both events are raised from the worker thread, so handlers run on that thread rather
        /// than on the caller's.
        /// </summary>
        public event EventHandler OnFinished;
        public event NotificationEventHandler OnNotification;



        /// <summary>
        /// Raises OnFinished with empty event args when a handler is attached.
        /// </summary>
        private void Do_OnFinished(object Sender)
        {
            if (OnFinished != null)
            {
                OnFinished(Sender, new EventArgs());
            }
        }
        /// <summary>
        /// Forwards a progress or error message to OnNotification when a handler is attached.
        /// </summary>
        private void Do_OnNotification(object Sender, NotificationEvent e)
        {
            if (OnNotification != null)
            {
                OnNotification(Sender, e);
            }
        }

        /// <summary>
        /// The paths go into fields before the thread starts because Do_CreateReport takes no
        /// arguments and reads them from there. The call returns at once; success is signalled by
        /// OnFinished and failure by a last notification.
        /// </summary>
        public void CreateReport(string OldScan, string NewScan, string ReportFile)
        {
            mOldScan = OldScan;
            mNewScan = NewScan;
            mReportFile = ReportFile;

            mThread = new Thread(Do_CreateReport);
            mThread.Start();
        }
        /// <summary>
        /// The abort surfaces in Do_CreateReport as a ThreadAbortException that is caught there, so
        /// no message and no OnFinished follow; tables imported or marked so far stay in mData.
        /// </summary>
        public void CancelReport()
        {
            if (mThread != null)
            {
                mThread.Abort();
                mThread = null;
            }
        }
        /// <summary>
        /// Writes mData with its inline schema, so column types and the Report_Change marks can be
        /// read back; after OnFinished the marks of the finished run are included.
        /// </summary>
        public void Save(string Filename)
        {
            mData.WriteXml(Filename, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Runs on the worker thread. The order matters: comparison needs both prefixed sets of
        /// tables, and rendering reads the marks and raises mFindings, which the footer prints.
        /// </summary>
        private void Do_CreateReport()
        {
            try
            {
                // Removes the tables and findings of any earlier run, so the import can add
                // tables with the same names again.
                mData.Tables.Clear();
                mFindings = 0;

                Do_OnNotification(this, new NotificationEvent("Importing data...", 0, 0));

                // The baseline's Config_ScanItem becomes OLD_Config_ScanItem, the only table
                // Do_GetIDColumn reads key columns from; the new scan's copy is imported but never
                // read.
                Do_ImportTables("OLD_", mOldScan);
                Do_ImportTables("NEW_", mNewScan);

                mData.AcceptChanges();




                // Sets Report_Change on differing rows of every table pair that has a known key
                // column.
                Do_CompairAllTables();

                // Writes the HTML file from the marks set above.
                Do_GenerateReport(mReportFile);




                // Reached only when import, comparison and file writing all succeeded.
                Do_OnFinished(this);
            }
            catch (ThreadAbortException)
            {
                // CancelReport ends the work without a message.
            }
            catch (Exception mException)
            {
                // A scan file that is missing or is not a scan ends the work here: its message is
                // the last notification, and OnFinished is not raised.
                Do_OnNotification(this, new NotificationEvent(mException.Message, 0, 0));
            }
        }
        /// <summary>
        /// Copies every table of one XML file into mData under Prefix plus its name, so table
        /// Services from the baseline becomes OLD_Services. The copy keeps column names but makes
        /// every column a string, so comparisons and row filters work on text; keys, constraints
        /// and relations of the file are not copied.
        /// </summary>
        private void Do_ImportTables(string Prefix, string Filename)
        {

            DataSet mFile = new DataSet();

            // ReadSchema uses the schema stored inside the file; an unreadable or missing file
            // throws here and the run ends in the catch of Do_CreateReport.
            mFile.ReadXml(Filename, XmlReadMode.ReadSchema);



            foreach (DataTable mTable in mFile.Tables)
            {

                DataTable mNew = new DataTable(Prefix + mTable.TableName);

                foreach (DataColumn mColumn in mTable.Columns)
                {
                    // The source column type is dropped here; only the name carries over.
                    mNew.Columns.Add(mColumn.ColumnName, typeof(string));
                }


                mData.Tables.Add(mNew);

                foreach (DataRow mRow in mTable.Rows)
                {
                    DataRow mDataRow = mNew.NewRow();

                    foreach (DataColumn mColumn in mRow.Table.Columns)
                    {
                        // Values are matched by column name; a DBNull source value stays DBNull,
                        // which later reads as an empty string through ToString.
                        mDataRow[mColumn.ColumnName] = mRow[mColumn.ColumnName];
                    }


                    mNew.Rows.Add(mDataRow);
                }
            }

            // Commits the copied rows so they start Unchanged and the marks set during comparison
            // are the only pending edits.
            mData.AcceptChanges();

        }


        /// <summary>
        /// Returns the key column name for a table given without prefix, read from the ID field of
        /// the first OLD_Config_ScanItem row whose Table field equals that name, or an empty string
        /// when no row matches. For Services the filter is Table='Services'. The compare passes and
        /// Do_MakeReport all use it to pair rows.
        /// </summary>
        private string Do_GetIDColumn(string Table)
        {


            DataView mScanData = new DataView(mData.Tables["OLD_Config_ScanItem"]);
            mScanData.RowFilter = "Table='" + Table + "'";

            if (mScanData.Count > 0)
            {
                return mScanData[0]["ID"].ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks only OLD_ tables, so a table present only in the new scan is never visited, and a
        /// baseline table with no NEW_ counterpart is skipped. The Contains test skips any name
        /// with Config_ anywhere in it, not only at the start.
        /// </summary>
        private void Do_CompairAllTables()
        {
            // Go Thought each of the tables.
            foreach (DataTable mTable in mData.Tables)
            {
                // Need to skip the new scan and configuration tables.
                if (mTable.TableName.StartsWith("OLD_") && !mTable.TableName.Contains("Config_"))
                {
                    Do_OnNotification(this, new NotificationEvent("Checking: " + mTable.TableName.Replace("OLD_", string.Empty), 0, 0));

                    // List the different/changed tables.
                    string mTable_New = mTable.TableName.Replace("OLD_", "NEW_");

                    if (mData.Tables.Contains(mTable_New))
                    {
                        DataTable mNewTable = mData.Tables[mTable_New];

                        // Only the baseline side is checked; both columns are added together, so
                        // either both tables have Report_Change or neither does.
                        if (!mTable.Columns.Contains("Report_Change"))
                        {
                            // Add a column in OLD and NEW to store if it was added, removed or changed.
                            mTable.Columns.Add(new DataColumn("Report_Change", typeof(string)));
                            mNewTable.Columns.Add(new DataColumn("Report_Change", typeof(string)));
                            // Commits the schema change before any row is marked.
                            mData.AcceptChanges();
                        }



                        // A table that the baseline lists no key column for has no rows to
                        // match, so it is not compared and none of its rows are reported.
                        if (Do_GetIDColumn(mTable.TableName.Replace("OLD_", string.Empty)) != string.Empty)
                        {
                            // Passes the prefixed tables; each pass looks the key column up again
                            // from the name.
                            Do_CompairTables(mTable, mNewTable);
                        }
                       
                    }
                }
            }
        }
        /// <summary>
        /// The three passes cannot overwrite each other: Added marks new rows whose key is absent
        /// from the baseline, Removed marks baseline rows whose key is absent from the new scan,
        /// and Changed marks only rows that do have a partner.
        /// </summary>
        private void Do_CompairTables(DataTable mOld, DataTable mNew)
        {
            Do_CheckAddedRows(mOld, mNew);
            Do_CheckMissingRows(mOld, mNew);
            Do_CheckChangedRows(mOld, mNew);
        }

        /// <summary>
        /// Precondition: the key column must exist in the new table, or mRow[mID] throws and the
        /// run ends with that message.
        /// </summary>
        private void Do_CheckAddedRows(DataTable mOld, DataTable mNew)
        {
            Do_OnNotification(this, new NotificationEvent("Checking for added data...", 0, 0));

            // Get all the rows from the new table
            foreach (DataRow mRow in mNew.Rows)
            {
                // Get the ID so we can find if it exists in the OLD table...
                string mID = Do_GetIDColumn(mNew.TableName.Replace("NEW_", ""));

                // Get the row of where the ID matches from the OLD table..
                DataView mOldData = new DataView(mOld);
                // Quotes in the key are doubled to keep the literal valid, so key O'Brien in
                // column Name gives Name = 'O''Brien'. Text matches in a filter follow the table's
                // CaseSensitive setting, false by default, so keys that differ only by case pair
                // up.
                mOldData.RowFilter = mID + " = '" + mRow[mID].ToString().Replace("'", "''") + "'";

                // Verify that the ID was found.
                if (mOldData.Count == 0)
                {
                    mRow.BeginEdit();
                    // The enum name is stored as text, which the filters in Do_MakeReport compare
                    // against.
                    mRow["Report_Change"] = ChangeType.Added.ToString();
                    mRow.EndEdit();
                }
            }
        }
        /// <summary>
        /// Mirror of Do_CheckAddedRows: a baseline row whose key has no match in the new table is
        /// marked Removed; the key column must exist in the baseline table.
        /// </summary>
        private void Do_CheckMissingRows(DataTable mOld, DataTable mNew)
        {
            Do_OnNotification(this, new NotificationEvent("Checking for missing data...", 0, 0));

            // Get all the rows from the old table
            foreach (DataRow mRow in mOld.Rows)
            {
                // Get the ID so we can find if it exists in the NEW table...
                string mID = Do_GetIDColumn(mOld.TableName.Replace("OLD_", ""));

                // Get the row of where the ID matches from the NEW table..
                DataView mNewData = new DataView(mNew);
                // Same quote doubling and matching rules as in Do_CheckAddedRows.
                mNewData.RowFilter = mID + " = '" + mRow[mID].ToString().Replace("'", "''") + "'";

                // Verify that the ID was found.
                if (mNewData.Count == 0)
                {
                    mRow.BeginEdit();
                    mRow["Report_Change"] = ChangeType.Removed.ToString();
                    mRow.EndEdit();
                }
            }
        }
        /// <summary>
        /// For each baseline row whose key has a partner, compares the text of every baseline
        /// column with the same column of the first matching new row, ordinal and case-sensitive;
        /// one difference marks both rows Changed. Columns found only in the new table are not
        /// compared, and a baseline column missing from the new table makes the indexer throw.
        /// DBNull and an empty string both read as empty text, so they count as equal.
        /// </summary>
        private void Do_CheckChangedRows(DataTable mOld, DataTable mNew)
        {
            Do_OnNotification(this, new NotificationEvent("Checking for changed data...", 0, 0));

            // Get all the rows from the old table
            foreach (DataRow mRow in mOld.Rows)
            {
                // Get the ID so we can find if it exists in the NEW table...
                string mID = Do_GetIDColumn(mOld.TableName.Replace("OLD_", ""));

                // Get the row of where the ID matches from the NEW table..
                DataView mNewData = new DataView(mNew);
                mNewData.RowFilter = mID + " = '" + mRow[mID].ToString().Replace("'", "''") + "'";

                // Verify that the ID was found.
                if (mNewData.Count > 0)
                {
                    // Check all the columns
                    foreach (DataColumn mColumn in mOld.Columns)
                    {
                        string mOldValue = mRow[mColumn.ColumnName].ToString();
                        string mNewValue = mNewData[0][mColumn.ColumnName].ToString();

                        // Verify that the values are the same.
                        if (!mOldValue.Equals(mNewValue))
                        {
                            // The mark may be written once per differing column; the row keeps the
                            // single value Changed.
                            mRow.BeginEdit();
                            mRow["Report_Change"] = ChangeType.Changed.ToString();
                            mRow.EndEdit();

                            // Only the first matching new row is marked, even when several share
                            // the key.
                            mNewData[0].BeginEdit();
                            mNewData[0]["Report_Change"] = ChangeType.Changed.ToString();
                            mNewData[0].EndEdit();
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Builds the whole page in memory and writes it in one call, so nothing is written if any
        /// step before throws. The findings line comes after Do_MakeReport because that call is
        /// what raises mFindings.
        /// </summary>
        private void Do_GenerateReport(string Filename)
        {
            StringBuilder sReport = new StringBuilder();

            sReport.AppendLine("<html>");
            sReport.AppendLine("<title>Dig Deep Report</title>");
            sReport.AppendLine("<body>");
            sReport.AppendLine("<h3>Dig Deep</h3>");
            // Local time in the current culture's default format.
            sReport.AppendLine("Date: " + DateTime.Now.ToString() + "<br>");
            // Encoding keeps characters such as < and & in the paths from being read as markup.
            sReport.AppendLine("Baseline: " + WebUtility.HtmlEncode(mOldScan) + "<br>");
            sReport.AppendLine("Scan: " + WebUtility.HtmlEncode(mNewScan) + "<br>");


            sReport.AppendLine("<br><hr>");

            Do_MakeReport(sReport);


            sReport.AppendLine("<br>Findings: " + mFindings.ToString() + "<br>");
            sReport.AppendLine("<hr>Copyright 2009 Northwind Labs LLC - <a href=\"htp://www.northwindlabs.example\">htp://www.northwindlabs.example</a>");
            sReport.AppendLine("</body>");
            sReport.AppendLine("</html>");


            // Replaces the file if it already exists.
            File.WriteAllText(Filename, sReport.ToString());
        }
        /// <summary>
        /// Walks the same OLD_ tables as the comparison step and skips the same tables. A table
        /// without a key column was not compared and has no marked rows, so only tables that were
        /// compared get reported.
        /// </summary>
        private void Do_MakeReport(StringBuilder sb)
        {

            // Go Thought each of the tables.
            foreach (DataTable mTable in mData.Tables)
            {
                // Need to skip the new scan and configuration tables.
                if (mTable.TableName.StartsWith("OLD_") && !mTable.TableName.Contains("Config_"))
                {
                    // List the different/changed tables.
                    string mTable_New = mTable.TableName.Replace("OLD_", "NEW_");
                    // Table name without prefix, used for the key lookup, the config title and the
                    // section heading.
                    string mTable_ID = mTable.TableName.Replace("OLD_", string.Empty);

                    if (mData.Tables.Contains(mTable_New))
                    {
                        Do_OnNotification(this, new NotificationEvent("Reporting: " + mTable.TableName.Replace("OLD_", string.Empty), 0, 0));

                        DataTable mNewTable = mData.Tables[mTable_New];

                        // Get the ID for the table.
                        string mID = Do_GetIDColumn(mTable_ID);



                        // Check if this table contains changed /added / or removed data.
                        DataView mOldData = new DataView(mTable);
                        // A DBNull Report_Change fails the comparison, so only marked rows pass;
                        // the column exists here because Do_CompairAllTables adds it to every
                        // table that has a counterpart.
                        mOldData.RowFilter = "Report_Change <> ''";


                        DataView mNewData = new DataView(mNewTable);
                        mNewData.RowFilter = "Report_Change <> ''";

                        // A compared table with no marked rows gets no section at all.
                        if (mOldData.Count > 0 || mNewData.Count > 0)
                        {
                            // Get the title for the Section header
                            DataView mScanData = new DataView(mData.Tables["OLD_Config_ScanItem"]);
                            // The Display field of the table's config row becomes the heading
                            // text; with no row the heading ends in an empty title.
                            mScanData.RowFilter = "Table = '" + mTable_ID + "'";

                            string mTitle = "";
                            if (mScanData.Count > 0)
                            {
                                mTitle = mScanData[0]["Display"].ToString();
                            }


                            // Heading is the table name, a dash and the title, encoded by
                            // Do_WriteSectionHeader.
                            Do_WriteSectionHeader(sb, mTable.TableName.Replace("OLD_", string.Empty) + " - " + mTitle);


                            // Handle the removed items in dataset one
                            mOldData.RowFilter = "Report_Change = '" + ChangeType.Removed + "'";
                            foreach (DataRowView mRow in mOldData)
                            {
                                Do_WriteTableData(sb, mID, mRow, null, ChangeType.Removed);
                            }

                            // Handle the added items in dataset two
                            mNewData.RowFilter = "Report_Change = '" + ChangeType.Added + "'";
                            foreach (DataRowView mRow in mNewData)
                            {
                                Do_WriteTableData(sb, mID, null, mRow, ChangeType.Added);
                            }

                            // Handle the changed items 
                            mOldData.RowFilter = "Report_Change = '" + ChangeType.Changed + "'";
                            foreach (DataRowView mRow in mOldData)
                            {
                                // The filter is replaced for each changed row to find its partner
                                // by key, with the same quote doubling as the compare passes; the
                                // Added listing is already written, so losing its filter is
                                // harmless.
                                mNewData.RowFilter = mID + " = '" + mRow[mID].ToString().Replace("'", "''") + "'";

                                if (mNewData.Count > 0)
                                {
                                    // Only the first partner is shown, matching the row that
                                    // Do_CheckChangedRows compared.
                                    Do_WriteTableData(sb, mID, mRow, mNewData[0], ChangeType.Changed);
                                }
                            }


                            Do_WriteSectionFooter(sb);
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Opens an outer table, row and cell that Do_WriteSectionFooter closes; the item tables of
        /// the section are written inside that cell.
        /// </summary>
        private void Do_WriteSectionHeader(StringBuilder sb, string Title)
        {
            sb.AppendLine("<h3>" + WebUtility.HtmlEncode(Title) + "</h3>");
            sb.AppendLine("<table border=\"0\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td>");
            sb.AppendLine("<!--- Start Content --->");

        }

        /// <summary>
        /// Sends each row to its writer by mType; Added passes only the new row, Removed only the
        /// baseline row, Changed both, and each writer reads only the side it needs.
        /// </summary>
        private void Do_WriteTableData(StringBuilder sb, string mID, DataRowView dvOld, DataRowView dvNew, ChangeType mType)
        {

            switch (mType)
            {
                case ChangeType.Added:
                    {
                        Do_WriteAdded(sb, mID, dvOld,dvNew, mType);
                        break;
                    }
                case ChangeType.Removed:
                    {
                        Do_WriteRemoved(sb, mID, dvOld, dvNew, mType);
                        break;
                    }
                case ChangeType.Changed:
                    {
                        Do_WriteChanged(sb, mID, dvOld, dvNew, mType);
                        break;
                    }

            }
        }


        /// <summary>
        /// Writes one two-column item: the left half says the baseline had no record, the right
        /// half lists every column name and value of the new row, Report_Change included, each
        /// HTML-encoded. dvOld is not read, so null is accepted.
        /// </summary>
        private void Do_WriteAdded(StringBuilder sb, string mID, DataRowView dvOld, DataRowView dvNew, ChangeType mType)
        {
            mFindings++;


            sb.AppendLine("");
            sb.AppendLine("<!--- Start Content Item --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#000000\" bordercolorlight=\"#000000\" bordercolordark=\"#000000\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td width=\"50%\" bgcolor=\"#C0C0C0\"><b>From Baseline</b></td>");
            sb.AppendLine("<td width=\"50%\" bgcolor=\"#C0C0C0\"><b>From New Scan</b></td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td width=\"50%\">");
            sb.AppendLine("<!--- Start Content OLD --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td>");
            sb.AppendLine("<center><font color=\"red\"><b>No Data, the record was added</b></font></center>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content OLD --->");
            sb.AppendLine("</td>");
            sb.AppendLine("<td width=\"50%\">");
            sb.AppendLine("<!--- Start Content NEW --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            foreach (DataColumn mColumn in dvNew.Row.Table.Columns)
            {
                sb.AppendLine("<tr>");
                sb.AppendLine("<td>");
                sb.AppendLine(WebUtility.HtmlEncode(mColumn.ColumnName));
                sb.AppendLine("</td>");
                sb.AppendLine("<td>");

                sb.AppendLine(WebUtility.HtmlEncode(dvNew[mColumn.ColumnName].ToString()));
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");

            }
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content NEW --->");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content Item--->");
            sb.AppendLine("<br>");
        }

        /// <summary>
        /// Mirror of Do_WriteAdded: the left half lists every column of the baseline row and the
        /// right half says the new scan has no record; dvNew is not read.
        /// </summary>
        private void Do_WriteRemoved(StringBuilder sb, string mID, DataRowView dvOld, DataRowView dvNew, ChangeType mType)
        {
            mFindings++;

            sb.AppendLine("");
            sb.AppendLine("<!--- Start Content Item --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#000000\" bordercolorlight=\"#000000\" bordercolordark=\"#000000\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td width=\"50%\" bgcolor=\"#C0C0C0\"><b>From Baseline</b></td>");
            sb.AppendLine("<td width=\"50%\" bgcolor=\"#C0C0C0\"><b>From New Scan</b></td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td width=\"50%\">");
            sb.AppendLine("<!--- Start Content OLD --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            foreach (DataColumn mColumn in dvOld.Row.Table.Columns)
            {
                sb.AppendLine("<tr>");
                sb.AppendLine("<td>");
                sb.AppendLine(WebUtility.HtmlEncode(mColumn.ColumnName));
                sb.AppendLine("</td>");
                sb.AppendLine("<td>");

                sb.AppendLine(WebUtility.HtmlEncode(dvOld[mColumn.ColumnName].ToString()));
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                
            }
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content OLD --->");
            sb.AppendLine("</td>");
            sb.AppendLine("<td width=\"50%\">");
            sb.AppendLine("<!--- Start Content NEW --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td>");
            sb.AppendLine("<center><font color=\"red\"><b>No Data, the record was removed</b></font></center>");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content NEW --->");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content Item--->");
            sb.AppendLine("<br>");
        }
        /// <summary>
        /// Both halves walk the baseline table's columns, so a column present only in the new scan
        /// is not shown. Each column's texts are compared again with the same ordinal test as
        /// Do_CheckChangedRows; differing names and values are wrapped in red bold and the key
        /// column in bold. The left half shows baseline values, the right half new ones, and the
        /// new row needs every baseline column or the indexer throws.
        /// </summary>
        private void Do_WriteChanged(StringBuilder sb, string mID, DataRowView dvOld, DataRowView dvNew, ChangeType mType)
        {
            mFindings++;

            sb.AppendLine("");
            sb.AppendLine("<!--- Start Content Item --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#000000\" bordercolorlight=\"#000000\" bordercolordark=\"#000000\">");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td width=\"50%\" bgcolor=\"#C0C0C0\"><b>From Baseline</b></td>");
            sb.AppendLine("<td width=\"50%\" bgcolor=\"#C0C0C0\"><b>From New Scan</b></td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("<tr>");
            sb.AppendLine("<td width=\"50%\">");
            sb.AppendLine("<!--- Start Content OLD --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            foreach (DataColumn mColumn in dvOld.Row.Table.Columns)
            {
                string mValue1 = dvOld[mColumn.ColumnName].ToString();
                string mValue2 = dvNew[mColumn.ColumnName].ToString(); 

                sb.AppendLine("<tr>");
                sb.AppendLine("<td>");
                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("<font color=\"red\"><b>");
                }

                // The key column is emphasised so the reader can see which record the item is
                // about.
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("<b>");
                }
                sb.AppendLine(WebUtility.HtmlEncode(mColumn.ColumnName));

                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("</font></b>");
                }

                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("</b>");
                }
                sb.AppendLine("</td>");
                sb.AppendLine("<td>");

                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("<font color=\"red\"><b>");
                }
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("<b>");
                }
                // Left half prints the baseline value.
                sb.AppendLine(WebUtility.HtmlEncode(dvOld[mColumn.ColumnName].ToString()));

                
                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("</font></b>");
                }
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("</b>");
                }
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");
                
            }
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content OLD --->");
            sb.AppendLine("</td>");
            sb.AppendLine("<td width=\"50%\">");
            sb.AppendLine("<!--- Start Content NEW --->");
            sb.AppendLine("<table border=\"1\" width=\"100%\" cellpadding=\"3\" cellspacing=\"0\" bgcolor=\"#FFFFFF\" bordercolor=\"#C0C0C0\" bordercolorlight=\"#C0C0C0\" bordercolordark=\"#C0C0C0\">");
            // Walks the baseline columns again so both halves list the same columns in the same
            // order.
            foreach (DataColumn mColumn in dvOld.Row.Table.Columns)
            {
                string mValue1 = dvOld[mColumn.ColumnName].ToString();
                string mValue2 = dvNew[mColumn.ColumnName].ToString();

                sb.AppendLine("<tr>");
                sb.AppendLine("<td>");
                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("<font color=\"red\"><b>");
                }
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("<b>");
                }
                sb.AppendLine(WebUtility.HtmlEncode(mColumn.ColumnName));
                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("</font></b>");
                }
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("</b>");
                }
                sb.AppendLine("</td>");
                sb.AppendLine("<td>");

                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("<font color=\"red\"><b>");
                }
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("<b>");
                }
                // Right half prints the value from the new scan for the same column.
                sb.AppendLine(WebUtility.HtmlEncode(dvNew[mColumn.ColumnName].ToString()));
                if (!mValue1.Equals(mValue2))
                {
                    sb.AppendLine("</font></b>");
                }
                if (mColumn.ColumnName.Equals(mID))
                {
                    sb.AppendLine("</b>");
                }
                sb.AppendLine("</td>");
                sb.AppendLine("</tr>");

            }
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content NEW --->");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("<!--- End Content Item--->");
            sb.AppendLine("<br>");
        }


        /// <summary>
        /// Writes each column name and value of one row on its own line ending in a break tag, both
        /// HTML-encoded.
        /// </summary>
        private void Do_WriteChangeTable(StringBuilder sb, DataRowView dv, List<string> mRows)
        {
            foreach (DataColumn mColumn in dv.Row.Table.Columns)
            {
                sb.AppendLine(WebUtility.HtmlEncode(mColumn.ColumnName) + " " + WebUtility.HtmlEncode(dv[mColumn.ColumnName].ToString()) + "<br>");
            }
        }

        /// <summary>
        /// Closes the current table cell and opens the next one, with a blank line on each side.
        /// </summary>
        private void Do_WriteSeperator(StringBuilder sb)
        {
            sb.AppendLine("");
            sb.AppendLine("</td>");
            sb.AppendLine("<td>");
            sb.AppendLine("");
        }
        /// <summary>
        /// Closes the cell, row and table opened by Do_WriteSectionHeader, in reverse order, then
        /// adds spacing before the next section.
        /// </summary>
        private void Do_WriteSectionFooter(StringBuilder sb)
        {
            sb.AppendLine("<!--- End Content --->");
            sb.AppendLine("</td>");
            sb.AppendLine("</tr>");
            sb.AppendLine("</table>");
            sb.AppendLine("<br><br>");
            sb.AppendLine("");
        }

        

        /// <summary>
        /// Member names are stored in Report_Change and used in the report filters, both through
        /// ToString, so renaming a member changes the stored text and the filters together, and
        /// also the values Save writes.
        /// </summary>
        enum ChangeType
        {
            Added,
            Removed,
            Changed,
        }
    }
}
