/*
 * Shows a prompt whose buttons either open an update address and exit the application, or just
 * exit. Closing sets a public flag, and activation closes WindowHandler's winPCUpdateAvailable
 * window if it is showing.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Synetra.Properties;

namespace Synetra.Windows
{
    public partial class PCUpdateRequired : Window
    {
        /// <summary>
        /// Set only by Window_Closed; a closed WPF window cannot be shown again.
        /// </summary>
        public bool IsClosed = false;

        public PCUpdateRequired()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The resource string is appended to the base address before the process starts.
            Process.Start("http://www.updates.example" + Synetra.Properties.Resources.PCUpdate);
            Application.Current.Shutdown();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // This keeps only one of the two update prompts on screen.
            if (WindowHandler.winPCUpdateAvailable.IsVisible)
                WindowHandler.winPCUpdateAvailable.Close();
        }
    }
}
