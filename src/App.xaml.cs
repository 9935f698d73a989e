/*
 * Runs the WPF program as a single instance and drives its start-up. Main starts it only when no
 * other instance holds Unique, and later launches reach the running one through
 * SignalExternalCommandLineArgs. The constructor registers file types, builds the main window and
 * starts a login. LoginFinished then chains to GetPairFinished, which opens pairing or fetches the
 * mobile device, then opens command-line files once through ProcessFiles. Activated and
 * Deactivated share a 250 ms timer that hides a logged-in user's main window after focus is lost.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Shell;
using System.Linq;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Net;
using Synetra.Properties;
using System.Windows.Resources;
using System.Net.NetworkInformation;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App: System.Windows.Application, ISingleInstanceApp
    {
        #region members
        
        /// <summary>
        /// Serves as the single-instance identifier in Main and as the class name that the .hfcl
        /// and .hfsm registry keys point to.
        /// </summary>
        private const string Unique = "HappyFingers";

        /// <summary>
        /// Cleared only by a debounce tick, so losing and regaining focus within 250 ms never
        /// clears it.
        /// </summary>
        public bool isActive;
        public bool startup;
        public DateTime dtDeactivated;
        public HappyFingersUser User;
        /// <summary>
        /// Started on deactivation and stopped on activation; only a tick acts on a lost focus.
        /// </summary>
        private DispatcherTimer debounce;
        private bool started;
        public FixedModem fixedModem;
        public List<string> files;
        /// <summary>
        /// Start time of the last login, used to limit activation logins to one per five seconds.
        /// </summary>
        private DateTime lastLoggedIn;
        public Uri proxy;
        #endregion

        #region events

        /// <summary>
        /// Fires once per deactivation that lasted 250 ms. Stopping the timer prevents repeat
        /// ticks, and a logged-in user's main window is hidden. A balloon tip then shows whenever
        /// the window is not visible, since isActive was just cleared.
        /// </summary>
        private void debounce_Tick(object sender, EventArgs e)
        {
            debounce.Stop();
            isActive = false;
            dtDeactivated = DateTime.Now;

            if (User.loggedin)
            {
                WindowHandler.winMain.Hide();
            }

            if (WindowHandler.winMain.Visibility != Visibility.Visible && !isActive)
            {
                WindowHandler.winMain.DisplayBalloonTip();
            }
        }

        /// <summary>
        /// Writes a crash log named crash- plus a yyMMddHHmmss timestamp under the roaming
        /// application data folder, offers to mail the same details, then exits with code 1. The
        /// finally block makes the exit happen even if logging or the message box throws.
        /// </summary>
        private static void ExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            DateTime dt = DateTime.Now;
            try
            {
                string cperrorlogloc = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\HappyFingers\\";
                cperrorlogloc += "crash-" + dt.ToString("yyMMddHHmmss") + ".log";

                StreamWriter sw = new StreamWriter(cperrorlogloc);
                Exception ex = (Exception)args.ExceptionObject;
                string email = @"Unknown email";
                // Guarded because App or User may not exist yet, such as during the constructor;
                // the placeholder is logged instead.
                try
                {
                    email = (Current as App).User.m_email;
                }
                catch (Exception)
                {
                }

                sw.WriteLine(email);
                sw.WriteLine(OSVersion.getFullOSInfo());
                sw.WriteLine(ex.Message + ex.StackTrace);
                sw.Close();

                if (MessageBox.Show(Synetra.Properties.Resources.ErrorOccurred + cperrorlogloc + "\n\n" + Synetra.Properties.Resources.EmailDeveloper, "Fatal Error", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    try
                    {
                        SmtpClientEx client = new SmtpClientEx("service.example", 25);
                        client.LocalHostName = "service.example";
                        client.EnableSsl = false;
                        client.Send("bugreport@service.example", "bugreport@service.example", "crash report", email + "\n" + OSVersion.getFullOSInfo() + "\n" + ex.Message + "\n" + ex.StackTrace); //for now ignore errors
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            finally
            {
                Environment.Exit(1);
            }
        }
                
        #endregion

        #region methods
        /// <summary>
        /// Starts a login that reports to LoginFinished, plus a mobile-device request.
        /// </summary>
        public void AppLogin()
        {
            User.BeginLogin(new WorkFinished(LoginFinished));
            User.BeginGetMobileDevice();
        }

        //window activation trigger has a memory leak, so make sure we only ever login when we need to
        private void Application_Activated(object sender, EventArgs e)
        {
            // Cancels a pending hide from a deactivation less than 250 ms ago.
            debounce.Stop();
            isActive = true;
            // Example: 3 s after the last login nothing starts; at 6 s a login starts and the time
            // resets. The constructor sets lastLoggedIn, so an activation right after start-up
            // does not start a second login.
            if ((DateTime.Now - lastLoggedIn).TotalSeconds > 5)
            {
                lastLoggedIn = DateTime.Now;
                AppLogin();
            }
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
            debounce.Start();
        }

        [STAThread]
        public static void Main()
        {
            // A second launch gets false here and exits without creating an App.
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                var application = new App();
                
                application.InitializeComponent();
                application.Run();
                
                // Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }

        /// <summary>
        /// Element 0 is the program path and -startup is dropped; the remaining arguments replace
        /// files. The main window is focused, with its input faded in when only the path was
        /// passed, and then the files are opened.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            files.Clear();
            foreach (string item in args.Skip(1))
            {
                if (item != "-startup")
                {
                    files.Add(item);
                }
            }
            WindowHandler.winMain.ShowAndFocus();
            WindowHandler.winMain.Activate();
            if (args.Count == 1)
            {
                WindowHandler.winMain.fadeInput();
            }
            ProcessFiles();
            return true;
        }

        public void LoginRetry()
        {
            User.BeginLogin(new WorkFinished(LoginFinished));
        }

        /// <summary>
        /// Order matters here: the crash handler is hooked before the windows and user exist, and
        /// the saved device id is put into User before the first login.
        /// </summary>
        private App()
        {
            // Built only to read the system proxy for the service host; it is never sent.
            WebRequest r = WebRequest.Create("http://www.service.example/hfbe3/getDevice.php");
            r.ContentType = "application/x-www-form-urlencoded";
            r.Method = "POST";
            proxy = r.Proxy.GetProxy(new Uri("http://www.service.example"));

            foreach (string item in Environment.GetCommandLineArgs().Skip(1))
            {
                if (item == "-startup")
                {
                    startup = true;
                }
            }
            lastLoggedIn = DateTime.Now;
            CreateFileAssociations();
            files = new List<string>();
            // Setting 50 hours back makes the 23-hour check on lastpwarning pass on this run's
            // first login.
            Settings.Default.lastdwarning = DateTime.Now - TimeSpan.FromHours(50);
            Settings.Default.lastpwarning = DateTime.Now - TimeSpan.FromHours(50);
            Settings.Default.Save();
            fixedModem = new FixedModem();
            debounce = new DispatcherTimer();
            debounce.Interval = TimeSpan.FromMilliseconds(250);
            debounce.Tick += new EventHandler(debounce_Tick);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(ExceptionHandler);
            User = new HappyFingersUser();
            WindowHandler.winMain = new MainWindow();
            WindowHandler.winMain.tbInput.Focus();
            Database.ForceExists();
            WindowHandler.winMain.Show();
            User.pdeviceid = Settings.Default.pdeviceid;
            User.BeginLogin(new WorkFinished(LoginFinished));
        }

        /// <summary>
        /// Runs on the UI dispatcher. After a successful login it saves the device id. A required
        /// update marks the main window closed, hides it and shows the update window, then returns
        /// before any pairing lookup. An available update shows its window at most once per 23
        /// hours.
        /// </summary>
        private void LoginFinished()
        {
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (User.loggedin)
                {
                    Settings.Default.pdeviceid = User.pdeviceid;
                    Settings.Default.Save();
                    if (User.updateRequired)
                    {
                         WindowHandler.winMain.IsClosed = true;
                         WindowHandler.winMain.Hide();
                         WindowHandler.winPCUpdateRequired.Show();
                        return;
                    }
                    if (User.updateAvailable)
                    {
                        // Example: if the last warning was 10 hours ago, nothing shows; if it was
                        // 24 hours ago, the window shows and the time resets.
                        if ((DateTime.Now - Settings.Default.lastpwarning).TotalHours > 23)
                        {
                            Settings.Default.lastpwarning = DateTime.Now;
                            Settings.Default.Save();
                            WindowHandler.winPCUpdateAvailable.Show();
                        }
                    }
                    User.BeginGetPair(new WorkFinished(GetPairFinished));
                }
            }));
        }

        /// <summary>
        /// With no paired device it opens the pairing window; otherwise it uses the first paired
        /// device's id and requests the mobile device. It then re-reads the command line and
        /// appends each argument except -startup to files. Only on its first call does it open
        /// them, and only if this was not a -startup launch and a device is paired.
        /// </summary>
        private void GetPairFinished()
        {
            if (User.pairedDevices.Count == 0)
            {
                User.setDevice();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    WindowHandler.winPair.Show();
                }));
            }
            else
            {
                User.device.pdeviceid = User.pairedDevices[0].pdeviceid;
                User.setDevice();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                     User.BeginGetMobileDevice();
                }));
            }
            startup = false;

            foreach (string item in Environment.GetCommandLineArgs().Skip(1))
            {
                if (item == "-startup")
                {
                    startup = true;
                }
                else
                {
                    files.Add(item);
                }
            }
            
            if (!started)
            {
                started = true;
                if (!startup && (User.pairedDevices.Count > 0))
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        ProcessFiles();
                    }));
                }
            }
        }

        /// <summary>
        /// Opens each path in the SMS window: .hfcl through OpenFile, .hfsm through
        /// OpenMessageFile, and any other extension through OpenMessageFile when defaultToMessage
        /// is true, else OpenFile. A file that fails is skipped without stopping the rest, and
        /// files is not cleared.
        /// </summary>
        public void ProcessFiles(bool defaultToMessage = false)
        {
            foreach (string item in files)
            {
                try
                {
                    // Extensions are compared in lower case, so ".HFCL" opens as a recipient list.
                    string extension = Path.GetExtension(item).ToLowerInvariant();
                    if (extension == ".hfcl")
                    {
                        WindowHandler.winSMS.OpenFile(item);
                        WindowHandler.winSMS.Show();
                        WindowHandler.winSMS.Activate();
                    }
                    else if (extension == ".hfsm")
                    {
                        WindowHandler.winSMS.OpenMessageFile(item);
                        WindowHandler.winSMS.Show();
                        WindowHandler.winSMS.Activate();
                    }
                    else if (defaultToMessage)
                    {
                        WindowHandler.winSMS.OpenMessageFile(item);
                        WindowHandler.winSMS.Show();
                        WindowHandler.winSMS.Activate();
                    }
                    else
                    {
                        WindowHandler.winSMS.OpenFile(item);
                        WindowHandler.winSMS.Show();
                        WindowHandler.winSMS.Activate();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Registers per-user file types under HKEY_CURRENT_USER. Extension keys are written only
        /// when missing, which keeps an existing association. The open command and icon are
        /// rewritten on each run so they follow the executable's current path. Registry errors are
        /// ignored.
        /// </summary>
        private void CreateFileAssociations()
        {
            try
            {
                RegistryKey k;

                RegistryKey hfcl = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\.hfcl", false);
                RegistryKey hfsm = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes\.hfsm", false);
                string appLocation = Process.GetCurrentProcess().MainModule.FileName;
                if (hfcl == null)
                {
                    k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes\.hfcl");
                    k.SetValue("", Unique);
                }
                if (hfsm == null)
                {
                    k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes\.hfsm");
                    k.SetValue("", Unique);
                }
                k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes\HappyFingers\Shell\Open\Command");
                // The program's path and %1 are quoted so paths with spaces stay one argument each.
                k.SetValue("", "\"" + appLocation + "\" \"%1\"");
                k = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes\HappyFingers\DefaultIcon");
                k.SetValue("", appLocation);
            }
            catch (Exception)
            {
            }
        } 
        #endregion
    }
}
