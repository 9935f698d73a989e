/*
 * Runs the pairing flow for a passkey entered in the pairing window. Pair saves the current page
 * and shows a progress page. It then asks the server which phone owns the passkey.
 * GetMobileDeviceFinished applies the same update checks as the user's device lookup, copies the
 * phone's details into the user's device and starts the device-side pairing. PairingFinished then
 * reloads the paired list, and GetPairFinished makes the new phone the default and offers a
 * phone-book sync. Any refusal, failure or cancel along the way navigates back to the saved page,
 * usually with a message.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for PairWindow.xaml
    /// </summary>
    public partial class PairWindow : Window
    {
        /// <summary>
        /// Set by Window_Closed.
        /// </summary>
        public bool IsClosed=false;
        /// <summary>
        /// The page shown before pairing started; every failure or cancel path navigates back to
        /// it.
        /// </summary>
        private Uri source;

        HappyFingersUser User;
        string currentPasskey;
        /// <summary>
        /// The passkey lookup sent by Pair; Cancel relies on it, so Pair must have run first.
        /// </summary>
        ReqMobileDevice currentRequest;
        public PairWindow()
        {
            InitializeComponent();
            // Shares the application's single user, so pairing results land in the same device and
            // pairedDevices the rest of the app reads.
            User = (Application.Current as App).User;
        }

        public void Pair(string passkey)
        {
            // Saved before navigating away so the flow can return here.
            source=WindowHandler.winPair.windowpage.NavigationService.CurrentSource;
            WindowHandler.winPair.windowpage.NavigationService.Navigate(new Synetra.Windows.PairingProgress());
            currentPasskey = passkey;
            // send unpaired mobile_device verification
            currentRequest = new ReqMobileDevice();
            // The request carries the passkey rather than a device id, so the server identifies
            // the phone from it.
            currentRequest.passkey = passkey;
            currentRequest.FromVersion = System.Windows.Forms.Application.ProductVersion;
            currentRequest.RFinished = GetMobileDeviceFinished;
            currentRequest.BeginSend();
        }

        public void GetMobileDeviceFinished(Request req)
        {
            // A cancelled lookup returns to the page saved in Pair.
            if (req.Cancelled)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => WindowHandler.winPair.windowpage.NavigationService.Navigate(source)));
                return;
            }
            if (req.Success)
            {
                ResMobileDevice Response = ((ReqMobileDevice)req).Response;
                if (Response.success == 1)
                {
                    User.device.RequiresUpdate = false;
                    // An update-required phone ends the flow here without pairing.
                    if (Response.updateRequired == 1)
                    {
                        User.device.RequiresUpdate = true;                        
                        (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                          new Action(
                          delegate()
                          {
                              WindowHandler.winPair.windowpage.NavigationService.Navigate(source);
                          }
                        ));

                        (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,new Action(() => WindowHandler.winDeviceUpdateRequired.Show()));
                        return;
                                              
                    }
                    else if (Response.compatible != 1)
                    {
                        if (Response.updateAvailable == 1)
                        {
                            User.device.RequiresUpdate = true;
                            (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                            new Action(
                            delegate()
                            {
                                WindowHandler.winPair.windowpage.NavigationService.Navigate(source);
                            }
                            ));
                            (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => WindowHandler.winDeviceUpdateRequired.Show()));
                            return;
                        }

                        (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                        delegate()
                        {
                            WindowHandler.winMain.IsClosed = true;
                            WindowHandler.winMain.Hide();
                            WindowHandler.winPCUpdateRequired.Show();
                        }
                        ));

                        return;
                    }
                    else if (Response.updateAvailable == 1)
                    {
                        (Application.Current as App).Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new Action(
                        delegate()
                        {
                            if (DateTime.Now - Synetra.Properties.Settings.Default.lastdwarning > new TimeSpan(23, 0, 0))
                            {
                                Synetra.Properties.Settings.Default.lastdwarning = DateTime.Now;
                                Synetra.Properties.Settings.Default.Save();
                                WindowHandler.winDeviceUpdateAvailable.Show();
                            }
                        }
                        ));
                    }
                    User.device.IP = Response.ip;
                    User.device.Exists = true;
                    User.device.Name = Response.name;
                    User.device.Pro = Response.pro == 1;
                    // The phone id comes from this passkey response; GetPairFinished later saves
                    // it as the default.
                    User.device.pdeviceid = Response.pdeviceid;
                    User.device.wifi = Response.wifi == 1;
                    User.device.PairingFinished = PairingFinished;
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(
                    delegate()
                    {
                        // The passkey is passed on so the phone-side pairing can use it; its
                        // result arrives in PairingFinished.
                        User.device.BeginPair(currentPasskey, PairingFinished);
                    }
                    ));

                }
                else
                {
                    // The server refused the passkey: the phone is marked missing and the server's
                    // localmessage is shown.
                    User.device.IP = "";
                    User.device.Exists = false;
                    User.device.Name = "";
                    User.device.Pro = false;
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(
                    delegate()
                    {
                        WindowHandler.winPair.windowpage.NavigationService.Navigate(source);
                        MessageBox.Show(String.Format(Synetra.Resources.PairWindowStrings.UnableToPair, Response.localmessage),Synetra.Resources.PairWindowStrings.UnableToPairTitle);
                    }
                    ));
                }
            }
            else
            {
                // The lookup itself failed, e.g. no network: back to the page saved in Pair, saying why.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(
                delegate()
                {
                    WindowHandler.winPair.windowpage.NavigationService.Navigate(source);
                    MessageBox.Show(String.Format(Synetra.Resources.PairWindowStrings.UnableToPair, req.ThreadException.Message), Synetra.Resources.PairWindowStrings.UnableToPairTitle);
                }
                ));
            }
        }

        /// <summary>
        /// Cancels the phone lookup started in Pair, and the device's request when one is in flight.
        /// </summary>
        public void Cancel()
        {
            currentRequest.Cancel();
            // Only a device request in progress is cancelled; otherwise the device is left alone.
            if (User.device.Busy)
            {
                User.device.currentRequest.Cancel();
            }
        }
        
        private void PairingFinished(DeviceRequest Request)
        {
            if (Request.Cancelled)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(
                    delegate()
                    {
                        WindowHandler.winPair.windowpage.NavigationService.Navigate(source);
                    }
                    ));
                return;
            }
            if (Request.Success)
            {
                if (Request.resp.success == 1)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                        new Action(
                        delegate()
                        {
                           // After a successful pairing the paired list is fetched again; its
                           // completion calls GetPairFinished.
                           User.BeginGetPair(GetPairFinished);
                        }
                        ));
                    return;
                }
                else
                    MessageBox.Show(String.Format(Synetra.Resources.PairWindowStrings.UnableToPair, Request.resp.failDesc), Synetra.Resources.PairWindowStrings.UnableToPairTitle);
            }
            else
            {
                if (Request.ThreadException != null)
                {
                    MessageBox.Show(Properties.Resources.DeviceCommFailure + Request.ThreadException.Message);
                }
                else
                {
                    MessageBox.Show(Properties.Resources.UnknownCommFailure);
                }
                
            }
            // Reached after every failed pairing outcome, after the message has been shown.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => WindowHandler.winPair.windowpage.NavigationService.Navigate(source)));            

        }

        private void GetPairFinished()
        {
            if (User.pairedDevices.Count>0)
            {
                // Saving the new phone's id first lets setDevice pick it when the list holds more
                // than one device.
                Synetra.Properties.Settings.Default.defaultpdeviceid = User.device.pdeviceid;
                Synetra.Properties.Settings.Default.Save();
                User.setDevice();
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                    new Action(
                    delegate()
                    {
                        MessageBoxResult Resp=MessageBox.Show(String.Format(Synetra.Resources.PairWindowStrings.SuccessPair, User.device.Name),Synetra.Resources.PairWindowStrings.SuccessPairTitle, MessageBoxButton.YesNo,MessageBoxImage.Question);
                        // Answering Yes starts a phone-book sync with the "hash" argument. Either
                        // answer closes the pairing window and brings the main window forward.
                        if (Resp == MessageBoxResult.Yes)
                        {
                            (Application.Current as App).User.device.SyncPhoneBook("hash");
                        }
                        WindowHandler.winPair.Close();
                        WindowHandler.winMain.ShowAndFocus();
                    }
                    ));
            }
        }

      

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Top = SystemParameters.PrimaryScreenHeight / 2 - this.ActualHeight / 2;
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.ActualWidth / 2;

        }

        private void Window_Initialized(object sender, EventArgs e)
        {

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
