/*
 * Builds a compose window for an SMS, or an email when constructed with isEmail set, and then
 * sends it through the current App user's device. Recipients are kept in three lists (To, Cc, Bcc)
 * that mirror three WrapPanels. Each entry is shown as a label plus a remove button whose Tag
 * holds the cSMSRecipient, so the button links the row on screen to its list entry. Recipients
 * arrive by hand from the main window, from the clipboard, from a previous send, or from a text
 * file read after an encoding round-trip check. The message body can be loaded from and saved to
 * files, and the Send button stays enabled only while the body and the To list are both non-empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using Microsoft.Win32;
using System.IO;
using System.Net.Mail;
using H.NotifyIcon;
using Xceed.Wpf.Toolkit;
using Synetra.Resources;
namespace Synetra {
    /// <summary>
    /// Interaction logic for SMSWindow.xaml
    /// </summary>
    public partial class SMSWindow : Window {
        /// <summary>
        /// Must be set before InitializeComponent, because Window_Initialized reads it while the
        /// XAML is being loaded.
        /// </summary>
        public bool m_isEmail;
        /// <summary>
        /// To list, kept in the same order as the rows in wpRecipient. It is the only list checked
        /// for duplicates, the only one that enables Send, and the only one sent by SMS, copied or
        /// saved.
        /// </summary>
        List<cSMSRecipient> Recipients;
        /// <summary>
        /// Starts false and is set by Window_Closed, so other code holding this window can tell
        /// whether it can still be shown.
        /// </summary>
        public bool IsClosed;
        List<cSMSRecipient> Cc;
        List<cSMSRecipient> Bcc;
        /// <summary>
        /// Appending goes through Text, so tbSMS_TextChanged runs and refreshes the character count
        /// and the Send state.
        /// </summary>
        public void AppendText(string Text) {
            tbSMS.Text += Text;
        }

        /// <summary>
        /// Empties only the To list and wpRecipient, and leaves Cc and Bcc as they are.
        /// </summary>
        public void ClearRecipients() {
            Recipients.Clear();
            // Walks backwards from the last child down to index 1, so each removal doesn't shift
            // children not yet visited, and the first child is never removed. Rows built by
            // AddRecipient have no Tag, so they fail the "keep" test and are removed.
            for (int i = wpRecipient.Children.Count; i > 1; i--) {
                if ((string)(wpRecipient.Children[i - 1] as FrameworkElement).Tag != "keep") {
                    wpRecipient.Children.RemoveAt(i - 1);
                }
            }
            
        }
        /// <summary>
        /// Adds one recipient row to the list chosen by lastPressed. It returns false without
        /// changing anything when Number is already in the To list, even when the row is bound for
        /// Cc or Bcc.
        /// </summary>
        public bool AddRecipient(string Number, Contact parentContact=null) {
            cSMSRecipient recipient = new cSMSRecipient(Number);
            recipient.parentContact = parentContact;
            StackPanel stk = new StackPanel();
            stk.Orientation = Orientation.Horizontal;
            // Numbers are compared as exact strings, so "123" and "123 " count as different
            // recipients.
            foreach (cSMSRecipient rpt in Recipients) {
                if (rpt.Number == Number) {
                    return false;
                }
            }
            wpRecipient.Orientation = Orientation.Horizontal;
            Label lbl = new Label();
            if (recipient.parentContact != null) {
                // A contact gives a label like "First Last <number>"; without one, the bare number
                // is shown.
                lbl.Content = recipient.parentContact.FirstName + " " + recipient.parentContact.LastName + " <" + Number + ">";
            } else {
                lbl.Content = Number;
            }
            lbl.Tag = Recipients.Count;
            lbl.Foreground = Brushes.White;
            Button btn = new Button();
            btn.Content = '-';
            btn.Style = FindResource("stBtnRemove") as Style;
            // btnRemove_Click reads this Tag to find which list entry to drop.
            btn.Tag = recipient;
            btn.ToolTip = SMSWindowStrings.RemoveRecipient;
            btn.Click += new RoutedEventHandler(btnRemove_Click);
            stk.Children.Add(lbl);
            stk.Children.Add(btn);
            // lastPressed is the add button most recently clicked, and it is the To button from
            // construction onwards. It decides which panel, list and tab stop the new row gets.
            if (lastPressed == btnAddCC) {
                btn.TabIndex = 7;
                wpCc.Children.Add(stk);
                Cc.Add(recipient);
            } else if (lastPressed == btnAddBCC) {
                btn.TabIndex = 9;
                wpBcc.Children.Add(stk);
                Bcc.Add(recipient);
            } else {
                btn.TabIndex = 5;
                wpRecipient.Children.Add(stk);
                Recipients.Add(recipient);
            }
            // Only the To list counts here, so a message with only Cc or Bcc recipients cannot be
            // sent.
            btnSendSMS.IsEnabled = tbSMS.Text.Length != 0 && Recipients.Count != 0;
            return true;
        }

        public SMSWindow(bool isEmail=false) {
            m_isEmail = isEmail;
            IsClosed = false;
            // The lists are created before InitializeComponent, so any handler raised while the
            // XAML loads finds them in place when it reads Recipients.Count.
            Recipients = new List<cSMSRecipient>();
            Cc = new List<cSMSRecipient>();
            Bcc = new List<cSMSRecipient>();
            InitializeComponent();
            lastPressed = btnAddRecipient;
            btnSendSMS.IsEnabled = tbSMS.Text.Length != 0 && Recipients.Count != 0;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnRemove_Click(object sender, RoutedEventArgs e) {
            // The entry is removed from all three lists. List.Remove just returns false for the
            // lists that don't hold it, so the handler doesn't need to know which panel the row is
            // in.
            Recipients.Remove((e.Source as Button).Tag as cSMSRecipient);
            Cc.Remove((e.Source as Button).Tag as cSMSRecipient);
            Bcc.Remove((e.Source as Button).Tag as cSMSRecipient);
            (((e.Source as Button).Parent as StackPanel).Parent as WrapPanel).Children.Remove(((e.Source as Button).Parent as StackPanel));
            btnSendSMS.IsEnabled = tbSMS.Text.Length != 0 && Recipients.Count != 0;
        }

        /// <summary>
        /// If BeginSend returns false, the window stays open with its text and recipients
        /// unchanged.
        /// </summary>
        private void btnSendSMS_Click(object sender, RoutedEventArgs e) {
            bool result;
            if (m_isEmail) {
                // Email passes all three lists and the subject, while SMS below passes only the To
                // list and the body.
                result = (Application.Current as App).User.device.BeginSendEmail(Recipients, Cc, Bcc, tbSMS.Text, tbSubject.Text);
            } else {
                result = (Application.Current as App).User.device.BeginSendSMS(Recipients, tbSMS.Text);
            }
            if (result) {
                Close();
                WindowHandler.winMain.tbInput.Text = "";
                WindowHandler.winMain.LastMessage = tbSMS.Text;
                // Stores a reference to this window's To list, not a copy. MenuItem_Click_1 later
                // replays it, and the Cc and Bcc lists are not kept.
                WindowHandler.winMain.LastRecipients = Recipients;
                WindowHandler.winMain.tbInput.Focus();
            }
        }

        private void Window_Activated(object sender, EventArgs e) {
            // Records this window as the most recently active one for WindowHandler.
            WindowHandler.LastActive = this;
            tbSMS.Focus();
        }

        private void tbSMS_TextChanged(object sender, TextChangedEventArgs e) {
            int currentChars = tbSMS.Text.Length;
            lblChars.Content = String.Format(SMSWindowStrings.TotalChars+" {0}", currentChars);
            
            btnSendSMS.IsEnabled = currentChars != 0 && Recipients.Count != 0;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e) {


            // e.Handled is not set, so Ctrl+A still reaches the focused control after the main
            // window's input is brought up.
            if (e.Key == Key.A && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)) {
                AddRecipient();
            }
            if (e.Key == Key.Escape) {
                this.Close();
            }
        }

        /// <summary>
        /// Brings up the main window's input box with its text selected. Nothing is added from this
        /// method itself.
        /// </summary>
        private void AddRecipient() {
            WindowHandler.winMain.Show();
            WindowHandler.winMain.fadeInput();
            WindowHandler.winMain.tbInput.Focus();
            WindowHandler.winMain.tbInput.SelectAll();
        }

        Button lastPressed;

        /// <summary>
        /// Moves the highlight from the previous target panel to the one owning the clicked button.
        /// This assumes each add button sits in a WrapPanel inside a ScrollViewer. The sender then
        /// becomes lastPressed, which routes later AddRecipient calls.
        /// </summary>
        private void btnAddRecipient_Click(object sender, RoutedEventArgs e) {
            if (lastPressed != null) {
                ((ScrollViewer)((WrapPanel)lastPressed.Parent).Parent).Background = Brushes.Transparent;
            }
            lastPressed = (Button)sender;
            ((ScrollViewer)((WrapPanel)lastPressed.Parent).Parent).Background = (Brush)this.FindResource("SemiTransparentWhiteBrushKey");
            AddRecipient();
        }

        private void Window_Closed(object sender, EventArgs e) {
            IsClosed = true;
        }

        private void tbSMS_ContextMenuOpening(object sender, ContextMenuEventArgs e) {
        }
        

        private void label1_Click(object sender, RoutedEventArgs e) {
            (btnTo as DropDownButton).ContextMenu.IsOpen = true;
        }

        private void btnAddRecipient_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            (btnTo as DropDownButton).ContextMenu.IsOpen = true;
        }

        private void ScrollViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            (btnTo as DropDownButton).ContextMenu.IsOpen = true;
        }

        private void ScrollViewer_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            (btnTo as DropDownButton).ContextMenu.IsOpen = true;
        }
        
        private void stackPanel4_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            (btnMessage as DropDownButton).ContextMenu.IsOpen = true;
        }

        private void btnMessage_Click(object sender, RoutedEventArgs e) {
            (btnMessage as DropDownButton).ContextMenu.IsOpen = true;
        }

        /// <summary>
        /// Puts back the body of the last successful send.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            tbSMS.Text = WindowHandler.winMain.LastMessage;
        }

        /// <summary>
        /// Rebuilds the To panel from the last successful send. AddRecipient still routes each
        /// entry by lastPressed, so the entries go to whichever list is currently targeted.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e) {
            ClearRecipients();
            foreach (cSMSRecipient recipient in WindowHandler.winMain.LastRecipients) {
                AddRecipient(recipient.Number, recipient.parentContact);
            }
        }

        /// <summary>
        /// Writes one To number per line, each ending in "\n"; for example, two numbers give
        /// "111\n222\n".
        /// </summary>
        private void MenuItem_Click_2(object sender, RoutedEventArgs e) {
            string copiedText = "";
            foreach (cSMSRecipient recipient in Recipients) {
                copiedText = copiedText + recipient.Number + "\n";
            }
            Clipboard.SetText(copiedText);
        }

        /// <summary>
        /// CRLF is replaced before a lone LF so no stray carriage return stays on a number. Then
        /// "111\r\n222,333" becomes "111,222,333" and gives three recipients. Blank pieces are
        /// skipped, and only leading spaces are trimmed.
        /// </summary>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e) {
            string ClipBoardData = Clipboard.GetText();
            ClipBoardData = ClipBoardData.Replace("\r\n", ",");
            ClipBoardData = ClipBoardData.Replace('\n', ',');
            string[] words = ClipBoardData.Split(',');
            foreach (string number in words) {
                if (number.Trim() != "") {
                    this.AddRecipient(number.TrimStart(), null);
                }
            }
        }

        /// <summary>
        /// Guesses the encoding from a byte order mark and falls back to Encoding.Default. It then
        /// decodes the first windowSize bytes, re-encodes the characters, and compares the result
        /// byte by byte with the bytesRead bytes read from disk. A mismatch means the bytes don't
        /// survive the round-trip as text, and it returns false.
        /// </summary>
        public static bool IsText(out Encoding encoding, string fileName, int windowSize) {

            using (FileStream stream = File.OpenRead(fileName)) {
                // read in some of the file
                byte[] chunk = new byte[windowSize];
                Char[] buffer = new Char[windowSize];
                bool result = true;
                int bytesRead = stream.Read(chunk, 0, chunk.Length);
                // Rewinds so the StreamReader below decodes from the first byte rather than from
                // the end of the sampled window.
                stream.Seek(0, SeekOrigin.Begin);

                //Try UTF8 byte order mark           

                if ((chunk[0] == 0xEF) && (chunk[1] == 0xBB) && (chunk[2] == 0xBF))
                    encoding = Encoding.UTF8;
                //Try Unicode
                else if ((chunk[0] == 0xFE) && (chunk[1] == 0xFF))
                    encoding = Encoding.BigEndianUnicode;
                else if ((chunk[0] == 0xFF) && (chunk[1] == 0xFE))
                    encoding = Encoding.Unicode;
                else if ((chunk[0] == 0) && (chunk[1] == 0) && (chunk[2] == 0xFE) && (chunk[3] == 0xFF))
                    encoding = new UTF32Encoding(true, true);
                else if ((chunk[0] == 0x2b) && (chunk[1] == 0x2f) && (chunk[2] == 0x76))
                    encoding = Encoding.UTF7;
                else
                    encoding = Encoding.Default;
                // The window is decoded with the guessed encoding. StreamReader detects a byte order
                // mark on its own, so the decoded text excludes it.
                using (StreamReader sr = new StreamReader(stream, encoding)) {
                    sr.Read(buffer, 0, buffer.Length);
                }

                using (MemoryStream memoryStream = new MemoryStream()) {
                    using (StreamWriter writer = new StreamWriter(memoryStream, encoding)) {
                        writer.Write(buffer);
                        writer.Flush();
                        // GetBuffer can return a longer array than what was written, so the loop
                        // compares only the first bytesRead bytes.
                        byte[] outBytes = memoryStream.GetBuffer();
                        // The loop stops at the first differing byte, and an empty file reads zero
                        // bytes and leaves result true.
                        for (int i = 0; i < bytesRead && (result != false); ++i) {
                            result = (chunk[i] == outBytes[i]);
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Each line is split on commas into numbers. For example, " 123, 456 ,," adds "123" and
        /// "456 ", since only leading spaces are trimmed and empty pieces are skipped.
        /// </summary>
        public void OpenFile(string file) {
            Encoding encoding;

            // Only the first 200 bytes are checked before the whole file is read with the guessed
            // encoding.
            if (IsText(out encoding, file, 200)) {
                try {
                    using (StreamReader sr = new StreamReader(file, encoding)) {
                        String line;
                        while ((line = sr.ReadLine()) != null) {
                            string ClipBoardData = line;
                            ClipBoardData = ClipBoardData.Replace("\r\n", ",");
                            ClipBoardData = ClipBoardData.Replace('\n', ',');
                            string[] words = ClipBoardData.Split(',');
                            foreach (string number in words) {
                                if (number.Trim() != "") {
                                    this.AddRecipient(number.TrimStart(), null);
                                }
                            }
                        }
                    }
                } catch (Exception ex) {
                    // Read errors are shown to the user, and recipients added before the error are
                    // kept.
                    System.Windows.MessageBox.Show("Error: " + ex.Message);
                }
            } else {
                System.Windows.MessageBox.Show(SMSWindowStrings.PlainTextOnly);
            }
        }


        private void MenuItem_Click_4(object sender, RoutedEventArgs e) {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // The OpenFileDialog's DefaultExt mainly serves saving and doesn't restrict what can
            // be opened; the Filter does.
            dlg.DefaultExt = ".hfcl"; // Default file extension
            dlg.Title = SMSWindowStrings.AddDlgTitle;
            dlg.Filter = SMSWindowStrings.AddDlgFilter; // Filter files by extension
            // Show open file dialog box
            bool? result = dlg.ShowDialog();
            // Process open file dialog box results
            if (result == true) {
                OpenFile(dlg.FileName);
            }
        }

        /// <summary>
        /// Saves the To numbers one per line, overwriting the chosen file. Encoding.UTF8 makes
        /// StreamWriter write a byte order mark, which IsText then detects as UTF-8 when the file
        /// is opened again.
        /// </summary>
        private void MenuItem_Click_5(object sender, RoutedEventArgs e) {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".hfcl"; // Default file extension
            dlg.Title = SMSWindowStrings.SaveCDlgTitle;
            dlg.Filter = SMSWindowStrings.SaveCDlgFilter; // Filter files by extension 
            // Show save file dialog box
            bool? result = dlg.ShowDialog();
            // Process save file dialog box results
            if (result == true) {
                string copiedText = "";
                foreach (cSMSRecipient recipient in Recipients) {
                    copiedText = copiedText + recipient.Number + "\n";
                }
            
                using (StreamWriter outputFile = new StreamWriter(dlg.FileName, false, Encoding.UTF8)) {
                        outputFile.Write(copiedText);
                }

            }
            
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e) {
            ClearRecipients();
        }

        private void MenuItem_Click_7(object sender, RoutedEventArgs e) {
            // Configure open file dialog box
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".hfsm"; // Default file extension
            dlg.Title = SMSWindowStrings.LoadMDlgTitle;
            dlg.Filter = SMSWindowStrings.LoadMDlgFilter; // Filter files by extension
            // Show open file dialog box
            bool? result = dlg.ShowDialog();
            // Process open file dialog box results
            if (result == true) {
                OpenMessageFile(dlg.FileName);
            }
        }

        /// <summary>
        /// ReadLine drops line breaks and each line is appended with no separator, so a file with
        /// "Hi" and "there" on two lines loads as "Hithere". The body is cleared only after IsText
        /// accepts the file and the reader opens.
        /// </summary>
        public void OpenMessageFile(string file) {
            Encoding encoding;

            if (IsText(out encoding, file, 200)) {
                try {
                    using (StreamReader sr = new StreamReader(file, encoding)) {
                        tbSMS.Clear();
                        String line;
                        // Read and display lines from the file until the end of 
                        // the file is reached.
                        while ((line = sr.ReadLine()) != null) {
                            tbSMS.Text += line;
                            // Keeps the caret at the end of the text as it grows.
                            tbSMS.CaretIndex = tbSMS.Text.Length;
                        }
                    }
                } catch (Exception ex) {
                    System.Windows.MessageBox.Show("Error: " + ex.Message);
                }
            } else {
                System.Windows.MessageBox.Show(SMSWindowStrings.PlainTextMsg);
            }
        }

        private void MenuItem_Click_8(object sender, RoutedEventArgs e) {
            tbSMS.Clear();
        }

        /// <summary>
        /// Writes the body exactly as typed, overwriting the file, in UTF-8 with a byte order mark.
        /// </summary>
        private void MenuItem_Click_9(object sender, RoutedEventArgs e) {
            // Configure save file dialog box
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.DefaultExt = ".hfsm"; // Default file extension
            dlg.Title = SMSWindowStrings.SaveMDlgTitle;
            dlg.Filter = SMSWindowStrings.SaveMDlgFilter; // Filter files by extension
            // Show save file dialog box
            bool? result = dlg.ShowDialog();
            // Process save file dialog box results
            if (result == true) {
                using (StreamWriter outputFile = new StreamWriter(dlg.FileName, false, Encoding.UTF8)) {
                    outputFile.Write(tbSMS.Text);
                }
            }
        }

        private void Window_DragEnter(object sender, DragEventArgs e) {
            bool foreignFile = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string droppedFile in droppedFiles) {
                    if (System.IO.Path.GetExtension(droppedFile) != ".hfcl" && System.IO.Path.GetExtension(droppedFile) != ".hfsm") {
                        foreignFile = true;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces App.files with the dropped paths and hands them to App.ProcessFiles with false.
        /// tbSMS_Drop does the same with true.
        /// </summary>
        private void Window_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                (Application.Current as App).files.Clear();
                foreach (string droppedFile in droppedFiles) {
                    (Application.Current as App).files.Add(droppedFile);
                }
                (Application.Current as App).ProcessFiles(false);
            }
        }

        private void tbSMS_DragEnter(object sender, DragEventArgs e) {
            bool foreignFile = false;
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (string droppedFile in droppedFiles) {
                    if (System.IO.Path.GetExtension(droppedFile) != ".hfcl" && System.IO.Path.GetExtension(droppedFile) != ".hfsm") {
                        foreignFile = false;
                    }
                }
                if (!foreignFile) {
                    // Setting Effects and Handled here marks the drop as accepted over the message
                    // box.
                    e.Effects = DragDropEffects.All;
                    e.Handled = true;
                }
            }
        }

        private void tbSMS_Drop(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                string[] droppedFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                (Application.Current as App).files.Clear();
                foreach (string droppedFile in droppedFiles) {
                    (Application.Current as App).files.Add(droppedFile);
                }
                (Application.Current as App).ProcessFiles(true);
                // Marking the drop handled stops it from bubbling up to Window_Drop, so the files
                // are processed only once.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs while InitializeComponent loads the XAML. In email mode it shows the Cc, Bcc and
        /// subject areas and sets the email title; SMS mode keeps the XAML defaults.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e) {
            if (m_isEmail) {
                svbcc.Visibility = System.Windows.Visibility.Visible;
                svcc.Visibility = System.Windows.Visibility.Visible;
                dpsubject.Visibility = System.Windows.Visibility.Visible;
                this.Title = SMSWindowStrings.WindowTitleEmail;
            }
        }

    }
}
