/*
 * Checks that License refuses a missing file or a bad signature, leaving no customer and zero
 * users.
 */
using System;
using System.IO;
using Xunit;

namespace CTI.Tests
{
    public class LicenseTests
    {
        private static void AssertRefused(License license)
        {
            Assert.False(license.IsValid);
            Assert.Equal(string.Empty, license.Customer);
            Assert.Equal(0, license.NumberOfUsers);
        }

        [Fact]
        public void MissingFile_IsRefused()
        {
            AssertRefused(new License(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".lic")));
        }

        [Fact]
        public void FileWithSignatureThatDoesNotVerify_IsRefused()
        {
            string file = Path.GetTempFileName();
            // All four fields are present and the signature is valid base64. The refusal therefore
            // comes from failed verification, not from a missing key or bad encoding.
            File.WriteAllLines(file, new[] { "Customer=freeware", "NumberOfUsers=1", "Edition=MDB",
                "Signature=" + Convert.ToBase64String(new byte[256]) });
            try
            {
                AssertRefused(new License(file));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
