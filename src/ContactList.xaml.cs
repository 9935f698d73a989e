using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Synetra;
using System.Data.SQLite;
using Synetra.Resources;
using System.ComponentModel;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using System.Collections.Generic;

namespace Synetra
{
	/// <summary>
	/// Interaction logic for ContactList.xaml
	/// </summary>
	public partial class ContactList : Window
	{
		
		public string SearchTerm;
		public DataTable dtContacts = new DataTable();
		public void Refresh()
		{
			if (SearchTerm != null)
			{
				// Keeps the selected row position across the re-query. When the new result has
				// fewer rows, it falls back to the row 0 that ContactSearch selected.
				int selindex = dgContacts.SelectedIndex;
				ContactSearch(SearchTerm);

				if (selindex < dgContacts.Items.Count)
					dgContacts.SelectedIndex = selindex;
				// The window is only repositioned after the search, because its height depends on
				// the reloaded rows.
				UpdateWindow();
			}

		}
		void LoadOrder()
		{
			if (Synetra.Properties.Settings.Default.sortcollect != null)
			{
				dgContacts.Items.SortDescriptions.Clear();

				for (int x = 0; x < Synetra.Properties.Settings.Default.sortcollect.Count; x++)
					dgContacts.Items.SortDescriptions.Add(Synetra.Properties.Settings.Default.sortcollect[x]);
			}
		}
		public void SaveOrder()
		{
			// Stores a copy of the grid's sort, so the Clear in LoadOrder cannot empty the saved one.
			SortDescriptionCollection sortcollect = new SortDescriptionCollection();
			foreach (SortDescription sort in dgContacts.Items.SortDescriptions)
				sortcollect.Add(sort);
			Synetra.Properties.Settings.Default.sortcollect = sortcollect;
			Synetra.Properties.Settings.Default.Save();
		}
		public void ContactSearch(string searchterm)
		{
			//Called by MainWindow.cs, whenever text is entered into the textbox

			if (WindowHandler.winMain.User.device.Pro == false && WindowHandler.winMain.User.device.Exists == true)
			{
				tbfree.Visibility = Visibility.Visible;
				tbfree2.Visibility = Visibility.Visible;
			}
			else
			{
				tbfree.Visibility = Visibility.Collapsed;
				tbfree2.Visibility = Visibility.Collapsed;	
			}

			SearchTerm = searchterm;
			// Cleared before the length check, so an empty term leaves the grid empty as well as
			// hiding the window.
			dtContacts.Clear();
			if (searchterm.Length < 1)
			{
				this.Hide();
				return;
			}

			// Opens a new connection for each search. The using block closes it before the window
			// is shown or hidden below.
			using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + Database.GetPath()))
			{
				SQLiteCommand cmd = new SQLiteCommand(cnn);

				// "%" lists every contact. The bound parameter is still added but the SQL never
				// references it.
				if (searchterm == "%")
				{
					string filter = "";
					if (WindowHandler.winMain.FilterText != "")
						filter = "where " + WindowHandler.winMain.FilterText;
					cmd.CommandText = "select contact.contactid, firstname, lastname, organization from contact left outer join contactnumber on contact.contactid = contactnumber.contactid " + filter + " group by contact.contactid order by firstname";
				}
				else
				{
					string filter = "";
					if (WindowHandler.winMain.FilterText != "")
						filter = "and " + WindowHandler.winMain.FilterText;
					// The left join onto contactnumber exists so FilterText can test number
					// columns. Grouping by contactid folds a contact with several numbers back
					// into one row.
					cmd.CommandText = "select contact.contactid, firstname, lastname, organization from contact left outer join contactnumber on contact.contactid = contactnumber.contactid where (firstname like @searchterm or lastname like @searchterm or organization like @searchterm  or nickname like @searchterm or fullname like @searchterm)" + filter + " group by contact.contactid order by firstname";
				}

				// The term is wrapped for a contains-match, so "an" becomes "%an%". Any % or _ the
				// user types still acts as a LIKE wildcard.
				cmd.Parameters.Add(new SQLiteParameter("@searchterm", "%" + searchterm + "%"));
				cnn.Open();

				using (SQLiteDataReader reader = cmd.ExecuteReader())
				{
					dtContacts.Load(reader);
				}

				dgContacts.ItemsSource = dtContacts.AsDataView();
				// Sort order is applied again after every reload, because the ItemsSource is
				// replaced each time.
				LoadOrder();
				
			}
			if (dtContacts.Rows.Count > 0)
			{
				if (this.IsVisible == false)
					Show();
				// Selecting row 0 fires SelectionChanged, which loads that contact's numbers into
				// winContactNumbers.
				dgContacts.SelectedIndex = 0;
			}
			else
			{
				Hide();
			}
		}


		public ContactList()
		{
			// Set before InitializeComponent so the first Show never takes focus away from the
			// main input box.
			ShowActivated = false;
			InitializeComponent();
		}

		private void UpdateWindow()
		{
			//Find out where display is and if its better to put the contact list
			//window above or below, then set max height and sizing as neccessary

			double MostTop = WindowHandler.winMain.Top; //Where the top of the main window is
			// Free space below the main window, measured from the top of the work area. With a
			// work area 1000 high, Top 700 and height 100, this leaves 200 below against 700
			// above, so the list goes above.
			double MostBottom = SystemParameters.WorkArea.Height - (WindowHandler.winMain.Top + WindowHandler.winMain.ActualHeight); //where the bottom of the main window is, relative to the top of the work area

			//if the window is closer to the bottom, put the contacts list window above it. otherwise below
			if (MostTop > MostBottom)
			{
				//put it above
				MaxHeight = WindowHandler.winMain.Top - 5; //so much from the top of the main window.

				// Uses the grid's height, not the window's, so it stays one layout pass behind.
				// SizeChanged calls this again and corrects it.
				Top = WindowHandler.winMain.Top - 5 - grid1.ActualHeight;
			}
			else
			{
				//put it below
				Top = WindowHandler.winMain.Top + 5 + WindowHandler.winMain.ActualHeight;
				MaxHeight = SystemParameters.WorkArea.Height - Top;

			}

			if (ActualWidth <= WindowHandler.winMain.ActualWidth)
			{
				Left = WindowHandler.winMain.Left - WindowHandler.winMain.TranslatePoint(new Point(0, 0), WindowHandler.winMain.tbInput).X;
			}
			else
			{
				// This reduces to main Left + main width - own width, which lines the right edges
				// up.
				Left = SystemParameters.WorkArea.Width - (SystemParameters.WorkArea.Width - (WindowHandler.winMain.Left + WindowHandler.winMain.ActualWidth)) - this.ActualWidth;
			}

			

			// An index of -1 means nothing is selected, so the numbers window is left alone.
			if (dgContacts.SelectedIndex == -1) { return; } //In this case, nothing is selected and the window is stil loading data

			if (dgContacts.SelectedItems.Count > 1)
			{
				
				// "-1" is the value passed to UpdateGrid whenever several contacts are selected.
				WindowHandler.winContactNumbers.UpdateGrid("-1");
				return;
			}

			DataRowView dr = (DataRowView)dgContacts.SelectedItem;
			WindowHandler.winContactNumbers.UpdateGrid(Convert.ToString(dr["contactid"]));
		}
		private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateWindow();
		}

		private void dataGrid1_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
		{
			if (e.Column.Header.ToString() == "contactid")
			{
				e.Column.Visibility = Visibility.Hidden;
			}

			if (e.Column.Header.ToString() == "firstname")
			{
				e.Column.Header = ContactListStrings.FirstName;
				e.Column.MinWidth = 100;
			}

			if (e.Column.Header.ToString() == "lastname")
			{
				e.Column.Header = ContactListStrings.LastName;
				e.Column.MinWidth = 100;
			}

			if (e.Column.Header.ToString() == "organization")
			{
				e.Column.Header = ContactListStrings.Organization;
			}
		}

		private void dataGrid1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ActionSelected();
		}

		public void SMSSelected()
		{
			if (dgContacts.SelectedItems.Count == 0)
			{
				//for manually entered list of number to send SMS to
				string text = WindowHandler.winMain.tbInput.Text;
				// Manual input is split on commas, and blank parts are dropped. "a, ,b" gives two
				// recipients.
				string[] split = text.Split(',');

				foreach (string str in split)
				{
					if (str.Trim() != "")
						WindowHandler.winSMS.AddRecipient(str.TrimStart(), null);						
				}


				WindowHandler.winMain.ShowText();
				return;
			}


			for (int i = 0; i < dgContacts.SelectedItems.Count; i++)
			{
				try
				{
					DataRowView dr = (DataRowView)dgContacts.SelectedItems[i];

					// UpdateGrid is called only when the numbers window is showing another
					// contact. With several contacts selected, each one is loaded in turn and its
					// current SelectedItem is used.
					if (WindowHandler.winContactNumbers.currentContactID != Convert.ToString(dr["contactid"]))
					{
						//In this case, the contact list window hasn't had a chance to update for the new contact, buts its 
						//selected item will be blank (if the previously selected contact had a blank first row) or the same
						//as the last contact we were dealing with. As it runs asyncronous we can't rely on what it gives us,
						//so we need to update it manually when we need to know.

						WindowHandler.winContactNumbers.UpdateGrid(Convert.ToString(dr["contactid"]));

					}

					// A contact with no numbers is skipped rather than added as an empty
					// recipient.
					if (WindowHandler.winContactNumbers.dtContactNumbers.Rows.Count > 0)
					{
						WindowHandler.winSMS.AddRecipient(WindowHandler.winContactNumbers.SelectedItem, new Contact(Convert.ToString(dr["contactid"])));
					}
					// This will select the contact with the LAST selected number for an individual, and the TOP number for multiuple contacts.
				}
				catch (IndexOutOfRangeException) { }//if the selected contact has no numbers no one cares
			}

			WindowHandler.winMain.ShowText();
		}

		public void EmailPhoneSelected()
		{
			if (dgContacts.SelectedItems.Count == 0)
			{
				//for manually entered list of number to send SMS to
				string text = WindowHandler.winMain.tbInput.Text;
				string[] split = text.Split(',');

				foreach (string str in split)
				{
					if (str.Trim() != "")
						WindowHandler.winEmail.AddRecipient(str.TrimStart(), null);
				}


				WindowHandler.winMain.ShowEmail();
				return;
			}


			for (int i = 0; i < dgContacts.SelectedItems.Count; i++)
			{
				try
				{
					DataRowView dr = (DataRowView)dgContacts.SelectedItems[i];

					if (WindowHandler.winContactNumbers.currentContactID != Convert.ToString(dr["contactid"]))
					{
						//In this case, the contact list window hasn't had a chance to update for the new contact, buts its 
						//selected item will be blank (if the previously selected contact had a blank first row) or the same
						//as the last contact we were dealing with. As it runs asyncronous we can't rely on what it gives us,
						//so we need to update it manually when we need to know.

						WindowHandler.winContactNumbers.UpdateGrid(Convert.ToString(dr["contactid"]));

					}

					if (WindowHandler.winContactNumbers.dtContactNumbers.Rows.Count > 0)
					{
						WindowHandler.winEmail.AddRecipient(WindowHandler.winContactNumbers.SelectedItem, new Contact(Convert.ToString(dr["contactid"])));
					}
					// This will select the contact with the LAST selected number for an individual, and the TOP number for multiuple contacts.
				}
				catch (IndexOutOfRangeException) { }//if the selected contact has no numbers no one cares
			}

			WindowHandler.winMain.ShowEmail();
		}

		public void EmailSelected()
		{
			if (dgContacts.SelectedItems.Count == 0)
			{
				//for manually entered list of number to send SMS to
				WindowHandler.winMain.tbInput.CaretIndex = WindowHandler.winMain.tbInput.Text.Length;
				WindowHandler.winMain.ComposeEmail(WindowHandler.winMain.tbInput.Text);
				return;
			}

			string EmailList = "";


			for (int i = 0; i < dgContacts.SelectedItems.Count; i++)
			{
				try
				{
					DataRowView dr = (DataRowView)dgContacts.SelectedItems[i];

					// Always reloads, because TopEmail is only valid for the contact that was
					// loaded last.
					WindowHandler.winContactNumbers.UpdateGrid(Convert.ToString(dr["contactid"]));
					// This will select the contact with the LAST selected number for an individual, and the TOP number for multiuple contacts.

					if (WindowHandler.winContactNumbers.TopEmail != "")
					{
						if (EmailList != "")
							EmailList += ", ";

						EmailList += WindowHandler.winContactNumbers.TopEmail;

					}
				}
				catch (IndexOutOfRangeException) { }//if the selected contact has no numbers no one cares
			}

			// The input box receives only the last contact's TopEmail, while the composed list
			// holds all of them.
			WindowHandler.winMain.tbInput.Text = WindowHandler.winContactNumbers.TopEmail;
			WindowHandler.winMain.tbInput.CaretIndex = WindowHandler.winMain.tbInput.Text.Length;

			WindowHandler.winMain.ComposeEmail(EmailList);
		}

		public void ActionSelected()
		{
			//for when the user pressed enter while a contact is highligted, sends the SMS/Email to the selected number of the highlighted contact

			if (WindowHandler.winEmail.IsVisible && WindowHandler.LastActive.m_isEmail)
			{
				EmailPhoneSelected();
				return;
			}

			if (dgContacts.SelectedItems.Count == 0) //if looking at the manual filter, its an email if it contains an @, otherwise an SMS
			{
				if (WindowHandler.winMain.tbInput.Text.Contains("@"))
				{
					if (Synetra.Properties.Settings.Default.defaultemailphone == true)
						EmailPhoneSelected();
					else
						EmailSelected();
				}
				else
				{
					SMSSelected();
				}
				return;
			}


			// Checked before SelectedItemType, so an empty number list never reaches the type
			// test.
			if (WindowHandler.winContactNumbers.dtContactNumbers.Rows.Count == 0) //contact has no number saved, its an SMS
			{
				SMSSelected();
				return;
			}

			// Type "0" is treated as a mobile number and "1" as an email. Any other type does
			// nothing.
			if (WindowHandler.winContactNumbers.SelectedItemType.Equals("0")) //if selected is a mobile number, its an SMS
			{
				SMSSelected();
				return;
			}

			if (WindowHandler.winContactNumbers.SelectedItemType.Equals("1")) //if selected is an email address, its an email
			{

				if (Synetra.Properties.Settings.Default.defaultemailphone == true)
					EmailPhoneSelected();
				else
					EmailSelected();
				return;
			}
		}

		private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			//when the user selects a row check whether to show or hide the contacts window, and update the contactnumbers window

			if (dgContacts.SelectedIndex == -1) { return; } //In this case, nothing is selected and the window is stil loading data

			if (dgContacts.SelectedItems.Count > 1)
			{
				WindowHandler.winContactNumbers.UpdateGrid("-1");
				return;
			}

			DataRowView dr = (DataRowView)dgContacts.SelectedItem;
			WindowHandler.winContactNumbers.UpdateGrid(Convert.ToString(dr["contactid"]));
		}

		private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			//if visibility changed to false, make sure the contactnumbers window is also gone. Otherwise it can show a 1px window
			if (this.Visibility == Visibility.Hidden)
			{
				WindowHandler.winContactNumbers.Visibility = Visibility.Hidden;
				// While the list is hidden, Enter goes to the main Text button. While it is shown,
				// Enter is left to the grid's own handler.
				WindowHandler.winMain.btnText.IsDefault = true;
			}
			else
			{
				WindowHandler.winMain.btnText.IsDefault = false;
				if (WindowHandler.winContactNumbers.DataToShow)
					WindowHandler.winContactNumbers.Visibility = Visibility.Visible;
			}
		}

		public void previousContact()
		{
			if (dgContacts.Items.Count == 0)
				return;
			if (dgContacts.SelectedIndex != 0)
			{
				dgContacts.SelectedIndex = dgContacts.SelectedIndex - 1;

			}
			else
			{
				// Wraps around in both directions, so moving from the first row goes to the last
				// and moving past the last goes to the first.
				dgContacts.SelectedIndex = dgContacts.Items.Count - 1;
			}

			dgContacts.ScrollIntoView(dgContacts.SelectedItem);
		}

		public void nextContact()
		{
			if (dgContacts.Items.Count == 0)
				return;
			if (dgContacts.SelectedIndex != dgContacts.Items.Count - 1)
			{
				dgContacts.SelectedIndex = dgContacts.SelectedIndex + 1;
				dgContacts.ScrollIntoView(dgContacts.SelectedItem);

			}
			else
			{
				dgContacts.SelectedIndex = 0;
			}

			dgContacts.ScrollIntoView(dgContacts.SelectedItem);
		}

		private void dataGrid1_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				// Marked handled so the DataGrid does not also move the selection down on Enter.
				e.Handled = true;
				ActionSelected();
			}

			if (e.Key == Key.Delete)
			{
				e.Handled = true;
				DeleteSelectedContact();
			}
				
		}

		private void dataGrid1_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// Sends focus back to the input box so that typing continues after a header click.
			WindowHandler.winMain.tbInput.Focus();
		}

		private void dataGrid1_ScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Horizontal scrolling does not change the layout, so only vertical changes reposition
			// the window.
			if (e.VerticalChange != 0)
				UpdateWindow();
		}

		#region Context Menu Options

		private void ShareTXT(object sender, RoutedEventArgs e)
		{
			//This will share the selected contact's data with someone else through SMS

			DataRowView selected = (DataRowView)dgContacts.SelectedItem;
			if (selected == null)
				return;
			DataRow row = selected.Row;

			System.Text.StringBuilder str = new System.Text.StringBuilder();

			str.Append(ContactListStrings.FirstName);
			str.Append(": ");
			str.Append(row["firstname"].ToString());

			str.Append("\n");
			str.Append(ContactListStrings.LastName);
			str.Append(": ");
			str.Append(row["lastname"].ToString());

			if (row["organization"].ToString() != "")
			{
				str.Append("\n");
				str.Append(ContactListStrings.Organization);
				str.Append(": ");
				str.Append(row["organization"].ToString());
			}

			// Relies on winContactNumbers still holding the numbers of the selected contact. The
			// "ll" and "item" columns come from that table.
			for (int x = 0; x < WindowHandler.winContactNumbers.dtContactNumbers.Rows.Count; x++)
			{
				str.Append("\n");
				str.Append(WindowHandler.winContactNumbers.dtContactNumbers.Rows[x]["ll"].ToString());
				str.Append(": ");
				str.Append(WindowHandler.winContactNumbers.dtContactNumbers.Rows[x]["item"].ToString());
			}

			WindowHandler.winSMS.AppendText(str.ToString());
			WindowHandler.winSMS.Show();
			WindowHandler.winSMS.Activate();
		}

		private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			WindowHandler.winMain.Window_PreviewKeyDown(sender, e);
		}

		private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is always cancelled, so this window is only ever hidden and reused.
			e.Cancel = true;
		}

		public void miDisplayMobile_Click(object sender, RoutedEventArgs e)
		{
			ShowMobileOnly();
		}

		public void ShowMobileOnly()
		{
			// Toggled by hand, and mirrored to the main window's menu, so the two checkmarks and
			// the saved setting stay in step.
			miDisplayMobile.IsChecked = !miDisplayMobile.IsChecked;
			WindowHandler.winMain.miDisplayMobile.IsChecked = miDisplayMobile.IsChecked;

			Synetra.Properties.Settings.Default.mobileonly = miDisplayMobile.IsChecked;
			Synetra.Properties.Settings.Default.Save();
			WindowHandler.winMain.UpdateFilter();
		}

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			EditSelected();
		}

		public void EditSelected()
		{
			// With no selection there is nothing to edit.
			DataRowView dr = (DataRowView)dgContacts.SelectedItem;
			if (dr == null)
				return;
			Synetra.Windows.EditContact dlg = new Synetra.Windows.EditContact(Convert.ToString(dr["contactid"]));

			dlg.Show();
		}

		#endregion

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			miDisplayMobile.IsChecked = Synetra.Properties.Settings.Default.mobileonly;
		}

		private void Window_Activated(object sender, EventArgs e)
		{
			WindowHandler.winContactNumbers.Opacity = 1;
			WindowHandler.winMain.Opacity = 1;
			WindowHandler.winContactList.Opacity = 1;
			// Setting Topmost true and then false brings the window to the front without leaving
			// it pinned there.
			WindowHandler.winMain.Topmost = (WindowHandler.winMain.Visibility == Visibility.Visible);
			WindowHandler.winMain.Topmost = false;
			WindowHandler.winContactNumbers.Topmost = (WindowHandler.winMain.Visibility == Visibility.Visible);
			WindowHandler.winContactNumbers.Topmost = false;
		}

		private void miAddContact_Click(object sender, RoutedEventArgs e)
		{
			Synetra.Windows.winNewContact window = new Synetra.Windows.winNewContact();
			window.Show();

		}

		private void miDeleteContact_Click(object sender, RoutedEventArgs e)
		{
			DeleteSelectedContact();
		}

		private void DeleteSelectedContact()
		{
			MessageBoxResult result = MessageBox.Show("Are you sure you want to delete this contact? This can not be undone.", "Confirm Delete?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);

			if (result == MessageBoxResult.Yes)
			{

				List<Contact> contacts = new List<Contact>();
				// Each selected contact is read with its own connection. Only the first matching
				// row is used.
				foreach (DataRowView dr in dgContacts.SelectedItems)
				{
					Contact c = new Contact();
					using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + Database.GetPath()))
					{
						SQLiteCommand cmd = new SQLiteCommand(cnn);

						cmd.CommandText = "select contactid, firstname, lastname, organization, recordid, md5, image from contact where contactid=@contactid";

						cmd.Parameters.Add(new SQLiteParameter("@contactid", Convert.ToString(dr["contactid"])));
						cnn.Open();

						using (SQLiteDataReader reader = cmd.ExecuteReader())
						{
							reader.Read();

							c.FirstName = reader["firstname"].ToString();
							c.LastName = reader["lastname"].ToString();
							c.Organization = reader["organization"].ToString();
							// GetInt32 throws if recordid is NULL.
							c.RecordID = reader.GetInt32(reader.GetOrdinal("recordid"));
							c.md5 = reader["md5"].ToString();

						}
					}

					contacts.Add(c);
				}

				//then send account and contact to delegate to handle backuping and deleting from local db
				(App.Current as App).User.device.BeginDeleteContact(contacts);
				
			}
		}

		private void dgContacts_MouseDown(object sender, MouseButtonEventArgs e)
		{

		}

		private void dgContacts_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{

		}
	}
}
