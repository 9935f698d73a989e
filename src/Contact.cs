/*
 * Holds one contact's fields plus its number and e-mail lists. The parameterless constructor only
 * creates the empty lists. The contactid constructor first runs it through this(), then opens its
 * own connection, reads one contact row with a parameterized query and disposes both. The lists
 * stay empty after that load, because only the contact table's columns are read here.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace Synetra
{
    /// <summary>
    /// A phone contact as the phone sends it and the local database stores it. Image is base64.
    /// </summary>
    public class Contact
    {
        public string FirstName;
        public string LastName;
        public string Nickname;
        public string Organization;
        public int RecordID;
        public string md5;
        public string Image;
        public List<cPhoneNumber> PhoneNumbers;
        public List<cEmailAddress> EmailAddresses;

        public Contact()
        {
            // Both lists start empty, not null, so code can add to them at once, including after
            // the database constructor.
            PhoneNumbers = new List<cPhoneNumber>();
            EmailAddresses = new List<cEmailAddress>();
        }

        /// <summary>
        /// Loads the stored contact with this contactid.
        /// </summary>
        public Contact(string contactid)
            : this()
        {
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + Database.GetPath()))
            {
                SQLiteCommand cmd = new SQLiteCommand(cnn);
                cmd.CommandText = "select firstname, lastname, nickname, organization, recordid, md5, image from contact where contactid=@contactid";
                cmd.Parameters.Add(new SQLiteParameter("@contactid", contactid));
                cnn.Open();
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    reader.Read();
                    // A NULL column comes back as DBNull, whose ToString gives "", so these string
                    // fields are not null after a load.
                    FirstName = reader["firstname"].ToString();
                    LastName = reader["lastname"].ToString();
                    Nickname = reader["nickname"].ToString();
                    Organization = reader["organization"].ToString();
                    RecordID = reader.GetInt32(reader.GetOrdinal("recordid"));
                    md5 = reader["md5"].ToString();
                    Image = reader["image"].ToString();
                }
            }
        }
    }
}
