/*
 * Page whose button cancels the pairing in progress by calling Cancel on the shared pairing
 * window.
 */
using System.Windows;
using System.Windows.Controls;

namespace Synetra.Windows
{
    /// <summary>
    /// Interaction logic for PairingProgress.xaml
    /// </summary>
    public partial class PairingProgress : Page
    {
        public PairingProgress()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            WindowHandler.winPair.Cancel();
        }
    }
}
