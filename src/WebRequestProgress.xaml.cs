/*
 * Shows a window with a title and status line for a running Request, whose Cancel button calls
 * Cancel on it.
 */
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for WebRequestProgress.xaml
    /// </summary>
    public partial class WebRequestProgress : Window
    {
        public Request currentRequest;

        public WebRequestProgress(string title, string status, Request ActiveRequest)
        {
            InitializeComponent();

            currentRequest = ActiveRequest;
            this.Title = title;
            lblStatus.Content = status;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only cancels the request given to the constructor; this handler does not close the
            // window.
            currentRequest.Cancel();
        }

    }
}
