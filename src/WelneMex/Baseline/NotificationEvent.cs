/*
 * Immutable progress data for notification handlers: a status text plus current and total counts,
 * all set once through the constructor.
 */
using System;

namespace WelneMex.Baseline
{
    public class NotificationEvent : EventArgs
    {
        #region Member Variables
        private string mStatus = string.Empty;
        private int mTotal = 0;
        private int mCurrent = 0;
        #endregion

        #region Properties
        public string Status { get { return mStatus; } }
        public int Total { get { return mTotal; } }
        public int Current { get { return mCurrent; } }
        #endregion

        /// <summary>
        /// Arguments go status, current, total; FileSystemScanner passes the path with zero for
        /// both counts.
        /// </summary>
        public NotificationEvent(string Status, int Current, int Total)
        {
            mStatus = Status;
            mCurrent = Current;
            mTotal = Total;
        }
    }
}
