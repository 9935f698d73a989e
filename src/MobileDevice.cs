/*
 * Represents one paired phone and runs every command against it: dialing, pairing, clipboard
 * exchange, saving an image to the camera roll, SMS, email and contact sync or edits. Most Begin
 * methods follow the same pattern: build a request object, point its RFinished at a matching
 * Finished handler, give a ProgressWindow its status callback, then call BeginSend, showing the
 * window if the send started and otherwise a message box with the request's ThreadException. Each
 * Finished handler ignores cancelled requests and tells a communication failure (Success false)
 * apart from a failure the phone reported (resp.success not 1). On success, a handler may write
 * the clipboard or rewrite the local SQLite contact tables, doing UI work through a dispatcher.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Media.Imaging;
using System.Security;
using System.Windows.Threading;
using System.Collections.Generic;
using Synetra.Properties;
using System.Data.SQLite;
using Synetra.Resources;

namespace Synetra
{
    public class MobileDevice
    {
        public DeviceRequest currentRequest;
        /// <summary>
        /// Set only after a request's BeginSend succeeds, so a failed start leaves the previous
        /// window here for ShowProgress.
        /// </summary>
        private ProgressWindow lastProgressWindow;
        public string IP;
        public int Type;
        public bool Exists;
        public bool RequiresUpdate;
        public bool UpdateAvailable;
        public bool wifi;
        public string Version;
        /// <summary>
        /// Supplies this side's pdeviceid when pairing.
        /// </summary>
        public HappyFingersUser User;
        private string m_Name;
        /// <summary>
        /// Sent as the target id when pairing; User.pdeviceid is the source id.
        /// </summary>
        public string pdeviceid;
        public cbPairFinished PairingFinished;
        /// <summary>
        /// When false, BeginSendSMS and BeginSendEmail append a tag line to the outgoing message.
        /// </summary>
        public Boolean Pro;

        public String Name
        {
            get
            {
                return m_Name;
            }
            // The assignment happens inside the delegate, but Dispatcher.Invoke is synchronous, so
            // the new value is readable once the setter returns. An empty string restores the
            // plain tooltip; any other value, null included, takes the else branch, where
            // concatenating null just yields TOOLTIPDEVICE.
            set
            {

                (Application.Current as App).Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    if (value == "")
                        WindowHandler.winMain.MyNotifyIcon.ToolTipText = MainWindowStrings.TOOLTIP;
                    else
                        WindowHandler.winMain.MyNotifyIcon.ToolTipText = MainWindowStrings.TOOLTIPDEVICE + value;
                    m_Name = value;
                });
            }
        }

        private bool m_Busy;

        public event BoolChangedHandler BusyChanged;

        public Boolean Busy
        {
            get
            {
                return m_Busy;
            }
            set
            {
                // Repeated assignments of the same value do nothing, so BusyChanged and the focus
                // change fire only on a real transition.
                if(value == m_Busy)
                    return;
                m_Busy = value;
                // The null check runs on the caller's thread before Invoke, so a handler added in
                // between is not raised for this change.
                if (BusyChanged != null)
                    (Application.Current as App).Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        BusyChanged(this, new BoolChangedArgs(value));
                    });
                // Every change back to not busy returns keyboard focus to the main window's input
                // box.
                if (!value)
                    WindowHandler.winMain.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        WindowHandler.winMain.tbInput.Focus();
                    });
            }
        }

        /// <summary>
        /// Stores the owning user and clears the flags; the owner is later read for its pdeviceid
        /// when pairing.
        /// </summary>
        public MobileDevice(HappyFingersUser Parent)
        {
            User = Parent;
            RequiresUpdate = false;
            Exists = false;
            // m_Busy already starts as false, so this hits the early return in the setter and
            // raises no event and touches no window.
            Busy = false;
            Pro = false;
        }

        /// <summary>
        /// Reports success without contacting the phone.
        /// </summary>
        public Boolean SendHeartbeat()
        {
            return true;
        }

        public void ShowProgress()
        {
            // lastProgressWindow holds the window of the last phone request that started; pairing
            // shows none, so there may be no window yet.
            if (lastProgressWindow != null && lastProgressWindow.Visibility == Visibility.Visible)
                WindowHandler.winMain.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    // Switching Topmost on and off again brings the window to the front without
                    // leaving it pinned above other windows.
                    lastProgressWindow.Topmost = true;
                    lastProgressWindow.Topmost = false;
                });
        }

        public void BeginDial(String Number)
        {
            drDial dr = new drDial(this);
            // The constructor already receives this, and parent is set again explicitly here.
            dr.parent = this;
            dr.DialNumber = Number;
            dr.RFinished = DialFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            // The status callback is wired before BeginSend, so status updates from the start of
            // the request reach the window.
            dr.cbStatus = pw.UpdateStatus;
            // When BeginSend returns false, the window is never shown and ThreadException holds
            // the reason for the message box.
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
        }

        /// <summary>
        /// Unlike the other Begin methods, this creates no progress window, and completion goes
        /// straight to the caller's callback.
        /// </summary>
        public void BeginPair(String Passkey, DeviceRequestFinished finished)
        {
            // Returns silently while Busy is set, so the caller's finished callback is never
            // invoked in that case.
            if (Busy)
                return;
            drPair dr = new drPair(this);
            dr.parent = this;
            dr.Passkey = Passkey;
            // The local machine name is sent as the display name for this side of the pairing.
            dr.FromName = Environment.MachineName;
            dr.FromPDeviceID = User.pdeviceid;
            dr.ToPDeviceID = pdeviceid;
            dr.RFinished = finished;
            if (!dr.BeginSend())
                MessageBox.Show(dr.ThreadException.Message);

        }

        /// <summary>
        /// Handles the three outcomes every handler here shares: cancelled (silent), transport
        /// failure (exception message or a generic text), and phone-side failure (failDesc appended
        /// to a localized prefix).
        /// </summary>
        private void DialFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                    // After a successful dial, this blocks the thread that runs the handler for
                    // two seconds.
                    Thread.Sleep(2000);
                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.DialFailed+Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// On success, the phone's response may carry text, an image, or both; each present part is
        /// written to the Windows clipboard.
        /// </summary>
        private void GetClipboardFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                    if (Request.resp.String != null)
                        WindowHandler.winMain.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                        {
                            Clipboard.SetText(Request.resp.String);
                        });
                    // Each Set call replaces the clipboard contents, so when both parts are
                    // present the image is what remains.
                    if (Request.resp.Image != null)
                        WindowHandler.winMain.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                        {
                            Clipboard.SetImage(Request.resp.Image);
                        });
                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailClipboard + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// Takes no input; the clipboard contents come back in resp and are applied by
        /// GetClipboardFinished.
        /// </summary>
        public void BeginGetClipboard()
        {
            drGetClipboard dr = new drGetClipboard(this);
            dr.RFinished = GetClipboardFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
        }

        /// <summary>
        /// Only clip.Image is sent, so the clip is expected to hold an image.
        /// </summary>
        public void SaveToCameraRoll(ClipItem clip)
        {
            drSaveToCameraRoll dr = new drSaveToCameraRoll(this);
            dr.image = clip.Image;
            dr.RFinished = SaveToCameraRollFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
        }

        /// <summary>
        /// A successful save shows nothing; only the two failure paths produce a message.
        /// </summary>
        private void SaveToCameraRollFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailCameraRoll + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// Same outcome handling as the other handlers, with nothing to apply locally on success.
        /// </summary>
        private void SetClipboardFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailSetClipboard + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// Sends the whole ClipItem; the phone's reply is checked in SetClipboardFinished.
        /// </summary>
        public void BeginSetClipboard(ClipItem clip)
        {
            drSetClipboard dr = new drSetClipboard(this);
            dr.clipboard = clip;
            dr.RFinished = SetClipboardFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
        }

        /// <summary>
        /// Success needs no local change; only failures are reported.
        /// </summary>
        private void SendSMSFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailSMS + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// Success needs no local change; failures use the same message prefix as the SMS handler.
        /// </summary>
        private void SendEmailFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailSMS + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// Returns true when the request started and false when BeginSend failed, so callers learn
        /// only whether sending began, not whether it was delivered.
        /// </summary>
        public Boolean BeginSendSMS(List<cSMSRecipient> recip, string Message)
        {
            // The tag is read every call but only used when Pro is false.
            String strTag = Synetra.Properties.Resources.TagLine;

            if (!Pro)
            {

                // Encoding to ASCII turns each non-ASCII character into a question mark, so the
                // round trip equals the original only when every character is ASCII.
                if (System.Text.ASCIIEncoding.ASCII.GetString(System.Text.ASCIIEncoding.ASCII.GetBytes(Message)) == Message)
                {
                    // The tag is added only if it fits under the limit, and never truncates the
                    // message. For example, with a 20-character tag, an ASCII message of 100
                    // characters (100 < 120) gets the tag, making 120; one of 125 characters is
                    // sent unchanged.
                    if (Message.Length < (140 - strTag.Length))
                        Message = Message + strTag;
                }
                else
                {
                    // Non-ASCII text uses the lower limit: with a 20-character tag, a 45-character
                    // message (45 < 50) gets the tag, while a 55-character one does not.
                    if (Message.Length < (70 - strTag.Length))
                        Message = Message + strTag;
                }
            }



            // The possibly tagged text is what gets sent, so the caller's copy of the message may
            // differ from what the phone receives.
            drSendSMS dr = new drSendSMS(this);
            dr.SMSRecipients = recip;
            dr.Message = Message;
            dr.RFinished = SendSMSFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Same start-and-report pattern as BeginSendSMS; the return value only says whether the
        /// request started.
        /// </summary>
        public Boolean BeginSendEmail(List<cSMSRecipient> recip, List<cSMSRecipient> Cc, List<cSMSRecipient> Bcc, string Message, string Subject)
        {
            String strTag = Synetra.Properties.Resources.EmailTagLine;

            if (!Pro)
            {
                // Unlike SMS, no length check applies: a non-Pro message always gets a blank line
                // and the email tag line appended.
                Message = Message + "\n\n" + strTag;
            }

            drSendEmail dr = new drSendEmail(this);
            dr.Recipients = recip;
            dr.Message = Message;
            dr.Subject = Subject;
            // Cc and Bcc are passed on as given.
            dr.Cc = Cc;
            dr.Bcc = Bcc;

            dr.RFinished = SendEmailFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
                return false;
            }
            return true;

        }

        /// <summary>
        /// Inserts one contact and its phone numbers and email addresses using a single command
        /// that the caller has bound to a connection and transaction. The parameters are cleared
        /// after each statement so the next statement does not carry stale ones.
        /// </summary>
        private void InsertContact(SQLiteCommand mycommand, Contact CurrentContact)
        {
            mycommand.CommandType = System.Data.CommandType.Text;
            mycommand.CommandText = "insert into contact(firstname, lastname, organization, nickname, fullname, recordid, md5, image) values " +
                "(@firstname, @lastname, @organization, @nickname, @firstname || ' ' || @lastname, @recordid, @md5, @image)";
            mycommand.Parameters.Add(new SQLiteParameter("@firstname", CurrentContact.FirstName));
            mycommand.Parameters.Add(new SQLiteParameter("@lastname", CurrentContact.LastName));
            mycommand.Parameters.Add(new SQLiteParameter("@organization", CurrentContact.Organization));
            mycommand.Parameters.Add(new SQLiteParameter("@nickname", CurrentContact.Nickname));
            mycommand.Parameters.Add(new SQLiteParameter("@recordid", CurrentContact.RecordID));
            mycommand.Parameters.Add(new SQLiteParameter("@md5", CurrentContact.md5));
            mycommand.Parameters.Add(new SQLiteParameter("@image", CurrentContact.Image));
            mycommand.ExecuteNonQuery();
            mycommand.Parameters.Clear();
            // last_insert_rowid is per connection, so it must run on this command right after the
            // contact insert; the id it returns links every number and email row below.
            mycommand.CommandText = "SELECT last_insert_rowid()";
            Object insertId = mycommand.ExecuteScalar();
            // An empty PhoneNumbers list skips this loop, and only the contact row is stored.
            for (int i = 0; i < CurrentContact.PhoneNumbers.Count; i++)
            {
                mycommand.CommandText = "insert into contactnumber (contactid, number, label, localLabel) " +
                    "values (@contactid, @number, @label, @localLabel)";
                mycommand.Parameters.Add(new SQLiteParameter("@contactid", insertId));
                mycommand.Parameters.Add(new SQLiteParameter("@number", CurrentContact.PhoneNumbers[i].Number));
                mycommand.Parameters.Add(new SQLiteParameter("@label", CurrentContact.PhoneNumbers[i].Label));
                mycommand.Parameters.Add(new SQLiteParameter("@localLabel", CurrentContact.PhoneNumbers[i].localLabel));
                mycommand.ExecuteNonQuery();
                mycommand.Parameters.Clear();
                // The insert is skipped when a conflicting row already exists, and the following
                // update then sets locallabel for every row with that label, so the label table
                // ends up with the latest local label either way.
                mycommand.CommandText = "INSERT OR IGNORE INTO numberlabel (label, locallabel) " +
                    " VALUES (@label, @localLabel)";
                mycommand.Parameters.Add(new SQLiteParameter("@label", CurrentContact.PhoneNumbers[i].Label));
                mycommand.Parameters.Add(new SQLiteParameter("@localLabel", CurrentContact.PhoneNumbers[i].localLabel));
                mycommand.ExecuteNonQuery();
                mycommand.Parameters.Clear();
                mycommand.CommandText = "update numberlabel set locallabel=@localLabel where label=@label";
                mycommand.Parameters.Add(new SQLiteParameter("@label", CurrentContact.PhoneNumbers[i].Label));
                mycommand.Parameters.Add(new SQLiteParameter("@localLabel", CurrentContact.PhoneNumbers[i].localLabel));
                mycommand.ExecuteNonQuery();
                mycommand.Parameters.Clear();
            }
            for (int i = 0; i < CurrentContact.EmailAddresses.Count; i++)
            {
                mycommand.CommandText = "insert into contactemail (contactid, email, label, localLabel) " +
                    "values (@contactid, @email, @label, @localLabel)";
                mycommand.Parameters.Add(new SQLiteParameter("@contactid", insertId));
                mycommand.Parameters.Add(new SQLiteParameter("@email", CurrentContact.EmailAddresses[i].EmailAddress));
                mycommand.Parameters.Add(new SQLiteParameter("@label", CurrentContact.EmailAddresses[i].Label));
                mycommand.Parameters.Add(new SQLiteParameter("@localLabel", CurrentContact.EmailAddresses[i].localLabel));
                mycommand.ExecuteNonQuery();
                mycommand.Parameters.Clear();
                // Same insert-then-update step as for phone labels, applied to the email label
                // table.
                mycommand.CommandText = "INSERT OR IGNORE INTO emaillabel (label, locallabel) " +
                    " VALUES (@label, @localLabel)";
                mycommand.Parameters.Add(new SQLiteParameter("@label", CurrentContact.EmailAddresses[i].Label));
                mycommand.Parameters.Add(new SQLiteParameter("@localLabel", CurrentContact.EmailAddresses[i].localLabel));
                mycommand.ExecuteNonQuery();
                mycommand.Parameters.Clear();
                mycommand.CommandText = "update emaillabel set locallabel=@localLabel where label=@label";
                mycommand.Parameters.Add(new SQLiteParameter("@label", CurrentContact.EmailAddresses[i].Label));
                mycommand.Parameters.Add(new SQLiteParameter("@localLabel", CurrentContact.EmailAddresses[i].localLabel));
                mycommand.ExecuteNonQuery();
                mycommand.Parameters.Clear();
            }

        }

        /// <summary>
        /// A successful sync replaces the whole local phone book with the contacts returned by the
        /// phone.
        /// </summary>
        private void SyncPhoneBookFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                    // These three deletes go through Database.ExecuteStatement, before and apart
                    // from the transaction opened below. The number and email label tables are not
                    // cleared, so labels persist across syncs.
                    Database.ExecuteStatement("delete from contact");
                    Database.ExecuteStatement("delete from contactnumber");
                    Database.ExecuteStatement("delete from contactemail");

                    // A separate connection with one transaction wraps all inserts, so they are
                    // committed together by the single Commit below.
                    SQLiteConnection mydb = new SQLiteConnection("Data Source=" + Database.GetPath());
                    mydb.Open();
                    SQLiteTransaction trans;
                    trans = mydb.BeginTransaction();
                    SQLiteCommand mycommand = new SQLiteCommand("", mydb, trans);

                    foreach (Contact CurrentContact in Request.resp.Contacts)
                    {
                        InsertContact(mycommand, CurrentContact);
                    }
                    trans.Commit();
                    mydb.Close();
                    (Application.Current as App).Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        // The contact list window is refreshed on the application dispatcher once
                        // the commit has finished.
                        WindowHandler.winContactList.Refresh();
                    });

                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailedContacts + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// Returns false whether or not the request started; the result arrives only through
        /// SyncPhoneBookFinished.
        /// </summary>
        public Boolean SyncPhoneBook(String ContactHash)
        {
            drSyncPhoneBook dr = new drSyncPhoneBook(this);
            dr.RFinished = SyncPhoneBookFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
            return false;
        }

        /// <summary>
        /// Always returns false; UpdateContactFinished applies the phone's reply to the local
        /// tables.
        /// </summary>
        public Boolean BeginUpdateContact(Contact newContact)
        {
            drUpdateContact dr = new drUpdateContact(this);
            dr.newContact = newContact;
            dr.RFinished = UpdateContactFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
            return false;
        }

        /// <summary>
        /// Always returns false; AddContactFinished inserts whatever contacts the phone returns.
        /// </summary>
        public Boolean BeginAddContact(Contact newContact)
        {
            drAddContact dr = new drAddContact(this);
            dr.newContact = newContact;
            dr.RFinished = AddContactFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
            return false;
        }

        /// <summary>
        /// Always returns false; the list passed in is kept on the request and reused by
        /// DeleteContactFinished.
        /// </summary>
        public Boolean BeginDeleteContact(List<Contact> Contacts)
        {
            drDeleteContact dr = new drDeleteContact(this);
            dr.Contacts = Contacts;
            dr.RFinished = DeleteContactFinished;
            ProgressWindow pw = new ProgressWindow(dr);
            dr.cbStatus = pw.UpdateStatus;
            if (dr.BeginSend())
            {
                lastProgressWindow = pw;
                pw.Show();
            }
            else
            {
                MessageBox.Show(dr.ThreadException.Message);
            }
            return false;
        }

        /// <summary>
        /// On success, removes the local contact row whose recordid matches the edited contact,
        /// then inserts the contacts the phone returned.
        /// </summary>
        private void UpdateContactFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                    // The record id comes from the request that was sent, not from the response.
                    Database.ExecuteStatement("delete from contact where recordid =" + (Request as drUpdateContact).newContact.RecordID);

                    SQLiteConnection mydb = new SQLiteConnection("Data Source=" + Database.GetPath());
                    mydb.Open();
                    SQLiteTransaction trans;
                    trans = mydb.BeginTransaction();
                    SQLiteCommand mycommand = new SQLiteCommand("", mydb, trans);

                    foreach (Contact CurrentContact in Request.resp.Contacts)
                    {
                        InsertContact(mycommand, CurrentContact);
                    }
                    trans.Commit();
                    mydb.Close();
                    (Application.Current as App).Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        WindowHandler.winContactList.Refresh();
                    });

                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailedUpdateContact + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// On success, inserts the contacts the phone returned without deleting any existing rows
        /// first.
        /// </summary>
        private void AddContactFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {

                    SQLiteConnection mydb = new SQLiteConnection("Data Source=" + Database.GetPath());
                    mydb.Open();
                    SQLiteTransaction trans;
                    trans = mydb.BeginTransaction();
                    SQLiteCommand mycommand = new SQLiteCommand("", mydb, trans);

                    foreach (Contact CurrentContact in Request.resp.Contacts)
                    {
                        InsertContact(mycommand, CurrentContact);
                    }
                    trans.Commit();
                    mydb.Close();
                    (Application.Current as App).Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        WindowHandler.winContactList.Refresh();
                    });


                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailedAddContact + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }

        /// <summary>
        /// On success, deletes local contact rows by the record ids of the contacts that were sent,
        /// not by anything in the response.
        /// </summary>
        private void DeleteContactFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
                return;
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                    // Each delete runs as its own statement through Database.ExecuteStatement,
                    // with no enclosing transaction.
                    foreach (Contact r in (Request as drDeleteContact).Contacts)
                        Database.ExecuteStatement("delete from contact where recordid =" + r.RecordID);
                    (Application.Current as App).Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        WindowHandler.winContactList.Refresh();
                    });

                }
                else
                    MessageBox.Show(Synetra.Properties.Resources.FailedDeleteContact + Request.resp.failDesc);
            }
            else
            if (Request.ThreadException != null)
                MessageBox.Show(Synetra.Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
            else
                MessageBox.Show(Synetra.Properties.Resources.UnknownCommFailure);
        }
    }
}
