/*
 * Custom balloon content for an H.NotifyIcon taskbar icon that shows bound text and lets the user
 * close it or stop future balloons. When the icon starts closing the balloon, the closing handler
 * claims the event and sets isClosing, so hovering no longer restarts the close timer. When the
 * fade-out completes, OnFadeOutCompleted closes the hosting popup itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using H.NotifyIcon;
using Synetra.Properties;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for FancyBalloon.xaml
    /// </summary>
    public partial class FancyBalloon : UserControl
	{
        /// <summary>
        /// Dependency property so the markup can bind the displayed message; it defaults to an
        /// empty string.
        /// </summary>
        public static readonly DependencyProperty BalloonTextProperty =
         DependencyProperty.Register("BalloonText", typeof(string), typeof(FancyBalloon),
            new FrameworkPropertyMetadata(""));

        public string BalloonText
        {
            get { return (string)GetValue(BalloonTextProperty); }
            set { SetValue(BalloonTextProperty, value); }
        }

		public FancyBalloon()
		{
			this.InitializeComponent();
            TaskbarIcon.AddBalloonClosingHandler(this, OnBalloonClosing);
		}
		private void OnBalloonClosing(object sender, RoutedEventArgs e)
		{
			// marking the event as handled prevents the taskbar icon from disposing
			// the item - we want to gracefully fade away first
			e.Handled = true;
			this.isClosing = true;
		}
        /// <summary>
        /// Set once closing begins and never cleared, so later mouse entries cannot keep the
        /// balloon alive.
        /// </summary>
        bool isClosing;
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb.CloseBalloon();
        }
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (isClosing)
            {
                return;
            }

            //the mouse is on our balloon - so we kee it displaying
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb.ResetBalloonCloseTimer();
        }
        void OnFadeOutCompleted(object sender, EventArgs e)
        {
            // The cast expects the direct parent to be the Popup hosting the balloon; any other
            // parent makes it throw.
            System.Windows.Controls.Primitives.Popup pp = (System.Windows.Controls.Primitives.Popup)this.Parent;
            pp.IsOpen = false;
        }

        private void cbDontShow_Checked(object sender, RoutedEventArgs e)
        {
            // Persists the choice so displayballoon stays false in later sessions, then closes
            // this balloon.
            Settings.Default.displayballoon = false;
            Settings.Default.Save();
            TaskbarIcon tb = TaskbarIcon.GetParentTaskbarIcon(this);
            tb.CloseBalloon();
        }

    }
}
