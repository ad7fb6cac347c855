// Stand-in for the framework's System.Management (WMI queries), which is a Windows service; Mono's
// own assembly throws NotImplementedException on every query. It answers 'SELECT * FROM <class>'
// from the DataSet XML file named by the environment variable WMI_DATA: one table per class, one
// column per property, one row per instance. With no such file or table it returns no instances.
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private string mQuery;

        public ManagementObjectSearcher(string queryString)
        {
            mQuery = queryString;
        }

        public ManagementObjectCollection Get()
        {
            ManagementObjectCollection mResult = new ManagementObjectCollection();
            string mFile = Environment.GetEnvironmentVariable("WMI_DATA");
            if (string.IsNullOrEmpty(mFile) || !File.Exists(mFile)) { return mResult; }

            // The class is the word after FROM.
            string[] mWords = mQuery.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int mFrom = Array.FindIndex(mWords, w => w.Equals("FROM", StringComparison.OrdinalIgnoreCase));
            DataSet mData = new DataSet();
            mData.ReadXml(mFile);
            if (mFrom < 0 || mFrom + 1 >= mWords.Length || !mData.Tables.Contains(mWords[mFrom + 1])) { return mResult; }

            DataTable mTable = mData.Tables[mWords[mFrom + 1]];
            foreach (DataRow mRow in mTable.Rows)
            {
                ManagementBaseObject mObject = new ManagementBaseObject();
                foreach (DataColumn mColumn in mTable.Columns)
                {
                    mObject.Properties.Add(new PropertyData(mColumn.ColumnName, mRow[mColumn]));
                }
                mResult.Add(mObject);
            }
            return mResult;
        }
    }

    public class ManagementObjectCollection : List<ManagementBaseObject> { }

    public class ManagementBaseObject
    {
        private PropertyDataCollection mProperties = new PropertyDataCollection();
        public PropertyDataCollection Properties { get { return mProperties; } }
    }

    public class PropertyDataCollection : List<PropertyData> { }

    public class PropertyData
    {
        private string mName;
        private object mValue;

        internal PropertyData(string Name, object Value)
        {
            mName = Name;
            mValue = Value;
        }

        public string Name { get { return mName; } }
        public object Value { get { return mValue; } }
    }
}
