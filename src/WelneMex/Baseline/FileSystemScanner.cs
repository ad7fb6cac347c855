using System;
using System.IO;
using System.Data;
using System.Security.Permissions;
using System.Security.AccessControl;
using System.Security.Principal;

namespace WelneMex.Baseline
{
    /// <summary>
    /// Walks a folder tree and fills the FileSystem and Data_FileSystemPermissions tables of a
    /// caller-supplied DataSet, reporting progress and errors through events.
    /// </summary>
    public class FileSystemScanner
    {
        #region Member Variables
        private DataSet mDataSet;
        private string mRootPath = string.Empty;
        private bool mRunning = false;
        private bool mScanFiles = true;
        private bool mScanFolders = true;
        private bool mScanSubFolders = true;
        private bool mScanPermissions = true;
        private bool mScanAudits = true;
        #endregion

        #region Properties
        /// <summary>
        /// Gets whether the scanner is currently running
        /// </summary>
        public bool Running { get { return mRunning; } }

        /// <summary>
        /// Gets or sets the path to be scanned
        /// </summary>
        public string RootPath { get { return mRootPath; } set { mRootPath = value; } }

        /// <summary>
        /// Gets or sets whether files are scanned
        /// </summary>
        public bool ScanFiles { get { return mScanFiles; } set { mScanFiles = value; } }
        /// <summary>
        /// Gets or sets whether folders are scanned
        /// </summary>
        public bool ScanFolders { get { return mScanFolders; } set { mScanFolders = value; } }
        /// <summary>
        /// Gets or sets whether sub-folders are scanned
        /// </summary>
        public bool ScanSubFolders { get { return mScanSubFolders; } set { mScanSubFolders = value; } }
        /// <summary>
        /// Gets or sets whether folder permissions are scanned
        /// </summary>
        public bool ScanPermissions { get { return mScanPermissions; } set { mScanPermissions = value; } }
        /// <summary>
        /// Gets or sets whether folder audits are scanned
        /// </summary>
        public bool ScanAudits { get { return mScanAudits; } set { mScanAudits = value; } }
        #endregion

        #region Events
        public event NotificationEventHandler OnNotification;
        public event NotificationErrorEventHandler OnError;
        public event EventHandler OnStarted;
        public event EventHandler OnStopped;

        /// <summary>
        /// Raises OnNotification only when a handler is attached; Do_ScanPath always passes 0 for
        /// current and total.
        /// </summary>
        private void Do_OnNotification(string mStatus, int mCurrent, int mTotal)
        {
            if (OnNotification != null)
            {
                OnNotification(this, new NotificationEvent(mStatus, mCurrent, mTotal));
            }
        }
        /// <summary>
        /// Raises OnError only when a handler is attached; this is how per-item failures reach the
        /// caller instead of stopping the scan.
        /// </summary>
        private void Do_OnError(Exception mException)
        {
            if (OnError != null)
            {
                OnError(this, new ErrorEvent(mException));
            }
        }
        private void Do_OnStarted()
        {
            if (OnStarted != null)
            {
                OnStarted(this, new EventArgs());
            }
        }
        private void Do_OnStopped()
        {
            if (OnStopped != null)
            {
                OnStopped(this, new EventArgs());
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Starts the scanning process
        /// </summary>
        /// <param name="cDataset">Dataset to fill</param>
        /// <param name="ScanPath">Path to scan</param>
        public void Start(DataSet cDataset, string ScanPath)
        {
            // Initialize variables
            mRunning = true;
            // The DataSet must already hold a Config_ScanItem table, because Do_SetConfigField
            // reads it without checking that it exists.
            mDataSet = cDataset;
            mRootPath = ScanPath;

            // Create DataTables
            Do_SetupFileSystemTable("FileSystem");
            // Both tables are created only if missing, so repeated scans into the same DataSet
            // append rows to the existing tables.
            Do_SetupPermissionsTable("Data_FileSystemPermissions");

            // Update Start
            Do_SetConfigField(ScanPath, "ScanStart", DateTime.Now);
            // Complete is set to false before the walk, so a scan that throws out of Start leaves
            // the config row marked incomplete.
            Do_SetConfigField(ScanPath, "Complete", false);

            // Get the root path information: Used for future reference
            // Note: Root path information not put into database.
            DirectoryInfo mRootPathInfo = new DirectoryInfo(RootPath);

            // Call for those whom may be interested
            Do_OnStarted();
            // Scan the path
            Do_ScanPath(mRootPath);

            // Update Configuration and save
            Do_SetConfigField(ScanPath, "ScanStop", DateTime.Now);
            // A scan cut short by Stop stays marked incomplete, and Stop has raised OnStopped.
            if (!mRunning) { return; }
            mRunning = false;
            Do_SetConfigField(ScanPath, "Complete", true);
            Do_SetConfigField(ScanPath, "Status", "OK");

            // Let the world know we are stopping now
            Do_OnStopped();

            // Done scanning!
        }
        /// <summary>
        /// Stops the current scanning process
        /// </summary>
        public void Stop()
        {
            // Tell them we are stopping
            mRunning = false;
            // The ScanPath() call Loop should exit when it sees we are done running

            // Call for those whom may be interested
            Do_OnStopped();

        }
        #endregion

        #region Setup DataTables
        /// <summary>
        /// Builds the FileSystem table, which holds files and folders together with the Directory
        /// column telling them apart.
        /// </summary>
        private void Do_SetupFileSystemTable(string TableName)
        {
            // Check to see if the table already exists
            if (this.mDataSet.Tables.Contains(TableName)) { return; }
            DataTable mTable = new DataTable(TableName);
            // Prime Table
            mTable.Columns.Add("Name", System.Type.GetType("System.String"));
            mTable.Columns.Add("CreationTime", System.Type.GetType("System.DateTime"));
            mTable.Columns.Add("LastAccessTime", System.Type.GetType("System.DateTime"));
            mTable.Columns.Add("LastWriteTime", System.Type.GetType("System.DateTime"));
            // Length is Int64 so files over 2 GB fit; folders store 0.
            mTable.Columns.Add("Length", System.Type.GetType("System.Int64"));
            mTable.Columns.Add("Attributes", System.Type.GetType("System.String"));
            mTable.Columns.Add("Directory", System.Type.GetType("System.Boolean"));
            // Add table to dataset
            this.mDataSet.Tables.Add(mTable);
            // Dataset is used throughout the conduit and requires the initial table be saved for later updates on schema
            this.mDataSet.Tables[TableName].AcceptChanges();
        }
        private void Do_SetupPermissionsTable(string TableName)
        {
            // Check to see if the table already exists
            if (this.mDataSet.Tables.Contains(TableName)) { return; }
            DataTable mTable = new DataTable(TableName);
            // Prime Table
            mTable.Columns.Add("ID", System.Type.GetType("System.String"));
            mTable.Columns.Add("Name", System.Type.GetType("System.String"));
            mTable.Columns.Add("Directory", System.Type.GetType("System.Boolean"));
            mTable.Columns.Add("Account", System.Type.GetType("System.String"));
            mTable.Columns.Add("Type", System.Type.GetType("System.String"));
            mTable.Columns.Add("Rights", System.Type.GetType("System.String"));
            mTable.Columns.Add("Inherit", System.Type.GetType("System.Boolean"));
            // Add table to dataset
            this.mDataSet.Tables.Add(mTable);
            // Dataset is used throughout the conduit and requires the initial table be saved for later updates on schema
            this.mDataSet.Tables[TableName].AcceptChanges();
        }
        private void Do_SetupAuditTable(string TableName)
        {
            // Check to see if the table already exists
            if (this.mDataSet.Tables.Contains(TableName)) { return; }
            DataTable mTable = new DataTable(TableName);
            // Prime Table
            mTable.Columns.Add("Name", System.Type.GetType("System.String"));
            mTable.Columns.Add("Directory", System.Type.GetType("System.Boolean"));
            mTable.Columns.Add("Account", System.Type.GetType("System.String"));
            mTable.Columns.Add("InheritanceFlags", System.Type.GetType("System.String"));
            mTable.Columns.Add("PropagationFlags", System.Type.GetType("System.String"));
            mTable.Columns.Add("AuditFlags", System.Type.GetType("System.String"));
            // Add table to dataset
            this.mDataSet.Tables.Add(mTable);
            // Dataset is used throughout the conduit and requires the initial table be saved for later updates on schema
            this.mDataSet.Tables[TableName].AcceptChanges();
        }
        #endregion

        /// <summary>
        /// Records one folder, then its files, then recurses into subfolders depth first. Any
        /// exception is reported and abandons only the rest of this folder, so the scan goes on
        /// with its siblings.
        /// </summary>
        private void Do_ScanPath(string Path)
        {
            try
            {
                // Check Operation should still continue
                if (!mRunning) { return; }

                // Get the directory info for the given path
                DirectoryInfo mDirectoryInfo = new DirectoryInfo(Path);

                // Reports the folder path as status; current and total are always 0 because the
                // total count is never known.
                Do_OnNotification(Path, 0, 0);

                // Check to see if folders should be scanned
                if (mScanFolders)
                {
                    // Add DirectoryInfo
                    Do_AddDirectoryInfo(mDirectoryInfo);
                    // Check to see if permissions are to be scanned
                    if (mScanPermissions)
                    {
                        Do_AddDirectoryPermission(mDirectoryInfo);
                    }
                }

                // Check to see if files should be scanned
                if (mScanFiles)
                {
                    // An access-denied folder throws here and skips its files and subfolders, not
                    // the whole scan.
                    FileInfo[] mFiles = mDirectoryInfo.GetFiles();
                    foreach (FileInfo mFile in mFiles)
                    {
                        Do_OnNotification(mFile.FullName, 0, 0);
                        // Add File Info
                        Do_AddFileInfo(mFile);
                        // Check to see if permissions are to be scanned
                        if (mScanPermissions)
                        {
                            Do_AddFilePermission(mFile);
                        }
                    }
                }

                // Check to see if sub folders should be scanned
                if (mScanSubFolders)
                {
                    DirectoryInfo[] mDirectories = mDirectoryInfo.GetDirectories();
                    foreach (DirectoryInfo mDirectory in mDirectories)
                    {
                        // Recursively do this for the sub-directory
                        Do_ScanPath(mDirectory.FullName);
                    }
                }
            }
            catch(Exception mException)
            {
                Do_OnError(mException);
            }
        }
        /// <summary>
        /// Adds one row per file; failures are reported and the file is skipped.
        /// </summary>
        private void Do_AddFileInfo(FileInfo mFile)
        {
            try
            {
                DataTable mFileSystem = this.mDataSet.Tables["FileSystem"];

                DataRow mRow = mFileSystem.NewRow();
                mRow.BeginEdit();
                // Name
                mRow["Name"] = mFile.FullName;
                // CreationTime
                mRow["CreationTime"] = mFile.CreationTime;
                // LastWriteTime
                mRow["LastWriteTime"] = mFile.LastWriteTime;
                // Length
                mRow["Length"] = mFile.Length;
                // Attributes
                mRow["Attributes"] = mFile.Attributes;
                // Directory
                mRow["Directory"] = false;
                // DONE
                mRow.EndEdit();
                // AcceptChanges after every row marks it Unchanged, so the table carries no
                // pending insert state.
                mFileSystem.Rows.Add(mRow);
                mFileSystem.AcceptChanges();
            }
            catch(Exception mException)
            {
                Do_OnError(mException);
            }
        }
        /// <summary>
        /// Adds one row per folder with Length 0 and Directory set to true.
        /// </summary>
        private void Do_AddDirectoryInfo(DirectoryInfo mDirectory)
        {
            try
            {
                DataTable mFileSystem = this.mDataSet.Tables["FileSystem"];

                DataRow mRow = mFileSystem.NewRow();
                mRow.BeginEdit();
                // Name
                mRow["Name"] = mDirectory.FullName;
                // CreationTime
                mRow["CreationTime"] = mDirectory.CreationTime;
                // LastWriteTime
                mRow["LastWriteTime"] = mDirectory.LastWriteTime;
                // Length
                mRow["Length"] = 0;
                // Attributes
                mRow["Attributes"] = mDirectory.Attributes;
                // Directory
                mRow["Directory"] = true;
                // DONE
                mRow.EndEdit();
                mFileSystem.Rows.Add(mRow);
                mFileSystem.AcceptChanges();
            }
            catch (Exception mException)
            {
                Do_OnError(mException);
            }
        }

        /// <summary>
        /// Records only the access rules set directly on the folder; inherited ones are skipped, so
        /// a folder with only inherited rights adds no rows.
        /// </summary>
        private void Do_AddDirectoryPermission(DirectoryInfo mDirectory)
        {
            try
            {
                DataTable mTable = this.mDataSet.Tables["Data_FileSystemPermissions"];

                DirectorySecurity mDirectorySecurity = mDirectory.GetAccessControl();
                // Accounts are resolved to NTAccount names, for example DOMAIN\User, instead of
                // raw SIDs.
                AuthorizationRuleCollection mCollection = mDirectorySecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                foreach (FileSystemAccessRule mACL in mCollection)
                {
                    // Check for inherited property, don't record those
                    if (!mACL.IsInherited)
                    {
                        DataRow mRow = mTable.NewRow();
                        mRow.BeginEdit();
                        // ID
                        mRow["ID"] = mDirectory.FullName + mACL.IdentityReference.Value.ToString() + mACL.AccessControlType.ToString() + mACL.FileSystemRights.ToString();
                        // Name
                        mRow["Name"] = mDirectory.FullName;
                        // Directory
                        mRow["Directory"] = true;
                        // Account
                        mRow["Account"] = mACL.IdentityReference.Value.ToString();
                        // Type
                        mRow["Type"] = mACL.AccessControlType.ToString();
                        // Rights
                        mRow["Rights"] = mACL.FileSystemRights.ToString();
                        // DONE
                        mRow.EndEdit();
                        mTable.Rows.Add(mRow);
                        mTable.AcceptChanges();
                    }
                }
            }
            catch (Exception mException)
            {
                Do_OnError(mException);
            }
        }
        /// <summary>
        /// Same as the folder version, for a single file, with Directory set to false.
        /// </summary>
        private void Do_AddFilePermission(FileInfo mFile)
        {
            try
            {
                DataTable mTable = this.mDataSet.Tables["Data_FileSystemPermissions"];

                FileSecurity mFileSecurity = mFile.GetAccessControl();
                AuthorizationRuleCollection mCollection = mFileSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.NTAccount));
                foreach (FileSystemAccessRule mACL in mCollection)
                {
                    // Check for inherited property, don't record those
                    if (!mACL.IsInherited)
                    {
                        DataRow mRow = mTable.NewRow();
                        mRow.BeginEdit();
                        // ID
                        mRow["ID"] = mFile.FullName + mACL.IdentityReference.Value.ToString() + mACL.AccessControlType.ToString() + mACL.FileSystemRights.ToString();
                        // Name
                        mRow["Name"] = mFile.FullName;
                        // Directory
                        mRow["Directory"] = false;
                        // Account
                        mRow["Account"] = mACL.IdentityReference.Value.ToString();
                        // Type
                        mRow["Type"] = mACL.AccessControlType.ToString();
                        // Rights
                        mRow["Rights"] = mACL.FileSystemRights.ToString();
                        // DONE
                        mRow.EndEdit();
                        mTable.Rows.Add(mRow);
                        mTable.AcceptChanges();
                    }
                }
            }
            catch (Exception mException)
            {
                Do_OnError(mException);
            }
        }

        /// <summary>
        /// Sets one column on the first Config_ScanItem row whose Display equals the given text; if
        /// no row matches, nothing is written.
        /// </summary>
        private void Do_SetConfigField(string Display, string Name, object Value)
        {
            DataTable mConfigSource = this.mDataSet.Tables["Config_ScanItem"];
            DataView mConfigView = new DataView(mConfigSource);
            // Single quotes are doubled so a path such as O'Brien does not break the filter
            // expression.
            mConfigView.RowFilter = "Display='" + (Display ?? string.Empty).Replace("'", "''") + "'";
            if (mConfigView.Count > 0)
            {
                mConfigView[0].BeginEdit();
                mConfigView[0][Name] = Value;
                mConfigView[0].EndEdit();
            }
        }
    }
}
