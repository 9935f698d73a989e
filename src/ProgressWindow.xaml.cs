using System;
using System.Windows;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml: the status and progress of one phone request,
    /// with Cancel. It closes when the request reports 100.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private DeviceRequest request;

        public ProgressWindow(DeviceRequest ActiveRequest)
        {
            InitializeComponent();
            request = ActiveRequest;
        }

        /// <summary>
        /// Called from the request's worker thread, so the window is updated on its dispatcher.
        /// </summary>
        public void UpdateStatus(string status, int progress)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lblStatus.Content = status;
                pbProgress.Value = progress;
                if (progress >= 100)
                    Close();
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // A request relayed through the backend is cancelled there too.
            if (request.RelaySent)
                request.CancelRelay();
            request.Cancel();
        }
    }
}
