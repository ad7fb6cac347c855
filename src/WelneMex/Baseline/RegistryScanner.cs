/*
 * Walks a Windows registry subtree and writes one row per key and per value into a "Registry"
 * table of a caller-supplied DataSet, while updating the scan's row in a "Config_ScanItem" table
 * with start and stop times, completion and status. Start resolves the path text to a key, makes
 * sure the table exists, then scans depth-first through Do_ScanRegKey, which hands each value to
 * ListRegObject for formatting and Do_AddRecord for storage. Errors are reported through OnError
 * rather than thrown, and the shared mRunning flag lets Stop end the walk at the next key.
 */
using System;
using Microsoft.Win32;
namespace WelneMex.Baseline {
    public class RegistryScanner {
        /// <summary>
        /// When false, only the values of the root key itself are recorded.
        /// </summary>
        private bool mScanSubKeys = true;
        /// <summary>
        /// Set by Start; Do_SetConfigField expects a Config_ScanItem table with a Display column
        /// plus ScanStart, ScanStop, Complete and Status columns.
        /// </summary>
        private System.Data.DataSet mDataSet;
        /// <summary>
        /// Checked on entry to every Do_ScanRegKey call, so clearing it skips all keys not yet
        /// visited.
        /// </summary>
        private bool mRunning;
        /// <summary>
        /// Overwritten by Start, so a value assigned through RootKey beforehand is not what gets
        /// scanned.
        /// </summary>
        private RegistryKey mRootKey;
        private NotificationEventHandler mNotificationHandler;
        private NotificationErrorEventHandler mErrorHandler;
        private System.EventHandler mStartedHandler;
        private System.EventHandler mStoppedHandler;
        public bool Running { get { return this.mRunning; } }
        public RegistryKey RootKey { get { return this.mRootKey; } set { this.mRootKey = value; } }
        public bool ScanSubKeys { get { return this.mScanSubKeys; } set { this.mScanSubKeys = value; } }
        /// <summary>
        /// All four events are raised synchronously on the thread running Start, so a slow handler
        /// slows the scan.
        /// </summary>
        public event NotificationEventHandler OnNotification {
            add { this.mNotificationHandler += value; }
            remove { this.mNotificationHandler -= value; }
        }
        public event NotificationErrorEventHandler OnError {
            add { this.mErrorHandler += value; }
            remove { this.mErrorHandler -= value; }
        }
        public event EventHandler OnStarted {
            add { this.mStartedHandler += value; }
            remove { this.mStartedHandler -= value; }
        }
        public event EventHandler OnStopped {
            add { this.mStoppedHandler += value; }
            remove { this.mStoppedHandler -= value; }
        }
        /// <summary>
        /// Every call in this class passes 0 for current and total, so only the status text carries
        /// progress.
        /// </summary>
        private void Do_OnNotification(string mStatus, int mCurrent, int mTotal) {
            if (this.mNotificationHandler != null)
                this.mNotificationHandler(this, new NotificationEvent(mStatus, mCurrent, mTotal));
        }
        private void Do_OnError(Exception mException) {
            if (this.mErrorHandler != null)
                this.mErrorHandler(this, new ErrorEvent(mException));
        }
        private void Do_OnStarted() {
            if (this.mStartedHandler != null)
                this.mStartedHandler(this, new EventArgs());
        }
        private void Do_OnStopped() {
            if (this.mStoppedHandler != null)
                this.mStoppedHandler(this, new EventArgs());
        }
        /// <summary>
        /// Runs the whole scan synchronously. For example, Path "HKEY_CURRENT_USER\Software" marks
        /// that Config_ScanItem row incomplete, records every key and value below it, then stamps
        /// ScanStop, Complete and Status.
        /// </summary>
        public void Start(System.Data.DataSet cDataset, string Path) {
            this.mRunning = true;
            // An unrecognised hive name followed by a subpath throws here, before OnStarted is
            // raised and with Running already true.
            this.mRootKey = GetKey(Path);
            this.mDataSet = cDataset;
            this.Do_OnStarted();
            Do_CreateRegistryTable();
            this.Do_SetConfigField(Path, "ScanStart", DateTime.Now);
            this.Do_SetConfigField(Path, "Complete", false);
            this.Do_ScanRegKey(RootKey);
            // Commits the added rows and the config edits in every table, leaving them Unchanged.
            this.mDataSet.AcceptChanges();
            this.Do_SetConfigField(Path, "ScanStop", DateTime.Now);
            // A scan cut short by Stop stays marked incomplete, and Stop has raised OnStopped.
            if (!this.mRunning) { return; }
            this.mRunning = false;
            // Complete and Status are set after the walk even when keys below the root failed,
            // because Do_ScanRegKey reports errors through OnError instead of throwing. A root
            // key that was not found was reported the same way and leaves the scan incomplete.
            if (this.mRootKey != null) {
                this.Do_SetConfigField(Path, "Complete", true);
                this.Do_SetConfigField(Path, "Status", "OK");
            }
            this.Do_OnStopped();
        }
        /// <summary>
        /// Clears the flag and raises OnStopped; the walk started by Start ends at the next key.
        /// </summary>
        public void Stop() {
            this.mRunning = false;
            this.Do_OnStopped();
        }
        /// <summary>
        /// Splits at the first backslash and upper-cases only the hive part;
        /// "hkey_local_machine\SOFTWARE\Foo" gives root "HKEY_LOCAL_MACHINE" and subpath
        /// "SOFTWARE\Foo". A path with no backslash, or ending right after it, returns the hive
        /// itself, and an unknown hive name alone returns null.
        /// </summary>
        public Microsoft.Win32.RegistryKey GetKey(string Path) {
            string cRootKeyName = string.Empty;
            string cPartialPath = string.Empty;
            Microsoft.Win32.RegistryKey cRootKey = null;
            if (Path.Contains("\\")) {
                int lngPos = Path.IndexOf("\\");
                cRootKeyName = Path.Substring(0, lngPos);
                cRootKeyName = cRootKeyName.ToUpper();
                cPartialPath = Path.Substring(lngPos + 1);
            }
            else { cRootKeyName = Path.ToUpper(); }
            if (cRootKeyName.Equals(Microsoft.Win32.Registry.ClassesRoot.Name.ToUpper())) { cRootKey = Microsoft.Win32.Registry.ClassesRoot; }
            if (cRootKeyName.Equals(Microsoft.Win32.Registry.CurrentConfig.Name.ToUpper())) { cRootKey = Microsoft.Win32.Registry.CurrentConfig; }
            if (cRootKeyName.Equals(Microsoft.Win32.Registry.CurrentUser.Name.ToUpper())) { cRootKey = Microsoft.Win32.Registry.CurrentUser; }
            if (cRootKeyName.Equals(Microsoft.Win32.Registry.LocalMachine.Name.ToUpper())) { cRootKey = Microsoft.Win32.Registry.LocalMachine; }
            if (cRootKeyName.Equals(Microsoft.Win32.Registry.Users.Name.ToUpper())) { cRootKey = Microsoft.Win32.Registry.Users; }
            // OpenSubKey with one argument opens read-only and returns null when the subkey does
            // not exist.
            if (cPartialPath != string.Empty) { return cRootKey.OpenSubKey(cPartialPath); }
            return cRootKey;
        }
        /// <summary>
        /// The table is created only once, so repeated scans into the same DataSet append to the
        /// existing rows; an existing table's columns are not checked.
        /// </summary>
        private void Do_CreateRegistryTable() {
            string cTableName = "Registry";
            if (!mDataSet.Tables.Contains(cTableName)) {
                System.Data.DataTable tTable = new System.Data.DataTable(cTableName);
                tTable.Columns.Add("Name", typeof(string));
                tTable.Columns.Add("Type", typeof(string));
                tTable.Columns.Add("Value", typeof(string));
                this.mDataSet.Tables.Add(tTable);
                tTable.AcceptChanges();
            }
            // This commits pending changes in all tables of the DataSet, not only the new one.
            this.mDataSet.AcceptChanges();
        }
        private void Do_ScanRegKey(Microsoft.Win32.RegistryKey mKey) {
            try {
                if (!this.mRunning) { return; }
                this.Do_OnNotification(mKey.Name, 0, 0);
                // The key's own row comes before its values and subkeys, so rows appear in
                // depth-first pre-order.
                this.Do_AddRecord(mKey.Name, "Key", "");
                string[] cValues = mKey.GetValueNames();
                object mValue;
                Microsoft.Win32.RegistryValueKind mType;
                foreach (string item in cValues) {
                    // GetValue without options returns ExpandString data with environment
                    // variables already expanded, so the stored text is the expanded form.
                    mValue = mKey.GetValue(item);
                    Do_OnNotification(mKey.Name + "\\" + item, 0, 0);
                    mType = mKey.GetValueKind(item);
                    this.ListRegObject(mKey, item, mType, mValue);
                }
                if (mScanSubKeys) {
                    // Each subkey is opened read-only, scanned recursively and closed, so depth
                    // equals registry nesting. A subkey that vanished gives null, whose Name access
                    // throws in its own call; one that cannot be opened is reported here, and its
                    // siblings are still scanned.
                    foreach (string item in mKey.GetSubKeyNames()) {
                        try {
                            using (RegistryKey mSubKey = mKey.OpenSubKey(item, false)) { this.Do_ScanRegKey(mSubKey); }
                        }
                        catch (Exception exc) { this.Do_OnError(exc); }
                    }
                }
            }
            catch (Exception exc) { this.Do_OnError(exc); }
        }
        /// <summary>
        /// Formats one value as a type label and text and adds its row. Binary {1,2,255} becomes
        /// "1,2,255," and MultiString {"a","b"} becomes "a,b,", both with a trailing comma. A kind
        /// with no case here, such as None, is stored with empty type and value. If formatting or
        /// the add throws, an "Error" row carrying the exception message is added and OnError is
        /// raised.
        /// </summary>
        private void ListRegObject(Microsoft.Win32.RegistryKey mKey, string mValueName, Microsoft.Win32.RegistryValueKind mKind, object mValue) {
            try {
                string mType = string.Empty;
                string mValueOut = string.Empty;
                switch (mKind) {
                    case Microsoft.Win32.RegistryValueKind.Binary:
                        mType = "Binary";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else {
                            // Binary data arrives as a byte array, and each byte is written in
                            // decimal.
                            byte[] mValueByte = (byte[])mValue;
                            System.Text.StringBuilder tSb = new System.Text.StringBuilder();
                            foreach (byte item in mValueByte) {
                                tSb.Append(item.ToString() + ",");
                            }
                            mValueOut = tSb.ToString();
                        }
                        break;
                    case Microsoft.Win32.RegistryValueKind.DWord:
                        mType = "Dword";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else { mValueOut = mValue.ToString(); }
                        break;
                    case Microsoft.Win32.RegistryValueKind.ExpandString:
                        mType = "ExpandString";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else { mValueOut = mValue.ToString(); }
                        break;
                    case Microsoft.Win32.RegistryValueKind.MultiString:
                        mType = "MultiString";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else {
                            string[] mValueMulti = (string[])mValue;
                            System.Text.StringBuilder tSb = new System.Text.StringBuilder();
                            foreach (string item in mValueMulti) {
                                tSb.Append(item + ",");
                            }
                            mValueOut = tSb.ToString();
                        }
                        break;
                    case Microsoft.Win32.RegistryValueKind.QWord:
                        mType = "QWord";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else { mValueOut = mValue.ToString(); }
                        break;
                    case Microsoft.Win32.RegistryValueKind.String:
                        mType = "String";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else { mValueOut = mValue.ToString(); }
                        break;
                    case Microsoft.Win32.RegistryValueKind.Unknown:
                        mType = "Unknown";
                        if (mValue == null) { mValueOut = "NULL"; }
                        else { mValueOut = mValue.ToString(); }
                        break;
                }
                // The row name is the full key path plus value name; the unnamed default value
                // gives a trailing backslash, as in "HKEY_CURRENT_USER\Software\".
                this.Do_AddRecord(mKey.Name + "\\" + mValueName, mType, mValueOut);
            }
            catch (Exception exc) {
                this.Do_AddRecord(mKey.Name + "\\" + mValueName, "Error", exc.Message);
                Do_OnError(exc);
            }
        }
        /// <summary>
        /// Rows stay in the Added state until Start calls AcceptChanges after the walk.
        /// </summary>
        private void Do_AddRecord(string Name, string Type, string Value) {
            System.Data.DataTable cTable = mDataSet.Tables["Registry"];
            System.Data.DataRow cRow = cTable.NewRow();
            cRow["Name"] = Name;
            cRow["Type"] = Type;
            cRow["Value"] = Value;
            cTable.Rows.Add(cRow);
        }
        /// <summary>
        /// Updates the first Config_ScanItem row whose Display equals the scan path; if none
        /// matches, nothing changes. Value must suit the target column's type.
        /// </summary>
        private void Do_SetConfigField(string Display, string Name, object Value) {
            System.Data.DataTable cTable = this.mDataSet.Tables["Config_ScanItem"];
            System.Data.DataView cTableView = new System.Data.DataView(cTable);
            // Single quotes are doubled for the filter syntax, so O'Brien becomes 'O''Brien'; a
            // null Display matches an empty Display.
            cTableView.RowFilter = "Display='" + (Display ?? string.Empty).Replace("'", "''") + "'";
            if (cTableView.Count > 0) {
                cTableView[0].BeginEdit();
                cTableView[0][Name] = Value;
                cTableView[0].EndEdit();
            }
        }
    }
}
