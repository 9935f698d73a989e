using System.Windows;
using KDTele;
using Synetra.Resources;

namespace Synetra
{
    /// <summary>
    /// Dials on the modem line chosen in the settings through the KDTele component and shows the
    /// call in winDial, which follows the component's events.
    /// </summary>
    public class FixedModem
    {
        public KDPhone phone;

        public FixedModem()
        {
            phone = new KDPhone();
        }

        public void dial(string number)
        {
            string modem = Synetra.Properties.Settings.Default.modem;
            if (string.IsNullOrEmpty(modem))
            {
                MessageBox.Show(SettingsWindowStrings.NoModem);
                return;
            }
            // winDial is fetched first so it is listening before the line and call events come.
            Windows.DialWindow win = WindowHandler.winDial;
            win.tbNumber.Text = number;
            phone.OpenLine(modem);
            phone.Dial(number);
            win.Show();
        }
    }
}
