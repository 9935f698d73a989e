/*
 * Window whose button closes it. IsClosed turns true when Closed fires, so holders can tell a
 * closed window, which WPF cannot show again, from a hidden one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Synetra.Properties;

namespace Synetra.Windows
{
    /// <summary>
    /// Interaction logic for DeviceUpdateAvailable.xaml
    /// </summary>
    public partial class DeviceUpdateAvailable : Window
    {
        public bool IsClosed;
        public DeviceUpdateAvailable()
        {
            InitializeComponent();
            IsClosed = false;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
