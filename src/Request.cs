/*
 * Sends one command from the PC to a paired mobile device and parses the XML reply. A caller sets
 * a subclass's properties and calls BeginSend, which checks login, pending update, busy state and
 * the subclass's validation before starting a worker thread on Send. Send announces the request to
 * the server, waits until the device exists, sends a push notification, then either connects
 * straight to the device over TCP when it reports wifi or relays the same XML body through the
 * server. The worker and its callers share Success, Cancelled, Finished, ThreadException and resp,
 * plus the parent device's Busy flag, which Send's finally block clears. Subclasses supply the
 * request type, the notification text and the XML body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
using System.Windows;
using System.IO;
using System.Net.Sockets;
using System.Windows.Media.Imaging;
using Synetra.Windows;

namespace Synetra
{
    /// <summary>
    /// Filled by processResponse from a reply's MDMessage element. Any field the reply does not
    /// contain keeps its default of null or 0, except Contacts.
    /// </summary>
    public class RspMDMessage
    {
        public string MessageType;
        public int success;
        public int ID;
        public int failCode;
        public string failDesc;

        /// <summary>
        /// String takes the text of a String element inside MDMessage, and Image takes a decoded
        /// picture from an Image element outside any Contact.
        /// </summary>
        public string String;
        public BitmapImage Image;
        public List<Contact> Contacts;

        public RspMDMessage()
        {
            // Creating the list here lets processResponse add to it without a null check, and a
            // reply with no Contact elements yields an empty list rather than null.
            Contacts = new List<Contact>();
        }
    }

    /// <summary>
    /// Base of every device command. BeginSend records the instance as the parent's current
    /// request, and Send's finally block marks it Finished.
    /// </summary>
    public abstract class DeviceRequest
    {
        /// <summary>
        /// Created in SendTCP and closed by Cancel, so a connect or read blocked on it fails and
        /// the worker can stop.
        /// </summary>
        TcpClient TcpLink;
        public RspMDMessage resp;
        /// <summary>
        /// The last reported status and progress. UpdateStatus compares against them so that a
        /// repeated identical update does not fire cbStatus again.
        /// </summary>
        string m_State;
        int m_Progress;
        /// <summary>
        /// TCPConnected signals this when a connect attempt completes, whether it succeeded or
        /// failed, so SendTCP waits at most five seconds per attempt.
        /// </summary>
        private ManualResetEvent ConnectionTimeout;
        public bool Success;
        public bool Cancelled;
        public bool Finished;
        /// <summary>
        /// Holds the error that ended the request. The work runs on another thread, so errors are
        /// stored here rather than thrown, and callers read them after RFinished.
        /// </summary>
        public Exception ThreadException;
        public MobileDevice parent;
        public StatusChanged cbStatus;
        public DeviceRequestFinished RFinished;
        private ReqPushNotification PushRequest;
        /// <summary>
        /// Set once the XML body has gone out through the server relay instead of over TCP.
        /// </summary>
        public bool RelaySent;
        protected abstract MemoryStream GetXML();
        protected abstract PushNotification GetPushNotification();
        protected abstract void ValidateProperties();

        /// <summary>
        /// Builds a fresh notification from the subclass and returns only its message text.
        /// </summary>
        public string GetPushMessage()
        {
            return GetPushNotification().m_Message;
        }

        /// <summary>
        /// Sends push notification
        /// </summary>
        /// <param name="push"></param>
        /// <returns></returns>
        private bool SendPushNotification(PushNotification push)
        {
            // The notification goes from the logged-in user's device id to this parent device's
            // id. Its completion handler only reports a transport failure through the status.
            PushRequest.frompdeviceid = parent.User.pdeviceid;
            PushRequest.topdeviceid = parent.pdeviceid;
            PushRequest.message = push.m_Message;
            PushRequest.action = push.m_Action;
            PushRequest.RFinished = PushNotificationFinished;
            PushRequest.BeginSend();
            // Returns true whatever the notification request does; the result is not checked here.
            return true;
        }

        /// <summary>
        /// Makes a request to the server that it will be sending a request
        /// </summary>
        /// <returns></returns>
        private bool SendDeviceRequest()
        {
            // Announces the request type to the server. No completion handler is attached, so the
            // outcome of this call is not observed.
            ReqDeviceReq drReq = new ReqDeviceReq();
            drReq.topdeviceid = parent.pdeviceid;
            drReq.frompdeviceid = parent.User.pdeviceid;
            drReq.type = this.Type;
            drReq.BeginSend();
            return true;
        }

        /// <summary>
        /// Cancels the request on the server
        /// </summary>
        /// <returns></returns>
        public bool CancelRelay()
        {
            // Asks the server to drop a pending request between the two devices, and returns
            // whatever that request's BeginSend returns.
            ReqCancelDeviceReq request = new ReqCancelDeviceReq();
            request.topdeviceid = parent.pdeviceid;
            request.frompdeviceid = parent.User.pdeviceid;
            return request.BeginSend();
        }

        /// <summary>
        /// Gets a device request ready to be sent
        /// </summary>
        /// <returns></returns>
        private bool SendDeviceReq3G()
        {
            // Carries the same XML body the TCP path would send, as a UTF-8 string in the data
            // field, so the server can relay it when the device is not on wifi. Req3GFinished
            // receives the result, and ParentDR links the relay back to this request.
            ReqDeviceReq3G drReq = new ReqDeviceReq3G();
            drReq.topdeviceid = parent.pdeviceid;
            drReq.frompdeviceid = parent.User.pdeviceid;
            drReq.type = this.Type;
            drReq.ParentDR = this;
            MemoryStream TempStream = GetXML();
            drReq.data = System.Text.Encoding.UTF8.GetString(TempStream.ToArray());
            drReq.RFinished = Req3GFinished;
            drReq.BeginSend();
            this.RelaySent = true;
            return true;
        }

        /// <summary>
        /// Processes the response, sets success to true and updates the status
        /// </summary>
        /// <param name="req">The request</param>
        private void Req3GFinished(Request req)
        {
            // A cancelled relay leaves Finished unset here. The waiting loops in Send and SendTCP
            // exit on Cancelled instead.
            if (req.Cancelled)
                return;
            if (req.Success)
            {
                // Transport success is not enough: the server's own success flag must be 1. Then
                // data holds the device's XML reply, which is parsed the same way as on the TCP
                // path.
                ResDeviceReq3G _3gRes = (req as ReqDeviceReq3G).Response;
                if (_3gRes.success == 1)
                {
                    UpdateStatus(Properties.Resources.ProcessingResponse, 80);
                    Success = true;
                    resp = this.processResponse(_3gRes.data);
                    Finished = true;
                    // Busy is cleared here as soon as the reply is parsed. Send's finally block
                    // also clears it when the worker ends.
                    parent.Busy = false;
                    return;
                }
                // Any other success value becomes an exception that carries the server's local
                // message.
                ThreadException = new Exception(_3gRes.localmessage);
            }
            else
                ThreadException = req.ThreadException;
            // A failed relay ends the request too, so the sending thread stops waiting for it.
            Finished = true;
        }

        /// <summary>
        /// Sees if the push notification was sent ok
        /// </summary>
        /// <param name="req"></param>
        private void PushNotificationFinished(Request req)
        {
            // A cancelled notification is ignored.
            if (req.Cancelled)
                return;
            if (req.Success)
            {
                ResPush res = (req as ReqPushNotification).Response;
                // Only a transport failure updates the status. A response whose success is not 1
                // falls through without any report.
                if (res.success == 1) //exit on success
                    return;
            }
            else
            {
                UpdateStatus(Properties.Resources.ErrorSendingNotification, 20);
            }

        }

        /// <summary>
        /// creates a device request object
        /// </summary>
        /// <param name="parentDevice">The device it will send to</param>
        public DeviceRequest(MobileDevice parentDevice)
        {
            // Success starts false and is set only after a reply has been parsed.
            this.parent = parentDevice;
            this.Success = false;
        }

        /// <summary>
        /// Updates the status of the request
        /// </summary>
        /// <param name="newStatus">new status message</param>
        /// <param name="newProgress">new progess 0-100</param>
        public void UpdateStatus(string newStatus, int newProgress)
        {
           // For example, calling ("Sending", 20) twice fires cbStatus once, and then changing
           // only the progress to 55 fires it again. The callback runs on whichever thread calls
           // UpdateStatus, usually the send thread.
           if (m_State != newStatus || m_Progress != newProgress)
            {
                this.m_State = newStatus;
                this.m_Progress = newProgress;
                if (cbStatus != null)
                {
                    cbStatus(newStatus, newProgress);
                }
            }
        }

        /// <summary>
        /// Identifies the command to the server, both in the announcement and in the relay message.
        /// </summary>
        public abstract DeviceRequestType Type
        {
            get;
        }

        /// <summary>
        /// Sets cancelled flag to true and shuts down the socket that it may be blocking on
        /// </summary>
        public void Cancel()
        {
            // Cancelled is set first so the checks in Send, SendTCP, SendData and
            // ForceDeviceExists stop. Closing the socket then breaks a blocked connect or read. An
            // exception from Close is stored in ThreadException rather than thrown.
            Cancelled = true;
            try
            {
                TcpLink.Close();
            }
            catch (Exception e)
            {
                ThreadException = e;
            }
            UpdateStatus(Properties.Resources.Cancelled, 100);
        }


        /// <summary>
        /// Starts sending the request on a new thread
        /// </summary>
        /// <returns></returns>
        public bool BeginSend()
        {
            // Returns false with ThreadException set when a precondition fails. Returns true as
            // soon as the worker thread starts, before anything is sent. When the user is not
            // logged in, the app's login is shown on the UI thread, and Dispatcher.Invoke blocks
            // until it returns.
            if (!parent.User.loggedin)
            {
                //login
                ThreadException = new Exception(Properties.Resources.FailedToConnect);
                (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                    (
                        delegate()
                        {
                            (Application.Current as App).AppLogin();
                        }
                    ));
        
                return false;
            }
            // The device must be updated before it accepts requests.
            if (parent.RequiresUpdate)
            {
                ThreadException = new Exception(Properties.Resources.UpdatePhone);
                return false;
            }
            // Another request already holds the device, so the device's progress is shown instead
            // of starting a second request.
            if (this.parent.Busy)
            {
                ThreadException = new Exception(Properties.Resources.DeviceBusy);
                (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action
                    (
                        delegate()
                        {
                            this.parent.ShowProgress();
                        }
                    ));
                return false; //busy so fails
            }
            try
            {
                // Validation runs on the caller's thread, so input errors come back before the
                // device is marked busy.
                ValidateProperties();
            }
            catch (Exception e)
            {
                ThreadException = e;
                return false;
            }
            
            // Busy is set before the thread starts, so a second BeginSend is refused. Cancelled is
            // reset so that a flag from an earlier cancel does not stop this send.
            this.parent.Busy = true;
            this.parent.currentRequest = this;
            Cancelled = false;
            ThreadStart Starter = new ThreadStart(Send);
            Thread SendThread = new Thread(Starter);
            SendThread.Start();
            return true;
        }



        /// <summary>
        /// No validation
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        protected RspMDMessage processResponse(string response)
        {

            // Streams through the reply with XmlTextReader and tracks whether it is inside
            // MDMessage and inside a Contact. For each wanted element it reads one node ahead and
            // takes that node's Value as the element's text. For example, <MDMessage
            // MessageType="X"><Success>1</Success></MDMessage> gives MessageType "X" and success
            // 1. Any exception is rethrown with the path of a log written by RecordDeviceResponse.
            try
            {
                RspMDMessage mdmsg = new RspMDMessage();
                MemoryStream mStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
                mStream.Position = 0;
                XmlTextReader reader = new XmlTextReader(mStream);
                // With no resolver, external entities and DTD references in the reply are not
                // fetched.
                reader.XmlResolver = null;
                bool inMDMessage = false;
                bool inContact = false;
                Contact newContact = null;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element.
                            // The attribute loop keeps only MessageType. The flag opens the scope
                            // for the top-level fields below.
                            if (reader.Name == "MDMessage")
                            {
                                while (reader.MoveToNextAttribute())
                                {
                                    if (reader.Name == "MessageType")
                                    {
                                        mdmsg.MessageType = reader.Value;
                                    }
                                    //there's an ID somewhere we don't include yet
                                }
                                inMDMessage = true;
                            }

                            // Convert.ToInt32 throws on text that is not numeric, which ends in
                            // the logged invalid-response exception.
                            if (reader.Name == "Success")
                            {//This really shouldn't happen without an md message
                                if (inMDMessage)
                                {
                                    reader.Read();
                                    mdmsg.success = Convert.ToInt32(reader.Value);
                                }
                            }//there is also a fail message somewhere

                            if (reader.Name == "failCode")
                            {
                                if (inMDMessage)
                                {
                                    reader.Read();
                                    mdmsg.failCode = Convert.ToInt32(reader.Value);
                                }
                            }

                            if (reader.Name == "failDesc")
                            {
                                if (inMDMessage)
                                {
                                    reader.Read();
                                    mdmsg.failDesc = reader.Value;
                                }
                            }

                            // A picture outside any Contact is base64 decoded into a BitmapImage.
                            // OnLoad caching reads the whole stream during EndInit, and Freeze
                            // lets the image be used on the UI thread even though it was built on
                            // the send thread.
                            if (reader.Name == "Image")
                            {
                                //Might be phone or individual contact image
                                if (inMDMessage && !inContact)
                                {
                                    reader.Read();
                                    byte[] image;
                                    image = System.Convert.FromBase64String(reader.Value);
                                    BitmapImage TempImage = new BitmapImage();
                                    TempImage.BeginInit();
                                    TempImage.CacheOption = BitmapCacheOption.OnLoad;
                                    TempImage.StreamSource = new MemoryStream(image);
                                    TempImage.EndInit();
                                    TempImage.Freeze();
                                    mdmsg.Image = TempImage;
                                }
                            }

                            if (reader.Name == "String")
                            {//device name

                                if (inMDMessage)
                                {
                                    reader.Read();
                                    mdmsg.String = reader.Value; //expecting device name
                                }
                            }


                            // Starts a new contact and keeps its md5 attribute. The contact is
                            // added to Contacts only when its end tag is reached.
                            if (reader.Name == "Contact")
                            {//contact info
                                if (inMDMessage)
                                {
                                    inContact = true;
                                    newContact = new Contact();
                                    while (reader.MoveToNextAttribute())
                                    {
                                        if (reader.Name == "md5")
                                        {
                                            newContact.md5 = reader.Value;
                                        }
                                    }
                                }
                            }
                            if (reader.Name == "FirstName")
                            {//contact info
                                if (inContact)
                                {
                                    reader.Read();
                                    newContact.FirstName = reader.Value;
                                }
                            }
                            if (reader.Name == "RecordID")
                            {
                                if (inContact)
                                {
                                    reader.Read();
                                    // ReadContentAsInt parses the text node as the record id and
                                    // throws on text that is not an integer.
                                    newContact.RecordID = reader.ReadContentAsInt();
                                }
                            }
                            // A contact's image is kept as the raw base64 string and is not
                            // decoded.
                            if (reader.Name == "Image")
                            {
                                if (inContact)
                                {
                                    reader.Read();
                                    newContact.Image = reader.Value;
                                }
                            }
                            if (reader.Name == "LastName")
                            {
                                if (inContact)
                                {
                                    reader.Read();
                                    newContact.LastName = reader.Value;
                                }
                            }
                            if (reader.Name == "Nickname")
                            {
                                if (inContact)
                                {
                                    reader.Read();
                                    newContact.Nickname = reader.Value;
                                }
                            }
                            if (reader.Name == "Organization")
                            {
                                if (inContact)
                                {
                                    reader.Read();
                                    newContact.Organization = reader.Value;
                                }
                            }
                            if(reader.Name =="PhoneNumber")
                            {
                                if(inContact)
                                {
                                    // The label and localLabel attributes are read before stepping
                                    // to the text. Each PhoneNumber element adds one entry, so
                                    // repeated numbers are all kept.
                                    cPhoneNumber PhNum = new cPhoneNumber();
                                    while(reader.MoveToNextAttribute())
                                    {
                                        if(reader.Name == "label")
                                        {
                                            PhNum.Label = reader.Value;
                                        }
                                        if(reader.Name =="localLabel")
                                        {
                                            PhNum.localLabel = reader.Value;
                                        }
                                    }
                                    reader.Read();
                                    PhNum.Number = reader.Value;
                                    newContact.PhoneNumbers.Add(PhNum);
                                }
                            }
                            if(reader.Name=="EmailAddress")
                            {
                                if(inContact)
                                {
                                    // Email addresses are handled the same way as phone numbers:
                                    // attributes first, then the text, with one entry per element.
                                    cEmailAddress Email = new cEmailAddress();
                                    while(reader.MoveToNextAttribute())
                                    {
                                        if(reader.Name=="label")
                                        {
                                            Email.Label = reader.Value;
                                        }
                                        if (reader.Name == "localLabel")
                                        {
                                            Email.localLabel = reader.Value;
                                        }

                                    }
                                    reader.Read();
                                    Email.EmailAddress = reader.Value;
                                    newContact.EmailAddresses.Add(Email);
                                }
                            }
                            
                            break;
                        case XmlNodeType.EndElement: // The end of an element.

                            // Leaving MDMessage stops the top-level fields from being read.
                            // Closing a Contact commits the contact being built.
                            if (reader.Name == "MDMessage")
                            {
                                inMDMessage = false;
                            }
                            if (reader.Name == "Contact")
                            {
                                inContact = false;
                                mdmsg.Contacts.Add(newContact);
                            }

                            break;
                        case XmlNodeType.Attribute:
                            break;
                        case XmlNodeType.Text:
                            break;
                       
                    }
                }
                return mdmsg;
            }
            catch (Exception e)
            {
                // The message ends with the log file path, so a user-facing error points at the
                // saved reply.
                throw new Exception(Properties.Resources.InvalidDeviceResponse + "\n" + RecordDeviceResponse(e,response));
            }
           
        }

        private string RecordDeviceResponse(Exception e, string response)
        {
            // The file name is the local time to the second, written as two-digit year, month,
            // day, hour, minute and second. The log goes in a fixed subfolder of the roaming
            // application-data folder and holds the user's device id, OS information, the
            // exception message with its stack trace, and the raw reply.
            DateTime now = DateTime.Now;
            string Path = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            Path += @"\HappyFingers\";
            Path += "DRF-" + now.ToString("yyMMddHHmmss") + ".log";
            StreamWriter writer = new StreamWriter(Path);
            writer.WriteLine(parent.User.pdeviceid);
            writer.WriteLine(OSVersion.getFullOSInfo());
            writer.WriteLine(e.Message + e.StackTrace);
            writer.WriteLine(response);
            writer.Close();
            return Path;
        }

        /// <summary>
        /// Errors from EndConnect are swallowed, because SendTCP checks TcpLink.Connected
        /// afterwards. The event is set in finally so the waiting thread is always released.
        /// </summary>
        private void TCPConnected(IAsyncResult asyncresult)
        {
            try
            {
                TcpClient sendclient = asyncresult.AsyncState as TcpClient;
                sendclient.EndConnect(asyncresult);
            }
            catch (Exception)//it doesn't really matter
            {
            }
            finally
            {
                ConnectionTimeout.Set();
            }
        }

        /// <summary>
        /// waits till the mobiledevice comes online/is discoverable
        /// </summary>
        /// <returns></returns>
        private bool ForceDeviceExists()
        {
            //Wait for device comes online, cancelled or device exists
            while ((!this.parent.Exists) && (!this.Cancelled))
            {
                // Polls every 2.5 seconds, asking the user object to refresh the device, until the
                // device exists or the request is cancelled. The return value is false only when
                // the loop ended because of the cancel.
                UpdateStatus(Properties.Resources.LoginToPhone, 0);
                this.parent.User.BeginGetMobileDevice();
                Thread.Sleep(2500);
            }
            return this.parent.Exists;
        }

        private void SendTCP()
        {
            // Retries direct connects until one succeeds, the request is cancelled, or the device
            // stops reporting wifi, in which case the request switches to the relay.
            UpdateStatus(Properties.Resources.ConnectingToDevice + " : " + Properties.Resources.OpenHappyFingers, 10);
            //try connecting
            TcpLink = new TcpClient();//declared elsewhere
            //Wait for connection
            DateTime refreshed = DateTime.Now;
            // Starting two seconds in the past means the first attempt does not wait.
            DateTime lastrefresh = DateTime.Now.AddSeconds(-2);
            ConnectionTimeout = new ManualResetEvent(false);
            while (!TcpLink.Connected)
            {
                // Wifi is checked on every attempt. If it turns off, the body goes through the
                // server, and this waits until Req3GFinished or Cancel ends the request.
                if (!parent.wifi)
                {
                    SendDeviceReq3G();
                    while (!this.Finished && !this.Cancelled)
                    {
                        Thread.Sleep(100);
                    }
                    Finished = true;
                    return;
                }
                // The device lookup is requested again once more than two seconds have passed
                // since the last one.
                if ((DateTime.Now - refreshed).TotalSeconds > 2)
                {
                    refreshed = DateTime.Now;
                    parent.User.BeginGetMobileDevice();
                }
                // Keeps at least two seconds between attempt starts. A refused connect that
                // returns at once waits about two seconds, while one that times out after five
                // seconds does not wait again.
                while ((DateTime.Now - lastrefresh).TotalSeconds < 2)
                {
                    Thread.Sleep(100);
                }

                lastrefresh = DateTime.Now;
                // Resetting before BeginConnect stops a signal from the previous attempt from
                // ending this wait early.
                ConnectionTimeout.Reset();
                if (Cancelled)
                    return;
                TcpLink.BeginConnect(parent.IP, Constants.devicePort, TCPConnected, TcpLink);
                ConnectionTimeout.WaitOne(5000, false);
                if ((TcpLink == null) || Cancelled)
                {
                    TcpLink.Close();
                    return;
                }

                // A client that failed to connect is closed, and a fresh one is used for the next
                // attempt.
                if (!TcpLink.Connected)
                {
                    TcpLink.Close();
                    TcpLink = new TcpClient();
                }

                if (Cancelled)
                    return;

                
            }
            UpdateStatus(Properties.Resources.DeviceConnected, 50);
            // The finally block closes the socket even if SendData throws.
            try
            {
                SendData();
                Thread.Sleep(150);
            }
            finally
            {
                TcpLink.Close();
            }
        }
        /// <summary>
        /// Sending thread!
        /// </summary>
        private void Send()
        {
            // Runs on the worker thread in a fixed order: announce, wait for the device, push,
            // then deliver the body. Exceptions are stored unless the request was cancelled. The
            // finally block marks the request Finished, clears Busy, and calls RFinished on this
            // thread.
            try
            {
                SendDeviceRequest(); //let phone know something is happening
                // Must exist before SendPushNotification, which fills in its fields.
                PushRequest = new ReqPushNotification();

                ForceDeviceExists();
                // Returning here still runs the finally block, so Busy is cleared and RFinished is
                // called.
                if (Cancelled)
                    return; //this may result in an exception still in the server but no notification will be sent and therefore, nowhere to relay any exception to.

                //send push notification
                PushNotification push = GetPushNotification();
                SendPushNotification(push);
                UpdateStatus(Properties.Resources.SendingNotification, 20);
                // Wifi chooses between a direct socket to the device and relaying through the
                // server.
                if (parent.wifi)
                {
                    SendTCP();
                }
                else
                {
                    SendDeviceReq3G();
                    while (!this.Finished && !this.Cancelled)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            catch (Exception e)
            {
                //Processing can still continue
                if (!Cancelled)
                    this.ThreadException = e;
            }
            finally
            {

                this.Finished = true;
                this.parent.Busy = false;
                // The RequestComplete status is reported only when a finish handler is attached,
                // and only after that handler returns.
                if (RFinished != null)
                {
                        this.RFinished(this);
                        this.UpdateStatus(Properties.Resources.RequestComplete, 100);
                }
                
            }
        }

        public void SendData()
        {

            // Both directions use the same framing: a 4-byte length from BitConverter in the
            // machine's byte order, then the UTF-8 body. For example, a 300-byte body is preceded
            // by 2C 01 00 00 on a little-endian PC.
            MemoryStream TempStream = GetXML();
            NetworkStream myNetworkStream = TcpLink.GetStream();
            string resp = "";//our response in a string
            // With a 2000-byte buffer, a 4500-byte reply is read in at most 2000, 2000 and 500
            // bytes, or in more reads if the stream returns fewer bytes.
            int ChunkSize = 2000;
            byte[] xmlbytes = TempStream.ToArray();
            
            byte[] bytes = new byte[4];
            
            byte[] Read = new byte[ChunkSize]; //receive buffer
            
                      
            int Remaining;
            int ReadSize;
            int BytesRead;
            if (Cancelled)
                return;
            myNetworkStream.Write(BitConverter.GetBytes(xmlbytes.Length), 0, 4);
            this.UpdateStatus(Properties.Resources.SendingData, 55);            
            myNetworkStream.Write(xmlbytes, 0, xmlbytes.Length); //Send data
            this.UpdateStatus(Properties.Resources.DataSent, 55);

            if (Cancelled)
                return;
            
            int PrefixRead = 0;
            // Read can return fewer bytes than asked, so this loops until all 4 prefix bytes have
            // arrived. A return of 0 means the peer closed the connection.
            while (PrefixRead < bytes.Length)
            {
                int Count = myNetworkStream.Read(bytes, PrefixRead, bytes.Length - PrefixRead);
                if (Count <= 0)
                    throw new IOException(Properties.Resources.InvalidDeviceResponse);
                PrefixRead += Count;
            }
            
            this.UpdateStatus(Properties.Resources.ReadingData, 60);
            // A zero length skips the read loop.
            Remaining = BitConverter.ToInt32(bytes, 0);
            MemoryStream Received = new MemoryStream();
            while (Remaining > 0)
            {
                if (Cancelled)
                    return;
                if (Remaining < Read.Length)
                    ReadSize = Remaining;
                else
                    ReadSize = Read.Length;
                BytesRead = myNetworkStream.Read(Read, 0, ReadSize);
                if (BytesRead <= 0)
                    throw new IOException(Properties.Resources.InvalidDeviceResponse);
                Received.Write(Read, 0, BytesRead);
                Remaining -= BytesRead;
            }
            // The reply is decoded only once every byte has arrived, so a multi-byte UTF-8
            // character split across two reads still decodes correctly.
            resp = System.Text.Encoding.UTF8.GetString(Received.ToArray());
            TcpLink.Close();
            UpdateStatus(Properties.Resources.ProcessingResponse, 80);
            this.resp = processResponse(resp);
            // Success is set only after the reply has been parsed without throwing.
            Success = true;
        
        }
    }

    /// <summary>
    /// Dialling Device Request
    /// </summary>
    public class drDial : DeviceRequest
    {
        /// <summary>
        /// Sent as the PhoneNo element and also placed in the notification text.
        /// </summary>
        public string DialNumber;

        public drDial(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
            // Rejects a number that is null, empty or only whitespace. The characters of the
            // number are not otherwise checked.
            if (DialNumber == null || DialNumber.Trim() == "")
            {
                throw new Exception(Properties.Resources.EnterValidNumber);
            }
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtDial; }
        }
        protected override PushNotification GetPushNotification()
        {
            // The number is formatted into a resource string to make the notification text.
            return new PushNotification(string.Format(Properties.Resources.DialNumber, DialNumber), Properties.Resources.Dial);
        }

        protected override MemoryStream GetXML()
        {
            // Writes MDMessage with a MessageType attribute, a fixed ID attribute and a PhoneNo
            // child. UTF8Encoding(false) leaves out the byte-order mark. The writer is flushed but
            // not closed, and callers use ToArray, which ignores the stream position.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new UTF8Encoding(false);
            MemoryStream MemStr = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(MemStr, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");//open MDMessage
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqDial");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234"); //Is an int
            writer.WriteEndAttribute();
            writer.WriteStartElement("PhoneNo");
            writer.WriteString(DialNumber);
            writer.WriteEndElement();
            writer.WriteEndElement();//close of MDMessage
            writer.WriteEndDocument();
            writer.Flush();
            return MemStr;

        }
    }

    /// <summary>
    /// Get clipboard device request
    /// </summary>
    public class drGetClipboard : DeviceRequest
    {
        

        public drGetClipboard(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

        /// <summary>
        /// Nothing to check, so BeginSend always passes this step.
        /// </summary>
        protected override void ValidateProperties()
        {
            //no validation required
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtGetClipboard; }
        }
        protected override PushNotification GetPushNotification()
        {
            return new PushNotification(Properties.Resources.ClipboardToPc, Properties.Resources.Send);
        }

        protected override MemoryStream GetXML()
        {
            // The body is only MDMessage with its MessageType and ID attributes, with no child
            // elements.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new UTF8Encoding(false);
            MemoryStream MemStr = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(MemStr, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");//open MDMessage
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqGetClipboard");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();
            writer.WriteEndElement();//close of MDMessage
            writer.WriteEndDocument();
            writer.Flush();
            return MemStr;

        }
    }
    /// <summary>
    /// save to camera roll Device request
    /// </summary>
    public class drSaveToCameraRoll : DeviceRequest
    {
        /// <summary>
        /// The picture to send. It is encoded to JPEG each time GetXML is called.
        /// </summary>
        public BitmapSource image;
        public drSaveToCameraRoll(MobileDevice parentDevice)
            : base(parentDevice)
        {
        }

        protected override void ValidateProperties()
        {
            // Only a missing image is rejected.
            if (image == null)
            {
                throw new Exception("No Image Set");
            }
        }

        public override DeviceRequestType Type
        {
            get { return DeviceRequestType.drtSaveToCameraRoll; }
        }
        protected override PushNotification GetPushNotification()
        {
            return new PushNotification(Properties.Resources.SaveToCameraRoll, Properties.Resources.Set);
        }

        protected override MemoryStream GetXML()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = false;
            settings.Encoding = new UTF8Encoding(false);
            MemoryStream MemStr = new MemoryStream();
            XmlWriter writer = XmlWriter.Create(MemStr, settings);
            writer.WriteStartDocument();
            writer.WriteStartElement("MDMessage");//open MDMessage
            writer.WriteStartAttribute("MessageType");
            writer.WriteString("ReqSaveToCameraRoll");
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            writer.WriteString("1234");
            writer.WriteEndAttribute();
            // The picture is re-encoded as JPEG and written as base64 into an Image element inside
            // MDMessage.
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            MemoryStream ms = new MemoryStream();
            encoder.Save(ms);
            writer.WriteStartElement("Image");
            writer.WriteBase64(ms.ToArray(), 0, (int)ms.Length);
            writer.WriteEndElement();
            writer.WriteEndElement();//close of MDMessage
            writer.WriteEndDocument();
            writer.Flush();
            return MemStr;

        }
    }
}
