/*
 * Tests the SQLite database the app creates in its application-data folder. The tests cover
 * creation with seeded labels, keeping data on a second start, storing and loading a contact with
 * its numbers and addresses, and deleting it together with them. The constructor points the folder
 * at a fresh temporary directory before Database.ForceExists. The helpers open their own
 * connections to Database.GetPath to query or store.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;
using Synetra;
using Xunit;

namespace Synetra.Tests
{
    /// <summary>
    /// Each test gets its own application-data folder, so its database starts missing.
    /// </summary>
    public class DatabaseTests
    {
        public DatabaseTests()
        {
            string appData = Path.Combine(Path.GetTempPath(), "synetra-tests", Guid.NewGuid().ToString());
            Directory.CreateDirectory(appData);
            // On .NET under Unix the application-data folder follows XDG_CONFIG_HOME, so setting
            // it before ForceExists puts the database in the fresh folder. The variable applies to
            // the whole process.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            Database.ForceExists();
        }

        private static object Scalar(string sql)
        {
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + Database.GetPath()))
            {
                cnn.Open();
                // SQLite returns integer results as long, which is why callers cast to long or
                // compare with 2L.
                return new SQLiteCommand(sql, cnn).ExecuteScalar();
            }
        }

        /// <summary>Stores a contact as a sync, an add or an update does.</summary>
        private static void Store(Contact contact)
        {
            // GetUninitializedObject makes a MobileDevice without running any constructor. Only
            // its InsertContact method is needed, and it is given an empty command on the open
            // connection.
            MobileDevice device = (MobileDevice)RuntimeHelpers.GetUninitializedObject(typeof(MobileDevice));
            using (SQLiteConnection cnn = new SQLiteConnection("Data Source=" + Database.GetPath()))
            {
                cnn.Open();
                Protected.Call(device, "InsertContact", new SQLiteCommand("", cnn), contact);
            }
        }

        private static Contact Ann()
        {
            Contact c = new Contact { FirstName = "Ann", LastName = "Lee", Nickname = "", Organization = "Acme", md5 = "abc", RecordID = 42, Image = "" };
            c.PhoneNumbers.Add(new cPhoneNumber("555 0100", "_$!<Mobile>!$_", "cell"));
            c.PhoneNumbers.Add(new cPhoneNumber("555 0199", "_$!<Car>!$_", "car"));
            c.EmailAddresses.Add(new cEmailAddress("ann@example.com", "_$!<Work>!$_", "work"));
            return c;
        }

        [Fact]
        public void Created_with_labels_and_kept_on_the_next_start()
        {
            // Both labels are seeded when the database is created, since no test adds them.
            Assert.True((long)Scalar("select count(*) from numberlabel where label in ('_$!<Mobile>!$_', '_$!<iPhone>!$_')") == 2);
            Assert.True((long)Scalar("select count(*) from emaillabel") > 0);
            Database.ExecuteStatement("insert into contact (firstname, recordid) values ('Kept', 1)");

            // A second ForceExists on an existing file must leave the inserted row in place.
            Database.ForceExists();

            Assert.Equal("Kept", Scalar("select firstname from contact"));
        }

        [Fact]
        public void Stored_contact_loads_by_its_id_with_numbers_and_labels()
        {
            Store(Ann());
            long id = (long)Scalar("select contactid from contact where recordid = 42");

            Contact loaded = new Contact(id.ToString());

            Assert.Equal("Ann", loaded.FirstName);
            Assert.Equal("Lee", loaded.LastName);
            Assert.Equal(42, loaded.RecordID);
            // fullname is stored as the first and last names joined by one space.
            Assert.Equal("Ann Lee", Scalar("select fullname from contact"));
            Assert.Equal(2L, Scalar("select count(*) from contactnumber where contactid = " + id));
            Assert.Equal(1L, Scalar("select count(*) from contactemail where contactid = " + id));
            // Storing a contact records each number's local label against its label, for the
            // Mobile and the Car label alike.
            Assert.Equal("cell", Scalar("select locallabel from numberlabel where label = '_$!<Mobile>!$_'"));
            Assert.Equal("car", Scalar("select locallabel from numberlabel where label = '_$!<Car>!$_'"));
        }

        [Fact]
        public void Deleted_contact_takes_its_numbers_and_addresses()
        {
            Store(Ann());

            // Only the contact row is deleted, and its numbers and e-mail addresses must go with
            // it.
            Database.ExecuteStatement("delete from contact where recordid =42");

            Assert.Equal(0L, Scalar("select count(*) from contactnumber"));
            Assert.Equal(0L, Scalar("select count(*) from contactemail"));
        }
    }
}
