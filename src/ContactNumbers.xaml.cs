using System;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Input;

namespace Synetra
{
    /// <summary>
    /// Interaction logic for ContactNumbers.xaml: the numbers and e-mail addresses of the contact
    /// selected in the contact list, shown beside it.
    /// </summary>
    public partial class ContactNumbers : Window
    {
        public DataTable dtContactNumbers = new DataTable();
        public string currentContactID;

        public ContactNumbers()
        {
            // Like the contact list, it never takes focus from the main input box when shown.
            ShowActivated = false;
            InitializeComponent();
        }

        /// <summary>
        /// True while there are rows to show.
        /// </summary>
        public bool DataToShow
        {
            get { return dtContactNumbers.Rows.Count > 0; }
        }

        /// <summary>
        /// The highlighted number or address. With no row highlighted the row lookup throws
        /// IndexOutOfRangeException, which the callers catch.
        /// </summary>
        public string SelectedItem
        {
            get { return dtContactNumbers.Rows[dgNumbers.SelectedIndex]["item"].ToString(); }
        }

        /// <summary>
        /// "0" for a number, "1" for an e-mail address.
        /// </summary>
        public string SelectedItemType
        {
            get { return dtContactNumbers.Rows[dgNumbers.SelectedIndex]["type"].ToString(); }
        }

        /// <summary>
        /// The contact's first e-mail address, "" when it has none.
        /// </summary>
        public string TopEmail
        {
            get
            {
                DataRow[] emails = dtContactNumbers.Select("type = 1");
                return emails.Length > 0 ? emails[0]["item"].ToString() : "";
            }
        }

        /// <summary>
        /// Loads a contact's numbers, then its e-mail addresses. "-1" stands for several selected
        /// contacts and leaves the window empty.
        /// </summary>
        public void UpdateGrid(string contactid)
        {
            currentContactID = contactid;
            dtContactNumbers = new DataTable();
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + Database.GetPath()))
            {
                SQLiteCommand cmd = new SQLiteCommand(cnn);
                cmd.CommandText = "select localLabel as ll, number as item, 0 as type from contactnumber where contactid = @contactid " +
                    "union all select localLabel as ll, email as item, 1 as type from contactemail where contactid = @contactid";
                cmd.Parameters.Add(new SQLiteParameter("@contactid", contactid));
                cnn.Open();
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    dtContactNumbers.Load(reader);
                }
            }
            dgNumbers.ItemsSource = dtContactNumbers.DefaultView;
            if (DataToShow)
                dgNumbers.SelectedIndex = 0;

            if (DataToShow && WindowHandler.winContactList.IsVisible)
            {
                Show();
                UpdateLayout();
                Left = WindowHandler.winContactList.Left + WindowHandler.winContactList.ActualWidth;
                Top = WindowHandler.winContactList.Top;
            }
            else
                Hide();
        }

        public void nextNumber()
        {
            if (dgNumbers.Items.Count == 0)
                return;
            dgNumbers.SelectedIndex = (dgNumbers.SelectedIndex + 1) % dgNumbers.Items.Count;
            dgNumbers.ScrollIntoView(dgNumbers.SelectedItem);
        }

        public void previousNumber()
        {
            if (dgNumbers.Items.Count == 0)
                return;
            dgNumbers.SelectedIndex = dgNumbers.SelectedIndex > 0 ? dgNumbers.SelectedIndex - 1 : dgNumbers.Items.Count - 1;
            dgNumbers.ScrollIntoView(dgNumbers.SelectedItem);
        }

        private void dgNumbers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            WindowHandler.winContactList.ActionSelected();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            WindowHandler.winMain.Window_PreviewKeyDown(sender, e);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only ever hidden and reused, like the contact list.
            e.Cancel = true;
        }
    }
}
