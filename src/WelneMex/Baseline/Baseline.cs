/*
 * Declares the delegate types for scan progress events and scan error events.
 */
namespace WelneMex.Baseline
{
    // DELEGATES
    #region Event Delegates
    public delegate void NotificationEventHandler(object sender, NotificationEvent e);
    public delegate void NotificationErrorEventHandler(object sender, ErrorEvent e);
    #endregion
}
