/*
 * Fills its controls when built, from the user settings, the registry Run key and the app's modem
 * lines and device name. It writes them back only in Window_Closed, so the Close button and any
 * other way of closing both save. The start-on-login box mirrors whether the Run key holds a value
 * under the app's name.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using Synetra.Properties;
using Synetra.Resources;

namespace Synetra
{
    /// <summary>
    /// Shows the settings; they are written back and saved when the window closes.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

        public SettingsWindow()
        {
            InitializeComponent();
            cbMinimizeToTray.IsChecked = Settings.Default.minimizeToTray;
            cbShowTips.IsChecked = Settings.Default.displayballoon;
            // CreateSubKey opens the key, or creates it when missing, so reading the value cannot
            // fail on a missing Run key.
            cbStartOnLogin.IsChecked = Registry.CurrentUser.CreateSubKey(RunKey).GetValue(Constants.appName) != null;
            rbSendWithMobile.IsChecked = Settings.Default.defaultemailphone;
            rbSendWithPC.IsChecked = !Settings.Default.defaultemailphone;
            // The first entry stands for no modem, which is saved as an empty string.
            cbModem.Items.Add(SettingsWindowStrings.NoModem);
            foreach (string line in (Application.Current as App).fixedModem.phone.Lines)
                cbModem.Items.Add(line);
            // A saved line that is no longer listed, or an empty saved value, matches nothing and
            // leaves index -1, which falls back to the no-modem entry.
            cbModem.SelectedItem = Settings.Default.modem;
            if (cbModem.SelectedIndex < 0)
                cbModem.SelectedIndex = 0;
            tbDeviceName.Text = (Application.Current as App).User.device.Name;
            tbVersion.Text = System.Windows.Forms.Application.ProductVersion;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Comparing with true turns a null (indeterminate) IsChecked into false.
            Settings.Default.minimizeToTray = cbMinimizeToTray.IsChecked == true;
            Settings.Default.displayballoon = cbShowTips.IsChecked == true;
            Settings.Default.defaultemailphone = rbSendWithMobile.IsChecked == true;
            // Index 0 is the no-modem entry, so choosing the third entry saves the name of the
            // second line the component reports.
            Settings.Default.modem = cbModem.SelectedIndex > 0 ? (string)cbModem.SelectedItem : "";
            Settings.Default.Save();

            // App reads -startup to start minimized.
            RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey);
            // Passing false to DeleteValue keeps it from throwing when no value was set.
            if (cbStartOnLogin.IsChecked == true)
                run.SetValue(Constants.appName, "\"" + Process.GetCurrentProcess().MainModule.FileName + "\" -startup");
            else
                run.DeleteValue(Constants.appName, false);
        }
    }
}
