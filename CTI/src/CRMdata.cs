/*
 * Looks up the contacts that own a given phone number and turns each result row into a Caller. The
 * lookup runs either against a SQL Server CRM database or against a local Access file through the
 * Jet OLE DB provider. Both static methods follow the same path: fill a DataSet with one query
 * inside a using block, copy columns into Caller objects, and turn database nulls into empty
 * strings. Every Caller gets the searched number and its international prefix, not the phone
 * stored in the database. Any failure surfaces as a new Exception that wraps the original one.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections.Generic;

namespace CTI
{
    public class CRMdata
    {
        /// <summary>
        /// Gets contacts from MS Dynamics CRM database
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="connString">Connection string to SQL database containing MS Dynamics CRM</param>
        /// <returns>Returns callers from database</returns>
        public static List<Caller> GetCRMContactsByPhone(PhoneNumber phoneNumber, string connString)
        {
            // The SQL path tries four spellings of the number, so a stored phone matches whether
            // it was saved with a plus, with a double-zero prefix or without a country code. For
            // RAW 123456 with prefix +421, PhoneNumber builds them as +421123456, 00421123456,
            // 123456 and 123456.
            string phoneFormat1 = phoneNumber.InternationalPlus;
            string phoneFormat2 = phoneNumber.InternationalZero;
            string phoneFormat3 = phoneNumber.RAW;
            string phoneFormat4 = phoneNumber.WithoutPrefix;

            List<Caller> callers = new List<Caller>();

            // The inner select normalizes every stored phone before comparing. The nested replace
            // calls, innermost first, drop spaces (nchar 32), non-breaking spaces (nchar 160),
            // hyphens, slashes, parentheses and commas, then collapse a doubled plus into one. A
            // stored '+421 (2) 123-456' becomes '+4212123456'. The comparison is exact equality,
            // so any other character, such as a dot, still prevents a match. Because the outer
            // query filters with IN, each row of view_CTI_Clients appears at most once, even when
            // several of its phones match.
            string contactsSqlQuery = "SELECT * FROM view_CTI_Clients WHERE id_contact IN "
                                      + "(SELECT id_contact FROM (SELECT [id_Contact],"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace(\r\n"
                                      + "replace([Phone],nchar(32),'')\r\n"
                                      + ",nchar(160),'')\r\n"
                                      + ",'-','')\r\n"
                                      + ",'/','')\r\n"
                                      + ",'(','')\r\n"
                                      + ",')','')\r\n"
                                      + ",',','')\r\n"
                                      + ",',','')\r\n"
                                      + ",'++','+') AS Phone\r\n"
                                      + "FROM [CRMTalteria].[dbo].[view_CTI_ClientPhones]) ClientPhones WHERE Phone = @phoneFormat1 OR Phone = @phoneFormat2 OR Phone = @phoneFormat3 OR Phone = @phoneFormat4 )";

            DataSet dataSet = new DataSet();

            try
            {
                using (SqlConnection conn = new SqlConnection(connString))
                {
                    SqlDataAdapter da = new SqlDataAdapter(contactsSqlQuery, conn);
                    da.SelectCommand.CommandType = CommandType.Text;
                    da.SelectCommand.Parameters.Add(new SqlParameter("@PhoneFormat1", phoneFormat1));
                    da.SelectCommand.Parameters.Add(new SqlParameter("@PhoneFormat2", phoneFormat2));
                    da.SelectCommand.Parameters.Add(new SqlParameter("@PhoneFormat3", phoneFormat3));
                    da.SelectCommand.Parameters.Add(new SqlParameter("@PhoneFormat4", phoneFormat4));
                    // Fill opens and closes the connection by itself and puts the result into the
                    // first table of the DataSet, which is read below.
                    da.Fill(dataSet);
                }
                // A number that no contact owns yields no rows, and the method then returns an
                // empty list, not null.
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    string lastName = string.Empty;
                    string street = string.Empty;
                    string city = string.Empty;
                    string zipCode = string.Empty;
                    string countryName = string.Empty;
                    // Keeps the default Guid when the id column is null. Otherwise the column must
                    // hold a Guid, because the cast unboxes it directly.
                    Guid idContact = new Guid();

                    // ToString on a database null gives an empty string, so this test, repeated
                    // for each column, leaves null columns at their defaults.
                    if (!string.IsNullOrEmpty(row["id_contact"].ToString()))
                        idContact = (Guid)row["id_contact"];

                    if (!string.IsNullOrEmpty(row["LastName"].ToString()))
                        lastName = row["LastName"].ToString();

                    if (!string.IsNullOrEmpty(row["Street"].ToString()))
                        street = row["Street"].ToString();

                    if (!string.IsNullOrEmpty(row["City"].ToString()))
                        city = row["City"].ToString();

                    if (!string.IsNullOrEmpty(row["ZipCode"].ToString()))
                        zipCode = row["ZipCode"].ToString();

                    if (!string.IsNullOrEmpty(row["Country"].ToString()))
                        countryName = row["Country"].ToString();

                    // The Caller is built from the searched number rather than the stored phone,
                    // so every Caller in the list carries the same number and prefix.
                    Caller caller = new Caller(phoneNumber.RAW, phoneNumber.InternationalPrefix, lastName, street, city, countryName, zipCode);
                    caller.Id = idContact;
                    callers.Add(caller);
                }
            }
            catch (Exception ex)
            {
                // Wrapping keeps the original exception as InnerException, while callers see only
                // the base Exception type with the same message.
                throw new Exception(ex.Message, ex);
            }
            return callers;
        }

        /// <summary>
        /// Gets contacts from local MS Access .mdb file
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <param name="mdbFile">MS ACCESS .mdb file</param>
        /// <returns>Returns callers from database</returns>
        public static List<Caller> GetMDBContactsByPhone(PhoneNumber phoneNumber, string mdbFile)
        {
            // The Jet 4.0 OLE DB provider opens the given .mdb path directly, inserted between
            // single quotes.
            string connString = string.Format("provider='Microsoft.JET.OLEDB.4.0';data source='{0}'", mdbFile);

            List<Caller> callers = new List<Caller>();

            DataSet dataSet = new DataSet();

            try
            {
                using (OleDbConnection conn = new OleDbConnection(connString))
                {
                    // ListContactsForPhoneNumber is a query stored in the .mdb and run as a stored
                    // procedure with one parameter. Unlike the SQL path, only the plus form of the
                    // number is passed, so any matching on other spellings is up to that query.
                    // OLE DB binds parameters by position, so the parameter's name has no effect.
                    OleDbDataAdapter da = new OleDbDataAdapter("ListContactsForPhoneNumber", conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@PhoneNumber", phoneNumber.InternationalPlus));
                    da.SelectCommand.CommandType = CommandType.StoredProcedure;
                    da.Fill(dataSet);
                }
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    string lastName = string.Empty;
                    string street = string.Empty;
                    string city = string.Empty;
                    string zipCode = string.Empty;
                    string countryName = string.Empty;
                    Guid idContact = new Guid();

                    // The Access results use UniqueId and Name where the CRM view uses id_contact
                    // and LastName; the other columns have the same names.
                    if (!string.IsNullOrEmpty(row["UniqueId"].ToString()))
                        idContact = (Guid)row["UniqueId"];

                    if (!string.IsNullOrEmpty(row["Name"].ToString()))
                        lastName = row["Name"].ToString();

                    if (!string.IsNullOrEmpty(row["Street"].ToString()))
                        street = row["Street"].ToString();

                    if (!string.IsNullOrEmpty(row["City"].ToString()))
                        city = row["City"].ToString();

                    if (!string.IsNullOrEmpty(row["ZipCode"].ToString()))
                        zipCode = row["ZipCode"].ToString();

                    if (!string.IsNullOrEmpty(row["Country"].ToString()))
                        countryName = row["Country"].ToString();

                    Caller caller = new Caller(phoneNumber.RAW, phoneNumber.InternationalPrefix, lastName, street, city, countryName, zipCode);
                    caller.Id = idContact;
                    callers.Add(caller);
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
            return callers;
        }
    }
}
