/*
 * Window for editing a contact stored in the local SQLite database, plus a subclass that creates a
 * new one. Both constructors load the phone and email label tables into pairs of dictionaries that
 * map between stored and local labels. The id constructor then reads the contact row, its numbers
 * and its emails into NewContact and builds one grid row per entry. Each generated combo box, text
 * box and remove button carries its entry in Tag, so edits write straight back into NewContact.
 * Saving copies the name boxes and hands NewContact to the user's device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Application = System.Windows.Application;
using StreamReader = System.IO.StreamReader;
using Synetra.Resources;

namespace Synetra.Windows
{
  public partial class EditContact : Window
  {
    /// <summary>
    /// Maps each stored phone label to its local label; popCombo lists its values, and AddRecipient
    /// takes its first entry as the default.
    /// </summary>
    protected Dictionary<string, string> dLabels;
    /// <summary>
    /// Reverse of dLabels, used to turn the local label picked in a combo back into the stored
    /// label.
    /// </summary>
    protected Dictionary<string, string> dLocalLabels;

    /// <summary>
    /// Email counterparts of the two phone dictionaries, filled from emaillabel.
    /// </summary>
    protected Dictionary<string, string> deLabels;
    protected Dictionary<string, string> deLocalLabels;

    protected DataTable dtItems;

    protected Contact BaseContact;
    protected Contact NewContact;

    /// <summary>
    /// Create mode: NewContact starts empty, the labels are loaded before the markup is built, and
    /// the first-name box takes focus.
    /// </summary>
    public EditContact()
    {
      NewContact = new Contact();
      this.PopulateTypes();
      InitializeComponent();
      this.tbFirstname.Focus();
    }

    /// <summary>
    /// Each table is read in sortorder over its own connection. If two rows share a label, the
    /// later row's local label wins in the forward map; the same holds for repeated local labels in
    /// the reverse map.
    /// </summary>
    private void PopulateTypes()
    {
      dLabels = new Dictionary<string, string>();
      dLocalLabels = new Dictionary<string, string>();

      using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Database.GetPath()))
      {
        SQLiteCommand command = new SQLiteCommand(conn);
        command.CommandText = "select locallabel, label from numberlabel order by sortorder";
        conn.Open();
        using (SQLiteDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            dLabels[reader["label"].ToString()] = reader["locallabel"].ToString();
            dLocalLabels[reader["locallabel"].ToString()] = reader["label"].ToString();
          }
        }
      }

      deLabels = new Dictionary<string, string>();
      deLocalLabels = new Dictionary<string, string>();

      using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Database.GetPath()))
      {
        SQLiteCommand command = new SQLiteCommand(conn);
        command.CommandText = "select locallabel, label from emaillabel order by sortorder";
        conn.Open();
        using (SQLiteDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            deLabels[reader["label"].ToString()] = reader["locallabel"].ToString();
            deLocalLabels[reader["locallabel"].ToString()] = reader["label"].ToString();
          }
        }
      }
    }

    /// <summary>
    /// The labels must be loaded before DisplayNumber and DisplayEmail run, because those methods
    /// fill their combo boxes from the label dictionaries.
    /// </summary>
    public EditContact(string contactid)
    {
      NewContact = new Contact();
      InitializeComponent();
      this.PopulateTypes();

      using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Database.GetPath()))
      {
        SQLiteCommand command = new SQLiteCommand(conn);
        command.CommandText = "select contactid, firstname, lastname, organization, recordid, md5, image from contact where contactid=@contactid";
        command.Parameters.Add(new SQLiteParameter("@contactid", contactid));
        conn.Open();
        using (SQLiteDataReader reader = command.ExecuteReader())
        {
          reader.Read();
          NewContact.FirstName = reader["firstname"].ToString();
          NewContact.LastName = reader["lastname"].ToString();
          NewContact.Organization = reader["organization"].ToString();
          // recordid is read as a 32-bit integer.
          NewContact.RecordID = reader.GetInt32(reader.GetOrdinal("recordid"));
          NewContact.md5 = reader["md5"].ToString();
          this.tbFirstname.Text = NewContact.FirstName;
          this.tbLastname.Text = NewContact.LastName;
          this.tbOrganization.Text = NewContact.Organization;
          NewContact.Image = reader["image"].ToString();
          // An empty image column means no picture; otherwise the column holds base64 bytes, which
          // are decoded into a BitmapImage.
          if (NewContact.Image != "")
          {
            byte[] b64 = System.Convert.FromBase64String(NewContact.Image);
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.StreamSource = new MemoryStream(b64);
            bi.EndInit();
            imgContact.Source = bi;
          }
          else
          {
            imgContact.Source = null;
          }
        }
      }

      // All numbers are read into the list first, then the loop below adds one grid row per number
      // in read order.
      using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Database.GetPath()))
      {
        SQLiteCommand command = new SQLiteCommand(conn);
        command.CommandText = "SELECT contactnumber.localLabel as ll, contactnumber.number as item, contactnumber.label as label from contactnumber where contactid = @contactid";
        command.Parameters.Add(new SQLiteParameter("@contactid", contactid));
        conn.Open();
        using (SQLiteDataReader reader = command.ExecuteReader())
        {
          while (reader.Read())
          {
            NewContact.PhoneNumbers.Add(new cPhoneNumber(reader["item"].ToString(),
                                                  reader["label"].ToString(),
                                                  reader["ll"].ToString()));
          }
        }
      }

      foreach (cPhoneNumber ph in this.NewContact.PhoneNumbers)
      {
        this.DisplayNumber(ph);
      }


      // Emails are loaded the same way as numbers and then displayed one row each.
      using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + Database.GetPath()))
      {
        {
          SQLiteCommand command = new SQLiteCommand(conn);
          command.CommandText = "SELECT contactemail.localLabel as ll, contactemail.email as item, contactemail.label as label from contactemail where contactid = @contactid";
          command.Parameters.Add(new SQLiteParameter("@contactid", contactid));
          conn.Open();
          using (SQLiteDataReader reader = command.ExecuteReader())
          {
            while (reader.Read())
            {
              NewContact.EmailAddresses.Add(new cEmailAddress(reader["item"].ToString(),
                                          reader["label"].ToString(),
                                          reader["ll"].ToString()));
            }
          }
        }
        foreach (cEmailAddress ph in NewContact.EmailAddresses)
        {
          this.DisplayEmail(ph);
        }

      }
    }

    /// <summary>
    /// Only the name boxes need copying here, because numbers and emails are written back on every
    /// edit. The contact is then passed to the device's update call and the window closes.
    /// </summary>
    protected virtual void button1_Click(object sender, RoutedEventArgs e)
    {
      this.NewContact.FirstName = this.tbFirstname.Text;
      this.NewContact.LastName = this.tbLastname.Text;
      this.NewContact.Organization = this.tbOrganization.Text;
      (Application.Current as App).User.device.BeginUpdateContact(NewContact);
      this.Close();
    }

    /// <summary>
    /// Combo items are local labels, so SelectedItem is always a local label.
    /// </summary>
    private void popCombo(ComboBox cb)
    {
      foreach (KeyValuePair<string, string> kvp in dLabels)
      {
        cb.Items.Add(kvp.Value);
      }
    }

    private void popEmailCombo(ComboBox cb)
    {
      foreach (KeyValuePair<string, string> kvp in deLabels)
      {
        cb.Items.Add(kvp.Value);
      }
    }

    /// <summary>
    /// Appends a grid row and puts a label combo, number box and remove button in columns 0 to 2,
    /// all tagged with ph. RowDefinitions are never removed, so each entry's row index is unique
    /// and removal by row touches only that entry's controls.
    /// </summary>
    private void DisplayNumber(cPhoneNumber ph)
    {
      this.gdPhoneNumbers.RowDefinitions.Add(new RowDefinition());

      ComboBox tmpCombo = new ComboBox();
      this.popCombo(tmpCombo);

      // The selection is set before the handler is attached, so setup does not write back to ph. A
      // local label not found gives -1, which leaves the combo with no selection.
      tmpCombo.SelectedIndex = tmpCombo.Items.IndexOf(ph.localLabel);
      tmpCombo.Margin = new Thickness(4, 4, 4, 4);
      tmpCombo.SelectionChanged += new SelectionChangedEventHandler(tmpCombo_SelectionChanged);
      tmpCombo.Tag = ph;
      this.gdPhoneNumbers.Children.Add(tmpCombo);
      Grid.SetColumn(tmpCombo, 0);
      Grid.SetRow(tmpCombo, this.gdPhoneNumbers.RowDefinitions.Count - 1);

      TextBox tmpText = new TextBox();
      tmpText.Tag = ph;
      tmpText.Text = ph.Number;
      tmpText.MinWidth = 200;
      tmpText.Margin = new Thickness(4, 4, 4, 4);
      tmpText.TextChanged += new TextChangedEventHandler(tmpText_TextChanged);
      this.gdPhoneNumbers.Children.Add(tmpText);
      Grid.SetColumn(tmpText, 1);
      Grid.SetRow(tmpText, this.gdPhoneNumbers.RowDefinitions.Count - 1);

      Button tmpButton = new Button();
      tmpButton.Content = '-';
      tmpButton.Style = FindResource("stBtnRemove") as Style; // used a style defined in xaml
      tmpButton.Tag = ph;
      tmpButton.Margin = new Thickness(4, 4, 4, 4);
      tmpButton.ToolTip = EditContactStrings.DeletePhone;
      tmpButton.Click += new RoutedEventHandler(btnRemove_Click);
      this.gdPhoneNumbers.Children.Add(tmpButton);
      Grid.SetColumn(tmpButton, 2);
      Grid.SetRow(tmpButton, this.gdPhoneNumbers.RowDefinitions.Count - 1);
    }

    /// <summary>
    /// Same layout as DisplayNumber, using email labels and the email remove handler; the text box
    /// has no minimum width.
    /// </summary>
    private void DisplayEmail(cEmailAddress ph)
    {
      this.gdEmailAddresses.RowDefinitions.Add(new RowDefinition());

      ComboBox tmpCombo = new ComboBox();
      this.popEmailCombo(tmpCombo);

      tmpCombo.SelectedIndex = tmpCombo.Items.IndexOf(ph.localLabel);
      tmpCombo.Margin = new Thickness(4, 4, 4, 4);
      tmpCombo.SelectionChanged += new SelectionChangedEventHandler(tmpComboEmail_SelectionChanged);
      tmpCombo.Tag = ph;
      this.gdEmailAddresses.Children.Add(tmpCombo);
      Grid.SetColumn(tmpCombo, 0);
      Grid.SetRow(tmpCombo, this.gdEmailAddresses.RowDefinitions.Count - 1);

      TextBox tmpText = new TextBox();
      tmpText.Tag = ph;
      tmpText.Text = ph.EmailAddress;
      tmpText.Margin = new Thickness(4, 4, 4, 4);
      tmpText.TextChanged += new TextChangedEventHandler(tmpEmail_TextChanged);
      this.gdEmailAddresses.Children.Add(tmpText);
      Grid.SetColumn(tmpText, 1);
      Grid.SetRow(tmpText, this.gdEmailAddresses.RowDefinitions.Count - 1);

      Button tmpButton = new Button();
      tmpButton.Content = '-';
      tmpButton.Style = FindResource("stBtnRemove") as Style; // used a style defined in xaml
      tmpButton.Tag = ph;
      tmpButton.Margin = new Thickness(4, 4, 4, 4);
      tmpButton.Click += new RoutedEventHandler(btnRemoveEmail_Click);
      tmpButton.ToolTip = EditContactStrings.DeleteEmail;
      this.gdEmailAddresses.Children.Add(tmpButton);
      Grid.SetColumn(tmpButton, 2);
      Grid.SetRow(tmpButton, this.gdEmailAddresses.RowDefinitions.Count - 1);
    }

    /// <summary>
    /// Stores the chosen local label and its stored label on the tagged number. Every combo item is
    /// a local label read from numberlabel, so it is a key of dLocalLabels.
    /// </summary>
    private void tmpCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ((sender as ComboBox).Tag as cPhoneNumber).localLabel = (sender as ComboBox).SelectedItem as string;
      ((sender as ComboBox).Tag as cPhoneNumber).Label = this.dLocalLabels[(sender as ComboBox).SelectedItem as string];
    }

    private void tmpComboEmail_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ((sender as ComboBox).Tag as cEmailAddress).localLabel = (sender as ComboBox).SelectedItem as string;
      ((sender as ComboBox).Tag as cEmailAddress).Label = this.deLocalLabels[(sender as ComboBox).SelectedItem as string];
    }

    /// <summary>
    /// Updates the tagged email on every keystroke.
    /// </summary>
    private void tmpEmail_TextChanged(object sender, TextChangedEventArgs e)
    {
      ((sender as TextBox).Tag as cEmailAddress).EmailAddress = (sender as TextBox).Text;
    }

    /// <summary>
    /// Updates the tagged number on every keystroke, so saving needs no extra copying.
    /// </summary>
    private void tmpText_TextChanged(object sender, TextChangedEventArgs e)
    {
      ((sender as TextBox).Tag as cPhoneNumber).Number = (sender as TextBox).Text;
    }

    private void btnAddRecipient_Click(object sender, RoutedEventArgs e)
    {
      this.AddRecipient();
    }

    /// <summary>
    /// Inserts the new number at the front of the list but shows it in a new last grid row, so list
    /// order and screen order differ. The default label comes from the first dLabels entry, so
    /// numberlabel must have at least one row or First() throws.
    /// </summary>
    public void AddRecipient(string number = "")
    {
      cPhoneNumber ph = new cPhoneNumber();
      ph.Number = number;
      this.NewContact.PhoneNumbers.Insert(0, ph);
      ph.localLabel = this.dLabels.First().Value;
      ph.Label = this.dLabels.First().Key;
      this.DisplayNumber(ph);

      Grid g = this.gdPhoneNumbers;
      // Finds the TextBox in the newest row and focuses it, so the user can type the number at
      // once.
      for (int i = g.Children.Count - 1; i >= 0; i--)
      {
        if (Grid.GetRow(g.Children[i]) == g.RowDefinitions.Count - 1)
        {
          if (g.Children[i].GetType() == typeof(TextBox))
          {
            (g.Children[i] as TextBox).Focus();
          }
        }
      }
    }

    /// <summary>
    /// Removes the tagged number, then every child in the button's row. The loop runs backwards so
    /// that removing a child does not shift the indexes still to be visited; the empty
    /// RowDefinition stays.
    /// </summary>
    private void btnRemove_Click(object sender, RoutedEventArgs e)
    {
      this.NewContact.PhoneNumbers.Remove((e.Source as Button).Tag as cPhoneNumber);

      int row = Grid.GetRow((e.Source as Button));

      Grid g = this.gdPhoneNumbers;
      for (int i = g.Children.Count - 1; i >= 0; i--)
      {
        if (Grid.GetRow(g.Children[i]) == row)
        {
          g.Children.Remove(g.Children[i]);
        }
      }
    }

    /// <summary>
    /// Email counterpart of btnRemove_Click.
    /// </summary>
    private void btnRemoveEmail_Click(object sender, RoutedEventArgs e)
    {
      this.NewContact.EmailAddresses.Remove((e.Source as Button).Tag as cEmailAddress);

      int row = Grid.GetRow((e.Source as Button));

      Grid g = this.gdEmailAddresses;
      for (int i = g.Children.Count - 1; i >= 0; i--)
      {
        if (Grid.GetRow(g.Children[i]) == row)
        {
          g.Children.Remove(g.Children[i]);
        }
      }
    }

    private void btnAddRecipient_Click_1(object sender, RoutedEventArgs e)
    {

    }

    /// <summary>
    /// Closes without calling the device, so any edits already held in NewContact are dropped with
    /// the window.
    /// </summary>
    private void button2_Click(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    private void btnAddEmail_Click(object sender, RoutedEventArgs e)
    {
      this.AddEmailRecipient();
    }
    /// <summary>
    /// Prefills the first name and places the caret at its end so typing continues after it.
    /// </summary>
    public void SetFirstName(string firstname)
    {
      this.NewContact.FirstName = firstname;
      this.tbFirstname.Text = this.NewContact.FirstName;
      this.tbFirstname.CaretIndex = this.tbFirstname.Text.Length;
    }

    public void SetLastName(string lastname)
    {
      this.NewContact.LastName = lastname;
      this.tbLastname.Text = this.NewContact.LastName;
      this.tbLastname.CaretIndex = this.tbLastname.Text.Length;
    }

    /// <summary>
    /// Email counterpart of AddRecipient. Its default label comes from the first deLabels entry, so
    /// emaillabel must have at least one row.
    /// </summary>
    public void AddEmailRecipient(string email = "")
    {
      cEmailAddress ph = new cEmailAddress();
      ph.EmailAddress = email;
      this.NewContact.EmailAddresses.Insert(0, ph);
      ph.localLabel = this.deLabels.First().Value;
      ph.Label = this.deLabels.First().Key;
      this.DisplayEmail(ph);

      Grid g = this.gdEmailAddresses;
      for (int i = g.Children.Count - 1; i >= 0; i--)
      {
        if (Grid.GetRow(g.Children[i]) == g.RowDefinitions.Count - 1)
        {
          if (g.Children[i].GetType() == typeof(TextBox))
          {
            (g.Children[i] as TextBox).Focus();
          }
        }
      }
    }
  }

  /// <summary>
  /// Create mode of the same window: the base parameterless constructor runs first, so the labels
  /// are loaded and NewContact is empty before the title is replaced.
  /// </summary>
  public class winNewContact : EditContact
  {
    public winNewContact()
    {
      this.Title = EditContactStrings.NewTitle;
    }

    /// <summary>
    /// Copies the name boxes like the base save, but sends the contact to the device's add call
    /// instead of update.
    /// </summary>
    protected override void button1_Click(object sender, RoutedEventArgs e)
    {
      //update the contact's record
      this.NewContact.FirstName = this.tbFirstname.Text;
      this.NewContact.LastName = this.tbLastname.Text;
      this.NewContact.Organization = this.tbOrganization.Text;
      (Application.Current as App).User.device.BeginAddContact(NewContact);
      this.Close();
    }
  }
}
