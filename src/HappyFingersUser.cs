/*
 * Holds a user's session with the server, the phone currently chosen from that user's paired
 * phones, and the server calls made for them. Most Begin methods fill in a request object, point
 * its RFinished at a private handler and call BeginSend. That handler then copies the response
 * into this object's fields, such as pdeviceid, pairedDevices, appendtagline or device. BeginLogin
 * and BeginGetPair also keep the caller's WorkFinished delegate and call it once the handler has
 * run. The chosen phone's id is persisted in the defaultpdeviceid setting, which setDevice,
 * UpdateDeviceMenu and DeviceClicked all read and write.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;

namespace Synetra
{
    public class HappyFingersUser
    {        
        /// <summary>
        /// Set true only by a successful login response, and set false by a cancelled or rejected
        /// login or a rejected pair lookup.
        /// </summary>
        public bool loggedin;
        public string passkey;
        public string m_email;
        public string m_password;
        public bool appendtagline;
        public MobileDevice device;
        /// <summary>
        /// Id of this computer as returned by the login response. It is the sender in push and
        /// remove-pair requests and the key for the pair lookup.
        /// </summary>
        public string pdeviceid;
        /// <summary>
        /// Filled by GetPairFinished and read by setDevice and UpdateDeviceMenu; replaced with an
        /// empty list rather than left null when the server sends no devices.
        /// </summary>
        public List<cDevices> pairedDevices;

        public bool updateAvailable;
        public bool updateRequired;
        public HappyFingersUser()
        {            
            device = new MobileDevice(this);
            pairedDevices = new List<cDevices>();
            appendtagline = false;
            m_email = "";
        }
        private string GetLocalIP()
        {

            System.Net.IPHostEntry host;
            string localIP = "";

            host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            foreach (System.Net.IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily.ToString() == "InterNetwork")
                {
                    localIP = ip.ToString();
                }
            }
            if (localIP == "")
            {
                throw new Exception(Properties.Resources.NoIP);
            }
            return localIP;
        }

        /// <summary>
        /// Only one login callback is held, so a second BeginLogin before the first finishes
        /// replaces it.
        /// </summary>
        private WorkFinished UserLoginFinished;
        public bool BeginLogin(WorkFinished cb)
        {

            UserLoginFinished = cb;
            ReqLogin rl = new ReqLogin();

            rl.pdeviceid = pdeviceid;
            rl.localip = GetLocalIP();
            // The request reports this client as device type "0".
            rl.devicetype = "0";
            rl.devicename = Environment.MachineName;
            rl.version = System.Windows.Forms.Application.ProductVersion;
            rl.locale = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
            rl.os = OSVersion.getFullOSInfo();
            rl.RFinished = LoginFinished;

            if (!rl.BeginSend())
            {
                MessageBox.Show(rl.ThreadException.Message);
                return false;
            }
            return true;
        }

        public bool BeginPair(WorkFinished cb)
        {
             return true;
        }

        public bool BeginRemovePair()
        {
            ReqRemovePair rrp = new ReqRemovePair();
            rrp.frompdeviceid = pdeviceid;
            // Removes the pairing between this computer (from) and the currently selected phone
            // (to).
            rrp.topdeviceid = device.pdeviceid;
            rrp.RFinished = RemovePairFinished;

            if (!rrp.BeginSend())
            {
                MessageBox.Show(rrp.ThreadException.Message);
                return false;
            }
            return true;

        }

        private void RemovePairFinished(Request req)
        {
            if (!req.Cancelled)
            {
                if (req.Success)
                {
                    ResRemovePair Response = ((ReqRemovePair)req).Response;
                    if (Response.success == 1)
                    {
                        (Application.Current as App).AppLogin();
                    }
                    else
                        MessageBox.Show("failed to remove pair" + Response.localmessage);
                }
                else
                {
                    if (req.ThreadException != null)
                    {
                        MessageBox.Show(Properties.Resources.LoginFailedCommunication + req.ThreadException.Message);
                    }
                    else
                        MessageBox.Show(Properties.Resources.LoginFailedUnknown);
                }
            }
        }
        private WorkFinished UserGetPairFinished;
        /// <summary>
        /// Same pattern as BeginLogin: cb is stored and called from GetPairFinished's finally
        /// block, so it runs even when the lookup fails or is cancelled.
        /// </summary>
        public bool BeginGetPair(WorkFinished cb)
        {
            UserGetPairFinished = cb;
            ReqGetPair rgp = new ReqGetPair();
            rgp.pdeviceid = pdeviceid;
            rgp.RFinished = GetPairFinished;

            if (!rgp.BeginSend())
            {
                MessageBox.Show(rgp.ThreadException.Message);
                return false;
            }
            return true;

        }


        public void setDevice()
        {
            if (pairedDevices.Count > 0)
            {
                device.pdeviceid = pairedDevices[0].pdeviceid;
            }
            else
                device = new MobileDevice(this);
            if (pairedDevices.Count > 1 && Synetra.Properties.Settings.Default.defaultpdeviceid != "")
            {
                for (int i = 0; i < pairedDevices.Count; i++)
                    if (pairedDevices[i].pdeviceid == Synetra.Properties.Settings.Default.defaultpdeviceid)
                        device.pdeviceid = pairedDevices[i].pdeviceid;
                       
            }
            // The resolved choice is written back, so an unmatched saved default is replaced by
            // the first device's id.
            Synetra.Properties.Settings.Default.defaultpdeviceid = device.pdeviceid;
            Synetra.Properties.Settings.Default.Save();


            UpdateDeviceMenu();
            
        }

        private void GetPairFinished(Request req)
        {
            try
            {
                if (!req.Cancelled)
                {
                    if (req.Success)
                    {
                        ResGetPair resp = ((ReqGetPair)req).Response;
                        if (resp.success == 1)
                        {
                            if (resp.devices != null)
                                pairedDevices = resp.devices;
                            else
                                pairedDevices = new List<cDevices>();
                        }
                        else
                        {
                            MessageBox.Show("failed to find pairs" + resp.localmessage);
                            loggedin = false;
                        }
                    }
                    else
                    {
                        if (req.ThreadException != null)
                        {
                            MessageBox.Show(Properties.Resources.LoginFailedCommunication + req.ThreadException.Message);
                        }
                        else
                            MessageBox.Show(Properties.Resources.LoginFailedUnknown);
                    }
                }
            }
            finally
            {               
                // Runs even on cancellation or an exception above, so the waiting caller is never
                // left hanging.
                UserGetPairFinished();
            }
        }

        /// <summary>
        /// Rebuilds the paired-phones menu. The last item ("No devices") is a fixed entry kept in
        /// place; every item before it is a phone and is removed, then phones are inserted at the top
        /// in list order.
        /// </summary>
        public void UpdateDeviceMenu()
        {
            (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
              new Action(
              delegate()
              {
                  // Counts before removal: removing Count - 1 items from index 0 clears all phone
                  // items and leaves the final fixed entry.
                  int menucount = WindowHandler.winMain.miPaired.Items.Count;
                  for (int i = 0; i < menucount - 1; i++)
                  {
                      WindowHandler.winMain.miPaired.Items.RemoveAt(0);
                  }
                  for (int i = 0; i < pairedDevices.Count; i++)
                  {
                      MenuItem mi = new MenuItem();
                      mi.Header = pairedDevices[i].name;
                      mi.Click += DeviceClicked;
                      mi.Tag = pairedDevices[i].pdeviceid;
                      // An empty default makes the first phone checked and saved. Later phones
                      // then compare against that id. For example, with default "" and phones [A,
                      // B], A is checked and becomes the default, and B is not checked.
                      if (pairedDevices.Count == 1 || pairedDevices[i].pdeviceid == Synetra.Properties.Settings.Default.defaultpdeviceid || Synetra.Properties.Settings.Default.defaultpdeviceid == "")
                      {
                          mi.IsChecked = true;
                          Synetra.Properties.Settings.Default.defaultpdeviceid = pairedDevices[i].pdeviceid;
                          Synetra.Properties.Settings.Default.Save();

                      }
                      WindowHandler.winMain.miPaired.Items.Insert(i, mi);
                  }
                  // The "No devices" entry shows, and removing a pair is allowed, depending only
                  // on whether the list has entries.
                  if (pairedDevices.Count > 0)
                  {
                      WindowHandler.winMain.miNoDevices.Visibility = Visibility.Collapsed;
                      WindowHandler.winMain.miRemovePair.IsEnabled = true;
                  }
                  else
                  {
                      WindowHandler.winMain.miNoDevices.Visibility = Visibility.Visible;
                      WindowHandler.winMain.miRemovePair.IsEnabled = false;
                  }
              }
              ));
        }

        private void DeviceClicked(object sender, RoutedEventArgs e)
        {
            // The clicked item's Tag holds the phone id set in UpdateDeviceMenu.
            Synetra.Properties.Settings.Default.defaultpdeviceid = (sender as MenuItem).Tag as string;
            Synetra.Properties.Settings.Default.Save();
            device.pdeviceid = Synetra.Properties.Settings.Default.defaultpdeviceid;
            // setDevice resolves the clicked id against pairedDevices and saves it;
            // BeginGetMobileDevice then refreshes that phone's details.
            setDevice();
            BeginGetMobileDevice();
            UpdateDeviceMenu();
        }
        private void LoginFinished(Request req)
        {
            try
            {
                if (req.Cancelled)
                {
                    loggedin = false;
                    return;
                }
                if (req.Success)
                {
                    if (((ReqLogin)req).Response.success == 1)
                    {
                        loggedin = true;
                        // The server's id for this computer is stored for the later pair, push and
                        // remove-pair requests.
                        pdeviceid = ((ReqLogin)req).Response.pdeviceid;
                        updateAvailable = ((ReqLogin)req).Response.updateAvailable == 1;
                        updateRequired = ((ReqLogin)req).Response.updateRequired == 1;    
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.LoginFailed + ((ReqLogin)req).Response.localmessage);
                        loggedin = false;
                    }
                }
            }
            finally 
            {
                UserLoginFinished(); 
            }

        }

        public void GetMobileDeviceFinished(Request req)
        {
            if (req.Cancelled)
                return;
            if (req.Success)
            {
                ResMobileDevice Response = ((ReqMobileDevice)req).Response;
                if (Response.success == 1)
                {
                    try
                    {
                        device.RequiresUpdate = false;
                        if (Response.updateRequired == 1)
                        {
                            device.RequiresUpdate = true;
                            (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => WindowHandler.winDeviceUpdateRequired.Show()));
                        }
                        else if (Response.compatible != 1)
                        {
                            if (Response.updateAvailable == 1)
                            {
                                device.RequiresUpdate = true;
                                (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => WindowHandler.winDeviceUpdateRequired.Show()));
                            }
                            else
                                (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                              new Action(
                              delegate()
                              {
                                  WindowHandler.winMain.IsClosed = true;
                                  WindowHandler.winMain.Hide();
                                  WindowHandler.winPCUpdateRequired.Show();
                              }
                              ));
                        }
                        else if (Response.updateAvailable == 1)
                        {
                            (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                              new Action(
                              delegate()
                              {
                                  // The update-available notice shows at most once per 23 hours,
                                  // timed by the lastdwarning setting, which is reset each time it
                                  // shows.
                                  if (DateTime.Now - Synetra.Properties.Settings.Default.lastdwarning > new TimeSpan(23, 0, 0))
                                  {
                                      Synetra.Properties.Settings.Default.lastdwarning = DateTime.Now;
                                      Synetra.Properties.Settings.Default.Save();
                                      WindowHandler.winDeviceUpdateAvailable.Show();
                                  }
                              }
                              ));
                        }
                    }
                    catch { }
                    device.IP = Response.ip;
                    device.wifi = Response.wifi == 1;
                    device.Exists = true;
                    device.Name = Response.name;
                    device.Pro = Response.pro == 1;

                }
                else
                {
                    // A refused lookup marks the phone as missing and clears its name, address and
                    // Pro flag. A failed request leaves them unchanged.
                    device.IP = "";
                    device.Exists = false;
                    device.Name = "";
                    device.Pro = false;
                }

            }
        }
        public bool BeginGetMobileDevice()
        {
            if (device.pdeviceid == null)
                return false;

            ReqMobileDevice rgmd = new ReqMobileDevice();
            rgmd.FromVersion = System.Windows.Forms.Application.ProductVersion;
            rgmd.pDeviceID = device.pdeviceid;
            rgmd.RFinished = GetMobileDeviceFinished;
            rgmd.BeginSend();
            return true;

        }

        public bool BeginGetFlags()
        {

            ReqGetFlags rgf = new ReqGetFlags();
            rgf.emailaddress = m_email;
            rgf.RFinished = GetFlagsFinished;
            rgf.BeginSend();
            return true;
        }


        public void GetFlagsFinished(Request req)
        {
            if (req.Cancelled)
                return;
            if (req.Success)
            {
                ResGetFlags res = ((ReqGetFlags)req).Response;
                if (res.success == 1)
                {
                    appendtagline = res.appendtagline == 1;
                }
            }
        }

        private void PushNotificationFinished(Request req)
        {

            if (req.Cancelled)
                return;
            if (req.Success)
            {
                ResPush respush = ((ReqPushNotification)req).Response;
            }
        }


        public bool BeginPushNotification(string Message,string strAction)
        {
            ReqPushNotification reqPush = new ReqPushNotification();

            reqPush.frompdeviceid = pdeviceid;
            reqPush.topdeviceid = device.pdeviceid;
            reqPush.message = Message;
            reqPush.action = strAction;
            
            reqPush.RFinished = PushNotificationFinished;

            reqPush.BeginSend();
            return true;
        }
    }
}
