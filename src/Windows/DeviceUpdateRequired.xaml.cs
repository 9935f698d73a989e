using System;
using System.Windows;

namespace Synetra.Windows
{
    /// <summary>
    /// Interaction logic for DeviceUpdateRequired.xaml: the phone app must be updated first.
    /// </summary>
    public partial class DeviceUpdateRequired : Window
    {
        public bool IsClosed = false;

        public DeviceUpdateRequired()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks again for the phone's details; a phone still out of date shows this notice anew.
        /// </summary>
        private void Retry_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            (Application.Current as App).User.BeginGetMobileDevice();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }
    }
}
