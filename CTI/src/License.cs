using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CTI
{
    /// <summary>
    /// The program's licence, read from CTI.lic in the program's folder. The file holds lines
    /// Customer=, NumberOfUsers=, Edition= and Signature= (base64 of the vendor's RSA SHA-256
    /// signature over "Customer\nNumberOfUsers\nEdition"). A missing, unreadable or unsigned file
    /// gives an invalid licence with no customer and no users.
    /// </summary>
    public class License
    {
        #region MEMBERS

        private const string LICENSE_FILE = "CTI.lic";
        private const string PUBLIC_KEY = "<RSAKeyValue><Modulus>"
            + "v1PuvapIWnN4qrtQc87iz1JsYZbfIaLRnoUxP6Vj+82IsGJHdtbgf2F/SXI7/CvVvt4bakYGyoKaHYXkro/3hb1kkRvMo1DGC4jcfG4kbGUTpKTYz66fAWslsnTFU5mE5M55cnZf+y37hIhJ7jSP0kBzOB8Ovlp6glUNjbrYOgPXCWB07YKdkBAl2TOEvpGElFJT6kJQY84Atf7Dd2EoZ49NrezVQaPChGTEXQ8HY+R52moVGhZvZ1NpfODib9pu8ZjvfS0ykT7tuHcF7O/6JkQ+FJjf1K2wBoHTewZ3x5YW/HOFJd3C3rjqwcJd3dlH3ZwrZVtBAjZrwqTOEIYkaQ=="
            + "</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

        private static License m_instance;

        private ProgramVersionEnum m_version;
        private string m_customer = string.Empty;
        private string m_edition = string.Empty;
        private int m_numberOfUsers;
        private bool m_isValid;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// The licence of this program, read on first use.
        /// </summary>
        public static License Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new License(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LICENSE_FILE));
                return m_instance;
            }
        }

        /// <summary>
        /// Get/Set the program edition that runs.
        /// </summary>
        public ProgramVersionEnum Version
        {
            get { return m_version; }
            set { m_version = value; }
        }

        public string Customer
        {
            get { return m_customer; }
        }

        public int NumberOfUsers
        {
            get { return m_numberOfUsers; }
        }

        /// <summary>
        /// Edition named in the licence file.
        /// </summary>
        public string Edition
        {
            get { return m_edition; }
        }

        /// <summary>
        /// True only for a licence file that the vendor signed.
        /// </summary>
        public bool IsValid
        {
            get { return m_isValid; }
        }

        #endregion

        public License(string licenseFile)
        {
            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(licenseFile))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                        values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
                }
                string signed = values["Customer"] + "\n" + values["NumberOfUsers"] + "\n" + values["Edition"];
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(PUBLIC_KEY);
                    if (!rsa.VerifyData(Encoding.UTF8.GetBytes(signed), "SHA256", Convert.FromBase64String(values["Signature"])))
                        return;
                }
                m_numberOfUsers = int.Parse(values["NumberOfUsers"]);
                m_customer = values["Customer"];
                m_edition = values["Edition"];
                m_isValid = true;
            }
            catch (Exception ex)
            {
                CTIfrmTray.Log.Info("License: no valid licence in " + licenseFile, ex);
            }
        }
    }
}
