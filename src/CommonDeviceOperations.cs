/*
 * Declares callback delegate signatures for progress, status and completion notices, plus an enum
 * of device request kinds.
 */
namespace Synetra
{
    public delegate void ProgressChanged(int newProgress);
    public delegate void StatusChanged(string NewStatus, int NewProgress);
    public delegate void WorkFinished();
    public delegate void WorkFinishedMsg(string Message);
    public delegate void DeviceRequestFinished(DeviceRequest req);
    public delegate void RequestFinished(Request req);
    public delegate void cbPairFinished(DeviceRequest Request);
    public delegate void BoolChangedHandler(object sender, BoolChangedArgs e);

    /// <summary>
    /// Values number implicitly from zero in order, so drtDial is 0 and drtDeleteContact 10;
    /// inserting a member shifts later values.
    /// </summary>
    public enum DeviceRequestType
    {
        drtDial,
        drtGetClipboard,
        drtSaveToCameraRoll,
        drtSetClipboard,
        drtSendSMS,
        drtSyncPhoneBook,
        drtPair,
        drtSendEmail,
        drtUpdateContact,
        drtAddContact,
        drtDeleteContact,
    };
}
