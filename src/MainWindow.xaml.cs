/*
 * Code-behind for the main input bar: a single text box drives contact search, while buttons, menu
 * items and keyboard accelerators dispatch to the paired device (dial, clipboard, phone-book
 * sync), to the fixed modem and to sibling windows reached through WindowHandler. Text typed into
 * tbInput flows through tbInput_TextChanged to the contact list's search, and dialing, fixed
 * dialing and adding a contact all read that same box, first pulling in any selected number
 * through SelectItem. Window state and visibility changes keep the tray icon, taskbar presence and
 * the contact windows in step. The dragged position of the bar is clamped to the work area and
 * saved in Settings, so that Window_Loaded can restore it. Context menu placement depends on
 * TrayClicked, which a tray right-press sets and which is cleared when the menu next opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Threading;
using Synetra.Properties;
using Synetra.Resources;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Taken from the App in the constructor; every device action in this window (dial,
        /// clipboard, sync, pairing) goes through User.device.
        /// </summary>
        public HappyFingersUser User;
        public System.Windows.Forms.NotifyIcon targetNotifyIcon;
        /// <summary>
        /// Set to true in Window_Closed_1 just before the process exits.
        /// </summary>
        public bool IsClosed;

        public string LastMessage;
        public List<cSMSRecipient> LastRecipients;

        /// <summary>
        /// Holds the label clause that UpdateFilter builds; it is empty when the mobile-only
        /// setting is off.
        /// </summary>
        public string FilterText;

        public MainWindow()
        {
            IsClosed = false;
            TrayClicked = false;
            InitializeComponent();
            // When the app was not launched as a startup run, the window is forced to Normal;
            // during a startup run the state set in XAML is kept.
            if (!(App.Current as App).startup)
            {
                this.WindowState = WindowState.Normal;
            }
            User = (App.Current as App).User;
            // Subscribes to busy-state changes from the device; the handler below does nothing at
            // present.
            User.device.BusyChanged += DeviceBusyChanged;
            LastRecipients = new List<cSMSRecipient>();
        }

        #region Event Handlers

        /// <summary>
        /// Set by a right-press on the tray icon so that btnMenu_Checked leaves the menu's existing
        /// placement target and offsets alone; it is cleared each time that handler opens the menu.
        /// </summary>
        private bool TrayClicked;

        private void btnGetClipboard_Click(object sender, RoutedEventArgs e)
        {
            this.GetClipboard();
        }

        public void GetClipboard()
        {
            this.User.device.BeginGetClipboard();
        }

        private void btnSetClipboard_Click(object sender, RoutedEventArgs e)
        {
            SetClipboard();
        }

        private void DeviceBusyChanged(object sender, BoolChangedArgs e)
        {
        }

        private void SetClipboard()
        {
            ClipItem clipItem = new ClipItem();
            // The image check comes first, so a clipboard that holds both an image and text goes
            // to the camera roll, not to the device clipboard.
            if (Clipboard.ContainsImage())
            {
                clipItem.Image = Clipboard.GetImage();
                // Freezing makes the bitmap read-only and usable from threads other than the UI
                // thread.
                clipItem.Image.Freeze();
                User.device.SaveToCameraRoll(clipItem);
            }
            else if (Clipboard.ContainsText())
            {
                clipItem.String = Clipboard.GetText();
                User.device.BeginSetClipboard(clipItem);
            }
            else
            {
                MessageBox.Show(ClipWindowStrings.NoClipboardText, ClipWindowStrings.NoClipboardCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public void DisplayBalloonTip()
        {
            if (Settings.Default.displayballoon)
            {
                FancyBalloon fb = new FancyBalloon();
                // The custom balloon slides in and closes on its own after 2500 milliseconds.
                this.MyNotifyIcon.ShowCustomBalloon(fb, PopupAnimation.Slide, 2500);
            }
        }

        //      *************************************************************************************
        //      FUNCTION				:   ShowAndFocus
        //      DESCRIPTION			    :   Brings window to front and focuses.
        //      PARAMETERS				:	none
        //      RETURNS					:	None
        //      *************************************************************************************

        public void ShowAndFocus()
        {
            // Nothing happens while no user is logged in, so every caller depends on User.loggedin
            // for the window to come back.
            if (User.loggedin)
            {
                this.Show();
                this.MyNotifyIcon.CloseBalloon();
                this.WindowState = System.Windows.WindowState.Normal;
                // Setting Topmost on and then off again raises the window above others without
                // leaving it pinned on top.
                this.Topmost = true;
                this.Topmost = false;
                this.Activate();
                tbInput.Focus();
                tbInput.SelectAll();
            }
        }

        private void tbInput_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void Menu_Open(object sender, RoutedEventArgs e)
        {
            this.ShowAndFocus();
        }

        //      *************************************************************************************
        //      FUNCTION				:   Menu_Sync
        //      DESCRIPTION			    :   Syncs contacts with device.
        //      PARAMETERS				:	none
        //      RETURNS					:	None
        //      *************************************************************************************

        private void Menu_Sync(object sender, RoutedEventArgs e)
        {
            this.User.device.SyncPhoneBook("hash");
        }

        //      *************************************************************************************
        //      FUNCTION				:   Menu_Close
        //      DESCRIPTION			    :   Closes application.
        //      PARAMETERS				:	none
        //      RETURNS					:	None
        //      *************************************************************************************

        private void Menu_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
            this.MyNotifyIcon.Dispose();
            // Exit ends the whole process with code 0, including any other open windows, once the
            // window is closed and the tray icon is removed.
            System.Environment.Exit(0);
        }

        //      *************************************************************************************
        //      FUNCTION				:   Window_PreviewKeyDown
        //      DESCRIPTION			    :   Handles all permutations of accelerator keys.
        //      PARAMETERS				:	none
        //      RETURNS					:	None
        //      *************************************************************************************

        public void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // These checks do not use else, so one key press is tested against every branch. The
            // exact-equality tests keep plain Ctrl shortcuts apart from Ctrl+Shift ones: Ctrl+S
            // fails the Shift branch, and Ctrl+Shift+S fails the Modifiers == Control branch.
            if (e.Key == Key.Escape)
            {
                EscapeHandler();
            }
            if (e.Key == Key.F1)
            {
                showHelp();
            }

            // Dial
            if ((e.Key == Key.D) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                DialPhone();
                e.Handled = true;
            }

            // New Contact
            if ((e.Key == Key.N) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                AddContact();
                e.Handled = true;
            }

            // Contacts list
            if ((e.Key == Key.D1) || (e.Key == Key.NumPad1))
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    ToggleContacts();
                    e.Handled = true;
                }
            }
            // Set clipboard
            if ((e.Key == Key.S) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                SetClipboard();
                e.Handled = true;
            }

            // Get clipboard
            if ((e.Key == Key.S) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                GetClipboard();
                e.Handled = true;
            }

            // Sync contacts
            if ((e.Key == Key.R) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                User.device.SyncPhoneBook("hash");
                e.Handled = true;
            }

            // Fixed phone dial
            if ((e.Key == Key.D) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                FixedDial();
                e.Handled = true;
            }

            // Email phone
            if ((e.Key == Key.E) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                WindowHandler.winContactList.EmailPhoneSelected();
                e.Handled = true;
            }

            // SMS phone
            if ((e.Key == Key.T) && (Keyboard.Modifiers == ModifierKeys.Control))
            {
                WindowHandler.winContactList.SMSSelected();
                e.Handled = true;
            }

            // Email desktop
            if ((e.Key == Key.E) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                WindowHandler.winContactList.EmailSelected();
                e.Handled = true;
            }

            // Menu
            if (Keyboard.Modifiers == ModifierKeys.Alt)
            {
                btnMenu.IsChecked = true;
                if (btnMenu.IsChecked == true)
                {
                    cmmain.PlacementTarget = btnMenu;
                    cmmain.IsOpen = false;
                    cmmain.HorizontalOffset = 0;
                    cmmain.VerticalOffset = 0;
                    cmmain.Placement = PlacementMode.Bottom;
                    cmmain.IsOpen = true;
                }
                e.Handled = true;
            }

        }

        /// <summary>
        /// Escape works in two stages: the first press clears the input and hides the contact list
        /// whenever there is text, or when the full list is shown (SearchTerm "%"); a further press
        /// minimizes the bar.
        /// </summary>
        public void EscapeHandler()
        {
            if (tbInput.Text.Length > 0 || WindowHandler.winContactList.SearchTerm == "%")
            {
                tbInput.Text = "";
                WindowHandler.winContactList.SearchTerm = "";
                WindowHandler.winContactList.Hide();
            }
            else
                this.WindowState = System.Windows.WindowState.Minimized;
        }

        //      *************************************************************************************
        //      FUNCTION				:   SearchContacts
        //      DESCRIPTION			    :   Handles search logic for contacts.
        //      PARAMETERS				:	searchterm, the search prefix to use.
        //      RETURNS					:	None
        //      *************************************************************************************

        private void SearchContacts(string searchterm)
        {
            WindowHandler.winContactList.ContactSearch(searchterm);
        }

        private void btnEmail_Click(object sender, RoutedEventArgs e)
        {
            WindowHandler.winContactList.EmailSelected();
        }

        //      *************************************************************************************
        //      FUNCTION				:   ComposeEmail
        //      DESCRIPTION			    :   Uses the default system composer to send an email.
        //      PARAMETERS				:	recip, string containing email address.
        //      RETURNS					:	None
        //      *************************************************************************************
        #region Email
        public void ComposeEmail(string recip)
        {
            try
            {
                // The mailto: address is passed to the shell, so the default mail handler composes
                // the message.
                System.Diagnostics.Process.Start("mailto:" + recip);
            }
            catch (System.ComponentModel.Win32Exception w)
            {
                // Only this error code produces the no-email-client message; a Win32Exception with
                // any other code is caught and dropped without a message.
                if (w.ErrorCode == -2147467259)
                {
                    MessageBox.Show(MainWindowStrings.NoEmailClient, MainWindowStrings.NoEmailClientTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }
        #endregion Email
        private void Menu_Login(object sender, RoutedEventArgs e)
        {
            WindowHandler.winPair.Show();
        }

        private void Menu_Settings(object sender, RoutedEventArgs e)
        {
            SettingsWindow sw = new SettingsWindow();
            sw.Show();
        }

        private void btnDial_Click(object sender, RoutedEventArgs e)
        {
            DialPhone();
        }

        private void DialPhone()
        {
            // Any highlighted number is copied into tbInput first, so the dial uses that number
            // rather than the typed search text when the numbers window is open.
            SelectItem();
            this.User.device.BeginDial(tbInput.Text);
        }

        private void btnText_Click(object sender, RoutedEventArgs e)
        {
            WindowHandler.winContactList.SMSSelected();
        }

        public void ShowText()
        {
            WindowHandler.winSMS.Show();
            WindowHandler.winSMS.Activate();
        }

        public void ShowEmail()
        {
            WindowHandler.winEmail.Show();
            WindowHandler.winEmail.Activate();
        }

        private void tbInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The placeholder and the clear button swap visibility depending on whether the box
            // holds text.
            if (tbInput.Text.Length != 0)
            {
                lblPlaceholder.Visibility = System.Windows.Visibility.Hidden;
                btnClear.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                lblPlaceholder.Visibility = System.Windows.Visibility.Visible;
                btnClear.Visibility = System.Windows.Visibility.Hidden;
            }
            // Replace all newlines with commas
            tbInput.Text = tbInput.Text.Replace("\r\n", ",");
            tbInput.Text = tbInput.Text.Replace('\n', ',');
            SearchContacts(tbInput.Text);
        }

        public void fadeInput()
        {
            // The storyboard comes from the window's resources and runs with this window as its
            // target scope.
            Storyboard sb = (Storyboard)this.FindResource("sbFade");
            sb.Begin(this);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // While the bar is hidden the tray icon is the way back to it.
            if (!IsVisible)
                MyNotifyIcon.Visibility = System.Windows.Visibility.Visible;
            else if (WindowState == System.Windows.WindowState.Normal)
                MyNotifyIcon.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Returns false when the numbers window is hidden or when reading its selection throws
        /// IndexOutOfRangeException. Setting tbInput.Text here also starts a new contact search
        /// through tbInput_TextChanged.
        /// </summary>
        private bool SelectItem()
        {
            bool success = false;
            if (WindowHandler.winContactNumbers.IsVisible)
            {
                try
                {
                    tbInput.Text = WindowHandler.winContactNumbers.SelectedItem;
                    // The caret is moved to the end so that further typing adds to the copied
                    // number.
                    WindowHandler.winMain.tbInput.CaretIndex = WindowHandler.winMain.tbInput.Text.Length;
                    success = true;
                }
                catch (IndexOutOfRangeException)
                {
                    success = false;
                }
            }
            return success;
        }

        private void tbInput_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This is a Preview handler, so setting Handled stops the TextBox from acting on these
            // keys itself: the caret does not move and Enter inserts nothing.
            // Window_PreviewKeyDown sees each key before this handler does.
            switch (e.Key)
            {
                case Key.Down:
                    WindowHandler.winContactList.nextContact();
                    e.Handled = true;
                    break;
                case Key.Up:
                    WindowHandler.winContactList.previousContact();
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    WindowHandler.winContactNumbers.nextNumber();
                    e.Handled = true;
                    break;
                case Key.PageUp:
                    WindowHandler.winContactNumbers.previousNumber();
                    e.Handled = true;
                    break;
                case Key.Enter:
                    e.Handled = true;
                    WindowHandler.winContactList.ActionSelected();
                    break;
            }
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {

            // When no user is logged in, a Yes to the failed-connection prompt starts a new login
            // through the App; otherwise the bar is brought forward.
            if (!User.loggedin)
            {
                if (MessageBox.Show(Synetra.Properties.Resources.FailedToConnect, Synetra.Properties.Resources.FailedToConnectTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    (App.Current as App).LoginRetry();
                }
            }
            else
            {
                this.ShowAndFocus();
            }

        }

        private void MyNotifyIcon_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // The state is restored here, ahead of ShowAndFocus, so the window comes back from
            // minimized even when ShowAndFocus does nothing because no user is logged in.
            this.WindowState = System.Windows.WindowState.Normal;
            this.ShowAndFocus();
            e.Handled = true;
        }

        private void btnFixedDial_Click(object sender, RoutedEventArgs e)
        {
            FixedDial();
        }

        private void FixedDial()
        {
            // When the dial window is already showing, it is brought forward and no second dial is
            // started on the fixed modem.
            SelectItem();
            // Do nothing if dialing
            if (WindowHandler.winDial.IsVisible)
                WindowHandler.winDial.Activate();
            else
                (App.Current as App).fixedModem.dial(tbInput.Text);
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            tbInput.Clear();
            tbInput.Focus();
        }

        private void Window_Closed_1(object sender, EventArgs e)
        {
            // The contact order is saved before the flag is set and the process exits through
            // Environment.Exit.
            WindowHandler.winContactList.SaveOrder();
            IsClosed = true;
            this.Close();
            this.MyNotifyIcon.Dispose();
            System.Environment.Exit(0);
        }

        private void btnTransferContacts_Click(object sender, RoutedEventArgs e)
        {
            User.device.SyncPhoneBook("hash");
        }

        private void cmmain_Opened(object sender, RoutedEventArgs e)
        {

            // The paired item is enabled once a user is logged in; this handler never disables it
            // again.
            if (User.loggedin)
            {
                WindowHandler.winMain.miPaired.IsEnabled = true;
            }
            btnMenu.IsChecked = true;
            cmmain.PlacementTarget = null;
            cmmain.Placement = PlacementMode.Bottom;
        }

        private void btnContacts_Click(object sender, RoutedEventArgs e)
        {
            ToggleContacts();
        }

        /// <summary>
        /// The first toggle lists every contact by searching "%"; a second toggle searches "". If
        /// the box held text, clearing it runs a search for the empty text through
        /// tbInput_TextChanged before SearchTerm is read.
        /// </summary>
        private void ToggleContacts()
        {
            tbInput.Text = "";
            if (WindowHandler.winContactList.SearchTerm == "%")
                SearchContacts("");
            else
            {
                SearchContacts("%");
                tbInput.Focus();
            }
        }

        private void miHelp_Click(object sender, RoutedEventArgs e)
        {
            showHelp();
        }

        private void showHelp()
        {
            // The help page opens by handing an address, built from a fixed site prefix plus the
            // PCHelp resource, to the default handler.
            System.Diagnostics.Process.Start("http://www.appsite.example" + Synetra.Properties.Resources.PCHelp);
        }

        private void btnEmailPhone_Click(object sender, RoutedEventArgs e)
        {
            WindowHandler.winContactList.EmailPhoneSelected();
        }

        private void StackPanel_Initialized(object sender, EventArgs e)
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            miDisplayMobile.IsChecked = Synetra.Properties.Settings.Default.mobileonly;

            // During a startup run with minimize-to-tray on, the bar stays off the taskbar;
            // Window_Initialized has already made the tray icon visible for the same case.
            if (Settings.Default.minimizeToTray && (App.Current as App).startup)
            {
                ShowInTaskbar = false;
            }
            UpdateFilter();

            // If top and left are unset, default position
            if (Settings.Default.Left == -1)
            {
                this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width - 80;
                this.Top = System.Windows.SystemParameters.WorkArea.Height - this.Height - 4;
            }
            else // Set window position using settings
            {
                this.Left = Settings.Default.Left;
                this.Top = Settings.Default.Top;
            }

        }

        public void UpdateFilter()
        {
            FilterText = "";
            // The two quoted labels are joined with commas and the trailing comma is cut off, so
            // the text "'A','B'," becomes "'A','B'" and fills the {0} in the in-list.
            if (Synetra.Properties.Settings.Default.mobileonly)
            {
                FilterText = "(contactnumber.label in ({0})) ";
                string formatted = "";
                List<string> lbls = new List<string>();
                lbls.Add("'_$!<Mobile>!$_'");
                lbls.Add("'_$!<iPhone>!$_'");
                foreach (string s in lbls)
                {
                    formatted += s + ",";
                }
                formatted = formatted.Substring(0, formatted.Length - 1);
                FilterText = string.Format(FilterText, formatted);
            }
            // The contact list is refreshed so that it picks up the new FilterText.
            WindowHandler.winContactList.Refresh();
        }

        private void lblPlaceholder_MouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        private void tbInput_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void tbInput_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A positive delta moves to the previous contact; a negative delta, and also a delta
            // of 0, moves to the next one.
            if (e.Delta > 0)
            {
                WindowHandler.winContactList.previousContact();
            }
            else
            {
                WindowHandler.winContactList.nextContact();
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // The tray icon is shown only for a startup run with minimize-to-tray on; in every
            // other case the bar is listed on the taskbar.
            if (Settings.Default.minimizeToTray && (App.Current as App).startup)
            {
                MyNotifyIcon.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ShowInTaskbar = true;
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        private void btnMenu_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnMenu_Click(object sender, MouseButtonEventArgs e)
        {

        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                // With minimize-to-tray on, the bar moves from the taskbar to the tray and shows
                // the balloon if that setting allows it. The contact list is hidden on any
                // minimize.
                if (Synetra.Properties.Settings.Default.minimizeToTray)
                {
                    ShowInTaskbar = false;
                    MyNotifyIcon.Visibility = System.Windows.Visibility.Visible;                    
                    WindowHandler.winMain.DisplayBalloonTip();
                }
                WindowHandler.winContactList.Visibility = System.Windows.Visibility.Hidden;
            }
            else if (WindowState == System.Windows.WindowState.Normal)
            {
                MyNotifyIcon.Visibility = System.Windows.Visibility.Hidden;
                ShowInTaskbar = true;
                tbInput.Focus();
                // The contact list reappears only when its table exists and has at least one row,
                // so an empty search result stays hidden.
                if (WindowHandler.winContactList != null && WindowHandler.winContactList.dtContacts != null && WindowHandler.winContactList.dtContacts.Rows.Count > 0)
                {
                    WindowHandler.winContactList.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Each of the three windows gets its Opacity reset to 1 on activation.
            WindowHandler.winContactNumbers.Opacity = 1;
            WindowHandler.winMain.Opacity = 1;
            WindowHandler.winContactList.Opacity = 1;
            if (WindowHandler.winContactList != null && WindowHandler.winContactList.dtContacts != null && WindowHandler.winContactList.dtContacts.Rows.Count > 0 && WindowState == System.Windows.WindowState.Normal)
            {
                WindowHandler.winContactList.Visibility = System.Windows.Visibility.Visible;
                // Raising and then lowering Topmost brings the list, and the numbers window when
                // it has data, back in front of other applications after the bar has been
                // activated.
                WindowHandler.winContactList.Topmost = true;
                WindowHandler.winContactList.Topmost = false;
                if (WindowHandler.winContactNumbers.DataToShow)
                {
                    WindowHandler.winContactNumbers.Visibility = System.Windows.Visibility.Visible;
                    WindowHandler.winContactNumbers.Topmost = true;
                    WindowHandler.winContactNumbers.Topmost = false;
                }
            }
        }

        private void border2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                WindowHandler.winContactList.Hide();
                WindowHandler.winContactNumbers.Hide();
                // The popups are hidden before DragMove, which returns only once the mouse button
                // is released, so the clamping below uses the final position.
                this.DragMove();
                // Top and Left are clamped to the work area: with a work-area height of 1040 and
                // an ActualHeight of 60, a Top of 1010 becomes 980, and a negative Top becomes 0.
                if (this.Top > System.Windows.SystemParameters.WorkArea.Height - ActualHeight)
                {
                    this.Top = System.Windows.SystemParameters.WorkArea.Height - ActualHeight;
                }
                if (this.Top < 0)
                {
                    this.Top = 0;
                }
                if (this.Left > System.Windows.SystemParameters.WorkArea.Width - ActualWidth)
                {
                    this.Left = System.Windows.SystemParameters.WorkArea.Width - ActualWidth;
                }
                if (this.Left < 0)
                {
                    this.Left = 0;
                }
                // The position is saved so that Window_Loaded restores it on the next launch, and
                // Left is no longer the -1 value that means no position is stored.
                Settings.Default.Left = this.Left;
                Settings.Default.Top = this.Top;
                Settings.Default.Save();
                WindowHandler.winContactList.Refresh();
            }
        }

        private void btnMenu_Checked(object sender, RoutedEventArgs e)
        {
            // The menu is closed and reopened so that the new placement takes effect. After a tray
            // right-press, the target and offsets are left as they were, and the flag is cleared
            // for the next open.
            if (btnMenu.IsChecked == true)
            {
                if (!TrayClicked)
                {
                    cmmain.PlacementTarget = btnMenu;
                    cmmain.HorizontalOffset = 0;
                    cmmain.VerticalOffset = 0;
                }
                cmmain.IsOpen = false;
                TrayClicked = false;
                cmmain.Placement = PlacementMode.Bottom;
                cmmain.IsOpen = true;
            }
        }

        private void cmmain_Closed(object sender, RoutedEventArgs e)
        {
            // Unchecking here lets the next check raise btnMenu_Checked again and reopen the menu.
            btnMenu.IsChecked = false;
        }

        private void miRemovePairClick(object sender, RoutedEventArgs e)
        {
            // Removal starts only after a Yes to a confirmation that names the paired device.
            if (MessageBox.Show(string.Format(MainWindowStrings.REMOVEPAIRCONF, User.device.Name), MainWindowStrings.REMOVEPAIRCONFTITLE, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                User.BeginRemovePair();
            }
        }

        private void cmmain_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void MyNotifyIcon_TrayRightMouseUp(object sender, RoutedEventArgs e)
        {
        }
        private void MyNotifyIcon_TrayRightMouseDown(object sender, RoutedEventArgs e)
        {
           // This flag changes how the next menu open in btnMenu_Checked is placed.
           TrayClicked = true;
        }

        private void MyNotifyIcon_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void MyNotifyIcon_PreviewTrayContextMenuOpen(object sender, RoutedEventArgs e)
        {

        }

        private void btnMenu_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A right-click on the menu button opens the menu through btnMenu_Checked, the same
            // way a check does.
            btnMenu.IsChecked = true;
        }
        
        #endregion Event Handlers

        private void miDisplayMobile_Click(object sender, RoutedEventArgs e)
        {
            WindowHandler.winContactList.miDisplayMobile_Click(sender, e);
        }

        private void btnSetClipboard_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void btnAddContact_Click(object sender, RoutedEventArgs e)
        {
            AddContact();
        }

        private void AddContact()
        {
            string test = tbInput.Text;
            // Brackets, plus signs, hyphens and spaces are removed before the number test; for
            // example "(12) 345-678" becomes "12345678", which parses, so the original unstripped
            // text is added as a number.
            System.Text.RegularExpressions.Regex replaceables = new System.Text.RegularExpressions.Regex(@"[\(\)\+\- ]");
            test = replaceables.Replace(test, "");
            long num;
            Windows.winNewContact newContact = new Windows.winNewContact();
            // A digit run too long for a long fails TryParse and falls through to the email or
            // name branches.
            if (long.TryParse(test, out num))
            {
                newContact.AddRecipient(tbInput.Text);
            }
            else if (test.Contains('@'))
            {
                newContact.AddEmailRecipient(tbInput.Text);
            }
            else
            {
                // Only the first two space-separated words are used: "Ann Lee Smith" sets first
                // name Ann and last name Lee, and drops Smith. Empty input splits into one empty
                // word, so the first name is set to "".
                string[] words = tbInput.Text.Split(' ');
                if (words.Length > 0)
                {
                    newContact.SetFirstName(words[0]);
                }
                if (words.Length > 1)
                {
                    newContact.SetLastName(words[1]);
                }
            }
            newContact.Show();
        }
    }
}
