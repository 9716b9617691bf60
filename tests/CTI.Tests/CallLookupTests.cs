/*
 * Checks caller lookup and database creation against a real database file beside the test binary,
 * writing contacts into it directly through SQLite. Each test instance deletes the file both when
 * built and when disposed, so every test starts with no database and must create it with
 * Support.GetMdbFile(true) before adding contacts.
 */
using System;
using System.IO;
using Mono.Data.Sqlite;
using Xunit;

namespace CTI.Tests
{
    /// <summary>
    /// Caller lookup in the single-user ctidb.mdb, made from DBTemplate.tpl beside the program.
    /// </summary>
    public class CallLookupTests : IDisposable
    {
        internal static readonly string mdbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ctidb.mdb");

        public CallLookupTests()
        {
            File.Delete(mdbFile);
        }

        public void Dispose()
        {
            File.Delete(mdbFile);
        }

        /// <summary>
        /// The database file must already exist with its Contacts table. Each contact gets a new
        /// random id and the city Praha, which the lookup test reads back.
        /// </summary>
        internal static void AddContact(string name, string phoneNumber)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + mdbFile))
            using (SqliteCommand cmd = new SqliteCommand("INSERT INTO Contacts (UniqueId, Name, City, PhoneNumber) VALUES (@id, @name, 'Praha', @phone)", conn))
            {
                conn.Open();
                cmd.Parameters.AddWithValue("@id", Guid.NewGuid());
                cmd.Parameters.AddWithValue("@name", name);
                cmd.Parameters.AddWithValue("@phone", phoneNumber);
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void KnownNumber_IsFoundInInternationalForm_UnknownIsNot()
        {
            Support.GetMdbFile(true);
            AddContact("Jan Novak", "+420603123456");

            // The contact is stored as +420603123456, while the call carries 603123456 and the
            // prefix +420. The assertions therefore hold only if the lookup combines the prefix
            // and the number before matching.
            Call known = new Call("603123456", "+420", CallDirectionEnum.InBound);
            known.FindCallersInDB();
            Assert.Equal(PhoneNumberState.IsInDB, known.NumberState);
            Assert.Equal("Jan Novak", known.GetFirstCaller().Name);
            Assert.Equal("Praha", known.GetFirstCaller().City);
            Assert.NotEqual(Guid.Empty, known.GetFirstCaller().Id);

            Call unknown = new Call("603999999", "+420", CallDirectionEnum.InBound);
            unknown.FindCallersInDB();
            Assert.Equal(PhoneNumberState.IsNotInDB, unknown.NumberState);
            Assert.Null(unknown.GetFirstCaller());
        }

        [Fact]
        public void MdbFile_IsCopiedFromTemplateOnce_AndKeptAfterwards()
        {
            string template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBTemplate.tpl");
            Assert.Equal(mdbFile, Support.GetMdbFile(true));
            Assert.Equal(File.ReadAllBytes(template), File.ReadAllBytes(mdbFile));

            AddContact("Jan Novak", "+420603123456");
            byte[] withContact = File.ReadAllBytes(mdbFile);
            // The second call must not copy the template over the existing file again; otherwise
            // the added contact would be lost and the bytes would differ.
            Support.GetMdbFile(true);
            Assert.Equal(withContact, File.ReadAllBytes(mdbFile));
        }
    }
}
