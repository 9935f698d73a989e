/*
 * Keeps one static reference per window and creates each window on its first read. The contact
 * list and contact numbers windows are built once and kept. Every other window is rebuilt when its
 * IsClosed flag is set, because a closed WPF window cannot be shown again. The private fields are
 * reachable only through these getters.
 */
namespace Synetra
{
    /// <summary>
    /// Hands out the app's windows. A window is made on first use; one whose IsClosed is set was
    /// closed and cannot be shown again, so the next use makes a new one.
    /// </summary>
    public static class WindowHandler
    {
        /// <summary>
        /// These two are plain public fields with no lazy creation; they stay null until other code
        /// assigns them.
        /// </summary>
        public static MainWindow winMain;
        public static SMSWindow LastActive;

        private static ContactList contactList;
        private static ContactNumbers contactNumbers;
        private static SMSWindow sms;
        private static SMSWindow email;
        private static PairWindow pair;
        private static Windows.DialWindow dial;
        private static Windows.PCUpdateRequired pcUpdateRequired;
        private static Windows.PCUpdateAvailable pcUpdateAvailable;
        private static Windows.DeviceUpdateRequired deviceUpdateRequired;
        private static Windows.DeviceUpdateAvailable deviceUpdateAvailable;

        public static ContactList winContactList
        {
            // Made on the first read and kept for the process's life; unlike the getters below, no
            // IsClosed flag is checked.
            get { return contactList ?? (contactList = new ContactList()); }
        }

        public static ContactNumbers winContactNumbers
        {
            // No IsClosed check is needed here: ContactNumbers cancels its own Closing and is only
            // hidden, so the single instance stays usable.
            get { return contactNumbers ?? (contactNumbers = new ContactNumbers()); }
        }

        public static SMSWindow winSMS
        {
            get
            {
                // A null field means the window was never made; IsClosed means it was made and
                // then closed. Either way a new instance replaces it.
                if (sms == null || sms.IsClosed)
                    sms = new SMSWindow();
                return sms;
            }
        }

        public static SMSWindow winEmail
        {
            get
            {
                // E-mail uses the same SMSWindow class built with true, but in its own field, so a
                // text window and a mail window can exist side by side.
                if (email == null || email.IsClosed)
                    email = new SMSWindow(true);
                return email;
            }
        }

        public static PairWindow winPair
        {
            get
            {
                if (pair == null || pair.IsClosed)
                    pair = new PairWindow();
                return pair;
            }
        }

        public static Windows.DialWindow winDial
        {
            get
            {
                // DialWindow subscribes to the modem's events in its constructor and unsubscribes
                // on close, so the window built after a finished call listens afresh.
                // FixedModem.dial reads this getter before it opens the line.
                if (dial == null || dial.IsClosed)
                    dial = new Windows.DialWindow();
                return dial;
            }
        }

        public static Windows.PCUpdateRequired winPCUpdateRequired
        {
            get
            {
                if (pcUpdateRequired == null || pcUpdateRequired.IsClosed)
                    pcUpdateRequired = new Windows.PCUpdateRequired();
                return pcUpdateRequired;
            }
        }

        public static Windows.PCUpdateAvailable winPCUpdateAvailable
        {
            get
            {
                if (pcUpdateAvailable == null || pcUpdateAvailable.IsClosed)
                    pcUpdateAvailable = new Windows.PCUpdateAvailable();
                return pcUpdateAvailable;
            }
        }

        public static Windows.DeviceUpdateRequired winDeviceUpdateRequired
        {
            get
            {
                // When Retry is clicked, DeviceUpdateRequired closes itself before asking the
                // phone again, so a phone that is still out of date gets its notice in a new
                // window from here.
                if (deviceUpdateRequired == null || deviceUpdateRequired.IsClosed)
                    deviceUpdateRequired = new Windows.DeviceUpdateRequired();
                return deviceUpdateRequired;
            }
        }

        public static Windows.DeviceUpdateAvailable winDeviceUpdateAvailable
        {
            get
            {
                if (deviceUpdateAvailable == null || deviceUpdateAvailable.IsClosed)
                    deviceUpdateAvailable = new Windows.DeviceUpdateAvailable();
                return deviceUpdateAvailable;
            }
        }
    }
}
