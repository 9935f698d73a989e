using System;
using System.Windows;
using KDTele;

namespace Synetra.Windows
{
    /// <summary>
    /// Shows the number and the line and call states of a fixed-line call; closes when the call ends.
    /// </summary>
    public partial class DialWindow : Window
    {
        /// <summary>
        /// Set only by Window_Closed, letting callers learn the window is gone.
        /// </summary>
        public bool IsClosed = false;

        private KDPhone phone;

        public DialWindow()
        {
            InitializeComponent();
            phone = (Application.Current as App).fixedModem.phone;
            phone.OnLineState += OnLineState;
            phone.OnCallState += OnCallState;
        }

        // The component raises its events on its own thread, so the window is updated through its
        // Dispatcher. The state names drop their two-letter prefix (ls/cs).
        private void OnLineState(TxLineState LineState, int Param1)
        {
            Dispatcher.BeginInvoke(new Action(() => tbState.Text = LineState.ToString().Substring(2)));
        }

        private void OnCallState(TxCallState CallState, int Param1, int Param2, int CallHandle)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                tbState.Text = CallState.ToString().Substring(2);
                if ((CallState == TxCallState.csDisconnected || CallState == TxCallState.csRemotePartyDisconnected) && !IsClosed)
                    Close();
            }));
        }

        private void btnHangUp_Click(object sender, RoutedEventArgs e)
        {
            phone.HangUp();
        }

        /// <summary>
        /// Stops listening, then hangs up, so closing the window also ends a call still up.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
            phone.OnLineState -= OnLineState;
            phone.OnCallState -= OnCallState;
            phone.HangUp();
        }
    }
}
