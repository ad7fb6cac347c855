/*
 * Carries an exception caught while work runs to error event handlers as read-only event
 * arguments.
 */
using System;

namespace WelneMex.Baseline
{
    public class ErrorEvent : EventArgs
    {
        #region Member Variables
        /// <summary>
        /// Holds whatever the constructor receives, null included.
        /// </summary>
        private Exception mException = null;
        #endregion

        #region Properties
        public Exception Exception { get { return mException; } }
        #endregion

        public ErrorEvent(Exception Exception)
        {
            mException = Exception;
        }
    }
}
