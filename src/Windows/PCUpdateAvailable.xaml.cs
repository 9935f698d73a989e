/*
 * Shows an update offer: one button opens a download address and shuts the application down, the
 * other only hides the window, and closing the window sets IsClosed.
 */
using System;
using Synetra.Properties;
using System.Windows;
using System.Windows.Controls;


using System.Diagnostics;
using Synetra;


namespace Synetra.Windows
{
    /// <summary>
    /// Interaction logic for PCUpdateAvailable.xaml
    /// </summary>
    public partial class PCUpdateAvailable 
    {
        public PCUpdateAvailable()
        {

            InitializeComponent();
        }
        /// <summary>
        /// Only Window_Closed sets this, so hiding leaves it false and callers can tell a hidden
        /// window from a closed one.
        /// </summary>
        public bool IsClosed=false;


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The PCUpdate resource string is appended to the base address to form the download
            // location.
            Process.Start("http://www.downloads.example" + Synetra.Properties.Resources.PCUpdate);
            Application.Current.Shutdown();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }


        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }
    }
}
