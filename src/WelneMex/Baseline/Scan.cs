/*
 * Holds a scan as one DataSet: Config_ScanItem rows say what to collect, and Start fills one table
 * per enabled item, either from WMI or through the file system and registry scanners. Start runs
 * on the caller's thread. Stop can be called from another thread and reaches the running scanner
 * through the fields kept for it. Load and Save exchange the whole DataSet with an XML file, and
 * the scanners' notifications and errors are passed on through this class's events.
 */
using System;
using System.Data;
using System.Management;

namespace WelneMex.Baseline
{
    /// <summary>
    /// One scan: the Config_ScanItem table that lists what to scan, and the tables the scanners
    /// fill from it. A scan file is this DataSet as XML with its schema.
    /// </summary>
    public class Scan
    {
        #region Member Variables
        /// <summary>
        /// Public, and replaced outright by Load, so a reference taken earlier keeps the old
        /// tables.
        /// </summary>
        public DataSet mDataset = new DataSet("Scan");
        private FileSystemScanner mFileSystemScanner = null;
        private RegistryScanner mRegistryScanner = null;
        /// <summary>
        /// Set by Stop and checked by Start before each item. Start clears it, so a Stop made
        /// before a run does not carry over.
        /// </summary>
        private bool mStopping = false;
        #endregion

        #region Events
        public event NotificationEventHandler OnNotification;
        public event NotificationErrorEventHandler OnError;

        private void Do_OnNotification(object Sender, NotificationEvent e)
        {
            if (OnNotification != null)
            {
                OnNotification(Sender, e);
            }
        }
        private void Do_OnError(object Sender, ErrorEvent e)
        {
            if (OnError != null)
            {
                OnError(Sender, e);
            }
        }
        #endregion

        /// <summary>
        /// A new scan lists the default WMI queries, each disabled.
        /// </summary>
        public Scan()
        {
            DataTable mTable = mDataset.Tables.Add("Config_ScanItem");
            foreach (string mColumn in new string[] { "Display", "Table", "Type", "Query", "ID" })
            {
                mTable.Columns.Add(mColumn, typeof(string));
            }
            mTable.Columns.Add("Enabled", typeof(bool));
            mTable.Columns.Add("ScanStart", typeof(DateTime));
            mTable.Columns.Add("ScanStop", typeof(DateTime));
            mTable.Columns.Add("Complete", typeof(bool));
            mTable.Columns.Add("Status", typeof(string));

            Do_AddWMI("Services", "Win32_Service", "Name");
            Do_AddWMI("Shares", "Win32_Share", "Name");
            Do_AddWMI("User Accounts", "Win32_UserAccount", "SID");
            Do_AddWMI("Groups", "Win32_Group", "SID");
            Do_AddWMI("Startup Commands", "Win32_StartupCommand", "Command");
            // The default rows start as Unchanged, so a new scan has no pending edits.
            mTable.AcceptChanges();
        }
        /// <summary>
        /// Do_AddWMI("Services", "Win32_Service", "Name") gives Table Win32_Service, Query SELECT *
        /// FROM Win32_Service and ID Name; the class name also becomes the result table's name.
        /// </summary>
        private void Do_AddWMI(string Display, string WMIClass, string ID)
        {
            DataRow mRow = mDataset.Tables["Config_ScanItem"].NewRow();
            mRow["Display"] = Display;
            mRow["Table"] = WMIClass;
            mRow["Type"] = "WMI";
            mRow["Query"] = "SELECT * FROM " + WMIClass;
            mRow["ID"] = ID;
            mRow["Enabled"] = false;
            mDataset.Tables["Config_ScanItem"].Rows.Add(mRow);
        }

        #region Methods
        public void Load(string Filename)
        {
            DataSet mFile = new DataSet();
            // ReadSchema restores the typed columns from the file. A read that throws leaves the
            // current mDataset in place, because the new one is assigned only after the read
            // succeeds.
            mFile.ReadXml(Filename, XmlReadMode.ReadSchema);
            mDataset = mFile;
        }
        public void Save(string Filename)
        {
            // The schema is written with the data so that Load can rebuild the typed columns.
            mDataset.WriteXml(Filename, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Runs every enabled item in turn on the caller's thread. The scanners append to tables
        /// they find, so the results of an earlier run are removed first. An item that fails is
        /// reported through OnError and the next one starts.
        /// </summary>
        public void Start()
        {
            mStopping = false;
            // Walks backwards because RemoveAt shifts the later tables down. Config_ScanItem is
            // kept so the item list survives.
            for (int i = mDataset.Tables.Count - 1; i >= 0; i--)
            {
                if (mDataset.Tables[i].TableName != "Config_ScanItem")
                {
                    mDataset.Tables.RemoveAt(i);
                }
            }

            // Select returns a snapshot array, and rows whose Enabled is false or null are not in
            // it.
            foreach (DataRow mItem in mDataset.Tables["Config_ScanItem"].Select("Enabled = true"))
            {
                // Stop takes effect here between items; inside an item it acts only through the
                // scanner's own Stop.
                if (mStopping) { return; }
                try
                {
                    Do_ScanItem(mItem);
                }
                catch (Exception mException)
                {
                    // An error in one item never ends the run.
                    Do_OnError(this, new ErrorEvent(mException));
                }
            }
        }
        /// <summary>
        /// Stops the scanner that is running (stopping one that has finished does nothing); no
        /// further item starts.
        /// </summary>
        public void Stop()
        {
            mStopping = true;
            if (mFileSystemScanner != null) { mFileSystemScanner.Stop(); }
            if (mRegistryScanner != null) { mRegistryScanner.Stop(); }
        }
        #endregion

        #region Scan Items
        private void Do_ScanItem(DataRow mItem)
        {
            string mDisplay = mItem["Display"].ToString();
            string mQuery = mItem["Query"].ToString();
            // A Type other than FileSystem, Registry or WMI matches no case, and the item is
            // skipped silently.
            switch (mItem["Type"].ToString())
            {
                case "FileSystem":
                    {
                        // Query holds "ScanFiles|ScanSubFolders|ScanACLs", as frmEditScan writes it.
                        string[] mFlags = mQuery.Split('|');
                        FileSystemScanner mScanner = new FileSystemScanner();
                        // The comparison with bool.TrueString is case sensitive: "True|False|True"
                        // turns files and permissions on and sub folders off, while "true" counts
                        // as off. A Query with fewer than three parts throws, and Start reports
                        // that through OnError.
                        mScanner.ScanFiles = mFlags[0].Equals(bool.TrueString);
                        mScanner.ScanSubFolders = mFlags[1].Equals(bool.TrueString);
                        mScanner.ScanPermissions = mFlags[2].Equals(bool.TrueString);
                        mScanner.OnNotification += Do_OnNotification;
                        mScanner.OnError += Do_OnError;
                        // Kept in the field so that Stop, called from another thread, can reach
                        // this scanner while Start blocks.
                        mFileSystemScanner = mScanner;
                        mScanner.Start(mDataset, mDisplay);
                        break;
                    }
                case "Registry":
                    {
                        RegistryScanner mScanner = new RegistryScanner();
                        // Here Query holds a single flag: "True" turns sub keys on, and anything
                        // else leaves them off.
                        mScanner.ScanSubKeys = mQuery.Equals(bool.TrueString);
                        mScanner.OnNotification += Do_OnNotification;
                        mScanner.OnError += Do_OnError;
                        mRegistryScanner = mScanner;
                        mScanner.Start(mDataset, mDisplay);
                        break;
                    }
                case "WMI":
                    Do_ScanWMI(mItem["Table"].ToString(), mQuery);
                    break;
            }
        }
        /// <summary>
        /// One row for each instance, one string column for each property.
        /// </summary>
        private void Do_ScanWMI(string TableName, string Query)
        {
            // The status text is the query itself.
            Do_OnNotification(this, new NotificationEvent(Query, 0, 0));
            if (!mDataset.Tables.Contains(TableName))
            {
                mDataset.Tables.Add(TableName);
            }
            DataTable mTable = mDataset.Tables[TableName];
            ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(Query);
            foreach (ManagementBaseObject mObject in mSearcher.Get())
            {
                foreach (PropertyData mProperty in mObject.Properties)
                {
                    // Columns are added as properties appear, so an instance with a new property
                    // widens the table, and earlier rows hold DBNull in that column.
                    if (!mTable.Columns.Contains(mProperty.Name))
                    {
                        mTable.Columns.Add(mProperty.Name, typeof(string));
                    }
                }
                // The row is made only after the first loop, so every property has a column to
                // fill.
                DataRow mRow = mTable.NewRow();
                foreach (PropertyData mProperty in mObject.Properties)
                {
                    // Every value is stored as text, whatever its WMI type.
                    mRow[mProperty.Name] = Convert.ToString(mProperty.Value);
                }
                mTable.Rows.Add(mRow);
            }
            mTable.AcceptChanges();
        }
        #endregion
    }
}
