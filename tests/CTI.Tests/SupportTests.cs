/*
 * Checks that GetHelpUrl gives Czech help for cs-CZ and falls back to English help for de-DE.
 */
using System.Globalization;
using Xunit;

namespace CTI.Tests
{
    public class SupportTests
    {
        [Fact]
        public void HelpUrl_FallsBackToEnglishForCultureWithoutItsOwn()
        {
            Assert.Equal("http://localhost/cti/help/cs/", Support.GetHelpUrl(new CultureInfo("cs-CZ")));
            Assert.Equal("http://localhost/cti/help/en/", Support.GetHelpUrl(new CultureInfo("de-DE")));
        }
    }
}
