/*
 * Defines the JSON reply shapes and a set of HTTP POST request classes for one backend service.
 * Each Req* subclass sets its endpoint in its constructor, checks its own fields, builds a
 * form-urlencoded body, and parses the JSON reply into its own typed Response field.
 * Request.BeginSend runs those checks and then calls Send on a new thread. Send posts the body
 * through the App's proxy, reports progress to ParentDR, parses the reply and fills localmessage,
 * then sets Finished and calls RFinished. Callers fill the public fields and RFinished before
 * BeginSend, and Cancel is polled between network steps; cSMSRecipient is a separate name and
 * number holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Data.SQLite;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.IO;
using Synetra.Properties;
namespace Synetra
{
    #region Data Members

    /// <summary>
    /// One paired device as read from JSON; instances fill the devices list of ResGetPair.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class cDevices
    {
        [System.Runtime.Serialization.DataMember]
        public string pdeviceid;

        [System.Runtime.Serialization.DataMember]
        public string name;
    }

    #region Response
    /// <summary>
    /// Base reply: success and beFailCode come from the JSON. Request.translateMessage then turns
    /// beFailCode into localmessage for every reply, whatever the value of success.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class Response
    {
        [System.Runtime.Serialization.DataMember]
        public int success;

        [System.Runtime.Serialization.DataMember]
        public int beFailCode;

        /// <summary>
        /// Has no DataMember attribute, so the serializer never reads it from JSON; it is set only
        /// after parsing, from beFailCode.
        /// </summary>
        public string localmessage;
    }

    [System.Runtime.Serialization.DataContract]
    public class ResLogin : Response
    {
        //success = 0, beFailcode valid
        [System.Runtime.Serialization.DataMember]
        public string pdeviceid;

        // success = 1, all login properties valid
        [System.Runtime.Serialization.DataMember]
        public int updateRequired;

        [System.Runtime.Serialization.DataMember]
        public int updateAvailable;
    }

    /// <summary>
    /// Carries only the base success and beFailCode fields.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ResDeviceReq : Response
    {
    }

    [System.Runtime.Serialization.DataContract]
    public class ResDeviceReq3G : Response
    {
        /// <summary>
        /// Payload string returned by the deviceReq3G endpoint, filled only if the JSON has a
        /// "data" member.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string data;
    }

    [System.Runtime.Serialization.DataContract]
    public class ResCancelDeviceReq : Response
    {
        //This request currently has no added values
    }

    [System.Runtime.Serialization.DataContract]
    public class ResRemovePair : Response
    {
        //This request currently has no added values
    }

    [System.Runtime.Serialization.DataContract]
    public class ResGetPair : Response
    {
        /// <summary>
        /// Filled from the JSON "devices" array, one cDevices per element.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<cDevices> devices;

        /// <summary>
        /// DataContractJsonSerializer does not run constructors when it reads, so after parsing,
        /// devices holds only what the JSON gave and is null if the member is missing; this empty
        /// list applies only to instances made with new.
        /// </summary>
        public ResGetPair()
        {
            devices = new List<cDevices>();
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class ResForgotPassword : Response
    {
        //This request currently has no added values
    }

    [System.Runtime.Serialization.DataContract]
    public class ResPush : Response
    {
    }

    /// <summary>
    /// Full device details returned by getDevice; the int members are read as JSON numbers.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class ResMobileDevice : Response
    {
        [System.Runtime.Serialization.DataMember]
        public string ip;

        [System.Runtime.Serialization.DataMember]
        public string version;

        [System.Runtime.Serialization.DataMember]
        public string name;

        [System.Runtime.Serialization.DataMember]
        public int wifi;

        [System.Runtime.Serialization.DataMember]
        public int pro;

        [System.Runtime.Serialization.DataMember]
        public string pdeviceid;

        [System.Runtime.Serialization.DataMember]
        public int updateAvailable;

        [System.Runtime.Serialization.DataMember]
        public int updateRequired;

        [System.Runtime.Serialization.DataMember]
        public int compatible;
    }

    [System.Runtime.Serialization.DataContract]
    public class ResGetFlags : Response
    {
        [System.Runtime.Serialization.DataMember]
        public int appendtagline;
    }

    [System.Runtime.Serialization.DataContract]
    public class ResGetVersion : Response
    {
        [System.Runtime.Serialization.DataMember]
        public string version;
    }
    #endregion

    #endregion

    /// <summary>
    /// Base of every backend call. A subclass supplies Address, the body (GetParamString), field
    /// checks (ValidateProperties) and JSON parsing (processResponse); the base class does the
    /// threading, HTTP, progress and error capture.
    /// </summary>
    public abstract class Request
    {
        /// <summary>
        /// Becomes true only after the reply has been read and parsed without an exception; an
        /// early return on cancel leaves it false.
        /// </summary>
        public bool Success;
        public bool Cancelled;
        /// <summary>
        /// Set in Send's finally block, so it turns true after success, failure or cancel, but
        /// never when BeginSend fails validation.
        /// </summary>
        public bool Finished;
        /// <summary>
        /// Holds the validation error from BeginSend or any error caught in Send; callers must
        /// check it, since nothing is rethrown.
        /// </summary>
        public Exception ThreadException;

        /// <summary>
        /// When not null, gets progress calls at 50, 60 and 70 while Send runs.
        /// </summary>
        public DeviceRequest ParentDR;

        /// <summary>
        /// Endpoint URL, set by each subclass constructor and passed to WebRequest.Create.
        /// </summary>
        protected string Address;

        protected abstract string GetParamString();
        protected abstract Response processResponse(string response);
        protected abstract void ValidateProperties();

        /// <summary>
        /// This function is called after the request has completed.
        /// </summary>
        /// <param name="finished">The request that has been completed.</param>
        public delegate void RequestFinished(Request finished);
        /// <summary>
        /// Called on the worker thread from Send's finally block, after Finished is set; it is not
        /// called when validation fails.
        /// </summary>
        public RequestFinished RFinished;

        public Request()
        {
            Success = false;
        }

        /// <summary>
        /// Only raises a flag. Send checks it at fixed points and returns early, still running its
        /// finally block, so Finished and RFinished still happen.
        /// </summary>
        public void Cancel()
        {
            Cancelled = true;
        }

        /// <summary>
        /// Returns false, with ThreadException set, when a required field is missing; no thread
        /// starts and RFinished is not called. A true return means only that the thread has
        /// started, not that the call is done.
        /// </summary>
        public bool BeginSend()
        {
            try
            {
                ValidateProperties();
            }
            catch (Exception e)
            {
                ThreadException = e;
                return false;
            }

            // Clears any earlier Cancel, so calling Cancel before BeginSend has no effect.
            Cancelled = false;
            ThreadStart start = new ThreadStart(Send);
            Thread thread = new Thread(start);
            // A new Thread is a foreground thread by default, so it can keep the process alive
            // until the HTTP call returns.
            thread.Start();

            return true;
        }

        /// <summary>
        /// Resource keys indexed by beFailCode, 21 entries for codes 0 to 20; for example code 6
        /// looks up the key "DeviceNotFound" in BEFailCodeStrings.
        /// </summary>
        private static string[] beResponseStrings =
        {
            "Unknown",
            "InvalidAccount",
            "EmailFailed",
            "VersionNotFound",
            "AccountNotActive",
            "IncorrectUserPass",
            "DeviceNotFound",
            "UserNotFound",
            "InvalidVersion",
            "InvalidPassword",
            "InvalidEmail",
            "InvalidIP",
            "InvalidDevice",
            "InvalidDeviceToken",
            "AccountNotRegistered",
            "MissingRequriedParams",
            "NotificationsDisabled",
            "NotificationRejected",
            "InvalidPasswordLength",
            "AccountAlreadyRegistered",
            "InvalidParameter"
        };

        /// <summary>
        /// A code outside 0 to 20 throws IndexOutOfRangeException and falls back to the key at
        /// index 0. If that lookup also throws, the literal text is used. ResourceManager.GetString
        /// returns null for a missing key instead of throwing, so localmessage can end up null.
        /// </summary>
        private void translateMessage(Response resp)
        {
            try
            {
                resp.localmessage = Synetra.Resources.BEFailCodeStrings.ResourceManager.GetString(beResponseStrings[resp.beFailCode]);
            }
            catch
            {
                try
                {
                    resp.localmessage = Synetra.Resources.BEFailCodeStrings.ResourceManager.GetString(beResponseStrings[0]);
                }
                catch
                {
                    resp.localmessage = "Unknown Response";
                }
            }
        }
        private void Send()
        {
            try
            {
                // This is a process-wide ServicePointManager setting, applied again on each send;
                // it affects every HttpWebRequest in the application.
                ServicePointManager.DefaultConnectionLimit = 25;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Address);
                req.ContentType = "application/x-www-form-urlencoded";
                req.Method = "POST";
                // ContentLength must be the UTF-8 byte count, not the character count, because
                // non-ASCII characters take more than one byte.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(GetParamString());
                // Every request goes through the proxy address held by the running App instance.
                req.Proxy = new WebProxy((App.Current as App).proxy);
                req.ContentLength = bytes.Length;
                using (Stream os = req.GetRequestStream())
                {
                    // Cancelling here returns before any bytes are written, after the request
                    // stream is already open.
                    if (Cancelled)
                        return;
                    os.Write(bytes, 0, bytes.Length); //Push it out there
                }

                // Shown after the body has been written.
                if (ParentDR != null)
                    ParentDR.UpdateStatus(Properties.Resources.ConnectingToDevice + " : " + Properties.Resources.OpenHappyFingers, 50);

                if (Cancelled)
                    return;

                // GetResponse blocks until the server replies; HttpWebRequest throws WebException
                // for error status codes, and the outer catch stores it in ThreadException.
                using (WebResponse resp = req.GetResponse())
                {
                    if (Cancelled)
                        return;

                    using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
                    {
                        // Any failure while reading, reporting or parsing is wrapped in an
                        // exception with the InvalidResponseWeb message, with the original kept as
                        // InnerException.
                        try
                        {
                            if (ParentDR != null)
                                ParentDR.UpdateStatus(Properties.Resources.ReadingData, 60);

                            string jsonResponse = sr.ReadToEnd();

                            if (Cancelled)
                                return;

                            if (ParentDR != null)
                                ParentDR.UpdateStatus(Properties.Resources.ProcessingResponse, 70);

                            // processResponse stores the typed reply on the subclass's Response
                            // field and returns it here, so localmessage is set on that same
                            // object.
                            translateMessage(processResponse(jsonResponse));
                        }
                        catch (Exception e)
                        {
                            throw new Exception(Properties.Resources.InvalidResponseWeb, e);
                        }
                    }
                }

                // Success means only that the transport and parsing worked; the server's own
                // result is in Response.success and beFailCode.
                Success = true;
            }
            catch (Exception xx)
            {
                // Catches everything, including a GetParamString failure and the wrapped parse
                // error.
                ThreadException = xx;
            }
            finally
            {
                // Set before the callback runs, so a handler that reads Finished sees true.
                Finished = true;
                if (RFinished != null)
                    RFinished(this);
            }
        }
    }

    /// <summary>
    /// Login call. localip, devicetype, version and devicename must be set; pdeviceid, locale and
    /// os may be null.
    /// </summary>
    public class ReqLogin : Request
    {
        public string pdeviceid;
        public string locale;
        public string os;
        public string localip;
        public string devicetype;
        public string version;
        public string devicename;
        
        public ResLogin Response;        
       
        public ReqLogin()
        {
            Address = "http://www.backend.example/hfbe3/login.php";
        }

        protected override void ValidateProperties()
        {
            if (localip == null)
                throw new Exception("No IP Set");

            if (devicetype == null)
                throw new Exception("No Device Type Set");

            if (version == null)
                throw new Exception("No Version Set");

            if (devicename == null)
                throw new Exception("No DeviceName set");

        }

        protected override string GetParamString()
        {
            // string.Format writes a null argument as empty text, so with pdeviceid null and
            // locale "en" the body starts "pdeviceid=&locale=en&ip=". Values are sent without URL
            // escaping.
            string paramStr = string.Format("pdeviceid={0}&locale={1}&ip={2}&device={3}&version={4}&devicename={5}&os={6}",
                pdeviceid,
                locale,
                localip,
                devicetype,
                version,
                devicename,
                os
                );

            return paramStr;
        }

        /// <summary>
        /// A new MemoryStream already starts at position 0. A JSON error from ReadObject goes up to
        /// Send's inner catch.
        /// </summary>
        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResLogin));
            ms.Position = 0;
            this.Response = (ResLogin)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Fetches device details by passkey or by pDeviceID. ValidateProperties checks nothing, so an
    /// empty body can be sent.
    /// </summary>
    public class ReqMobileDevice : Request
    {
        public string passkey;
        public string pDeviceID;
        public ResMobileDevice Response;
        public string FromVersion;

        public ReqMobileDevice()
        {
            Address = "http://www.backend.example/hfbe3/getDevice.php";
        }

        protected override void ValidateProperties()
        {
        }

        protected override string GetParamString()
        {
            // Each id that is not null appends its own fragment, and each fragment carries
            // fromversion; with only passkey "abc" and FromVersion "2" the body is
            // "passkey=abc&fromversion=2", and with neither set it is empty.
            StringBuilder sb = new StringBuilder();

            if (passkey != null)
                sb.Append(string.Format("passkey={0}&fromversion={1}", passkey,FromVersion));

            if (pDeviceID != null)
                sb.Append(string.Format("pdeviceid={0}&fromversion={1}", pDeviceID,FromVersion));

            return sb.ToString();
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResMobileDevice));
            ms.Position = 0;
            this.Response = (ResMobileDevice)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Sends one email address to forgotPass; the address must not be null.
    /// </summary>
    public class ReqForgotPassword : Request
    {
        public string emailaddress;
        public ResForgotPassword Response;

        public ReqForgotPassword()
        {
            Address = "http://www.backend.example/hfbe3/forgotPass.php";
        }

        protected override void ValidateProperties()
        {
            if (emailaddress == null)
                throw new Exception("No Email Address Set");
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("email={0}",
                emailaddress);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResForgotPassword));
            ms.Position = 0;
            this.Response = (ResForgotPassword)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Same email body as ReqForgotPassword, sent to getUserFlags and parsed into ResGetFlags.
    /// </summary>
    public class ReqGetFlags : Request
    {
        public string emailaddress;
        public ResGetFlags Response;

        public ReqGetFlags()
        {
            Address = "http://www.backend.example/hfbe3/getUserFlags.php";
        }

        protected override void ValidateProperties()
        {
            if (emailaddress == null)
                throw new Exception("No Email Address Set");
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("email={0}",
                emailaddress);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResGetFlags));
            ms.Position = 0;
            this.Response = (ResGetFlags)ser.ReadObject(ms);

            return this.Response;
        }
    }

    public class ReqGetLatestVersion : Request
    {
        public ResGetVersion Response;
        /// <summary>
        /// Nullable so that ValidateProperties can tell when it has not been set; a value of 3
        /// gives the body "devicetype=3".
        /// </summary>
        public int? DeviceType;

        public ReqGetLatestVersion()
        {
            Address = "http://www.backend.example/hfbe3/getLatestVersion.php";
        }

        protected override void ValidateProperties()
        {
            if (DeviceType == null)
                throw new Exception("Device Type Not Set");
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("devicetype={0}",
                DeviceType);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResGetVersion));
            ms.Position = 0;
            this.Response = (ResGetVersion)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Sends a push message between two device ids. message and action must be set; the device ids
    /// may be null and are then sent empty.
    /// </summary>
    public class ReqPushNotification : Request
    {
        public string frompdeviceid;
        public string topdeviceid;
        public string message;
        public string action;
        public ResPush Response;

        public ReqPushNotification()
        {
            Address = "http://www.backend.example/hfbe3/pushprod.php";
        }

        protected override void ValidateProperties()
        {
            if (message == null)
                throw new Exception("No Message Set");

            if (action == null)
                throw new Exception("No Action Set");
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("frompdeviceid={0}&topdeviceid={1}&message={2}&action={3}",
                frompdeviceid,
                topdeviceid,
                Uri.EscapeDataString(message),
                action);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResPush));
            ms.Position = 0;
            this.Response = (ResPush)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Device request that also carries a data payload, which is URL-escaped in 2000-character
    /// pieces.
    /// </summary>
    public class ReqDeviceReq3G : Request
    {
        public ResDeviceReq3G Response;
        public string frompdeviceid;
        public string topdeviceid;
        public DeviceRequestType type;
        public string data;

        public ReqDeviceReq3G()
        {
            Address = "http://www.backend.example/hfbe3/deviceReq3G.php";
        }

        protected override void ValidateProperties()
        {
        }

        protected override string GetParamString()
        {
            // Trace: with data of length 4500, num is 2, so i=0 escapes characters 0 to 1999, i=1
            // escapes 2000 to 3999, and i=2 escapes the last 500 characters from index 4000.
            int maxLen = 2000;
            StringBuilder sb = new StringBuilder();
            int num = data.Length / maxLen;
            for (int i = 0; i <= num; i++)
            {
                // When the length is an exact multiple of 2000, or 0, the last pass takes
                // Substring from the end and escapes an empty string. Null data throws
                // NullReferenceException here, because ValidateProperties checks nothing; Send
                // stores that error in ThreadException.
                if (i < num)
                    sb.Append(Uri.EscapeDataString(data.Substring(maxLen * i, maxLen)));
                else
                    sb.Append(Uri.EscapeDataString(data.Substring(maxLen * i)));
            }

            // The "d" format writes the enum's numeric value, not its name, so request= carries a
            // number.
            string paramStr = string.Format("frompdeviceid={0}&topdeviceid={1}&request={2}&data={3}",
                frompdeviceid,
                topdeviceid,
                type.ToString("d"),
                sb);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResDeviceReq3G));
            ms.Position = 0;
            this.Response = (ResDeviceReq3G)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Same as ReqDeviceReq3G but with no data payload; the request type is also sent as a number.
    /// </summary>
    public class ReqDeviceReq : Request
    {
        public ResDeviceReq Response;
        public string frompdeviceid;
        public string topdeviceid;
        public DeviceRequestType type;

        public ReqDeviceReq()
        {
            Address = "http://www.backend.example/hfbe3/deviceReq.php";
        }

        protected override void ValidateProperties()
        {
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("frompdeviceid={0}&topdeviceid={1}&request={2}",
                frompdeviceid,
                topdeviceid,
                type.ToString("d"));

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResDeviceReq));
            ms.Position = 0;
            this.Response = (ResDeviceReq)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Lists the devices paired with pdeviceid; the reply is parsed into ResGetPair.devices.
    /// </summary>
    public class ReqGetPair : Request
    {
        public ResGetPair Response;
        public string pdeviceid;

        public ReqGetPair()
        {
            Address = "http://www.backend.example/hfbe3/getPair.php";
        }

        protected override void ValidateProperties()
        {
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("pdeviceid={0}",
                pdeviceid);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResGetPair));
            ms.Position = 0;
            this.Response = (ResGetPair)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Removes the pairing between the from and to device ids; nothing is checked, so null ids are
    /// sent empty.
    /// </summary>
    public class ReqRemovePair : Request
    {
        public ResRemovePair Response;
        public string frompdeviceid;
        public string topdeviceid;

        public ReqRemovePair()
        {
            Address = "http://www.backend.example/hfbe3/removePair.php";
        }

        protected override void ValidateProperties()
        {
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("frompdeviceid={0}&topdeviceid={1}",
                frompdeviceid,
                topdeviceid);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResRemovePair));
            ms.Position = 0;
            this.Response = (ResRemovePair)ser.ReadObject(ms);

            return this.Response;
        }
    }

    /// <summary>
    /// Cancels a pending request between two devices, with the same from/to body as ReqRemovePair.
    /// </summary>
    public class ReqCancelDeviceReq : Request
    {
        public ResCancelDeviceReq Response;
        public string frompdeviceid;
        public string topdeviceid;

        public ReqCancelDeviceReq()
        {
            Address = "http://www.backend.example/hfbe3/cancelRemoteRequest.php";
        }

        protected override void ValidateProperties()
        {
        }

        protected override string GetParamString()
        {
            string paramStr = string.Format("frompdeviceid={0}&topdeviceid={1}",
                frompdeviceid,
                topdeviceid);

            return paramStr;
        }

        protected override Response processResponse(string response)
        {
            MemoryStream ms = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(response));
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(ResCancelDeviceReq));
            ms.Position = 0;
            this.Response = (ResCancelDeviceReq)ser.ReadObject(ms);

            return this.Response;
        }
    }


    /// <summary>
    /// SMS target built from a phone number; parentContact is left null by the constructor.
    /// </summary>
    public class cSMSRecipient
    {
        public string FirstName;
        public string LastName;
        public string Number;
        public string Nickname;

        public Contact parentContact;
        
        /// <summary>
        /// Name fields start as empty strings, not null, so they can be joined or compared without
        /// null checks; Number is stored as passed.
        /// </summary>
        public cSMSRecipient(string num)
        {
            FirstName = "";
            LastName = "";
            Nickname = "";
            Number = num;
        }
    }
}
