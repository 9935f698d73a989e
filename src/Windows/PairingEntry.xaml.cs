/*
 * Page for entering a four-digit pairing code in four one-character text boxes. Input filtering
 * limits each box to a single digit. A text change moves focus forward and enables the login
 * button only when all four boxes are filled, and Backspace, Left and Right move focus between the
 * boxes. The login button passes the joined code to the pairing window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Text.RegularExpressions;
namespace Synetra.Windows
{
    /// <summary>
    /// Interaction logic for PairingEntry.xaml
    /// </summary>
    public partial class PairingEntry : Page
    {
        public PairingEntry()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // The boxes are joined in order; for example, 7, 0, 3 and 9 become "7039".
            WindowHandler.winPair.Pair(tbCode1.Text + tbCode2.Text + tbCode3.Text + tbCode4.Text);
        }

        private void tbEmail_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects any non-digit. It also rejects further input once the box holds a character,
            // unless some text is selected and would be replaced.
            e.Handled = !IsTextAllowed(e.Text);
            if ((sender as TextBox).Text.Length >= 1 && (sender as TextBox).SelectionLength == 0)
            {
                e.Handled = true;
            }
        }

        private static bool IsTextAllowed(string text)
        {
            // Matches any run of non-digits, so "5" passes and "5a" is rejected.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            return !regex.IsMatch(text);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            tbCode1.Focus();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.phone-companion.example" + Properties.Resources.PCPairHelp);
         }

        private void tbEmail_TextChanged(object sender, TextChangedEventArgs e)
        {
            // After a character is typed in one of the first three boxes, focus moves to the next
            // control in tab order. The last box keeps focus.
            if ((sender as TextBox).Text.Length > 0 && sender != tbCode4)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;

                // Focus on the next, sibling control
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }
             }
            // Given the one-character limit, a total length of 4 means every box holds a digit.
            if ((tbCode1.Text + tbCode2.Text + tbCode3.Text + tbCode4.Text).Length == 4)
            {
                btnLogin.IsEnabled = true;
            }
            else
            {
                btnLogin.IsEnabled = false;
            }
        }

        private void tbEmail_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void tbEmail_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
        }

        private void tbEmail_GotMouseCapture(object sender, MouseEventArgs e)
        {
        }

        private void tbCode4_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Backspace at the start of a box moves focus to the previous box. The key is not
            // marked handled here.
            if (e.Key == System.Windows.Input.Key.Back && sender != tbCode1 && (sender as TextBox).CaretIndex == 0)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Previous);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;

                // Focus on the previous, sibling control
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                }
            }
            // Left at the start of a box moves to the previous box and consumes the key.
            if (e.Key == System.Windows.Input.Key.Left && sender != tbCode1 && (sender as TextBox).CaretIndex == 0)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Previous);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;

                // Focus on the previous, sibling control
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                    e.Handled = true;
                }
            }
            // Caret index 1 is the end of a one-character box, so Right there moves to the next
            // box and consumes the key.
            if (e.Key == System.Windows.Input.Key.Right && sender != tbCode4 && (sender as TextBox).CaretIndex == 1)
            {
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);
                UIElement keyboardFocus = Keyboard.FocusedElement as UIElement;

                // Focus on the next, sibling control
                if (keyboardFocus != null)
                {
                    keyboardFocus.MoveFocus(tRequest);
                    e.Handled = true;
                }
            }
        }
    }
}
